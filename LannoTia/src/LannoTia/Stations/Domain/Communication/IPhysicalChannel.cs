/*
 * Abstract base for a station's physical channel. Subclasses implement sending, disposal and port
 * identification. They deliver received bytes by invoking the protected DataReceivedEvent and
 * report lost connections through ErrorConnectEvent.
 */
using LannoTia.Search.Domain;

namespace LannoTia.Stations.Domain.Communication
{
    internal abstract class IPhysicalChannel
    {
        #region Defines ...
        /// <summary>
        /// Upper bound on a frame's length, in bytes, shared with subclasses.
        /// </summary>
        protected const int MAX_FRAME_LENGTH = 526;
        #endregion

        #region Events ...
        /// <summary>
        /// The buffer is passed by ref, so a handler may replace the array that later handlers and
        /// the raiser see.
        /// </summary>
        public delegate void DataReceivedEventHandler(ref byte[] Data);
        public event DataReceivedEventHandler? DataReceived
        {
            add { DataReceivedEvent += value; }
            remove { DataReceivedEvent -= value; }
        }
        protected DataReceivedEventHandler? DataReceivedEvent;

        public delegate void ErrorConnectEventHandler();
        public event ErrorConnectEventHandler? ErrorConnect
        {
            add { ErrorConnectEvent += value; }
            remove { ErrorConnectEvent -= value; }
        }
        protected ErrorConnectEventHandler? ErrorConnectEvent;
        #endregion

        #region Virtual Methods ...
        public abstract void Dispose();
 
        public abstract SearchMode Mode();
        public abstract string COMName();
        public abstract string COMType();
        public abstract void SendData(byte[] Data);
        #endregion
    }
}
