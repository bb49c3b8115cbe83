namespace DORDEBEXWCS_Core.BaseProvider
{
    /// <summary>
    /// 新增数据的参数：字段名 → 值
    /// </summary>
    public class SaveModel
    {
        public Dictionary<string, object> MainData { get; set; }
    }
}
