/*
 * Turns station commands into outgoing frames. Every method builds a small byte payload and picks
 * a one-byte command code. It hands both, with a priority that defaults to Hight, to SendMessage,
 * which is inherited from SendFrame. Per-port commands start the payload with the port byte;
 * tool-specific commands follow it with a tool byte, translated from the generic tool through the
 * station type and model held in _stationData, and value bytes come last. Multi-byte values come
 * from BitConverter, so their byte order follows the machine running the program. Counter writes
 * size their payload from _portData, which, like _stationData, reaches the base class through the
 * constructor.
 */
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;

using System;
using System.Text;

using CounterTypes = LannoTia.Stations.Domain.Ports.CountersData.CounterTypes;

namespace LannoTia.Stations.Application.Frames.Send
{
    /// <summary>
    /// Keeps no fields of its own; the state it reads (_stationData, _portData) belongs to the base
    /// class. Every method returns void, so no reply is handed back from here. Paired read and
    /// write commands sit on adjacent codes with the write one higher, for example 0x31 and 0x32.
    /// </summary>
    internal class SendFrame01_SOLD : SendFrame
    {
        //***************************************************
        //***************************************************
        //***************************************************
        //**        GENERIC
        //***************************************************
        //***************************************************
        //***************************************************

        #region CONSTRUCTOR

        internal SendFrame01_SOLD(StationData stationData, PortData[] portData, StationCom station_Com, byte stationNumDevice) : base(stationData, portData, station_Com, stationNumDevice)
        {
        }

        #endregion CONSTRUCTOR

        //***************************************************
        //***************************************************
        //***************************************************
        //**        INFO PORT
        //***************************************************
        //***************************************************
        //***************************************************

        #region READ DATA PORT

        internal void ReadInfoPort(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The explicit (byte) cast of the Port enum is unchecked by default, so only the low
            // byte of its underlying value is sent. The payload is that one byte.
            byte[] Data = new byte[(1)];
            Data[0] = (byte)Port;
            // Code 0x30 selects the request. Every call in this class passes the two flags after
            // it as false, true; only the code, payload and priority vary between methods.
            SendMessage(Data, 0x30, false, true, priority);
        }

        #endregion READ DATA PORT

        //***************************************************
        //***************************************************
        //***************************************************
        //**        FIX TEMP
        //**
        //***************************************************
        //***************************************************
        //***************************************************

        #region FIX TEMP

        ///<summary>Read Fix temp</summary>
        public void ReadFixTemp(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Two-byte payload: port, then the station-specific tool byte. No value follows
            // because this only asks for the setting.
            byte[] Data = new byte[(2)];
            Data[0] = (byte)Port;
            // GetInternalToolFromGeneric receives the station type and model from
            // _stationData.Info, so the same generic tool can map to a different byte on another
            // station model. _stationData.Info has to be populated before any tool-specific
            // command is built.
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            SendMessage(Data, 0x31, false, true, priority);
        }

        ///<summary>Write Fix temp</summary>
        public void WriteFixTemp(Port Port, CStationTools.GenericStationTools Tool, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Four-byte layout used by every temperature write that names a tool: port, tool, then
            // the two temperature bytes.
            byte[] Data = new byte[(4)];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            // BitConverter.GetBytes returns the value in the machine's byte order, which is
            // little-endian on common hardware. There, a UTI of 350 (0x015E) gives arrtemp[0] =
            // 0x5E and arrtemp[1] = 0x01.
            var arrtemp = BitConverter.GetBytes(temperature.UTI);
            // Only the first two bytes returned by GetBytes are copied, so the temperature travels
            // as 16 bits. If UTI's type is wider, its remaining bytes are not sent.
            Data[2] = arrtemp[0];
            Data[3] = arrtemp[1];
            SendMessage(Data, 0x32, false, true, priority);
        }

        #endregion FIX TEMP

        //***************************************************
        //***************************************************
        //***************************************************
        //**        SELECT TEMP
        //**
        //***************************************************
        //***************************************************
        //***************************************************

        #region SELECT TEMP LEVEL

        ///<summary>Read seletc temp level</summary>
        public void ReadSelectLevelTemp(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(2)];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            SendMessage(Data, 0x33, false, true, priority);
        }

        ///<summary>Write select temp</summary>
        public void WriteSelectLevelTemp(Port Port, CStationTools.GenericStationTools Tool, ToolTemperatureLevels level, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Three-byte payload: port, tool, then the level as a single byte.
            byte[] Data = new byte[(3)];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            // The unchecked cast keeps only the low byte of the ToolTemperatureLevels value.
            Data[2] = (byte)level;
            SendMessage(Data, 0x34, false, true, priority);
        }

