/*
 * Holds a station's continuous-mode settings: a speed code and four per-port flags. It also
 * converts those flags to and from a one-byte bitmask, a zero-based port number, a port count or
 * up to four Port values.
 */
using System;

namespace LannoTia.Stations.Domain.ContinuousMode
{
    public class CContinuousModeStatus
    {
        #region Types ...
        /// <summary>
        /// The stored values are codes from 0 to 7, not milliseconds. SpeedFromEnum gets the
        /// milliseconds from the member name.
        /// </summary>
        public enum SpeedContinuousMode : byte
        {
            OFF = 0
                , T_10mS = 1
                , T_20mS = 2
                , T_50mS = 3
                , T_100mS = 4
                , T_200mS = 5
                , T_500mS = 6
                , T_1000mS = 7
        };
        #endregion
        
        #region Vars ...
        public SpeedContinuousMode speed;

        public bool port1;
        public bool port2;
        public bool port3;
        public bool port4;

        private const string PREFIX = "T_";
        private const string SUFFIX = "mS";
        #endregion
        
        #region Methods ...
        /// <summary>
        /// Parses the member name: T_50mS becomes "50" and then 50. OFF lacks the prefix and gives
        /// 0. So does an undefined value such as 9, whose name is just "9".
        /// </summary>
        public static int SpeedFromEnum(SpeedContinuousMode speed)
        {
            int speedValue = 0;
            string speedStr = speed.ToString();
            if (speedStr.StartsWith(PREFIX))
            {
                speedStr = speedStr.Replace(PREFIX, "");
                speedStr = speedStr.Replace(SUFFIX, "");
                speedValue = int.Parse(speedStr);
            }
            return speedValue;
        }

        /// <summary>
        /// Counts the set flags from 0 to 4. Each bool becomes 1 or 0 before it is added.
        /// </summary>
        public int PortCount()
        {
            return Convert.ToInt32(Convert.ToByte(this.port1)&1)
                 + Convert.ToInt32(Convert.ToByte(this.port2)&1)
                 + Convert.ToInt32(Convert.ToByte(this.port3)&1)
                 + Convert.ToInt32(Convert.ToByte(this.port4)&1);
        }
        /// <summary>
        /// Bit layout: port1 is bit 0 and port4 is bit 3. For example, port1 and port3 give 0x05.
        /// </summary>
        public byte GetByteFromPorts()
        {
            return (byte)(Convert.ToByte(this.port1) & 0x01
                         | ((Convert.ToByte(this.port2) & 0x01) << 1)
                         | ((Convert.ToByte(this.port3) & 0x01) << 2)
                         | ((Convert.ToByte(this.port4) & 0x01) << 3));
        }
        /// <summary>
        /// Zero-based: 0 selects only port1 and 3 selects only port4. Any other number clears all
        /// four flags.
        /// </summary>
        public void SetPortFromNumber(int portNumber)
        {
            this.port1 = (portNumber == 0);
            this.port2 = (portNumber == 1);
            this.port3 = (portNumber == 2);
            this.port4 = (portNumber == 3);
        }
        /// <summary>
        /// The inverse of GetByteFromPorts. Bits above bit 3 are ignored, so 0xF5 sets port1 and
        /// port3.
        /// </summary>
        public void SetPortsFromByte(byte ports)
        {
            this.port1 = ((ports & 0x01) == 0x01);
            this.port2 = ((ports & 0x02) == 0x02);
            this.port3 = ((ports & 0x04) == 0x04);
            this.port4 = ((ports & 0x08) == 0x08);
        }
        /// <summary>
        /// Each argument may name one port. NO_PORT names none, so with no arguments all flags are
        /// cleared. A port given twice is set only once.
        /// </summary>
        public void SetPortsFromEnum(LannoTia.Stations.Domain.Ports.Port portA = LannoTia.Stations.Domain.Ports.Port.NO_PORT,
                                     LannoTia.Stations.Domain.Ports.Port portB = LannoTia.Stations.Domain.Ports.Port.NO_PORT,
                                     LannoTia.Stations.Domain.Ports.Port portC = LannoTia.Stations.Domain.Ports.Port.NO_PORT,
                                     LannoTia.Stations.Domain.Ports.Port portD = LannoTia.Stations.Domain.Ports.Port.NO_PORT)
        {
            this.port1 = (portA == LannoTia.Stations.Domain.Ports.Port.NUM_1 | portB == LannoTia.Stations.Domain.Ports.Port.NUM_1 | portC == LannoTia.Stations.Domain.Ports.Port.NUM_1 | portD == LannoTia.Stations.Domain.Ports.Port.NUM_1);
            this.port2 = (portA == LannoTia.Stations.Domain.Ports.Port.NUM_2 | portB == LannoTia.Stations.Domain.Ports.Port.NUM_2 | portC == LannoTia.Stations.Domain.Ports.Port.NUM_2 | portD == LannoTia.Stations.Domain.Ports.Port.NUM_2);
            this.port3 = (portA == LannoTia.Stations.Domain.Ports.Port.NUM_3 | portB == LannoTia.Stations.Domain.Ports.Port.NUM_3 | portC == LannoTia.Stations.Domain.Ports.Port.NUM_3 | portD == LannoTia.Stations.Domain.Ports.Port.NUM_3);
            this.port4 = (portA == LannoTia.Stations.Domain.Ports.Port.NUM_4 | portB == LannoTia.Stations.Domain.Ports.Port.NUM_4 | portC == LannoTia.Stations.Domain.Ports.Port.NUM_4 | portD == LannoTia.Stations.Domain.Ports.Port.NUM_4);
        }
        /// <summary>
        /// Sets the first count ports. For example, 2 sets port1 and port2. Zero or a negative
        /// count clears all flags, and more than 4 sets all four.
        /// </summary>
        public void SetPortsFromCount(int count)
        {
            this.port1 = (count >= 1);
            this.port2 = (count >= 2);
            this.port3 = (count >= 3);
            this.port4 = (count >= 4);
        }
        #endregion
    }
}
