/*
 * Builds and sends the counter read and write frames for one port of a station, handing each small
 * payload and a command code to the inherited SendMessage. Reads carry only the port; writes carry
 * a signed 32-bit value and then the port. Every read takes an even code and its write takes the
 * odd code right after it: global codes run from 192 to 205, and each partial code is 16 higher,
 * from 208 to 221. The class keeps no state of its own, so its methods can be called in any order,
 * and each defaults to priority Hight.
 */
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using System;
using System.Text;

namespace LannoTia.Stations.Application.Frames.Send
{
    /// <summary>
    /// Sends the usage-counter commands for one tool port; the command byte picks both the counter
    /// and whether the global or partial set is addressed.
    /// </summary>
    internal class SendFrame02_k20_SOLD : SendFrame02_SOLD
    {
        /// <summary>
        /// Forwards all four arguments unchanged to the base class, which holds everything
        /// SendMessage later uses.
        /// </summary>
        internal SendFrame02_k20_SOLD(StationData stationData, PortData[] portData, StationCom station_Com, byte stationNumDevice)
            : base(stationData, portData, station_Com, stationNumDevice)
        {
        }

        /// <summary>
        /// Read request: the payload is only the port byte. Global uses 192 and partial 208, so
        /// each partial code sits 16 above its global twin.
        /// </summary>
        public void ReadPlugTime(Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // A read payload is one byte long.
            var data = new byte[1];
            // The cast keeps only the low eight bits of the port's enum value.
            data[0] = (byte)Port;
            // The 0 is never sent, because one of the two branches below always overwrites it.
            byte command = 0;
            // Only GLOBAL_COUNTER selects the global code, and every other CounterTypes value
            // falls through to the partial one.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 192;
            }
            else
            {
                command = 208;
            }

