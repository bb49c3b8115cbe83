/*
 * Drives one conveyor line over a PLC communicator, turning enum parameter names and child codes
 * into addresses through the protocol entries given to the constructor. Construction launches a
 * background task that reads the first entry every 500 ms and stores success or failure.
 * IsConnected ANDs that stored result with the communicator's own state. GetValue, SetValue,
 * ReadCustomer and SendCommand refuse to run when IsConnected is false, then locate an entry and
 * operate at its address. IsOccupied checks live status values against protocol detail rows, and
 * Dispose ends the probe loop before disposing the communicator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using DORDEBEXWCS_Communicator;
using IxveTec.DTO;

namespace IxveTec
{
    [Description("输送线")]
    public class CommonConveyorLine : IConveyorLine
    {
        private readonly BaseCommunicator _communicator;
        private readonly List<DeviceProDTO> _deviceProDTOs;
        private readonly List<DeviceProtocolDetailDTO> _deviceProtocolDetailDTOs;
        /// <summary>
        /// Keeps the probe task looping; Dispose is the only code that sets it false.
        /// </summary>
        private bool _heartStart = true;
        /// <summary>
        /// The initial true means IsConnected relies only on the communicator until the first probe
        /// completes.
        /// </summary>
        private bool _isConnected = true;

        public BaseCommunicator Communicator => _communicator;
        public List<DeviceProDTO> DeviceProDTOs => _deviceProDTOs;
        public List<DeviceProtocolDetailDTO> DeviceProtocolDetailDTOs => _deviceProtocolDetailDTOs;

        public readonly string _deviceCode;
        public string DeviceCode => _deviceCode;

        public readonly string _deviceName;
        public string DeviceName => _deviceName;
        /// <summary>
        /// False as soon as either the communicator drops or the most recent probe read threw.
        /// </summary>
        public bool IsConnected => Communicator.IsConnected && _isConnected;

        public CommonConveyorLine(BaseCommunicator communicator, List<DeviceProDTO> deviceProDTOs, List<DeviceProtocolDetailDTO> deviceProtocolDetailDTOs, string deviceCode, string deviceName)
        {
            _communicator = communicator;
            _deviceProDTOs = deviceProDTOs;
            _deviceProtocolDetailDTOs = deviceProtocolDetailDTOs;
            _deviceCode = deviceCode;
            _deviceName = deviceName;
            CheckConnect();
        }

        private void CheckConnect()
        {
            Task.Run(() =>
            {
                while (_heartStart)
                {
                    try
                    {
                        // With no entries the probe cannot read anything, so the line is reported
                        // disconnected.
                        var devicePro = _deviceProDTOs.FirstOrDefault();
                        if (devicePro == null)
                        {
                            _isConnected = false;
                        }
                        else
                        {
                            // The read result is ignored; an exception is the only failure signal.
                            _ = Communicator.ReadAsObj(devicePro.DeviceProAddress, devicePro.DeviceDataType);
                            _isConnected = true;
                        }
                    }
                    catch (Exception)
                    {
                        _isConnected = false;
                    }
                    // Dispose takes effect at the loop's next condition check, at most one 500 ms
                    // sleep later.
                    System.Threading.Thread.Sleep(500);
                }
            });
        }


        public TResult GetValue<TEnum, TResult>(TEnum value, string deviceChildCode) where TEnum : Enum
        {
            if (!IsConnected) { throw new Exception("通讯连接错误，请检查网络"); }
            // value.ToString() yields the enum member name, which must equal DeviceProParamName
            // exactly; when several entries match, the first in list order is used.
            var devicePro = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == value.ToString() && x.DeviceChildCode == deviceChildCode);
            if (devicePro != null)
            {

                // Fails with InvalidCastException if TResult is not the runtime type of the boxed
                // value, e.g. asking for int when a short comes back.
                return (TResult)Communicator.ReadAsObj(devicePro.DeviceProAddress, devicePro.DeviceDataType);
            }
            throw new Exception("读取数据错误,未在协议信息里面找到参数" + value.ToString());
        }

        public void Heartbeat()
        {
        }

        public bool SendCommand<T>(T command, string deviceChildCode) where T : HslCommunication.IDataTransfer, new()
        {
            // Communicators other than SiemensS7 always throw here, whether connected or not.
            if (Communicator is DORDEBEXWCS_Communicator.SiemensS7)
            {
                if (!IsConnected) { throw new Exception("通讯连接错误，请检查网络"); }
                // The lowest-offset DeviceCommand entry for the child code is where the whole
                // command object is written; offsets 4 and 2 choose 2.
                var device = _deviceProDTOs
                  .Where(x => x.DeviceProParamType == "DeviceCommand" && x.DeviceChildCode == deviceChildCode)
                  .OrderBy(x => x.DeviceProOffset)
                  .FirstOrDefault();
                // A missing command entry yields false instead of an exception.
                if (device == null) return false;
                if (Communicator.WriteCustomer(device.DeviceProAddress, command)) { return true; }
                return false;
            }
            throw new Exception("暂不支持除西门子之外的PLC");
        }

        public T ReadCustomer<T>(string deviceChildCode) where T : HslCommunication.IDataTransfer, new()
        {
            if (!IsConnected) { throw new Exception("通讯连接错误，请检查网络"); }
            // Picks ReadDeviceCommand entries the same lowest-offset way, but throws below when
            // none exist.
            var devicePro = _deviceProDTOs
              .Where(x => x.DeviceProParamType == "ReadDeviceCommand" && x.DeviceChildCode == deviceChildCode)
              .OrderBy(x => x.DeviceProOffset)
              .FirstOrDefault();
            if (devicePro == null)
            {
                throw new Exception("未找到协议信息");
            }
            return Communicator.ReadCustomer<T>(devicePro.DeviceProAddress);
        }

        public bool SetValue<TEnum, TValue>(TEnum @enum, TValue value, string deviceChildCode) where TEnum : Enum
        {
            if (!IsConnected) { throw new Exception("通讯连接错误，请检查网络"); }
            // Lookup matches both the enum name and the child code; the first match decides the
            // address and data type.
            var devicePro = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == @enum.ToString() && x.DeviceChildCode == deviceChildCode);
            if (devicePro != null)
            {
                return Communicator.WriteObj(devicePro.DeviceProAddress, devicePro.DeviceDataType, value);
            }
            throw new Exception("写入数据错误,未在协议信息里面找到参数" + @enum.ToString());
        }

        public bool IsOccupied(string deviceChildCode)
        {
            // Only the communicator's flag gates this, and a false flag gives false without any
            // read.
            if (Communicator.IsConnected)
            {
                // Throws when no IsOccupied-type entry is configured for this child code.
                var devicePros = _deviceProDTOs.Where(x => x.DeviceProParamType == ConveyorLine.Enum.ConveyorLineStatus.IsOccupied.ToString() && x.DeviceChildCode == deviceChildCode).ToList();
                if (devicePros.Count == 0)
                {
                    throw new Exception();
                }
                for (int i = 0; i < devicePros.Count; i++)
                {
                    // After each read, the entry must have at least one detail row with its
                    // parameter name or an exception is thrown; a detail value equal to the read
                    // value's string, such as "1" for a read of 1, means occupied.
                    var readStatus = Communicator.ReadAsObj(devicePros[i].DeviceProAddress, devicePros[i].DeviceDataType);
                    //判断设备协议状态
                    if (_deviceProtocolDetailDTOs.FirstOrDefault(x => x.DeviceProParamName == devicePros[i].DeviceProParamName) == null)
                    {
                        throw new Exception();
                    }
                    if (_deviceProtocolDetailDTOs.FirstOrDefault(x => x.DeviceProParamName == devicePros[i].DeviceProParamName && x.ProtocalDetailValue.Equals(readStatus.ToString())) != null)
                    {
                        return true;
                    }
                }
            }
            // Not occupied when the communicator is down or no entry's value matched any detail
            // row.
            return false;
        }

        public void Dispose()
        {
            // Cleared first so the probe loop stops at its next check instead of probing
            // indefinitely after the communicator is disposed.
            _heartStart = false;
            _communicator.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
