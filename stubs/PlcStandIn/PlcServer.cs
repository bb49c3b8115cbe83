// PLC 替身（stubs/）：不是真实 PLC，只按区域和字节保存内存，应答 HslCommunication 替代客户端与 nc 的读写行。
using System.Net;
using System.Net.Sockets;

namespace PlcStandIn
{
    /// <summary>
    /// 行协议（每行一条，应答一行）：
    ///   READ  区域 起始字节 字节数      → 十六进制字节，如 0005
    ///   WRITE 区域 起始字节 十六进制字节 → OK
    /// 出错应答 ERR 原因。区域如 DB1、M、D，每个区域 65536 字节，初始为 0。
    /// </summary>
    public class PlcServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly Dictionary<string, byte[]> _memory = new Dictionary<string, byte[]>();
        private readonly List<TcpClient> _clients = new List<TcpClient>();

        public PlcServer(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await _listener.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    lock (_clients) _clients.Add(client);
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using var reader = new StreamReader(client.GetStream());
                using var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    writer.WriteLine(Execute(line));
                }
            }
            catch (Exception) { }
            finally
            {
                lock (_clients) _clients.Remove(client);
                client.Dispose();
            }
        }

        /// <summary>
        /// 执行一行命令，返回应答
        /// </summary>
        public string Execute(string line)
        {
            var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (parts.Length != 4) return "ERR 格式：READ 区域 起始 字节数 | WRITE 区域 起始 十六进制";
                int start = int.Parse(parts[2]);
                lock (_memory)
                {
                    // Any area name is accepted, and a zeroed area is made on first use, whereas a
                    // real S7 PLC answers an access to a data block that does not exist with an
                    // error.
                    if (!_memory.TryGetValue(parts[1].ToUpperInvariant(), out var area))
                    {
                        _memory[parts[1].ToUpperInvariant()] = area = new byte[65536];
                    }
                    switch (parts[0].ToUpperInvariant())
                    {
                        case "READ":
                            return Convert.ToHexString(area, start, int.Parse(parts[3]));
                        case "WRITE":
                            Convert.FromHexString(parts[3]).CopyTo(area, start);
                            return "OK";
                        default:
                            return "ERR 未知命令 " + parts[0];
                    }
                }
            }
            catch (Exception ex)
            {
                return "ERR " + ex.Message;
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            lock (_clients) _clients.ForEach(x => x.Dispose());
        }
    }
}