            // Every method in this class passes the same false and true flags to SendMessage, so
            // the command byte and payload are the only things that differ from one frame to
            // another.
            SendMessage(data, command, false, true, priority);
        }
        /// <summary>
        /// Write payload is five bytes: the signed 32-bit value, then the port. Global 193,
        /// partial 209.
        /// </summary>
        public void WritePlugTime(Port Port, CountersData.CounterTypes eType, int value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // A write payload is five bytes: four for the value and one for the port.
            var data = new byte[5];
            // BitConverter follows the machine's byte order, so on a little-endian host a value of
            // 1000 fills indexes 0 to 3 with 0xE8, 0x03, 0x00, 0x00.
            Array.Copy(BitConverter.GetBytes(value), 0, data, 0, 4);
            // The port comes after the value, at the last index, which is the reverse of its
            // position in a read payload.
            data[4] = (byte)Port;
            // Any counter type other than GLOBAL_COUNTER takes the partial code, not just the partial
            // value.
            byte command = 0;
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 193;
            }
            else
            {
                command = 209;
            }
            // The write is sent with the same flags as the matching read.
            SendMessage(data, command, false, true, priority);
        }
        /// <summary>
        /// Global 194, partial 210.
        /// </summary>
        public void ReadWorkTime(Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Same one-byte layout as ReadPlugTime, with only the command codes shifted by two.
            var data = new byte[1];
            data[0] = (byte)Port;
            byte command = 0;
            // A partial read of work time resolves to 210, which is 194 plus 16.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 194;
            }
            else
            {
                command = 210;
            }

            SendMessage(data, command, false, true, priority);
        }
        /// <summary>
        /// Global 195, partial 211; same five-byte layout as WritePlugTime.
        /// </summary>
        public void WriteWorkTime(Port Port, CountersData.CounterTypes eType, int value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            var data = new byte[5];
            // Copies the four bytes of the int into the start of the buffer, the same way the
            // plug-time write does.
            Array.Copy(BitConverter.GetBytes(value), 0, data, 0, 4);
            data[4] = (byte)Port;
            byte command = 0;
            // Picks 195 for a global counter, and 211 for every other type.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 195;
            }
            else
            {
                command = 211;
            }
            SendMessage(data, command, false, true, priority);
        }
        /// <summary>
        /// Global 196, partial 212.
        /// </summary>
        public void ReadSleepTime(Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The port is the whole payload for a sleep-time read.
            var data = new byte[1];
            data[0] = (byte)Port;
            byte command = 0;
            // Sleep time uses the third pair of codes in each set.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 196;
            }
            else
            {
                command = 212;
            }
            SendMessage(data, command, false, true, priority);
        }
        /// <summary>
        /// Global 197, partial 213.
        /// </summary>
        public void WriteSleepTime(Port Port, CountersData.CounterTypes eType, int value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            var data = new byte[5];
            // On a little-endian host, 3600 is written as 0x10, 0x0E, 0x00, 0x00.
            Array.Copy(BitConverter.GetBytes(value), 0, data, 0, 4);
            data[4] = (byte)Port;
            byte command = 0;
            // The write code is one above the read code in both the global and the partial set.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 197;
            }
            else
            {
                command = 213;
            }
            SendMessage(data, command, false, true, priority);
        }
        /// <summary>
        /// Global 198, partial 214.
        /// </summary>
        public void ReadHiberTime(Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            var data = new byte[1];
            // Hibernation time follows the same port-only read layout.
            data[0] = (byte)Port;
            byte command = 0;
            // 198 and 214 are the fourth pair of codes in each set.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 198;
            }
            else
            {
                command = 214;
            }
            SendMessage(data, command, false, true, priority);
        }
        /// <summary>
        /// Global 199, partial 215.
        /// </summary>
        public void WriteHiberTime(Port Port, CountersData.CounterTypes eType, int value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            var data = new byte[5];
            // The value bytes come before the port byte, at index 4.
            Array.Copy(BitConverter.GetBytes(value), 0, data, 0, 4);
            data[4] = (byte)Port;
            byte command = 0;
            // Selects 199 for a global counter, and 215 otherwise.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 199;
            }
            else
            {
                command = 215;
            }
            SendMessage(data, command, false, true, priority);
        }
        /// <summary>
        /// Global 200, partial 216. This class sends no write for idle time, so codes 201 and 217
        /// are not used here.
        /// </summary>
        public void ReadIdleTime(Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            var data = new byte[1];
            // The port is again the only payload byte.
            data[0] = (byte)Port;
            byte command = 0;
            // Idle time maps to 200 for global and 216 for partial.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 200;
            }
            else
            {
                command = 216;
            }
            SendMessage(data, command, false, true, priority);
        }
        /// <summary>
        /// Global 202, partial 218.
        /// </summary>
        public void ReadSleepCycles(Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            var data = new byte[1];
            // The sleep-cycle read skips the unused odd codes and resumes at 202.
            data[0] = (byte)Port;
            byte command = 0;
            // A partial sleep-cycle read resolves to 218, which is 202 plus 16.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 202;
            }
            else
            {
                command = 218;
            }
            SendMessage(data, command, false, true, priority);
        }
        /// <summary>
        /// Global 203, partial 219; the count goes in as an int, so a negative value is sent in
        /// two's complement.
        /// </summary>
        public void WriteSleepCycles(Port Port, CountersData.CounterTypes eType, int value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            var data = new byte[5];
            // On a little-endian host a value of -1 becomes 0xFF in all four bytes.
            Array.Copy(BitConverter.GetBytes(value), 0, data, 0, 4);
            data[4] = (byte)Port;
            byte command = 0;

            // A global write goes to 203, and any other counter type goes to 219.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 203;
            }
            else
            {
                command = 219;
            }
            SendMessage(data, command, false, true, priority);
        }
        /// <summary>
        /// Global 204, partial 220.
        /// </summary>
        public void ReadDesoldCycles(Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            var data = new byte[1];
            // The desoldering cycle read also carries only the port.
            data[0] = (byte)Port;
            byte command = 0;
            // Desoldering cycles use the last read pair of codes: 204 and 220.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 204;
            }
            else
            {
                command = 220;
            }
            SendMessage(data, command, false, true, priority);
        }
        /// <summary>
        /// Global 205, partial 221, the last code in each set of sixteen.
        /// </summary>
        public void WriteDesoldCycles(Port Port, CountersData.CounterTypes eType, int value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            var data = new byte[5];
            // The layout is the same as for every other write: the value at indexes 0 to 3 and the
            // port at index 4.
            Array.Copy(BitConverter.GetBytes(value), 0, data, 0, 4);
            data[4] = (byte)Port;
            byte command = 0;
            // 205 for global and 221 for partial close both sets of sixteen codes.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 205;
            }
            else
            {
                command = 221;
            }
            SendMessage(data, command, false, true, priority);
        }
    }
}
