/*
 * Binds the shared communicator to an S7-1200 client at the given IP, with Port set from the
 * argument.
 */
using HslCommunication.Profinet.Siemens;

namespace DORDEBEXWCS_Communicator
{
    /// <summary>
    /// 西门子 S7 通讯
    /// </summary>
    public class SiemensS7 : BaseCommunicator
    {
        public SiemensS7(string ipAddress, int port, string name) : base(new SiemensS7Net(SiemensPLCS.S1200, ipAddress) { Port = port }, name)
        {
        }
    }
}
