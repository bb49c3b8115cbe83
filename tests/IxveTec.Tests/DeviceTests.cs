/*
 * Device classes are tested against a fresh PlcServer for each test, each device connected through
 * a communicator created by reflection from its type name. The tests cover finding an address by
 * protocol parameter name with and without a child code, and packing a command object into
 * big-endian bytes and reading it back. They also cover occupancy checks against protocol details,
 * losing and regaining the connection, and turning a status code into an enum. Each test builds
 * its own DeviceProDTO list with Pro, so none of them depends on seed data.
 */
using System.Reflection;
using DORDEBEXWCS_Communicator;
using IxveTec.DeviceBase;
using IxveTec.DTO;
using PlcStandIn;
using Xunit;

namespace IxveTec.Tests
{
    /// <summary>
    /// Enum values are matched to protocols by name: Speed appears in the lists below, and Unknown
    /// never does, so it triggers the not-found errors.
    /// </summary>
    public enum TestParam
    {
        Speed,
        Unknown
    }

    /// <summary>
    /// Packed in property order: a 2-byte short, a 4-byte int, then a string slot of 6 data bytes
    /// behind a 2-byte header. The header's first byte is 08 and its second is the number of bytes
    /// used.
    /// </summary>
    public class TestCommand : DeviceCommand
    {
        public short TaskNum { get; set; }
        public int Barcode { get; set; }
        [DataLength(6)]
        public string Code { get; set; }
    }

    /// <summary>
    /// Covers one-byte char and sbyte, negative values in two's complement, and a multi-byte UTF-8
    /// string whose used length counts bytes: 库 takes three.
    /// </summary>
    public class SignedCommand : DeviceCommand
    {
        public char Flag { get; set; }
        public sbyte Step { get; set; }
        public short Offset { get; set; }
        public int Position { get; set; }
        [DataLength(4)]
        public string Name { get; set; }
    }

    /// <summary>
    /// 设备类经通讯类读写 PLC 替身，通讯类按 QuartzNetExtension 的方式由类型名创建并连接
    /// </summary>
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose a free port; xUnit builds a new instance for each test, so
        /// each test gets its own server, which Dispose stops.
        /// </summary>
        private readonly PlcServer _plc = new PlcServer(0);

        public DeviceTests()
        {
            _plc.Start();
        }

        private BaseCommunicator Connect(string devicePlcType)
        {
            // The type is looked up by name in the DORDEBEXWCS_Communicator assembly and built
            // with (ip, port, name); a name that does not exist gives a null type, and
            // CreateInstance then throws.
            var type = Assembly.Load(nameof(DORDEBEXWCS_Communicator)).GetType($"{nameof(DORDEBEXWCS_Communicator)}.{devicePlcType}");
            var communicator = (BaseCommunicator)Activator.CreateInstance(type, "127.0.0.1", _plc.Port, "测试设备");
            Assert.True(communicator.Connect());
            return communicator;
        }

        /// <summary>
        /// The child code defaults to L1 and the PLC type to SiemensS7, so most protocols below
        /// differ only in name, parameter type, block and offset.
        /// </summary>
        private static DeviceProDTO Pro(string name, string paramType, string block, decimal offset, string dataType, string childCode = "L1", string plcType = "SiemensS7")
        {
            return new DeviceProDTO { DeviceProParamName = name, DeviceProParamType = paramType, DeviceProDataBlock = block, DeviceProOffset = offset, DeviceDataType = dataType, DeviceChildCode = childCode, DevicePlcType = plcType };
        }

        [Fact]
        public void GetValueAndSetValue_FindTheAddressByProtocolName_WithAndWithoutChildCode()
        {
            // There are two Speed protocols: C1 at DB5 offset 0 and C2 at offset 2. SetValue with
            // C2 writes 7 as 0007 at byte 2. GetValue without a child code reads offset 0, here
            // 0x0102, so the first matching entry is used.
            var car = new ShuttleCar(Connect("SiemensS7"), new List<DeviceProDTO> { Pro("Speed", "Read", "DB5", 0, "int", "C1"), Pro("Speed", "Read", "DB5", 2, "int", "C2") }, new List<DeviceProtocolDetailDTO>(), "RGV01", "穿梭车");
            Assert.True(car.SetValue(TestParam.Speed, 7, "C2"));
            Assert.Equal("0007", _plc.Execute("READ DB5 2 2"));
            _plc.Execute("WRITE DB5 0 0102");
            Assert.Equal((short)0x0102, car.GetValue<TestParam, short>(TestParam.Speed));
            Assert.Equal((short)7, car.GetValue<TestParam, short>(TestParam.Speed, "C2"));
            Assert.Equal("读取数据错误,未在协议信息里面找到参数Unknown", Assert.Throws<Exception>(() => car.GetValue<TestParam, short>(TestParam.Unknown, "C1")).Message);
            // The same not-found message appears when the name exists but no protocol has the
            // given child code, as with Speed and C9.
            Assert.Equal("写入数据错误,未在协议信息里面找到参数Speed", Assert.Throws<Exception>(() => car.SetValue(TestParam.Speed, 1, "C9")).Message);
            using var line = new CommonConveyorLine(Connect("SiemensS7"), new List<DeviceProDTO> { Pro("Speed", "Read", "DB5", 0, "int") }, new List<DeviceProtocolDetailDTO>(), "CL01", "输送线");
            Assert.Equal("写入数据错误,未在协议信息里面找到参数Unknown", Assert.Throws<Exception>(() => line.SetValue(TestParam.Unknown, (short)5, "L1")).Message);
            car.Dispose();
        }

