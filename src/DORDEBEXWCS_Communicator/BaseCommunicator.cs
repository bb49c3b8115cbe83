/*
 * Reads and writes typed values on a PLC through an HslCommunication network client that a
 * subclass supplies. SiemensDBDataType turns the data type names into a TypeCode, and the TypeCode
 * picks how many bytes to move and how to decode them: big-endian numbers, or an S7 string with a
 * two-byte header. Every read and write result passes through Check, which sets IsConnected from
 * that result and throws on failure. The bool-returning write methods therefore return true or
 * throw, and only Connect hands back a plain false. Wait polls Read until the value matches or the
 * timeout passes.
 */
using System.Buffers.Binary;
using System.Text;
using HslCommunication;
using HslCommunication.Core.Net;

namespace DORDEBEXWCS_Communicator
{
    /// <summary>
    /// PLC 通讯基类
    /// </summary>
    public abstract class BaseCommunicator : IDisposable
    {
        /// <summary>
        /// Owned by this object: Dispose closes its connection, and every read and write goes
        /// through it.
        /// </summary>
        private readonly NetworkDeviceBase _client;

        /// <summary>
        /// 设备名称
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 是否已连接（最近一次连接或读写是否成功）
        /// </summary>
        public bool IsConnected { get; private set; }

        protected BaseCommunicator(NetworkDeviceBase client, string name)
        {
            _client = client;
            Name = name;
        }

        /// <summary>
        /// 连接 PLC
        /// </summary>
        public bool Connect()
        {
            // Does not go through Check, so a failed connect sets IsConnected to false and returns
            // false instead of throwing.
            IsConnected = _client.ConnectServer().IsSuccess;
            return IsConnected;
        }

        /// <summary>
        /// 按数据类型读取一个值，返回对应类型的装箱值
        /// </summary>
        public object ReadAsObj(string address, string dataType)
        {
            // The type name picks the size, so "DInt" reads 4 bytes as a big-endian Int32 and
            // "Word" reads 2 bytes as a UInt16. An unknown name throws in GetTypeCode before any
            // read.
            return Read(address, SiemensDBDataType.GetTypeCode(dataType));
        }

        /// <summary>
        /// 按数据类型写入一个值
        /// </summary>
        public bool WriteObj<T>(string address, string dataType, T value)
        {
            var typeCode = SiemensDBDataType.GetTypeCode(dataType);
            // Booleans use the client's bool write instead of a byte buffer, so a bit address is
            // written as a bit and not as a whole byte.
            if (typeCode == TypeCode.Boolean)
            {
                // Check throws on a failed write, so this returns true whenever it returns at all.
                return Check(_client.Write(address, Convert.ToBoolean(value))).IsSuccess;
            }
            byte[] bytes;
            switch (typeCode)
            {
                case TypeCode.Byte: bytes = new[] { Convert.ToByte(value) }; break;
                // Numbers are encoded big-endian: Int16 300 becomes 0x01 0x2C. A value out of
                // range for the target type, such as 70000 for Int16, makes Convert throw
                // OverflowException before anything is sent.
                case TypeCode.Int16: BinaryPrimitives.WriteInt16BigEndian(bytes = new byte[2], Convert.ToInt16(value)); break;
                case TypeCode.UInt16: BinaryPrimitives.WriteUInt16BigEndian(bytes = new byte[2], Convert.ToUInt16(value)); break;
                case TypeCode.Int32: BinaryPrimitives.WriteInt32BigEndian(bytes = new byte[4], Convert.ToInt32(value)); break;
                case TypeCode.UInt32: BinaryPrimitives.WriteUInt32BigEndian(bytes = new byte[4], Convert.ToUInt32(value)); break;
                case TypeCode.Single: BinaryPrimitives.WriteSingleBigEndian(bytes = new byte[4], Convert.ToSingle(value)); break;
                // "string" maps to a TypeCode but has no case here, so writing a string lands in
                // this throw.
                default: throw new NotSupportedException($"不支持写入的数据类型：{dataType}");
            }
            return Check(_client.Write(address, bytes)).IsSuccess;
        }

