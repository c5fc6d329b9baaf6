/*
 * Sits between the message queue and a physical link. SendData encodes a StationMessage into a
 * stuffed frame for the link, and bytes arriving from the link are decoded into messages that are
 * raised one by one through DataReceived. The first connect error from the link is latched and
 * reported once through ErrorConnect. While it is set, SendData sends nothing and returns false.
 */
using LannoTia.Modules.CommunicationMILEVIA.Messages;
using LannoTia.Modules.CommunicationMILEVIA.Packer.Encoder;
using LannoTia.Modules.CommunicationMILEVIA.Physical;
using EvsaTix;
using System.Collections;
using StationsMILEVIA;

namespace LannoTia.Modules.CommunicationMILEVIA.Packer
{
    internal class MessagesPacker
    {
        private readonly IPhysical _phl;
        private readonly byte _pcNumDevice;
        /// <summary>
        /// This class only ever sets the flag and never clears it, so after the first link error
        /// every later SendData returns false.
        /// </summary>
        private bool _errorConnect = false;
        private readonly EncodeFrame _encodeFrameOut;
        /// <summary>
        /// Decoding uses its own encoder instance, separate from the one used for sending, so the
        /// two directions do not share its state.
        /// </summary>
        private readonly EncodeFrame _encodeFrameIn;
        private Queue _messages = new Queue();
        private readonly object _lock = new object();

        internal delegate void ErrorConnectEventHandler();
        internal event ErrorConnectEventHandler ErrorConnect;

        internal delegate void DataReceivedEventHandler(StationMessage message);
        internal event DataReceivedEventHandler DataReceived;

        public MessagesPacker(IPhysical phl, byte pcNumDevice, global::StationsMILEVIA.Station.Protocol _FrameProtocol)
        {
            _phl = phl;
            _phl.DataReceived += On_DataReceived;
            _phl.ErrorConnect += On_ErrorConnect;
            _pcNumDevice = pcNumDevice;

            _encodeFrameOut = new EncodeFrame(_FrameProtocol);
            _encodeFrameIn = new EncodeFrame(_FrameProtocol);
        }

        public void Dispose()
        {
            _phl.Dispose();
        }

        public global::EvsaTix.Station.SearchMode Mode()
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

        public bool SendData(StationMessage message)
        {
            bool bEnvio = false;
            if (!_errorConnect && _encodeFrameOut.Encode(message, _pcNumDevice))
            {
                bEnvio = true;
                _phl.SendData(_encodeFrameOut.GetStuffedFrame());
            }
            return bEnvio;
        }
        ////////////
        // Events //
        ////////////
        private void On_DataReceived(ref byte[] Data)
        {
            lock (_lock)
            {
                // Cleared first so that each call raises only the messages decoded from this chunk
                // and none left over from earlier calls.
                _messages.Clear();
                _encodeFrameIn.Decode(Data, _pcNumDevice, ref _messages);

                foreach (StationMessage message in _messages)
                {
                    DataReceived?.Invoke(message);
                }
            }
        }

        private void On_ErrorConnect()
        {
            if (!_errorConnect)
            {
                _errorConnect = true;
                ErrorConnect?.Invoke();
            }
        }
    }
}
