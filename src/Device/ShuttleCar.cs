/*
 * Wraps a shuttle car PLC behind a BaseCommunicator and resolves each read, write or command to
 * the address and data type of a configured DeviceProDTO. Entries can be picked per child device
 * through DeviceChildCode; the overloads without a child code take the first entry with the
 * matching name. The constructor starts a background probe that reads the first configured entry
 * every 500 ms and keeps a connection flag until Dispose stops it. Commands are written only
 * through Siemens S7 communicators, and no completion tracking is done.
 */
using System.ComponentModel;
using HslCommunication;
using DORDEBEXWCS_Communicator;
using IxveTec.DeviceBase;
using IxveTec.DTO;
using IxveTec.StackerCrane;
using IxveTec.StackerCrane.Enum;

namespace IxveTec
{
    [Description("穿梭车")]
    public class ShuttleCar : IShuttleCar
    {
        private readonly List<DeviceProDTO> _deviceProDTOs;
        private readonly List<DeviceProtocolDetailDTO> _deviceProtocolDetailDTOs;
        private readonly BaseCommunicator _communicator;
        /// <summary>
        /// Keeps the probe loop alive; Dispose clears it to end the loop.
        /// </summary>
        private bool _heartStart = true;
        /// <summary>
        /// Latest probe result; it starts true, so only the communicator's flag counts until the
        /// first probe finishes.
        /// </summary>
        private bool _isConnected = true;


        public BaseCommunicator Communicator
        {
            get
            {
                return _communicator;
            }
        }
        public List<DeviceProDTO> DeviceProDTOs
        {
            get
            {
                return _deviceProDTOs;
            }
        }

        public List<DeviceProtocolDetailDTO> DeviceProtocolDetailDTOs
        {
            get
            {
                return _deviceProtocolDetailDTOs;
            }
        }

        public readonly string _deviceCode;
        public readonly string _deviceName;
        public string DeviceCode
        {
            get
            {
                return _deviceCode;
            }
        }
        public string DeviceName
        {
            get
            {
                return _deviceName;
            }
        }

        public bool IsConnected
        {
            get
            {
                // Both the communicator and the last probe must report a connection.
                return Communicator.IsConnected && _isConnected;
            }
        }
        public ShuttleCar(BaseCommunicator communicator, List<DeviceProDTO> deviceProDTOs, List<DeviceProtocolDetailDTO> deviceProtocolDetailDTOs, string deviceCode, string deviceName)
        {
            _communicator = communicator;
            _deviceProDTOs = deviceProDTOs;
            _deviceProtocolDetailDTOs = deviceProtocolDetailDTOs;
            _deviceCode = deviceCode;
            _deviceName = deviceName;
            // The probe starts right away, so every field is set before this call.
            CheckConnect();

        }

        private void CheckConnect()
        {

            // Probe read exceptions mark the car disconnected but do not stop the loop; with an
            // empty entry list the car always reports disconnected.
            Task.Run(() =>
            {
                while (_heartStart)
                {
                    try
                    {
                        var deviceProDTO = _deviceProDTOs.FirstOrDefault();
                        if (deviceProDTO == null)
                        {
                            _isConnected = false;
                        }
                        else
                        {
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
        /// Ignores child codes, so when several child devices share a parameter name, the first
        /// listed entry is read.
        /// </summary>
        public TResult GetValue<TEnum, TResult>(TEnum value) where TEnum : Enum
        {

            if (!IsConnected)
            {
                throw new Exception("通讯连接错误，请检查网络");
            }
            var deviceProDTO = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == value.ToString());
            if (deviceProDTO != null)
            {
                // The unboxing cast needs TResult to match exactly the type ReadAsObj returns.
                return (TResult)Communicator.ReadAsObj(deviceProDTO.DeviceProAddress, deviceProDTO.DeviceDataType);
            }
            throw new Exception($"读取数据错误,未在协议信息里面找到参数{value.ToString()}");

        }
        /// <summary>
        /// Matches both the enum member name and the child code and throws if no entry fits.
        /// </summary>
        public TResult GetValue<TEnum, TResult>(TEnum value, string deviceChildCode) where TEnum : Enum
        {
            if (!IsConnected)
            {
                throw new Exception("通讯连接错误，请检查网络");
            }

            var deviceProDTO = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == value.ToString() && x.DeviceChildCode == deviceChildCode);
            if (deviceProDTO != null)
            {
                    return (TResult)Communicator.ReadAsObj(deviceProDTO.DeviceProAddress, deviceProDTO.DeviceDataType);
            }
            throw new Exception($"读取数据错误,未在协议信息里面找到参数{value.ToString()}");
        }

        public void Heartbeat()
        {
        }

        /// <summary>
        /// Only S7 communicators are supported. Writes to the child's DeviceCommand entry with the
        /// lowest offset and returns false if no such entry exists or the write fails.
        /// </summary>
        public bool SendCommand<T>(T command, string deviceChildCode) where T : IDataTransfer, new()
        {
            if (Communicator is SiemensS7)
            {
                if (!IsConnected)
                {
                    throw new Exception("通讯连接错误，请检查网络");
                }
                var deviceProDTO = _deviceProDTOs.Where(x => x.DeviceProParamType == "DeviceCommand" && x.DeviceChildCode == deviceChildCode).OrderBy(x => x.DeviceProOffset).FirstOrDefault();
                if (deviceProDTO == null)
                {
                    return false;
                }
                if (Communicator.WriteCustomer(deviceProDTO.DeviceProAddress, command))
                {
                    return true;
                }
                return false;
            }
            else
            {
                throw new Exception("暂不支持除西门子之外的PLC");
            }
        }

        /// <summary>
        /// Writes to the entry for this name and child code and returns WriteObj's result.
        /// </summary>
        public bool SetValue<TEnum, TValue>(TEnum @enum, TValue value, string deviceChildCode) where TEnum : Enum
        {
            if (!IsConnected)
            {
                throw new Exception("通讯连接错误，请检查网络");
            }
            var deviceProDTO = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == @enum.ToString() && x.DeviceChildCode == deviceChildCode);
            if (deviceProDTO != null)
            {
                return Communicator.WriteObj(deviceProDTO.DeviceProAddress, deviceProDTO.DeviceDataType, value);
            }
            throw new Exception($"写入数据错误,未在协议信息里面找到参数{@enum.ToString()}");
        }

        /// <summary>
        /// Takes the first entry with this name regardless of child code.
        /// </summary>
        public bool SetValue<TEnum, TValue>(TEnum @enum, TValue value) where TEnum : Enum
        {
            if (!IsConnected)
            {
                throw new Exception("通讯连接错误，请检查网络");
            }
            var deviceProDTO = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == @enum.ToString());
            if (deviceProDTO != null)
            {
                return Communicator.WriteObj(deviceProDTO.DeviceProAddress, deviceProDTO.DeviceDataType, value);
            }
            throw new Exception($"写入数据错误,未在协议信息里面找到参数{@enum.ToString()}");
        }
        /// <summary>
        /// Ends the probe loop after its current sleep and disposes the communicator passed to the
        /// constructor.
        /// </summary>
        public void Dispose()
        {
            _heartStart = false;
            _communicator.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
