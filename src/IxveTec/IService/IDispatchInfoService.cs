/*
 * Dispatch service contract. It returns schedule entries for enabled devices as DispatchInfoDTO,
 * the type the scheduler center takes.
 */
using DORDEBEXWCS_Core.BaseServices;
using IxveTec.DTO;
using IxveTec.Models;

namespace IxveTec.Service
{
    public interface IDispatchInfoService : IService<Dt_DispatchInfo>
    {
        /// <summary>
        /// 获取启用设备的调度信息
        /// </summary>
        List<DispatchInfoDTO> QueryDispatchInfos();
    }
}
