using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using LannoTia.Search.Domain;

using LannoTia.Stations.Application.Communication.Packer;
using LannoTia.Stations.Application.Communication.Queues;

using LannoTia.Stations.Domain.Communication;
using LannoTia.Stations.Domain.Frames;

using LannoTia.Stations.Infrastructure.Communication.PhysicalChannels;

namespace LannoTia.Modules.CommunicationMILEVIA.StationCommunication
{
    /// <summary>
    /// Frames the traffic of one station. It numbers outgoing frames, keeps the frames that wait
    /// for a reply, answers init requests, matches replies and NACKs to pending frames, and counts
    /// NACKs per second.
    /// </summary>
    internal class StationCom
    {
        #region FID
        /// <summary>
        /// Maximun number of fid
        /// </summary>
        private const byte MAX_FID = 0xEF;

        /// <summary>
        /// Number of BCC error
        /// </summary>
        private const byte BCC_ERROR = 0x01;
        #endregion

        /// <summary>
        /// This is set to null by Dispose. Sends check for null under _lock, so a frame is either
        /// sent before disposal or skipped.
        /// </summary>
        private MessagesPacker _messagesEncoder;
        private readonly object _lock = new object();

        #region EXCESIVES_NACKS
        /// <summary>
        /// Constant for max nack per second
        /// </summary>
        private const int MAX_NACKS_PER_SECOND = 3;

        /// <summary>
        /// List with the nacks received
        /// </summary>
        private List<DateTime> _nacksReceived;
        #endregion

        /// <summary>
        /// Queue with the messages to sent
        /// </summary>
        private QueueMessages _messagesPendingToSend = null;
        /// <summary>
        /// Queue with the messages sent to station
        /// </summary>
        private readonly Dictionary<uint, StationFrame> _messagesSent;

        /// <summary>
        /// Int with the number of messages has been sent
        /// </summary>
        private uint _NumberMessage;

        /// <summary>
        /// Frame's identifier
        /// </summary>
        private byte _FID;

        #region EVENTS
        /// <summary>
        /// Numstream is 0 when the received frame matched no pending message.
        /// </summary>
        internal delegate void MessageResponseEventHandler(uint Numstream, byte[] Datos, byte Command, byte Origen);
        private MessageResponseEventHandler MessageResponseEvent;
        internal event MessageResponseEventHandler MessageResponse
        {
            add { MessageResponseEvent += value; }
            remove { MessageResponseEvent -= value; }
        }

        internal delegate void ConnectionErrorEventHandler();
        private ConnectionErrorEventHandler ConnectionErrorEvent;
        internal event ConnectionErrorEventHandler ConnectionError
        {
            add { ConnectionErrorEvent += value; }
            remove { ConnectionErrorEvent -= value; }
        }

        /// <summary>
        /// Raised with the target device after any frame with command 0x20 is passed to the packer.
        /// </summary>
        internal delegate void ResetSendedEventHandler(byte address);
        private ResetSendedEventHandler ResetSendedEvent;
        internal event ResetSendedEventHandler ResetSended
        {
            add { ResetSendedEvent += value; }
            remove { ResetSendedEvent -= value; }
        }

        /// <summary>
        /// Raised when more than MAX_NACKS_PER_SECOND NACKs arrive within one second.
        /// </summary>
        internal delegate void EndBootloaderEventHandler();
        private EndBootloaderEventHandler EndBootloaderEvent;
        internal event EndBootloaderEventHandler EndBootloader
        {
            add { EndBootloaderEvent += value; }
            remove { EndBootloaderEvent -= value; }
        }
        #endregion

        public StationCom(ConnectionConfiguration connectionData)
        {
            IPhysicalChannel physicalChannel = null;

            // Choose the physical channel type
            if (connectionData.Mode == SearchMode.USB)
            {
                physicalChannel = new PhysicalChannelUsb(connectionData.pSerialPort);
            }
            else if(connectionData.Mode == SearchMode.ETH)
            {
                physicalChannel = new PhysicalChannelEth(connectionData.pWinSock);
            }

            _messagesEncoder = new MessagesPacker(physicalChannel, connectionData.PCNumDevice, connectionData.FrameProtocol);

            _messagesEncoder.DataReceived += DataReceived;
            // Channel errors from the packer and send timeouts from the queue both end in the same
            // connection error.
            _messagesEncoder.ErrorConnect += Event_ConnectionError;

            _messagesPendingToSend = new QueueMessages();
            // Only frames that wait for a reply go through the queue. The queue sends them back
            // through SendMessage when it is their turn.
            _messagesPendingToSend.SendMessage += SendMessage;
            _messagesPendingToSend.ConnectionTimeOut += Event_ConnectionError;
            _messagesSent = new Dictionary<uint, StationFrame>();
            _nacksReceived = new List<DateTime>();
        }

