/*
 * Decodes reply frames and unasked frames from a soldering station. Each payload becomes an update
 * to shared station and port data, a raised event, a trace entry or a published topic. The single
 * override takes a stream number, a payload, a command code and a source address. It first pairs
 * the stream number with the request that was sent, so the request's bytes can name the target
 * port and tool slot, and then branches on the command code. Most branches check an exact payload
 * length, decode fixed byte offsets and pass the value to SetValueFromStation.SetValueAndNotify
 * with a topic built from the station UUID, port and value. Some branches read state written by
 * earlier replies, such as the continuous-mode port flags and the tool status flags.
 */
using DataMILEVIA;
using LannoTia.Modules.CommunicationMILEVIA.Messages;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using EvsaTix.General;
using EvsaTix.Station;
using GenericStationTools = EvsaTix.Station.CStationTools.GenericStationTools;
using ToolError = EvsaTix.Station.CToolError.ToolError;
using EvsaTix.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace StationsMILEVIA.Frames
{
    /// <summary>
    /// Receive-side frame handler that decodes per-port status, settings, counters and
    /// continuous-mode samples with the soldering layouts below. All shared state lives in the base
    /// class.
    /// </summary>
    class ReceiveFrame02_SOLD : ReceiveFrame
    {
        /// <summary>
        /// Passes every argument to the base constructor. The base holds the station data, the
        /// per-port array, the continuous-mode trace list, the communication object and the
        /// station's own device number, all of which are used below.
        /// </summary>
        internal ReceiveFrame02_SOLD(StationData stationData, PortData[] portData, DataMILEVIA.ContinuousModeQueueListStation traceList, Station_Com station_Com, byte stationNumDevice) : base(stationData, portData, traceList, station_Com, stationNumDevice)
        {
        }

        /// <summary>
        /// Handles one received frame. It returns without change when the source fails the base
        /// check, when an unmatched command needs a request context, or when a branch's length
        /// check fails. portNumber and tool start at 0, so an unasked frame that reaches a per-port
        /// branch writes to port 0, tool slot 0.
        /// </summary>
        protected override void ProcessMessageResponse(uint numstream, byte[] datos, byte command, byte origen)
        {
            // Frames from a source the base class rejects are dropped before the lookup, so their
            // stream numbers stay pending.
            if (!IsValidSourceAddress(origen)) return;

            // Index into _portData. It comes from the sent request, or from the payload itself for
            // the profile command.
            int portNumber = 0;
            // Index into a port's ToolSettings array. It defaults to slot 0 when the request
            // carried only a port.
            int tool = 0;

            // A reply is paired with its request through the stream number. Most replies do not
            // repeat the port or tool, so the request's payload supplies them.
            if (_station_Com.TryReadMessageSent(numstream, out StationMessage messageSent))
            {
                // The entry is removed as soon as it is matched. A second frame with the same
                // stream number is then treated as unasked and is dropped unless its command is in
                // the list below.
                _station_Com.DeleteMessageSent(numstream);

                // A one-byte request carries only the port, and a two-byte request also carries
                // the tool code. Any other length leaves both at 0.
                if (messageSent.Data.Length == 1) portNumber = messageSent.Data[0];
                else if (messageSent.Data.Length == 2)
                {
                    portNumber = messageSent.Data[0];
                    // The request's internal tool code is turned into the generic tool for this
                    // station type and model, then into a slot index by SearchToolArray. For
                    // example, request bytes {2, 5} give port 2 and the slot found for internal
                    // code 5.
                    tool = SearchToolArray(CStationTools.GetGenericToolFromInternal(messageSent.Data[1], _stationData.Info.StationType, _stationData.Info.Model));
                }
            }
            else if ((command != (byte)EnumCommands.COMM_HANDSHAKE) &
                     (command != (byte)EnumCommands.COMM_NACK_RESPONSE) &
                     (command != (byte)EnumCommands.COMM_CONTINUITY_MODE_CMD) &
                     (command != (byte)EnumCommands.COMM_SELECT_CONTINUTY_MODE_CMD) &
                     (command != (byte)EnumCommands.COMM_CONTINUITY_MODE_129) &
                     (command != (byte)EnumCommands.COMM_STATION_VERSION_GET) &
                     (command != (byte)EnumCommands.COMM_REMOTE_MODE_STATUS) &
                     (command != (byte)EnumCommands.COMM_FILES_GET_NUMBER_OF_FILES) &
                     (command != (byte)EnumCommands.COMM_FILES_GET_FILE_NAME) &
                     (command != (byte)EnumCommands.COMM_FILES_WRITE_START) &
                     (command != (byte)EnumCommands.COMM_FILES_WRITE_DATA_BLOCK) &
                     (command != (byte)EnumCommands.COMM_FILES_WRITE_END_OF_TXN))
            {
                // An unmatched frame with any other command, including a plain ACK, ends here,
                // because it lacks the request that would name its port and tool. Only handshakes,
                // NACKs, continuous-mode frames, version and remote-mode reports and file-transfer
                // steps may arrive unasked.
                return;
            }

            // Handshake and ACK frames carry nothing to decode and only raise events. The ACK
            // passes its stream number so the listener can close that transaction.
            if (command == (byte)EnumCommands.COMM_HANDSHAKE) HandshakeEvent?.Invoke();
            else if (command == (byte)EnumCommands.COMM_ACK_RESPONSE) EndedTransactionEvent?.Invoke(numstream);
            else if (command == (byte)EnumCommands.COMM_NACK_RESPONSE)
            {
                // A NACK's second payload byte names the refused file action, and each file action
                // gets its own failure event carrying false. Any other code falls through to the
                // generic NACK event with the stream number. This test needs at least two payload
                // bytes.
                if (datos[1] == (byte)EnumFileActions.COMM_FS_READ_START)
                {
                    // A refused read start reports false with a size of 0.
                    StartReadingFileEvent?.Invoke(false, 0);
                }
                else if (datos[1] == (byte)EnumFileActions.COMM_FS_WRITE_START) StartWritingFileEvent?.Invoke(false);
                else if (datos[1] == (byte)EnumFileActions.COMM_FS_WRITE_DATA)
                {
                    // A refused data block reports the 32-bit value from the first four payload
                    // bytes together with false, the same value the successful write-block branch
                    // below passes with true.
                    BlockWritingFileEvent?.Invoke(BitConverter.ToInt32(datos, 0), false);
                }
                else if (datos[1] == (byte)EnumFileActions.COMM_FS_FILE_DELETE) DeletedFileNameEvent?.Invoke(false);
                else NACKTransactionEvent?.Invoke(numstream);
            }
            else if (command == (byte)EnumCommands.COMM_STATION_UID_GET)
            {
                // The UID object is built from the raw payload, and only its UID property is kept
                // on the station info.
                ClsStationUID stationUID = new ClsStationUID(datos);
                _stationData.Info.UUID = stationUID.UID;
            }
            else if (command == (byte)EnumCommands.COMM_STATION_VERSION_GET)
            {
                // An empty payload has no fields to split.
                if (datos.Length == 0) return;

                // The version reply is colon-separated text with at least four fields: protocol,
                // firmware id, software version and hardware version. Fields after the fourth are
                // ignored.
                string cadena = System.Text.Encoding.UTF8.GetString(datos);
                string[] cadenaarray = cadena.Split(':');

                // With fewer than four fields the station info is left as it was.
                if (cadenaarray.Length < 4) return;

                string protocol = cadenaarray[0];
                string SWVersion = cadenaarray[1];
                // The firmware id is split again on underscores into model, model type and model
                // version. For example, "X:AB_CD_7:S1:H2" gives protocol "X", model "AB", type
                // "CD", version 7, software "S1" and hardware "H2".
                string[] SWarray = cadenaarray[1].Split('_');
                string model = SWarray[0];
                string modelType = "";
                // A missing type field leaves an empty string.
                if (SWarray.Length > 1)
                {
                    modelType = SWarray[1];
                }

                // -1 marks a missing or non-numeric model version, so "AB_CD_x" keeps -1.
                int modelVersion = -1;
                if (SWarray.Length > 2 && int.TryParse(SWarray[2], out int mv))
                {
                    modelVersion = mv;
                }

                string version_Software = cadenaarray[2];
                string version_Hardware = cadenaarray[3];

                // Replies from the station's own device number describe the main firmware and
                // overwrite protocol, model, type, model version and hardware version.
                if (origen == _StationNumDevice)
                {
                    _stationData.Info.Protocol = protocol;
                    _stationData.Info.Model = model;
                    _stationData.Info.ModelType = modelType;
                    _stationData.Info.ModelVersion = modelVersion;

                    // The software version comes from this reply only when the features do not
                    // take it from the secondary micro. Otherwise the source-0 block below sets
                    // it.
                    if (!_stationData.Info.Features.SoftwareVersionFromSecondaryMicro) _stationData.Info.Version_Software = version_Software;
                    _stationData.Info.Version_Hardware = version_Hardware;
                }

                // Source address 0 is handled as the secondary firmware. When _StationNumDevice is
                // also 0, both this block and the one above run for the same reply.
                if (origen == 0)
                {
                    // The whole underscore-separated firmware id is parsed by CModelData, not the
                    // split done above.
                    CModelData secondaryFirmware = new CModelData(SWVersion);
                    // Features is passed by ref so the call can update it in place. The
                    // SoftwareVersionFromSecondaryMicro flag is read only after this call.
                    CFeaturesDataInitializer.SetModelSecondaryFirmware(ref _stationData.Info.Features, secondaryFirmware.Model, secondaryFirmware.ModelType, secondaryFirmware.ModelVersion);
                    if (_stationData.Info.Features.SoftwareVersionFromSecondaryMicro) _stationData.Info.Version_Software = version_Software;
                }

            }
            else if (command == (byte)EnumCommands.COMM_FLASH_CLEAR_FINISHED) ClearingFlashFinishedEvent?.Invoke();
            else if (command == (byte)EnumCommands.COMM_FLASH_ADDR_FINISHED) AddressMemoryFlashFinishedEvent?.Invoke();
            else if (command == (byte)EnumCommands.COMM_FLASH_DATA_FINISHED) DataMemoryFlashFinishedEvent?.Invoke();
            else if (command == (byte)EnumCommands.COMM_PROG_FINISHED) EndProgFinishedEvent?.Invoke();
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_STATUS_2_BYTES_TEMP)
            {
                // The tool status reply is 12 bytes, or 14 when the station also reports change
                // flags; other lengths are ignored. Byte 0 is the internal tool code, byte 1 the
                // tool error, bytes 2-3 the actual temperature, bytes 6-7 the power per mil, byte
                // 10 the state bits and byte 11 the change bits.
                if (datos.Length != 12 & datos.Length != 14) return;

                // The internal tool code is mapped to a generic tool before it is stored as the
                // connected tool. The continuous-mode branch later reads this value to decide
                // whether to average two channels.
                GenericStationTools toolTemp = CStationTools.GetGenericToolFromInternal(datos[0], _stationData.Info.StationType, _stationData.Info.Model);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.ConnectedTool, toolTemp, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/connectedtool/{toolTemp}");

                ToolError toolError = (ToolError)datos[1];
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.ToolError, toolError, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/toolerror/{toolError}");

                // Actual temperature and power are written directly in BitConverter's machine byte
                // order. Unlike the fields around them they are not passed to SetValueAndNotify,
                // so no topic is built for them. Bytes 4-5 and 8-9 are not read.
                _portData[portNumber].ToolStatus.ActualTemp.UTI = BitConverter.ToUInt16(datos, 2);

                // Power is stored as the raw unsigned 16-bit value from bytes 6-7, with no scaling
                // here.
                _portData[portNumber].ToolStatus.Power_x_Mil = BitConverter.ToUInt16(datos, 6);

                // Bit 3 of byte 10 is the extractor flag, and the shift turns it into 0 or 1
                // before the cast. For example, byte 10 = 0x0A gives extractor 1, hibernation 0,
                // sleep 1 and stand 0.
                OnOff extract = (OnOff)((datos[10] & 0x08) >> 3);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.Extractor_OnOff, extract, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/extractor/{extract}");

                // Bit 2 is hibernation, bit 1 sleep, bit 0 stand and bit 4 desoldering, each
                // decoded the same way as the extractor.
                OnOff hiber = (OnOff)((datos[10] & 0x04) >> 2);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.Hiber_OnOff, hiber, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/hibernation/{hiber}");

                OnOff sleep = (OnOff)((datos[10] & 0x02) >> 1);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.Sleep_OnOff, sleep, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/sleep/{sleep}");

                OnOff stand = (OnOff)((datos[10] & 0x01));
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.Stand_OnOff, stand, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/stand/{stand}");

                OnOff desolder = (OnOff)((datos[10] & 0x10) >> 4);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.Desold_OnOff, desolder, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/desold/{desolder}");

                // Bit 5 is read only on stations with the QST feature, and it is inverted: a set
                // bit gives OnOff value 0 and a clear bit gives 1. The port-state reply further
                // down uses the same inversion.
                if (_stationData.Info.Features.QST)
                {
                    OnOff userPortEnabled = (OnOff)((datos[10] & 0x20) >> 5 != 0 ? 0 : 1);
                    SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.EnabledPort, userPortEnabled, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/enabled/{userPortEnabled}");
                }

                // The 14-byte form marks the station as sending change information and fires one
                // event per set bit of byte 11. Bit 0 is selected temperature, bit 1 station
                // parameters, bits 2 to 5 tool parameters for slots 0 to 3, and bit 7 counters;
                // bit 6 is not examined. For example, 0x84 raises tool-parameter event 0 and the
                // counters event.
                if (datos.Length == 14)
                {
                    _stationData.Info.Features.ChangesStatusInformation = true;
                    if (((datos[11] & 0x01) > 0)) Changed_SelectedTemperatureEvent?.Invoke();
                    if (((datos[11] & 0x02) > 0)) Changed_StationParametersEvent?.Invoke();
                    if (((datos[11] & 0x04) > 0)) Changed_ToolParamEvent?.Invoke(0);
                    if (((datos[11] & 0x08) > 0)) Changed_ToolParamEvent?.Invoke(1);
                    if (((datos[11] & 0x10) > 0)) Changed_ToolParamEvent?.Invoke(2);
                    if (((datos[11] & 0x20) > 0)) Changed_ToolParamEvent?.Invoke(3);
                    if (((datos[11] & 0x80) > 0)) Changed_CountersEvent?.Invoke();
                }
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_ALL_LEVELS)
            {
                // The reply is thirteen bytes: byte 0 levels on/off, byte 1 the selected level,
                // then three 3-byte groups at offsets 2, 5 and 8. Each group is an on/off byte
                // followed by a 16-bit temperature. Bytes 11 and 12 are not read, and every value
                // goes to the tool slot named by the request.
                if (datos.Length != 13) return;

                OnOff levelOnOff = (OnOff)datos[0];
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].Levels.LevelsOnOff, levelOnOff, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/levels/on/{levelOnOff}");

                ToolTemperatureLevels level = (ToolTemperatureLevels)datos[1];
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].Levels.LevelsTempSelect, level, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/levels/tempselect/{level}");

                OnOff level1OnOff = (OnOff)datos[2];
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].Levels.LevelsTempOnOff[0], level1OnOff, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/levels/{0}/on/{level1OnOff}");

                // Level temperatures are the unsigned 16-bit values at offsets 3, 6 and 9, wrapped
                // in CTemperature. The topic carries the UTI value.
                CTemperature level1Temp = new CTemperature(BitConverter.ToUInt16(datos, 3));
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].Levels.LevelsTemp[0], level1Temp, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/levels/{0}/temp/{level1Temp.UTI}");

                OnOff level2OnOff = (OnOff)datos[5];
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].Levels.LevelsTempOnOff[1], level2OnOff, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/levels/{1}/on/{level2OnOff}");

                CTemperature level2Temp = new CTemperature(BitConverter.ToUInt16(datos, 6));
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].Levels.LevelsTemp[1], level2Temp, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/levels/{1}/temp/{level2Temp.UTI}");

                OnOff level3OnOff = (OnOff)datos[8];
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].Levels.LevelsTempOnOff[2], level3OnOff, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/levels/{2}/on/{level3OnOff}");

                CTemperature level3Temp = new CTemperature(BitConverter.ToUInt16(datos, 9));
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].Levels.LevelsTemp[2], level3Temp, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/levels/{2}/temp/{level3Temp.UTI}");
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_PROFILE_MODE_ON_OFF)
            {
                if (datos.Length != 3) return;

                // Only a byte equal to 1 counts as on. Any other value, such as 2, is stored as 0.
                OnOff profileMode = (OnOff)(datos[0] == 1 ? 1 : 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].ProfileMode, profileMode, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/profilemode/on/{profileMode}");
            }
            else if (command == (byte)EnumCommands.COMM_GET_SLEEP_TIME)
            {
                // The reply is four bytes: byte 0 holds the delay code and byte 1 the enable flag.
                if (datos.Length != 4) return;

                // 255 in byte 0 means the delay is off. Only SleepTimeOnOff is set to OFF, and
                // SleepTime keeps its previous value.
                if (datos[0] == 255)
                {
                    OnOff offSleepTime = OnOff.OFF;
                    SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].SleepTimeOnOff, offSleepTime, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/sleepdelay/on/{offSleepTime}");
                }
                else
                {
                    // Otherwise the delay code is cast to the sleep-time enum, and the enable flag
                    // is taken from byte 1 rather than assumed on.
                    ToolTimeSleep sleepTime = (ToolTimeSleep)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].SleepTime, sleepTime, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/sleepdelay/time/{sleepTime}");

                    OnOff sleepTimeOnOff = (OnOff)datos[1];
                    SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].SleepTimeOnOff, sleepTimeOnOff, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/sleepdelay/on/{sleepTimeOnOff}");
                }
            }
            else if (command == (byte)EnumCommands.COMM_GET_SLEEP_TEMP)
            {
                // Sleep temperature is the unsigned 16-bit value in bytes 0-1; bytes 2-3 are not
                // read.
                if (datos.Length != 4) return;

                CTemperature sleepTemp = new CTemperature(BitConverter.ToUInt16(datos, 0));
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].SleepTemp, sleepTemp, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/sleepdelay/temp/{sleepTemp.UTI}");
            }
            else if (command == (byte)EnumCommands.COMM_GET_HIBER_TIME)
            {
                // Same layout as the sleep-time reply. 255 in byte 0 switches hibernation off and
                // leaves HiberTime untouched.
                if (datos.Length != 4) return;

                if (datos[0] == 255)
                {
                    OnOff offHiberTime = OnOff.OFF;
                    SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].HiberTimeOnOff, offHiberTime, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/hibernationdelay/on/{offHiberTime}");
                }
                else
                {
                    // The hibernation delay code is cast to its own enum, and byte 1 supplies the
                    // enable flag.
                    ToolTimeHibernation HiberTime = (ToolTimeHibernation)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].HiberTime, HiberTime, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/hibernationdelay/time/{HiberTime}");

                    OnOff hiberTimeOnOff = (OnOff)datos[1];
                    SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].HiberTimeOnOff, hiberTimeOnOff, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/hibernationdelay/on/{hiberTimeOnOff}");
                }
            }
            else if (command == (byte)EnumCommands.COMM_GET_ADJUST_TEMP)
            {
                // The reply is four bytes, and its first two hold the temperature adjustment.
                if (datos.Length != 4) return;


                // The Int16 cast reinterprets the unsigned value as signed, so offsets below zero
                // survive: 0xFFF6 becomes -10 rather than 65526.
                CTemperature adjustTemp = new CTemperature((Int16)BitConverter.ToUInt16(datos, 0));
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolSettings[tool].AdjustTemp, adjustTemp, $"station/{_stationData.Info.UUID}/port/{portNumber}/settings/{tool}/tool/adjusttemp/{adjustTemp.UTI}");
            }
            else if (command == (byte)EnumCommands.COMM_GET_CARTRIDGE_DATA)
            {
                // The reply is eleven bytes: byte 0 on/off, bytes 1-2 the cartridge number, bytes
                // 3-4 and 5-6 signed adjustments, byte 7 the group and byte 8 the family. Bytes
                // 9-10 are not read.
                if (datos.Length != 11) return;

                // These cartridge fields are assigned directly, so no topic is produced for them.
                _portData[portNumber].ToolSettings[tool].Cartridge.CartridgeOnOff = (OnOff)datos[0];
                _portData[portNumber].ToolSettings[tool].Cartridge.CartridgeNbr = BitConverter.ToUInt16(datos, 1);
                _portData[portNumber].ToolSettings[tool].Cartridge.CartridgeAdj300 = BitConverter.ToInt16(datos, 3);
                _portData[portNumber].ToolSettings[tool].Cartridge.CartridgeAdj400 = BitConverter.ToInt16(datos, 5);
                _portData[portNumber].ToolSettings[tool].Cartridge.CartridgeGroup = datos[7];
                _portData[portNumber].ToolSettings[tool].Cartridge.CartridgeFamily = datos[8];
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_DESIRED_TEMP)
            {
                // The reply is three bytes. The selected temperature is the unsigned value in
                // bytes 0-1, and it goes to the port status rather than to a tool slot.
                if (datos.Length != 3) return;

                CTemperature actualSelectedTemp = new CTemperature(BitConverter.ToUInt16(datos, 0));
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.SelectedTemp, actualSelectedTemp, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/selectedtemp/{actualSelectedTemp.UTI}");
            }
            else if (command == (byte)EnumCommands.COMM_SET_TOOL_DESIRED_TEMP ||
                     command == (byte)EnumCommands.COMM_SELECT_OR_RUN_TMP_LEVEL ||
                     command == (byte)EnumCommands.COMM_SWITCH_STAND_ON_OFF ||
                     command == (byte)EnumCommands.COMM_SWITCH_TOOL_ON_OFF)
            {
                return;//empty anwser from command TOOLTEMP, or select tool from level or on/off
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_MOSFET_TEMP)
            {
                // The reply is three bytes, and the MOSFET temperature is in bytes 0-1.
                if (datos.Length != 3) return;

                CTemperature temp_Mos = new CTemperature(BitConverter.ToUInt16(datos, 0));
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.Temp_MOS, temp_Mos, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/mostemp/{temp_Mos.UTI}");
            }
            else if (command == (byte)EnumCommands.COMM_GET_TIME_TO_SLEEP_HIBER)
            {
                // The reply is four bytes: bytes 0-1 hold the remaining time and byte 2 the mode
                // the tool will enter next.
                if (datos.Length != 4) return;

                int timeToSleepHibernation = BitConverter.ToUInt16(datos, 0);
                ToolFutureMode futureModeTool = (ToolFutureMode)datos[2];

                // 0xFFFF is treated as no countdown and becomes 0.
                if (timeToSleepHibernation == UInt16.MaxValue) timeToSleepHibernation = 0;

                // The countdown is also forced to 0 while the tool is on the stand, asleep,
                // hibernating or desoldering, or while the extractor flag is off. These flags come
                // from the last tool status reply, so that reply must be processed first for this
                // result to be current.
                if ((_portData[portNumber].ToolStatus.Stand_OnOff == OnOff.ON) ||
                    (_portData[portNumber].ToolStatus.Sleep_OnOff == OnOff.ON) ||
                    (_portData[portNumber].ToolStatus.Hiber_OnOff == OnOff.ON) ||
                    (_portData[portNumber].ToolStatus.Desold_OnOff == OnOff.ON) ||
                    (_portData[portNumber].ToolStatus.Extractor_OnOff == OnOff.OFF)) timeToSleepHibernation = 0;

                // A zero countdown always publishes UNDEFINED as the future mode. For example,
                // 0xFFFF with byte 2 naming a mode publishes 0 and UNDEFINED.
                if (timeToSleepHibernation == 0) futureModeTool = ToolFutureMode.UNDEFINED;

                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.TimeToSleepHibern, timeToSleepHibernation, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/timetosleephibern/{timeToSleepHibernation}");
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.FutureMode_Tool, futureModeTool, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/futuremode/{futureModeTool}");
            }
            else if (command == (byte)EnumCommands.COMM_REMOTE_MODE_ON_OFF)//channge status remote station
            {
                // One byte carries the new remote-mode state, which is stored on the station
                // status rather than on a port.
                if (datos.Length != 1) return;

                OnOff remoteMode = (OnOff)datos[0];
                SetValueFromStation.SetValueAndNotify(ref _stationData.Status.RemoteMode, remoteMode, $"station/{_stationData.Info.UUID}/status/remotemode/{remoteMode}");
            }
            else if (command == (byte)EnumCommands.COMM_REMOTE_MODE_STATUS)
            {
                // The reply is two bytes, and only byte 1 is used. It is cast to RemoteModeStatus
                // and passed to the event without being stored here.
                if (datos.Length != 2) return;

                RemoteModeStatusEvent?.Invoke((RemoteModeStatus)datos[1]);
            }
            else if (command == (byte)EnumCommands.COMM_SELECT_CONTINUTY_MODE_CMD)
            {
                // Two or three bytes are accepted. Byte 0 is the speed and byte 1 the port mask; a
                // third byte is not read.
                if ((datos.Length != 2) && (datos.Length != 3)) return;

                // Only replies from the station's own device number change the continuous-mode
                // settings.
                if (origen == _StationNumDevice)
                {
                    _stationData.Status.ContinuousModeStatus.speed = (CContinuousModeStatus.SpeedContinuousMode)datos[0];
                    // The port flags set here decide how the continuity-mode frames below are
                    // sliced. A mask must arrive before samples can be decoded with the right
                    // layout.
                    _stationData.Status.ContinuousModeStatus.SetPortsFromByte(datos[1]);
                }
            }
            else if (command == (byte)EnumCommands.COMM_CONTINUITY_MODE_CMD)
            {
                // Continuous-mode sample frames are decoded only when they come from the station's
                // own device number; other sources are ignored.
                if (origen == _StationNumDevice)
                {
                    // listPorts maps each sample slot to a port. Slot k holds the k-th enabled
                    // port, counting from port1 to port4.
                    int NPorts = _stationData.Status.ContinuousModeStatus.PortCount();
                    Port[] listPorts = new Port[NPorts];

                    // Each enabled port adds 10 bytes to the expected length. For example, ports 1
                    // and 3 enabled give NPorts 2, listPorts {(Port)0, (Port)2} and an expected
                    // payload of 1 + 20 = 21 bytes.
                    bool[] match = new bool[] { _stationData.Status.ContinuousModeStatus.port1, _stationData.Status.ContinuousModeStatus.port2, _stationData.Status.ContinuousModeStatus.port3, _stationData.Status.ContinuousModeStatus.port4 };
                    int lengthExcepted = 0;
                    int elem = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        if (match[i])
                        {
                            lengthExcepted = lengthExcepted + 10;
                            listPorts[elem] = (Port)i;
                            elem++;
                        }
                    }

                    // Byte 0 is a sequence number, followed by one 10-byte block per enabled port.
                    // Any other length drops the frame without adding a trace entry.
                    if (datos.Length == lengthExcepted + 1)
                    {
                        // Each slot is prefilled with an empty soldering sample so the decoding
                        // loop can cast and fill it.
                        ContinuousModeData data = new ContinuousModeData() { data = new ContinuousModePortData_SOLD[NPorts] };
                        for (int i = 0; i < NPorts; i++) data.data[i] = new ContinuousModePortData_SOLD();

                        for (int element = 0; element < NPorts; element++)
                        {
                            ContinuousModePortData_SOLD elementData = (ContinuousModePortData_SOLD)data.data[element];
                            int lengthPerElement = 10;

                            elementData.port = listPorts[element];

                            // Block k starts at 1 + 10k, so two ports occupy bytes 1-10 and 11-20.
                            // Within a block, bytes 0-3 hold two 16-bit temperatures, bytes 4-7
                            // two 16-bit powers and byte 8 the status bits; byte 9 is not read.
                            int position = 1 + element * lengthPerElement;

                            if (position < datos.Length)
                            {
                                // Each value is assembled low byte first.
                                int measure1 = (((int)datos[position + 1]) << 8 | ((int)datos[position]));
                                int measure2 = (((int)datos[position + 3]) << 8 | ((int)datos[position + 2]));
                                // For the two tweezer tools both channels are averaged with
                                // integer division, so 300 and 311 give 305; every other tool uses
                                // the first channel only. The tool checked is the one last stored
                                // for that port by a tool status reply.
                                if (_portData[(int)elementData.port].ToolStatus.ConnectedTool == GenericStationTools.TWEEZER_TL150 | _portData[(int)elementData.port].ToolStatus.ConnectedTool == GenericStationTools.TWEEZER_TL210) ((ContinuousModePortData_SOLD)data.data[element]).temperature = new CTemperature((int)(measure1 + measure2) / 2);
                                else ((ContinuousModePortData_SOLD)data.data[element]).temperature = new CTemperature(measure1);

                                // Power follows the same two-channel rule four bytes further into
                                // the block.
                                position = 1 + element * lengthPerElement + 4;
                                measure1 = (ushort)(((int)datos[position + 1]) << 8 | ((int)datos[position]));
                                measure2 = (ushort)(((int)datos[position + 3]) << 8 | ((int)datos[position + 2]));
                                if (_portData[(int)elementData.port].ToolStatus.ConnectedTool == GenericStationTools.TWEEZER_TL150 | _portData[(int)elementData.port].ToolStatus.ConnectedTool == GenericStationTools.TWEEZER_TL210) elementData.power = (int)(measure1 + measure2) / 2;
                                else elementData.power = measure1;

                                // Status bits are tested in a fixed order and the first match
                                // wins: 0x01 sleep, 0x02 hibernation, 0x04 stand, 0x08 OK, 0x20
                                // also sleep, otherwise UNDEFINED. For example, 0x05 gives SLEEP,
                                // not STAND.
                                position = 1 + element * lengthPerElement + 4 + 4;
                                if ((datos[position] & 0x01) > 0) elementData.status = ToolStatus_SOLD.SLEEP;
                                else if ((datos[position] & 0x02) > 0) elementData.status = ToolStatus_SOLD.HIBERNATION;
                                else if ((datos[position] & 0x04) > 0) elementData.status = ToolStatus_SOLD.STAND;
                                else if ((datos[position] & 0x08) > 0) elementData.status = ToolStatus_SOLD.OK;
                                else if ((datos[position] & 0x20) > 0) elementData.status = ToolStatus_SOLD.SLEEP;
                                else elementData.status = ToolStatus_SOLD.UNDEFINED;

                                // Bits 4, 6 and 7 are read independently of the status choice and
                                // give the desoldering, soldering and calibrating flags.
                                elementData.desoldering = (OnOff)((datos[position] & 0x10) > 0 ? 1 : 0);
                                elementData.soldering = (OnOff)((datos[position] & 0x40) > 0 ? 1 : 0);
                                elementData.calibrating = (OnOff)((datos[position] & 0x80) > 0 ? 1 : 0);
                            }
                        }

                        // The sequence number comes from byte 0, and the filled frame is appended
                        // to the trace list shared with the base class.
                        data.sequence = datos[0];
                        _traceList.AddData(data);
                    }
                }
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_STATE_PORT)
            {
                // The reply is two bytes. A non-zero byte 0 marks the port as disabled and gives
                // OnOff value 0, while zero gives 1, the same inversion as the QST bit in the
                // status reply.
                if (datos.Length != 2) return;

                OnOff userPortEnabled = (OnOff)(datos[0] != 0 ? 0 : 1);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.EnabledPort, userPortEnabled, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/enabled/{userPortEnabled}");
            }
            else if (command == (byte)EnumCommands.COMM_SET_TOOL_STATE_PORT)
            {
                return;
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_ASSISTANT_JOULES) 
            {
                // The reply is seven bytes: byte 0 is the assistant status, and bytes 1-2 and 3-4
                // are the warning and error thresholds, read as signed 16-bit values. Bytes 5-6
                // are not read.
                if (datos.Length != 7) return;

                // The status accepts either the number 1 or the character '1' as on; anything else
                // is stored as 0.
                OnOff status = (OnOff)(datos[0] == 1 || datos[0] == (byte)'1' ? 1 : 0);
                int warning = BitConverter.ToInt16(datos, 1);
                int error = BitConverter.ToInt16(datos, 3);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.AssistantStatus, status, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/assistantstatus/{status}");
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.AssistantWarningThreshold, warning, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/assistantwarningthreshold/{warning}");
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.AssistantErrorThreshold, error, $"station/{_stationData.Info.UUID}/port/{portNumber}/status/assistanterrorthreshold/{error}");
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_ASSISTANT_JOULES_RESULT) 
            {
                // The reply is seven bytes: similarity in bytes 0-1, soldering duration in tenths
                // of a second in bytes 2-3 and energy in bytes 4-5, each signed 16-bit. Byte 6 is
                // not read.
                if (datos.Length != 7) return;

                int Similarity = BitConverter.ToInt16(datos, 0);
                int sec = BitConverter.ToInt16(datos, 2); 
                int Energy = BitConverter.ToInt16(datos, 4);

                // The three values are written into tempSolderingResult, taken from the port's
                // SolderingResult. They are then announced as three topics: end of soldering with
                // its duration, last energy and last similarity.
                SolderingResult tempSolderingResult = _portData[portNumber].ToolStatus.SolderingResult;
                tempSolderingResult.Energy = Energy;
                tempSolderingResult.Similarity = Similarity;
                tempSolderingResult.TenthsOfSecondSoldering = sec;
                string partialTopic = $"station/{_stationData.Info.UUID}/port/{portNumber}/status/soldering/{OnOff.OFF}/{sec}";
                // These topics go straight to StationMessageMonitor rather than through
                // SetValueAndNotify.
                StationMessageMonitor.GetInstance().StationMessage(partialTopic);
                partialTopic = $"station/{_stationData.Info.UUID}/port/{portNumber}/status/lastsoldering/energy/{Energy}";
                StationMessageMonitor.GetInstance().StationMessage(partialTopic);
                partialTopic = $"station/{_stationData.Info.UUID}/port/{portNumber}/status/lastsoldering/similarity/{Similarity}";
                StationMessageMonitor.GetInstance().StationMessage(partialTopic);
            }

            else if (command == (byte)EnumCommands.COMM_FILES_READ_START) StartReadingFileEvent?.Invoke(true, BitConverter.ToInt32(datos, 1));
            else if (command == (byte)EnumCommands.COMM_FILES_READ_DATA_BLOCK)
            {
                // A read data block starts with a 32-bit value that is passed to the event, and
                // every byte after those four is copied out as the block contents. For example, a
                // 68-byte payload yields a 64-byte block. The payload must hold at least four
                // bytes.
                byte[] memoryBlockRead = new byte[datos.Length - 4];
                Array.Copy(datos, 4, memoryBlockRead, 0, memoryBlockRead.Length);
                BlockReadingFileEvent?.Invoke(BitConverter.ToInt32(datos, 0), memoryBlockRead);
            }
            else if (command == (byte)EnumCommands.COMM_FILES_READ_END_OF_FILE) EndReadingFileEvent?.Invoke();
            else if (command == (byte)EnumCommands.COMM_FILES_WRITE_START) StartWritingFileEvent?.Invoke(true);
            else if (command == (byte)EnumCommands.COMM_FILES_WRITE_DATA_BLOCK) BlockWritingFileEvent?.Invoke(BitConverter.ToInt32(datos, 0), true);
            else if (command == (byte)EnumCommands.COMM_FILES_WRITE_END_OF_TXN) EndWritingFileEvent?.Invoke();
            else if (command == (byte)EnumCommands.COMM_FILES_GET_NUMBER_OF_FILES) FileCountEvent?.Invoke(BitConverter.ToInt32(datos, 0));
            else if (command == (byte)EnumCommands.COMM_FILES_GET_FILE_NAME)
            {
                // Zero bytes are dropped wherever they appear, not only at the end, before the
                // rest is read as ASCII. For example, "A\0B\0\0" yields "AB".
                List<byte> bytesArrayFiltered = new List<byte>();
                foreach (var by in datos)
                {
                    if (by != 0) bytesArrayFiltered.Add(by);
                }
                FileNameEvent?.Invoke(System.Text.Encoding.ASCII.GetString(bytesArrayFiltered.ToArray()));
            }
            else if (command == (byte)EnumCommands.COMM_FILES_DELETE_START) DeletedFileNameEvent?.Invoke(true);
            else if (command == (byte)EnumCommands.COMM_COMMAND_SET_CURRENT_PROFILE)
            {
                // This reply names its own port: the last byte is the port index and overrides the
                // one taken from the sent request.
                if (datos.Length == 0) return;

                portNumber = datos[datos.Length - 1];
                // An index past the port array ends processing without storing anything.
                if (portNumber >= _portData.Length) return;

                // Resize replaces the local reference with a shorter copy that lacks the port
                // byte, and the caller's array is not altered. The remaining bytes are read as the
                // ASCII profile name.
                Array.Resize(ref datos, datos.Length - 1);
                string profileName = System.Text.Encoding.ASCII.GetString(datos);

                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].ToolStatus.SelectedProfile, profileName, $"station/{_stationData.Info.UUID}/port/{portNumber}/profile/selectedprofile/{profileName}");
            }
            else if (command == (byte)EnumCommands.COMM_GET_QST_ENABLE_STATION) 
            {
                // QST enable here and QST status below are one byte each and are stored as
                // station-wide settings, not per port.
                if (datos.Length != 1) return;

                OnOff qstEnable = (OnOff)datos[0];
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.QSTActivate, qstEnable, $"station/{_stationData.Info.UUID}/settings/qstactivated/{qstEnable}");
            }
            else if (command == (byte)EnumCommands.COMM_GET_QST_STATUS_STATION)
            {
                if (datos.Length != 1) return;

                OnOff qstStatus = (OnOff)datos[0];
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.QSTStatus, qstStatus, $"station/{_stationData.Info.UUID}/settings/qststatus/{qstStatus}");
            }
            else if (command == (byte)EnumCommands.COMM_MAX_TEMP_GET) 
            {
                // Maximum and minimum temperatures are two-byte unsigned values wrapped in
                // CTemperature.
                if (datos.Length != 2) return;

                CTemperature MaxTempStation = new CTemperature(BitConverter.ToUInt16(datos, 0));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MaxTemp, MaxTempStation, $"station/{_stationData.Info.UUID}/settings/maxtemp/{MaxTempStation.UTI}");
            }
            else if (command == (byte)EnumCommands.COMM_MIN_TEMP_GET)
            {
                if (datos.Length != 2) return;

                CTemperature MinTempStation = new CTemperature(BitConverter.ToUInt16(datos, 0));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MinTemp, MinTempStation, $"station/{_stationData.Info.UUID}/settings/mintemp/{MinTempStation.UTI}");
            }
            else if (command == (byte)EnumCommands.COMM_POWER_LIMIT_VALUE_GET)
            {
                if (datos.Length != 2) return;

                // The power limit is widened to int because the setting is stored as int; the
                // topic prints the same number.
                ushort pLimit = BitConverter.ToUInt16(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PowerLimit, (int)pLimit, $"station/{_stationData.Info.UUID}/settings/powerlimit/{pLimit}");
            }
            else if (command == (byte)EnumCommands.COMM_PIN_CODE_GET) 
            {
                // The PIN must be exactly four bytes and is decoded as UTF-8 text; other lengths
                // are ignored.
                if (datos.Length != 4) return;

                string PIN = System.Text.Encoding.UTF8.GetString(datos);
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PIN, PIN, $"station/{_stationData.Info.UUID}/settings/pin/{PIN}");
            }
            else if (command == (byte)EnumCommands.COMM_ERROR_STATUS_GET) 
            {
                // A one-byte station error code is cast to StationError and stored on the station
                // status.
                if (datos.Length != 1) return;

                StationError errorStationValue = (StationError)datos[0];
                SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ErrorStation, errorStationValue, $"station/{_stationData.Info.UUID}/status/errorstation/{errorStationValue}");
            }
            else if (command == (byte)EnumCommands.COMM_TRAFO_TEMP_GET) 
            {
                // The transformer temperature is an unsigned 16-bit value in two bytes.
                if (datos.Length != 2) return;

                CTemperature tempTRAFO = new CTemperature(BitConverter.ToUInt16(datos, 0));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Status.TempTRAFO, tempTRAFO, $"station/{_stationData.Info.UUID}/status/trafotemp/{tempTRAFO.UTI}");
            }
            else if (command == (byte)EnumCommands.COMM_NICKNAME_GET) 
            {
                // There is no length check, so any payload, including an empty one, becomes the
                // station name.
                string nickname = System.Text.Encoding.UTF8.GetString(datos);
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Name, nickname, $"station/{_stationData.Info.UUID}/settings/name/{nickname}");
            }
            else if (command == (byte)EnumCommands.COMM_RS485_PASS_THROUGH_GET || 
                     command == (byte)EnumCommands.COMM_RS485_PASS_THROUGH_SET ||
                     command == (byte)EnumCommands.COMM_GET_TOOL_ATTACH_STATE)
            {
                return; //there is not anwser for COMM_COMM_RS485_PASS_THROUGH
            }
            else if(command == (byte)EnumCommands.COMM_GET_TYPE_OF_GROUND)
            {
                // One byte is cast to TypeOfGround.
                if (datos.Length != 1) return;

                TypeOfGround tG = (TypeOfGround)datos[0];
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.TypeOfGround, tG, $"station/{_stationData.Info.UUID}/settings/typeofground/{tG}");
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_PLUG_MINUTES_COUNTER)
            {
                // Counter replies are five bytes: bytes 0-3 hold a 32-bit count and byte 4 is not
                // read. Every total and partial counter branch below uses this layout, each
                // writing one field for the port named by the request.
                if (datos.Length != 5) return;

                int minutes = BitConverter.ToInt32(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].Counters.ContPlugMinutes, minutes, $"station/{_stationData.Info.UUID}/port/{portNumber}/counters/plugminutes/{minutes}");
            }
            else if (command == (byte)EnumCommands.COMM_RESET_TOOL_PLUG_MINUTES_COUNTER)
            {
                // Counter reset replies carry nothing to store.
                return;
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_WORK_MINUTES_COUNTER)
            {
                if (datos.Length != 5) return;

                int minutes = BitConverter.ToInt32(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].Counters.ContWorkMinutes, minutes, $"station/{_stationData.Info.UUID}/port/{portNumber}/counters/workminutes/{minutes}");
            }
            else if (command == (byte)EnumCommands.COMM_RESET_TOOL_WORK_MINUTES_COUNTER)
            {
                return;
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_SLEEP_MINUTES_COUNTER)
            {
                if (datos.Length != 5) return;

                int minutes = BitConverter.ToInt32(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].Counters.ContSleepMinutes, minutes, $"station/{_stationData.Info.UUID}/port/{portNumber}/counters/sleepminutes/{minutes}");
            }
            else if (command == (byte)EnumCommands.COMM_RESET_TOOL_SLEEP_MINUTES_COUNTER)
            {
                return;
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_HIBER_MINUTES_COUNTER)
            {
                if (datos.Length != 5) return;

                int minutes = BitConverter.ToInt32(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].Counters.ContHiberMinutes, minutes, $"station/{_stationData.Info.UUID}/port/{portNumber}/counters/hiberminutes/{minutes}");
            }
            else if (command == (byte)EnumCommands.COMM_RESET_TOOL_HIBER_MINUTES_COUNTER)
            {
                return;
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_IDLE_MINUTES_COUNTER)
            {
                if (datos.Length != 5) return;

                int minutes = BitConverter.ToInt32(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].Counters.ContIdleMinutes, minutes, $"station/{_stationData.Info.UUID}/port/{portNumber}/counters/idleminutes/{minutes}");
            }
            else if (command == (byte)EnumCommands.COMM_RESET_TOOL_IDLE_MINUTES_COUNTER)
            {
                return;
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_SLEEP_CYCLES_COUNTER)
            {
                if (datos.Length != 5) return;

                int minutes = BitConverter.ToInt32(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].Counters.ContSleepCycles, minutes, $"station/{_stationData.Info.UUID}/port/{portNumber}/counters/sleepcycles/{minutes}");
            }
            else if (command == (byte)EnumCommands.COMM_RESET_TOOL_SLEEP_CYCLES_COUNTER)
            {
                return;
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_DESOLD_CYCLES_COUNTER)
            {
                if (datos.Length != 5) return;

                int minutes = BitConverter.ToInt32(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].Counters.ContDesoldCycles, minutes, $"station/{_stationData.Info.UUID}/port/{portNumber}/counters/desoldcycles/{minutes}");
            }
            else if (command == (byte)EnumCommands.COMM_RESET_TOOL_DESOLD_CYCLES_COUNTER)
            {
                return;
            }
            else if ((command == (byte)EnumCommands.COMM_CONTINUITY_MODE)||
                     (command == (byte)EnumCommands.COMM_CONTINUITY_MODE_128)||
                     (command == (byte)EnumCommands.COMM_CONTINUITY_MODE_129))
            {
                // These continuity-mode frames need no decoding. COMM_CONTINUITY_MODE_129 may
                // arrive unasked, but it also ends here.
                return;
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_PLUG_MINUTES_PARTIAL_CTRL)
            {
                // Partial counters use the same five-byte layout as the totals above, but they
                // write to PartialCounters and publish under the counterspartial path.
                if (datos.Length != 5) return;

                int minutes = BitConverter.ToInt32(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].PartialCounters.ContPlugMinutes, minutes, $"station/{_stationData.Info.UUID}/port/{portNumber}/counterspartial/plugminutes/{minutes}");
            }
            else if (command == (byte)EnumCommands.COMM_RESET_TOOL_PLUG_MINUTES_PARTIAL_CTRL)
            {
                return;
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_WORK_MINUTES_PARTIAL_CTRL)
            {
                if (datos.Length != 5) return;

                int minutes = BitConverter.ToInt32(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].PartialCounters.ContWorkMinutes, minutes, $"station/{_stationData.Info.UUID}/port/{portNumber}/counterspartial/workminutes/{minutes}");
            }
            else if (command == (byte)EnumCommands.COMM_RESET_TOOL_WORK_MINUTES_PARTIAL_CTRL)
            {
                return;
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_SLEEP_MINUTES_PARTIAL_CTRL)
            {
                if (datos.Length != 5) return;

                int minutes = BitConverter.ToInt32(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].PartialCounters.ContSleepMinutes, minutes, $"station/{_stationData.Info.UUID}/port/{portNumber}/counterspartial/sleepminutes/{minutes}");
            }
            else if (command == (byte)EnumCommands.COMM_RESET_TOOL_SLEEP_MINUTES_PARTIAL_CTRL)
            {
                return;
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_HIBER_MINUTES_PARTIAL_CTRL)
            {
                if (datos.Length != 5) return;

                int minutes = BitConverter.ToInt32(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].PartialCounters.ContHiberMinutes, minutes, $"station/{_stationData.Info.UUID}/port/{portNumber}/counterspartial/hiberminutes/{minutes}");
            }
            else if (command == (byte)EnumCommands.COMM_RESET_TOOL_HIBER_MINUTES_PARTIAL_CTRL)
            {
                return;
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_IDLE_MINUTES_PARTIAL_CTRL)
            {
                if (datos.Length != 5) return;

                int minutes = BitConverter.ToInt32(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].PartialCounters.ContIdleMinutes, minutes, $"station/{_stationData.Info.UUID}/port/{portNumber}/counterspartial/idleminutes/{minutes}");
            }
            else if (command == (byte)EnumCommands.COMM_RESET_TOOL_IDLE_MINUTES_PARTIAL_CTRL)
            {
                return;
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_SLEEP_CYCLES_PARTIAL_CTRL)
            {
                if (datos.Length != 5) return;

                int minutes = BitConverter.ToInt32(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].PartialCounters.ContSleepCycles, minutes, $"station/{_stationData.Info.UUID}/port/{portNumber}/counterspartial/sleepcycles/{minutes}");
            }
            else if (command == (byte)EnumCommands.COMM_RESET_TOOL_SLEEP_CYCLES_PARTIAL_CTRL)
            {
                return;
            }
            else if (command == (byte)EnumCommands.COMM_GET_TOOL_DESOLD_CYCLES_PARTIAL_CTRL)
            {
                if (datos.Length != 5) return;

                int minutes = BitConverter.ToInt32(datos, 0);
                SetValueFromStation.SetValueAndNotify(ref _portData[portNumber].PartialCounters.ContDesoldCycles, minutes, $"station/{_stationData.Info.UUID}/port/{portNumber}/counterspartial/desoldcycles/{minutes}");
            }
            else if (command == (byte)EnumCommands.COMM_RESET_TOOL_DESOLD_CYCLES_PARTIAL_CTRL)
            {
                return;
            }
            else if (command == (byte)EnumCommands.COMM_CONTROL_MODE_ANSWER)
            {
                // The control-mode answer is text. When it contains a colon, only the part between
                // the first and any second colon is kept. The trimmed result equal to "C" in
                // either case selects COM, and anything else selects LOCAL. For example, "CM: c"
                // gives COM and "L" gives LOCAL.
                if (datos.Length == 0) return;

                string cadena = System.Text.Encoding.UTF8.GetString(datos);

                string charResponse;
                if (cadena.IndexOf(":") >= 0 ) charResponse = cadena.Split(':')[1].Trim();
                else charResponse = cadena.Trim();

                ControlModeConnection controlMode = charResponse.ToUpper() == "C" ? ControlModeConnection.COM : ControlModeConnection.LOCAL;
                // The topic carries the numeric value of the enum, not its name.
                SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ControlMode, controlMode, $"station/{_stationData.Info.UUID}/status/controlmode/{(int)controlMode}");
            }
            else if (command == (byte)EnumCommands.COMM_ETHERNET_PARAMETERS) //update parameters ethernet in station//response to COMM_ETHERNET_PARAMETERS_GET, COMM_ETHERNET_PARAMETERS
            {
                // The reply is twenty-three bytes: byte 0 is the DHCP flag, followed by five
                // 4-byte addresses (IP, mask, gateway, DNS1 and DNS2) at offsets 1, 5, 9, 13 and
                // 17. The port number is in bytes 21-22.
                if (datos.Length != 23) return;

                OnOff dhcp = (OnOff)datos[0];
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Ethernet.DHCP, dhcp, $"station/{_stationData.Info.UUID}/settings/ethernet/dhcp/{dhcp}");

                // Each address arrives with its last octet first, so its four bytes are reversed
                // before building the IPAddress. For example, bytes 1-4 = {1, 0, 168, 192} give
                // 192.168.0.1.
                byte[] IP = new byte[4];
                IP[0] = datos[4];
                IP[1] = datos[3];
                IP[2] = datos[2];
                IP[3] = datos[1];
                IPAddress IP_ = new IPAddress(IP);
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Ethernet.IP, IP_, $"station/{_stationData.Info.UUID}/settings/ethernet/ip/{IP_.ToString()}");

                // The same four-byte buffer is refilled for the mask, gateway and both DNS
                // addresses.
                IP[0] = datos[8];
                IP[1] = datos[7];
                IP[2] = datos[6];
                IP[3] = datos[5];
                IPAddress MASK = new IPAddress(IP);
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Ethernet.Mask, MASK, $"station/{_stationData.Info.UUID}/settings/ethernet/mask/{MASK.ToString()}");

                IP[0] = datos[12];
                IP[1] = datos[11];
                IP[2] = datos[10];
                IP[3] = datos[9];
                IPAddress Gateway = new IPAddress(IP);
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Ethernet.Gateway, Gateway, $"station/{_stationData.Info.UUID}/settings/ethernet/gateway/{Gateway.ToString()}");

                IP[0] = datos[16];
                IP[1] = datos[15];
                IP[2] = datos[14];
                IP[3] = datos[13];
                IPAddress DNS1 = new IPAddress(IP);
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Ethernet.DNS1, DNS1, $"station/{_stationData.Info.UUID}/settings/ethernet/dns1/{DNS1.ToString()}");

                IP[0] = datos[20];
                IP[1] = datos[19];
                IP[2] = datos[18];
                IP[3] = datos[17];
                IPAddress DNS2 = new IPAddress(IP);
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Ethernet.DNS2, DNS2, $"station/{_stationData.Info.UUID}/settings/ethernet/dns2/{DNS2.ToString()}");

                // The port number comes from bytes 21-22 in BitConverter's machine byte order.
                ushort IP_Port = BitConverter.ToUInt16(datos, 21);
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Ethernet.Port, IP_Port, $"station/{_stationData.Info.UUID}/settings/ethernet/port/{IP_Port}");
            }

            else if (command == (byte)EnumCommands.COMM_WIRELESS_CONTROL_MODE_ANSWER) //response to COMM_WIRELESS_CONTROL_MODE_SET
            {
                // The wireless answer follows the same text rule as the wired control-mode answer
                // above, and both write the same ControlMode field.
                if (datos.Length == 0) return;

                string cadena = System.Text.Encoding.UTF8.GetString(datos);

                string charResponse;
                if (cadena.IndexOf(":") >= 0) charResponse = cadena.Split(':')[1].Trim();
                else charResponse = cadena.Trim();

                ControlModeConnection controlMode = charResponse.ToUpper() == "C" ? ControlModeConnection.COM : ControlModeConnection.LOCAL;
                SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ControlMode, controlMode, $"station/{_stationData.Info.UUID}/status/controlmode/{(int)controlMode}");
            }
            else if (command == (byte)EnumCommands.COMM_ROBOT_REMOTE_MODE_PARAMETERS) //update parameters robot in station
            {
                // The reply is seven bytes that mix raw numbers and ASCII characters. Each field
                // is tested both as a byte and, where needed, as a character of the UTF-8 copy.
                if (datos.Length != 7) return;

                string receivedCommand = System.Text.Encoding.UTF8.GetString(datos);
                // Byte 0 is cast straight to the robot speed enum.
                CRobotData.RobotSpeed velocity = (CRobotData.RobotSpeed)datos[0];
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Speed, velocity, $"station/{_stationData.Info.UUID}/settings/robot/speed/{velocity}");

                // Data bits accept either a raw value 0-9 or an ASCII digit, so '8' (0x38) becomes
                // 8.
                ushort dataBits = datos[1] >= 0 && datos[1] <= 9 ? Convert.ToUInt16(datos[1]) : Convert.ToUInt16(datos[1] - 0x30);
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.DataBits, dataBits, $"station/{_stationData.Info.UUID}/settings/robot/databits/{dataBits}");

                CRobotData.RobotParity parity = CRobotData.RobotParity.NONE;
                // Parity is the character at position 2: E or e gives EVEN, O or o gives ODD, and
                // anything else leaves NONE.
                switch (receivedCommand.Substring(2, 1))
                {
                    case "E":
                    case "e":
                        parity = CRobotData.RobotParity.EVEN;
                        break;
                    case "O":
                    case "o":
                        parity = CRobotData.RobotParity.ODD;
                        break;
                }
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Parity, parity, $"station/{_stationData.Info.UUID}/settings/robot/parity/{parity}");

                // Two stop bits are used when byte 3 is the raw value 2 or the character '2';
                // otherwise one.
                CRobotData.RobotStop stopBits = (datos[3] == 0x02 || receivedCommand.Substring(3, 1) == "2") ? CRobotData.RobotStop.BIT_2 : CRobotData.RobotStop.BIT_1;
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.StopBits, stopBits, $"station/{_stationData.Info.UUID}/settings/robot/stopbits/{stopBits}");

                // The ASCII protocol is used when byte 4 is the raw value 1 or the character '1';
                // otherwise binary.
                CRobotData.RobotProtocol protocol = (datos[4] == 0x01 || receivedCommand.Substring(4, 1) == "1") ? CRobotData.RobotProtocol.ASCII : CRobotData.RobotProtocol.BINARY;
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Protocol, protocol, $"station/{_stationData.Info.UUID}/settings/robot/protocol/{protocol}");

                // The address is two decimal digits in bytes 5 and 6, and byte 5 alone decides
                // whether both are raw or ASCII. For example, '1','2' gives (0x31-0x30)*10 +
                // (0x32-0x30) = 12, and raw {1, 2} also gives 12.
                ushort id;
                if (datos[5] >= 0 && datos[5] <= 9)
                {
                    id = Convert.ToUInt16(datos[5] * 10);
                    id += Convert.ToUInt16(datos[6]);
                }
                else
                {
                    id = Convert.ToUInt16((datos[5] - 0x30) * 10);
                    id += Convert.ToUInt16(datos[6] - 0x30);
                }
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Address, id, $"station/{_stationData.Info.UUID}/settings/robot/address/{id}");
            }
            else if (command == (byte)EnumCommands.COMM_ROBOT_REMOTE_MODE_PARAMETERS_STATUS_GET)
            {
                // The reply is one character: C or c means on, and anything else means off.
                if (datos.Length != 1) return;

                string status = System.Text.Encoding.UTF8.GetString(datos);
                OnOff statusValue = OnOff.OFF;
                if (status == "C" || status == "c")
                {
                    statusValue = OnOff.ON;
                }
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Status, statusValue, $"station/{_stationData.Info.UUID}/settings/robot/status/{statusValue}");
            }
            else if (command == (byte)EnumCommands.COMM_PERIPHERAL_PORT_COUNT) 
            {
                // One byte gives the number of peripherals, and the list is grown or trimmed to
                // exactly that size.
                if (datos.Length != 1) return;

                int peripheralsCountInStation = datos[0];
                // Missing entries are appended with their list index, so indices stay 0 to
                // count-1. For example, 1 entry and a count of 3 adds entries 1 and 2.
                while (_stationData.Peripherals.Count < peripheralsCountInStation)// add virtual peripheral if not exist
                {
                    _stationData.Peripherals.Add(new CPeripheralData(_stationData.Peripherals.Count));
                }
                // Entries beyond the count are removed from the end, so 5 entries and a count of 3
                // remove entries 3 and 4. When the list already has at most that many entries, the
                // range is empty and nothing is removed.
                _stationData.Peripherals.RemoveRange(peripheralsCountInStation, _stationData.Peripherals.Count - peripheralsCountInStation);// delete not exits peripherals
            }
            else if (command == (byte)EnumCommands.COMM_PERIPHERAL_PORT_INFO)
            {
                // The reply is thirty-one bytes: thirty characters of fixed-width text followed by
                // the peripheral index in byte 30. Entries must already exist from a count reply,
                // or the index check below drops the frame.
                if (datos.Length != 31) return;

                int ipPeripheral = datos[30];
                if (ipPeripheral >= _stationData.Peripherals.Count) return;

                // The whole payload, index byte included, is decoded as text and sliced at fixed
                // offsets: 0-1 version, 2-5 hash, 6-19 date-time, 20-21 type, 22-23 port, 24-25
                // work function, 26-27 mode and 28-29 delay.
                string response = System.Text.Encoding.UTF8.GetString(datos);

                // A version that is not a number is stored as 0, because TryParse sets its out
                // value to 0 on failure.
                Int16.TryParse(response.Substring(0, 2), out short version);
                _stationData.Peripherals[ipPeripheral].Version = version;

                _stationData.Peripherals[ipPeripheral].Hash_MCU_UID = response.Substring(2, 4);

                _stationData.Peripherals[ipPeripheral].DateTime = response.Substring(6, 14);

                string functionType = response.Substring(20, 2);
                // Unrecognised type codes map to the unknown type.
                switch (functionType)
                {
                    case "PD":
                        _stationData.Peripherals[ipPeripheral].Type = CPeripheralData.PeripheralType.PD;
                        break;
                    case "MS":
                        _stationData.Peripherals[ipPeripheral].Type = CPeripheralData.PeripheralType.MS;
                        break;
                    case "MN":
                        _stationData.Peripherals[ipPeripheral].Type = CPeripheralData.PeripheralType.MNR;
                        break;
                    case "FS":
                        _stationData.Peripherals[ipPeripheral].Type = CPeripheralData.PeripheralType.FS;
                        break;
                    case "MV":
                        _stationData.Peripherals[ipPeripheral].Type = CPeripheralData.PeripheralType.MV;
                        break;
                    default:
                        _stationData.Peripherals[ipPeripheral].Type = CPeripheralData.PeripheralType.unknown;
                        break;
                }

                string portNumberStr = response.Substring(22, 2);
                // Port codes "00" to "03" map to ports 1 to 4; any other code is stored as Port
                // value -1.
                switch (portNumberStr)
                {
                    case "00":
                        _stationData.Peripherals[ipPeripheral].PortAttached = Port.PORT_1;
                        break;
                    case "01":
                        _stationData.Peripherals[ipPeripheral].PortAttached = Port.PORT_2;
                        break;
                    case "02":
                        _stationData.Peripherals[ipPeripheral].PortAttached = Port.PORT_3;
                        break;
                    case "03":
                        _stationData.Peripherals[ipPeripheral].PortAttached = Port.PORT_4;
                        break;
                    default:
                        _stationData.Peripherals[ipPeripheral].PortAttached = (Port)(-1);
                        break;
                }

                string workFunction = response.Substring(24, 2);
                // Unrecognised work functions are stored as a -1 cast rather than rejected.
                switch (workFunction)
                {
                    case "SL":
                        _stationData.Peripherals[ipPeripheral].WorkFunction = CPeripheralData.PeripheralFunction.SLEEP;
                        break;
                    case "EX":
                        _stationData.Peripherals[ipPeripheral].WorkFunction = CPeripheralData.PeripheralFunction.EXTRACT;
                        break;
                    case "MO":
                        _stationData.Peripherals[ipPeripheral].WorkFunction = CPeripheralData.PeripheralFunction.MODE_ONOFF;
                        break;
                    default:
                        _stationData.Peripherals[ipPeripheral].WorkFunction = (CPeripheralData.PeripheralFunction)(-1);
                        break;
                }

                string mode = response.Substring(26, 2);
                // Activation mode follows the same rule: PS and PL are recognised, and anything
                // else is stored as -1.
                switch (mode)
                {
                    case "PS":
                        _stationData.Peripherals[ipPeripheral].ActivationMode = CPeripheralData.PeripheralActivation.PASSIVE;
                        break;
                    case "PL":
                        _stationData.Peripherals[ipPeripheral].ActivationMode = CPeripheralData.PeripheralActivation.PULSE;
                        break;
                    default:
                        _stationData.Peripherals[ipPeripheral].ActivationMode = (CPeripheralData.PeripheralActivation)(-1);
                        break;
                }

                // The delay time follows the same rule as the version, so non-numeric text stores
                // 0.
                Int16.TryParse(response.Substring(28, 2), out short delayTime);
                _stationData.Peripherals[ipPeripheral].DelayTime = delayTime;

            }
            else if (command == (byte)EnumCommands.COMM_PERIPHERAL_PORT_STATUS_INFO)
            {
                // The reply is three bytes: byte 0 is the active flag, byte 1 a status character
                // and byte 2 the peripheral index, which is checked against the current list size.
                if (datos.Length != 3) return;

                int ipPeripheral = datos[2];
                if (ipPeripheral >= _stationData.Peripherals.Count) return;

                _stationData.Peripherals[ipPeripheral].StatusActive = (OnOff)datos[0];

                // C, O and K map to closed, open and not connected. Any other character leaves
                // StatusPD at its previous value.
                if (Convert.ToChar(datos[1]) == 'C')
                {
                    _stationData.Peripherals[ipPeripheral].StatusPD = CPeripheralData.PeripheralStatusPD.CLOSE;
                }
                else if (Convert.ToChar(datos[1]) == 'O')
                {
                    _stationData.Peripherals[ipPeripheral].StatusPD = CPeripheralData.PeripheralStatusPD.OPEN;
                }
                else if (Convert.ToChar(datos[1]) == 'K')
                {
                    _stationData.Peripherals[ipPeripheral].StatusPD = CPeripheralData.PeripheralStatusPD.NOT_CONNECTED;
                }
            }
        }
    }
}
