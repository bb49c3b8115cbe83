/*
 * Checks the startup done by the shared fixture: the seeded crane is connected and registered, and
 * its job logs the status the fake PLC reports. It also checks that seeding run again on the
 * existing tables changes nothing.
 */
using DORDEBEXWCS_Core.Seed;
using IxveTec.Models;
using IxveTec.Seed;
using Xunit;

namespace IxveTec.Tests
{
    [Collection("Program")]
    public class ProgramTests
    {
        private readonly ProgramFixture _fixture;

        public ProgramTests(ProgramFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void Start_ConnectsTheSeededCrane_AndItsJobLogsTheStatusReadFromThePlc()
        {
            Assert.True(_fixture.Crane.IsConnected);
            // Asks for one seeded code and one unknown code; the single result shows that unknown
            // codes are skipped rather than failing the lookup.
            Assert.Single(_fixture.Get<Storage>().GetDevices(new List<string> { "SC01", "SC99" }));
            _fixture.Plc.Execute("WRITE DB1 0 0000002A000100010005");
            // The job polls the PLC on its own schedule, so the test waits until the log line
            // appears instead of reading the log once.
            ProgramFixture.Until(() => ProgramFixture.ReadLog("Info_SC01").Contains("设备状态：Idle，堆垛机状态：正常，自动状态：自动，工作状态：工作完成，当前任务号：42"));
        }

        [Fact]
        public async Task SecondStart_KeepsTheTablesAndSeedsNothing()
        {
            var dbContext = _fixture.Get<DBContext>();
            int before = dbContext.Db.Queryable<Dt_DeviceProtocol>().ToList().Count;
            // Seeds a second time against tables that already exist, so the counts taken before
            // and after must match.
            await QuartzJobCreateDataTabel.SeedAsync(dbContext, _fixture.WebRoot);
            Assert.True(dbContext.Db.DbMaintenance.IsAnyTable(nameof(Dt_Router), false));
            Assert.Equal(before, dbContext.Db.Queryable<Dt_DeviceProtocol>().ToList().Count);
            Assert.Single(dbContext.Db.Queryable<Dt_DispatchInfo>().Where(x => x.Id == 1).ToList());
        }
    }
}
