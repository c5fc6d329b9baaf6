/*
 * Holds one frame's addressing, command and payload. TriesRemaining starts at MAX_MESSAGE_TRIES,
 * and QueueMessages lowers it once per send.
 */
namespace LannoTia.Modules.CommunicationMILEVIA.Messages
{
    internal class StationMessage
    {
        internal const int MAX_MESSAGE_TRIES = 3;

        internal byte FID;
        internal byte Command;
        internal byte SourceDevice;
        internal byte TargetDevice;
        internal byte[] Data;
        internal byte[] RawFrame;

        internal uint NumberMessage;

        internal bool IsResponse = false;
        internal bool DelayedResponse = false;

        internal int TriesRemaining = MAX_MESSAGE_TRIES;
    }
}
