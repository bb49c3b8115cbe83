/*
 * Shared fixture for the Program collection. It starts a PlcServer on a free port, copies the seed
 * JSON into a temporary web root with 10102 replaced by that port, and starts the real host on a
 * random URL with a SQLite file in the same folder. Tests reach services through Get, the crane
 * SC01 through Crane and log files through ReadLog, and Until polls a condition. ProgramCollection
 * makes one instance of this fixture serve every class marked with the Program collection.
 */
using DORDEBEXWCS_Server;
using IxveTec;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PlcStandIn;
using Xunit;

namespace IxveTec.Tests
{
    /// <summary>
    /// 按 Program 的方式启动整个服务：临时 SQLite 文件、空闲端口上的 PLC 替身、种子中的端口换成替身的端口
    /// </summary>
    public class ProgramFixture : IAsyncLifetime
    {
        public PlcServer Plc { get; } = new PlcServer(0);
        public WebApplication App { get; private set; }
        public string WebRoot { get; private set; }

        public async Task InitializeAsync()
        {
            // An empty reader makes any console read during startup get end-of-input instead of
            // waiting for typed input.
            Console.SetIn(new StringReader(""));
            Plc.Start();
            string dir = Directory.CreateTempSubdirectory("ixvetec").FullName;
            WebRoot = Path.Combine(dir, "wwwroot");
            string seedDir = Directory.CreateDirectory(Path.Combine(WebRoot, "DORDEBEXWCS_DB.DBSeed.Json")).FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "wwwroot", "DORDEBEXWCS_DB.DBSeed.Json"), "*.json"))
            {
                // This is a plain text replace, so every occurrence of 10102 in the seed files
                // becomes the server's port.
                File.WriteAllText(Path.Combine(seedDir, Path.GetFileName(file)), File.ReadAllText(file).Replace("10102", Plc.Port.ToString()));
            }
            App = Program.CreateHost(new[] { "--urls=http://127.0.0.1:0", $"--webroot={WebRoot}", $"--ConnectionString=Data Source={dir}/wcs.db" });
            await App.StartAsync();
        }

        /// <summary>
        /// Each call resolves from a new scope, so scoped services such as DBContext are not shared
        /// between two Get calls.
        /// </summary>
        public T Get<T>() => App.Services.CreateScope().ServiceProvider.GetRequiredService<T>();

        public CommonStackerCrane Crane => (CommonStackerCrane)Get<Storage>().GetDevice("SC01");

        public static string ReadLog(string name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Log", "QuartzJob", name + ".log");
            // A missing log file reads as an empty string, which lets tests check that nothing was
            // logged.
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        public static void Until(Func<bool> condition, int seconds = 15)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                // The condition is checked before the deadline, so a condition that is already
                // true passes at once; otherwise the test fails with 等待超时 once the time is up.
                Assert.True(DateTime.Now < end, "等待超时");
                Thread.Sleep(100);
            }
        }

        public async Task DisposeAsync()
        {
            await App.StopAsync();
            Plc.Dispose();
        }
    }

    internal static class TestSetup
    {
        /// <summary>
        /// 每台设备的连接检测循环各占一个线程池线程，测试中设备较多，先放宽线程池
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            ThreadPool.SetMinThreads(64, 64);
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
