/*
 * Builds request frames for soldering stations and sends them. Each method packs its arguments
 * into a small byte payload and passes it, with a one-byte message ID, to the inherited
 * SendMessage. Read requests carry nothing, a port, or a port and a tool code. Write requests add
 * the new value, and 16-bit values are taken from the first two bytes of BitConverter output. Tool
 * selections are turned into the station's own tool byte using the type and model in the inherited
 * _stationData, and counter writes size their payload from the inherited _portData. The methods
 * keep no state of their own, and none of them checks or enforces an order of calls.
 */
using System;
using System.Text;

using MILEVIALib.Extensions;

namespace StationsMILEVIA.Frames
{ // Solding stations

    #region using

    using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
    using EvsaTix.Station;
    using EvsaTix.Units;
    using static EvsaTix.Station.CStationTools;

    #endregion

    /// <summary>
    /// Message IDs here belong to the soldering command set. The same number can mean another
    /// command in other frame classes: 0x30 reads port info here but reads the cleaner mode in
    /// SendFrame02_CL.
    /// </summary>
    internal class SendFrame01_SOLD : SendFrame
    {
        #region Protected (or Internal) methods

        /// <summary>
        /// Only hands everything to the base class, so the station data and port array used by the
        /// methods below are the base's fields.
        /// </summary>
        internal SendFrame01_SOLD(StationData stationData, PortData[] portData, Station_Com station_Com, byte stationNumDevice) : base(stationData, portData, station_Com, stationNumDevice)
        {
        }

        #region Sending a commands to get the values of a parameter

