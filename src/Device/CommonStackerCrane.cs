/*
 * Wraps one stacker crane PLC behind a BaseCommunicator and turns configured protocol entries into
 * status values, task numbers and written commands. Each read looks up a DeviceProDTO by parameter
 * name or type to get an address and data type, then reads the raw value. Status values are then
 * mapped through DeviceProtocolDetailDTO rows to an enum member name that is parsed. The
 * constructor starts a background loop that probes the first configured entry every 500 ms to keep
 * a connection flag, until Dispose stops it. SendCommand writes a command and starts a background
 * watcher that waits for the crane to leave and then re-enter the work-completed state before
 * raising StackerCraneTaskCompletedEventHandler with the task number.
 */
using System.ComponentModel;
using HslCommunication;
using DORDEBEXWCS_Communicator;
using IxveTec.DeviceBase;
using IxveTec.DTO;
using IxveTec.StackerCrane;
using IxveTec.StackerCrane.Enum;
using System.Reflection;
using DORDEBEXWCS_Core.LogHelper;

namespace IxveTec
{
    [Description("堆垛机")]
    public class CommonStackerCrane : IStackerCrane
    {
        private readonly List<DeviceProDTO> _deviceProDTOs;
        private readonly List<DeviceProtocolDetailDTO> _deviceProtocolDetailDTOs;
        private BaseCommunicator _communicator;
        /// <summary>
        /// Keeps the probe loop started by CheckConnect running; Dispose clears it to end the loop.
        /// </summary>
        private bool _heartStart = true;
        /// <summary>
        /// Result of the latest probe; it starts true, so IsConnected depends only on the
        /// communicator until the first probe finishes.
        /// </summary>
        private bool _isConnected = true;
        public BaseCommunicator Communicator
        {
            get { return _communicator; }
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

        public event EventHandler<StackerCraneTaskCompletedEventArgs> StackerCraneTaskCompletedEventHandler;

        public readonly string _deviceCode;
        public readonly string _deviceName;
        /// <summary>
        /// 堆垛机状态
        /// </summary>
        public DeviceStatus Status
        {
            get
            {
                // Recomputed on every access, so each read of Status makes fresh PLC reads through
                // GetStatus.
                return GetStatus();
            }
        }
        /// <summary>
        /// 堆垛机上次动作的任务号
        /// </summary>
        private int _lastTaskNum;
        /// <summary>
        /// Updated only by the completion watcher, after the event handlers have returned.
        /// </summary>
        public int LastTaskNum
        {
            get
            {
                return _lastTaskNum;
            }
        }
        /// <summary>
        /// 堆垛机当前任务任务号
        /// </summary>
        public int CurrentTaskNum
        {
            get
            {
                // Each access reads the PLC and throws if no entry named CurrentTaskNum is
                // configured.
                return GetCurrentTaskNum();
            }
        }
        /// <summary>
        /// 堆垛机状态
        /// </summary>
        public StackerCraneStatus StackerCraneStatusValue
        {
            get
            {
                return GetStackerCraneStatus();
            }
        }
        public string StackerCraneStatusDes
        {
            get
            {
                return GetEnumDes(StackerCraneStatusValue);
            }
        }
        /// <summary>
        /// 堆垛机自动状态
        /// </summary>
        public StackerCraneAutoStatus StackerCraneAutoStatusValue
        {
            get
            {
                return GetStackerCraneAutoStatus();
            }
        }
        /// <summary>
        /// 堆垛机自动状态
        /// </summary>
        public string StackerCraneAutoStatusDes
        {
            get
            {
                return GetEnumDes(StackerCraneAutoStatusValue);
            }
        }
        /// <summary>
        /// 堆垛机工作状态
        /// </summary>
        public StackerCraneWorkStatus StackerCraneWorkStatusValue
        {
            get
            {
                return GetStackerCraneWorkStatus();
            }
        }
        public string StackerCraneWorkStatusDes
        {
            get
            {
                return GetEnumDes(StackerCraneWorkStatusValue);
            }
        }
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
        /// <summary>
        /// 堆垛机是否故障
        /// </summary>
        public bool IsFault
        {
            get
            {
                // Reads the PLC each time; a raw value that maps to no protocol row parses as
                // Unkonw, which does not count as a fault.
                return StackerCraneStatusValue == StackerCraneStatus.Fault;
            }
        }
        /// <summary>
        /// 堆垛机连接状态
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // Both the communicator's own flag and the last probe result must be true.
                return Communicator.IsConnected && _isConnected;
            }
        }
        /// <summary>
        /// 堆垛机发送的命令
        /// </summary>
        public object StackerCraneTaskCommand { get; set; }
        public bool IsEventSubscribed
        {
            get
            {
                return StackerCraneTaskCompletedEventHandler != null;
            }
        }
        /// <summary>
        /// 堆垛机上次任务类型
        /// </summary>
        public int? LastTaskType { get; set; }

