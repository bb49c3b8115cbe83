// HslCommunication 的替代实现（stubs/）：本项目用到的两种 PLC 客户端。
using HslCommunication.Core.Net;

namespace HslCommunication.Profinet.Siemens
{
    public enum SiemensPLCS
    {
        S1200
    }

    public class SiemensS7Net : NetworkDeviceBase
    {
        /// <summary>
        /// The siemens model argument is ignored in this stub, whereas HslCommunication uses it to
        /// pick model-specific connection settings.
        /// </summary>
        public SiemensS7Net(SiemensPLCS siemens, string ipAddress)
        {
            IpAddress = ipAddress;
            Port = 102;
        }
    }
}

namespace HslCommunication.Profinet.Melsec
{
    public class MelsecA1ENet : NetworkDeviceBase
    {
        public MelsecA1ENet(string ipAddress, int port)
        {
            IpAddress = ipAddress;
            Port = port;
        }

        protected override int AddressUnit => 2;
    }
}
