/*
 * xUnit tests that run inside the host shared by the Program collection, so they use its services
 * and its SQLite database. One test checks that the protocol service's AddData stores the MainData
 * dictionary as a row, and that it fails when MainData is missing or a required field is removed.
 * The other checks that JobBase writes info and error log files under the given name, and writes
 * debug logs only while the LogDeubgEnable setting is true.
 */
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseProvider;
using DORDEBEXWCS_Core.Seed;
using IxveTec.Models;
using IxveTec.Service;
using Xunit;

namespace IxveTec.Tests
{
    [Collection("Program")]
    public class CoreTests
    {
        private readonly ProgramFixture _fixture;

        public CoreTests(ProgramFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void AddData_AddsTheMainDataAsARow_AndNoMainDataIsAnError()
        {
            var saveModel = new SaveModel
            {
                MainData = new Dictionary<string, object>
                {
                    ["DeviceId"] = 30, ["DeviceChildCode"] = "L30", ["DeviceProDataBlock"] = "DB30", ["DeviceProOffset"] = 2.5m, ["DeviceProDataType"] = "int",
                    ["DeviceProDataLength"] = 1, ["DeviceProParamName"] = "Speed", ["DeviceProParamType"] = "Read"
                }
            };
            Assert.True(_fixture.Get<IDeviceProtocolService>().AddData(saveModel).Status);
            var added = _fixture.Get<DBContext>().Db.Queryable<Dt_DeviceProtocol>().Where(x => x.DeviceChildCode == "L30").ToList().Single();
            Assert.Equal((30, 2.5m, "Speed"), (added.DeviceId, added.DeviceProOffset, added.DeviceProParamName));

            // A SaveModel with no MainData must give a failed result rather than an exception.
            Assert.False(_fixture.Get<IDeviceInfoService>().AddData(new SaveModel()).Status);
            saveModel.MainData.Remove("DeviceProParamName");
            // Once DeviceProParamName is removed, the same data no longer saves, so AddData needs
            // that field.
            Assert.False(_fixture.Get<IDeviceProtocolService>().AddData(saveModel).Status);
        }

        [Fact]
        public void JobBase_WritesInfoAndErrorLogs_AndDebugOnlyWhenEnabled()
        {
            var job = new JobBase();
            // A fresh GUID gives this run its own log file names, so StartsWith sees only what
            // this test wrote.
            string name = Guid.NewGuid().ToString("N");
            job.WriteInfo(name, "运行日志");
            Assert.StartsWith("运行日志", ProgramFixture.ReadLog("Info_" + name));
            job.WriteError(name, "异常日志", new InvalidOperationException("出错了"));
            Assert.Contains("错误信息：出错了", ProgramFixture.ReadLog("Error_" + name));
            Assert.Contains("错误类型：System.InvalidOperationException", ProgramFixture.ReadLog("Error_" + name));

            job.WriteDebug(name, "调试日志");
            // Before the setting is switched on, WriteDebug writes nothing, and ReadLog returns an
            // empty string for the missing file.
            Assert.Equal("", ProgramFixture.ReadLog("Debug_" + name));
            AppSettings.Configuration["LogDeubgEnable"] = "true";
            job.WriteDebug(name, "调试日志");
            // The setting is switched back off right after the call, so later tests that read the
            // same configuration do not get debug logs.
            AppSettings.Configuration["LogDeubgEnable"] = "false";
            Assert.StartsWith("调试日志", ProgramFixture.ReadLog("Debug_" + name));
        }
    }
}