        [Fact]
        public void SendCommand_WritesTheBlockBigEndian_AndReadCustomerReadsItBack()
        {
            // A DeviceCommand and a ReadDeviceCommand protocol both point at DB3 offset 0, so
            // ReadCustomer reads back exactly the block that SendCommand wrote.
            var protocols = new List<DeviceProDTO> { Pro("TaskNum", "DeviceCommand", "DB3", 0, "int"), Pro("TaskNum", "ReadDeviceCommand", "DB3", 0, "int") };
            var line = new CommonConveyorLine(Connect("SiemensS7"), protocols, new List<DeviceProtocolDetailDTO>(), "CL01", "输送线");
            Assert.True(line.SendCommand(new TestCommand { TaskNum = 0x0102, Barcode = 5, Code = "AB" }, "L1"));
            // 0102 is TaskNum and 00000005 is Barcode. The string slot follows: header 08 02 (two
            // bytes used), AB as 4142, and four zero bytes, 14 bytes in all.
            Assert.Equal("0102" + "00000005" + "0802" + "4142" + "00000000", _plc.Execute("READ DB3 0 14"));
            var read = line.ReadCustomer<TestCommand>("L1");
            Assert.Equal((0x0102, 5, "AB"), (read.TaskNum, read.Barcode, read.Code));
            // No DeviceCommand protocol has child code L9, so SendCommand returns false instead of
            // throwing.
            Assert.False(line.SendCommand(new TestCommand(), "L9"));
            //字符、有符号字节、负数与多字节字符串：长度按编码后的字节计，过长截断
            Assert.True(line.SendCommand(new SignedCommand { Flag = 'A', Step = -2, Offset = -1, Position = -3, Name = "库" }, "L1"));
            // 41 is 'A', FE is -2, FFFF is -1 and FFFFFFFD is -3. The 4-byte name slot holds
            // header 06 03, then 库 as E5BA93, then one zero byte.
            Assert.Equal("41" + "FE" + "FFFF" + "FFFFFFFD" + "0603E5BA9300", _plc.Execute("READ DB3 0 14"));
            var signed = line.ReadCustomer<SignedCommand>("L1");
            Assert.Equal(('A', (sbyte)-2, (short)-1, -3, "库"), (signed.Flag, signed.Step, signed.Offset, signed.Position, signed.Name));
            // Skipping the first 8 bytes (char, sbyte, short, int) leaves the name slot: ABCDEFG
            // is cut to its first 4 bytes, and the used-length byte is 04.
            Assert.Equal("0604" + "41424344", Convert.ToHexString(new SignedCommand { Name = "ABCDEFG" }.ToSource().Skip(8).ToArray()));
            line.Dispose();

            var melsecLine = new CommonConveyorLine(Connect("MelsecA1ENetCommunicator"), protocols, new List<DeviceProtocolDetailDTO>(), "CL02", "输送线");
            // Over the Melsec communicator, the conveyor line's SendCommand throws this message
            // instead of writing.
            Assert.Equal("暂不支持除西门子之外的PLC", Assert.Throws<Exception>(() => melsecLine.SendCommand(new TestCommand(), "L1")).Message);
            melsecLine.Dispose();

            var roast = new CommonRoast(Connect("MelsecA1ENetCommunicator"), new List<DeviceProDTO> { Pro("Command", "DeviceCommand", "D100", 0, "int", "R1", "Melsec") }, new List<DeviceProtocolDetailDTO>(), "HK01", "烘箱");
            Assert.True(roast.SendCommand(new TestCommand { TaskNum = 3, Barcode = 4, Code = "C" }, "R1"));
            // The word address D100 ends up at byte 200 of area D. The 9 bytes read are a 2-byte
            // TaskNum, a 4-byte Barcode, header 08 01, and 43 for C.
            Assert.Equal("0003" + "00000004" + "0801" + "43", _plc.Execute("READ D 200 9"));
            roast.Dispose();
        }

