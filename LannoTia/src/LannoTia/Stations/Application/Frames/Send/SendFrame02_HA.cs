/*
 * Turns HA station requests into a command byte and a payload for the inherited SendMessage, one
 * call per method, with codes taken from the HA command table through the HACommands alias.
 * Payloads are put together by the helpers at the bottom: PortKey and ToolKey build the key bytes,
 * Word packs 16-bit values, ValueAndKey joins two byte runs, PutLevel fills one temperature level
 * block and Counter picks a global or partial counter code. ToolKey is the only helper that reads
 * state: the station type and model in the inherited _stationData, used to turn a generic tool
 * into the station's own code. Flash steps pass the caller's address, and the file transfer, file
 * count and file name requests pass address 0. ReadInfoPort alone hands back what SendMessage
 * returns.
 */
using System;
using System.Collections.Generic;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
// The simple name Commands would bind to the sibling namespace Frames.Commands from here, so the
// HA table that ReceiveFrame02_HA reads is reached through this alias.
using HACommands = LannoTia.Stations.Application.Frames.Receive.Commands;

namespace LannoTia.Stations.Application.Frames.Send
{
    /// <summary>
    /// Requests to a hot air (HA) station, protocol 02. Each code is the one ReceiveFrame02_HA
    /// parses. A read sends only its key: [] for a station value, [port] for a port value, [port,
    /// internal tool] for a tool value; the station answers with the value followed by the same
    /// key. A write sends the value first and the key last, on the read code plus one (WRITE). The
    /// reply parser finds port and tool from the request: one data byte is the port, two are port
    /// and tool, anything else counts as port 0.
    /// </summary>
    class SendFrame02_HA : SendFrame
    {
        /// <summary>
        /// Offset from a read code to its write code, e.g. SELECTED_FLOW 0x59 and 0x5A.
        /// </summary>
        private const byte WRITE = 1;

        /// <summary>
        /// Used only by ResetPortTool, which sends the [port, tool] key with no value.
        /// </summary>
        private const byte RESET_PORT_TOOL = 0x31;
        /// <summary>
        /// 0xB0 here, where the FE sender uses 0x50 for its parameter reset.
        /// </summary>
        private const byte RESET_PARAMETERS = 0xB0;
        /// <summary>
        /// The same 0x26 as in the FE sender; it is sent without an address.
        /// </summary>
        private const byte END_BOOTLOADER = 0x26;
        /// <summary>
        /// Partial counters sit 0x10 above their global counterparts (0xC0 and 0xD0).
        /// </summary>
        private const byte PARTIAL_COUNTERS_OFFSET = 0x10;

        /// <summary>
        /// Everything goes to the base class; ToolKey later reads _stationData.Info for the station
        /// type and model.
        /// </summary>
        public SendFrame02_HA(StationData stationData, PortData[] portData, StationCom station_Com, byte stationNumDevice) :
            base(stationData, portData, station_Com, stationNumDevice)
        {
        }

        #region Device
        internal void ReadDeviceUID(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.UUID, false, true, priority);
        }

        /// <summary>
        /// Values longer than 32 bytes are cut to their first 32.
        /// </summary>
        public void WriteDeviceUID(byte[] Value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // size is the smaller of the length and 32, e.g. 40 gives 32 and 10 gives 10; an empty
            // array sends an empty payload and a null one throws here.
            int size = Value.Length;
            if (size > 32) size = 32;
            byte[] data = new byte[size];
            Array.Copy(Value, data, size);
            SendMessage(data, (byte)HACommands.UUID + WRITE, false, true, priority);
        }

        public void ClearMemoryFlash(string firmwareName, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(firmwareName);
            // The name is sent as UTF-8 with no length limit; like WriteFile_Start, this call
            // passes true as its first flag, while the other flash steps pass false.
            SendMessage(data, (byte)HACommands.DELETE_FLASH, address, true, true, priority);
        }

        public void AddressMemoryFlash(byte[] Datos, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Address and data blocks go out as given, with no size check here, to the address the
            // caller names.
            SendMessage(Datos, (byte)HACommands.ADDRESS_MEMORY_FLASH, address, false, true, priority);
        }

        public void DataMemoryFlash(byte[] Datos, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(Datos, (byte)HACommands.DATA_MEMORY_FLASH, address, false, true, priority);
        }

