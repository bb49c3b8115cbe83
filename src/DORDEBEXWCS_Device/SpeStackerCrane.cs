/*
 * Wraps one PLC communicator as a stacker crane device and drives every read and write through two
 * configured protocol lists. The first list maps a parameter name or type to a PLC address and
 * data type. The second lists the allowed values for each parameter name. The constructor starts a
 * background loop that reads the first protocol entry every 500 ms and keeps a connection flag,
 * which IsConnected combines with the communicator's own state. Status reads match a read value
 * against the configured detail values and return -1 when nothing matches. Commands are written
 * only when the communicator is SiemensS7, and Dispose stops the polling loop before it disposes
 * the communicator.
 */
using HslCommunication;
using DORDEBEXWCS_Communicator;
using IxveTec.DTO;
using IxveTec.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using IxveTec.StackerCrane;

namespace IxveTec
{
    [Description("堆垛机2")]
    public class SpeStackerCrane : IStackerCrane
    {
        #region 属性
        /// <summary>
        /// Communicator used for all PLC reads and writes; Dispose disposes it, so the instance
        /// owns it.
        /// </summary>
        private BaseCommunicator _communicator;
        /// <summary>
        /// 设备协议信息实例
        /// </summary>
        private readonly List<DeviceProDTO> _deviceProDTOs;
        /// <summary>
        /// 协议详细信息实例
        /// </summary>
        private readonly List<DeviceProtocolDetailDTO> _deviceProtocolDetailDTOs;
        /// <summary>
        /// 设备编号
        /// </summary>
        public readonly string _deviceCode;
        /// <summary>
        /// 设备名称
        /// </summary>
        public readonly string _deviceName;
        /// <summary>
        /// 上次获取任务号
        /// </summary>
        private int _lastTaskNum;
        private bool _isChecked;
        /// <summary>
        /// 通讯实例
        /// </summary>
        public BaseCommunicator Communicator
        {
            get { return _communicator; }
        }
        /// <summary>
        /// 获取设备协议信息实例
        /// </summary>
        public List<DeviceProDTO> DeviceProDTOs
        {
            get { return _deviceProDTOs; }
        }
        /// <summary>
        /// 获取协议详细实例
        /// </summary>
        public List<DeviceProtocolDetailDTO> DeviceProtocolDetailDTOs
        {
            get { return _deviceProtocolDetailDTOs; }
        }
        /// <summary>
        /// 上次获取任务号
        /// </summary>
        public int LastTaskNum => _lastTaskNum;

        /// <summary>
        /// 获取当前任务号
        /// </summary>
        public int CurrentTaskNum => GetCurrentTaskNum();
        /// <summary>
        /// 上一次任务类型
        /// </summary>
        public int? LastTaskType { get; set; }

        /// <summary>
        /// 设备编号
        /// </summary>
        public string DeviceCode => _deviceCode;

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName => _deviceName;
        /// <summary>
        /// True only when the communicator reports a connection and the latest background poll
        /// succeeded; _isConnected starts true, so until a poll fails this reflects the
        /// communicator alone.
        /// </summary>
        public bool IsConnected => Communicator.IsConnected && _isConnected;

        #endregion
        /// <summary>
        /// Holds the last command that SendCommand wrote successfully; a failed write leaves the
        /// previous value in place.
        /// </summary>
        public object StackerCraneTaskCommand { get; set; }

        //连接状态
        private bool _isConnected = true;
        //心跳状态
        private bool _heartStart = true;
        #region 构造
        /// <summary>
        /// Polling begins here, so IsConnected starts tracking the PLC as soon as the object
        /// exists.
        /// </summary>
        public SpeStackerCrane(BaseCommunicator communicator, List<DeviceProDTO> deviceProDTOs, List<DeviceProtocolDetailDTO> deviceProtocolDetailDTOs, string deviceCode, string deviceName)
        {
            _communicator = communicator;
            _deviceProDTOs = deviceProDTOs;
            _deviceProtocolDetailDTOs = deviceProtocolDetailDTOs;
            _deviceCode = deviceCode;
            _deviceName = deviceName;
            //连接检测
            CheckConnect();
        }
        #endregion

