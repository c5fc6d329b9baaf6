/*
 * Sends station frames one at a time and waits for each reply. Add puts a frame in a priority
 * queue and, if nothing is in flight, takes the next frame and raises SendMessage for it. A
 * Response clears the frame in flight and sends the next one. If no reply comes in time, the timer
 * resends the same frame until its tries run out and then raises ConnectionTimeOut. The in-flight
 * frame and the timer are guarded by _lockMessage.
 */
using LannoTia.Shared.Communication.Domain;
using LannoTia.Stations.Domain.Frames;
using MILEVIALib.DataStructures;
using System;
using System.Threading;

namespace LannoTia.Stations.Application.Communication.Queues
{
    class QueueMessages
    {
        #region Constants
        /// <summary>
        /// Reply wait in ms for ordinary frames; frames flagged DelayedResponse wait
        /// TIME_TIMEOUT_MESSAGE_DELAYED_RESPONSE instead.
        /// </summary>
        private const int TIME_TIMEOUT_MESSAGE = 500;
        private const int TIME_TIMEOUT_MESSAGE_DELAYED_RESPONSE = 15 * 1000;
        private const int SECONDS_TO_AGING_ITEMS = 10;
        #endregion

        #region Attributes
        private MultilevelQueue<StationFrame> _messages;
        private StationFrame _messageInProgress;
        private Timer _timerConnectTimeOut;
        #endregion

        #region Events
        // Events...
        internal delegate void ConnectionTimeOutEventHandler();
        internal delegate void SendMessageEventHandler(StationFrame message);

        // From self event...
        private SendMessageEventHandler SendMessageEvent;
        private ConnectionTimeOutEventHandler ConnectionTimeOutEvent;

        #region SendMessage
        internal event SendMessageEventHandler SendMessage
        {
            add
            {
                SendMessageEvent += value;
            }
            remove
            {
                SendMessageEvent -= value;
            }
        }
        #endregion

        #region ConnectionTimeOut
        internal event ConnectionTimeOutEventHandler ConnectionTimeOut
        {
            add
            {
                ConnectionTimeOutEvent += value;
            }
            remove
            {
                ConnectionTimeOutEvent -= value;
            }
        }
        #endregion
        #endregion

        #region Constructors
        public QueueMessages()
        {
            // One queue level per Priority name, chosen by each frame's MessagePriority.
            _messages = new MultilevelQueue<StationFrame>(
                Enum.GetNames(typeof(StationFrame.Priority)).Length, SECONDS_TO_AGING_ITEMS);
            // Created disarmed: a due time and period of -1 mean it never fires until TryToSend
            // sets them.
            _timerConnectTimeOut = new Timer(Elapsed_ConnectTimeOut, null, -1, -1);
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Once the timer is nulled, a callback that is still running finds null through its
        /// null-conditional calls.
        /// </summary>
        public void Dispose()
        {
            _messages.Dispose();
            _messages = null;
            _timerConnectTimeOut.Change(-1, -1);
            _timerConnectTimeOut.Dispose();
            _timerConnectTimeOut = null;
        }

        public int Count()
        {
            return _messages.Count;
        }

        public void Add(StationFrame message)
        {
            _messages.Add(message, (int)message.MessagePriority);
            TryToSend();
        }

        /// <summary>
        /// Acknowledges whatever frame is in flight and returns its NumberMessage, or 0 when none
        /// was; either way the next queued frame is tried.
        /// </summary>
        public uint Response()
        {
            uint iMessageAck = 0x00;

            lock (_lockMessage)
            {
                if (_messageInProgress != null)
                {
                    _timerConnectTimeOut.Change(-1, -1);
                    iMessageAck = _messageInProgress.NumberMessage;
                    _messageInProgress = null;
                }
            }
            TryToSend();

            return iMessageAck;
        }

        /// <summary>
        /// Acknowledges only when the in-flight frame's Command matches; a reply for another
        /// command, or none in flight (null never equals an int), leaves the frame waiting and
        /// returns 0.
        /// </summary>
        public uint Response(byte Command)
        {
            uint iMessageAck = 0x00;

            lock (_lockMessage)
            {
                int? op1 = _messageInProgress?.Command;
                int op2 = Command;

                if (op1 == op2)
                {
                    _timerConnectTimeOut.Change(-1, -1);
                    iMessageAck = _messageInProgress.NumberMessage;
                    _messageInProgress = null;
                }
            }
            TryToSend();

            return iMessageAck;
        }
        #endregion

        #region Private functions
        private void TryToSend()
        {
            lock (_lockMessage)
            {
                if (_messageInProgress != null)
                {
                    return;
                }
                _messageInProgress = ReadMessage();
                if (_messageInProgress == null)
                {
                    return;
                }

                // Stops, then arms with the due time as the period too; the callback stops the
                // timer on entry, so the period alone never triggers a second resend.
                _timerConnectTimeOut.Change(-1, -1);
                if (_messageInProgress.DelayedResponse)
                {
                    _timerConnectTimeOut.Change(TIME_TIMEOUT_MESSAGE_DELAYED_RESPONSE,
                        TIME_TIMEOUT_MESSAGE_DELAYED_RESPONSE);
                }
                else
                {
                    _timerConnectTimeOut.Change(TIME_TIMEOUT_MESSAGE, TIME_TIMEOUT_MESSAGE);
                }

                // Raised inside the lock, so a call to Add or Response from another thread waits
                // until the handler returns.
                SendMessageEvent?.Invoke(_messageInProgress);
            }
        }

        private StationFrame ReadMessage()
        {
            StationFrame message = null;

            if (_messages.Count > 0)
            {
                message = _messages.Remove();

                // Counts the first send: a frame at 5 tries drops to 4 here, and each timeout
                // resends it and takes one more. It is sent five times, and the fifth timeout
                // (about 2.5 s for an ordinary frame) raises ConnectionTimeOut.
                if (message.TriesRemaining == 5)
                {
                    message.TriesRemaining--;
                }
            }

            return message;
        }

        private void Elapsed_ConnectTimeOut(object state)
        {
            _timerConnectTimeOut?.Change(-1, -1);
            lock (_lockMessage)
            {
                if (_messageInProgress != null)
                {
                    if (_messageInProgress.TriesRemaining > 0)
                    {
                        _messageInProgress.TriesRemaining--;
                        if (_messageInProgress.DelayedResponse)
                        {
                            _timerConnectTimeOut?.Change(TIME_TIMEOUT_MESSAGE_DELAYED_RESPONSE,
                                TIME_TIMEOUT_MESSAGE_DELAYED_RESPONSE);
                        }
                        else
                        {
                            _timerConnectTimeOut?.Change(TIME_TIMEOUT_MESSAGE, TIME_TIMEOUT_MESSAGE);
                        }

                        SendMessageEvent?.Invoke(_messageInProgress);
                    }
                    else
                    {
                        // The timer stays stopped and the frame stays in flight, so nothing more
                        // is sent until a Response clears it.
                        ConnectionTimeOutEvent?.Invoke();
                    }
                }
            }
        }
        #endregion

        #region Locks
        /// <summary>
        /// Static, so one lock is shared by every QueueMessages instance.
        /// </summary>
        private static readonly object _lockMessage = new object();
        #endregion
    }
}
