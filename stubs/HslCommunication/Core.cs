// HslCommunication 的替代实现（stubs/）：字节变换与网络设备基类，按 README 中 PlcStandIn 的行协议通讯。
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace HslCommunication.Core
{
    public interface IByteTransform
    {
        short TransInt16(byte[] buffer, int index);
        ushort TransUInt16(byte[] buffer, int index);
        int TransInt32(byte[] buffer, int index);
        uint TransUInt32(byte[] buffer, int index);
        float TransSingle(byte[] buffer, int index);
    }

    /// <summary>
    /// 大端字节序（西门子）
    /// </summary>
    public class ReverseBytesTransform : IByteTransform
    {
        public short TransInt16(byte[] buffer, int index) => BinaryPrimitives.ReadInt16BigEndian(buffer.AsSpan(index));
        public ushort TransUInt16(byte[] buffer, int index) => BinaryPrimitives.ReadUInt16BigEndian(buffer.AsSpan(index));
        public int TransInt32(byte[] buffer, int index) => BinaryPrimitives.ReadInt32BigEndian(buffer.AsSpan(index));
        public uint TransUInt32(byte[] buffer, int index) => BinaryPrimitives.ReadUInt32BigEndian(buffer.AsSpan(index));
        public float TransSingle(byte[] buffer, int index) => BinaryPrimitives.ReadSingleBigEndian(buffer.AsSpan(index));
    }
}

namespace HslCommunication.Core.Net
{
    /// <summary>
    /// 网络设备基类：一条 TCP 长连接，请求一行、应答一行；断线后下次请求自动重连
    /// </summary>
    public abstract class NetworkDeviceBase
    {
        private TcpClient _client;
        private StreamReader _reader;
        private StreamWriter _writer;
        private readonly object _lock = new object();

        public string IpAddress { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// 一个地址单位占的字节数（三菱的字软元件为 2）
        /// </summary>
        protected virtual int AddressUnit => 1;

        public OperateResult ConnectServer()
        {
            lock (_lock)
            {
                ConnectClose();
                try
                {
                    _client = new TcpClient();
                    if (!_client.ConnectAsync(IpAddress, Port).Wait(3000))
                    {
                        throw new TimeoutException("连接超时");
                    }
                    _client.ReceiveTimeout = 3000;
                    var stream = _client.GetStream();
                    _reader = new StreamReader(stream);
                    _writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\n" };
                    return new OperateResult { IsSuccess = true };
                }
                catch (Exception ex)
                {
                    ConnectClose();
                    return new OperateResult(ex.InnerException?.Message ?? ex.Message);
                }
            }
        }

        public void ConnectClose()
        {
            lock (_lock)
            {
                _client?.Dispose();
                _client = null;
            }
        }

        public OperateResult<byte[]> Read(string address, ushort length)
        {
            var (area, start, _) = ParseAddress(address);
            var result = Request($"READ {area} {start} {length}");
            return result.IsSuccess
                ? new OperateResult<byte[]> { IsSuccess = true, Content = Convert.FromHexString(result.Content) }
                : new OperateResult<byte[]>(result.Message);
        }

        public OperateResult Write(string address, byte[] value)
        {
            var (area, start, _) = ParseAddress(address);
            return Request($"WRITE {area} {start} {Convert.ToHexString(value)}");
        }

        public OperateResult<bool> ReadBool(string address)
        {
            var (_, _, bit) = ParseAddress(address);
            var result = Read(address, 1);
            return result.IsSuccess
                ? new OperateResult<bool> { IsSuccess = true, Content = (result.Content[0] >> Math.Max(bit, 0) & 1) == 1 }
                : new OperateResult<bool>(result.Message);
        }

        public OperateResult Write(string address, bool value)
        {
            var (_, _, bit) = ParseAddress(address);
            lock (_lock)
            {
                var result = Read(address, 1);
                if (!result.IsSuccess) return result;
                int mask = 1 << Math.Max(bit, 0);
                return Write(address, new[] { (byte)(value ? result.Content[0] | mask : result.Content[0] & ~mask) });
            }
        }

        /// <summary>
        /// 地址解析：DB1.10、DB1.0.3、M10、D100 → 区域、起始字节、位
        /// </summary>
        private (string area, int start, int bit) ParseAddress(string address)
        {
            var match = Regex.Match(address.ToUpperInvariant(), @"^(DB\d+|[A-Z]+)\.?(\d+)(?:\.(\d+))?$");
            if (!match.Success) throw new ArgumentException($"地址格式错误：{address}");
            int bit = match.Groups[3].Success ? int.Parse(match.Groups[3].Value) : -1;
            return (match.Groups[1].Value, int.Parse(match.Groups[2].Value) * AddressUnit, bit);
        }

        /// <summary>
        /// This stub differs from HslCommunication, which speaks each PLC's own binary protocol,
        /// such as S7 for Siemens. Here each request is one text line, such as READ DB1 10 2, and
        /// one answer line comes back. An answer starting with ERR is a failure, OK is an empty
        /// success, and any other answer is the content, which Read parses as hex.
        /// </summary>
        private OperateResult<string> Request(string line)
        {
            lock (_lock)
            {
                if (_client == null || !_client.Connected)
                {
                    var connect = ConnectServer();
                    if (!connect.IsSuccess) return new OperateResult<string>(connect.Message);
                }
                try
                {
                    _writer.WriteLine(line);
                    string answer = _reader.ReadLine() ?? throw new IOException("连接已断开");
                    if (answer.StartsWith("ERR")) return new OperateResult<string>(answer);
                    return new OperateResult<string> { IsSuccess = true, Content = answer == "OK" ? "" : answer };
                }
                catch (Exception ex)
                {
                    ConnectClose();
                    return new OperateResult<string>(ex.Message);
                }
            }
        }
    }
}
