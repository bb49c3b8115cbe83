namespace DORDEBEXWCS_Core.Enums
{
    /// <summary>
    /// 路由类型
    /// </summary>
    public enum RouterInOutType
    {
        /// <summary>
        /// 入库
        /// </summary>
        Stock = 1,

        /// <summary>
        /// 出库
        /// </summary>
        Out = 2
    }
}
