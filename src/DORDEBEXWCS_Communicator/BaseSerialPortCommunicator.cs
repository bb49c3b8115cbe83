/*
 * Opens a System.IO.Ports serial port built from a port name and baud rate. Connect turns any
 * exception from Open, such as a missing or busy port, into false, and Dispose closes the port.
 * The name argument is not stored.
 */
using System.IO.Ports;

namespace DORDEBEXWCS_Communicator
{
    /// <summary>
    /// 串口通讯（设备 IP 填串口名，端口填波特率）
    /// </summary>
    public class BaseSerialPortCommunicator : IDisposable
    {
        private readonly SerialPort _serialPort;

        public BaseSerialPortCommunicator(string portName, int baudRate, string name)
        {
            _serialPort = new SerialPort(portName, baudRate);
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        public bool Connect()
        {
            try
            {
                _serialPort.Open();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Dispose()
        {
            _serialPort.Close();
            GC.SuppressFinalize(this);
        }
    }
}
