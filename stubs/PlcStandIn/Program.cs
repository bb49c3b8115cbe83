// PLC 替身的启动：dotnet run --project stubs/PlcStandIn -- 端口
using PlcStandIn;

var server = new PlcServer(args.Length > 0 ? int.Parse(args[0]) : 10102);
server.Start();
Console.WriteLine($"PLC 替身已启动：127.0.0.1:{server.Port}");
Thread.Sleep(Timeout.Infinite);
