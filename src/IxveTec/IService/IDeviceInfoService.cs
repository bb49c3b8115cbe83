/*
 * Device service contract. It adds an async query that returns enabled devices with their
 * protocols as DTOs.
 */
using DORDEBEXWCS_Core.BaseServices;
using IxveTec.DTO;
using IxveTec.Models;

namespace IxveTec.Service
{
    public interface IDeviceInfoService : IService<Dt_DeviceInfo>
    {
        /// <summary>
        /// 获取启用的设备信息及其协议
        /// </summary>
        Task<List<DeviceInfoDTO>> QueryDeviceProInfos();
    }
}
