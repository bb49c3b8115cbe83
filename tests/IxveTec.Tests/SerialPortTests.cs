/*
 * Checks that starting the scheduler builds a serial-port device from a database row, using
 * DeviceIp as the port path and DevicePort as the baud rate. socat supplies a linked
 * pseudo-terminal pair so that a real port exists. The device is disposed and the port is opened
 * again to show it was released. Finally the device is taken out of the shared device list.
 */
using System.Diagnostics;
using DORDEBEXWCS_Communicator;
using DORDEBEXWCS_Core.Seed;
using IxveTec.Models;
using IxveTec.QuartzNet;
using Xunit;

namespace IxveTec.Tests
{
    [Collection("Program")]
    public class SerialPortTests
    {
        private readonly ProgramFixture _fixture;

        public SerialPortTests(ProgramFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task SerialPortDevice_IsCreatedByTheStart_OverThePortNamedByDeviceIp()
        {
            string port = System.IO.Path.Combine(Directory.CreateTempSubdirectory("tty").FullName, "ttyWCS");
            // socat creates two linked pseudo-terminals and symlinks one of them to the temp path.
            using var socat = Process.Start("socat", $"pty,raw,echo=0,link={port} pty,raw,echo=0");
            // The symlink appears asynchronously, so the test waits for it before inserting the
            // row that points at it.
            ProgramFixture.Until(() => File.Exists(port), 5);
            _fixture.Get<DBContext>().Db.Insertable(new Dt_DeviceInfo { DeviceCode = "SP01", DeviceName = "串口设备", DeviceType = "SerialPortDevice", DeviceStatus = "1", DeviceIp = port, DevicePort = 9600, DevicePlcType = "BaseSerialPortCommunicator" }).ExecuteCommand();

            await _fixture.Get<QuartzNetExtension>().StartAsync();
            var device = (SerialPortDevice)_fixture.Get<Storage>().GetDevice("SP01");
            Assert.Equal("串口设备", device.DeviceName);
            device.Dispose();
            // Opening the port again succeeds only if Dispose released it.
            using var reopened = new BaseSerialPortCommunicator(port, 9600, "重新打开");
            Assert.True(reopened.Connect());
            Assert.False(new BaseSerialPortCommunicator(port + "X", 9600, "不存在").Connect());
            // Storage.Devices is static and shared by the collection, so the device is removed to
            // keep other tests from seeing it.
            Storage.Devices.Remove(device);
            socat.Kill();
        }
    }
}
