/*
 * Wraps a TCPHelper connection as an IPhysical transport. The constructor hooks the helper's
 * receive and close events. Outgoing bytes go straight to the helper, and incoming bytes are
 * copied and raised through DataReceived. A failed send, a failed name lookup, a handler exception
 * or a closed socket each surface as ErrorConnect. Dispose also drops the endpoint from the
 * TcpClientOpened registry.
 */
using LannoTia.Helpers.Net;
using EvsaTix.Station;
using System;

namespace LannoTia.Modules.CommunicationMILEVIA.Physical {
    internal class EthPhysical : IPhysical {

        private readonly TCPHelper _tcp;

        public EthPhysical(TCPHelper tcp) {
            _tcp = tcp;
            _tcp.DataReceived += On_ReceiveData;
            _tcp.ClosedConnectionTCP += On_ClosedConnection;
            // Sizes the helper's buffer to the 526-byte frame limit shared through IPhysical.
            _tcp.BufferSize = MAX_FRAME_LENGTH;
        }

        public override void Dispose()
        {
            _tcp.Dispose();
            // The registry entry is keyed by the host endpoint's string form.
            TcpClientOpened.Instance.Remove(_tcp.HostEndPoint.ToString());
        }
        public override SearchMode Mode() {
            return SearchMode.Ethernet;
        }

        public override string COMName() {

            string ethName = "";

            if (_tcp != null) {
                try {
                    ethName = _tcp.HostIP.ToString();
                }
                catch (Exception) {

                    ErrorConnectEvent?.Invoke();
                }
            }
            return ethName;
        }

        public override string COMType() {
            return "E";
        }

        public override void SendData(byte[] Data) {
            try {
                _tcp.SendData(Data);
            }
            catch (Exception) {

                ErrorConnectEvent?.Invoke();
            }
        }

        private void On_ReceiveData(byte[] data) {

            byte[] Data = null;

            try {
                // A fresh copy is passed by ref, so a handler can replace or alter the array
                // without touching the one the helper passed in.
                Data = new byte[data.Length];
                Array.Copy(data, Data, data.Length);

                DataReceivedEvent?.Invoke(ref Data);
            }
            catch (Exception) {
                ErrorConnectEvent?.Invoke();
            }



        }

        private void On_ClosedConnection() {
            ErrorConnectEvent?.Invoke();

        }

    }

}
