/*
 * A device registry. Each instance's Pro_Devices points to the one static Devices list, so every
 * instance sees the same devices, which it looks up by device code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxveTec
{
    public class Storage
    {
        public List<IDevice> Pro_Devices { get; set; }

        //设备列表
        public static List<IDevice> Devices = new List<IDevice>();
        public Storage()
        {
            Pro_Devices = Devices;
        }
        public IDevice GetDevice(string deviceCode)
        {
            // Returns null when no device has the code; if codes repeat, the first in list order
            // wins.
            return Pro_Devices.FirstOrDefault(x => x.DeviceCode == deviceCode);
        }
        public List<IDevice> GetDevices(List<string> deviceCodes)
        {
            // Results follow the registry's order, not the order of deviceCodes, and codes with no
            // device are skipped.
            return Pro_Devices.Where(x => deviceCodes.Contains(x.DeviceCode)).ToList();
        }
    }
}