        #endregion SELECT TEMP LEVEL

        #region LEVEL TEMP 1

        ///<summary>Read level temp 1</summary>
        public void ReadLevelTemp1(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Same port-and-tool request as ReadFixTemp. Levels 1, 2 and 3 use the read codes
            // 0x35, 0x37 and 0x39, each followed by its write code.
            byte[] Data = new byte[(2)];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            SendMessage(Data, 0x35, false, true, priority);
        }

        ///<summary>Write level temp 1</summary>
        public void WriteLevelTemp1(Port Port, CStationTools.GenericStationTools Tool, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Same four-byte temperature packing as WriteFixTemp; only the code 0x36 differs.
            byte[] Data = new byte[4];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            var arrtemp = BitConverter.GetBytes(temperature.UTI);
            Data[2] = arrtemp[0];
            Data[3] = arrtemp[1];
            SendMessage(Data, 0x36, false, true, priority);
        }

        #endregion LEVEL TEMP 1

        #region LEVEL TEMP 2

        ///<summary>Read level temp 2</summary>
        public void ReadLevelTemp2(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Read request for level 2, code 0x37, payload port and tool.
            byte[] Data = new byte[2];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            SendMessage(Data, 0x37, false, true, priority);
        }

        ///<summary>Write level temp 2</summary>
        public void WriteLevelTemp2(Port Port, CStationTools.GenericStationTools Tool, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Write for level 2 with the shared four-byte temperature layout, code 0x38.
            byte[] Data = new byte[4];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            var arrtemp = BitConverter.GetBytes(temperature.UTI);
            Data[2] = arrtemp[0];
            Data[3] = arrtemp[1];
            SendMessage(Data, 0x38, false, true, priority);
        }

        #endregion LEVEL TEMP 2

        #region LEVEL TEMP 3

        ///<summary>Read level temp 3</summary>
        public void ReadLevelTemp3(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Read request for level 3 on code 0x39.
            byte[] Data = new byte[2];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            SendMessage(Data, 0x39, false, true, priority);
        }

        ///<summary>Write level temp 3</summary>
        public void WriteLevelTemp3(Port Port, CStationTools.GenericStationTools Tool, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Write for level 3 on code 0x3A; bytes 2 and 3 carry the first two bytes of UTI.
            byte[] Data = new byte[4];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            var arrtemp = BitConverter.GetBytes(temperature.UTI);
            Data[2] = arrtemp[0];
            Data[3] = arrtemp[1];
            SendMessage(Data, 0x3A, false, true, priority);
        }

        #endregion LEVEL TEMP 3

        //***************************************************
        //***************************************************
        //***************************************************
        //**        OTROS
        //**
        //***************************************************
        //***************************************************
        //***************************************************

        #region OFFSET SENSE

        ///<summary>Read temp offset</summary>
        public void ReadOffsetThermocouple(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The offset read takes the tool byte too, so the offset is asked for per port and per
            // tool.
            byte[] Data = new byte[(2)];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            SendMessage(Data, 0x3B, false, true, priority);
        }

        ///<summary>Write tempt offset</summary>
        public void WriteOffsetThermocouple(Port Port, CStationTools.GenericStationTools Tool, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The offset write reuses the four-byte temperature layout and goes through the same
            // UTI property as absolute temperatures.
            byte[] Data = new byte[(4)];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            var arrtemp = BitConverter.GetBytes(temperature.UTI);
            Data[2] = arrtemp[0];
            Data[3] = arrtemp[1];
            SendMessage(Data, 0x3C, false, true, priority);
        }

        #endregion OFFSET SENSE

        #region SLEEP FIX DELAY

        ///<summary>Read sleep delay</summary>
        public void ReadSleepDelay(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Read request for the sleep delay, payload port and tool, code 0x40.
            byte[] Data = new byte[(2)];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            SendMessage(Data, 0x40, false, true, priority);
        }