        /// <summary>
        /// The payload is one byte, the numeric value of Port. The explicit cast keeps only the low
        /// 8 bits, so Port values must lie in 0–255 to reach the station unchanged.
        /// </summary>
        internal void ReadInfoPort(Port Port)
        {
            byte[] _data = new byte[1];

            _data[0] = (byte) Port;

            const byte MESSAGE_ID = 0x30; // Dec. 48

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Sends a two-byte payload [port, tool code]. The tool code comes from
        /// GetInternalToolFromGeneric with the station type and model, so the same generic tool can
        /// become a different byte on another model.
        /// </summary>
        public void ReadFixTemp(Port Port, GenericStationTools Tool)
        {
            byte[] _data = new byte[2];

            _data[0] = (byte) Port;
            // _stationData.Info is read on every call, so it must already be filled in before any
            // tool-specific request is sent.
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            const byte MESSAGE_ID = 0x31;  // Dec. 49

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Four-byte payload: [port, tool code, temperature byte 0, temperature byte 1].
        /// </summary>
        public void WriteFixTemp(Port Port, GenericStationTools Tool, CTemperature temperature)
        {
            byte[] _data = new byte[4];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            // BitConverter uses the machine's byte order. On a little-endian machine a UTI of 350
            // (0x015E) gives datos starting 0x5E, 0x01, so _data ends 0x5E, 0x01. Only two bytes
            // are copied, so anything above 16 bits is dropped.
            var datos = BitConverter.GetBytes(temperature.UTI);
            _data[2] = datos[0];
            _data[3] = datos[1];

            const byte MESSAGE_ID = 0x32;  // Dec. 50

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Asks which temperature level is selected for this port and tool; the payload is the same
        /// as ReadFixTemp's.
        /// </summary>
        public void ReadSelectLevelTemp(Port Port, GenericStationTools Tool)
        {
            byte[] _data = new byte[2];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            const byte MESSAGE_ID = 0x33;  // Dec. 51

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Three-byte payload [port, tool code, level].
        /// </summary>
        public void WriteSelectLevelTemp(Port Port, GenericStationTools Tool, ToolTemperatureLevels level)
        {
            byte[] _data = new byte[3];
            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            // The level enum goes out as its numeric value truncated to one byte.
            _data[2] = (byte) level;

            const byte MESSAGE_ID = 0x34;  // Dec. 52

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Levels 1–3 use the consecutive IDs 0x35–0x3A, with each read followed by its write, so
        /// level n reads with 0x33 + 2n and writes with 0x34 + 2n.
        /// </summary>
        public void ReadLevelTemp1(Port Port, GenericStationTools Tool)
        {
            byte[] _data = new byte[2];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            const byte MESSAGE_ID = 0x35;  // Dec. 53

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Same layout as WriteFixTemp; only the message ID differs.
        /// </summary>
        public void WriteLevelTemp1(Port Port, GenericStationTools Tool, CTemperature temperature)
        {
            byte[] _data = new byte[4];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte[] datos = BitConverter.GetBytes(temperature.UTI);

            _data[2] = datos[0];
            _data[3] = datos[1];

            const byte MESSAGE_ID = 0x36;  // Dec. 54

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Level 2 read: 0x33 + 2·2 = 0x37.
        /// </summary>
        public void ReadLevelTemp2(Port Port, GenericStationTools Tool)
        {
            byte[] _data = new byte[2];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            const byte MESSAGE_ID = 0x37;  // Dec. 55

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Level 2 write, with the same four-byte layout as the other temperature writes.
        /// </summary>
        public void WriteLevelTemp2(Port Port, GenericStationTools Tool, CTemperature temperature)
        {
            byte[] _data = new byte[4];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte[] datos = BitConverter.GetBytes(temperature.UTI);

            _data[2] = datos[0];
            _data[3] = datos[1];

            const byte MESSAGE_ID = 0x38;  // Dec. 56

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Level 3 read: 0x33 + 2·3 = 0x39.
        /// </summary>
        public void ReadLevelTemp3(Port Port, GenericStationTools Tool)
        {
            byte[] _data = new byte[2];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            const byte MESSAGE_ID = 0x39;  // Dec. 57

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Level 3 write, closing the 0x35–0x3A block.
        /// </summary>
        public void WriteLevelTemp3(Port Port, GenericStationTools Tool, CTemperature temperature)
        {
            byte[] _data = new byte[4];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte[] datos = BitConverter.GetBytes(temperature.UTI);

            _data[2] = datos[0];
            _data[3] = datos[1];

            const byte MESSAGE_ID = 0x3A;  // Dec. 58

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Port-and-tool read of the sleep delay; the sleep and hibernation settings use IDs
        /// 0x40–0x45.
        /// </summary>
        public void ReadSleepDelay(Port Port, GenericStationTools Tool)
        {
            byte[] _data = new byte[2];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            const byte MESSAGE_ID = 0x40;  // Dec. 64

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// The delay travels as the enum's numeric value in two bytes. For example, an underlying
        /// value of 300 becomes 0x2C, 0x01 on a little-endian machine.
        /// </summary>
        public void WriteSleepDelay(Port Port, GenericStationTools Tool, ToolTimeSleep value)
        {
            byte[] _data = new byte[4];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            // Casting to ushort makes GetBytes return exactly two bytes, so both are copied and
            // nothing is dropped.
            byte[] datos = BitConverter.GetBytes((ushort) value);  // Sure seconds
            _data[2] = datos[0];
            _data[3] = datos[1];

            const byte MESSAGE_ID = 0x41;  // Dec. 65

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Port-and-tool read of the sleep temperature.
        /// </summary>
        public void ReadSleepTemp(Port Port, GenericStationTools Tool)
        {
            byte[] _data = new byte[2];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            const byte MESSAGE_ID = 0x42;  // Dec. 66

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Same four-byte temperature layout as WriteFixTemp.
        /// </summary>
        public void WriteSleepTemp(Port Port, GenericStationTools Tool, CTemperature temperature)
        {
            byte[] _data = new byte[4];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte[] datos = BitConverter.GetBytes(temperature.UTI);

            _data[2] = datos[0];
            _data[3] = datos[1];

            const byte MESSAGE_ID = 0x43;  // Dec. 67

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Port-and-tool read of the hibernation delay.
        /// </summary>
        public void ReadHiberDelay(Port Port, GenericStationTools Tool)
        {
            byte[] _data = new byte[2];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            const byte MESSAGE_ID = 0x44;  // Dec. 68

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Encoded like WriteSleepDelay: the enum is cast to ushort and sent in two bytes.
        /// </summary>
        public void WriteHiberDelay(Port Port, GenericStationTools Tool, ToolTimeHibernation value)
        {
            byte[] _data = new byte[4];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte[] datos = BitConverter.GetBytes((ushort) value);  // Sure seconds
            _data[2] = datos[0];
            _data[3] = datos[1];

            const byte MESSAGE_ID = 0x45;  // Dec. 69

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Port-and-tool read of the adjustment temperature.
        /// </summary>
        public void ReadAjustTemp(Port Port, GenericStationTools Tool)
        {
            byte[] _data = new byte[2];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            const byte MESSAGE_ID = 0x46;  // Dec. 70

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Same four-byte temperature layout; ID 0x47 follows the read's 0x46.
        /// </summary>
        public void WriteAjustTemp(Port Port, GenericStationTools Tool, CTemperature temperature)
        {
            byte[] _data = new byte[4];

            _data[0] = (byte) Port;
            _data[1] = GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte[] datos = BitConverter.GetBytes(temperature.UTI);

            _data[2] = datos[0];
            _data[3] = datos[1];

            const byte MESSAGE_ID = 0x47;  // Dec. 71

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Port-only payload with no tool byte, unlike the fixed and level temperature requests.
        /// </summary>
        public void ReadSelectTemp(Port Port)
        {
            byte[] _data = new byte[1];

            _data[0] = (byte) Port;

            const byte MESSAGE_ID = 0x50;  // Dec. 80

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Three-byte payload [port, temperature byte 0, temperature byte 1]. With no tool byte,
        /// the temperature sits at offsets 1 and 2 instead of 2 and 3.
        /// </summary>
        public void WriteSelectTemp(Port Port, CTemperature temperature)
        {
            byte[] _data = new byte[3];

            _data[0] = (byte) Port;

            byte[] datos = BitConverter.GetBytes(temperature.UTI);

            _data[1] = datos[0];
            _data[2] = datos[1];

            const byte MESSAGE_ID = 0x51; // Dec. 81

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// First of the port-only status reads, IDs 0x52–0x59, each with a one-byte payload holding
        /// the port.
        /// </summary>
        internal void ReadTipTemp(Port Port)
        {
            byte[] _data = new byte[1];

            _data[0] = (byte) Port;

            const byte MESSAGE_ID = 0x52; // Dec. 82

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Port-only read; same one-byte payload as ReadTipTemp.
        /// </summary>
        internal void ReadCurrent(Port Port)
        {
            byte[] _data = new byte[1];

            _data[0] = (byte) Port;

            const byte MESSAGE_ID = 0x53; // Dec. 83

            SendMessage(_data, MESSAGE_ID);
        }

        internal void ReadPower(Port Port)
        {
            byte[] _data = new byte[1];

            _data[0] = (byte) Port;

            const byte MESSAGE_ID = 0x54; // Dec. 84

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Asks which tool is connected on the port; the reply is handled outside this class.
        /// </summary>
        internal void ReadConnectTool(Port Port)
        {
            byte[] _data = new byte[1];

            _data[0] = (byte) Port;

            const byte MESSAGE_ID = 0x55; // Dec. 85

            SendMessage(_data, MESSAGE_ID);
        }

        internal void ReadToolError(Port Port)
        {
            byte[] _data = new byte[1];

            _data[0] = (byte) Port;

            const byte MESSAGE_ID = 0x56; // Dec. 86

            SendMessage(_data, MESSAGE_ID);
        }

        internal void ReadStatusTool(Port Port)
        {
            byte[] _data = new byte[1];

            _data[0] = (byte) Port;

            const byte MESSAGE_ID = 0x57; // Dec. 87

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Port-only read like the ones around it, but public while its neighbours are internal.
        /// </summary>
        public void ReadMOSTemp(Port Port)
        {
            byte[] _data = new byte[1];

            _data[0] = (byte) Port;

            const byte MESSAGE_ID = 0x58; // Dec. 88

            SendMessage(_data, MESSAGE_ID);
        }

        internal void ReadDelayTime(Port Port)
        {
            byte[] _data = new byte[1];

            _data[0] = (byte) Port;

            const byte MESSAGE_ID = 0x59; // Dec. 89

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Sends a zero-length array, not null, so SendMessage always gets a payload object.
        /// </summary>
        public void ReadRemoteMode()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0x60; // Dec. 96

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Convert.ToByte turns the enum into its numeric value and throws OverflowException if
        /// that value does not fit in a byte.
        /// </summary>
        public void WriteRemoteMode(EvsaTix.General.OnOff _OnOff)
        {
            byte[] _data = new byte[1];

            _data[0] = Convert.ToByte(_OnOff); // Enable station remote mode = 1, disable? = 0

            const byte MESSAGE_ID = 0x61; // Dec. 97

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Per-port query, unlike ReadRemoteMode, which has no port byte.
        /// </summary>
        public void ReadStatusRemoteMode(Port Port)
        {
            byte[] _data = new byte[1];

            _data[0] = (byte) Port; // Port number = 1, 2, 3 or 4

            const byte MESSAGE_ID = 0x62; // Dec. 98

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        public void ReadContiMode()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0x80; // Dec. 128

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// The payload is [speed, ports], the reverse of the parameter order. The ports byte is
        /// sent raw, so the caller must build it in the station's expected form.
        /// </summary>
        public void WriteContiMode(byte startContModePorts, CContinuousModeStatus.SpeedContinuousMode startContModeSpeed)
        {
            byte[] _data = new byte[2];

            _data[0] = Convert.ToByte(startContModeSpeed); // Start cont mode speed
            _data[1] = startContModePorts; // Start cont mode ports

            const byte MESSAGE_ID = 0x81; // Dec. 129

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read; ID 0x1E sits below the port command range.
        /// </summary>
        public void ReadConnectStatus()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0x1E/*Dec. 30*/;

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Sends one byte: 0x43 for ControlModeConnection.Control and 0x4D for every other value.
        /// </summary>
        public void WriteConnectStatus(ControlModeConnection mode)
        {
            byte[] _data = new byte[1];

            if (mode == ControlModeConnection.Control)
                _data[0] = 0x43;
            else
                _data[0] = 0x4D;

            const byte MESSAGE_ID = 0x1F/*Dec. 31*/;

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Reads the station's temperature unit; empty payload.
        /// </summary>
        public void ReadTempUnit()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xA0; // Dec. 160

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// The unit enum is sent as one byte via Convert.ToByte, which throws if the value exceeds
        /// 255.
        /// </summary>
        public void WriteTempUnit(CTemperature.TemperatureUnit units)
        {
            byte[] _data = new byte[1];

            _data[0] = Convert.ToByte(units);

            const byte MESSAGE_ID = 0xA1; // Dec. 161

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        public void ReadMaxTemp()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xA2; // Dec. 162

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Resizing the GetBytes result to 2 keeps its first two bytes. This gives the same two
        /// temperature bytes as the copy in WriteFixTemp, but with no port or tool prefix.
        /// </summary>
        public void WriteMaxTemp(CTemperature temperature)
        {
            byte[] _data = null;

            _data = BitConverter.GetBytes(temperature.UTI);
            Array.Resize<byte>(ref _data, 2);

            const byte MESSAGE_ID = 0xA3; // Dec. 163

            SendMessage(_data, MESSAGE_ID);
        }

        public void ReadMinTemp()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xA4; // Dec. 164

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Same two-byte encoding as WriteMaxTemp, with ID 0xA5.
        /// </summary>
        public void WriteMinTemp(CTemperature temperature)
        {
            byte[] _data = null;

            _data = BitConverter.GetBytes(temperature.UTI);
            Array.Resize<byte>(ref _data, 2);

            const byte MESSAGE_ID = 0xA5; // Dec. 165

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        public void ReadN2Mode()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xA6;  // Dec. 166

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// One byte holding the enum's numeric value.
        /// </summary>
        public void WriteN2Mode(EvsaTix.General.OnOff mode)
        {
            byte[] _data = new byte[1];

            _data[0] = Convert.ToByte(mode);

            const byte MESSAGE_ID = 0xA7;  // Dec. 167

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        public void ReadHelpText()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xA8;  // Dec. 168

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// One-byte on/off payload, like WriteN2Mode.
        /// </summary>
        public void WriteHelpText(EvsaTix.General.OnOff help)
        {
            byte[] _data = new byte[1];

            _data[0] = Convert.ToByte(help);

            const byte MESSAGE_ID = 0xA9;  // Dec. 169

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        public void ReadPowerLimit()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xAA;  // Dec. 170

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// An int gives four bytes and the resize keeps two. For example, 150 goes out as 0x96,
        /// 0x00 on a little-endian machine, and limits above 65535 lose their upper bits.
        /// </summary>
        public void WritePowerLimit(int powerLimit)
        {
            byte[] _data = null;

            _data = BitConverter.GetBytes(powerLimit);
            Array.Resize<byte>(ref _data, 2);

            const byte MESSAGE_ID = 0xAB; // Dec. 171

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        public void ReadDevicePIN()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xAC;  // Dec. 172

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// The payload is always exactly 4 bytes: "12" becomes 0x31, 0x32, 0x00, 0x00, and "12345"
        /// keeps only "1234". A multi-byte UTF-8 character can be cut in half, and a null PIN makes
        /// GetBytes throw ArgumentNullException.
        /// </summary>
        public void WriteDevicePIN(string newPIN)
        {
            byte[] _data = null;

            _data = Encoding.UTF8.GetBytes(newPIN);
            Array.Resize<byte>(ref _data, 4);

            const byte MESSAGE_ID = 0xAD;  // Dec. 173

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        internal void ReadStationError()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xAE;  // Dec. 174

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        internal void ReadTrafoTemp()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xAF;  // Dec. 175

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Empty payload; the request names no port or parameter.
        /// </summary>
        public void ReadResetParam()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xB0;  // Dec. 176

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        public void ReadDeviceName()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xB1;  // Dec. 177

            SendMessage(_data, MESSAGE_ID);
        }


        /// <summary>
        /// The payload is the raw UTF-8 bytes with no length cap and no terminator, so its length
        /// equals the encoded byte count.
        /// </summary>
        public void WriteDeviceName(string stationName)
        {
            byte[] _data = Encoding.UTF8.GetBytes(stationName);

            const byte MESSAGE_ID = 0xB2;  // Dec. 178

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        internal void ReadDeviceUID()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xB9;  // Dec. 185

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Sends at most 20 bytes. Longer arrays are cut to their first 20 and shorter ones go out
        /// at their own length, e.g. 25 bytes become 20 and 8 stay 8. A null Value throws at
        /// Value.Length.
        /// </summary>
        public void WriteDeviceUID(byte[] Value)
        {
            int dataLength = Value.Length;

            if (dataLength > 20)
                dataLength = 20;

            byte[] datos = null;
            datos = new byte[dataLength];

            // Copies into a fresh array, so later changes to the caller's array do not affect the
            // payload.
            Array.Copy(Value, datos, dataLength);

            const byte MESSAGE_ID = 0xBA;   // Dec. 186

            SendMessage(datos, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        public void ReadBeep()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xB3;  // Dec. 179

            SendMessage(_data, MESSAGE_ID);
        }


        /// <summary>
        /// One-byte on/off payload, like the other on/off writes.
        /// </summary>
        public void WriteBeep(EvsaTix.General.OnOff beep)
        {
            byte[] _data = new byte[1];

            _data[0] = Convert.ToByte(beep);

            const byte MESSAGE_ID = 0xB4;  // Dec. 180

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        internal void ReadTempErrorMOS()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xB8;  // Dec. 184

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        internal void ReadTempErrorTrafo()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xB7;  // Dec. 183

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Total selects 0xC0 and any other counter type selects 0xF0. Across the counter methods,
        /// every non-total ID is the total ID plus 0x30 (0xC0 + 0x30 = 0xF0).
        /// </summary>
        public void ReadPlugTime(CountersData.CounterTypes eType)
        {
            byte[] _data = new byte[0];

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xC0;     // Dec. 192
            else
                MESSAGE_ID = 0xF0;    // Dec. 240

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// The payload has 4 bytes per port, in _portData order. With 2 ports and value {10, 20} it
        /// is 0A 00 00 00 14 00 00 00 on a little-endian machine. value must have at least
        /// _portData.Length entries or indexing throws; extra entries are ignored, and zero ports
        /// give an empty payload.
        /// </summary>
        internal void WritePlugTime(CountersData.CounterTypes eType, int[] value)
        {
            byte[] _data = null;

            _data = new byte[_portData.Length * 4];

            // The bound i <= Length - 1 visits each port index once; with an empty port array the
            // loop never runs.
            for (ushort i = 0; i <= _portData.Length - 1; i++)
                Array.Copy(BitConverter.GetBytes(value[i]), 0, _data, Convert.ToInt32(4 * i), 4);  // was intencionally 4

            // The 0x00 start value is always replaced by one of the two branches below.
            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xC1;     // Dec. 193
            else
                MESSAGE_ID = 0xF1;    // Dec. 241

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Total selects 0xC2 and any other counter type selects 0xF2.
        /// </summary>
        public void ReadWorkTime(CountersData.CounterTypes eType)
        {
            byte[] _data = new byte[0];

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xC2;  // Dec. 194
            else
                MESSAGE_ID = 0xF2;   // Dec. 242

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Same per-port 4-byte layout and length rules as WritePlugTime.
        /// </summary>
        internal void WriteWorkTime(CountersData.CounterTypes eType, int[] values)
        {
            byte[] _data = null;

            _data = new byte[_portData.Length * 4];

            for (ushort i = 0; i <= _portData.Length - 1; i++)
                Array.Copy(BitConverter.GetBytes(values[i]), 0, _data, Convert.ToInt32(4 * i), 4); // was intencionally 4

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xC3; // Dec. 195
            else
                MESSAGE_ID = 0xF3; // Dec. 243

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Total selects 0xC4 and any other counter type selects 0xF4.
        /// </summary>
        public void ReadSleepTime(CountersData.CounterTypes eType)
        {
            byte[] _data = new byte[0];

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xC4;   // Dec. 196
            else
                MESSAGE_ID = 0xF4;  // Dec. 244

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Same per-port layout as WritePlugTime; values needs one entry per port.
        /// </summary>
        internal void WriteSleepTime(CountersData.CounterTypes eType, int[] values)
        {
            byte[] _data = null;

            _data = new byte[_portData.Length * 4];

            for (ushort i = 0; i <= _portData.Length - 1; i++)
                Array.Copy(BitConverter.GetBytes(values[i]), 0, _data, Convert.ToInt32(4 * i), 4); // was intencionally 4

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xC5; // Dec. 197
            else
                MESSAGE_ID = 0xF5; // Dec. 245

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Total selects 0xC6 and any other counter type selects 0xF6.
        /// </summary>
        public void ReadHiberTime(CountersData.CounterTypes eType)
        {
            byte[] _data = new byte[0];

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xC6;    // Dec. 198
            else
                MESSAGE_ID = 0xF6;   // Dec. 246

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Same per-port layout as WritePlugTime.
        /// </summary>
        internal void WriteHiberTime(CountersData.CounterTypes eType, int[] values)
        {
            byte[] _data = null;

            _data = new byte[_portData.Length * 4];

            for (ushort i = 0; i <= _portData.Length - 1; i++)
                Array.Copy(BitConverter.GetBytes(values[i]), 0, _data, Convert.ToInt32(4 * i), 4); // was intencionally 4

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xC7;    // Dec. 199
            else
                MESSAGE_ID = 0xF7;   // Dec. 247

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Total selects 0xC8 and any other counter type selects 0xF8; this class has no matching
        /// write.
        /// </summary>
        public void ReadIdleTime(CountersData.CounterTypes eType)
        {
            byte[] _data = new byte[0];

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xC8;    // Dec. 200
            else
                MESSAGE_ID = 0xF8;   // Dec. 248

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Total selects 0xCA and any other counter type selects 0xFA.
        /// </summary>
        public void ReadSleepCycles(CountersData.CounterTypes eType)
        {
            byte[] _data = new byte[0];

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xCA;  // Dec. 202
            else
                MESSAGE_ID = 0xFA;   // Dec. 250

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Same per-port layout as WritePlugTime.
        /// </summary>
        internal void WriteSleepCycles(CountersData.CounterTypes eType, int[] values)
        {
            byte[] _data = null;

            _data = new byte[_portData.Length * 4];

            for (ushort i = 0; i <= _portData.Length - 1; i++)
                Array.Copy(BitConverter.GetBytes(values[i]), 0, _data, Convert.ToInt32(4 * i), 4); // was intencionally 4

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xCB;  // Dec. 203
            else
                MESSAGE_ID = 0xFB; // Dec. 251

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Total selects 0xCC and any other counter type selects 0xFC.
        /// </summary>
        public void ReadDesoldCycles(CountersData.CounterTypes eType)
        {
            byte[] _data = new byte[0];

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xCC;   // Dec. 204
            else
                MESSAGE_ID = 0xFC;   // Dec. 252

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Same per-port layout as WritePlugTime.
        /// </summary>
        internal void WriteDesoldCycles(CountersData.CounterTypes eType, int[] values)
        {
            byte[] _data = null;

            _data = new byte[_portData.Length * 4];

            for (ushort i = 0; i <= _portData.Length - 1; i++)
                Array.Copy(BitConverter.GetBytes(values[i]), 0, _data, Convert.ToInt32(4 * i), 4); // was intencionally 4

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0xCD;   // Dec. 205
            else
                MESSAGE_ID = 0xFD;   // Dec. 253

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// The one-byte payload names the port. Total selects ID 0x00 and any other counter type
        /// selects 0xFE.
        /// </summary>
        public void WriteResetCounters(Port Port, CountersData.CounterTypes eType)
        {
            byte[] _data = new byte[1];

            _data[0] = (byte) Port;  // num. port (1,2,3,4)

            byte MESSAGE_ID = 0x00;

            if (eType == CountersData.CounterTypes.Total)
                MESSAGE_ID = 0x00;
            else
                MESSAGE_ID = 0xFE; // Dec. 254

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        public void ReadQSTActivate()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xD0;  // Dec. 208

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// One-byte on/off payload.
        /// </summary>
        public void WriteQSTActivate(EvsaTix.General.OnOff onOff)
        {
            byte[] _data = new byte[1];

            _data[0] = Convert.ToByte(onOff);

            const byte MESSAGE_ID = 0xD1;  // Dec. 209

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Station-wide read with an empty payload.
        /// </summary>
        public void ReadQSTStatus()
        {
            byte[] _data = new byte[0];

            const byte MESSAGE_ID = 0xD2;  // Dec. 210

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// One-byte on/off payload.
        /// </summary>
        public void WriteQSTStatus(EvsaTix.General.OnOff onOff)
        {
            byte[] _data = new byte[1];

            _data[0] = Convert.ToByte(onOff);

            const byte MESSAGE_ID = 0xD3;  // Dec. 211

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Per-port read; the payload holds only the port.
        /// </summary>
        public void ReadLockPort(Port Port)
        {
            byte[] _data = new byte[1];

            _data[0] = (byte) Port;

            const byte MESSAGE_ID = 0xD4;  // Dec. 212

            SendMessage(_data, MESSAGE_ID);
        }

        /// <summary>
        /// Two-byte payload [port, on/off], with the port first as in the other per-port requests.
        /// </summary>
        public void WriteLockPort(Port Port, EvsaTix.General.OnOff onOff)
        {
            byte[] _data = new byte[2];

            _data[0] = (byte) Port;
            _data[1] = Convert.ToByte(onOff);

            const byte MESSAGE_ID = 0xD5;  // Dec. 213

            SendMessage(_data, MESSAGE_ID);
        }
        #endregion

        #endregion
    }
}
