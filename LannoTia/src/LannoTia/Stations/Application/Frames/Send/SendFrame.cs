/*
 * Serves as a base for composing outgoing station frames. It holds the station data, the port
 * array, the communication channel and this device's number, and funnels every send through
 * SendMessage into StationCom.Send. The shared acknowledge, reset and version commands send an
 * empty payload with a fixed command code. The soldering-result and file methods are empty
 * virtuals that a derived sender overrides. After Dispose the channel is null, and sends quietly
 * return frame id 0.
 */
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using static LannoTia.Stations.Domain.Frames.StationFrame;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using System;

namespace LannoTia.Stations.Application.Frames.Send
{
    internal abstract class SendFrame
    {
        /// <summary>
        /// These are command codes placed in the frame; each of these commands carries an empty
        /// payload.
        /// </summary>
        private const byte CommandAck = 6;
        private const byte CommandDeviceReset = 32;
        private const byte CommandSendVersion = 33;

        /// <summary>
        /// This is the target used by the SendMessage overload that takes no address.
        /// </summary>
        protected byte _stationNumDevice;

        protected StationCom _station_Com;
        protected StationData _stationData;
        protected PortData[] _portData;

        internal SendFrame(StationData stationData, PortData[] portData, StationCom station_Com, byte stationNumDevice)
        {
            _stationData = stationData;
            _portData = portData;
            _station_Com = station_Com;
            _stationNumDevice = stationNumDevice;
        }

        /// <summary>
        /// Only the channel is released; station and port data stay, and later sends return 0
        /// without sending anything.
        /// </summary>
        internal void Dispose()
        {
            _station_Com = null;
        }

        protected uint SendMessage(byte[] data, Byte command, Boolean delayedResponse = false, Boolean waitResponse = true, Priority priority = Priority.Hight)
        {
            return SendMessage(data, command, _stationNumDevice, delayedResponse, waitResponse, priority);
        }

        /// <summary>
        /// Returns the id that StationCom.Send gives the frame, or 0 when there is no channel or
        /// Send throws, so the id alone does not tell those two cases apart.
        /// </summary>
        protected uint SendMessage(byte[] data, Byte command, byte targetDevice, Boolean delayedResponse = false, Boolean waitResponse = true, Priority priority = Priority.Hight)
        {
            uint idFrame = 0;

            if (_station_Com != null)
            {
                try
                {
                    // Any exception from Send is swallowed by the catch below, and idFrame keeps
                    // its initial 0.
                    idFrame = _station_Com.Send(data, command, targetDevice, delayedResponse, waitResponse, priority);
                }
                catch (Exception) { }
            }
            return idFrame;
        }

        /// <summary>
        /// The acknowledge returns the frame id, unlike DeviceReset and ReadDeviceVersions, which
        /// discard it.
        /// </summary>
        internal uint MarkACK(Priority priority = Priority.Hight)
        {
            byte[] b = new byte[0];
            return SendMessage(b, CommandAck, false, true, priority);
        }

        internal void DeviceReset()
        {
            byte[] b = new byte[0];
            SendMessage(b, CommandDeviceReset);
        }

        public void DeviceReset(byte address)
        {
            //para cuando en RS232 todas las estaciones comparten el mismo puerto y hay que
            //indicar la direccion (address) a la que queremos enviar
            byte[] b = new byte[0];
            SendMessage(b, CommandDeviceReset, address);
        }

        internal void ReadDeviceVersions(Priority priority)
        {
            byte[] b = new byte[0];
            SendMessage(b, CommandSendVersion, false, true, priority);
        }

        /// <summary>
        /// Passing waitResponse as false sends the version request to the given address without
        /// waiting for a reply.
        /// </summary>
        internal void ReadDeviceVersions(byte address, Priority priority, Boolean waitResponse = true)
        {
            byte[] b = new byte[0];
            SendMessage(b, CommandSendVersion, address, false, waitResponse, priority);
        }

        /// <summary>
        /// Does nothing here; a sender that supports this command overrides it.
        /// </summary>
        public virtual void ReadSolderingResult(Port port, Priority priority)
        {
            return;
        }

        #region Files
        //files composer
        public virtual void ReadFile_Start(String fileName, Priority priority)
        {
            return;
        }

        /// <summary>
        /// The file methods, like ReadSolderingResult, are empty defaults with no effect unless
        /// overridden.
        /// </summary>
        public virtual void ReadFile_Block(int sequence, Priority priority)
        {
            return;
        }

        public virtual void ReadFile_End(Priority priority)
        {
            return;
        }

        public virtual void WriteFile_Start(String fileName, int length, Priority priority)
        {
            return;
        }

        public virtual void WriteFile_Block(int sequence, byte[] blockData, Priority priority)
        {
            return;
        }

        /// <summary>
        /// sendCRC and crc default to off and 0, and this base ignores both.
        /// </summary>
        public virtual void WriteFile_End(Priority priority, Boolean sendCRC = false, UInt16 crc = 0)
        {
            return;
        }

        public virtual void ReadFileCount(String fileExtension, Priority priority)
        {
            return;
        }

        public virtual void ReadFileName(int fileNumber, Priority priority)
        {
            return;
        }
        #endregion Files
    }

}
