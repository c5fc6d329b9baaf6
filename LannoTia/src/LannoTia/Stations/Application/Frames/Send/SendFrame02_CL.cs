/*
 * Builds CL protocol command frames for a station and hands each one to the inherited SendMessage.
 * Every public method fills a payload byte array, picks a fixed one-byte command code and passes
 * both on with a priority that defaults to Hight. The class keeps no state of its own. Methods
 * that take an address call the SendMessage overload that accepts it, and the rest call the
 * overload without it. Any order between calls, such as for flash programming, has to come from
 * the caller, because nothing here tracks or enforces it.
 */
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using System;
using System.Text;

namespace LannoTia.Stations.Application.Frames.Send
{
    /// <summary>
    /// CL protocol commands
    /// </summary>
	internal class SendFrame02_CL : SendFrame
    {
        #region Public Methods
        
        /// <summary>
        /// Adds no behaviour of its own: every argument goes unchanged to the SendFrame
        /// constructor, which owns the station, port and communication data used by SendMessage.
        /// </summary>
        public SendFrame02_CL(StationData stationData, PortData[] portData, StationCom station_Com, byte stationNumDevice) : base(stationData, portData, station_Com, stationNumDevice)
        {
        }
        
        #region Class SendMessage
        /// <summary>
        /// This method is internal, unlike the others, so only code in the same assembly can call
        /// it.
        /// </summary>
        internal void ReadDeviceUID(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // An empty array is passed rather than null, so the frame carries a zero-length
            // payload.
            byte[] data = new byte[0];
            byte iCommand = 30;
            this.SendMessage(data, iCommand, false, true, priority);
        }
        public void WriteDeviceUID(byte[] Value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The payload is capped at 32 bytes. For example, a 40-byte Value sends only its first
            // 32 bytes, and a 10-byte Value is sent whole. A null Value throws at Value.Length
            // before anything is sent.
            int len = Value.Length;
            if (len > 32)
                len = 32;

            byte[] data = null;
            data = new byte[len];
            // The payload is a separate array from Value, so the caller's array is never handed to
            // SendMessage directly.
            Array.Copy(Value, data, len);

            byte iCommand = 31;
            this.SendMessage(data, iCommand, false, true, priority);
        }

        public void ClearMemoryFlash(string firmwareName, byte address,
            StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The name is sent as raw UTF-8 bytes with no terminator or length prefix. For
            // example, "ab" becomes two bytes, and a non-ASCII character takes more than one byte.
            byte[] data = Encoding.UTF8.GetBytes(firmwareName);
            byte iCommand = 34;
            // This is the only address-taking command that passes true as its first flag.
            // AddressMemoryFlash, DataMemoryFlash and EndProgramming pass false.
            this.SendMessage(data, iCommand, address, true, true, priority);
        }
        public void AddressMemoryFlash(byte[] Datos, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte iCommand = 35;
            // Datos is passed as given, with no copy, length limit or null check here.
            this.SendMessage(Datos, iCommand, address, false, true, priority);
        }
        public void DataMemoryFlash(byte[] Datos, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte iCommand = 36;
            this.SendMessage(Datos, iCommand, address, false, true, priority);
        }
        public void EndProgramming(byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0];
            byte iCommand = 37;
            this.SendMessage(data, iCommand, address, false, true, priority);
        }
        public void EndBootloader(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0];
            byte iCommand = 38;
            this.SendMessage(data, iCommand, false, true, priority);
        }
        public void ReadCleanerMode(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0];
            byte iCommand = 48;
            this.SendMessage(data, iCommand, false, true, priority);
        }
        public void WriteCleanerMode(CleanerMode mode, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[1];
            // Convert.ToByte converts the enum's underlying value and throws OverflowException if
            // that value does not fit in a byte.
            data[0] = Convert.ToByte(mode);
            byte iCommand = 49;
            this.SendMessage(data, iCommand, false, true, priority);
        }
        public void ReadMotorsState(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0];
            byte iCommand = 50;
            this.SendMessage(data, iCommand, false, true, priority);
        }
        public void WriteMotorsState(OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[1];
            // A plain cast is used here, so no range check happens, unlike the Convert.ToByte in
            // WriteCleanerMode.
            data[0] = (byte)onOff;
            byte iCommand = 51;
            this.SendMessage(data, iCommand, false, true, priority);
        }
        public void ReadDoorsState(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0];
            byte iCommand = 56;
            this.SendMessage(data, iCommand, false, true, priority);
        }
        public void ReadResetParam(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0];
            byte iCommand = 80;
            this.SendMessage(data, iCommand, false, true, priority);
        }
        public void WriteCalibrationMode(OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[1];
            // Uses the same one-byte OnOff encoding as WriteMotorsState.
            data[0] = (byte)onOff;
            byte iCommand = 81;
            this.SendMessage(data, iCommand, false, true, priority);
        }
        public void ReadDeviceName(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0];
            byte iCommand = 84;
            this.SendMessage(data, iCommand, false, true, priority);
        }
        public void WriteDeviceName(string stationName, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The name is encoded like the firmware name in ClearMemoryFlash and has no length
            // cap, unlike the 32-byte limit in WriteDeviceUID.
            byte[] data = Encoding.UTF8.GetBytes(stationName);
            byte iCommand = 85;
            this.SendMessage(data, iCommand, false, true, priority);
        }
        public void ReadCounters(CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0];
            byte command = 0x00;
            // Any counter type other than GLOBAL_COUNTER selects 0xC2, so a new counter type would silently
            // read that counter.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
                command = 0xC0;
            else
                command = 0xC2;
            this.SendMessage(data, command, false, true, priority);
        }
        public void ReadResetCounters(CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0];
            byte command = 0x00;
            // Uses the same split as ReadCounters: GLOBAL_COUNTER selects 0xC1, and every other
            // counter type selects 0xC3.
            if (eType == CountersData.CounterTypes.GLOBAL_COUNTER)
                command = 0xC1;
            else
                command = 0xC3;
            this.SendMessage(data, command, false, true, priority);
        }

        public void ReadConnectStatus(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0];
            byte iCommand = 0xE0;                                   // 224
            this.SendMessage(data, iCommand, false, true, priority);
        }
        public void WriteConnectStatus(ControlModeConnection mode, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = null;
            // The payload is always two characters, a colon and then one mode letter.
            string strData = ":";                               // Colon character
            // Only CONTROL yields "C" and any other mode falls to "M". For example, CONTROL
            // produces ":C", which is the bytes 0x3A 0x43 in UTF-8.
            if (mode == ControlModeConnection.CONTROL)
                strData += "C";                                 // Character
            else
                strData += "M";                                 // Character
            data = Encoding.UTF8.GetBytes(strData);
            byte iCommand = 0xE1;                               // 225
            this.SendMessage(data, iCommand, false, true, priority);
        }
        #endregion

        #endregion
    }
}
