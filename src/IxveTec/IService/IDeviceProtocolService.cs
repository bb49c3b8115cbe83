/*
 * Device protocol service contract. It imports uploaded Excel files and reports the outcome as a
 * WebResponseContent.
 */
using DORDEBEXWCS_Core;
using DORDEBEXWCS_Core.BaseServices;
using IxveTec.Models;
using Microsoft.AspNetCore.Http;

namespace IxveTec.Service
{
    public interface IDeviceProtocolService : IService<Dt_DeviceProtocol>
    {
        /// <summary>
        /// 导入设备协议 Excel
        /// </summary>
        WebResponseContent GetImportData(List<IFormFile> fileInput);
    }
}
