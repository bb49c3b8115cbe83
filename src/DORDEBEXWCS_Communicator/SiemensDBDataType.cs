/*
 * Maps data type names from the protocol table, ignoring case, to the TypeCode that
 * BaseCommunicator uses to size and decode values. For example, "DINT" gives Int32, which is 4
 * bytes. Any name not listed throws.
 */
namespace DORDEBEXWCS_Communicator
{
    /// <summary>
    /// 西门子 DB 块数据类型（设备协议表中的数据类型名称）
    /// </summary>
    public static class SiemensDBDataType
    {
        public static TypeCode GetTypeCode(string dataType)
        {
            return dataType.ToLower() switch
            {
                "bool" => TypeCode.Boolean,
                "byte" => TypeCode.Byte,
                "int" => TypeCode.Int16,
                "word" => TypeCode.UInt16,
                "dint" => TypeCode.Int32,
                "dword" => TypeCode.UInt32,
                "real" => TypeCode.Single,
                "string" => TypeCode.String,
                _ => throw new Exception($"不支持的数据类型：{dataType}")
            };
        }
    }
}
