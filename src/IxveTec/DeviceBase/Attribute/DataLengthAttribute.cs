/*
 * Marks a string property with its byte length, which DeviceCommand requires on every string
 * field.
 */
using System;

namespace IxveTec.DeviceBase
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DataLengthAttribute : Attribute
    {
        public DataLengthAttribute(ushort dataLength)
        {
            this.DataLength = dataLength;
        }

        // 获取或设置短字符的长度信息
        public ushort DataLength { get; set; }
    }
}
