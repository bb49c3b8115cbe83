/*
 * Drives the scheduler through the whole life of a job: add, refuse a second add, fire, pause,
 * resume, stop, then run once. It also checks that a failing job logs and retries, and that an
 * unknown class fails to add. Logs are shared across the collection, so each assertion counts
 * markers in the log against a count taken before the action. The second test checks which
 * devices, protocol details and dispatches the configuration queries return.
 */
using IxveTec.DTO;
using IxveTec.Models;
using IxveTec.Service;
using Xunit;

namespace IxveTec.Tests
{
    [Collection("Program")]
    public class SchedulerTests
    {
        private readonly ProgramFixture _fixture;

        public SchedulerTests(ProgramFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task SchedulerCenter_AddsFiresPausesResumesStopsAndRunsOnceAJob()
        {
            var crane = _fixture.Crane;
            // The job reuses the seeded crane's communicator and protocols under the code SC99, so
            // its output lands in its own Info_SC99 log.
            var dispatch = new DispatchInfoDTO { Id = 99, Name = "测试任务", JobGroup = "Test", AssemblyName = "DORDEBEXWCS_Tasks", ClassName = "CommonStackerCraneJob", IntervalSecond = 1,
                JobParams = new CommonStackerCrane(crane.Communicator, crane.DeviceProDTOs, crane.DeviceProtocolDetailDTOs, "SC99", "测试堆垛机") };
            var scheduler = _fixture.Get<ISchedulerCenter>();

            // Split gives one more piece than there are markers, so comparing lengths before and
            // after detects new successful runs.
            int runs = ProgramFixture.ReadLog("Info_Test").Split("【执行成功】").Length;
            Assert.Equal("【测试任务】调度计划添加到调度中心成功", (await scheduler.AddScheduleJobAsync(dispatch)).Message);
            var again = await scheduler.AddScheduleJobAsync(dispatch);
            Assert.False(again.Status);
            Assert.Contains("已经在执行", again.Message);
            ProgramFixture.Until(() => ProgramFixture.ReadLog("Info_SC99").Contains("设备状态"), 5);
            ProgramFixture.Until(() => ProgramFixture.ReadLog("Info_Test").Split("【执行成功】").Length > runs, 5);

            Assert.True((await scheduler.PauseJob(dispatch)).Status);
            Assert.Equal("Paused", scheduler.GetTriggerState("99"));
            Assert.True((await scheduler.ResumeJob(dispatch)).Status);
            // Right after resuming, the trigger may be firing, which makes Blocked as acceptable
            // as Normal.
            Assert.Contains(scheduler.GetTriggerState("99"), new[] { "Normal", "Blocked" });
            Assert.True((await scheduler.StopScheduleJobAsync(dispatch)).Status);
            Assert.False(await scheduler.IsExistScheduleJobAsync(dispatch));
            // Once the job is removed the trigger no longer exists, so its state reads None and
            // pausing it fails.
            Assert.Equal("None", scheduler.GetTriggerState("99"));
            Assert.False((await scheduler.PauseJob(dispatch)).Status);

            int lines = ProgramFixture.ReadLog("Info_SC99").Split("设备状态").Length;
            // Runs the job a single time. After the one new status line appears, the wait of 1.5 s
            // exceeds the 1 s interval and shows that no repeat followed.
            Assert.True((await scheduler.ExecuteJobAsync(dispatch)).Status);
            ProgramFixture.Until(() => ProgramFixture.ReadLog("Info_SC99").Split("设备状态").Length == lines + 1, 5);
            Thread.Sleep(1500);
            Assert.Equal(lines + 1, ProgramFixture.ReadLog("Info_SC99").Split("设备状态").Length);

            //执行失败写入异常日志，并立即重新执行一次
            var failing = new DispatchInfoDTO { Id = 98, Name = "失败任务", JobGroup = "Test", AssemblyName = "DORDEBEXWCS_Tasks", ClassName = "CommonStackerCraneJob",
                JobParams = new CommonStackerCrane(crane.Communicator, new List<DeviceProDTO>(), crane.DeviceProtocolDetailDTOs, "SC98", "无协议堆垛机") };
            // With an empty protocol list the job fails, and the failure plus its one retry should
            // add exactly two markers.
            int failures = ProgramFixture.ReadLog("Error_Test").Split("【执行失败:未获取到协议信息】").Length;
            Assert.True((await scheduler.ExecuteJobAsync(failing)).Status);
            ProgramFixture.Until(() => ProgramFixture.ReadLog("Error_Test").Split("【执行失败:未获取到协议信息】").Length >= failures + 2, 5);
            // The pause gives any extra retry time to appear before the exact count is asserted.
            Thread.Sleep(500);
            Assert.Equal(failures + 2, ProgramFixture.ReadLog("Error_Test").Split("【执行失败:未获取到协议信息】").Length);

            // An unknown class name makes the add throw, and the message carries the job name
            // after a fixed prefix.
            dispatch.ClassName = "NoSuchJob";
            Assert.StartsWith("调度计划添加异常：【测试任务】", (await scheduler.AddScheduleJobAsync(dispatch)).Message);
        }

        [Fact]
        public void ConfigurationQueries_GiveEnabledDevicesWithProtocols_DetailsByType_AndDispatchesOfEnabledDevices()
        {
            var db = _fixture.Get<IDeviceInfoService>();
            // SC20 is given DeviceStatus "0" and linked to dispatch 2, so both the device and its
            // dispatch should be filtered out.
            var disabled = new Dt_DeviceInfo { Id = 20, DispatchId = 2, DeviceCode = "SC20", DeviceName = "停用堆垛机", DeviceType = "CommonStackerCrane", DeviceStatus = "0", DeviceIp = "127.0.0.1", DevicePort = 1, DevicePlcType = "SiemensS7" };
            _fixture.Get<Repository.IDeviceInfoRepository>().AddData(disabled);
            _fixture.Get<Repository.IDispatchInfoRepository>().AddData(new Dt_DispatchInfo { Id = 2, Name = "停用设备任务", JobGroup = "StackerCrane", AssemblyName = "DORDEBEXWCS_Tasks", ClassName = "CommonStackerCraneJob", IntervalSecond = 5 });

            var devices = db.QueryDeviceProInfos().Result;
            Assert.DoesNotContain(devices, x => x.DeviceCode == "SC20");
            // Enabled devices come back with their protocol lists, and SC01 has five entries.
            Assert.Equal(5, devices.Single(x => x.DeviceCode == "SC01").ProtocolList.Count);
            Assert.Equal(8, _fixture.Get<IDeviceProtocolDetailService>().GetDeviceProtocolDetailsByDeviceType("CommonStackerCrane").Count);
            Assert.Empty(_fixture.Get<IDeviceProtocolDetailService>().GetDeviceProtocolDetailsByDeviceType("AGV"));

            // Dispatch 2 belongs to the filtered device, so dispatch 1 is the only one left.
            var dispatch = _fixture.Get<IDispatchInfoService>().QueryDispatchInfos().Single();
            Assert.Equal((1, "CommonStackerCrane", "堆垛机状态记录"), (dispatch.Id, dispatch.DeviceType, dispatch.Name));
        }
    }
}
