/*
 * A serial port whose name selects the port itself: setting PortName looks up a port by that name
 * through PortGateway and makes it the forwarding target.
 */
namespace LannoTia.IO.Ports
{
    public class SerialPort : PortDelegate
    {
        public const int InfiniteTimeout = -1;

        public override string PortName
        {
            get
            {
                return this.PDelegate.PortName;
            }
            set
            {
                // When no provider offers the name, First throws before the assignment, so the
                // previous target stays in place.
                this.PDelegate = PortGateway.GetCurrent(value);
            }
        }

        public static string[] GetPortNames()
        {
            return PortGateway.GetPortNames();
        }

        public SerialPort() 
        {

        }

        public void Dispose()
        {
        }
    }
}
