/*
 * Maps the writable properties of a command class onto a fixed byte layout for PLC transfer, using
 * reflection over the runtime type. The constructor adds up each field's size into ReadCount.
 * ParseSource walks the same properties in the same order to fill them from a byte array, and
 * ToSource writes them back out high byte first. All three rely on GetProperties returning the
 * properties in a consistent order, because a field's position in the buffer comes only from that
 * order. A string takes a slot sized by CheckStringAttribute: a two-byte header followed by the
 * data, rounded up to an even length.
 */
using HslCommunication.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using IxveTec.DeviceBase;
using HslCommunication;

namespace IxveTec.DeviceBase
{
    public class DeviceCommand : HslCommunication.IDataTransfer
    {
        /// <summary>
        /// Reads multi-byte values high byte first, the same order that ToSource produces by
        /// reversing BitConverter output on a little-endian host.
        /// </summary>
        private HslCommunication.Core.IByteTransform byteTransform = new ReverseBytesTransform();

        /// <summary>
        /// Total byte size of the layout, fixed at construction; for example a byte, an Int16 and a
        /// string with DataLength 5 give 1 + 2 + 8 = 11.
        /// </summary>
        public ushort ReadCount { get; }

        public DeviceCommand()
        {
            ushort total = 0;
            foreach (var property in GetType().GetProperties().Where(x => x.CanWrite).ToArray())
            {
                // Enums report the type code of their underlying type here; bool, long, double and
                // nullable value types (whose TypeCode is Object) fall to the default branch and
                // throw.
                var type = Type.GetTypeCode(property.PropertyType);
                switch (type)
                {
                    case TypeCode.Char:
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                        total += 1;
                        break;
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                        total += 2;
                        break;
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Single:
                        total += 4;
                        break;
                    case TypeCode.String:
                        ushort len = CheckStringAttribute(property);
                        total += len;
                        break;
                    default:
                        throw new NotSupportedException($"Unsupported primitive type: {property.PropertyType}");
                }
            }

            ReadCount = total;
        }
        /// <summary>
        /// Returns the slot size for a string property: DataLength rounded up to an even number,
        /// plus two header bytes. For example 5 becomes 6 and then 8, and 256 becomes 258. A
        /// missing attribute, a DataLength of 0 or a DataLength above 256 throws.
        /// </summary>
        private ushort CheckStringAttribute(System.Reflection.PropertyInfo propertyInfo)
        {
            var customAttribute = propertyInfo.GetCustomAttribute(typeof(DataLengthAttribute));
            if (customAttribute == null)
            {
                throw new System.Exception("字符串需要配置【DataLength】特性");
            }
            ushort DataLength = ((DataLengthAttribute)customAttribute).DataLength;
            if (DataLength <= 0 || DataLength > 256)
            {
                throw new System.Exception("【DataLength】特性请配置有效参数,参数范围【1-256】");
            }
            if (DataLength % 2 != 0)
            {
                DataLength++;
            }
            DataLength += 2;
            return DataLength;
        }



        /// <summary>
        /// Fills each writable property from Content starting at offset 0 and advances by the same
        /// sizes the constructor counted, so Content must hold at least ReadCount bytes or indexing
        /// fails.
        /// </summary>
        public void ParseSource(byte[] Content)
        {
            var properties = GetType().GetProperties().Where(x => x.CanWrite).ToArray();
            int position = 0;
            for (var i = 0; i < properties.Length; i++)
            {
                var property = properties[i];
                var type = Type.GetTypeCode(property.PropertyType);
                switch (type)
                {
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                        // The SByte branch reinterprets the raw byte, so 0xFF becomes -1; the Char
                        // branch below takes a single byte as the character code.
                        property.SetValue(this, type == TypeCode.SByte ? (object)(sbyte)Content[position] : Content[position]);
                        position += 1;
                        break;
                    case TypeCode.Char:
                        property.SetValue(this, (char)Content[position]);
                        position += 1;
                        break;
                    case TypeCode.Int16:
                        property.SetValue(this, byteTransform.TransInt16(Content, position));
                        position += 2;
                        break;
                    case TypeCode.UInt16:
                        property.SetValue(this, byteTransform.TransUInt16(Content, position));
                        position += 2;
                        break;
                    case TypeCode.Single:
                        property.SetValue(this, byteTransform.TransSingle(Content, position));
                        position += 4;
                        break;
                    case TypeCode.Int32:
                        property.SetValue(this, byteTransform.TransInt32(Content, position));
                        position += 4;
                        break;
                    case TypeCode.UInt32:
                        property.SetValue(this, byteTransform.TransUInt32(Content, position));
                        position += 4;
                        break;
                    case TypeCode.String:


                        ushort DataLength = CheckStringAttribute(property);
                        // The byte at position+1 is taken as the actual text length and the text
                        // starts at position+2; the byte at position is not read, and position
                        // then skips the whole slot even when the text is shorter.
                        property.SetValue(this, Encoding.Default.GetString(Content, position + 2, Content[position + 1]));
                        position += DataLength;
                        break;
                    default:
                        throw new NotSupportedException($"Unsupported primitive type: {property.PropertyType}");
                }
            }
        }



