using System;

using LannoTia.Search.Domain;

using LannoTia.Shared.TcpClients.Domain;
using LannoTia.Shared.TcpClients.Infrastructure.Repositories;

using LannoTia.Stations.Domain.Communication;

namespace LannoTia.Stations.Infrastructure.Communication.PhysicalChannels
{
    /// <summary>
    /// TCP channel. Send, receive and lookup failures are reported through ErrorConnect, never
    /// thrown to the caller.
    /// </summary>
    internal class PhysicalChannelEth : IPhysicalChannel
    {
        #region ATRIBUTES
        /// <summary>
        /// TCP Object
        /// </summary>
        private readonly MILEVIATcpClient _tcp;
        #endregion

        #region CONSTRUCTOR_DISPOSE
        public PhysicalChannelEth(MILEVIATcpClient tcp)
        {
            _tcp = tcp;

            _tcp.DataReceived += On_ReceiveData;
            _tcp.ClosedConnectionTCP += On_ClosedConnection;

            // The client's receive buffer is limited to the largest frame the channel accepts.
            _tcp.BufferSize = MAX_FRAME_LENGTH;
        }

        /// <summary>
        /// The registry entry is removed by the endpoint string, so it must be the same key that
        /// was used when the connection was registered.
        /// </summary>
        public override void Dispose()
        {
            // Closing sockets and cleaning tcp object
            _tcp.Dispose();

            // Removing entry from open tcp ports
            TcpClientsOpenedRepository.Instance.Remove(_tcp.HostEndPoint.ToString());
        }
        #endregion

        #region GETTERS
        public override SearchMode Mode() => SearchMode.ETH;

        /// <summary>
        /// Returns an empty string when there is no client or the address cannot be read. A read
        /// failure also raises ErrorConnect.
        /// </summary>
        public override string COMName()
        {
            string information = "";

            if(_tcp != null)
            {
                try
                {
                    information = _tcp.HostIP.ToString();
                }
                catch (Exception)
                {
                    ErrorConnectEvent?.Invoke();
                }
            }

            return information;
        }

        public override string COMType() => "E";
        #endregion

        #region SEND_RECEIVE_DATA
        /// <summary>
        /// Sends the transfered data through the communication module
        /// </summary>
        /// <param name="Data">Sended data</param>
        public override void SendData(byte[] Data)
        {
            try
            {
                _tcp.SendData(Data);
            }
            catch (Exception)
            {
                ErrorConnectEvent?.Invoke();
            }
        }

        /// <summary>
        /// Called when a receive task finishes because a resource is busy. Notifies the upper layers that data is received.
        /// </summary>
        private void On_ReceiveData(byte[] data)
        {
            byte[] Datos = null;

            try
            {
                // Create new array with received data
                Datos = new byte[data.Length];
                // The handler receives its own copy by ref, so it can replace or change the array
                // without touching the client's buffer.
                Array.Copy(data, Datos, data.Length);

                // event
                DataReceivedEvent?.Invoke(ref Datos);
            }
            catch (Exception)
            {
                ErrorConnectEvent?.Invoke();
            }
        }
        #endregion

        #region ERROR
        /// <summary>
        /// Called when connection ends
        /// </summary>
        private void On_ClosedConnection()
        {
            // A closed connection is reported the same way as a failed send or receive.
            ErrorConnectEvent?.Invoke();
        }
        #endregion
    }
}
