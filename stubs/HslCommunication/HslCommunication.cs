// HslCommunication 的替代实现（stubs/）：只含本项目调用的成员；PLC 客户端经 TCP 与 stubs/PlcStandIn 通讯。
namespace HslCommunication
{
    /// <summary>
    /// 自定义数据块：按字节读写整块
    /// </summary>
    public interface IDataTransfer
    {
        ushort ReadCount { get; }

        void ParseSource(byte[] Content);

        byte[] ToSource();
    }

    /// <summary>
    /// 操作结果
    /// </summary>
    public class OperateResult
    {
        public OperateResult() { }

        public OperateResult(string msg)
        {
            Message = msg;
        }

        public bool IsSuccess { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// 带内容的操作结果
    /// </summary>
    public class OperateResult<T> : OperateResult
    {
        public OperateResult() { }

        public OperateResult(string msg) : base(msg) { }

        public T Content { get; set; }
    }

    /// <summary>
    /// 授权：这里没有授权服务，激活码一律拒绝
    /// </summary>
    public static class Authorization
    {
        public static bool SetAuthorizationCode(string code)
        {
            // Returns false for every code. In the real library, a valid code activates the
            // library and returns true.
            return false;
        }
    }

    /// <summary>
    /// 文本资源
    /// </summary>
    public static class StringResources
    {
        public static DefaultLanguage Language { get; } = new DefaultLanguage();
    }

    public class DefaultLanguage
    {
        public virtual string ExceptionMessage => "错误信息：";
        public virtual string ExceptionSource => "错误源：";
        public virtual string ExceptionStackTrace => "错误堆栈：";
        public virtual string ExceptionType => "错误类型：";
        public virtual string ExceptionTargetSite => "错误方法：";
    }
}