        ///<summary>Write sleep delay</summary>
        public void WriteSleepDelay(Port Port, CStationTools.GenericStationTools Tool, ToolTimeSleep value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(4)];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            // Casting the ToolTimeSleep value to ushort makes GetBytes return exactly two bytes,
            // so nothing is cut off after the cast. The cast itself keeps only the low 16 bits of
            // the enum's underlying value. On little-endian hardware a value of 300 becomes 0x2C,
            // 0x01.
            var arrtemp = BitConverter.GetBytes((ushort)value);
            Data[2] = arrtemp[0];
            Data[3] = arrtemp[1];
            SendMessage(Data, 0x41, false, true, priority);
        }

        #endregion SLEEP FIX DELAY

        #region SLEEP FIX TEMP

        ///<summary>Read sleep temp</summary>
        public void ReadSleepTemp(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sleep temperature read, payload port and tool, code 0x42.
            byte[] Data = new byte[(2)];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            SendMessage(Data, 0x42, false, true, priority);
        }

        ///<summary>Write sleep temp</summary>
        public void WriteSleepTemp(Port Port, CStationTools.GenericStationTools Tool, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(4)];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            // Same two-byte temperature packing as WriteFixTemp, sent with code 0x43.
            var arrtemp = BitConverter.GetBytes(temperature.UTI);
            Data[2] = arrtemp[0];
            Data[3] = arrtemp[1];
            SendMessage(Data, 0x43, false, true, priority);
        }

        #endregion SLEEP FIX TEMP

        #region HIBERNATION DELAY

        ///<summary>Read hibernation delay</summary>
        public void ReadHiberDelay(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Hibernation delay read, payload port and tool, code 0x44.
            byte[] Data = new byte[(2)];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            SendMessage(Data, 0x44, false, true, priority);
        }

        ///<summary>Write hibernation delay</summary>
        public void WriteHiberDelay(Port Port, CStationTools.GenericStationTools Tool, ToolTimeHibernation value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(4)];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            // As in WriteSleepDelay, the ToolTimeHibernation value is narrowed to ushort, so the
            // payload always ends in exactly two value bytes.
            var arrtemp = BitConverter.GetBytes((ushort)value);
            Data[2] = arrtemp[0];
            Data[3] = arrtemp[1];
            SendMessage(Data, 0x45, false, true, priority);
        }

        #endregion Hibernation DELAY

        #region ADJUST TEMP

        ///<summary>Read adjust temp</summary>
        public void ReadAjustTemp(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Adjust read, payload port and tool, code 0x46.
            byte[] Data = new byte[(2)];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            SendMessage(Data, 0x46, false, true, priority);
        }

        ///<summary>Write adjust temp</summary>
        public void WriteAjustTemp(Port Port, CStationTools.GenericStationTools Tool, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(4)];
            Data[0] = (byte)Port;
            Data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            // Adjust write: temperature packed as in WriteFixTemp, code 0x47.
            var arrtemp = BitConverter.GetBytes(temperature.UTI);
            Data[2] = arrtemp[0];
            Data[3] = arrtemp[1];
            SendMessage(Data, 0x47, false, true, priority);
        }

        #endregion ADJUST TEMP

        //***************************************************
        //***************************************************
        //***************************************************
        //**        INFO TOOL PORT
        //***************************************************
        //***************************************************
        //***************************************************

        #region SELECT TEMP

        ///<summary>Read Select temp</summary>
        public void ReadSelectTemp(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Unlike the fix and level commands, the select-temperature pair carries no tool byte;
            // the payload is only the port.
            byte[] Data = new byte[(1)];
            Data[0] = (byte)Port;
            SendMessage(Data, 0x50, false, true, priority);
        }

        ///<summary>Write select temp</summary>
        public void WriteSelectTemp(Port Port, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(3)];
            Data[0] = (byte)Port;
            // With no tool byte, the temperature bytes move to indices 1 and 2, giving a
            // three-byte payload. For example, port byte p and UTI 350 give p, 0x5E, 0x01 on
            // little-endian hardware.
            var arrtemp = BitConverter.GetBytes(temperature.UTI);
            Data[1] = arrtemp[0];
            Data[2] = arrtemp[1];
            SendMessage(Data, 0x51, false, true, priority);
        }

        #endregion SELECT TEMP

        //***************************************************
        //***************************************************
        //***************************************************
        //**        INFO TOOL PORT
        //***************************************************
        //***************************************************
        //***************************************************

        #region READ INFO TOOL PORT

        ///<summary>Read tip temp</summary>
        internal void ReadTipTemp(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The tool-info reads from here to ReadDelayTime all send just the port byte and use
            // consecutive codes 0x52 to 0x59.
            byte[] Data = new byte[(1)];
            Data[0] = (byte)Port;
            SendMessage(Data, 0x52, false, true, priority);
        }

        ///<summary>Read current</summary>
        internal void ReadCurrent(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Same one-byte port request, code 0x53.
            byte[] Data = new byte[(1)];
            Data[0] = (byte)Port;
            SendMessage(Data, 0x53, false, true, priority);
        }

        ///<summary>Read power</summary>
        internal void ReadPower(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(1)];
            Data[0] = (byte)Port;
            SendMessage(Data, 0x54, false, true, priority);
        }

        ///<summary>Read connected tool</summary>
        internal void ReadConnectTool(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(1)];
            Data[0] = (byte)Port;
            SendMessage(Data, 0x55, false, true, priority);
        }

        ///<summary>Read tool error</summary>
        internal void ReadToolError(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(1)];
            Data[0] = (byte)Port;
            SendMessage(Data, 0x56, false, true, priority);
        }

        ///<summary>Read tool status</summary>
        internal void ReadStatusTool(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(1)];
            Data[0] = (byte)Port;
            SendMessage(Data, 0x57, false, true, priority);
        }

        ///<summary>Read MOS temp</summary>
        public void ReadMOSTemp(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // ReadMOSTemp is public while the other reads in this group are internal; the payload
            // is the same single port byte.
            byte[] Data = new byte[(1)];
            Data[0] = (byte)Port;
            SendMessage(Data, 0x58, false, true, priority);
        }

        ///<summary>Read delay time</summary>
        internal void ReadDelayTime(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(1)];
            Data[0] = (byte)Port;
            SendMessage(Data, 0x59, false, true, priority);
        }

        #endregion READ INFO TOOL PORT

        //***************************************************
        //***************************************************
        //***************************************************
        //** REMOTE MODE
        //***************************************************
        //***************************************************
        //***************************************************

        #region REMOTE MODE

        ///<summary>Read remote mode</summary>
        public void ReadRemoteMode(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty payload: this request carries no port, unlike ReadStatusRemoteMode below.
            byte[] Data = new byte[0];
            SendMessage(Data, 0x60, false, true, priority);
        }

        ///<summary>Write remote mode</summary>
        public void WriteRemoteMode(OnOff _OnOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(1)];
            // Convert.ToByte on an enum converts its underlying value through IConvertible. It
            // throws OverflowException when that value is outside 0 to 255, unlike the unchecked
            // (byte) casts used for ports.
            Data[0] = Convert.ToByte(_OnOff);
            SendMessage(Data, 0x61, false, true, priority);
        }

        ///<summary>Read remote mode status</summary>
        public void ReadStatusRemoteMode(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The status read is per port, even though the mode read and write above carry no
            // port.
            byte[] Data = new byte[(1)];
            Data[0] = (byte)Port;
            SendMessage(Data, 0x62, false, true, priority);
        }

        #endregion REMOTE

        //***************************************************
        //***************************************************
        //***************************************************
        //** MODO CONTINUO
        //***************************************************
        //***************************************************
        //***************************************************

        #region CONTINUO

        ///<summary>Read continuous mode</summary>
        public void ReadContiMode(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Station-wide read with an empty payload, code 0x80.
            byte[] Data = new byte[0];
            SendMessage(Data, 0x80, false, true, priority);
        }

        ///<summary>Write continuous mode</summary>
        public void WriteContiMode(byte startContModePorts, CContinuousModeStatus.SpeedContinuousMode startContModeSpeed, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(2)];
            // Speed goes first and the ports byte second, the reverse of the parameter order.
            // startContModePorts is sent as given, with no check against the number of ports.
            Data[0] = Convert.ToByte(startContModeSpeed);
            Data[1] = startContModePorts;
            SendMessage(Data, 0x81, false, true, priority);
        }

        #endregion CONTINUO

        //***************************************************
        //***************************************************
        //***************************************************
        //**        GENERIC
        //***************************************************
        //***************************************************
        //***************************************************

        #region READ INFO STATION

        //****************************************
        //****************************************
        // Read Connect Status
        ///<summary>Read connect status</summary>
        public void ReadConnectStatus(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty payload, code 0x1E.
            byte[] Data = new byte[0];
            SendMessage(Data, 0x1E, false, true, priority);
        }

        ///<summary>Write connect status</summary>
        public void WriteConnectStatus(ControlModeConnection mode, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[1];

            // Only ControlModeConnection.CONTROL yields 67; every other mode value yields 77.
            if (mode == ControlModeConnection.CONTROL)
            {
                Data[0] = 67;
            }
            else
            {
                Data[0] = 77;
            }


            // The payload is always exactly one byte, whichever branch ran.
            SendMessage(Data, 0x1F, false, true, priority);
        }

        //****************************************
        //****************************************
        // Read Temperature unit °C/°F
        ///<summary>Read temperature unit</summary>
        public void ReadTempUnit(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Station-wide read of the unit setting, empty payload.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xA0, false, true, priority);
        }

        ///<summary>Write temperature unit</summary>
        public void WriteTempUnit(CTemperature.TemperatureUnit units, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(1)];
            // Checked conversion of the TemperatureUnit enum: an underlying value outside 0 to 255
            // throws OverflowException instead of being truncated.
            Data[0] = Convert.ToByte(units);
            SendMessage(Data, 0xA1, false, true, priority);
        }

        //****************************************
        //****************************************
        //Read/Write VALOR MAX
        ///<summary>Read VALOR MAX</summary>
        public void ReadMaxTemp(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Same empty-payload request as the other station reads, written inline.
            SendMessage(new byte[0], 0xA2, false, true, priority);
        }

        ///<summary>Write VALOR MAX</summary>
        public void WriteMaxTemp(CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Unlike the port commands, the station-wide maximum has no leading port byte; the
            // payload is just the temperature bytes.
            byte[] Data = BitConverter.GetBytes(temperature.UTI);
            // Array.Resize to 2 keeps the first two bytes and discards the rest, or pads with
            // zeros if fewer came back. A 4-byte value of 450 (0x01C2) on little-endian hardware
            // becomes 0xC2, 0x01.
            Array.Resize(ref Data, 2);
            SendMessage(Data, 0xA3, false, true, priority);
        }

        //****************************************
        //****************************************
        // Read/Write VALOR MIN
        ///<summary>Read VALOR MIN</summary>
        public void ReadMinTemp(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[0];
            SendMessage(Data, 0xA4, false, true, priority);
        }

        ///<summary>Write VALOR MIN</summary>
        public void WriteMinTemp(CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = BitConverter.GetBytes(temperature.UTI);
            // Same two-byte trimming as WriteMaxTemp, so the minimum follows the same 16-bit
            // layout, sent with code 0xA5.
            Array.Resize(ref Data, 2);
            SendMessage(Data, 0xA5, false, true, priority);
        }

        //****************************************
        //****************************************
        // Read/Write N2
        public void ReadN2Mode(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty-payload read, code 0xA6.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xA6, false, true, priority);
        }

        public void WriteN2Mode(OnOff mode, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(1)];
            // One-byte on/off payload, converted with the overflow-checked Convert.ToByte.
            Data[0] = Convert.ToByte(mode);
            SendMessage(Data, 0xA7, false, true, priority);
        }

        //****************************************
        //****************************************
        // Read/Write ACTIVE TEXTO AYUDA
        public void ReadHelpText(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty-payload read, code 0xA8.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xA8, false, true, priority);
        }

        public void WriteHelpText(OnOff help, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(1)];
            // The help flag is sent as one byte via Convert.ToByte.
            Data[0] = Convert.ToByte(help);
            SendMessage(Data, 0xA9, false, true, priority);
        }

        //****************************************
        //****************************************
        // Read/Write POWER LIMIT

        public void ReadPowerLimit(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty-payload read, code 0xAA.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xAA, false, true, priority);
        }

        public void WritePowerLimit(int powerLimit, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // powerLimit is an int, so GetBytes returns four bytes in machine order before they
            // are trimmed.
            byte[] Data = BitConverter.GetBytes(powerLimit);
            // Only two bytes survive. On little-endian hardware, 1200 (0x04B0) goes out as 0xB0,
            // 0x04. 70000 (0x00011170) goes out as 0x70, 0x11 because its upper bytes are dropped,
            // and -1 goes out as 0xFF, 0xFF.
            Array.Resize(ref Data, 2);
            SendMessage(Data, 0xAB, false, true, priority);
        }

        //****************************************
        //****************************************
        // Read/Write PIN

        public void ReadDevicePIN(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty-payload read, code 0xAC.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xAC, false, true, priority);
        }

        public void WriteDevicePIN(string newPIN, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Encoding.UTF8.GetBytes throws ArgumentNullException for a null newPIN. Characters
            // outside ASCII take more than one byte each.
            byte[] Data = Encoding.UTF8.GetBytes(newPIN);
            // The PIN payload is always four bytes: "1234" fits exactly, "12" is padded to '1',
            // '2', 0, 0, and "123456" keeps only "1234". A multi-byte character near the end can
            // be cut partway through.
            Array.Resize(ref Data, 4);
            SendMessage(Data, 0xAD, false, true, priority);
        }

        //****************************************
        //****************************************
        // Read station error
        internal void ReadStationError(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Station error read, empty payload, code 0xAE.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xAE, false, true, priority);
        }

        //****************************************
        //****************************************
        // Read trafo temp
        internal void ReadTrafoTemp(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty-payload read, code 0xAF.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xAF, false, true, priority);
        }

        //****************************************
        //****************************************
        // Reset parameters / device name

        public void ReadResetParam(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends code 0xB0 with an empty payload; only the code distinguishes it from the other
            // station reads.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xB0, false, true, priority);
        }

        public void ReadDeviceName(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty-payload read, code 0xB1.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xB1, false, true, priority);
        }

        public void WriteDeviceName(string stationName, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Unlike the PIN, the name is sent at its full UTF-8 length with no padding or
            // trimming. A null name throws ArgumentNullException.
            byte[] Data = Encoding.UTF8.GetBytes(stationName);
            SendMessage(Data, 0xB2, false, true, priority);
        }

        //****************************************
        //****************************************
        // Read/Write device UID
        internal void ReadDeviceUID(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty-payload read, code 0xB9.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xB9, false, true, priority);
        }

        public void WriteDeviceUID(byte[] Value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The UID payload is capped at 20 bytes: a 25-byte array sends its first 20, shorter
            // arrays are sent whole, and an empty array gives an empty payload. A null Value
            // throws on the Length access.
            int tmpLenght = Value.Length;
            if (tmpLenght > 20)
            {
                tmpLenght = 20;
            }

            byte[] Data = null;
            Data = new byte[tmpLenght];

            // Copying into a fresh array means later changes to the caller's Value do not alter
            // the bytes handed to SendMessage.
            Array.Copy(Value, Data, tmpLenght);

            SendMessage(Data, 0xBA, false, true, priority);
        }

        //****************************************
        //****************************************
        // Activar / desactivar buzzer
        public void ReadBeep(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty-payload read, code 0xB3.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xB3, false, true, priority);
        }

        public void WriteBeep(OnOff beep, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(1)];
            // Beep on/off is sent as one overflow-checked byte, code 0xB4.
            Data[0] = Convert.ToByte(beep);
            SendMessage(Data, 0xB4, false, true, priority);
        }

        //****************************************
        //****************************************
        // Leer temp del MOS
        internal void ReadTempErrorMOS(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty-payload read on code 0xB8; the trafo counterpart below uses 0xB7.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xB8, false, true, priority);
        }

        //****************************************
        //****************************************
        // Leer temp del trafo
        internal void ReadTempErrorTrafo(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty-payload read, code 0xB7.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xB7, false, true, priority);
        }

        //****************************************
        //****************************************
        // Read pin enabled
        public void ReadPINEnabled(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty-payload read, code 0xBD.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xBD, false, true, priority);
        }

        // Write pin enabled
        public void WritePINEnabled(OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(1)];
            // One overflow-checked on/off byte, code 0xBE.
            Data[0] = Convert.ToByte(onOff);
            SendMessage(Data, 0xBE, false, true, priority);
        }

        #endregion READ INFO STATION

        //***************************************************
        //***************************************************
        //***************************************************
        //**        COUNTERS
        //***************************************************
        //***************************************************
        //***************************************************

        #region COUNTERS

        #region PLUG TIMES

        // Read Plug time counters
        public void ReadPlugTime(CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Partial and total counters share one layout; only the code changes, 0xC0-range for
            // the global counters and 0xF0-range for every other CounterTypes value.
            byte[] Data = new byte[0];
            // The code starts at 0x00 and is always overwritten by one of the two branches, so
            // 0x00 is never sent from this method.
            byte CodeOperation = 0x00;
            if (eType == CounterTypes.GLOBAL_COUNTER)
            {
                CodeOperation = 0xC0;
            }
            else
            {
                CodeOperation = 0xF0;
            }

            SendMessage(Data, CodeOperation, false, true, priority);
        }

        // Write Plug time counters
        internal void WritePlugTime(CounterTypes eType, int[] value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = null;
            // One 4-byte slot per port, so the payload length comes from _portData.Length, not
            // from value.Length; with 3 ports it is 12 bytes.
            Data = new byte[_portData.Length * 4];
            // value must have at least as many entries as _portData, otherwise value[i] throws
            // IndexOutOfRangeException. Extra entries are ignored.
            for (int i = 0; i <= _portData.Length - 1; i++)
            {
                // Each int lands at offset 4 times i in machine byte order. With two ports and
                // values {10, 300} on little-endian hardware, the payload is 0A 00 00 00 2C 01 00
                // 00. Convert.ToInt32(4 * i) just returns 4 * i.
                Array.Copy(BitConverter.GetBytes(value[i]), 0, Data, Convert.ToInt32(4 * i), 4);
            }

            byte CodeOperation = 0x00;
            // Write codes are the matching read codes plus one: 0xC1 for global counters, 0xF1 for
            // every other type.
            if (eType == CounterTypes.GLOBAL_COUNTER)
            {
                CodeOperation = 0xC1;
            }
            else
            {
                CodeOperation = 0xF1;
            }

            SendMessage(Data, CodeOperation, false, true, priority);
        }

        #endregion

        #region WORK TIME

        // Read On time counter
        public void ReadWorkTime(CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Same global/other split as ReadPlugTime, giving 0xC2 or 0xF2. In every counter pair,
            // the non-global code is the global one plus 0x30.
            byte[] Data = new byte[0];
            byte CodeOperation = 0x00;
            if (eType == CounterTypes.GLOBAL_COUNTER)
            {
                CodeOperation = 0xC2;
            }
            else
            {
                CodeOperation = 0xF2;
            }

            SendMessage(Data, CodeOperation, false, true, priority);
        }

        // Write On time counters
        internal void WriteWorkTime(CounterTypes eType, int[] values, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = null;
            // Same per-port 4-byte layout as WritePlugTime; values must cover every entry of
            // _portData.
            Data = new byte[_portData.Length * 4];
            for (int i = 0; i <= _portData.Length - 1; i++)
            {
                Array.Copy(BitConverter.GetBytes(values[i]), 0, Data, Convert.ToInt32(4 * i), 4);
            }

            byte CodeOperation = 0x00;
            if (eType == CounterTypes.GLOBAL_COUNTER)
            {
                // 0xC3 for global counters, 0xF3 otherwise.
                CodeOperation = 0xC3;
            }
            else
            {
                CodeOperation = 0xF3;
            }

            SendMessage(Data, CodeOperation, false, true, priority);
        }

        #endregion

        #region SLEEP TIME

        // Read Sleep time counter
        public void ReadSleepTime(CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sleep time counters are read on 0xC4 or 0xF4.
            byte[] Data = new byte[0];
            byte CodeOperation = 0x00;
            if (eType == CounterTypes.GLOBAL_COUNTER)
            {
                CodeOperation = 0xC4;
            }
            else
            {
                CodeOperation = 0xF4;
            }

            SendMessage(Data, CodeOperation, false, true, priority);
        }

        // Write Sleep time counters
        internal void WriteSleepTime(CounterTypes eType, int[] values, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = null;
            // Same per-port layout; the payload length is 4 times _portData.Length.
            Data = new byte[_portData.Length * 4];
            for (int i = 0; i <= _portData.Length - 1; i++)
            {
                Array.Copy(BitConverter.GetBytes(values[i]), 0, Data, Convert.ToInt32(4 * i), 4);
            }

            byte CodeOperation = 0x00;
            if (eType == CounterTypes.GLOBAL_COUNTER)
            {
                // 0xC5 for global, 0xF5 otherwise.
                CodeOperation = 0xC5;
            }
            else
            {
                CodeOperation = 0xF5;
            }

            SendMessage(Data, CodeOperation, false, true, priority);
        }

        #endregion

        #region HIBERNATE TIME

        // Read Hiberante time
        public void ReadHiberTime(CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Hibernation time counters are read on 0xC6 or 0xF6.
            byte[] Data = new byte[0];
            byte CodeOperation = 0x00;
            if (eType == CounterTypes.GLOBAL_COUNTER)
            {
                CodeOperation = 0xC6;
            }
            else
            {
                CodeOperation = 0xF6;
            }

            SendMessage(Data, CodeOperation, false, true, priority);
        }

        // Write Hibernate time counters
        internal void WriteHiberTime(CounterTypes eType, int[] values, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = null;
            // Same per-port layout, sent with 0xC7 or 0xF7.
            Data = new byte[_portData.Length * 4];
            for (int i = 0; i <= _portData.Length - 1; i++)
            {
                Array.Copy(BitConverter.GetBytes(values[i]), 0, Data, Convert.ToInt32(4 * i), 4);
            }

            byte CodeOperation = 0x00;
            if (eType == CounterTypes.GLOBAL_COUNTER)
            {
                CodeOperation = 0xC7;
            }
            else
            {
                CodeOperation = 0xF7;
            }

            SendMessage(Data, CodeOperation, false, true, priority);
        }

        #endregion

        #region IDLE TIME

        // Read Idle time
        public void ReadIdleTime(CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The idle counter is only read here, on 0xC8 or 0xF8.
            byte[] Data = new byte[0];
            byte CodeOperation = 0x00;
            if (eType == CounterTypes.GLOBAL_COUNTER)
            {
                CodeOperation = 0xC8;
            }
            else
            {
                CodeOperation = 0xF8;
            }

            SendMessage(Data, CodeOperation, false, true, priority);
        }

        #endregion
        #region SLEEP CYCLES

        /// <summary>
        /// Sleep cycle counters use the same read shape on 0xCA or 0xFA.
        /// </summary>
        public void ReadSleepCycles(CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[0];
            byte CodeOperation = 0x00;
            if (eType == CounterTypes.GLOBAL_COUNTER)
            {
                CodeOperation = 0xCA;
            }
            else
            {
                CodeOperation = 0xFA;
            }

            SendMessage(Data, CodeOperation, false, true, priority);
        }

        internal void WriteSleepCycles(CounterTypes eType, int[] values, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = null;
            // Same 4-bytes-per-port layout as the time counters, even though these values are
            // cycle counts.
            Data = new byte[_portData.Length * 4];
            for (int i = 0; i <= _portData.Length - 1; i++)
            {
                Array.Copy(BitConverter.GetBytes(values[i]), 0, Data, Convert.ToInt32(4 * i), 4);
            }

            byte CodeOperation = 0x00;
            if (eType == CounterTypes.GLOBAL_COUNTER)
            {
                // 0xCB for global, 0xFB otherwise.
                CodeOperation = 0xCB;
            }
            else
            {
                CodeOperation = 0xFB;
            }

            SendMessage(Data, CodeOperation, false, true, priority);
        }

        #endregion
        #region DESOLD CYCLES

        /// <summary>
        /// Desolder cycle read on 0xCC or 0xFC.
        /// </summary>
        public void ReadDesoldCycles(CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[0];
            byte CodeOperation = 0x00;
            if (eType == CounterTypes.GLOBAL_COUNTER)
            {
                CodeOperation = 0xCC;
            }
            else
            {
                CodeOperation = 0xFC;
            }

            SendMessage(Data, CodeOperation, false, true, priority);
        }

        internal void WriteDesoldCycles(CounterTypes eType, int[] values, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = null;
            // Same per-port layout; values shorter than _portData throws IndexOutOfRangeException.
            Data = new byte[_portData.Length * 4];
            for (int i = 0; i <= _portData.Length - 1; i++)
            {
                Array.Copy(BitConverter.GetBytes(values[i]), 0, Data, Convert.ToInt32(4 * i), 4);
            }

            byte CodeOperation = 0x00;
            if (eType == CounterTypes.GLOBAL_COUNTER)
            {
                // 0xCD for global, 0xFD otherwise.
                CodeOperation = 0xCD;
            }
            else
            {
                CodeOperation = 0xFD;
            }

            SendMessage(Data, CodeOperation, false, true, priority);
        }

        #endregion
        #region WRITE ALL COUNTERS

        // Write All  counters
        public void WriteResetCounters(Port Port, CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Unlike the counter writes above, this one carries only the port byte instead of
            // per-port values.
            byte[] Data = new byte[1];
            Data[0] = (byte)Port;

            // Only PARTIAL_COUNTER assigns a code here; for any other counter type the code stays
            // 0x00 and is sent that way.
            byte CodeOperation = 0x00;
            if (eType == CounterTypes.PARTIAL_COUNTER)
            {
                // 0xFE sits in the partial-counter code range.
                CodeOperation = 0xFE;
            }

            SendMessage(Data, CodeOperation, false, true, priority);
        }

        #endregion

        #endregion

        //***************************************************
        //***************************************************
        //***************************************************
        //**        QST
        //***************************************************
        //***************************************************
        //***************************************************

        #region QST

        //****************************************
        // Read/Write QST MODE

        public void ReadQSTActivate(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty-payload read, code 0xD0.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xD0, false, true, priority);
        }

        public void WriteQSTActivate(OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(1)];
            // One overflow-checked on/off byte, code 0xD1.
            Data[0] = Convert.ToByte(onOff);
            SendMessage(Data, 0xD1, false, true, priority);
        }

        //****************************************
        //****************************************
        // Read/Write STATUS QST

        public void ReadQSTStatus(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty-payload read, code 0xD2.
            byte[] Data = new byte[0];
            SendMessage(Data, 0xD2, false, true, priority);
        }

        public void WriteQSTStatus(OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[(1)];
            // One overflow-checked on/off byte, code 0xD3.
            Data[0] = Convert.ToByte(onOff);
            SendMessage(Data, 0xD3, false, true, priority);
        }

        #endregion QST

        //***************************************************
        //***************************************************
        //***************************************************
        //**        LOCK PORT
        //***************************************************
        //***************************************************
        //***************************************************

        #region LOCK PORT

        //****************************************
        // Lock port

        public void ReadLockPort(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Per-port read. The lowercase 0xd4 is the same value as 0xD4, one below the write
            // code.
            byte[] Data = new byte[1];
            Data[0] = (byte)Port;
            SendMessage(Data, 0xd4, false, true, priority);
        }

        public void WriteLockPort(Port Port, OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] Data = new byte[2];
            Data[0] = (byte)Port;
            // Two-byte payload: port, then the lock state as an overflow-checked byte.
            Data[1] = Convert.ToByte(onOff);
            SendMessage(Data, 0xD5, false, true, priority);
        }

        #endregion LOCK PORT
    }
}
