/*
 * Wraps one PLC-connected roasting device so that callers read and write named parameters instead
 * of raw addresses. The constructor stores a communicator with two protocol lists, then starts a
 * background loop that probes the first protocol record every 500 ms to keep a connection flag
 * current. GetValue, SetValue, ReadCustomer and SendCommand each check IsConnected, find a
 * DeviceProDTO by child code plus parameter name or type, and pass its address to the
 * communicator. IsOccupied compares the values it reads against protocol detail values. Dispose
 * stops the loop and then disposes the communicator.
 */
using HslCommunication;
using DORDEBEXWCS_Communicator;
using System.ComponentModel;
using DORDEBEXWCS_Communicator;
using IxveTec.ConveyorLine.Enum;
using IxveTec.DTO;
using Quartz.Util;
using IxveTec;

namespace IxveTec
{
    [Description("Roast烘烤设备")]
    public class CommonRoast : IRoast
    {
        /// <summary>
        /// Used by both the background probe and every caller thread, and disposed in Dispose, so
        /// this instance owns it.
        /// </summary>
        private readonly BaseCommunicator _communicator;
        /// <summary>
        /// Every lookup matches DeviceChildCode together with a parameter name or type; the first
        /// entry also serves as the connection probe.
        /// </summary>
        private readonly List<DeviceProDTO> _deviceProDTOs;
        /// <summary>
        /// Read only by IsOccupied, as the list of values that count as occupied for each parameter
        /// name.
        /// </summary>
        private readonly List<DeviceProtocolDetailDTO> _deviceProtocolDetailDTOs;
        public readonly string _deviceCode;
       
        public readonly string _deviceName;

        public BaseCommunicator Communicator { get { return _communicator; } }
        public List<DeviceProDTO> DeviceProDTOs { get { return _deviceProDTOs; } }
        public List<DeviceProtocolDetailDTO> DeviceProtocolDetailDTOs { get { return _deviceProtocolDetailDTOs; } }

        public string DeviceCode => _deviceCode;

        public string DeviceName => _deviceName;

        /// <summary>
        /// Keeps the probe loop running; only Dispose sets it to false, and the loop stops after
        /// its current sleep.
        /// </summary>
        private bool _heartStart = true;
        /// <summary>
        /// Starts true, so IsConnected depends only on the communicator until the first probe
        /// finishes; the background task writes it and callers read it.
        /// </summary>
        private bool _isConnected = true;

        /// <summary>
        /// Both must be true: if the communicator reports connected but the last probe threw, the
        /// result is false and every guarded method throws.
        /// </summary>
        public bool IsConnected => Communicator.IsConnected && _isConnected;

        public CommonRoast(BaseCommunicator communicator, List<DeviceProDTO> deviceProDTOs, List<DeviceProtocolDetailDTO> deviceProtocolDetailDTOs,string deviceCode
            , string deviceName)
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
            // The task is neither awaited nor stored, so clearing _heartStart is the only way to
            // stop it.
            Task.Run(() =>
            {
                while (_heartStart)
                {
                    try
                    {
                        // The probe ignores child codes; while the list is empty the device stays
                        // marked disconnected.
                        var deviceProDTO = _deviceProDTOs.FirstOrDefault();
                        if (deviceProDTO==null)
                        {
                            _isConnected = false;
                        }
                        else
                        {
                            // The value read is discarded; the probe only checks whether the read
                            // throws.
                            Communicator.ReadAsObj(deviceProDTO.DeviceProAddress, deviceProDTO.DeviceDataType);
                            _isConnected = true;
                        }
                    }
                    catch (Exception)
                    {

                        _isConnected = false;

                    }
                    Thread.Sleep(500);
                }
            });
        }