        /// <summary>
        /// The queue is disposed first so it stops calling SendMessage. The packer is cleared under
        /// the same lock that sends use, so a send in progress finishes before disposal.
        /// </summary>
        public void Dispose()
        {
            _messagesPendingToSend?.Dispose();
            _messagesPendingToSend = null;
            lock (_lock)
            {
                _messagesEncoder?.Dispose();
                _messagesEncoder = null;
            }
        }

        /// <summary>
        /// Returns the type of channel that is connected (USB / ETH)
        /// </summary>
        /// <returns></returns>
        public SearchMode Mode()
        {
            return _messagesEncoder.Mode();
        }

        /// <summary>
        /// Returns the name of the COM that is connected
        /// </summary>
        /// <returns></returns>
        public string COMName()
        {
            return _messagesEncoder.COMName();
        }

        /// <summary>
        /// Returns the channel type for the connected COM (U = USB | E = ETH)
        /// </summary>
        /// <returns></returns>
        public string COMType()
        {
            return _messagesEncoder.COMType();
        }

        /// <summary>
        /// Returns the number of messages that are pending to send
        /// </summary>
        /// <returns></returns>
        public int CountMessagesPendingToSend()
        {
            return _messagesPendingToSend.Count();
        }

        #region SEND_Y_DATA_RECEIVED

        /// <summary>
        /// Sends a message to the station
        /// </summary>
        /// <param name="data">Data of the message</param>
        /// <param name="command">Command of the message</param>
        /// <param name="targetDevice">Device of the message. {0} by default because the distinct in Target are the peripherals and the station accepts all</param>
        /// <param name="delayedResponse">Signals if the station is waiting for a timeout to send the response</param>
        /// <param name="waitResponse">Wait the response of the station</param>
        /// <param name="priority">High = 1, Normal = 0</param>
        /// <returns></returns>
        public uint Send(byte[] data, byte command, byte targetDevice, bool delayedResponse, bool waitResponse, StationFrame.Priority priority)
        {
            // Increment the number of streams
            _NumberMessage++;
            // This counter is a uint and wraps from uint.MaxValue to 0. Zero is also the "no
            // match" value in DataReceived, so a frame numbered 0 is never stored.
            uint NumStream = _NumberMessage;

            // Increment the FID, with a maximum of 239
            if (_FID >= MAX_FID)
            {
                // FID cycles through 1..239: at 239 (0xEF) it is reset to 0, then raised to 1.
                // Send never uses 0, nor 0xFD, which is used for init replies.
                _FID = 0;
            }
            _FID++;

            // Create a new message to send
            StationFrame newMessage = new StationFrame()
            {
                NumberMessage = _NumberMessage,
                FID = _FID,
                Command = command,
                Data = data,
                TargetDevice = targetDevice,
                DelayedResponse = delayedResponse,
                MessagePriority = priority
            };

            // We check if we have to send the message or not
            if ((targetDevice & 0xF) == 0x0F)
            {
                // Send the message and forget it (because we already included the NumStream and FID of the message inside)
                SendMessage(newMessage);
            }
            else
            {
                // Normal sending
                if (waitResponse)
                {
                    if (NumStream != 0)
                    {
                        // Dictionary.Add throws if the number is still present. That can only
                        // happen after the counter wraps and the old entry was never deleted.
                        _messagesSent.Add(NumStream, newMessage);
                    }
                    _messagesPendingToSend.Add(newMessage);
                }
                else
                {
                    // Send the message and forget it
                    SendMessage(newMessage);
                }
            }

            // Send the number
            return NumStream;
        }

