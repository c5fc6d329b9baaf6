using LannoTia.Shared.App.Domain;

namespace LannoTia.Stations.Domain.Station
{
    /// <summary>
    /// Robot (serial remote control) configuration of a station. Each station type names the
    /// stop bits and protocols in its own words; the enums hold every name, with equal values for
    /// names that mean the same setting.
    /// </summary>
    public class CRobotData
    {
        /// <summary>The station's own speed code, sent and read as a byte.</summary>
        public enum RobotSpeed : byte
        {
        }

        public enum RobotParity : byte
        {
            None = 0,
            Even = 1,
            Odd = 2
        }

        public enum RobotStop : byte
        {
            One = 1,
            Two = 2,
            One_BIT = One,
            Two_BITS = Two
        }

        /// <summary>1 is the first protocol of each station type, 2 the second.</summary>
        public enum RobotProtocol : byte
        {
            RS232C = 1,
            RS422A = 2,
            CAD = 1,
            RAW = 2,
            Rjbc = 1,
            Complete = 2,
            ASCII = 1,
            MODBUS = 2
        }

        public OnOff Status;
        public RobotProtocol Protocol = RobotProtocol.Rjbc;
        public ushort Address;
        public RobotSpeed Speed;
        public ushort DataBits = 8;
        public RobotStop StopBits = RobotStop.One;
        public RobotParity Parity;
    }
}
