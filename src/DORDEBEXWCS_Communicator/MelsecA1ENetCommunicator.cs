/*
 * Binds the shared PLC communicator to HslCommunication's Mitsubishi A-1E client at the given IP
 * and port.
 */
using HslCommunication.Profinet.Melsec;

namespace DORDEBEXWCS_Communicator
{
    /// <summary>
    /// 三菱 A-1E 帧通讯
    /// </summary>
    public class MelsecA1ENetCommunicator : BaseCommunicator
    {
        public MelsecA1ENetCommunicator(string ipAddress, int port, string name) : base(new MelsecA1ENet(ipAddress, port), name)
        {
        }
    }
}
