// Frame layout on the wire (protocol 01 and 02):
//
//   DLE STX | SRC TGT [FID] CMD LEN DATA[0..255] BCC | DLE ETX
//   10  02  |                                         | 10  03
//
//   SRC  sender device number (bits 0-6); bit 7 set when the frame is a response.
//   TGT  target device number (0x?F = broadcast to every device of the station).
//   FID  frame identifier, protocol 02 only. Protocol 01 has no FID byte (decoded as 0).
//   CMD  command.
//   LEN  number of DATA bytes, 0..255.
//   BCC  XOR of the unstuffed bytes from SRC to the last DATA byte.
//
//   Every 0x10 between STX and ETX (header, data and BCC) is sent doubled as 10 10.
//   Largest frame: 2 + 2 * (5 + 255 + 1) + 2 = 526 bytes (IPhysicalChannel.MAX_FRAME_LENGTH).
//
//   Example (protocol 02), PC 0x19 asks station 0x10 for command 0x50 with data [00], FID 05:
//   10 02 | 19 10 10 05 50 01 00 5D | 10 03   (TGT 0x10 is stuffed to 10 10)

using System.Collections;
using System.Collections.Generic;
using LannoTia.Stations.Application.Stations;
using LannoTia.Stations.Domain.Frames;

namespace LannoTia.Shared.Communication.Application
{
    /// <summary>
    /// Encodes and decodes station frames for one frame protocol. Encode keeps the last stuffed frame
    /// for GetStuffedFrame. Decode keeps a partial frame between calls, so a frame may arrive split
    /// over several chunks. An instance is not thread-safe; callers use one for output and another
    /// for input.
    /// </summary>
    internal class EncodeFrame
    {
        #region Defines
        private const byte DLE = 0x10;
        private const byte STX = 0x02;
        private const byte ETX = 0x03;

        /// <summary>
        /// Bit 7 of SRC marks a response; the other bits are the device number.
        /// </summary>
        private const byte RESPONSE_BIT = 0x80;
        private const byte DEVICE_MASK = 0x7F;
        private const byte BROADCAST_MASK = 0x0F;

        private const int MAX_DATA_LENGTH = 255;
        #endregion

        #region Attributes
        private readonly Station.Protocol _protocol;

        /// <summary>
        /// SRC TGT FID CMD LEN for protocol 02, SRC TGT CMD LEN for protocol 01; 0 when the protocol
        /// is undefined, which makes Encode fail and Decode drop everything.
        /// </summary>
        private readonly int _headerLength;

        /// <summary>
        /// Last frame built by Encode, empty after Reset or a failed Encode.
        /// </summary>
        private byte[] _stuffedFrame = new byte[0];

        private enum DecodeState
        {
            WaitDle,
            WaitStx,
            InFrame,
            InFrameDle
        }

        private DecodeState _decodeState = DecodeState.WaitDle;

        /// <summary>
        /// Unstuffed bytes of the frame being received, from SRC to BCC.
        /// </summary>
        private readonly List<byte> _frameIn = new List<byte>();
        #endregion

