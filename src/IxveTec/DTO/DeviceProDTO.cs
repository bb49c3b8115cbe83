/*
 * Describes one protocol entry of a device, holding a PLC address plus its data type and parameter
 * name, and also one protocol detail row whose value is used to interpret read results.
 */
namespace IxveTec.DTO
{
    public class DeviceProDTO
    {
        public int DeviceProId { get; set; }

        public string DevicePlcType { get; set; }
        public int DeviceId { get; set; }

        public string DeviceChildCode { get; set; }

        public string? DeviceProDataBlock { get; set; }

        public decimal DeviceProOffset { get; set; }

        /// <summary>
        /// For SiemensS7 the address joins the block and the offset with a dot, so DataBlock DB1
        /// with offset 2.5 gives DB1.2.5; any other PLC type uses the block text alone, or an empty
        /// string when the block is null.
        /// </summary>
        public string DeviceProAddress
        {
            get
            {
                if (DevicePlcType == "SiemensS7")
                    return DeviceProDataBlock + "." + DeviceProOffset;
                else
                    return DeviceProDataBlock ?? string.Empty;
            }
        }

        public string DeviceDataType { get; set; }

        public int DeviceProDataLength { get; set; }

        public string DeviceProParamName { get; set; }

        public string DeviceProParamType { get; set; }
        public string DeviceProParamDes { get; set; }
    }

    public class DeviceProtocolDetailDTO
    {
        public string DeviceType { get; set; }
        public string DeviceProParamName { get; set; }
        public string ProtocalDetailValue { get; set; }
        public string ProtocolDetailType { get; set; }
        public string ProtocolDetailDes { get; set; }
    }
}
