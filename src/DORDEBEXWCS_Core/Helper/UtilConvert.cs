/*
 * Forgiving conversions. ObjToInt gives an enum's numeric value, and otherwise parses the value's
 * text, with null or unparsable input giving 0: "12" gives 12, "1.5" gives 0. ObjToBool is true
 * only for text that parses as true, so "1" gives false. Serialize uses Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace DORDEBEXWCS_Core.Helper
{
    public static class UtilConvert
    {
        /// <summary>
        /// 转为整数（枚举取其数值），失败为 0
        /// </summary>
        public static int ObjToInt(this object thisValue)
        {
            if (thisValue is Enum)
            {
                return Convert.ToInt32(thisValue);
            }
            return int.TryParse(thisValue?.ToString(), out int result) ? result : 0;
        }

        public static bool ObjToBool(this object thisValue)
        {
            return bool.TryParse(thisValue?.ToString(), out bool result) && result;
        }

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