        #region 获取状态动作
        /// <summary>
        /// Reads every protocol entry whose DeviceProParamType equals protocolParamType, in list
        /// order, and returns the first read value that matches a configured detail value for that
        /// entry's parameter name. For example, if the PLC returns 3 and the details for that name
        /// include "3", the result is 3. It checks Communicator.IsConnected rather than the
        /// combined IsConnected property, and it returns -1 when disconnected or when no entry
        /// matches.
        /// </summary>
        private object GetStatus(string protocolParamType)
        {
            if (Communicator.IsConnected)
            {
                List<DeviceProDTO> devicePros = _deviceProDTOs.Where(x => x.DeviceProParamType == protocolParamType).ToList();
                if (devicePros.Count <= 0)
                {
                    // An unknown status type fails loudly instead of returning -1.
                    throw new Exception($"未获取到协议信息");
                }
                for (int i = 0; i < devicePros.Count; i++)
                {

                    object readStatus = Communicator.ReadAsObj(devicePros[i].DeviceProAddress, devicePros[i].DeviceDataType);
                    DeviceProtocolDetailDTO? deviceProtocolDetail = _deviceProtocolDetailDTOs.FirstOrDefault(x => x.DeviceProParamName == devicePros[i].DeviceProParamName);
                    if (deviceProtocolDetail == null)
                    {
                        // An entry with no detail rows at all for its parameter name throws
                        // instead of being skipped.
                        throw new Exception();
                    }
                    else
                    {
                        // The comparison uses the string form of the read value, so
                        // ProtocalDetailValue must be written exactly as ToString prints the PLC
                        // value.
                        DeviceProtocolDetailDTO? deviceProtocolDetail2 = _deviceProtocolDetailDTOs.FirstOrDefault(x => x.DeviceProParamName == devicePros[i].DeviceProParamName && x.ProtocalDetailValue.Equals(readStatus.ToString()));
                        if (deviceProtocolDetail2 != null)
                        {
                            return Convert.ToInt32(readStatus);
                        }
                    }
                }
            }
            //都未匹配时返回一个非正数，用于后面判断
            return -1;
        }

        /// <summary>
        /// 获取当前任务号
        /// </summary>
        /// <returns></returns>
        private int GetCurrentTaskNum()
        {

            // The parameter name must be exactly "CurrentTaskNum". The (int) cast unboxes, so the
            // configured DeviceDataType must make ReadAsObj return a boxed int, or an
            // InvalidCastException follows.
            DeviceProDTO? devicePro = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == "CurrentTaskNum");
            if (devicePro != null)
                return (int)Communicator.ReadAsObj(devicePro.DeviceProAddress, devicePro.DeviceDataType);
            else
                throw new Exception("读取当前任务号错误,未获取到协议信息,请检查配置参数名称是否配置,且配置为CurrentTaskNum");
        }
        #endregion