        /// <summary>
        /// 转成字节传输数组
        /// </summary>
        /// <returns></returns>
        public byte[] ToSource()
        {
            int end = -1;
            List<byte> bytes = new List<byte>();
            foreach (var property in GetType().GetProperties().Where(x => x.CanWrite).ToArray())
            {
                var val = property.GetValue(this);
                if (val == null && end != -1)
                {
                    throw new Exception("DeviceCommand错误");
                }
                if (end == -1) end = 2;
                var type = Type.GetTypeCode(property.PropertyType);
                switch (type)
                {
                    case TypeCode.Char:
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                        if (val != null)
                        {
                            // Char, Byte and SByte values go through Int32 and keep the low eight
                            // bits, so sbyte -1 is written as 0xFF.
                            bytes.Add(unchecked((byte)Convert.ToInt32(val)));
                        }
                        else
                        {
                            end = 1;
                        }
                        break;
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                        if (val != null)
                        {
                            // Passing through ushort keeps the 16-bit pattern for both signed and
                            // unsigned values, so short -2 becomes 0xFFFE; reversing the array
                            // puts the high byte first.
                            var arr = BitConverter.GetBytes(unchecked((ushort)Convert.ToInt32(val)));
                            Array.Reverse(arr);
                            bytes.AddRange(arr);
                        }
                        else
                        {
                            end = 1;
                        }
                        break;
                    case TypeCode.Single:
                        if (val != null)
                        {
                            var arr = BitConverter.GetBytes(Convert.ToSingle(val));
                            Array.Reverse(arr);
                            bytes.AddRange(arr);
                        }
                        else
                        {
                            end = 1;
                        }
                        break;
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                        if (val != null)
                        {
                            // Widening to Int64 before the uint cast lets UInt32 values above
                            // int.MaxValue convert without overflow, while int -1 still becomes
                            // 0xFFFFFFFF.
                            var arr = BitConverter.GetBytes(unchecked((uint)Convert.ToInt64(val)));
                            Array.Reverse(arr);
                            bytes.AddRange(arr);
                        }
                        else
                        {
                            end = 1;
                        }
                        break;
                    case TypeCode.String:
                        if (val != null)
                        {
                            ushort length = CheckStringAttribute(property);
                            // Text is cut to the slot's data capacity, length - 2; for example
                            // DataLength 5 gives a slot of 8, so at most 6 text bytes are kept.
                            var arr = Encoding.Default.GetBytes(val.ToString()).Take(length - 2).ToArray();
                            //__Length
                            bytes.Add(Convert.ToByte(length));
                            //Length
                            bytes.Add(Convert.ToByte(arr.Length));
                            // The two header bytes just written hold the slot length and the count
                            // of text bytes kept; Convert.ToByte throws OverflowException when the
                            // slot length passes 255, which happens for DataLength 253 or more.
                            bytes.AddRange(arr);
                            // Zero padding fills the slot to its full length so the next property
                            // starts where ParseSource and ReadCount expect it; for example 3 text
                            // bytes in an 8-byte slot add 3 zeros.
                            for (int j = 0; j < (length - arr.Length - 2); j++)
                            {
                                bytes.Add(0);
                            }
                        }
                        else
                        {
                            end = 1;
                        }
                        break;
                    default:
                        throw new NotSupportedException($"Unsupported primitive type: {property.PropertyType}");
                }
            }
            return bytes.ToArray();
        }
    }

}