        #region Constructors
        public EncodeFrame(Station.Protocol protocol)
        {
            _protocol = protocol;

            switch (protocol)
            {
                case Station.Protocol.Protocol_01:
                    _headerLength = 4;
                    break;
                case Station.Protocol.Protocol_02:
                    _headerLength = 5;
                    break;
                default:
                    _headerLength = 0;
                    break;
            }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Builds the stuffed frame for GetStuffedFrame and stamps frame.SourceDevice with
        /// pcNumDevice, which is written as SRC (with bit 7 when frame.IsResponse). Null data is sent
        /// as an empty payload. Returns false, leaving GetStuffedFrame empty, when the frame is null,
        /// the protocol is undefined or the data is longer than 255 bytes.
        /// </summary>
        public bool Encode(StationFrame frame, byte pcNumDevice)
        {
            _stuffedFrame = new byte[0];

            if (frame == null || _headerLength == 0)
            {
                return false;
            }

            byte[] data = frame.Data ?? new byte[0];
            if (data.Length > MAX_DATA_LENGTH)
            {
                return false;
            }

            frame.SourceDevice = pcNumDevice;

            // Unstuffed body: header, data and BCC.
            List<byte> body = new List<byte>(_headerLength + data.Length + 1);
            byte source = (byte)(pcNumDevice & DEVICE_MASK);
            if (frame.IsResponse)
            {
                source |= RESPONSE_BIT;
            }
            body.Add(source);
            body.Add(frame.TargetDevice);
            if (_protocol == Station.Protocol.Protocol_02)
            {
                body.Add(frame.FID);
            }
            body.Add(frame.Command);
            body.Add((byte)data.Length);
            body.AddRange(data);
            body.Add(Bcc(body, body.Count));

            // Stuffed frame: every DLE inside the frame is doubled.
            List<byte> stuffed = new List<byte>(4 + 2 * body.Count);
            stuffed.Add(DLE);
            stuffed.Add(STX);
            foreach (byte b in body)
            {
                stuffed.Add(b);
                if (b == DLE)
                {
                    stuffed.Add(DLE);
                }
            }
            stuffed.Add(DLE);
            stuffed.Add(ETX);

            _stuffedFrame = stuffed.ToArray();
            return true;
        }

        /// <summary>
        /// Returns a copy of the frame built by the last successful Encode, or an empty array.
        /// </summary>
        public byte[] GetStuffedFrame()
        {
            return (byte[])_stuffedFrame.Clone();
        }

        /// <summary>
        /// Feeds a received chunk and appends to frames every complete frame it ends. A frame cut at
        /// the end of the chunk is kept and completed by the next call. DLE STX always starts a new
        /// frame, dropping any partial one. Frames with a bad BCC, a LEN that does not match the data,
        /// or a target that is neither pcNumDevice nor a broadcast (low nibble 0x0F) are dropped.
        /// Decoded frames carry SourceDevice without the response bit, IsResponse from that bit, and
        /// FID 0 in protocol 01.
        /// </summary>
        public void Decode(byte[] data, byte pcNumDevice, ref Queue frames)
        {
            if (data == null || _headerLength == 0)
            {
                return;
            }

            if (frames == null)
            {
                frames = new Queue();
            }

            foreach (byte b in data)
            {
                switch (_decodeState)
                {
                    case DecodeState.WaitDle:
                        if (b == DLE)
                        {
                            _decodeState = DecodeState.WaitStx;
                        }
                        break;

                    case DecodeState.WaitStx:
                        if (b == STX)
                        {
                            _frameIn.Clear();
                            _decodeState = DecodeState.InFrame;
                        }
                        else if (b != DLE)
                        {
                            // A further DLE may still be the start of DLE STX.
                            _decodeState = DecodeState.WaitDle;
                        }
                        break;

                    case DecodeState.InFrame:
                        if (b == DLE)
                        {
                            _decodeState = DecodeState.InFrameDle;
                        }
                        else
                        {
                            AddByteIn(b);
                        }
                        break;

                    case DecodeState.InFrameDle:
                        if (b == DLE)
                        {
                            // Stuffed DLE
                            _decodeState = DecodeState.InFrame;
                            AddByteIn(DLE);
                        }
                        else if (b == ETX)
                        {
                            StationFrame frame = ParseFrame(pcNumDevice);
                            if (frame != null)
                            {
                                frames.Enqueue(frame);
                            }
                            _frameIn.Clear();
                            _decodeState = DecodeState.WaitDle;
                        }
                        else if (b == STX)
                        {
                            // Resynchronise: the partial frame is lost, a new one starts.
                            _frameIn.Clear();
                            _decodeState = DecodeState.InFrame;
                        }
                        else
                        {
                            // A lone DLE inside a frame is a framing error.
                            _frameIn.Clear();
                            _decodeState = DecodeState.WaitDle;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Forgets the last stuffed frame and any partial frame being decoded.
        /// </summary>
        public void Reset()
        {
            _stuffedFrame = new byte[0];
            _frameIn.Clear();
            _decodeState = DecodeState.WaitDle;
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Adds one unstuffed byte; a body longer than the largest valid frame is dropped and the
        /// decoder waits for the next DLE STX.
        /// </summary>
        private void AddByteIn(byte b)
        {
            _frameIn.Add(b);
            if (_frameIn.Count > _headerLength + MAX_DATA_LENGTH + 1)
            {
                _frameIn.Clear();
                _decodeState = DecodeState.WaitDle;
            }
        }

        /// <summary>
        /// Checks the body received between DLE STX and DLE ETX and builds its frame, or returns null
        /// when it must be dropped.
        /// </summary>
        private StationFrame ParseFrame(byte pcNumDevice)
        {
            int count = _frameIn.Count;

            // Header plus BCC at least
            if (count < _headerLength + 1)
            {
                return null;
            }

            int length = _frameIn[_headerLength - 1];
            if (count != _headerLength + length + 1)
            {
                return null;
            }

            if (Bcc(_frameIn, count - 1) != _frameIn[count - 1])
            {
                return null;
            }

            byte source = _frameIn[0];
            byte target = _frameIn[1];
            if (target != pcNumDevice && (target & BROADCAST_MASK) != BROADCAST_MASK)
            {
                return null;
            }

            int index = 2;
            byte fid = 0;
            if (_protocol == Station.Protocol.Protocol_02)
            {
                fid = _frameIn[index++];
            }
            byte command = _frameIn[index++];
            index++; // LEN

            byte[] data = new byte[length];
            _frameIn.CopyTo(index, data, 0, length);

            return new StationFrame()
            {
                FID = fid,
                Command = command,
                SourceDevice = (byte)(source & DEVICE_MASK),
                TargetDevice = target,
                IsResponse = (source & RESPONSE_BIT) != 0,
                Data = data
            };
        }

        /// <summary>
        /// XOR of the first count bytes.
        /// </summary>
        private static byte Bcc(IList<byte> bytes, int count)
        {
            byte bcc = 0;
            for (int i = 0; i < count; i++)
            {
                bcc ^= bytes[i];
            }
            return bcc;
        }
        #endregion
    }
}
