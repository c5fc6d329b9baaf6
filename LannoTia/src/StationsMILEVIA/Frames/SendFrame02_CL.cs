/*
 * Builds request frames for cleaner stations and sends them, following the same pattern as the
 * soldering frames: a byte payload plus a one-byte ID passed to the inherited SendMessage. Besides
 * mode, motor, door, name, counter and connection requests, it covers flash programming steps:
 * clear, address, data, end programming and end bootloader. The first four of these steps target
 * an explicit device address through a SendMessage overload with two extra flags. No state is kept
 * here, and the class enforces no call order.
 */
using System;
using System.Text;

namespace StationsMILEVIA.Frames
{ // Cleaner station

    #region using

    using global::LannoTia.Modules.CommunicationMILEVIA.StationCommunication;

    using EvsaTix.Station;
    using EvsaTix.General;

    #endregion

    /// <summary>
    /// Its IDs overlap with SendFrame01_SOLD's but mean other commands. For example, 0x1E reads the
    /// UID here but reads the connection status there.
    /// </summary>
    internal class SendFrame02_CL : SendFrame
    {
        #region Internal methods 

        #region Sending a commands to get the values of a parameter

        public SendFrame02_CL(StationData stationData, PortData[] portData, Station_Com station_Com, byte stationNumDevice) : base(stationData, portData, station_Com, stationNumDevice)
        {
        }

        internal void ReadDeviceUID()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0x1E/*Dec. 30*/;

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Caps the UID at 32 bytes, where the soldering frame caps it at 20. Shorter arrays are
        /// sent at their own length, and a null Value throws at Value.Length.
        /// </summary>
        public void WriteDeviceUID(byte[] Value)
        {
            int dataLength = Value.Length;

            if (dataLength > 32)
                dataLength = 32;

            byte[] datos = null;
            datos = new byte[dataLength];

            Array.Copy(Value, datos, dataLength);

            const byte MESSAGE_ID = 0x1F/*Dec. 31*/;

            SendMessage(datos, MESSAGE_ID);
        }

        /// <summary>
        /// The payload is the firmware name in UTF-8 with no length cap. This is the only call in
        /// the class that passes true as the first flag.
        /// </summary>
        public void ClearMemoryFlash(string firmwareName, byte address)
        {
            byte[] _data = System.Text.Encoding.UTF8.GetBytes(firmwareName);

            const byte MESSAGE_ID = 0x22/*Dec. 34*/;

            SendMessage(_data, MESSAGE_ID, address, true, true);
        }

        /// <summary>
        /// Datos is forwarded as-is, neither copied nor checked, so the caller must build the exact
        /// address bytes.
        /// </summary>
        public void AddressMemoryFlash(byte[] Datos, byte address)
        {
            const byte MESSAGE_ID = 0x23  /*Dec. 35*/;

            SendMessage(Datos, MESSAGE_ID, address, false, true);
        }

        /// <summary>
        /// Like AddressMemoryFlash, it forwards Datos unchanged to the given address.
        /// </summary>
        public void DataMemoryFlash(byte[] Datos, byte address)
        {
            const byte MESSAGE_ID = 0x24  /*Dec. 36*/;

            SendMessage(Datos, MESSAGE_ID, address, false, true);
        }

        /// <summary>
        /// Empty payload, still sent to the given address with the same flags as the address and
        /// data steps.
        /// </summary>
        public void EndProgramming(byte address)
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0x25  /*Dec. 37*/;

            SendMessage(_data, MESSAGE_ID, address, false, true);
        }

        /// <summary>
        /// Uses the plain SendMessage overload with no address, unlike the other flash steps.
        /// </summary>
        public void EndBootloader()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0x26  /*Dec. 38*/;

            SendMessage(_data, MESSAGE_ID);
        }

        public void ReadCleanerMode()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0x30;  // Dec. 48

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Convert.ToByte throws if the mode's numeric value exceeds 255.
        /// </summary>
        public void WriteCleanerMode(CleanerMode mode)
        {
            byte[] _data = new byte[1];

            _data[0] = Convert.ToByte(mode);

            const byte MESSAGE_ID = 0x31;  // Dec. 49

            SendMessage(_data, MESSAGE_ID);
        }

        public void ReadMotorsState()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0x32;  // Dec. 50

            SendMessage(_data, MESSAGE_ID);
        }

        public void WriteMotorsState(OnOff onOff)
        {
            byte[] _data = new byte[1];

            // The direct cast silently keeps the low byte, whereas Convert.ToByte in
            // WriteCleanerMode would throw on overflow.
            _data[0] = (byte) onOff;
            const byte MESSAGE_ID = 0x33; // Dec. 51

            SendMessage(_data, MESSAGE_ID);
        }

        public void ReadDoorsState()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0x38;  // Dec. 56

            SendMessage(_data, MESSAGE_ID);
        }

        public void ReadResetParam()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0x50;  // Dec. 80

            SendMessage(_data, MESSAGE_ID);
        }

        public void WriteCalibrationMode(OnOff onOff)
        {
            byte[] _data = new byte[1];

            _data[0] = (byte) onOff; // 1 -> Activate, 0 -> Deactivate

            const byte MESSAGE_ID = 0x51;  // Dec. 81

            SendMessage(_data, MESSAGE_ID);
        }

        public void ReadDeviceName()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0x54;  // Dec. 84

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Raw UTF-8 bytes with no length cap or terminator.
        /// </summary>
        public void WriteDeviceName(string stationName)
        {
            byte[] _data = Encoding.UTF8.GetBytes(stationName);

            const byte MESSAGE_ID = 0x55;  // Dec. 85

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Total selects 0xC0 and any other counter type selects 0xC2.
        /// </summary>
        public void ReadCounters(CountersData.CounterTypes eType)
        {
            byte[] _data = new byte[0];

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xC0;    // Dec. 192
            else
                MESSAGE_ID = 0xC2;   // Dec. 194

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Total selects 0xC1 and any other counter type selects 0xC3; the payload is empty, so no
        /// port is named.
        /// </summary>
        public void ReadResetCounters(CountersData.CounterTypes eType)
        {
            byte[] _data = new byte[0];

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xC1;    // Dec. 193
            else
                MESSAGE_ID = 0xC3;   // Dec. 195

            SendMessage(_data, MESSAGE_ID);
        }

        public void ReadConnectStatus()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xE0;  // Dec. 224

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// The payload is the text "name:C" for Control or "name:M" otherwise. An empty name is
        /// replaced with Environment.MachineName, so "PC1" in Control mode sends the 5 UTF-8 bytes
        /// of "PC1:C". A null name is not replaced and yields ":C" or ":M", because null
        /// concatenates as empty.
        /// </summary>
        public void WriteConnectStatus(ControlModeConnection mode, string sMachineName = "")
        {
            byte[] _data = null;

            string PCName = "";
            if (sMachineName == "")
                sMachineName = Environment.MachineName;

            PCName = sMachineName + ":";

            if (mode == ControlModeConnection.Control)
                PCName += "C";
            else
                PCName += "M";

            _data = Encoding.UTF8.GetBytes(PCName);

            const byte MESSAGE_ID = 0xE1;  // Dec. 225

            SendMessage(_data, MESSAGE_ID);
        }

        #endregion

        #endregion
    }
}