        /// <summary>
        /// 读取整个自定义数据块
        /// </summary>
        public T ReadCustomer<T>(string address) where T : IDataTransfer, new()
        {
            // A new T is created first so that its ReadCount can give the block length.
            // ParseSource then fills that same instance from exactly that many bytes.
            T result = new T();
            result.ParseSource(ReadBytes(address, result.ReadCount));
            return result;
        }

        /// <summary>
        /// 写入整个自定义数据块
        /// </summary>
        public bool WriteCustomer<T>(string address, T value) where T : IDataTransfer, new()
        {
            // The bytes from ToSource are written as given, starting at the address.
            return Check(_client.Write(address, value.ToSource())).IsSuccess;
        }

        /// <summary>
        /// 等待地址上的值等于指定值，返回等待的时长；超时返回失败
        /// </summary>
        public OperateResult<TimeSpan> Wait<T>(string address, int readInterval, int waitTimeout, T value)
        {
            // Elapsed time is measured with the wall clock, so a change of the system clock during
            // the wait changes the result.
            DateTime start = DateTime.Now;
            // The TypeCode comes from T and not from a type name, so T picks the read size:
            // Wait<short> reads 2 bytes and Wait<int> reads 4. The boxed value must equal value
            // with the same runtime type. A T such as long throws NotSupportedException, and a
            // failed read throws from Check instead of counting toward the timeout.
            while (!Read(address, Type.GetTypeCode(typeof(T))).Equals(value))
            {
                // The timeout is checked only after a mismatch. A match on the first read returns
                // at once, and a wait can overrun waitTimeout by up to one readInterval plus one
                // read.
                if ((DateTime.Now - start).TotalMilliseconds > waitTimeout)
                {
                    return new OperateResult<TimeSpan>($"等待{address}的值为{value}超时");
                }
                Thread.Sleep(readInterval);
            }
            // Content is the time from the first read to the matching read.
            return new OperateResult<TimeSpan> { IsSuccess = true, Content = DateTime.Now - start };
        }

        private object Read(string address, TypeCode typeCode)
        {
            switch (typeCode)
            {
                case TypeCode.Boolean: return Check(_client.ReadBool(address)).Content;
                case TypeCode.Byte: return ReadBytes(address, 1)[0];
                case TypeCode.Int16: return BinaryPrimitives.ReadInt16BigEndian(ReadBytes(address, 2));
                case TypeCode.UInt16: return BinaryPrimitives.ReadUInt16BigEndian(ReadBytes(address, 2));
                case TypeCode.Int32: return BinaryPrimitives.ReadInt32BigEndian(ReadBytes(address, 4));
                case TypeCode.UInt32: return BinaryPrimitives.ReadUInt32BigEndian(ReadBytes(address, 4));
                case TypeCode.Single: return BinaryPrimitives.ReadSingleBigEndian(ReadBytes(address, 4));
                case TypeCode.String:
                    //西门子字符串：最大长度、实际长度、字符
                    byte length = ReadBytes(address, 2)[1];
                    return Encoding.ASCII.GetString(ReadBytes(address, (ushort)(length + 2)), 2, length);
                default: throw new NotSupportedException($"不支持读取的数据类型：{typeCode}");
            }
        }

        /// <summary>
        /// Every raw read goes through Check, so a failure throws and never returns null content.
        /// </summary>
        private byte[] ReadBytes(string address, ushort length)
        {
            return Check(_client.Read(address, length)).Content;
        }

        /// <summary>
        /// IsConnected always mirrors the latest operation. Failures become an exception carrying
        /// Name and the client's message, so callers see exceptions instead of OperateResult
        /// errors.
        /// </summary>
        private T Check<T>(T result) where T : OperateResult
        {
            IsConnected = result.IsSuccess;
            if (!result.IsSuccess)
            {
                throw new Exception($"{Name}通讯失败：{result.Message}");
            }
            return result;
        }

        public void Dispose()
        {
            // Closes the client connection and clears IsConnected. The object keeps the same
            // client afterward.
            _client.ConnectClose();
            IsConnected = false;
            GC.SuppressFinalize(this);
        }
    }
}
