/*
 * Extends the stored dispatch record with a run counter, job parameters, a device type and an
 * enable flag that is kept as text.
 */
using System;
using IxveTec.Models;

namespace IxveTec.DTO
{
    public class DispatchInfoDTO : Dt_DispatchInfo
    {
        /// <summary>
        /// 已经运行次数
        /// </summary>
        public int CycleHasRunTimes { get; set; }
        public Object JobParams { get; set; }    

        public string DeviceType { get; set; }

        public string Enable { get; set; }      
    }
}