        [Fact]
        public void IsOccupied_ComparesThePlcValueWithTheProtocolDetail()
        {
            // The detail counts the IsOccupied signal as occupied when the PLC value equals 1; the
            // untouched DB4 reads 0, so the elevator is free at first.
            var details = new List<DeviceProtocolDetailDTO> { new DeviceProtocolDetailDTO { DeviceProParamName = "IsOccupied", ProtocalDetailValue = "1", ProtocolDetailType = "IsOccupied" } };
            var elevator = new IxveTec.Elevator.CommonElevator(Connect("SiemensS7"), new List<DeviceProDTO> { Pro("IsOccupied", "IsOccupied", "DB4", 0, "int") }, details, "TSJ01", "提升机");
            Assert.False(elevator.IsOccupied("L1"));
            _plc.Execute("WRITE DB4 0 0001");
            Assert.True(elevator.IsOccupied("L1"));
            elevator.Dispose();

            var agv = new AGV(Connect("SiemensS7"), new List<DeviceProDTO> { Pro("Speed", "Read", "DB4", 0, "int") }, details, "AGV01", "AGV");
            // This AGV's protocols have no IsOccupied entry, so the check throws instead of
            // answering false.
            Assert.Throws<Exception>(() => agv.IsOccupied("L1"));
            agv.Dispose();

            //各子设备只看自己的占用信号，任一信号占用即为占用；明细按协议参数名匹配
            var pros = new List<DeviceProDTO> { Pro("L1占用", "IsOccupied", "DB6", 0, "int", "L1"), Pro("L2占用1", "IsOccupied", "DB6", 2, "int", "L2"), Pro("L2占用2", "IsOccupied", "DB6", 4, "int", "L2") };
            var byName = pros.Select(x => new DeviceProtocolDetailDTO { DeviceProParamName = x.DeviceProParamName, ProtocalDetailValue = "1", ProtocolDetailType = "IsOccupied" }).ToList();
            // Bytes 0–5 hold three words: 0000 (L1's only signal), 0000 (L2's first) and 0001
            // (L2's second). So L1 is free and L2 is occupied through a single signal.
            _plc.Execute("WRITE DB6 0 000000000001");
            foreach (var type in new[] { typeof(CommonConveyorLine), typeof(AGV), typeof(IxveTec.Elevator.CommonElevator), typeof(CommonRoast), typeof(CommonRoastZ) })
            {
                // Every device type is built through the same five-argument constructor and called
                // dynamically, so all five are held to the same rule.
                dynamic device = Activator.CreateInstance(type, Connect("SiemensS7"), pros, byName, "D01", type.Name);
                Assert.Equal((false, true), ((bool)device.IsOccupied("L1"), (bool)device.IsOccupied("L2")));
                device.Dispose();
            }
        }

        [Fact]
        public void LostConnection_MakesTheDeviceOffline_ItReconnects_AndDisposeStopsTheWatch()
        {
            var agv = new AGV(Connect("SiemensS7"), new List<DeviceProDTO> { Pro("Speed", "Read", "DB1", 0, "int") }, new List<DeviceProtocolDetailDTO>(), "AGV01", "AGV");
            int port = _plc.Port;
            _plc.Dispose();
            // The device watches its connection in the background; once the server stops,
            // IsConnected must turn false within 5 s.
            ProgramFixture.Until(() => !agv.IsConnected, 5);
            // While the device is offline, a read fails with this network message rather than a
            // protocol lookup error.
            Assert.Equal("通讯连接错误，请检查网络", Assert.Throws<Exception>(() => agv.GetValue<TestParam, short>(TestParam.Speed, "L1")).Message);

            // The new server takes the old port, so the AGV's communicator can reconnect to the
            // same address.
            using var restarted = new PlcServer(port);
            restarted.Start();
            ProgramFixture.Until(() => agv.IsConnected, 5);
            agv.Dispose();
            // Dispose leaves the device disconnected, and the 1.5 s pause checks that no watch
            // loop connects it again while the server is still up.
            Thread.Sleep(1500);
            Assert.False(agv.IsConnected);
        }

        [Fact]
        public void SpeStackerCrane_CastsThePlcCodeIntoTheStatusEnum()
        {
            var details = new List<DeviceProtocolDetailDTO>
            {
                new DeviceProtocolDetailDTO { DeviceProParamName = "StackerCraneWorkStatus", ProtocalDetailValue = "3", ProtocolDetailType = "Putting" },
                new DeviceProtocolDetailDTO { DeviceProParamName = "备用工作状态", ProtocalDetailValue = "1", ProtocolDetailType = "PickUp" }
            };
            //第一个协议的值未匹配时继续检查下一个协议
            var crane = new SpeStackerCrane(Connect("SiemensS7"), new List<DeviceProDTO> { Pro("备用工作状态", "StackerCraneWorkStatus", "DB1", 10, "int"), Pro("StackerCraneWorkStatus", "StackerCraneWorkStatus", "DB1", 8, "int") }, details, "SC02", "堆垛机2");
            // The first protocol, 备用工作状态 at offset 10, reads 0 and matches no detail. The lookup
            // then moves on to offset 8, where 3 matches the Putting detail.
            _plc.Execute("WRITE DB1 8 0003");
            Assert.Equal(StackerCrane.Enum.StackerCraneWorkStatus.Putting, crane.GetStackerCraneStatus<StackerCrane.Enum.StackerCraneWorkStatus>());
            // 9 matches neither detail, so the result is Unkonw.
            _plc.Execute("WRITE DB1 8 0009");
            Assert.Equal(StackerCrane.Enum.StackerCraneWorkStatus.Unkonw, crane.GetStackerCraneStatus<StackerCrane.Enum.StackerCraneWorkStatus>());
            crane.Dispose();
        }

        public void Dispose()
        {
            _plc.Dispose();
        }
    }
}
