/*
 * Decodes frames received from a station and turns each one into updates of shared station state
 * or raised events, keyed on the frame's command byte. GetPortAndTool first resolves which port
 * and tool a frame concerns, and ProcessMessage then reads the payload. Depending on the command,
 * ProcessMessage writes into station-wide data (_stationData), per-port data (_portData), the
 * peripherals list, or the continuous-mode queue (_traceList). Other commands only invoke
 * handshake, acknowledgement, flash, file-transfer or change-notification events. Each field
 * update builds a StationEvent naming the station, and where relevant the port, tool or level, and
 * passes it to SetValueAndNotify together with the target field. Any command byte the chain does
 * not list is handed to the abstract ProcessMessageProtocolSpecific for the concrete subclass.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using LannoTia.Stations.Application.ContinuousMode;
using LannoTia.Stations.Application.Features;
using LannoTia.Stations.Application.Uuid;
using LannoTia.Stations.Domain.Assistant;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Peripherals;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.RemoteMode;
using LannoTia.Stations.Domain.Station;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.Thermocouple;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Stations.Application.Events;
using static LannoTia.Stations.Domain.Ports.CStationTools;
using static LannoTia.Stations.Domain.Ports.CToolError;

namespace LannoTia.Stations.Application.Frames.Receive
{
    /// <summary>
    /// Abstract base for one protocol family; a concrete subclass only has to supply
    /// ProcessMessageProtocolSpecific, which receives every command byte that ProcessMessage does
    /// not match itself.
    /// </summary>
    abstract class ReceiveFrame02_SOLD : ReceiveFrame
    {
		/// <summary>
		/// Called from the final else of ProcessMessage with the same arguments it received,
		/// including the port and tool already resolved by GetPortAndTool, so an implementation
		/// never sees any command byte that appears in the chain, even one whose branch is empty.
		/// </summary>
		protected abstract void ProcessMessageProtocolSpecific(uint numstream, byte[] datos, byte command, byte origen, int port, int tool);

		/// <summary>
		/// Hands all shared state straight to ReceiveFrame; this class declares no fields and works
		/// only through the inherited _stationData, _portData, _traceList and _StationNumDevice.
		/// </summary>
		internal ReceiveFrame02_SOLD(StationData stationData, ExternalTC[] externalTcData, PortData[] portData, ContinuousModeQueues traceList, StationCom station_Com, byte stationNumDevice)
            : base(stationData, externalTcData, portData, traceList, station_Com, stationNumDevice)
        {
        }

        /// <summary>
        /// Resolves port and tool from the frame's data length: one byte carries only the port, two
        /// bytes carry port and an internal tool code. Example: Data {2, t} gives port 2 and the
        /// index SearchToolArray returns for the generic tool that t maps to.
        /// </summary>
        protected override (int port, int tool) GetPortAndTool(StationFrame messageInt)
        {
            int port = 0;
            int tool = 0;

            // A payload of zero bytes or of three or more bytes matches neither case, so both
            // indices stay at 0 rather than signalling an error.
            if (messageInt.Data.Length == 1)
            {
                port = messageInt.Data[0];
            }
            else if (messageInt.Data.Length == 2)
            {
                port = messageInt.Data[0];
                // The second byte is an internal tool code; it is first turned into a generic tool
                // using the station's type and model, so Info must already hold those before
                // tool-specific frames are decoded.
                tool = SearchToolArray(CStationTools.GetGenericToolFromInternal(messageInt.Data[1], _stationData.Info.StationType, _stationData.Info.Model));
            }
            return (port, tool);
        }
		/// <summary>
		/// Returns true for exactly the twelve command bytes listed (handshake, NACK,
		/// identification, the continuous-mode trio, remote-mode status and the file commands 0x93
		/// to 0x97) and false for every other byte.
		/// </summary>
		protected override bool MessageWithoutRequest(byte command)
        {
            switch (command)
            {
                case 0x00:
                case 0x15:
                case 0x82:
                case 0x80:
                case 0x81:
                case 0x21:
                case 0x61:
                case 0x96:
                case 0x97:
                case 0x93:
                case 0x94:
                case 0x95:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Decodes one received frame with a single if/else chain on the command byte. Most
        /// branches compare the payload length with a fixed size and return without touching any
        /// state when it differs. They then read fields with BitConverter in host byte order, build
        /// a StationEvent, and store each value through SetValueAndNotify. Branches with an empty
        /// body, such as 0x04 or 0x16, accept the command and deliberately do nothing. Because they
        /// match, those bytes are not forwarded to the subclass.
        /// </summary>
        protected override void ProcessMessage(uint numstream, byte[] datos, byte command, byte origen, int port, int tool)
        {
            if (command == 0x00)
            {
                // A handshake carries no payload worth reading; subscribers are only told that the
                // station answered.
                HandshakeEvent?.Invoke();
            }
            else if (command == 0x04)
            {
            }
            else if (command == 0x06)
            {
                // numstream identifies which transaction the station acknowledged, so listeners
                // can match it to the request they sent.
                EndedTransactionEvent?.Invoke(numstream);
            }
            else if (command == 0x15)
            {
                // In a NACK, byte 1 names the refused command; a payload of one byte or none
                // counts as command 0 and ends in the generic NACKTransactionEvent. Example: {x,
                // 0x93} raises StartWritingFileEvent(false) instead of a generic NACK. For a
                // refused 0x94 the block number is read as an Int32 from offset 0, so four bytes
                // are required.
                byte nackCommand = datos.Length > 1 ? datos[1] : (byte)0;
                if (nackCommand == 0x90)
                    StartReadingFileEvent?.Invoke(false, 0);
                else if (nackCommand == 0x93)
                    StartWritingFileEvent?.Invoke(false);
                else if (nackCommand == 0x94 && datos.Length >= 4)
                    BlockWritingFileEvent?.Invoke(BitConverter.ToInt32(datos, 0), false);
                else if (nackCommand == 0x98)
                    DeletedFileNameEvent?.Invoke(false);
                else
                    NACKTransactionEvent?.Invoke(numstream);
            }
            else if (command == 0x16)
            {

            }
            else if (command == 0x1E)
            {
                // The UUID is derived from the whole payload and becomes the StationId of every
                // StationEvent created afterwards; events built before this frame arrives carry
                // whatever value Info.UUID held then.
                UuidGenerator uuid = new UuidGenerator(datos);
                _stationData.Info.UUID = uuid.UID;
            }
            else if (command == 0x1F)
            {
            }
            else if (command == 0x20)
            {
            }
            else if (command == 0x21)
            {
                // Identification frame: an empty payload is ignored.
                if (datos.Length == 0)
                {
                    return;
                }
                // The payload is UTF-8 text of the form protocol:model:software:hardware; fewer
                // than four colon-separated parts drops the frame, and any parts beyond the fourth
                // are ignored.
                string data = Encoding.UTF8.GetString(datos);
                string[] dataPart = data.Split(':');
                if (dataPart.Length < 4)
                {
                    return;
                }

                string protocol = dataPart[0];
                string modelFull = dataPart[1];
                // The model part is split on underscores into name, type and version. Example:
                // "AB_CD_3" gives model "AB", type "CD", version 3. "AB" alone gives type "" and
                // version -1. A non-numeric third part also leaves -1.
                string[] modelParts = modelFull.Split('_');
                string model = modelParts[0];
                string modelType = "";
                if (modelParts.Length > 1)
                {
                    modelType = modelParts[1];
                }
                int modelVersion = -1;
                if (modelParts.Length > 2)
                {
                    int versionNumber = 0;
                    bool TryParseSuccess = Int32.TryParse(modelParts[2], out versionNumber);
                    if (TryParseSuccess)
                        modelVersion = versionNumber;
                }
                string version_Soft = dataPart[2];
                string version_Hard = dataPart[3];

                // A frame from this station's own device address overwrites the stored identity.
                // The software version is taken from it only when the features flag says the
                // version does not come from the secondary firmware.
                if (origen == _StationNumDevice)
                {
                    _stationData.Info.Protocol = protocol;
                    _stationData.Info.Model = model;
                    _stationData.Info.ModelType = modelType;
                    _stationData.Info.ModelVersion = modelVersion;
                    if (!_stationData.Info.Features.SoftwareVersionFromSecondaryMicro)
                    {
                        _stationData.Info.Version_Software = version_Soft;
                    }
                    _stationData.Info.Version_Hardware = version_Hard;
                }
                // A frame from address 0 only refines the feature flags: ModelParser re-parses the
                // full model string and SetModelSecondaryFirmware updates Features by ref. The
                // flag tested just below is therefore the one just computed. If _StationNumDevice
                // is itself 0, both blocks run in order on the same frame.
                if (origen == 0)
                {
                    ModelParser parser = new ModelParser(modelFull);
                    FeaturesInitializer.SetModelSecondaryFirmware(ref (_stationData.Info.Features), parser.Model, parser.ModelType, parser.ModelVersion);
                    if (_stationData.Info.Features.SoftwareVersionFromSecondaryMicro)
                    {
                        _stationData.Info.Version_Software = version_Soft;
                    }
                }
            }
            else if (command == 0x22)
            {
                // Commands 0x22 to 0x25 only report completion of a flash programming step; their
                // payload is not read.
                ClearingFlashFinishedEvent?.Invoke();
            }
            else if (command == 0x23)
            {
                AddressMemoryFlashFinishedEvent?.Invoke();
            }
            else if (command == 0x24)
            {
                DataMemoryFlashFinishedEvent?.Invoke();
            }
            else if (command == 0x25)
            {
                EndProgFinishedEvent?.Invoke();
            }
            else if (command == 0x30)
            {
                // Tool status frame of 12 or 14 bytes. Byte 0 is the internal tool code, byte 1
                // the tool error, bytes 2-3 the actual temperature, bytes 6-7 power per mil, byte
                // 10 mode flags and, in the 14-byte form, byte 11 change flags. Bytes 4, 5, 8 and
                // 9 are not read.
                if (datos.Length != 12 && datos.Length != 14)
                    return;

                // One event object is reused for the whole frame; its Events list is cleared
                // before each field, so each SetValueAndNotify call carries only the key of the
                // field it updates.
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                // The connected tool is converted with the station's type and model, like the tool
                // byte in GetPortAndTool, and is reported as its byte value.
                GenericStationTools connectedTool = CStationTools.GetGenericToolFromInternal(datos[0], _stationData.Info.StationType, _stationData.Info.Model);
                e.Events.Add(("connected_tool", (int)(byte)connectedTool));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolStatus.ConnectedTool), connectedTool, e);

                ToolError tool_error = (ToolError)datos[1];
                e.Events.Clear(); e.Events.Add(("tool_error", (int)(byte)tool_error));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolStatus.ToolError), tool_error, e);
                // Actual temperature and power are assigned directly rather than through
                // SetValueAndNotify, so no event is built for them in this frame.
                _portData[port].ToolStatus.ActualTemp.UTI = BitConverter.ToUInt16(datos, 2);
                _portData[port].ToolStatus.Power_x_Mil = BitConverter.ToUInt16(datos, 6);

                // Byte 10 holds one flag per bit: bit 0 stand, bit 1 sleep, bit 2 hibernation, bit
                // 3 extractor, bit 4 desoldering, and bit 5 port disable. Each isolated bit, 0 or
                // 1, is cast to OnOff. Example: 0x09 sets stand and extractor on and the other
                // three off.
                OnOff extractor_OnOff = (OnOff)((datos[10] & 0x08) >> 3);
                e.Events.Clear(); e.Events.Add(("extractor", (extractor_OnOff == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolStatus.Extractor_OnOff), extractor_OnOff, e);

                OnOff hiber = (OnOff)((datos[10] & 0x04) >> 2);
                e.Events.Clear(); e.Events.Add(("hibernation", (hiber == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolStatus.Hiber_OnOff), hiber, e);

                OnOff sleep = (OnOff)((datos[10] & 0x02) >> 1);
                e.Events.Clear(); e.Events.Add(("sleep", (sleep == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolStatus.Sleep_OnOff), sleep, e);

                OnOff stand = (OnOff)((datos[10] & 0x01));
                e.Events.Clear(); e.Events.Add(("stand", (stand == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolStatus.Stand_OnOff), stand, e);

                // Branch 0x5A reads these stored stand, sleep, hibernation, desoldering and
                // extractor values, so its result depends on the latest 0x30 frame for the port.
                OnOff desold = (OnOff)((datos[10] & 0x10) >> 4); ;
                e.Events.Clear(); e.Events.Add(("desold", (desold == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolStatus.Desold_OnOff), desold, e);

                // Bit 5 is only interpreted on stations with the QST feature; elsewhere
                // EnabledPort is left to command 0x88.
                if (_stationData.Info.Features.QST)
                {
                    // Bit 5 is inverted: a clear bit means the port is enabled. Example: 0x20
                    // marks the port disabled.
                    OnOff qst_ch = ((datos[10] & 0x20) >> 5) == 0 ? OnOff._ON : OnOff._OFF; ;
                    e.Events.Clear(); e.Events.Add(("enabled", (qst_ch == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolStatus.EnabledPort), qst_ch, e);
                }

                // Receiving the 14-byte form marks the station as one that reports change flags.
                // Byte 11 bits 0 and 1 signal the selected temperature and station parameters,
                // bits 2-5 parameters of tools 0-3, and bit 7 counters; bit 6 is not checked.
                // Example: 0x84 raises Changed_ToolParamEvent(0) and Changed_CountersEvent.
                if (datos.Length == 14)
                {
                    _stationData.Info.Features.ChangesStatusInformation = true;
                    if ((datos[11] & 0x01) > 0)
                    {
                        Changed_SelectedTemperatureEvent?.Invoke();
                    }
                    if ((datos[11] & 0x02) > 0)
                    {
                        Changed_StationParametersEvent?.Invoke();
                    }
                    if ((datos[11] & 0x04) > 0)
                    {
                        Changed_ToolParamEvent?.Invoke(0);
                    }
                    if ((datos[11] & 0x08) > 0)
                    {
                        Changed_ToolParamEvent?.Invoke(1);
                    }
                    if ((datos[11] & 0x10) > 0)
                    {
                        Changed_ToolParamEvent?.Invoke(2);
                    }
                    if ((datos[11] & 0x20) > 0)
                    {
                        Changed_ToolParamEvent?.Invoke(3);
                    }
                    if ((datos[11] & 0x80) > 0)
                    {
                        Changed_CountersEvent?.Invoke();
                    }
                }
            }
            else if (command == 0x33)
            {
                // Temperature levels of one port and tool, exactly 13 bytes. Byte 0 says whether
                // levels are on and byte 1 which level is selected. Then come three 3-byte groups
                // at offsets 2, 5 and 8, each an on/off byte followed by a UInt16 temperature.
                if (datos.Length != 13)
                    return;

                // Tool settings are indexed by the tool that GetPortAndTool resolved. StationLevel
                // is set before each group, so the level events carry 0, 1 and 2 in that order.
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool };

                OnOff levels_on = (OnOff)datos[0];
                e.Events.Add(("levels_on", (levels_on == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].Levels.LevelsOnOff), levels_on, e);

                ToolTemperatureLevels levels_temp_select = (ToolTemperatureLevels)datos[1];
                e.Events.Clear(); e.Events.Add(("levels_temp_select", (int)(byte)levels_temp_select));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].Levels.LevelsTempSelect), levels_temp_select, e);

                // Nivel 1
                e.StationLevel = 0;
                OnOff levels_temp_on = (OnOff)datos[2];
                e.Events.Clear(); e.Events.Add(("level_on", (levels_temp_on == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].Levels.LevelsTempOnOff[0]), levels_temp_on, e);

                // The raw UInt16 is passed to CTemperature as its UTI value; the event reports
                // that same UTI value.
                CTemperature levels_temp = new CTemperature((int)BitConverter.ToUInt16(datos, 3));
                e.Events.Clear(); e.Events.Add(("level_temp", levels_temp.UTI));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].Levels.LevelsTemp[0]), levels_temp, e);

                // Nivel 2
                e.StationLevel = 1;
                OnOff levels_temp_on2 = (OnOff)datos[5];
                e.Events.Clear(); e.Events.Add(("level_on", (levels_temp_on2 == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].Levels.LevelsTempOnOff[1]), levels_temp_on2, e);

                CTemperature levels_temp2 = new CTemperature((int)BitConverter.ToUInt16(datos, 6));
                e.Events.Clear(); e.Events.Add(("level_temp", levels_temp2.UTI));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].Levels.LevelsTemp[1]), levels_temp2, e);

                // Nivel 3
                e.StationLevel = 2;
                OnOff levels_temp_on3 = (OnOff)datos[8];
                e.Events.Clear(); e.Events.Add(("level_on", (levels_temp_on3 == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].Levels.LevelsTempOnOff[2]), levels_temp_on3, e);

                CTemperature levels_temp3 = new CTemperature((int)BitConverter.ToUInt16(datos, 9));
                e.Events.Clear(); e.Events.Add(("level_temp", levels_temp3.UTI));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].Levels.LevelsTemp[2]), levels_temp3, e);
            }
            else if (command == 0x34)
            {

            }
            else if (command == 0x35)
            {
                // Profile mode frame of exactly 3 bytes; only byte 0 is read, and only the value 1
                // means on, so any other value is stored as off.
                if (datos.Length != 3)
                {
                    return;
                }

                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool };
                OnOff profile = (datos[0] == 1) ? OnOff._ON : OnOff._OFF;
                e.Events.Add(("profile_mode_on", (profile == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].ProfileMode, profile, e);
            }
            else if (command == 0x36)
            {

            }
            else if (command == 0x40)
            {
                // Sleep delay, exactly 4 bytes. Byte 0 equal to 0xFF means disabled: only
                // SleepTimeOnOff is set off and SleepTime keeps its previous value. Otherwise byte
                // 0 is the ToolTimeSleep value and byte 1 the on/off flag. Bytes 2-3 are not read.
                if (datos.Length != 4)
                {
                    return;
                }

                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool };
                if (datos[0] == 0xFF)
                {
                    OnOff sleeptimew = OnOff._OFF;
                    e.Events.Add(("sleep_delay_on", (sleeptimew == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].SleepTimeOnOff), sleeptimew, e);
                }
                else
                {
                    ToolTimeSleep sleeptime = (ToolTimeSleep)datos[0];
                    // The enum is widened through UInt16 to int so the event carries its numeric
                    // value.
                    e.Events.Add(("sleep_delay_time", (int)(UInt16)sleeptime));
                    SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].SleepTime), sleeptime, e);

                    OnOff sleeptimeow = (OnOff)datos[1];
                    e.Events.Clear(); e.Events.Add(("sleep_delay_on", (sleeptimeow == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].SleepTimeOnOff), sleeptimeow, e);
                }
            }
            else if (command == 0x41)
            {
            }
            else if (command == 0x42)
            {
                // Sleep temperature, 4 bytes; only the first two are read, as an unsigned
                // temperature for the resolved port and tool.
                if (datos.Length != 4)
                {
                    return;
                }
                CTemperature temp = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool };
                e.Events.Add(("sleep_delay_temp", temp.UTI));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].SleepTemp), temp, e);
            }
            else if (command == 0x43)
            {

            }
            else if (command == 0x44)
            {
                // Hibernation delay follows the same rules as the sleep delay: 0xFF in byte 0 only
                // switches HiberTimeOnOff off; any other value sets the time and then the on/off
                // flag from byte 1.
                if (datos.Length != 4)
                {
                    return;
                }

                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool };
                if (datos[0] == 0xFF)
                {
                    OnOff hibertimew = OnOff._OFF;
                    e.Events.Add(("hibernation_delay_on", (hibertimew == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].HiberTimeOnOff), hibertimew, e);
                }
                else
                {
                    ToolTimeHibernation hibertime = (ToolTimeHibernation)datos[0];
                    e.Events.Add(("hibernation_delay_time", (int)(UInt16)hibertime));
                    SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].HiberTime), hibertime, e);

                    OnOff hibertimeow = (OnOff)datos[1];
                    e.Events.Clear(); e.Events.Add(("hibernation_delay_on", (hibertimeow == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].HiberTimeOnOff), hibertimeow, e);
                }
            }
            else if (command == 0x45)
            {

            }
            else if (command == 0x46)
            {
                if (datos.Length != 4)
                {
                    return;
                }

                // Unlike the other temperatures, the adjustment is read as signed Int16, so
                // offsets below zero survive. Example: bytes {0xF6, 0xFF} give -10 on a
                // little-endian host.
                CTemperature temp = new CTemperature((int)BitConverter.ToInt16(datos, 0));
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool };
                e.Events.Add(("adjust_temp", temp.UTI));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolSettings[tool].AdjustTemp), temp, e);
            }
            else if (command == 0x47)
            {

            }
            else if (command == 0x50)
            {
                // Selected temperature, 3 bytes with the value in the first two; it is stored per
                // port, so the event names no tool.
                if (datos.Length != 3)
                {
                    return;
                }

                CTemperature temp = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };
                e.Events.Add(("selected_temp", temp.UTI));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolStatus.SelectedTemp), temp, e);
            }
            else if (command == 0x51)
            {

            }
            else if (command == 0x53)
            {

            }
            else if (command == 0x58)
            {

            }
            else if (command == 0x59)
            {
                // Power transistor temperature of the port, same 3-byte layout as the selected
                // temperature.
                if (datos.Length != 3)
                {
                    return;
                }

                CTemperature temp = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };
                e.Events.Add(("mos_temp", temp.UTI));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolStatus.Temp_MOS), temp, e);
            }
            else if (command == 0x5A)
            {
                // Time left before sleep or hibernation, exactly 4 bytes: bytes 0-1 the time, byte
                // 2 the mode that will follow, byte 3 not read.
                if (datos.Length != 4)
                {
                    return;
                }

                int time = BitConverter.ToUInt16(datos, 0);

                ToolFutureMode future = (ToolFutureMode)datos[2];
                // 0xFFFF is treated as no countdown.
                if (time == 0xFFFF)
                {
                    time = 0;
                }
                // The countdown is also reported as 0 while the port is in stand, sleep,
                // hibernation or desoldering, or while its stored extractor flag is off. Example:
                // time 120 with stand on becomes 0.
                if (_portData[port].ToolStatus.Stand_OnOff == OnOff._ON || _portData[port].ToolStatus.Sleep_OnOff == OnOff._ON || _portData[port].ToolStatus.Hiber_OnOff == OnOff._ON || _portData[port].ToolStatus.Desold_OnOff == OnOff._ON || _portData[port].ToolStatus.Extractor_OnOff == OnOff._OFF)
                {
                    time = 0;
                }
                // A zero time always clears the future mode, so the two stored fields never show a
                // pending mode without a countdown.
                if (time == 0)
                {
                    future = ToolFutureMode.NoFutureMode;
                }
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };
                e.Events.Add(("time_to_sleep_hibern", time));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolStatus.TimeToSleepHibern), time, e);
                e.Events.Clear(); e.Events.Add(("future_mode", (int)(byte)future));
                SetValueFromStation.SetValueAndNotify(ref (_portData[port].ToolStatus.FutureMode_Tool), future, e);
            }
            else if (command == 0x60)
            {
                if (datos.Length != 1)
                {
                    return;
                }

                // Remote mode is a station-wide setting, so the event carries no port.
                OnOff remotemodeOnOff = (OnOff)datos[0];
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("remote_mode", (remotemodeOnOff == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Status.RemoteMode, remotemodeOnOff, e);
            }
            else if (command == 0x61)
            {
                // Remote-mode status frame of 2 bytes; only byte 1 is used and is passed on as a
                // RemoteModeStatus.
                if (datos.Length != 2)
                {
                    return;
                }
                RemoteModeStatusEvent?.Invoke((RemoteModeStatus)datos[1]);
            }
            else if (command == 0x81)
            {

            }
            else if (command == 0x80)
            {
                // Continuous-mode configuration of 2 or 3 bytes: byte 0 is the speed and byte 1
                // the port bitmap; a third byte is accepted but not read. Frames from other device
                // addresses pass the length check but change nothing.
                if ((datos.Length != 2) && (datos.Length != 3))
                {
                    return;
                }

                if (origen == _StationNumDevice)
                {
                    // This stored port selection decides how branch 0x82 splits later sample
                    // frames, so the configuration must arrive before samples can be decoded.
                    _stationData.Status.ContinuousModeStatus.speed = (CContinuousModeStatus.SpeedContinuousMode)datos[0];
                    _stationData.Status.ContinuousModeStatus.SetPortsFromByte(datos[1]);
                }

            }
            else if (command == 0x82)
            {
                // Continuous-mode sample, only accepted from this station's own device address.
                // The payload must be one sequence byte plus 10 bytes per port selected in the
                // stored configuration, in order port 1 to port 4; any other length is silently
                // dropped.
                if (origen == _StationNumDevice)
                {
                    int portSelected = _stationData.Status.ContinuousModeStatus.PortCount();
                    // port2send is sized by PortCount and filled by the loop below with the
                    // indices of the port flags that are set.
                    Port[] port2send = new Port[portSelected];
                    bool[] portData = new bool[] { _stationData.Status.ContinuousModeStatus.port1, _stationData.Status.ContinuousModeStatus.port2, _stationData.Status.ContinuousModeStatus.port3, _stationData.Status.ContinuousModeStatus.port4 };
                    int NumDatos = 0;
                    int j = 0;
                    int k = 0;

                    // Each set flag adds 10 expected bytes and records its port index. Example:
                    // ports 1 and 3 selected gives port2send {0, 2} and an expected length of 21.
                    for (j = 0; j < 4; j++)
                    {
                        if (portData[j])
                        {
                            NumDatos += 10;
                            port2send[k] = (Port)j;
                            k++;
                        }
                    }

                    if (datos.Length == (NumDatos + 1))
                    {
                        // machine and mac refer to the same object; the per-port entries are
                        // created up front so the decoding loop can cast each one back.
                        ContinuousModeData machine = new ContinuousModeData();
                        machine.data = new ContinuousModePortData_SOLD[portSelected];
                        ContinuousModeData mac = machine;

                        for (int i = 0; i < portSelected; i++)
                        {
                            mac.data[i] = new ContinuousModePortData_SOLD();
                        }

                        for (int i = 0; i < portSelected; i++)
                        {
                            ContinuousModePortData_SOLD data = (ContinuousModePortData_SOLD)mac.data[i];

                            int size = 10;
                            data.port = port2send[i];
                            // The block of the i-th selected port starts at 1 + 10i: bytes 0-3
                            // hold two temperature words, bytes 4-7 two power words, and byte 8
                            // the status flags. Byte 9 is not read.
                            int Dato = 1 + (i * size);
                            if (Dato < datos.Length)
                            {
                                // Words here are assembled by hand, low byte first, regardless of
                                // host byte order. Example: bytes 0x2C, 0x01 give 300.
                                int temp_l = datos[Dato + 1] * 256 + datos[Dato + 0];
                                int temp_h = datos[Dato + 3] * 256 + datos[Dato + 2];

                                // For HT and PA tools, the port's connected tool as stored from
                                // the latest 0x30 frame, the two readings are averaged with
                                // integer division; other tools use only the first. Example: 300
                                // and 311 give 305.
                                if (_portData[(int)data.port].ToolStatus.ConnectedTool == GenericStationTools.HT || _portData[(int)data.port].ToolStatus.ConnectedTool == GenericStationTools.PA)
                                {
                                    data.temperature = new CTemperature((temp_l + temp_h) / 2);
                                }
                                else
                                {
                                    data.temperature = new CTemperature(temp_l);
                                }


                                Dato = 1 + (i * size) + 4;
                                temp_l = datos[Dato + 1] * 256 + datos[Dato + 0];
                                temp_h = datos[Dato + 3] * 256 + datos[Dato + 2];
                                // Power uses the same per-tool rule as temperature: averaged for
                                // HT and PA, first word only otherwise.
                                if (_portData[(int)data.port].ToolStatus.ConnectedTool == GenericStationTools.HT || _portData[(int)data.port].ToolStatus.ConnectedTool == GenericStationTools.PA)
                                {
                                    data.power = (temp_l + temp_h) / 2;
                                }
                                else
                                {
                                    data.power = temp_l;
                                }
                                Dato = 1 + (i * size) + 4 + 4;
                                // The status is the first set bit in this order: stand (0x01),
                                // sleep (0x02), hibernation (0x04), extractor (0x08), then 0x20,
                                // which also reports stand. Example: 0x06 gives SLEEP, because
                                // sleep is tested before hibernation.
                                if ((datos[Dato] & 0x01) > 0)
                                {
                                    data.status = ToolStatus_SOLD.STAND;
                                }
                                else if ((datos[Dato] & 0x02) > 0)
                                {
                                    data.status = ToolStatus_SOLD.SLEEP;
                                }
                                else if ((datos[Dato] & 0x04) > 0)
                                {
                                    data.status = ToolStatus_SOLD.HIBERNATION;
                                }
                                else if ((datos[Dato] & 0x08) > 0)
                                {
                                    data.status = ToolStatus_SOLD.EXTRACTOR;
                                }
                                else if ((datos[Dato] & 0x20) > 0)
                                {
                                    data.status = ToolStatus_SOLD.STAND;
                                }
                                else
                                {
                                    data.status = ToolStatus_SOLD.NONE;
                                }

                                // Desoldering (0x10), soldering (0x40) and calibrating (0x80) are
                                // independent flags beside the status. portEnabled is copied from
                                // the port's stored state, not read from this frame.
                                data.desoldering = (datos[Dato] & 0x10) > 0 ? OnOff._ON : OnOff._OFF;
                                data.soldering = (datos[Dato] & 0x40) > 0 ? OnOff._ON : OnOff._OFF;
                                data.calibrating = (datos[Dato] & 0x80) > 0 ? OnOff._ON : OnOff._OFF;
                                data.portEnabled = _portData[(int)data.port].ToolStatus.EnabledPort;
                            }
                        }

                        // The sequence number comes from byte 0 and is set once all port entries
                        // are filled, just before the whole record is queued on the
                        // continuous-mode trace list.
                        mac.sequence = datos[0];

                        _traceList.AddData(mac);
                    }
                }
            }
            else if (command == 0x88)
            {
                // Port enable frame of exactly 2 bytes; byte 1 is not read.
                if (datos.Length != 2)
                {
                    return;
                }
                // Unlike most branches, this one checks the resolved port index against the port
                // array before using it.
                if (port < 0 || port >= _portData.Length)
                {
                    return;
                }

                // The encoding is inverted: zero means enabled, and any other value means
                // disabled.
                OnOff EN_DIS = (datos[0] == 0) ? OnOff._ON : OnOff._OFF;
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };
                e.Events.Add(("enabled", (EN_DIS == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.EnabledPort, EN_DIS, e);
            }
            else if (command == 0x89)
            {
            }
            else if (command == 0x8A)
            {
                // Soldering assistant settings, exactly 7 bytes. Byte 0 is the status, where 0x01
                // or 0x31 (the digit 1 as a raw byte or in ASCII) means on. Bytes 1-2 hold the
                // signed warning threshold and bytes 3-4 the error threshold; bytes 5-6 are not
                // read.
                if (datos.Length != 7)
                {
                    return;
                }
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                OnOff status = datos[0] == 0x01 || datos[0] == 0x31 ? OnOff._ON : OnOff._OFF;
                e.Events.Add(("assistant", (status == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.AssistantStatus, status, e);

                int warningThreshold = BitConverter.ToInt16(datos, 1);
                e.Events.Clear(); e.Events.Add(("assistant_warning_threshold", warningThreshold));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.AssistantWarningThreshold, warningThreshold, e);

                int errorThreshold = BitConverter.ToInt16(datos, 3);
                e.Events.Clear(); e.Events.Add(("assistant_error_threshold", errorThreshold));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.AssistantErrorThreshold, errorThreshold, e);
            }
            else if (command == 0x8B)
            {

            }
            else if (command == 0x8C)
            {
                // Result of the last soldering, exactly 7 bytes: similarity, duration in tenths of
                // a second and energy as signed Int16 at offsets 0, 2 and 4; byte 6 is not read.
                if (datos.Length != 7)
                {
                    return;
                }

                int similarity = BitConverter.ToInt16(datos, 0);
                int tenthsOfSecondSoldering = BitConverter.ToInt16(datos, 2);
                int energy = BitConverter.ToInt16(datos, 4);

                // The three values are written into the SolderingResult taken from the port
                // status, and the event is built from that same variable.
                SolderingResult solderingResult = _portData[port].ToolStatus.SolderingResult;
                solderingResult.Energy = energy;
                solderingResult.Similarity = similarity;
                solderingResult.TenthsOfSecondSoldering = tenthsOfSecondSoldering;

                // This event bundles four keys, with soldering reported as false. It is sent
                // straight to StationMessageMonitor rather than through SetValueAndNotify.
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };
                e.Events.Add(("soldering", false));
                e.Events.Add(("tenths_of_second_soldering", solderingResult.TenthsOfSecondSoldering));
                e.Events.Add(("last_soldering_energy", solderingResult.Energy));
                e.Events.Add(("last_soldering_similarity", solderingResult.Similarity));
                StationMessageMonitor.GetInstance().Send(e);
            }
            else if (command == 0x90)
            {
                // Accepted file-read request: byte 0 is skipped and the Int32 at offset 1 is
                // passed on with success true.
                if (datos.Length < 5)
                {
                    return;
                }
                StartReadingFileEvent?.Invoke(true, BitConverter.ToInt32(datos, 1));
            }
            else if (command == 0x91)
            {
                // File block: the first four bytes are the block number and everything after them
                // is the block's content. A frame of exactly four bytes delivers an empty block.
                if (datos.Length < 4)
                {
                    return;
                }
                // The content is copied into its own array so subscribers receive only the data
                // bytes, without the block number.
                byte[] data = new byte[datos.Length - 4];
                System.Array.Copy(datos, 4, data, 0, data.Length);
                BlockReadingFileEvent?.Invoke(BitConverter.ToInt32(datos, 0), data);
            }
            else if (command == 0x92)
            {
                EndReadingFileEvent?.Invoke();
            }
            else if (command == 0x93)
            {
                // An accepted write start carries no payload worth reading; the matching refusal
                // is reported from the NACK branch as StartWritingFileEvent(false).
                StartWritingFileEvent?.Invoke(true);
            }
            else if (command == 0x94)
            {
                // Acknowledged write block: the Int32 at offset 0 identifies the block that was
                // stored.
                if (datos.Length < 4)
                {
                    return;
                }
                BlockWritingFileEvent?.Invoke(BitConverter.ToInt32(datos, 0), true);
            }
            else if (command == 0x95)
            {
                EndWritingFileEvent?.Invoke();
            }
            else if (command == 0x96)
            {
                // Number of files on the station, read as an Int32 from the first four bytes.
                if (datos.Length < 4)
                {
                    return;
                }
                FileCountEvent?.Invoke(BitConverter.ToInt32(datos, 0));
            }
            else if (command == 0x97)
            {
                // Every zero byte is removed before decoding, not only trailing padding, so the
                // name is built from the remaining bytes in order.
                List<byte> nuevos = new List<byte>();
                foreach (byte byt in datos)
                {
                    if (byt != 0)
                    {
                        nuevos.Add(byt);
                    }
                }
                FileNameEvent?.Invoke(Encoding.ASCII.GetString(nuevos.ToArray()));
            }
            else if (command == 0x98)
            {
                DeletedFileNameEvent?.Invoke(true);
            }
            else if (command == 0x9A)
            {
                // Selected profile: the port is taken from the last payload byte and replaces the
                // one from GetPortAndTool; the bytes before it are the profile name. Example:
                // 'A','B',1 gives port 1 and name "AB".
                if (datos.Length == 0)
                {
                    return;
                }
                port = datos[datos.Length - 1];
                if (port >= _portData.Length)
                {
                    return;
                }
                // The port byte is cut off before decoding, so it does not end up in the name.
                Array.Resize(ref datos, datos.Length - 1);

                string temp = Encoding.ASCII.GetString(datos);
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };
                e.Events.Add(("profile_selected_profile", temp));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.SelectedProfile, temp, e);
            }
            else if (command == 0x9B)
            {

            }
            else if (command == 0x9C)
            {
                // QST activation and, in 0xA2's neighbour 0x9E, QST status are single-byte station
                // settings cast straight to OnOff.
                if (datos.Length != 1)
                {
                    return;
                }

                OnOff status = (OnOff)datos[0];
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("qst_activated", (status == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref (_stationData.Settings.QSTActivate), status, e);
            }
            else if (command == 0x9E)
            {
                if (datos.Length != 1)
                {
                    return;
                }

                OnOff status = (OnOff)datos[0];
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("qst_status", (status == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref (_stationData.Settings.QSTStatus), status, e);
            }
            else if (command == 0x9F)
            {

            }
            else if (command == 0xA2)
            {
                // Station maximum temperature, exactly 2 bytes, as an unsigned UTI value; 0xA4
                // stores the minimum in the same layout.
                if (datos.Length != 2)
                {
                    return;
                }

                CTemperature temp = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("max_temp", temp.UTI));
                SetValueFromStation.SetValueAndNotify(ref (_stationData.Settings.MaxTemp), temp, e);
            }
            else if (command == 0xA3)
            {

            }
            else if (command == 0xA4)
            {
                if (datos.Length != 2)
                {
                    return;
                }

                CTemperature temp = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("min_temp", temp.UTI));
                SetValueFromStation.SetValueAndNotify(ref (_stationData.Settings.MinTemp), temp, e);
            }
            else if (command == 0xA5)
            {

            }
            else if (command == 0xAA)
            {
                // Power limit of exactly 2 bytes, read unsigned; it is stored as int while the
                // event carries the UInt16.
                if (datos.Length != 2)
                {
                    return;
                }

                UInt16 powerLimit = BitConverter.ToUInt16(datos, 0);
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("power_limit", powerLimit));
                SetValueFromStation.SetValueAndNotify(ref (_stationData.Settings.PowerLimit), (int)powerLimit, e);
            }
            else if (command == 0xAB)
            {

            }
            else if (command == 0xAC)
            {
                // The PIN is exactly four bytes decoded as UTF-8 text and stored as a string, not
                // as a number.
                if (datos.Length != 4)
                {
                    return;
                }

                string pin = Encoding.UTF8.GetString(datos);
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("pin", pin));
                SetValueFromStation.SetValueAndNotify(ref (_stationData.Settings.PIN), pin, e);
            }
            else if (command == 0xAD)
            {

            }
            else if (command == 0xA8)
            {
                // PIN protection flag, a single byte cast to OnOff.
                if (datos.Length != 1)
                {
                    return;
                }

                OnOff pinEnabled = (OnOff)datos[0];
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("pin_enabled", (pinEnabled == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref (_stationData.Settings.PINEnabled), pinEnabled, e);
            }
            else if (command == 0xA9)
            {

            }
            else if (command == 0xAE)
            {
                // Station-wide error code, a single byte cast to StationError and reported as its
                // byte value.
                if (datos.Length != 1)
                {
                    return;
                }

                StationError error = (StationError)datos[0];
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("error_station", (int)(byte)error));
                SetValueFromStation.SetValueAndNotify(ref (_stationData.Status.ErrorStation), error, e);
            }
            else if (command == 0xAF)
            {
                // Transformer temperature, exactly 2 bytes read unsigned.
                if (datos.Length != 2)
                {
                    return;
                }

                CTemperature temptrafo = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("trafo_temp", temptrafo.UTI));
                SetValueFromStation.SetValueAndNotify(ref (_stationData.Status.TempTRAFO), temptrafo, e);
            }
            else if (command == 0xB0)
            {

            }
            else if (command == 0xB1)
            {
                // The station name has no length check: the whole payload is decoded as UTF-8, so
                // an empty payload stores an empty name.
                string name = Encoding.UTF8.GetString(datos);
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("name", name));
                SetValueFromStation.SetValueAndNotify(ref (_stationData.Settings.Name), name, e);
            }
            else if (command == 0xB2)
            {

            }
            else if (command == 0xB9)
            {

            }
            else if (command == 0xBA)
            {
                // Type of ground, a single byte cast to TypeOfGround.
                if (datos.Length != 1)
                {
                    return;
                }

                TypeOfGround type = (TypeOfGround)datos[0];
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("type_of_ground", (int)type));
                SetValueFromStation.SetValueAndNotify(ref (_stationData.Settings.TypeOfGround), type, e);
            }
            else if (command == 0xE0)
            {
                // Control mode as text: if it contains a colon, the part between the first and
                // second colon is used, otherwise the whole text, trimmed either way. A value of
                // "C" in any case selects 1 and anything else 0. Example: "mode: c " gives "c" and
                // thus 1. 0xE9 applies the same rule.
                if (datos.Length == 0)
                {
                    return;
                }

                string data = Encoding.UTF8.GetString(datos);
                string value;
                if (data.IndexOf(':') >= 0)
                {
                    value = data.Split(':')[1].Trim();
                }
                else
                {
                    value = data.Trim();
                }

                ControlModeConnection controlMode = (ControlModeConnection)(value.ToUpper() == "C" ? 1 : 0);
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("control_mode", (controlMode == ControlModeConnection.CONTROL)));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ControlMode, controlMode, e);

            }
            else if (command == 0xE1)
            {

            }
            else if (command == 0xE7)
            {
                // Ethernet settings, exactly 23 bytes. Byte 0 is DHCP, then five 4-byte addresses
                // at offsets 1, 5, 9, 13 and 17 for IP, mask, gateway and the two DNS servers. A
                // UInt16 TCP port follows at offset 21.
                if (datos.Length != 23)
                {
                    return;
                }

                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                OnOff dhcp = (OnOff)datos[0];
                e.Events.Add(("ethernet_dhcp", (dhcp == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Ethernet.DHCP, dhcp, e);

                // Each address arrives with its bytes reversed: payload bytes a, b, c, d become
                // the address d.c.b.a. The same four-byte buffer is refilled for each address.
                byte[] VarIP = new byte[4];
                VarIP[0] = datos[4];
                VarIP[1] = datos[3];
                VarIP[2] = datos[2];
                VarIP[3] = datos[1];
                IPAddress IP = new IPAddress(VarIP);
                e.Events.Clear(); e.Events.Add(("ethernet_ip", IP.ToString()));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Ethernet.IP, IP, e);

                VarIP[0] = datos[8];
                VarIP[1] = datos[7];
                VarIP[2] = datos[6];
                VarIP[3] = datos[5];
                IPAddress Mask = new IPAddress(VarIP);
                e.Events.Clear(); e.Events.Add(("ethernet_mask", Mask.ToString()));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Ethernet.Mask, Mask, e);

                VarIP[0] = datos[12];
                VarIP[1] = datos[11];
                VarIP[2] = datos[10];
                VarIP[3] = datos[9];
                IPAddress Gateway = new IPAddress(VarIP);
                e.Events.Clear(); e.Events.Add(("ethernet_gateway", Gateway.ToString()));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Ethernet.Gateway, Gateway, e);

                VarIP[0] = datos[16];
                VarIP[1] = datos[15];
                VarIP[2] = datos[14];
                VarIP[3] = datos[13];
                IPAddress DNS1 = new IPAddress(VarIP);
                e.Events.Clear(); e.Events.Add(("ethernet_dns1", DNS1.ToString()));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Ethernet.DNS1, DNS1, e);

                VarIP[0] = datos[20];
                VarIP[1] = datos[19];
                VarIP[2] = datos[18];
                VarIP[3] = datos[17];
                IPAddress DNS2 = new IPAddress(VarIP);
                e.Events.Clear(); e.Events.Add(("ethernet_dns2", DNS2.ToString()));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Ethernet.DNS2, DNS2, e);

                UInt16 Port = BitConverter.ToUInt16(datos, 21);
                e.Events.Clear(); e.Events.Add(("ethernet_port", Port));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Ethernet.Port, Port, e);
            }
            else if (command == 0xE8)
            {

            }
            else if (command == 0xE9)
            {
                if (datos.Length == 0)
                {
                    return;
                }

                string data = Encoding.UTF8.GetString(datos);
                string value;
                if (data.IndexOf(':') >= 0)
                {
                    value = data.Split(':')[1].Trim();
                }
                else
                {
                    value = data.Trim();
                }

                ControlModeConnection controlMode = (ControlModeConnection)(value.ToUpper() == "C" ? 1 : 0);
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("control_mode", (controlMode == ControlModeConnection.CONTROL)));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ControlMode, controlMode, e);
            }
            else if (command == 0xEA)
            {

            }
            else if (command == 0xF0)
            {
                // Robot serial settings, exactly 7 bytes. Byte 0 is the speed, byte 1 the data
                // bits, byte 2 the parity letter, byte 3 the stop bits, byte 4 the protocol, and
                // bytes 5-6 a two-digit address. Several fields accept either a raw value or its
                // ASCII character.
                if (datos.Length != 7)
                {
                    return;
                }

                string dataString = Encoding.UTF8.GetString(datos);
                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                CRobotData.RobotSpeed speed = (CRobotData.RobotSpeed)datos[0];
                e.Events.Add(("robot_speed", (int)speed));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Speed, speed, e);

                // Data bits may arrive as a raw value 0-9 or as an ASCII digit, which is reduced
                // by 0x30. Example: '8' (0x38) gives 8.
                UInt16 dataBits = datos[1] >= 0 && datos[1] <= 9 ? Convert.ToUInt16(datos[1]) : Convert.ToUInt16(datos[1] - 0x30);
                e.Events.Clear(); e.Events.Add(("robot_databits", dataBits));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.DataBits, dataBits, e);

                CRobotData.RobotParity parity = CRobotData.RobotParity.None;
                // Only E or O, in either case, select a parity; any other character leaves None.
                switch (dataString.Substring(2, 1))
                {
                    case "E":
                    case "e":
                        parity = CRobotData.RobotParity.Even;
                        break;
                    case "O":
                    case "o":
                        parity = CRobotData.RobotParity.Odd;
                        break;
                    default:
                        break;
                }
                e.Events.Clear(); e.Events.Add(("robot_parity", (int)parity));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Parity, parity, e);

                // Two stop bits are chosen by a raw 2 or the character '2', and the protocol by a
                // raw 1 or the character '1'; anything else gives one stop bit and the Complete
                // protocol.
                CRobotData.RobotStop stopBits = (datos[3] == 2 || dataString.Substring(3, 1) == "2") ? CRobotData.RobotStop.Two : CRobotData.RobotStop.One;
                e.Events.Clear(); e.Events.Add(("robot_stopbits", (int)stopBits));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.StopBits, stopBits, e);

                CRobotData.RobotProtocol protocol = (datos[4] == 1 || dataString.Substring(4, 1) == "1") ? CRobotData.RobotProtocol.Rjbc : CRobotData.RobotProtocol.Complete;
                e.Events.Clear(); e.Events.Add(("robot_protocol", (int)protocol));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Protocol, protocol, e);

                UInt16 address;
                // Whether byte 5 is raw or ASCII decides how both address digits are read.
                // Example: '1','5' gives 1*10 + 5 = 15.
                if (datos[5] >= 0 && datos[5] <= 9)
                {
                    address = Convert.ToUInt16((datos[5]) * 10);
                    address += Convert.ToUInt16((datos[6]));
                }
                else
                {
                    address = Convert.ToUInt16((datos[5] - 0x30) * 10);
                    address += Convert.ToUInt16((datos[6] - 0x30));
                }
                e.Events.Clear(); e.Events.Add(("robot_address", address));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Address, address, e);
            }
            else if (command == 0xF1)
            {
            }
            else if (command == 0xF2)
            {
                // Robot status is a single character: "C" or "c" means on, and anything else off.
                if (datos.Length != 1)
                {
                    return;
                }

                string data = Encoding.UTF8.GetString(datos);
                OnOff status = OnOff._OFF;
                if (data == "C" || data == "c")
                {
                    status = OnOff._ON;
                }

                StationEvent e = new StationEvent() { StationId = _stationData.Info.UUID };
                e.Events.Add(("robot_status", (status == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Status, status, e);
            }
            else if (command == 0xF3)
            {

            }
            else if (command == 0xF9)
            {
                // Sets the number of peripherals: the list grows with new entries numbered by
                // their index, then any surplus beyond the count is removed. Example: 2 entries
                // and a count of 4 adds entries 2 and 3, while a count of 1 removes all but the
                // first.
                if (datos.Length != 1)
                {
                    return;
                }

                int num_peripherals = datos[0];
                while (_stationData.Peripherals.Count < num_peripherals)
                {
                    _stationData.Peripherals.Add(new CPeripheralData(_stationData.Peripherals.Count));
                }
                _stationData.Peripherals.RemoveRange(num_peripherals, _stationData.Peripherals.Count - num_peripherals);
            }
            else if (command == 0xFA)
            {
                // Peripheral descriptor of exactly 31 bytes. The last byte indexes an existing
                // entry, so the count from 0xF9 must be known first. The text before it holds
                // fixed two-character fields: version, then a 4-character hash and 14-character
                // date, then type, port, function, activation and delay.
                if (datos.Length != 31)
                {
                    return;
                }

                int portNumber = datos[datos.Length - 1];
                if (portNumber >= _stationData.Peripherals.Count)
                {
                    return;
                }

                string DataString = Encoding.UTF8.GetString(datos);

                // TryParse results are not checked, so a non-numeric version or delay is stored as
                // 0.
                Int16.TryParse(DataString.Substring(0, 2), out Int16 version);
                _stationData.Peripherals[portNumber].Version = version;
                _stationData.Peripherals[portNumber].Hash_MCU_UID = DataString.Substring(2, 4);
                _stationData.Peripherals[portNumber].DateTime = DataString.Substring(6, 14);

                // Unknown codes in the type, function and activation fields fall back to their NO_
                // value instead of rejecting the frame.
                switch (DataString.Substring(20, 2))
                {
                    case "PD":
                        _stationData.Peripherals[portNumber].Type = CPeripheralData.PeripheralType.PD;
                        break;
                    case "MS":
                        _stationData.Peripherals[portNumber].Type = CPeripheralData.PeripheralType.MS;
                        break;
                    case "MN":
                        _stationData.Peripherals[portNumber].Type = CPeripheralData.PeripheralType.MN;
                        break;
                    case "FS":
                        _stationData.Peripherals[portNumber].Type = CPeripheralData.PeripheralType.FS;
                        break;
                    case "MV":
                        _stationData.Peripherals[portNumber].Type = CPeripheralData.PeripheralType.MV;
                        break;
                    default:
                        _stationData.Peripherals[portNumber].Type = CPeripheralData.PeripheralType.NO_TYPE;
                        break;
                }
                // Codes "00" to "03" select ports 1 to 4; any other code stores NO_PORT.
                switch (DataString.Substring(22, 2))
                {
                    case "00":
                        _stationData.Peripherals[portNumber].PortAttached = Port.NUM_1;
                        break;
                    case "01":
                        _stationData.Peripherals[portNumber].PortAttached = Port.NUM_2;
                        break;
                    case "02":
                        _stationData.Peripherals[portNumber].PortAttached = Port.NUM_3;
                        break;
                    case "03":
                        _stationData.Peripherals[portNumber].PortAttached = Port.NUM_4;
                        break;
                    default:
                        _stationData.Peripherals[portNumber].PortAttached = Port.NO_PORT;
                        break;
                }
                switch (DataString.Substring(24, 2))
                {
                    case "SL":
                        _stationData.Peripherals[portNumber].WorkFunction = CPeripheralData.PeripheralFunction.Sleep;
                        break;
                    case "EX":
                        _stationData.Peripherals[portNumber].WorkFunction = CPeripheralData.PeripheralFunction.Extractor;
                        break;
                    case "MO":
                        _stationData.Peripherals[portNumber].WorkFunction = CPeripheralData.PeripheralFunction.Modul;
                        break;
                    default:
                        _stationData.Peripherals[portNumber].WorkFunction = CPeripheralData.PeripheralFunction.NO_FUNCTION;
                        break;
                }
                switch (DataString.Substring(26, 2))
                {
                    case "PS":
                        _stationData.Peripherals[portNumber].ActivationMode = CPeripheralData.PeripheralActivation.Pressed;
                        break;
                    case "PL":
                        _stationData.Peripherals[portNumber].ActivationMode = CPeripheralData.PeripheralActivation.Pulled;
                        break;
                    default:
                        _stationData.Peripherals[portNumber].ActivationMode = CPeripheralData.PeripheralActivation.NO_FUNCTION;
                        break;
                }
                Int16.TryParse(DataString.Substring(28, 2), out Int16 delay);
                _stationData.Peripherals[portNumber].DelayTime = delay;
            }
            else if (command == 0xFC)
            {
                // Peripheral status, exactly 3 bytes. Byte 2 indexes an existing entry, byte 0 is
                // its active flag and byte 1 a character C, O or K. Any other character leaves
                // StatusPD unchanged.
                if (datos.Length != 3)
                {
                    return;
                }

                int portNumber = datos[2];
                if (portNumber >= _stationData.Peripherals.Count)
                {
                    return;
                }

                _stationData.Peripherals[portNumber].StatusActive = (OnOff)datos[0];
                if (Convert.ToChar(datos[1]) == 'C')
                {
                    _stationData.Peripherals[portNumber].StatusPD = CPeripheralData.PeripheralStatusPD.CC;
                }
                else if (Convert.ToChar(datos[1]) == 'O')
                {
                    _stationData.Peripherals[portNumber].StatusPD = CPeripheralData.PeripheralStatusPD.OC;
                }
                else if (Convert.ToChar(datos[1]) == 'K')
                {
                    _stationData.Peripherals[portNumber].StatusPD = CPeripheralData.PeripheralStatusPD.OK;
                }
            }
			else ProcessMessageProtocolSpecific(numstream, datos, command, origen, port, tool);
        }
	}
}
