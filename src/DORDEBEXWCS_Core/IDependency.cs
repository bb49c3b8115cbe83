namespace DORDEBEXWCS_Core
{
    /// <summary>
    /// 实现此接口的类型由 Autofac 自动注册
    /// </summary>
    public interface IDependency
    {
    }
}