        #region 扩展方法
        //链接检测
        private void CheckConnect()
        {
            // Runs on the thread pool until Dispose clears _heartStart.
            Task.Run(() =>
            {
                while (_heartStart)
                {
                    try
                    {
                        // The first protocol entry is used as a probe address; an empty protocol
                        // list marks the device disconnected.
                        DeviceProDTO? devicePro = _deviceProDTOs.FirstOrDefault();
                        if (devicePro == null)
                        {
                            _isConnected = false;
                        }
                        else
                        {
                            // The value read is discarded; only whether the read throws matters.
                            Communicator.ReadAsObj(devicePro.DeviceProAddress, devicePro.DeviceDataType);
                            _isConnected = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any read failure marks the device disconnected, and the loop keeps
                        // polling, so the flag recovers once reads succeed again.
                        _isConnected = false;
                    }
                    // The 500 ms interval means IsConnected can lag the real link by about that
                    // long.
                    System.Threading.Thread.Sleep(500);
                }
            });
        }
        #endregion

        #region IStackerCrane

        /// <summary>
        /// 获取堆垛机状态
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetStackerCraneStatus<T>() where T : Enum
        {
            // The enum's type name selects the protocol entries; an enum named X reads the entries
            // whose DeviceProParamType is "X".
            object result = GetStatus(typeof(T).Name);
            // Unboxes the boxed int as T, which needs an int-based enum; the no-match result -1
            // comes back as (T)(-1).
            return (T)result;
        }
        #endregion

        #region IDispose
        /// <summary>
        /// 销毁
        /// </summary>
        public void Dispose()
        {

            // Clearing the flag first lets the polling loop exit after its current sleep.
            _heartStart = false;
            _communicator.Dispose();
            GC.SuppressFinalize(this);
        }
        #endregion

        #region IDevice
        /// <summary>
        /// 读取数据
        /// </summary>
        /// <typeparam name="TEnum">寄存器地址枚举类型</typeparam>
        /// <typeparam name="TResult">返回值泛型电</typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public TResult GetValue<TEnum, TResult>(TEnum value) where TEnum : Enum
        {
            // Uses the combined IsConnected, so a failed background poll blocks reads even when
            // the communicator reports a connection.
            if (!IsConnected)
            {
                throw new Exception("通讯连接错误，请检查网络");
            }
            // Matches the enum member's name against DeviceProParamName; the cast to TResult must
            // match the exact boxed type that ReadAsObj returns.
            DeviceProDTO? devicePro = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == value.ToString());
            if (devicePro != null)
            {
                return (TResult)Communicator.ReadAsObj(devicePro.DeviceProAddress, devicePro.DeviceDataType);
            }
            throw new Exception("读取数据错误,未在协议信息里面找到参数" + value.ToString());
        }
        /// <summary>
        /// 心跳
        /// </summary>
        public void Heartbeat()
        {
        }
        /// <summary>
        /// 发送命令
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="command"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public bool SendCommand<T>(T command) where T : IDataTransfer, new()
        {
            // Only a SiemensS7 communicator is accepted; any other type reaches the throw at the
            // end.
            if (Communicator is SiemensS7)
            {
                if (!IsConnected)
                {
                    throw new Exception("通讯连接错误，请检查网络");
                }
                //取输出命令偏移量最小值
                DeviceProDTO? devicePro = _deviceProDTOs.Where(x => x.DeviceProParamType == "DeviceCommand").OrderBy(x => x.DeviceProOffset).FirstOrDefault();
                if (devicePro == null)
                {
                    // A missing command configuration returns false rather than throwing.
                    return false;
                }
                if (Communicator.WriteCustomer(devicePro.DeviceProAddress, command))
                {
                    StackerCraneTaskCommand = command;
                    return true;
                }
                else
                    return false;
            }
            throw new Exception("暂不支持除西门子之外的PLC");
        }

        /// <summary>
        /// 写入
        /// </summary>
        /// <typeparam name="TEnum">值地址枚举</typeparam>
        /// <typeparam name="TValue">值类型</typeparam>
        /// <param name="enum"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        public bool SetValue<TEnum, TValue>(TEnum @enum, TValue value) where TEnum : Enum
        {
            if (!IsConnected)
            {
                throw new Exception("通讯连接错误，请检查网络");
            }
            // Uses the same name lookup as GetValue; the result is whatever WriteObj reports for
            // the write.
            DeviceProDTO? devicePro = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == @enum.ToString());
            if (devicePro != null)
            {
                return Communicator.WriteObj(devicePro.DeviceProAddress, devicePro.DeviceDataType, value);
            }
            throw new Exception("写入数据错误,未在协议信息里面找到参数" + @enum.ToString());
        }
        #endregion

    }
}
