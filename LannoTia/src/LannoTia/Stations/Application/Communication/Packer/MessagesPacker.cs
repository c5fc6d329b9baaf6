/*
 * Sits between a physical channel and the station logic. SendData encodes a StationFrame for
 * device _pcNumDevice and hands the stuffed bytes to the channel. Bytes the channel delivers are
 * decoded into frames and raised one by one through DataReceived. The first connection error is
 * raised once through ErrorConnect and from then on blocks sending. Each direction has its own
 * encoder.
 */
using LannoTia.Shared.Communication.Application;
using LannoTia.Stations.Domain.Communication;
using LannoTia.Stations.Domain.Frames;
using System.Collections;

namespace LannoTia.Stations.Application.Communication.Packer
{
    class MessagesPacker
    {
        #region Attributes
        private readonly IPhysicalChannel _phl;
        private readonly byte _pcNumDevice;
        /// <summary>
        /// Set on the first channel error and never cleared here, so SendData returns false from
        /// then on.
        /// </summary>
        private bool _errorConnect;
        private readonly EncodeFrame _encodeFrameOut;
        private readonly EncodeFrame _encodeFrameIn;
        #endregion

        #region Events
        // Events...
        internal delegate void ErrorConnectEventHandler();
        internal delegate void DataReceivedEventHandler(StationFrame message);

        // From self events...
        private ErrorConnectEventHandler ErrorConnectEvent;
        private DataReceivedEventHandler DataReceivedEvent;

        #region ErrorConnect
        internal event ErrorConnectEventHandler ErrorConnect
        {
            add
            {
                ErrorConnectEvent += value;
            }
            remove
            {
                ErrorConnectEvent -= value;
            }
        }
        #endregion

        #region DataReceived
        internal event DataReceivedEventHandler DataReceived
        {
            add
            {
                DataReceivedEvent += value;
            }
            remove
            {
                DataReceivedEvent -= value;
            }
        }
        #endregion
        #endregion

        private Queue _messages = new Queue();
        private readonly object _lock = new object();

        #region Constructors

        public MessagesPacker(IPhysicalChannel phl, 
                                byte pcNumDevice, Stations.Station.Protocol _FrameProtocol)
        {
            _phl = phl;
            _phl.DataReceived += On_DataReceived;
            _phl.ErrorConnect += On_ErrorConnect;
            _pcNumDevice = pcNumDevice;
            _encodeFrameOut = new EncodeFrame(_FrameProtocol);
            _encodeFrameIn = new EncodeFrame(_FrameProtocol);
        }

        #endregion

        #region Public functions
        public void Dispose()
        {
            _phl.Dispose();
        }

        public Search.Domain.SearchMode Mode()
        {
            return _phl.Mode();
        }

        public string COMName()
        {
            return _phl.COMName();
        }

        public string COMType()
        {
            return _phl.COMType();
        }

        /// <summary>
        /// Returns false without touching the channel after a connection error or when Encode
        /// rejects the frame; true means the bytes went to the channel, not that the station
        /// received them.
        /// </summary>
        public bool SendData(StationFrame message)
        {
            bool sended = false;

            // Encoding...
            if (!_errorConnect && _encodeFrameOut.Encode(message, _pcNumDevice))
            {
                sended = true;
                _phl.SendData(_encodeFrameOut.GetStuffedFrame());
            }

            return sended;
        }
        #endregion
        #region Private functions
        private void On_DataReceived(ref byte[] Data)
        {
            // The lock serializes decoding because _messages and _encodeFrameIn are reused across
            // calls; handlers run inside it.
            lock (_lock)
            {
                // One buffer decodes into zero or more frames; clearing first keeps frames from
                // the previous buffer from being raised again.
                _messages.Clear();
                _encodeFrameIn.Decode(Data, _pcNumDevice, ref _messages);
                foreach (StationFrame message in _messages)
                {
                    DataReceivedEvent?.Invoke(message);
                }
            }
        }

        private void On_ErrorConnect()
        {
            // Later errors are ignored, so subscribers hear of a lost connection once.
            if (!_errorConnect)
            {
                _errorConnect = true;
                ErrorConnectEvent?.Invoke();
            }
        }
        #endregion
    }
}