        public void EndProgramming(byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.END_PROG, address, false, true, priority);
        }

        public void EndBootloader(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], END_BOOTLOADER, false, true, priority);
        }

        public void ReadResetParam(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], RESET_PARAMETERS, false, true, priority);
        }
        #endregion

        #region Port status
        /// <summary>
        /// The reply is 14 bytes, or 16 with the change flags in byte 15.
        /// </summary>
        internal uint ReadInfoPort(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The only sender here that returns SendMessage's uint result to its caller; the
            // payload is the port byte alone.
            return SendMessage(PortKey(Port), (byte)HACommands.STATION_STATUS, false, true, priority);
        }

        internal void ResetPortTool(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // ToolKey takes an int port, which ReadExternalTCMode passes directly, so Port values
            // are cast here; the payload is [port, internal tool] with no value.
            SendMessage(ToolKey((int)Port, Tool), RESET_PORT_TOOL, false, true, priority);
        }

        public void ReadProfileMode(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(PortKey(Port), (byte)HACommands.PROFILE_MODE, false, true, priority);
        }

        public void WriteProfileMode(Port Port, OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Built inline, this is the same layout ValueAndKey gives elsewhere: the on/off byte,
            // then the port.
            SendMessage(new byte[] { (byte)onOff, (byte)Port }, (byte)HACommands.PROFILE_MODE + WRITE, false, true, priority);
        }

        public void ReadHeaterStatus(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(PortKey(Port), (byte)HACommands.HEATER, false, true, priority);
        }

        public void WriteHeaterStatus(Port Port, OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)onOff, (byte)Port }, (byte)HACommands.HEATER + WRITE, false, true, priority);
        }

        public void ReadSuctionStatus(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(PortKey(Port), (byte)HACommands.SUCTION, false, true, priority);
        }

        public void WriteSuctionStatus(Port Port, OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)onOff, (byte)Port }, (byte)HACommands.SUCTION + WRITE, false, true, priority);
        }
        #endregion

        #region Tool settings
        /// <summary>
        /// port is the port index; the station keeps the mode of its one external TC.
        /// </summary>
        public void ReadExternalTCMode(int port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Takes a plain int index rather than a Port value, so the index goes straight into
            // the key.
            SendMessage(ToolKey(port, Tool), (byte)HACommands.EXTERNAL_TC_MODE, false, true, priority);
        }

        public void WriteExternalTCMode(int port, CStationTools.GenericStationTools Tool, ToolExternalTCMode mode, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Payload [mode, port, internal tool]: the mode byte first and the tool key last.
            SendMessage(ValueAndKey(new byte[] { (byte)mode }, ToolKey(port, Tool)), (byte)HACommands.EXTERNAL_TC_MODE + WRITE, false, true, priority);
        }

        public void ReadLevelsTemps(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(ToolKey((int)Port, Tool), (byte)HACommands.TOOL_TEMPERATURE_LEVEL, false, true, priority);
        }

        /// <summary>
        /// 25 bytes: levels on/off, selected level, then per level 1..3 a 7-byte block (on/off,
        /// temperature u16, flow u16, external temperature u16, little-endian) from byte 2, then
        /// port and internal tool in bytes 23 and 24.
        /// </summary>
        public void WriteLevelsTemps(Port Port, CStationTools.GenericStationTools Tool,
                                     OnOff levelsOnOff, ToolTemperatureLevels levelSelected,
                                     OnOff level1OnOff, CTemperature level1Temp, int level1Flow, CTemperature level1ExtTemp,
                                     OnOff level2OnOff, CTemperature level2Temp, int level2Flow, CTemperature level2ExtTemp,
                                     OnOff level3OnOff, CTemperature level3Temp, int level3Flow, CTemperature level3ExtTemp,
                                     StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Fixed size: 2 header bytes, three 7-byte levels at offsets 2, 9 and 16 (each ending
            // where the next begins), and the 2-byte key at 23, for 25 in all.
            byte[] data = new byte[25];
            data[0] = (byte)levelsOnOff;
            data[1] = (byte)levelSelected;
            PutLevel(data, 2, level1OnOff, level1Temp, level1Flow, level1ExtTemp);
            PutLevel(data, 9, level2OnOff, level2Temp, level2Flow, level2ExtTemp);
            // Example: a level 3 flow of 500 lands in bytes 19 and 20 as F4 01, because flow sits
            // 3 bytes into its block.
            PutLevel(data, 16, level3OnOff, level3Temp, level3Flow, level3ExtTemp);
            // ToolKey is called once and its two bytes copied into the tail, in the same
            // port-then-tool order as the read request.
            byte[] key = ToolKey((int)Port, Tool);
            data[23] = key[0];
            data[24] = key[1];
            SendMessage(data, (byte)HACommands.TOOL_TEMPERATURE_LEVEL + WRITE, false, true, priority);
        }

        public void ReadAjustTemp(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(ToolKey((int)Port, Tool), (byte)HACommands.TOOL_ADJ_TEMP, false, true, priority);
        }

        /// <summary>
        /// The adjustment goes out as a signed 16-bit value, e.g. -90 UTI as A6 FF.
        /// </summary>
        public void WriteAjustTemp(Port Port, CStationTools.GenericStationTools Tool, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Word keeps the low 16 bits of UTI, so only values from -32768 to 32767 are carried
            // unchanged.
            SendMessage(ValueAndKey(Word(temperature.UTI), ToolKey((int)Port, Tool)), (byte)HACommands.TOOL_ADJ_TEMP + WRITE, false, true, priority);
        }

        public void ReadTimeToStop(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(ToolKey((int)Port, Tool), (byte)HACommands.TOOL_TIME_TO_STOP, false, true, priority);
        }

        /// <summary>
        /// The reply carries the time as 16 bits, so only the low 16 bits of value are sent.
        /// </summary>
        public void WriteTimeToStop(Port Port, CStationTools.GenericStationTools Tool, int value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // For example 70000 wraps to 4464 and goes out as 70 11, followed by port and tool.
            SendMessage(ValueAndKey(Word(value), ToolKey((int)Port, Tool)), (byte)HACommands.TOOL_TIME_TO_STOP + WRITE, false, true, priority);
        }

        public void ReadStartMode(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(ToolKey((int)Port, Tool), (byte)HACommands.TOOL_START_MODE, false, true, priority);
        }

        /// <summary>
        /// Bit 0 is the tool button, bits 1 and 2 the pedal action, as CToolStartMode packs them.
        /// </summary>
        public void WriteStartMode(Port Port, CStationTools.GenericStationTools Tool, CToolStartMode startMode, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // ToByte packs the start mode into the single value byte ahead of the tool key.
            SendMessage(ValueAndKey(new byte[] { startMode.ToByte() }, ToolKey((int)Port, Tool)), (byte)HACommands.TOOL_START_MODE + WRITE, false, true, priority);
        }
        #endregion

        #region Selected values
        public void ReadSelectTemp(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(PortKey(Port), (byte)HACommands.SELECTED_TEMPERATURE, false, true, priority);
        }

        public void WriteSelectTemp(Port Port, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Word writes the UTI low byte first, e.g. 4500 as 94 11, then the port follows.
            SendMessage(ValueAndKey(Word(temperature.UTI), PortKey(Port)), (byte)HACommands.SELECTED_TEMPERATURE + WRITE, false, true, priority);
        }

        public void ReadSelectFlow(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(PortKey(Port), (byte)HACommands.SELECTED_FLOW, false, true, priority);
        }

        /// <summary>
        /// Flow in thousandths, e.g. 500 goes out as F4 01 and the port.
        /// </summary>
        public void WriteSelectFlow(Port Port, int flow, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(ValueAndKey(Word(flow), PortKey(Port)), (byte)HACommands.SELECTED_FLOW + WRITE, false, true, priority);
        }

        public void ReadSelectExternalTemp(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(PortKey(Port), (byte)HACommands.EXTERNAL_TC_TEMP_SELECT, false, true, priority);
        }

        public void WriteSelectExternalTemp(Port Port, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Same layout as the selected temperature: two UTI bytes, then the port.
            SendMessage(ValueAndKey(Word(temperature.UTI), PortKey(Port)), (byte)HACommands.EXTERNAL_TC_TEMP_SELECT + WRITE, false, true, priority);
        }

        /// <summary>
        /// Actual temperature of the external TC; read only.
        /// </summary>
        public void ReadExternalAirTemp(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(PortKey(Port), (byte)HACommands.EXTERNAL_TC_TEMP_READ, false, true, priority);
        }
        #endregion

        #region Remote and continuous mode
        public void ReadRemoteMode(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.REMOTE_MODE, false, true, priority);
        }

        public void WriteRemoteMode(OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)onOff }, (byte)HACommands.REMOTE_MODE + WRITE, false, true, priority);
        }

        /// <summary>
        /// The station answers with [speed, port mask] on the same code (CONTINUOUS_SEND) and then
        /// streams CONTINUOUS_SEND_DATA.
        /// </summary>
        public void ReadContiMode(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.CONTINUOUS_SEND, false, true, priority);
        }

        public void WriteContiMode(byte startContModePorts, CContinuousModeStatus.SpeedContinuousMode startContModeSpeed, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The speed's enum value comes first, then the port mask as given; Convert.ToByte
            // throws if the speed value does not fit a byte.
            byte[] data = new byte[] { Convert.ToByte(startContModeSpeed), startContModePorts };
            SendMessage(data, (byte)HACommands.CONTINUOUS_SEND + WRITE, false, true, priority);
        }
        #endregion

        #region Files and profiles
        /// <summary>
        /// File requests go to address 0, as SendFrame02_SOLD sends them. Names are cut to 12
        /// ASCII characters.
        /// </summary>
        public override void ReadFile_Start(string fileName, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // FileName cuts the name to 12 characters and encodes it as ASCII; passing 0 selects
            // the overload that takes an address.
            SendMessage(FileName(fileName), (byte)HACommands.READ_FILE, 0, false, true, priority);
        }

        public override void ReadFile_Block(int sequence, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The block number as 4 bytes in host order, e.g. 3 as 03 00 00 00 on a little-endian
            // machine.
            SendMessage(BitConverter.GetBytes(sequence), (byte)HACommands.READ_BLOCK, 0, false, true, priority);
        }

        public override void ReadFile_End(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Ends a read with an empty payload, again at address 0.
            SendMessage(new byte[0], (byte)HACommands.READ_END, 0, false, true, priority);
        }

        /// <summary>
        /// Name, then the length as 4 little-endian bytes.
        /// </summary>
        public override void WriteFile_Start(string fileName, int length, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // No terminator or padding separates the name from the length: "abc.jpf" with 1000
            // bytes gives 7 name bytes, then E8 03 00 00 on a little-endian machine. The first
            // flag is true, as in ClearMemoryFlash.
            List<byte> data = new List<byte>(FileName(fileName));
            data.AddRange(BitConverter.GetBytes(length));
            SendMessage(data.ToArray(), (byte)HACommands.WRITE_FILE, 0, true, true, priority);
        }

        /// <summary>
        /// The sequence as 4 bytes, then at most 128 data bytes.
        /// </summary>
        public override void WriteFile_Block(int sequence, byte[] blockData, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            List<byte> data = new List<byte>(BitConverter.GetBytes(sequence));
            // A 200-byte block sends only its first 128 bytes after the sequence; the other 72 are
            // not sent by this call, while blocks of 128 or fewer go whole.
            data.AddRange(blockData.Length > 128 ? blockData.AsSpan(0, 128).ToArray() : blockData);
            SendMessage(data.ToArray(), (byte)HACommands.WRITE_BLOCK, 0, false, true, priority);
        }

        public override void WriteFile_End(StationFrame.Priority priority, bool sendCRC = false, ushort crc = 0)
        {
            // Without sendCRC the payload is empty; with it the two CRC bytes go in host order,
            // e.g. 0x1234 as 34 12 on a little-endian machine. Priority has no default here,
            // unlike the other methods.
            byte[] data = sendCRC ? BitConverter.GetBytes(crc) : new byte[0];
            SendMessage(data, (byte)HACommands.WRITE_END, 0, false, true, priority);
        }

        /// <summary>
        /// The extension is cut to 3 characters, e.g. "jpf".
        /// </summary>
        public override void ReadFileCount(string fileExtension, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The cut counts characters, e.g. "jpeg" becomes "jpe"; ASCII encoding turns any
            // non-ASCII character into '?'.
            string extension = fileExtension.Length > 3 ? fileExtension.Substring(0, 3) : fileExtension;
            SendMessage(System.Text.Encoding.ASCII.GetBytes(extension), (byte)HACommands.FILE_COUNT, 0, false, true, priority);
        }

        public override void ReadFileName(int fileNumber, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The file index as 4 bytes in host order, like the block sequence.
            SendMessage(BitConverter.GetBytes(fileNumber), (byte)HACommands.FILE_NAME, 0, false, true, priority);
        }

        public void DeleteFile(string fileName, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Unlike the transfer requests it uses the overload without an address; the name is
            // cut to 12 ASCII characters.
            SendMessage(FileName(fileName), (byte)HACommands.DELETE_FILE, false, true, priority);
        }

        /// <summary>
        /// The HA has one profile selection for the station, kept on port 0: the request is "jpf"
        /// followed by port 0 as a character, as SendFrame02_SOLD asks for it.
        /// </summary>
        public void ReadSelectedFile(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // ASCII gives four bytes: 'j', 'p', 'f' and then the value of Port.NUM_1 as a single
            // byte.
            byte[] data = System.Text.Encoding.ASCII.GetBytes("jpf" + (char)Port.NUM_1);
            SendMessage(data, (byte)HACommands.PROFILE_SELECTED_PROFILE, false, true, priority);
        }

        /// <summary>
        /// The name, then port 0; the reply to the read is this payload, whose last byte the
        /// parser drops.
        /// </summary>
        public void WriteSelectedFile(string fileName, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // For example "weld.jpf" gives 8 name bytes and then the port byte, 9 in all; longer
            // names are first cut to 12.
            SendMessage(ValueAndKey(FileName(fileName), PortKey(Port.NUM_1)), (byte)HACommands.PROFILE_SELECTED_PROFILE + WRITE, false, true, priority);
        }
        #endregion

        #region Station settings
        public void ReadTempUnit(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.SETTINGS_TEMPERATURE_UNIT, false, true, priority);
        }

        public void WriteTempUnit(CTemperature.TemperatureUnit unit, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The unit's enum value as one byte, with no key.
            SendMessage(new byte[] { (byte)unit }, (byte)HACommands.SETTINGS_TEMPERATURE_UNIT + WRITE, false, true, priority);
        }

        public void ReadMaxMinTemp(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.SETTINGS_MAX_TEMP_MIN_TEMP, false, true, priority);
        }

        /// <summary>
        /// Maximum then minimum, 2 little-endian bytes each.
        /// </summary>
        public void WriteMaxMinTemp(CTemperature maximumTemp, CTemperature minimumTemp, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // ValueAndKey here joins two values rather than a value and a key: a maximum of 4500
            // and a minimum of 1000 go out as 94 11 E8 03.
            SendMessage(ValueAndKey(Word(maximumTemp.UTI), Word(minimumTemp.UTI)), (byte)HACommands.SETTINGS_MAX_TEMP_MIN_TEMP + WRITE, false, true, priority);
        }

        public void ReadMaxMinFlow(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.SETTINGS_MAX_FLOW_MIN_FLOW, false, true, priority);
        }

        public void WriteMaxMinFlow(int maximumFlow, int minimumFlow, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Same 4-byte layout for flow: the maximum first, each value as the low 16 bits of its
            // int.
            SendMessage(ValueAndKey(Word(maximumFlow), Word(minimumFlow)), (byte)HACommands.SETTINGS_MAX_FLOW_MIN_FLOW + WRITE, false, true, priority);
        }

        public void ReadMaxMinExternalTemp(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.SETTINGS_MAX_EXT_TEMP_MIN_EXT_TEMP, false, true, priority);
        }

        public void WriteMaxMinExternalTemp(CTemperature maximumTemp, CTemperature minimumTemp, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(ValueAndKey(Word(maximumTemp.UTI), Word(minimumTemp.UTI)), (byte)HACommands.SETTINGS_MAX_EXT_TEMP_MIN_EXT_TEMP + WRITE, false, true, priority);
        }

        public void ReadPINEnabled(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.SETTINGS_PASSWORD, false, true, priority);
        }

        public void WritePINEnabled(OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)onOff }, (byte)HACommands.SETTINGS_PASSWORD + WRITE, false, true, priority);
        }

        public void ReadDevicePIN(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.PASSWORD, false, true, priority);
        }

        /// <summary>
        /// Always 4 bytes of UTF-8: shorter input is zero-padded, longer input cut.
        /// </summary>
        public void WriteDevicePIN(string newPIN, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(newPIN);
            // Resize pads or cuts the byte array: "12" becomes 31 32 00 00 and "123456" becomes 31
            // 32 33 34; a character that takes several UTF-8 bytes can be split at the cut.
            Array.Resize(ref data, 4);
            SendMessage(data, (byte)HACommands.PASSWORD + WRITE, false, true, priority);
        }

        internal void ReadStationError(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.ERROR_STATION, false, true, priority);
        }

        public void ReadDeviceName(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.STATION_NAME, false, true, priority);
        }

        public void WriteDeviceName(string stationName, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // UTF-8 with no length limit or padding, unlike the PIN.
            SendMessage(System.Text.Encoding.UTF8.GetBytes(stationName), (byte)HACommands.STATION_NAME + WRITE, false, true, priority);
        }

        public void ReadBeep(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.SETTINGS_BEEP, false, true, priority);
        }

        public void WriteBeep(OnOff beep, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)beep }, (byte)HACommands.SETTINGS_BEEP + WRITE, false, true, priority);
        }
        #endregion

        #region Counters
        /// <summary>
        /// Each counter reply is [int32, port]; the write carries the same 5 bytes.
        /// </summary>
        public void ReadPlugTime(Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Counter picks the global or partial code for the plug time read; the payload is the
            // port alone.
            SendMessage(PortKey(Port), Counter(HACommands.STATION_PORT_COUNTERS_INFO, eType), false, true, priority);
        }

        public void WritePlugTime(Port Port, CountersData.CounterTypes eType, int value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The int value goes out as 4 bytes in host order ahead of the port. Counter has
            // already added the partial offset and WRITE adds one, so a global code of 0xC0 would
            // give 0xD1 for a partial write; the sum of two bytes is an int, hence the cast back.
            SendMessage(ValueAndKey(BitConverter.GetBytes(value), PortKey(Port)), (byte)(Counter(HACommands.STATION_PORT_COUNTERS_INFO, eType) + WRITE), false, true, priority);
        }

        public void ReadWorkTime(Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(PortKey(Port), Counter(HACommands.STATION_PORT_COUNTERS_MINUTES_SINCE_ON, eType), false, true, priority);
        }

        public void WriteWorkTime(Port Port, CountersData.CounterTypes eType, int value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Work time uses the minutes-since-on code with the same value-then-port layout and
            // counter choice.
            SendMessage(ValueAndKey(BitConverter.GetBytes(value), PortKey(Port)), (byte)(Counter(HACommands.STATION_PORT_COUNTERS_MINUTES_SINCE_ON, eType) + WRITE), false, true, priority);
        }

        /// <summary>
        /// Work cycles are the heating cycles.
        /// </summary>
        public void ReadWorkCycles(Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Same [port] read on the heating cycles code; the global or partial choice works as
            // it does for plug time.
            SendMessage(PortKey(Port), Counter(HACommands.STATION_PORT_COUNTERS_HEATING_CYCLES, eType), false, true, priority);
        }

        public void WriteWorkCycles(Port Port, CountersData.CounterTypes eType, int value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(ValueAndKey(BitConverter.GetBytes(value), PortKey(Port)), (byte)(Counter(HACommands.STATION_PORT_COUNTERS_HEATING_CYCLES, eType) + WRITE), false, true, priority);
        }

        public void ReadSuctionCycles(Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(PortKey(Port), Counter(HACommands.STATION_PORT_COUNTERS_SUCTION_CYCLES, eType), false, true, priority);
        }

        public void WriteSuctionCycles(Port Port, CountersData.CounterTypes eType, int value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(ValueAndKey(BitConverter.GetBytes(value), PortKey(Port)), (byte)(Counter(HACommands.STATION_PORT_COUNTERS_SUCTION_CYCLES, eType) + WRITE), false, true, priority);
        }
        #endregion

        #region Control mode and robot
        public void ReadConnectStatus(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.STATION_CONTROL_MODE, false, true, priority);
        }

        /// <summary>
        /// ":C" for CONTROL, ":M" for any other mode.
        /// </summary>
        public void WriteConnectStatus(ControlModeConnection mode, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(mode == ControlModeConnection.CONTROL ? ":C" : ":M");
            SendMessage(data, (byte)HACommands.STATION_CONTROL_MODE + WRITE, false, true, priority);
        }

        public void ReadRobotConfiguration(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.ROBOT_INFO, false, true, priority);
        }

        /// <summary>
        /// Same seven bytes as the other stations: speed, data bits as a digit, parity letter, stop
        /// bits, protocol, address as two digits.
        /// </summary>
        public void WriteRobotConfiguration(CRobotData robotData, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[7];
            // Same encoding as in the FE sender; Convert.ToByte throws an OverflowException if the
            // speed does not fit a byte.
            data[0] = Convert.ToByte(robotData.Speed);
            // For example 8 data bits become the digit '8' (0x38).
            data[1] = (byte)(robotData.DataBits + 48);
            if (robotData.Parity == CRobotData.RobotParity.Odd)
                data[2] = (byte)'O';
            else if (robotData.Parity == CRobotData.RobotParity.Even)
                data[2] = (byte)'E';
            else
                data[2] = (byte)'N';
            data[3] = Convert.ToByte(robotData.StopBits);
            data[4] = Convert.ToByte(robotData.Protocol);
            // Address 27 becomes '2' then '7' (0x32 0x37); two digits cover 0 to 99.
            data[5] = Convert.ToByte((robotData.Address / 10) + 48);
            data[6] = Convert.ToByte((robotData.Address % 10) + 48);
            SendMessage(data, (byte)HACommands.ROBOT_INFO + WRITE, false, true, priority);
        }

        public void ReadRobotStatus(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)HACommands.ROBOT_ENABLE_DISABLE, false, true, priority);
        }

        /// <summary>
        /// 'C' for on, 'N' for off.
        /// </summary>
        public void WriteRobotStatus(OnOff status, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Anything other than _ON, including _OFF, sends 'N'.
            SendMessage(new byte[] { status == OnOff._ON ? (byte)'C' : (byte)'N' }, (byte)HACommands.ROBOT_ENABLE_DISABLE + WRITE, false, true, priority);
        }
        #endregion

        #region Payload helpers
        /// <summary>
        /// The Port enum's value as a single byte; the selected-file requests pass Port.NUM_1 here.
        /// </summary>
        private static byte[] PortKey(Port port) => new byte[] { (byte)port };

        /// <summary>
        /// [port, internal tool]; the HA tool codes are the generic ones minus 30 (JT 1, TE 2).
        /// </summary>
        private byte[] ToolKey(int port, CStationTools.GenericStationTools tool) =>
            new byte[] { (byte)port, CStationTools.GetInternalToolFromGeneric(tool, _stationData.Info.StationType, _stationData.Info.Model) };

        /// <summary>
        /// Low 16 bits, little-endian.
        /// </summary>
        private static byte[] Word(int value) => new byte[] { (byte)value, (byte)(value >> 8) };

        /// <summary>
        /// Copies value to the front and key right behind it; callers also use it to join two
        /// values, as the max and min writes do.
        /// </summary>
        private static byte[] ValueAndKey(byte[] value, byte[] key)
        {
            byte[] data = new byte[value.Length + key.Length];
            Array.Copy(value, data, value.Length);
            Array.Copy(key, 0, data, value.Length, key.Length);
            return data;
        }

        /// <summary>
        /// Writes 7 bytes from offset: on/off, then temperature, flow and external temperature,
        /// each as Word's low 16 bits low byte first whatever the host order. Offset 16 fills bytes
        /// 16 to 22, so data must have room through offset + 6.
        /// </summary>
        private static void PutLevel(byte[] data, int offset, OnOff onOff, CTemperature temp, int flow, CTemperature extTemp)
        {
            data[offset] = (byte)onOff;
            Array.Copy(Word(temp.UTI), 0, data, offset + 1, 2);
            Array.Copy(Word(flow), 0, data, offset + 3, 2);
            Array.Copy(Word(extTemp.UTI), 0, data, offset + 5, 2);
        }

        /// <summary>
        /// The cut counts characters before encoding, so "profile_long_name.jpf" becomes
        /// "profile_long"; ASCII then gives one byte per character, at most 12.
        /// </summary>
        private static byte[] FileName(string fileName) =>
            System.Text.Encoding.ASCII.GetBytes(fileName.Length > 12 ? fileName.Substring(0, 12) : fileName);

        /// <summary>
        /// PARTIAL_COUNTER adds 0x10 and every other type adds nothing, so here a type that is
        /// neither global nor partial falls back to the global code, the reverse of the FE sender's
        /// CountersCode.
        /// </summary>
        private static byte Counter(HACommands globalCode, CountersData.CounterTypes eType) =>
            (byte)((byte)globalCode + (eType == CountersData.CounterTypes.PARTIAL_COUNTER ? PARTIAL_COUNTERS_OFFSET : 0));
        #endregion
    }
}
