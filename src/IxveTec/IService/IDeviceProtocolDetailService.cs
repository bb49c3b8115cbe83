/*
 * Protocol detail service contract. It looks up detail rows for one device type and returns them
 * as DTOs.
 */
using DORDEBEXWCS_Core.BaseServices;
using IxveTec.DTO;
using IxveTec.Models;

namespace IxveTec.Service
{
    public interface IDeviceProtocolDetailService : IService<Dt_DeviceProtocolDetail>
    {
        /// <summary>
        /// 根据DeviceType获取协议详细信息
        /// </summary>
        List<DeviceProtocolDetailDTO> GetDeviceProtocolDetailsByDeviceType(string deviceType);
    }
}
