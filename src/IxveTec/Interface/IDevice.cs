using System;

namespace IxveTec
{
    /// <summary>
    /// Every device is disposable. CommonElevator uses Dispose to stop its poll and dispose its
    /// communicator.
    /// </summary>
    public interface IDevice : System.IDisposable
    {
        /// <summary>
        /// 设备编码
        /// </summary>
        string DeviceCode { get; }

        /// <summary>
        /// 设备名称
        /// </summary>
        string DeviceName { get; }
    }
}
