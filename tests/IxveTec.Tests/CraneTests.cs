/*
 * Tests of the crane SC01 that the host builds from seed data, driven by writing raw big-endian
 * bytes into DB1 on the PlcServer. The status words in DB1 must map to the device, auto and work
 * states and the current task number. SendCommand must write the task number to DB2. The completed
 * event must fire only after the work word reaches the completed code for the task now in DB1.
 * Errors in the completion check must go to the device's error log.
 */
using IxveTec.DeviceBase;
using IxveTec.DTO;
using IxveTec.StackerCrane;
using IxveTec.StackerCrane.Enum;
using Xunit;

namespace IxveTec.Tests
{
    public class CraneCommand : DeviceCommand
    {
        public int TaskNum { get; set; }
    }

    /// <summary>
    /// 程序按种子数据创建的堆垛机
    /// </summary>
    [Collection("Program")]
    public class CraneTests
    {
        private readonly ProgramFixture _fixture;

        public CraneTests(ProgramFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void Crane_ReadsItsStatusFromThePlc()
        {
            var crane = _fixture.Crane;
            // The bytes are task number 00000007 (7) at offset 0, then the words 0002, 0001 and
            // 0003 at offsets 4, 6 and 8; with these values the crane reports a fault.
            _fixture.Plc.Execute("WRITE DB1 0 00000007000200010003");
            Assert.True(crane.IsFault);
            Assert.Equal((DeviceStatus.Fault, "故障"), (crane.Status, crane.StackerCraneStatusDes));
            // Only the word at offset 4 changes, from 0002 to 0001, which clears the fault; with
            // auto word 0001 and work word 0003 the crane reads as automatic, working and putting
            // down goods, still on task 7.
            _fixture.Plc.Execute("WRITE DB1 4 0001");
            Assert.Equal((DeviceStatus.Working, StackerCraneAutoStatus.Automatic, "放货中", 7), (crane.Status, crane.StackerCraneAutoStatusValue, crane.StackerCraneWorkStatusDes, crane.CurrentTaskNum));
            // An auto word of 0000 is unmapped, which turns both the auto status and the device
            // status to unknown.
            _fixture.Plc.Execute("WRITE DB1 6 0000");
            Assert.Equal((DeviceStatus.Unkonw, "未知"), (crane.Status, crane.StackerCraneAutoStatusDes));
        }

        [Fact]
        public void SendCommand_WritesTheCommand_AndWorkCompletedRaisesTaskCompleted()
        {
            var crane = _fixture.Crane;
            // DB1 is set to task 9, not faulted, automatic, with work word 0001, so nothing is
            // complete before the command is sent.
            _fixture.Plc.Execute("WRITE DB1 0 00000009000100010001");
            var completed = new List<int>();
            EventHandler<StackerCraneTaskCompletedEventArgs> handler = (sender, e) => completed.Add(e.TaskNum);
            crane.StackerCraneTaskCompletedEventHandler += handler;
            Assert.True(crane.SendCommand(new CraneCommand { TaskNum = 9 }));
            Assert.Equal("00000009", _fixture.Plc.Execute("READ DB2 0 4"));
            Thread.Sleep(700);
            Assert.Empty(completed);
            // 0005 in the work word at offset 8 is the completed code; the event comes from a
            // background check, so Until polls every 100 ms for up to 5 s.
            _fixture.Plc.Execute("WRITE DB1 8 0005");
            ProgramFixture.Until(() => completed.Count == 1, 5);
            Assert.Equal((9, 9), (completed[0], crane.LastTaskNum));

            //上一个任务仍为工作完成时下发新任务，等新任务开始后再完成才触发
            Thread.Sleep(300);
            // The work word still holds 0005 from task 9, yet no second event fires while DB1
            // reports task 9. The event for 10 comes only after DB1 shows task 0000000A with work
            // word 0001 and then 0005.
            Assert.True(crane.SendCommand(new CraneCommand { TaskNum = 10 }));
            Thread.Sleep(700);
            Assert.Single(completed);
            _fixture.Plc.Execute("WRITE DB1 0 0000000A000100010001");
            Thread.Sleep(700);
            _fixture.Plc.Execute("WRITE DB1 8 0005");
            ProgramFixture.Until(() => completed.Count == 2, 5);
            Assert.Equal(10, completed[1]);
            // The handler is removed so the list stops growing when later tests drive the shared
            // SC01.
            crane.StackerCraneTaskCompletedEventHandler -= handler;

            //完成检测中的异常写入设备的异常日志
            var badDetails = crane.DeviceProtocolDetailDTOs.Select(x => x.ProtocolDetailType == "WorkCompleted" ? new DeviceProtocolDetailDTO { DeviceProParamName = x.DeviceProParamName, ProtocolDetailType = x.ProtocolDetailType, ProtocalDetailValue = "完成" } : x).ToList();
            // This copy of the crane has only its WorkCompleted detail replaced, with the text 完成
            // as its value, and the test expects the completion check to log 堆垛机任务完成检测异常 under
            // SC97.
            var badCrane = new CommonStackerCrane(crane.Communicator, crane.DeviceProDTOs, badDetails, "SC97", "配置错误堆垛机");
            // The number of pieces is counted before sending, so the wait below passes only on a
            // new error entry, even if the log file already holds older ones.
            int errors = ProgramFixture.ReadLog("Error_SC97").Split("堆垛机任务完成检测异常").Length;
            Assert.True(badCrane.SendCommand(new CraneCommand { TaskNum = 11 }));
            ProgramFixture.Until(() => ProgramFixture.ReadLog("Error_SC97").Split("堆垛机任务完成检测异常").Length > errors, 5);
        }
    }
}
