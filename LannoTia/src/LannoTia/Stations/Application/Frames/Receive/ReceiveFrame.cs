/*
 * Base for decoding station replies. It subscribes to the communication object's MessageResponse
 * and filters each incoming frame by source address and by whether it answers a request that was
 * sent. Frames that pass go to the model-specific ProcessMessage of a derived class. The station,
 * external thermocouple, port and trace objects given to the constructor are held for derived
 * classes to update. Results are published through the events declared here; FileSender, for one,
 * subscribes to them, and subclasses raise them through the protected delegate fields.
 */
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Stations.Application.ContinuousMode;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.RemoteMode;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Thermocouple;



namespace LannoTia.Stations.Application.Frames.Receive
{
    abstract class ReceiveFrame
    {
        /// <summary>
        /// Station number held in the same bit positions as bits 4 to 6 of a source address.
        /// IsValidSourceAddress compares it with the masked address without any shift.
        /// </summary>
        protected byte _StationNumDevice;

        protected StationCom _station_Com;    // Objeto de comunicaciones       

        protected StationData _stationData;  // Datos de la estación
        protected ExternalTC[] _externalTcData;  // Datos de la TC Ext

        protected PortData[] _portData;                                 // Datos de los Ports
        protected ContinuousModeQueues _traceList = null;   // Traza de datos

        // Eventos generados
        public delegate void ClearingFlashFinishedEventHandler(); public event ClearingFlashFinishedEventHandler ClearingFlashFinished { add { ClearingFlashFinishedEvent += value; } remove { ClearingFlashFinishedEvent -= value; } } protected ClearingFlashFinishedEventHandler ClearingFlashFinishedEvent;
        public delegate void AddressMemoryFlashFinishedEventHandler(); public event AddressMemoryFlashFinishedEventHandler AddressMemoryFlashFinished { add { AddressMemoryFlashFinishedEvent += value; } remove { AddressMemoryFlashFinishedEvent -= value; } } protected AddressMemoryFlashFinishedEventHandler AddressMemoryFlashFinishedEvent;
        public delegate void DataMemoryFlashFinishedEventHandler(); public event DataMemoryFlashFinishedEventHandler DataMemoryFlashFinished { add { DataMemoryFlashFinishedEvent += value; } remove { DataMemoryFlashFinishedEvent -= value; } } protected DataMemoryFlashFinishedEventHandler DataMemoryFlashFinishedEvent;
        public delegate void EndProgFinishedEventHandler(); public event EndProgFinishedEventHandler EndProgFinished { add { EndProgFinishedEvent += value; } remove { EndProgFinishedEvent -= value; } } protected EndProgFinishedEventHandler EndProgFinishedEvent;
        public delegate void Changed_SelectedTemperatureEventHandler(); public event Changed_SelectedTemperatureEventHandler Changed_SelectedTemperature { add { Changed_SelectedTemperatureEvent += value; } remove { Changed_SelectedTemperatureEvent -= value; } } protected Changed_SelectedTemperatureEventHandler Changed_SelectedTemperatureEvent;
        public delegate void Changed_StationParametersEventHandler(); public event Changed_StationParametersEventHandler Changed_StationParameters { add { Changed_StationParametersEvent += value; } remove { Changed_StationParametersEvent -= value; } } protected Changed_StationParametersEventHandler Changed_StationParametersEvent;
        public delegate void Changed_ToolParamEventHandler(int port); public event Changed_ToolParamEventHandler Changed_ToolParam { add { Changed_ToolParamEvent += value; } remove { Changed_ToolParamEvent -= value; } } protected Changed_ToolParamEventHandler Changed_ToolParamEvent;
        public delegate void Changed_CountersEventHandler(); public event Changed_CountersEventHandler Changed_Counters { add { Changed_CountersEvent += value; } remove { Changed_CountersEvent -= value; } } protected Changed_CountersEventHandler Changed_CountersEvent;
        public delegate void EndedTransactionEventHandler(uint transactionID); public event EndedTransactionEventHandler EndedTransaction { add { EndedTransactionEvent += value; } remove { EndedTransactionEvent -= value; } } protected EndedTransactionEventHandler EndedTransactionEvent;
        public delegate void StartReadingFileEventHandler(bool bACK, int bytesCount); public event StartReadingFileEventHandler StartReadingFile { add { StartReadingFileEvent += value; } remove { StartReadingFileEvent -= value; } } protected StartReadingFileEventHandler StartReadingFileEvent;
        public delegate void BlockReadingFileEventHandler(int sequence, byte[] data); public event BlockReadingFileEventHandler BlockReadingFile { add { BlockReadingFileEvent += value; } remove { BlockReadingFileEvent -= value; } } protected BlockReadingFileEventHandler BlockReadingFileEvent;
        public delegate void EndReadingFileEventHandler(); public event EndReadingFileEventHandler EndReadingFile { add { EndReadingFileEvent += value; } remove { EndReadingFileEvent -= value; } } protected EndReadingFileEventHandler EndReadingFileEvent;
        public delegate void StartWritingFileEventHandler(bool bOk); public event StartWritingFileEventHandler StartWritingFile { add { StartWritingFileEvent += value; } remove { StartWritingFileEvent -= value; } } protected StartWritingFileEventHandler StartWritingFileEvent;
        public delegate void BlockWritingFileEventHandler(int sequence, bool bACK); public event BlockWritingFileEventHandler BlockWritingFile { add { BlockWritingFileEvent += value; } remove { BlockWritingFileEvent -= value; } } protected BlockWritingFileEventHandler BlockWritingFileEvent;
        public delegate void EndWritingFileEventHandler(); public event EndWritingFileEventHandler EndWritingFile { add { EndWritingFileEvent += value; } remove { EndWritingFileEvent -= value; } } protected EndWritingFileEventHandler EndWritingFileEvent;
        public delegate void FileCountEventHandler(int count); public event FileCountEventHandler FileCount { add { FileCountEvent += value; } remove { FileCountEvent -= value; } } protected FileCountEventHandler FileCountEvent;
        public delegate void FileNameEventHandler(string fileName); public event FileNameEventHandler FileName { add { FileNameEvent += value; } remove { FileNameEvent -= value; } } protected FileNameEventHandler FileNameEvent;
        public delegate void DeletedFileNameEventHandler(bool bACK); public event DeletedFileNameEventHandler DeletedFileName { add { DeletedFileNameEvent += value; } remove { DeletedFileNameEvent -= value; } } protected DeletedFileNameEventHandler DeletedFileNameEvent;
        public delegate void RemoteModeStatusEventHandler(RemoteModeStatus status); public event RemoteModeStatusEventHandler RemoteModeStatus { add { RemoteModeStatusEvent += value; } remove { RemoteModeStatusEvent -= value; } } protected RemoteModeStatusEventHandler RemoteModeStatusEvent;
        /// <summary>
        /// NACKTransaction is the one event limited to the assembly; the others around it are
        /// public.
        /// </summary>
        internal delegate void NACKTransactionEventHandler(uint transactionID); internal event NACKTransactionEventHandler NACKTransaction { add { NACKTransactionEvent += value; } remove { NACKTransactionEvent -= value; } } protected NACKTransactionEventHandler NACKTransactionEvent;
        public delegate void HandshakeEventHandler(); public event HandshakeEventHandler Handshake { add { HandshakeEvent += value; } remove { HandshakeEvent -= value; } } protected HandshakeEventHandler HandshakeEvent;

