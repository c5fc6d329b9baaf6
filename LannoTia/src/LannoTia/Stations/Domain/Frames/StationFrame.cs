/*
 * Holds one message frame's addressing bytes, payload, raw bytes and send bookkeeping as internal
 * mutable fields.
 */
namespace LannoTia.Stations.Domain.Frames
{
    internal class StationFrame
    {
        public StationFrame()
        {
        }

        /// <summary>
        /// Values run from Realtime at 0 down to Low at 5, so a lower number means a more urgent
        /// level.
        /// </summary>
        public enum Priority
        {
            Realtime = 0,
            Hight = 1,
            AboveNormal = 2,
            Normal = 3,
            BelowNormal = 4,
            Low = 5
        }

        internal const int MAX_MESSAGE_TRIES = 5;

        internal byte FID;
        internal byte Command;
        internal byte SourceDevice;
        internal byte TargetDevice;
        internal byte[] Data;
        internal byte[] RawFrame;
        /// <summary>
        /// Each new frame starts with MAX_MESSAGE_TRIES, five, attempts left.
        /// </summary>
        internal int TriesRemaining = MAX_MESSAGE_TRIES;
        internal uint NumberMessage;
        internal bool IsResponse;
        internal bool DelayedResponse;
        internal StationFrame.Priority MessagePriority;
    }
}