        /// <summary>
        /// CheckConnect is the last step because the probe loop it starts reads the entry list at
        /// once.
        /// </summary>
        public CommonStackerCrane(BaseCommunicator communicator, List<DeviceProDTO> deviceProDTOs, List<DeviceProtocolDetailDTO> deviceProtocolDetailDTOs, string deviceCode, string deviceName)
        {
            _communicator = communicator;
            _deviceProDTOs = deviceProDTOs;
            _deviceProtocolDetailDTOs = deviceProtocolDetailDTOs;
            _deviceCode = deviceCode;
            _deviceName = deviceName;
            CheckConnect();
        }
        /// <summary>
        /// Checks in priority order: fault first, then offline, then idle or working only when the
        /// crane is Normal and Automatic; every other combination, including other work statuses,
        /// gives Unkonw. When the communicator is disconnected the status reads fall back to
        /// Unkonw, so IsFault is false and Offline is returned. Each property access reads the PLC
        /// again, so one call makes several reads.
        /// </summary>
        private DeviceStatus GetStatus()
        {
            if (IsFault)
            {
                return DeviceStatus.Fault;
            }
            if (!IsConnected)
            {
                return DeviceStatus.Offline;
            }
            if (StackerCraneStatusValue == StackerCraneStatus.Normal && StackerCraneAutoStatusValue == StackerCraneAutoStatus.Automatic)
            {
                if (StackerCraneWorkStatusValue == StackerCraneWorkStatus.WorkCompleted)
                {
                    return DeviceStatus.Idle;
                }
                else if (StackerCraneWorkStatusValue == StackerCraneWorkStatus.Putting ||
                    StackerCraneWorkStatusValue == StackerCraneWorkStatus.PickUp ||
                    StackerCraneWorkStatusValue == StackerCraneWorkStatus.PickUpCompleted ||
                    StackerCraneWorkStatusValue == StackerCraneWorkStatus.PutCompleted)
                {
                    return DeviceStatus.Working;
                }
            }
            return DeviceStatus.Unkonw;
        }
        private int GetCurrentTaskNum()
        {
            var deviceProDTO = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == "CurrentTaskNum");
            if (deviceProDTO != null)
            {
                // The cast unboxes, so ReadAsObj must return a boxed int for the configured data
                // type; any other boxed type throws InvalidCastException.
                return (int)Communicator.ReadAsObj(deviceProDTO.DeviceProAddress, deviceProDTO.DeviceDataType);
            }
            throw new Exception($"读取当前任务号错误,未获取到协议信息,请检查配置参数名称是否配置,且配置为为CurrentTaskNum");
        }

        private StackerCraneStatus GetStackerCraneStatus()
        {
            // Enum.Parse throws if the mapped ProtocolDetailType text is not a member name of the
            // target enum; the same holds for the auto and work status readers below.
            return Enum.Parse<StackerCraneStatus>(GetStatus("StackerCraneStatus"));
        }
        private StackerCraneAutoStatus GetStackerCraneAutoStatus()
        {
            return Enum.Parse<StackerCraneAutoStatus>(GetStatus("StackerCraneAutoStatus"));
        }
        private StackerCraneWorkStatus GetStackerCraneWorkStatus()
        {
            return Enum.Parse<StackerCraneWorkStatus>(GetStatus("StackerCraneWorkStatus"));
        }
        /// <summary>
        /// Looks up the enum field named by the value and returns its Description text. It returns
        /// 未定义 when the field has no Description, and 未知 when the value has no named field, as with
        /// an undefined numeric value.
        /// </summary>
        private string GetEnumDes<T>(T value) where T : Enum
        {
            if (typeof(T).GetField(value.ToString()) is FieldInfo field)
            {
                if (field.GetCustomAttribute<DescriptionAttribute>() is DescriptionAttribute attribute)
                {
                    return attribute.Description;
                }

                return "未定义";
            }

            return "未知";

        }
        /// <summary>
        /// 获取设备状态
        /// </summary>
        /// <param name="protocolParamType">协议参数类型</param>
        private string GetStatus(string protocolParamType)
        {
            if (Communicator.IsConnected)
            {
                var devicePros = _deviceProDTOs.Where(x => x.DeviceProParamType == protocolParamType).ToList();
                if (devicePros.Count == 0)
                {
                    throw new Exception("未获取到协议信息");
                }
                for (int i = 0; i < devicePros.Count; i++)
                {
                    var readStatus = Communicator.ReadAsObj(devicePros[i].DeviceProAddress, devicePros[i].DeviceDataType);
                    // Throws when a parameter has no detail rows at all, so a missing mapping
                    // surfaces as an error instead of falling through to Unkonw.
                    var data = _deviceProtocolDetailDTOs.FirstOrDefault(x => x.DeviceProParamName == devicePros[i].DeviceProParamName) ?? throw new Exception();
                    // The string comparison is exact, so the configured value must equal the read
                    // value's ToString form; a boolean reads as True or False.
                    data = _deviceProtocolDetailDTOs.FirstOrDefault(x => x.DeviceProParamName == devicePros[i].DeviceProParamName && x.ProtocalDetailValue.Equals(readStatus.ToString()));
                    if (data != null)
                    {
                        return data.ProtocolDetailType;
                    }
                }
            }
            return StackerCraneStatus.Unkonw.ToString();
        }
        private void CheckConnect()
        {

            // Runs on a thread-pool thread until Dispose clears _heartStart; a read exception
            // marks the crane disconnected instead of ending the loop.
            Task.Run(() =>
            {
                while (_heartStart)
                {
                    try
                    {
                        // The first configured entry serves as the probe address; with an empty
                        // list the crane is always reported as disconnected.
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
        /// Accepts only Siemens S7 communicators and throws for others. The command goes to the
        /// DeviceCommand entry with the lowest offset. Returns false when that entry is missing or
        /// the write fails; on success the command is stored and the completion watcher is started.
        /// </summary>
        public bool SendCommand<T>(T command) where T : IDataTransfer, new()
        {
            if (Communicator is SiemensS7)
            {
                if (!IsConnected)
                {
                    throw new Exception("通讯连接错误，请检查网络");
                }
                var deviceProDTO = _deviceProDTOs.Where(x => x.DeviceProParamType == "DeviceCommand").OrderBy(x => x.DeviceProOffset).FirstOrDefault();
                if (deviceProDTO == null)
                {
                    return false;
                }
                if (Communicator.WriteCustomer(deviceProDTO.DeviceProAddress, command))
                {
                    StackerCraneTaskCommand = command;
                    CheckStackerCraneTaskCompleted();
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
        /// Marks a running completion watcher; the watcher resets it in its finally block when it
        /// ends.
        /// </summary>
        private bool _isChecked;
        /// <summary>
        /// 检查堆垛机任务是否完成
        /// </summary>
        public void CheckStackerCraneTaskCompleted()
        {
            // While a watcher is running this call does nothing, so a second SendCommand during a
            // wait starts no second watcher and raises no second event.
            if (_isChecked)
            {
                return;
            }
            _isChecked = true;
            // The wait runs on a background task, so the caller returns at once. Phase one polls
            // every 500 ms until the work status leaves WorkCompleted and fails after 60 s. Phase
            // two calls Communicator.Wait with 500 and 60000 for the work-status address to hold
            // the raw value configured for WorkCompleted.
            Task.Run(() =>
            {
                try
                {
                    //先等堆垛机离开上一个任务的工作完成状态，再等待本次任务完成
                    DateTime start = DateTime.Now;
                    // Without this phase the watcher would see the previous task's WorkCompleted
                    // and report the new task as finished at once.
                    while (StackerCraneWorkStatusValue == StackerCraneWorkStatus.WorkCompleted)
                    {
                        if ((DateTime.Now - start).TotalMilliseconds > 60000) throw new Exception("等待堆垛机开始执行新任务超时");
                        Thread.Sleep(500);
                    }
                    var devicePro = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == "StackerCraneWorkStatus");
                    if (devicePro != null)
                    {
                        var deviceProtocolDetail = _deviceProtocolDetailDTOs.FirstOrDefault(x => x.DeviceProParamName == devicePro.DeviceProParamName && x.ProtocolDetailType == StackerCraneWorkStatus.WorkCompleted.ToString());
                        if (deviceProtocolDetail != null)
                        {
                            OperateResult<TimeSpan> result = new OperateResult<TimeSpan>();
                            // Converts the configured value text to the PLC data type so the wait
                            // compares values of the same type; a data type outside these six
                            // cases skips the wait.
                            switch (SiemensDBDataType.GetTypeCode(devicePro.DeviceDataType))
                            {
                                case TypeCode.Boolean:
                                    result = Communicator.Wait(devicePro.DeviceProAddress, 500, 60000, Convert.ToBoolean(deviceProtocolDetail.ProtocalDetailValue));
                                    break;
                                case TypeCode.Byte:
                                    result = Communicator.Wait(devicePro.DeviceProAddress, 500, 60000, Convert.ToByte(deviceProtocolDetail.ProtocalDetailValue));
                                    break;
                                case TypeCode.Int16:
                                    result = Communicator.Wait(devicePro.DeviceProAddress, 500, 60000, Convert.ToInt16(deviceProtocolDetail.ProtocalDetailValue));
                                    break;
                                case TypeCode.Int32:
                                    result = Communicator.Wait(devicePro.DeviceProAddress, 500, 60000, Convert.ToInt32(deviceProtocolDetail.ProtocalDetailValue));
                                    break;
                                case TypeCode.UInt16:
                                    result = Communicator.Wait(devicePro.DeviceProAddress, 500, 60000, Convert.ToUInt16(deviceProtocolDetail.ProtocalDetailValue));
                                    break;
                                case TypeCode.UInt32:
                                    result = Communicator.Wait(devicePro.DeviceProAddress, 500, 60000, Convert.ToUInt32(deviceProtocolDetail.ProtocalDetailValue));
                                    break;
                            }
                            // Read after the wait, so it is the task number the PLC shows at
                            // completion; it is read even when the wait did not succeed.
                            var taskNum = CurrentTaskNum;
                            if (result.IsSuccess)
                            {
                                var eventArgs = new StackerCraneTaskCompletedEventArgs(taskNum);
                                // Handlers run on the watcher's background thread; LastTaskNum is
                                // set only after they return, and an exception in a handler leaves
                                // it unchanged.
                                StackerCraneTaskCompletedEventHandler?.Invoke(this, eventArgs);
                                _lastTaskNum = taskNum;
                            }
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Timeouts, read errors and handler exceptions end here; they go to a
                    // per-device error log, and the watcher ends without raising the event.
                    QuartzLogger.WriteLogToFile($"Error_{_deviceCode}", $"【{DateTime.Now:yyyy-MM-dd HH:mm:ss}】堆垛机任务完成检测异常：{ex.Message}{Environment.NewLine}");
                }
                finally
                {
                    _isChecked = false;
                }
            });
        }

        /// <summary>
        /// Finds the entry whose parameter name equals the enum member's name; the unboxing cast
        /// needs TResult to be exactly the boxed type ReadAsObj returns.
        /// </summary>
        public TResult GetValue<TEnum, TResult>(TEnum value) where TEnum : Enum
        {

            if (!IsConnected)
            {
                throw new Exception("通讯连接错误，请检查网络");
            }
            var deviceProDTO = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == value.ToString()) ?? throw new Exception($"读取数据错误,未在协议信息里面找到参数{value.ToString()}");
            return (TResult)Communicator.ReadAsObj(deviceProDTO.DeviceProAddress, deviceProDTO.DeviceDataType);
        }

        public void Heartbeat()
        {
        }

        /// <summary>
        /// Uses the same name lookup as GetValue and returns WriteObj's result as is.
        /// </summary>
        public bool SetValue<TEnum, TValue>(TEnum @enum, TValue value) where TEnum : Enum
        {
            if (!IsConnected)
            {
                throw new Exception("通讯连接错误，请检查网络");
            }
            var deviceProDTO = _deviceProDTOs.FirstOrDefault(x => x.DeviceProParamName == @enum.ToString()) ?? throw new Exception($"写入数据错误,未在协议信息里面找到参数{@enum.ToString()}");
            return Communicator.WriteObj(deviceProDTO.DeviceProAddress, deviceProDTO.DeviceDataType, value);
        }
        /// <summary>
        /// Clearing the flag ends the probe loop after its current sleep; the crane also disposes
        /// the communicator it was given.
        /// </summary>
        public void Dispose()
        {
            _heartStart = false;
            _communicator.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