        //----------
        // INIT
        //----------
        public ReceiveFrame(StationData stationData, ExternalTC[] externalTcData, PortData[] portData, ContinuousModeQueues traceList, StationCom station_Com, byte stationNumDevice)
        {
            _stationData = stationData;
            _externalTcData = externalTcData;
            _portData = portData;
            _traceList = traceList;

            _station_Com = station_Com;
            // From here on, every frame the communication object reports reaches
            // ProcessMessageResponse.
            _station_Com.MessageResponse += new StationCom.MessageResponseEventHandler(ProcessMessageResponse);

            _StationNumDevice = stationNumDevice;
        }

        //------------------
        // Procesa la respuesta de la estación
        //------------------
        protected void ProcessMessageResponse(uint numstream, byte[] datos, byte command, byte origen)
        {
            // Frames from other stations are dropped before any bookkeeping, so their stream
            // numbers never remove entries from the sent list.
            if (!IsValidSourceAddress(origen))
                return;

            // Obtener port y número de herramienta
            int port = 0, tool = 0;
            // A reply to a known request removes that request from the sent list. A second reply
            // with the same stream number is then treated as unsolicited and passes only if
            // MessageWithoutRequest accepts its command. Unsolicited frames reach ProcessMessage
            // with port 0 and tool 0.
            if (_station_Com.TryReadMessageSent((uint)numstream, out var messageInt))
            {
                _station_Com.DeleteMessageSent((uint)numstream);
                (port, tool) = GetPortAndTool(messageInt);
            }
            else if(!MessageWithoutRequest(command))
            {
                return;
            }

            ProcessMessage(numstream, datos, command, origen, port, tool);
        }

        /// <summary>
        /// Bits 4 to 6 of the address are compared with _StationNumDevice, and address 0 is always
        /// accepted. Example: with _StationNumDevice 0x20, address 0x25 passes because 0x25 &amp;
        /// 0x70 is 0x20, while 0x35 is rejected.
        /// </summary>
        protected bool IsValidSourceAddress(byte address) => ((address & 0b01110000) == _StationNumDevice) || (address == 0);

        /// <summary>
        /// Searches only the tool settings of the first port and returns the index of the first
        /// match. When no tool matches, the result equals the array length, which callers must
        /// treat as not found. An empty _portData array throws.
        /// </summary>
        protected int SearchToolArray(CStationTools.GenericStationTools Tool)
        {
            int i;
            for (i = 0; i < _portData[0].ToolSettings.Length; i++)
            {
                if (Tool == _portData[0].ToolSettings[i].Tool) break;
            }
            return i;
        }

        /// <summary>
        /// Derived classes map the request a reply answers to the port and tool it concerned.
        /// </summary>
        protected abstract (int port, int tool) GetPortAndTool(StationFrame messageInt);

        /// <summary>
        /// Parte de recepción que depende del modelo de herramienta utilizado
        /// </summary>
        /// <param name="command"></param>
        /// <param name="datos"></param>
        protected abstract void ProcessMessage(uint numstream, byte[] datos, byte command, byte origen, int port, int tool);

        /// <summary>
        /// Comandos que llegan sin haberse lanzado una petición
        /// </summary>
        protected abstract bool MessageWithoutRequest(byte command);
    }
}
