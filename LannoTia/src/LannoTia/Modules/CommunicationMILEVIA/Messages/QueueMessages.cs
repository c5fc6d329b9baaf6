/*
 * Sends station messages one at a time and waits for each reply before sending the next. Add
 * appends a message and, if nothing is pending, raises SendMessage for it and arms a timer of 2.5
 * s, or 15 s for a delayed response. Response removes the head when its command matches and lets
 * the next message go out. When the timer fires, it resends the head until its tries run out, then
 * drops it and raises ConnectionTimeOut. Shared state is changed under one lock.
 */
using System.Collections.Generic;
using System.Threading;
using System.Reflection;

namespace LannoTia.Modules.CommunicationMILEVIA.Messages
{
    internal class QueueMessages
    {
        private const int TIME_TIMEOUT_MESSAGE = 2500;
        private const int TIME_TIMEOUT_MESSAGE_DELAYED_RESPONSE = 15000;
        private List<StationMessage> m_Messages = new List<StationMessage>();
        /// <summary>
        /// True when no message is awaiting a reply. TryToSend clears it, and only a matching
        /// Response or a dropped message sets it again.
        /// </summary>
        private bool m_readySend = true;
        private Timer m_TimerConnectTimeOut;
        // Add, Response and Dispose run on the caller's thread and the timeout on a pool thread.
        private readonly object m_Lock = new object();

        internal delegate void SendMessageEventHandler(StationMessage message);
        internal event SendMessageEventHandler SendMessage;

        internal delegate void ConnectionTimeOutEventHandler();
        internal event ConnectionTimeOutEventHandler ConnectionTimeOut;

        public QueueMessages()
        {
            m_TimerConnectTimeOut = new Timer(Elapsed_ConnectTimeOut, null, Timeout.Infinite, Timeout.Infinite);
        }

        public void Dispose()
        {
            lock (m_Lock)
            {
                m_Messages.Clear();
                m_Messages = null;
                m_TimerConnectTimeOut.Change(Timeout.Infinite, Timeout.Infinite);
                m_TimerConnectTimeOut.Dispose();
                m_TimerConnectTimeOut = null;
            }
        }

        public int Count()
        {
            return m_Messages.Count;
        }

        public void Add(StationMessage message)
        {
            lock (m_Lock)
            {
                m_Messages.Add(message);

                TryToSend();
            }
        }

        /// <summary>
        /// Returns the head message's NumberMessage when Command matches it, or 0 otherwise. A
        /// reply for another command leaves the list, the timer and the pending state untouched:
        /// with 10h pending, Response(20h) returns 0 and 10h still waits for its reply or timeout.
        /// </summary>
        public uint Response(byte Command)
        {
            uint NumberMessage = 0;
            StationMessage message = null;
            lock (m_Lock)
            {
                if (m_Messages.Count > 0 && m_Messages[0].Command == Command)
                {
                    message = m_Messages[0];
                    m_Messages.RemoveAt(0);
                }

                if (message != null)
                {
                    m_TimerConnectTimeOut.Change(Timeout.Infinite, Timeout.Infinite);
                    m_readySend = true;
                    NumberMessage = message.NumberMessage;
                }

                // This runs even when nothing matched; while a reply is still pending it does
                // nothing.
                TryToSend();
            }
            return NumberMessage;
        }

        ///////////////
        //  Methods  //
        ///////////////
        private void TryToSend()
        {
            if (!m_readySend)
                return;

            StationMessage message = ReadMessage();

            if (message == null)
                return;

            m_readySend = false;

            m_TimerConnectTimeOut.Change(Timeout.Infinite, Timeout.Infinite);
            // The period equals the due time, so the timer keeps firing at that interval until it
            // is stopped.
            if (message.DelayedResponse)
            {
                m_TimerConnectTimeOut.Change(TIME_TIMEOUT_MESSAGE_DELAYED_RESPONSE, TIME_TIMEOUT_MESSAGE_DELAYED_RESPONSE);
            }
            else
            {
                m_TimerConnectTimeOut.Change(TIME_TIMEOUT_MESSAGE, TIME_TIMEOUT_MESSAGE);
            }

            SendMessage?.Invoke(message);
        }

        /// <summary>
        /// Hands out the head only if it has never been sent, meaning its tries are still at the
        /// maximum, and counts that first send. A head that was already sent returns null, so
        /// resends come only from the timer.
        /// </summary>
        private StationMessage ReadMessage()
        {
            StationMessage message = null;
            if (m_Messages.Count > 0)
            {
                if (m_Messages[0].TriesRemaining == StationMessage.MAX_MESSAGE_TRIES)
                {
                    message = m_Messages[0];
                    message.TriesRemaining--;
                }
            }

            return message;
        }

        /////////////
        //  Timer  //
        /////////////
        private void Elapsed_ConnectTimeOut(object state)
        {
            lock (m_Lock)
            {
                // The timer is periodic, so it is stopped first to keep it from firing again while
                // this timeout is handled. It is restarted only if a resend follows. After Dispose
                // the timer and the list are null and there is nothing to handle.
                m_TimerConnectTimeOut?.Change(Timeout.Infinite, Timeout.Infinite);

                if (m_Messages?.Count > 0)
                {
                    StationMessage message = m_Messages[0];
                    // With 3 tries the sequence is: first send (2 left), resend (1), resend (0), then
                    // the next timeout drops the message and the next one in the list goes out.
                    if (message.TriesRemaining > 0)
                    {
                        message.TriesRemaining--;
                        if (message.DelayedResponse)
                        {
                            m_TimerConnectTimeOut.Change(TIME_TIMEOUT_MESSAGE_DELAYED_RESPONSE, TIME_TIMEOUT_MESSAGE_DELAYED_RESPONSE);
                        }
                        else
                        {
                            m_TimerConnectTimeOut.Change(TIME_TIMEOUT_MESSAGE, TIME_TIMEOUT_MESSAGE);
                        }
                        SendMessage?.Invoke(message);
                    }
                    else
                    {
                        // Dropping the head and marking ready lets TryToSend send the next message
                        // before ConnectionTimeOut is raised.
                        m_Messages.RemoveAt(0);
                        m_readySend = true;
                        TryToSend();

                        System.Console.WriteLine("[QueueMessages] " + MethodBase.GetCurrentMethod().Name + ". Command: " + message.Command.ToString("X2") + "h");

                        ConnectionTimeOut?.Invoke();
                    }
                }
            }
        }
    }
}
