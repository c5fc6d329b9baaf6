/*
 * Event data telling which kind of serial event occurred; the value is fixed at construction and
 * can only be read afterwards.
 */
using System;
namespace LannoTia.IO.Ports
{
    public class SerialDataReceivedEventArgs : System.EventArgs
    {
        private SerialData eventType;

        public SerialDataReceivedEventArgs(SerialData eventType)
        {
            this.eventType = eventType;
        }

        public SerialData EventType
        {
            get
            {
                return this.eventType;
            }
        }
    }
}
