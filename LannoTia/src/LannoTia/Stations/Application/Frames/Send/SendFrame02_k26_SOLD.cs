/*
 * Sends two counter commands for one port through the inherited SendMessage, choosing a global or
 * a partial code by counter type. Here the partial code is 2 above its global twin, not 16. One
 * command reads the counter and the other carries a reset, and the two use very different payload
 * sizes. The class holds no state beyond what its base class keeps.
 */
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using System;

namespace LannoTia.Stations.Application.Frames.Send
{
    internal class SendFrame02_k26_SOLD : SendFrame02_SOLD
    {
        /// <summary>
        /// Passes the station, port and communication data straight through to the base class.
        /// </summary>
        internal SendFrame02_k26_SOLD(StationData stationData, PortData[] portData, StationCom station_Com, byte stationNumDevice)
            : base(stationData, portData, station_Com, stationNumDevice)
        {
        }
        /// <summary>
        /// Global 192, partial 194, with only the port byte as payload.
        /// </summary>
        public void ReadCounter(Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            var data = new byte[1];
            data[0] = (byte)Port;
            byte command;
            // Any counter type other than GLOBAL_COUNTER gets code 194.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 192;
            }
            else
            {
                command = 194;
            }

            SendMessage(data, command, false, true, priority);
        }
        /// <summary>
        /// Global 193, partial 195. The frame is 48 zero bytes and then the port at index 48.
        /// </summary>
        public void ReadResetCounters(Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The buffer is 49 bytes long, so index 48, where the port goes, is its last position.
            var data = new byte[49];
            Array.Clear(data, 0, data.Length);
            data[48] = (byte)Port;
            byte command;
            // Selects 193 for a global counter and 195 for any other type, with the same flags as
            // the read.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
            {
                command = 193;
            }
            else
            {
                command = 195;
            }
            SendMessage(data, command, false, true, priority);
        }
    }
}
