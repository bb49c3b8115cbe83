/*
 * Extends the stored device record with a live IDevice instance attached to it.
 */
using IxveTec.Models;

namespace IxveTec.DTO
{
    public class DeviceInfoDTO : Dt_DeviceInfo
    {
        public IDevice Device { get; set; }
    }
}
