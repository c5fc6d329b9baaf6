/*
 * Default line settings: 500000 baud, 8 data bits, one stop bit, even parity, no handshake and
 * 512-byte buffers.
 */
using LannoTia.IO.Ports;

namespace LannoTia.Shared.SerialPorts.Domain
{
    public class SerialPortConfig
    {
        public int BaudRate = 500000;
        public int DataBits = 8;
        public StopBits StopBits = StopBits.One;
        public Handshake Handshake = Handshake.None;
        public Parity Parity = Parity.Even;
        public int WriteBufferSize = 512;
        public int ReadBufferSize = 512;
    }
}
