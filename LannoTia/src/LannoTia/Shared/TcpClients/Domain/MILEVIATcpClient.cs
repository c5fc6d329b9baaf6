using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace LannoTia.Shared.TcpClients.Domain
{
    /// <summary>
    /// TCP link to one station. Connect opens the socket and starts a background receive loop that
    /// raises DataReceived with each chunk read, in order, on that loop's thread.
    /// ClosedConnectionTCP is raised at most once, when the peer closes the link or a read fails.
    /// It is not raised when this side calls Dispose: the owners react to it by reporting a
    /// connection error, which would be wrong while they are closing the link themselves.
    /// After the link ends, the socket is closed, so a later SendData throws.
    /// </summary>
    internal class MILEVIATcpClient
    {
        #region Defines
        /// <summary>
        /// Same as IPhysicalChannel.MAX_FRAME_LENGTH, the largest raw frame.
        /// </summary>
        private const int DEFAULT_BUFFER_SIZE = 526;

        /// <summary>
        /// Connect gives up after this long, so an unreachable endpoint does not hold the search
        /// loop.
        /// </summary>
        private const int CONNECT_TIMEOUT_MS = 2000;
        #endregion

        #region Attributes
        private readonly object _lock = new object();
        private TcpClient _client;
        private NetworkStream _stream;
        private CancellationTokenSource _cancel;
        private bool _disposed;
        private bool _closedRaised;
        private int _bufferSize = DEFAULT_BUFFER_SIZE;
        #endregion

        #region Events
        // Events...
        internal delegate void DataReceivedEventHandler(byte[] data);
        internal delegate void ClosedConnectionTCPEventHandler();

        // From self events...
        private DataReceivedEventHandler DataReceivedEvent;
        private ClosedConnectionTCPEventHandler ClosedConnectionTCPEvent;

        #region DataReceived
        /// <summary>
        /// Each call gets a new array holding exactly the bytes of one read.
        /// </summary>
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

        #region ClosedConnectionTCP
        internal event ClosedConnectionTCPEventHandler ClosedConnectionTCP
        {
            add
            {
                ClosedConnectionTCPEvent += value;
            }
            remove
            {
                ClosedConnectionTCPEvent -= value;
            }
        }
        #endregion
        #endregion

        #region Constructors
        public MILEVIATcpClient(IPEndPoint hostEndPoint)
        {
            HostEndPoint = hostEndPoint;
        }
        #endregion

        #region Properties
        public IPEndPoint HostEndPoint { get; }

        public string HostIP
        {
            get
            {
                return HostEndPoint.Address.ToString();
            }
        }

        /// <summary>
        /// Largest chunk read at once. A new value is used from the next read on.
        /// </summary>
        public int BufferSize
        {
            get
            {
                return _bufferSize;
            }
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }
                _bufferSize = value;
            }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Opens the link and starts receiving. Returns false when the endpoint does not accept
        /// within CONNECT_TIMEOUT_MS, when the client is disposed or already connected.
        /// </summary>
        public bool Connect()
        {
            lock (_lock)
            {
                if (_disposed || _client != null)
                {
                    return false;
                }

                TcpClient client = new TcpClient(HostEndPoint.AddressFamily);
                try
                {
                    Task connect = client.ConnectAsync(HostEndPoint.Address, HostEndPoint.Port);
                    if (!connect.Wait(CONNECT_TIMEOUT_MS) || !client.Connected)
                    {
                        client.Dispose();
                        return false;
                    }

                    client.NoDelay = true;
                    _client = client;
                    _stream = client.GetStream();
                    _cancel = new CancellationTokenSource();
                }
                catch (Exception)
                {
                    client.Dispose();
                    return false;
                }

                NetworkStream stream = _stream;
                CancellationToken token = _cancel.Token;
                Task.Run(() => ReceiveLoop(stream, token));
                return true;
            }
        }

        /// <summary>
        /// Writes the bytes to the link. Throws when the client is not connected or the link has
        /// ended; the callers catch this.
        /// </summary>
        public void SendData(byte[] data)
        {
            NetworkStream stream;
            lock (_lock)
            {
                stream = _stream;
            }

            if (stream == null)
            {
                throw new InvalidOperationException("TCP client is not connected.");
            }

            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Stops receiving and closes the socket without raising ClosedConnectionTCP. Can be called
        /// more than once.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                if (_disposed)
                {
                    return;
                }
                _disposed = true;
                CloseSocket();
            }
        }
        #endregion

        #region Private functions
        private async Task ReceiveLoop(NetworkStream stream, CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    byte[] buffer = new byte[_bufferSize];
                    int read = await stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false);
                    if (read <= 0)
                    {
                        // The peer closed the link.
                        break;
                    }

                    byte[] chunk = new byte[read];
                    Array.Copy(buffer, chunk, read);

                    try
                    {
                        DataReceivedEvent?.Invoke(chunk);
                    }
                    catch (Exception)
                    {
                        // A failing handler is not a link failure; the next chunk is still read.
                    }
                }
            }
            catch (Exception)
            {
                // Read failed, or Dispose cancelled it.
            }

            OnLinkEnded();
        }

        /// <summary>
        /// Closes the socket and raises ClosedConnectionTCP once, unless the link ended because of
        /// Dispose.
        /// </summary>
        private void OnLinkEnded()
        {
            bool raise = false;
            lock (_lock)
            {
                if (!_disposed && !_closedRaised)
                {
                    _closedRaised = true;
                    raise = true;
                }
                CloseSocket();
            }

            if (raise)
            {
                ClosedConnectionTCPEvent?.Invoke();
            }
        }

        /// <summary>
        /// Called under _lock. The stream is left set, so later sends throw ObjectDisposedException.
        /// </summary>
        private void CloseSocket()
        {
            try
            {
                _cancel?.Cancel();
            }
            catch (Exception)
            {
            }

            try
            {
                _stream?.Dispose();
                _client?.Dispose();
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