        /// <summary>
        /// The enum member's name (from ToString) must equal DeviceProParamName. The cast unboxes,
        /// so TResult must be the exact runtime type ReadAsObj returns; a boxed short cast to int
        /// throws InvalidCastException.
        /// </summary>
        public TResult GetValue<TEnum, TResult>(TEnum value, string deviceChildCode) where TEnum : Enum
        {
            if (!IsConnected)
                throw new Exception("通讯连接错误，请检查网络");
            var devicePro = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == value.ToString() && x.DeviceChildCode == deviceChildCode);
            if (devicePro!=null)
            {
                return (TResult)Communicator.ReadAsObj(devicePro.DeviceProAddress, devicePro.DeviceDataType);
            }
            else
            {
                throw new Exception("读取数据错误,未在协议信息里面找到参数" + value.ToString());
            }

        }

        /// <summary>
        /// Works only with a MelsecA1ENetCommunicator and throws for any other type before it
        /// checks the connection. It uses the DeviceCommand record with the lowest DeviceProOffset,
        /// and returns false instead of throwing when none exists.
        /// </summary>
        public bool SendCommand<T>(T command, string deviceChildCode) where T : IDataTransfer, new()
        {
            if (Communicator is MelsecA1ENetCommunicator)
            {
                if (!IsConnected)
                    throw new Exception("通讯连接错误，请检查网络");
                var devicePro = _deviceProDTOs.Where(x => x.DeviceProParamType == "DeviceCommand" && x.DeviceChildCode == deviceChildCode).OrderBy(x=>x.DeviceProOffset).FirstOrDefault();
                if (devicePro==null)
                {   
                    return false;
                }
                if (Communicator.WriteCustomer(devicePro.DeviceProAddress, command))
                {
                    return true;
                }
                return false;
            }
            throw new Exception("暂不支持除西门子之外的PLC");
        }

        /// <summary>
        /// Selects records the same way as SendCommand but with type ReadDeviceCommand; it accepts
        /// any communicator and throws when no record matches.
        /// </summary>
        public T ReadCustomer<T>(string deviceChildCode) where T : IDataTransfer, new()
        {
            if (!IsConnected)
                throw new Exception("通讯连接错误，请检查网络");
            var devicePro = _deviceProDTOs.Where(x => x.DeviceProParamType == "ReadDeviceCommand" && x.DeviceChildCode == deviceChildCode).OrderBy(x => x.DeviceProOffset).FirstOrDefault();
            if (devicePro == null)
            {
                throw new Exception("未找到协议信息");
            }
            return Communicator.ReadCustomer<T>(devicePro.DeviceProAddress);
        }

        /// <summary>
        /// Mirrors GetValue: the same lookup rules and the same exception on a missing record; it
        /// returns the communicator's write result.
        /// </summary>
        public bool SetValue<TEnum, TValue>(TEnum @enum, TValue value, string deviceChildCode) where TEnum : Enum
        {
            if (!IsConnected)
                throw new Exception("通讯连接错误，请检查网络");
            var devicePro = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == @enum.ToString() && x.DeviceChildCode == deviceChildCode);
            if (devicePro != null)
            {
                return Communicator.WriteObj(devicePro.DeviceProAddress, devicePro.DeviceDataType, value);
            }
            else
            {
                throw new Exception("写入数据错误,未在协议信息里面找到参数" + @enum.ToString());
            }
        }
        public void Heartbeat()
        {
        }

        /// <summary>
        /// Checks only Communicator.IsConnected and ignores the probe flag; when disconnected it
        /// returns false instead of throwing. It returns true for the first IsOccupied record whose
        /// value, as a string, equals a detail value with the same parameter name; for example,
        /// reading 1 matches a detail value of "1".
        /// </summary>
        public bool IsOccupied(string deviceChildCode)
        {
            if (Communicator.IsConnected)
            {
                var resultDevicestatus = _deviceProDTOs.Where(x => x.DeviceProParamType == ConveyorLineStatus.IsOccupied.ToString() && x.DeviceChildCode == deviceChildCode).ToList();
                if (resultDevicestatus.Count == 0)
                    throw new Exception();
                for (int i = 0; i < resultDevicestatus.Count; i++)
                {
                    object readStatus = Communicator.ReadAsObj(resultDevicestatus[i].DeviceProAddress, resultDevicestatus[i].DeviceDataType);
                    // A status record with no detail entries throws instead of being skipped, so
                    // the records after it are never read.
                    if (_deviceProtocolDetailDTOs.FirstOrDefault(x => x.DeviceProParamName == resultDevicestatus[i].DeviceProParamName) == null)
                        throw new Exception();
                    if (_deviceProtocolDetailDTOs.FirstOrDefault(x => x.DeviceProParamName == resultDevicestatus[i].DeviceProParamName && x.ProtocalDetailValue.Equals(readStatus.ToString())) != null)
                    {
                        return true;
                    }
                }
            }
            // Reached when disconnected or when no value read matched any detail entry.
            return false;
        }

        public void Dispose()
        {
            // The loop is stopped first, so that the probe stops reading before the communicator
            // is disposed.
            _heartStart = false;
            _communicator.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
