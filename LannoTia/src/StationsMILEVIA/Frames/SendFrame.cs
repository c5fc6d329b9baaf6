/*
 * Base for building and sending command frames to a station. Every request goes through
 * SendMessage, which hands the payload, command byte and target device to the communication object
 * and returns its count. It returns 0 when Dispose has released that object or the send throws.
 * This class sends the ACK, reset and version commands itself. The file, file-listing and
 * soldering-result requests are empty virtual methods that a derived class overrides, so on this
 * base they send nothing.
 */
using System;

using EvsaTix.Station;

namespace StationsMILEVIA.Frames
{
    internal abstract class SendFrame
    {
        #region DataMembers
        protected byte _StationNumDevice;
        protected LannoTia.Modules.CommunicationMILEVIA.StationCommunication.Station_Com _station_Com;
        protected StationData _stationData;
        protected PortData[] _portData;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        internal SendFrame(StationData stationData, PortData[] portData, LannoTia.Modules.CommunicationMILEVIA.StationCommunication.Station_Com station_Com, byte stationNumDevice)
        {
            _stationData = stationData;
            _portData = portData;
            _station_Com = station_Com;
            _StationNumDevice = stationNumDevice;
        }

        /// <summary>
        /// Destructor
        /// </summary>
        internal void Dispose()
        {
            // After this, every SendMessage returns 0 without sending.
            _station_Com = null;
        }
        #endregion

        #region SendMessage
        /// <summary>
        /// Sends to the station device number given to the constructor and waits for the response.
        /// </summary>
        protected uint SendMessage(byte[] Datos, byte command, bool delayedResponse=false)
        {
            return SendMessage(Datos, command, _StationNumDevice, delayedResponse);
        }
        /// <summary>
        /// Encapsula un mensaje y lo envía a la estación
        /// </summary>
        protected uint SendMessage(byte[] Datos, byte command, byte targetDevice, bool delayedResponse = false, bool waitResponse = true)
        {
            uint count = 0;
            if (_station_Com != null)
            {
                try
                {
                    // The returned count is passed on unchanged.
                    count = _station_Com.Send(Datos, command, targetDevice, delayedResponse, waitResponse);
                }
                catch (Exception ex)
                {
                    // The exception message is written to the console and 0 is returned.
                    System.Console.WriteLine(ex.Message);
                }
            }
            return count;
        }
        #endregion

        #region ACK
        /// <summary>
        /// Confirma la recepción de un mensaje anterior
        /// </summary>
        internal uint MarkACK()
        {
            // Command 0x06 with an empty payload.
            byte[] abData = { };
            byte command = 0x06;
            return SendMessage(abData, (byte)command);
        }
        #endregion

        #region DeviceReset
        /// <summary>
        /// Reset dispositivo remoto
        /// </summary>
        internal void DeviceReset()
        {
            // Command 0x20 with an empty payload, sent to the station device.
            byte[] abData = { };
            byte command = 0x20;
            SendMessage(abData, command);
        }

        /// <summary>
        /// Reset dispositivo remoto
        /// </summary>
        public void DeviceReset(byte address)
        {
            byte[] abData = { };
            byte command = 0x20;
            SendMessage(abData, command, address);
        }
        #endregion

        #region ReadDeviceVersions
        internal void ReadDeviceVersions()
        {
            byte[] abData = { };
            // Command 0x21 with an empty payload.
            byte command = 0x21;
            SendMessage(abData, command);
        }
        
        /// <summary>
        /// With waitResponse false, the request is sent to the given address without waiting for a
        /// reply.
        /// </summary>
        internal void ReadDeviceVersions(byte address, bool waitResponse = true)
        {
            byte[] abData = { };
            byte command = 0x21;
            SendMessage(abData, command, address, false, waitResponse);
        }
        #endregion

        #region SolderingAssistantMessages
        /// <summary>
        /// No-op here; overridden where the protocol can request the station's soldering result.
        /// </summary>
        public virtual void ReadSolderingResult(Port port)
        {
        }
        #endregion

        #region ReadFile
        /// <summary>
        /// No-ops here; FilesManager calls these and waits for the replies a derived class's frames
        /// produce.
        /// </summary>
        public virtual void ReadFile_Start(string fileName)
        {
        }

        public virtual void ReadFile_Block(int sequence)
        {
        }

        public virtual void ReadFile_End()
        {
        }
        #endregion

        #region WriteFile
        public virtual void WriteFile_Start(string fileName, int length)
        {
        }

        public virtual void WriteFile_Block(int sequence, byte[] blockData)
        {
        }

        /// <summary>
        /// The CRC is sent only when sendCRC is true.
        /// </summary>
        public virtual void WriteFile_End(bool sendCRC = false, UInt16 crc = 0)
        {
        }
        #endregion

        #region FileCount
        /// <summary>
        /// Listing requests: the count for an extension, then each name by index.
        /// </summary>
        public virtual void ReadFileCount(string fileExtension)
        {
        }

        public virtual void ReadFileName(int fileNumber)
        {
        }
        #endregion
    }
}
