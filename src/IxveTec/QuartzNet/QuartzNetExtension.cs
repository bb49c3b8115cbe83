/*
 * Builds device objects from database records and schedules one job per dispatch record. For each
 * device info not yet held in the static Storage.Devices list, it reflects a communicator class
 * from the PLC type, connects, and maps the device's protocol rows to DTOs. It then reflects a
 * device class from the device type and stores the result both on the record and in Storage. Each
 * dispatch is then paired with a device by Id and passed to the scheduler center with that device
 * as its job parameters.
 */
using IxveTec.DTO;
using IxveTec.Service;

namespace IxveTec.QuartzNet
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using DORDEBEXWCS_Core.Helper;
    using DORDEBEXWCS_Communicator;
    using System.Reflection;

    public class QuartzNetExtension
    {
        private readonly ISchedulerCenter _schedulerCenter;
        private readonly IDeviceInfoService _deviceInfoService;
        private readonly IDispatchInfoService _dispatchInfoService;
        private readonly IDeviceProtocolDetailService _deviceProtocolDetailService;
        private readonly Storage _storage;

        public QuartzNetExtension(
            IDeviceInfoService deviceInfoService,
            IDispatchInfoService dispatchInfoService,
            ISchedulerCenter schedulerCenter,
            IDeviceProtocolDetailService deviceProtocolDetailService,
            Storage storage
            )
        {
            _deviceInfoService = deviceInfoService;
            _dispatchInfoService = dispatchInfoService;
            _schedulerCenter = schedulerCenter;
            _deviceProtocolDetailService = deviceProtocolDetailService;
            _storage = storage;
        }

        /// <summary>
        /// Reads dispatch and device records first, then builds the devices, then adds the jobs,
        /// because each job needs its device attached to the record.
        /// </summary>
        public virtual async Task StartAsync()
        {
            try
            {
                var dispatches = _dispatchInfoService.QueryDispatchInfos();
                var deviceInfos = await _deviceInfoService.QueryDeviceProInfos();
                deviceInfos.ForEach(x =>
                {
                    // Storage.Devices is static and shared, so a device code that is already
                    // present is reused (see the else branch) rather than being connected again.
                    if (!Storage.Devices.Exists(d => d.DeviceCode == x.DeviceCode))
                    {
                        try
                        {
                            var assembly = Assembly.Load(nameof(DORDEBEXWCS_Communicator));
                            // DevicePlcType must name a class in the DORDEBEXWCS_Communicator
                            // namespace with a (ip, port, name) constructor. If no such class
                            // exists, GetType returns null and CreateInstance throws, which the
                            // catch below handles.
                            var type = assembly.GetType($"{nameof(DORDEBEXWCS_Communicator)}.{x.DevicePlcType}");
                            var communicator = Activator.CreateInstance(type,x.DeviceIp,x.DevicePort,x.DeviceName);
                            // Connect is called by reflection with no arguments, and its result is
                            // read as a bool.
                            var isConnect = (bool?)type.InvokeMember("Connect", BindingFlags.InvokeMethod, null, communicator,new object[] {});
                            if ((bool)isConnect)//链接成功
                            {
                                ConsoleHelper.WriteSuccessLine($"{type.Name}{x.DeviceCode}连接成功", ConsoleColor.Green);
                            }
                            else//链接失败
                            {
                                // A failed connection is only reported; the device is still built
                                // and added to Storage.
                                ConsoleHelper.WriteErrorLine($"{type.Name}{x.DeviceCode}连接失败", ConsoleColor.Red);
                            }

                            //获取该设备的读写参数列表
                            var deviceProDTOs = x.ProtocolList.Select(d => new DeviceProDTO()
                            {
                                DeviceChildCode = d.DeviceChildCode,
                                DeviceDataType = d.DeviceProDataType,
                                DeviceId = d.DeviceId,
                                DeviceProId = d.Id,
                                DeviceProDataBlock = d.DeviceProDataBlock,
                                DeviceProDataLength = d.DeviceProDataLength,
                                DeviceProOffset = d.DeviceProOffset,
                                DeviceProParamDes = d.DeviceProParamDes,
                                DeviceProParamName = d.DeviceProParamName,
                                DeviceProParamType = d.DeviceProParamType,
                                DevicePlcType = x.DevicePlcType
                            }).ToList();
                            //获取该设备的任务
                            var deviceProtocolDetails =
                                _deviceProtocolDetailService.GetDeviceProtocolDetailsByDeviceType(x.DeviceType);
                            // DeviceType must name a class in the IxveTec namespace that
                            // implements IDevice and takes (communicator, DTO list, protocol
                            // details, code, name) in this order.
                            var deviceAssembly = Assembly.Load(nameof(IxveTec));
                            var device = Activator.CreateInstance(
                                deviceAssembly.GetType($"{nameof(IxveTec)}.{x.DeviceType}"),
                                communicator, deviceProDTOs, deviceProtocolDetails, x.DeviceCode, x.DeviceName);
                            x.Device = (IDevice)device;
                            Storage.Devices.Add((IDevice)device);
                        }
                        catch (Exception ex)
                        {
                            // The error is caught per device, so the remaining devices are still
                            // processed; this record's Device stays unset.
                            Console.WriteLine("调度服务开启异常" + ex.ToString());
                        }
                    }
                    else
                    {
                        x.Device = Storage.Devices.FirstOrDefault(d => d.DeviceCode == x.DeviceCode);
                    }
                });
                for (int i = 0; i < dispatches.Count; i++)
                {
                    // Matches on the device info Id equal to the dispatch Id. With no match, or if
                    // that device failed to build, JobParams is null and the job is still added.
                    var deviceInfoDTO = deviceInfos.FirstOrDefault(x => x.Id == dispatches[i].Id);
                    dispatches[i].JobParams = deviceInfoDTO?.Device;
                    var res = await _schedulerCenter.AddScheduleJobAsync(dispatches[i]);

                    //写入日志
                    if (res.Status)
                    {
                        ConsoleHelper.WriteSuccessLine(dispatches[i].Name + "调度服务添加成功", ConsoleColor.Green);
                    }
                    else
                    {
                        ConsoleHelper.WriteErrorLine(dispatches[i].Name + "调度服务添加失败", ConsoleColor.Red);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in the queries or in scheduling are rethrown, so
                // QuartzJobHostedService.StartAsync fails with them.
                Console.WriteLine("调度服务开启异常" + ex.ToString());
                throw;
            }
        }
    }
}