        /// <summary>
        /// Sends a message to the encoder
        /// </summary>
        /// <param name="message"></param>
        private void SendMessage(StationFrame message)
        {
            lock (_lock)
            {
                // After Dispose the packer is null and the frame is dropped without error.
                _messagesEncoder?.SendData(message);
            }

            // Call ResetSended (if we send Cmd_Reset)
            if (message.Command == 0x20)
            {
                ResetSendedEvent?.Invoke(message.TargetDevice);
            }
        }

        /// <summary>
        /// Delete a message sent from the dictionary - When it receives your response or inactive time > timeout
        /// </summary>
        /// <param name="NumStream"></param>
        public void DeleteMessageSent(uint NumStream)
        {
            // Removing a number that is not present does nothing.
            _messagesSent.Remove(NumStream);
        }

        /// <summary>
        /// Return a message from the dictionary
        /// </summary>
        /// <param name="NumStream">Identifier of the message</param>
        /// <param name="retMessage">Message</param>
        /// <returns></returns>
        public bool TryReadMessageSent(uint NumStream, out StationFrame retMessage)
        {
            return _messagesSent.TryGetValue(NumStream, out retMessage);
        }

        /// <summary>
        /// Sends the response by the station in the event
        /// </summary>
        /// <param name="message">Message of the station</param>
        private void DataReceived(StationFrame message)
        {
            // Stays 0 unless a pending frame matches.
            uint Numstream = 0;

            // Init command
            if (message.Command == 0x00)
            {
                // Check if have to response like a PC or not
                if (message.IsResponse == true)
                {
                    // An init frame that is itself a response is not answered, so the two ends do
                    // not keep answering each other.
                    return;
                }

                // The reply uses NumberMessage 0 and FID 0xFD, and it bypasses the queue and
                // dictionary, so it is never tracked or matched.
                byte[] Datos = { 0x06 };
                SendMessage(new StationFrame()
                {
                    NumberMessage = 0,
                    FID = 0xFD,
                    Command = message.Command,
                    Data = Datos,
                    TargetDevice = message.SourceDevice,
                    IsResponse = true
                });
            }
            // NACK command
            else if (message.Command == 0x15)
            {
                // Every NACK counts toward the rate limit, whatever its data.
                CheckExcesivesNacks();

                // Empty data asks the queue for a reply with no command. Five bytes use byte 1 as
                // the command unless byte 0 is BCC_ERROR. Any other NACK leaves Numstream at 0.
                if (message.Data.Length == 0)
                {
                    // Response to a message that don't have a response, only ack
                    Numstream = _messagesPendingToSend.Response();
                }
                else if (message.Data.Length == 5 && message.Data[0] != BCC_ERROR)
                {
                    // Error type
                    Numstream = _messagesPendingToSend.Response(message.Data[1]);
                }
            }
            else
            {
                // Find the answer in the message queue, take out the index to look in the queue of sent messages.
                Numstream = _messagesPendingToSend.Response(message.Command);
            }

            // Raised for every frame not returned above, including init requests and unmatched
            // NACKs.
            MessageResponseEvent?.Invoke(Numstream, message.Data, message.Command, message.SourceDevice);
        }

        /// <summary>
        /// Counts the excesives nacks received and sends an end bootloader
        /// </summary>
        private void CheckExcesivesNacks()
        {
            // This is a sliding one-second window. Example: four NACKs within one second give a
            // count of 4, which is more than 3, so EndBootloader is raised, and it is raised again
            // for each further NACK in the window.
            var now = DateTime.Now;
            _nacksReceived.Add(now);

            // Remove the expired nacks
            _nacksReceived = _nacksReceived.Where(m => m >= now.AddSeconds(-1)).ToList();

            // If the number of nacks in the last second is greater than the maximum allowed
            if (_nacksReceived.Count > MAX_NACKS_PER_SECOND)
            {
                EndBootloaderEvent?.Invoke();
            }
        }

        /// <summary>
        /// Called on WinSock connection error, serial port connection error or timeout sending data frames
        /// </summary>
        private void Event_ConnectionError()
        {
            // Raised on the thread pool, so handlers run outside the packer's or queue's callback.
            Task.Run(() =>
            {
                ConnectionErrorEvent?.Invoke();
                return;
            });
        }
        #endregion
    }
}
