/*
 * Groups a serial-port communicator with its protocol records and a device code and name. Unlike
 * the roast devices it has no polling loop, no connection flag and no read or write methods, so
 * callers work through the Communicator property directly.
 */
using DORDEBEXWCS_Communicator;
using IxveTec.ConveyorLine.Enum;
using IxveTec.DTO;

namespace IxveTec
{
    public class SerialPortDevice : IDevice
    {
        private BaseSerialPortCommunicator _communicator;
        private readonly List<DeviceProDTO> _deviceProDTOs;
        private readonly List<DeviceProtocolDetailDTO> _deviceProtocolDetailDTOs;
        public readonly string _deviceCode;

        public readonly string _deviceName;

        public BaseSerialPortCommunicator Communicator { get { return _communicator; } }
        public List<DeviceProDTO> DeviceProDTOs { get { return _deviceProDTOs; } }
        public List<DeviceProtocolDetailDTO> DeviceProtocolDetailDTOs { get { return _deviceProtocolDetailDTOs; } }

        public string DeviceCode => _deviceCode;

        public string DeviceName => _deviceName;

        public SerialPortDevice(BaseSerialPortCommunicator communicator, List<DeviceProDTO> deviceProDTOs, List<DeviceProtocolDetailDTO> deviceProtocolDetailDTOs, string deviceCode
            , string deviceName)
        {
            _communicator = communicator;
            _deviceProDTOs = deviceProDTOs;
            _deviceProtocolDetailDTOs = deviceProtocolDetailDTOs;
            _deviceCode = deviceCode;
            _deviceName = deviceName;
        }
        public void Dispose()
        {
            // Disposes the communicator passed in, so sharing one communicator between instances
            // would dispose it for all of them.
            _communicator.Dispose();
            GC.SuppressFinalize(this);
        }


    }
}
