/*
 * Drives one elevator PLC through a shared communicator and resolves each named parameter to an
 * address using the device's protocol entries. A background loop started by the constructor probes
 * the first protocol entry every 500 ms and keeps a connection flag. GetValue, SetValue,
 * SendCommand and ReadCustomer check that flag before touching the PLC. Reads and writes look up
 * entries by enum member name or by parameter type, plus a child device code, and IsOccupied
 * compares read values with protocol detail rows. Dispose stops the probe loop and disposes the
 * communicator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DORDEBEXWCS_Communicator;
using IxveTec.DTO;
using HslCommunication;
using System.Threading;
using IxveTec.ConveyorLine.Enum;

namespace IxveTec.Elevator
{
    public class CommonElevator : IElevator
    {
        private readonly BaseCommunicator _communicator;
        public BaseCommunicator Communicator { get => _communicator; }
        /// <summary>
        /// Protocol entries shared by every lookup; the first entry also serves as the connection
        /// probe, so their order matters.
        /// </summary>
        private readonly List<DeviceProDTO> _deviceProDTOs;
        /// <summary>
        /// 设备协议信息
        /// </summary>
        public List<DeviceProDTO> DeviceProDTOs { get => _deviceProDTOs; }
        private readonly List<DeviceProtocolDetailDTO> _deviceProtocolDetailDTOs;
        /// <summary>
        /// 设备参数信息
        /// </summary>
        public List<DeviceProtocolDetailDTO> DeviceProtocolDetailDTOs { get => _deviceProtocolDetailDTOs; }

        /// <summary>
        /// 设备编码
        /// </summary>
        public readonly string _deviceCode;

        /// <summary>
        /// 设备名称
        /// </summary>
        public readonly string _deviceName;

        /// <summary>
        /// 设备主机编码
        /// </summary>
        public string DeviceCode => _deviceCode;

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName => _deviceName;

        /// <summary>
        /// 判断设备是否连接
        /// </summary>
        public bool IsConnected => Communicator.IsConnected && _isConnected;

        /// <summary>
        /// Keeps the probe loop running; Dispose clears it to end the loop.
        /// </summary>
        private bool _heartStart = true;


        /// <summary>
        /// Starts true, so until the first probe finishes IsConnected depends only on the
        /// communicator.
        /// </summary>
        private bool _isConnected = true;



        public CommonElevator(BaseCommunicator communicator, List<DeviceProDTO> deviceProDTOs, List<DeviceProtocolDetailDTO> deviceProtocolDetailDTOs, string deviceCode, string deviceName)
        {
            _communicator = communicator;
            _deviceProDTOs = deviceProDTOs;
            _deviceProtocolDetailDTOs = deviceProtocolDetailDTOs;
            _deviceCode = deviceCode;
            _deviceName = deviceName;

            // Starting the probe here means the loop runs for the object's whole lifetime, until
            // Dispose is called.
            CheckConnect();
        }

        /// <summary>
        /// 读取一个值，判断设备之间的通讯是否正常
        /// </summary>
        private void CheckConnect()
        {
            // Each pass reads the first protocol entry and records whether the read succeeded. An
            // empty protocol list or any exception leaves the flag false until a later pass
            // succeeds, and every pass then sleeps 500 ms.
            Task.Run(() =>
            {
                while (_heartStart)
                {
                    try
                    {
                        var needreadData = _deviceProDTOs.FirstOrDefault();
                        //读取一个数据，判断是否读取到了值
                        if (needreadData == null)
                        {
                            _isConnected = false;
                        }
                        else
                        {
                            // The value read is discarded; only whether ReadAsObj returns without
                            // throwing matters.
                            Communicator.ReadAsObj(needreadData.DeviceProAddress, needreadData.DeviceDataType);
                            _isConnected = true;
                        }
                    }
                    catch (System.Exception)
                    {
                        _isConnected = false;
                    }
                    Thread.Sleep(500);
                }
            });
        }




        /// <summary>
        /// 向设备获取一个值
        /// </summary>
        /// <typeparam name="TEnum">枚举类型</typeparam>
        /// <typeparam name="TResult">返回值类型</typeparam>
        /// <param name="value">读取的值</param>
        /// <param name="deviceChildCode">设备子系统编码</param>
        /// <returns>返回查询到的值</returns>
        public TResult GetValue<TEnum, TResult>(TEnum value, string deviceChildCode) where TEnum : System.Enum
        {
            if (!IsConnected)
            {
                throw new System.Exception($"通讯连接错误，请检查网络");
            }
            // value.ToString() yields the enum member name, so a member named Floor matches
            // entries named Floor, and the first entry that also matches the child code is used.
            var devicePro = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == value.ToString() && x.DeviceChildCode == deviceChildCode);
            if (devicePro != null)
            {
                // The cast from object is an unboxing or reference cast, so TResult must be
                // exactly the type that ReadAsObj returns for DeviceDataType, otherwise
                // InvalidCastException is thrown.
                return (TResult)Communicator.ReadAsObj(devicePro.DeviceProAddress, devicePro.DeviceDataType);
            }
            else
            {
                throw new System.Exception($"读取数据错误,未在协议信息里面找到参数" + value.ToString());
            }
        }

        /// <summary>
        /// 心跳方法
        /// </summary>
        public void Heartbeat()
        {
        }

        /// <summary>
        /// 设备下发指令
        /// </summary>
        /// <typeparam name="T">指令类型</typeparam>
        /// <param name="command">指令内容</param>
        /// <param name="deviceChildCode">设备子系统编码</param>
        /// <returns>返回值bool类型(等于true说明写入成功，其余情况写入失败)</returns>
        public bool SendCommand<T>(T command, string deviceChildCode) where T : IDataTransfer, new()
        {
            // Only a SiemensS7 communicator is accepted; any other throws before the connection
            // check.
            if (Communicator is SiemensS7)
            {
                if (!IsConnected)
                {
                    throw new System.Exception($"通讯连接错误，请检查网络");
                }
                // Uses the DeviceCommand entry with the lowest offset for this child code as the
                // start address of the write; when there is none the method returns false rather
                // than throwing.
                var devicePro = _deviceProDTOs.Where(x => x.DeviceProParamType == "DeviceCommand" && x.DeviceChildCode == deviceChildCode).OrderBy(x => x.DeviceProOffset).FirstOrDefault();
                if (devicePro == null)
                {
                    return false;
                }
                if (Communicator.WriteCustomer(devicePro.DeviceProAddress, command))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                throw new System.Exception($"暂不支持除西门子之外的PLC");
            }
        }

        /// <summary>
        /// 向PLC读取整个自定义类的值
        /// </summary>
        /// <typeparam name="T">IDataTransfer自定义接口类型</typeparam>
        /// <param name="deviceChildCode">设备子系统编码</param>
        /// <returns>返回自定义类的值</returns>
        public T ReadCustomer<T>(string deviceChildCode) where T : IDataTransfer, new()
        {
            if (!IsConnected)
            {
                throw new System.Exception($"通讯连接错误，请检查网络");
            }
            // Chooses the address the same way as SendCommand but over ReadDeviceCommand entries,
            // and a missing entry throws instead of returning a default.
            var devicePro = _deviceProDTOs.Where(x => x.DeviceProParamType == "ReadDeviceCommand" && x.DeviceChildCode == deviceChildCode).OrderBy(x => x.DeviceProOffset).FirstOrDefault();
            if (devicePro == null)
            {
                throw new System.Exception($"未找到协议信息");
            }
            return Communicator.ReadCustomer<T>(devicePro.DeviceProAddress);

        }

        /// <summary>
        /// 设置设备里面的信息
        /// </summary>
        /// <typeparam name="TEnum">枚举类型</typeparam>
        /// <typeparam name="TValue">要改变的值类型</typeparam>
        /// <param name="enum">枚举类型</param>
        /// <param name="value">要改变的值</param>
        /// <param name="deviceChildCode">设备子系统编码</param>
        /// <returns></returns>
        public bool SetValue<TEnum, TValue>(TEnum @enum, TValue value, string deviceChildCode) where TEnum : System.Enum
        {
            if (!IsConnected)
            {
                throw new System.Exception($"通讯连接错误，请检查网络");
            }
            var devicePro = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == @enum.ToString() && x.DeviceChildCode == deviceChildCode);
            if (devicePro != null)
            {
                // Passes the value with the entry's DeviceDataType and returns WriteObj's result.
                return Communicator.WriteObj(devicePro.DeviceProAddress, devicePro.DeviceDataType, value);
            }
            else
            {
                throw new System.Exception($"写入数据错误,未在协议信息里面找到参数" + @enum.ToString());
            }
        }

        /// <summary>
        /// 设备是否占用
        /// </summary>
        /// <param name="deviceChildCode">设备子系统编码</param>
        /// <returns>返回设备是否占用</returns>
        public bool IsOccupied(string deviceChildCode)
        {
            // Checks only the communicator's state, not the probe flag, and returns false without
            // reading when it is disconnected.
            if (Communicator.IsConnected)
            {
                // Selects entries whose parameter type equals the IsOccupied member name of
                // ConveyorLineStatus; finding none for this child code throws.
                var devicePros = _deviceProDTOs.Where(x => x.DeviceProParamType == ConveyorLineStatus.IsOccupied.ToString() && x.DeviceChildCode == deviceChildCode).ToList();
                if (devicePros.Count == 0) throw new Exception();
                for (var i = 0; i < devicePros.Count; i++)
                {
                    var readStatus = Communicator.ReadAsObj(devicePros[i].DeviceProAddress, devicePros[i].DeviceDataType);

                    // Each entry must have at least one detail row for its parameter name,
                    // otherwise an exception is thrown.
                    var deviceProtocolDetail = _deviceProtocolDetailDTOs.FirstOrDefault(x => x.DeviceProParamName == devicePros[i].DeviceProParamName);
                    if (deviceProtocolDetail == null) throw new Exception();
                    // The device counts as occupied when any detail row for the parameter has a
                    // value text equal to the read value's string. For example a boxed true reads
                    // as True and matches only a row holding True. The first match returns;
                    // otherwise the next entry is checked, and false comes after all of them.
                    if (_deviceProtocolDetailDTOs.FirstOrDefault(x => x.DeviceProParamName == devicePros[i].DeviceProParamName && x.ProtocalDetailValue.Equals(readStatus.ToString())) != null)
                        return true;
                }
            }
            return false;
        }




        /// <summary>
        /// Clearing the flag ends the probe loop after its current pass and sleep, so one more read
        /// may reach the disposed communicator; that read's exception is caught and only sets the
        /// flag false.
        /// </summary>
        public void Dispose()
        {
            _heartStart = false;
            _communicator.Dispose();
            System.GC.SuppressFinalize(this);
        }
    }
}
