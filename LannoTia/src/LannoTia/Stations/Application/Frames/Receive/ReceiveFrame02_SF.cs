/*
 * Decodes replies and unsolicited frames from stations that speak the SF protocol, and turns them
 * into updates of the shared station and port data. MessageWithoutRequest marks which commands may
 * arrive with no pending request, GetPortAndTool reports port 0 and tool 0 for every frame, and
 * ProcessMessage dispatches on the command byte. Most cases check the payload length, read small
 * fields from fixed byte offsets and store each value through
 * SetValueFromStation.SetValueAndNotify, with a StationEvent naming the station UUID and, for port
 * data, the port. Handshake, transaction and flash-programming replies only raise the matching
 * events. Some cases depend on earlier frames: events carry the UUID stored from a
 * RequestGeneralData reply, and feeding status is read according to the dispenser mode stored from
 * an earlier DispenserMode reply.
 */
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Stations.Application.Uuid;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Thermocouple;
using LannoTia.Stations.SoldStation.Constants;
using System;
using LannoTia.Shared.App.Domain;
using System.Text;

namespace LannoTia.Stations.Application.Frames.Receive
{
    /// <summary>
    /// Receive Frame for SF Protocol stations
    /// </summary>
    class ReceiveFrame02_SF : ReceiveFrame
    {
        /// <summary>
        /// Passes every argument on to the base constructor, with null in the fourth base slot;
        /// this class adds no state of its own and works only on the inherited _stationData,
        /// _portData and _StationNumDevice.
        /// </summary>
        internal ReceiveFrame02_SF(StationData stationData, ExternalTC[] externalTcData, PortData[] portData, Modules.CommunicationMILEVIA.StationCommunication.StationCom station_Com, byte stationNumDevice)
                         : base(stationData, externalTcData, portData, null, station_Com, stationNumDevice)
        {
        }

        /// <summary> Obtain the port and tool from frame </summary>
        /// <param name="messageInt"> Message int </param>
        /// <returns> Port and tool values </returns>
        protected override (int port, int tool) GetPortAndTool(StationFrame messageInt)
        {
            // The frame content is ignored: every frame reports port 0 and tool 0. Any
            // port-indexed write that uses this result therefore targets the first entry of the
            // port data array.
            return (0, 0);
        }

        /// <summary> Determines whether is message without request </summary>
        /// <param name="command"> Command </param>
        /// <returns> TRUE if it message without request, FALSE if not </returns>
        protected override bool MessageWithoutRequest(byte command)
        {
            // Returns true for exactly six commands and false for every other byte, including
            // commands that ProcessMessage handles.
            switch (command)
            {
                // Handshake
                case StationCommand.SF.Connection:
                // PING
                case StationCommand.SF.Ping:
                // Station unsolicited status IRON 
                case StationCommand.SF.MessageUnsolicitedDataReceived:
                // Station unsolicited status 
                case StationCommand.SF.MessageUnsolicitedPortOff:
                // Station unsolicited status 
                case StationCommand.SF.MessageUnsolicitedContinuousMode:
                // Protocol and version
                case StationCommand.SF.ProtocolAndVersion:
                    // The six cases fall through to one shared return, so adding a command to this
                    // set only needs another case label above this line.
                    return true;

                // Every command not listed above, including replies such as ENDCommand or
                // ProgramList, is reported as not being a message without request.
                default:
                    return false;
            }
        }

        /// <summary> Process the messages from Station </summary>
        /// <param name="numstream"> number Stream</param>
        /// <param name="datos"> Frame data </param>
        /// <param name="command"> Command </param>
        /// <param name="origen"> Origen </param>
        /// <param name="port"> Port </param>
        /// <param name="tool"> Tool </param>
        protected override void ProcessMessage(uint numstream, byte[] datos, byte command, byte origen, int port, int tool)
        {
            // Each case below checks its payload length first and returns early on a mismatch, so
            // a malformed frame leaves all stored data and events untouched. Valid payloads are
            // decoded and written into _stationData or _portData[port], and most writes go through
            // SetValueAndNotify with one event entry per value. Commands with no case fall to the
            // default branch and are ignored.
            switch (command)
            {
                // Handshake response
                case StationCommand.SF.Connection:
                    // The null-conditional call means a handshake with no subscriber is simply
                    // dropped; no state is changed here.
                    HandshakeEvent?.Invoke();

                    break;

                // TOD command
                case StationCommand.SF.TODCommand:
                    // The ACK has already been received, the TOD command has nothing to do

                    break;

                // END command
                case StationCommand.SF.ENDCommand:
                    // The stream number is handed to the subscriber so it can match this END to
                    // the transaction it started.
                    EndedTransactionEvent?.Invoke(numstream);
                    break;

                // NACK command
                case StationCommand.SF.NACKCommand:
                    // As with END, the stream number identifies which pending transaction the
                    // station rejected.
                    NACKTransactionEvent?.Invoke(numstream);
                    break;

                // EOT command
                case StationCommand.SF.EOTCommand:
                    // Nothing to do
                    break;

                // SLEEP command
                case StationCommand.SF.SleepCommand:
                    // Nothing to do
                    break;

                // Request General Data
                case StationCommand.SF.RequestGeneralData:
                    // Parse Device UUID
                    UuidGenerator station_UID = new UuidGenerator(datos);
                    // The whole payload goes to UuidGenerator. Every StationEvent built later
                    // reads this UUID as its StationId, so events raised before this reply arrives
                    // carry whatever UUID was stored earlier.
                    _stationData.Info.UUID = station_UID.UID;
                    break;

                // General Data IRON
                case StationCommand.SF.GeneralDataIron:
                // General Data VOIDING
                case StationCommand.SF.GeneralDataSolder:
                    // This filter is for devices with version 2.x
                    break;

                // Protocol and version 
                case StationCommand.SF.ProtocolAndVersion:
                    // An empty payload leaves every version field unchanged.
                    if (datos.Length == 0)
                    {
                        return;
                    }
                    // The payload is UTF-8 text with colon-separated fields. For example,
                    // "P:M_T_3:S:H" splits into protocol "P", model group "M_T_3", software "S"
                    // and hardware "H".
                    string messageUTF8 = Encoding.UTF8.GetString(datos);
                    string[] split_message = messageUTF8.Split(':');

                    // Fewer than four fields stores nothing. Fields after the fourth are ignored.
                    if (split_message.Length < 4)
                    {
                        return;
                    }
                    string _protocol = split_message[0];
                    // The model field is split on underscores into model, type and numeric
                    // version: "M_T_3" gives "M", "T" and 3, while a plain "M" gives "M", an empty
                    // type and version -1.
                    string[] _model = split_message[1].Split('_');
                    string _model_support = _model[0];
                    string _model_type = "";
                    if (_model.Length > 1)
                    {
                        _model_type = _model[1];
                    }
                    // The version stays -1 both when it is missing and when its text is not an
                    // integer, such as "M_T_x".
                    int _model_version = -1;
                    if (_model.Length > 2)
                    {
                        if (int.TryParse(_model[2], out int aux_model_version))
                            _model_version = aux_model_version;
                    }
                    string _version_soft = split_message[2];
                    string _version_hard = split_message[3];
                    // Values are parsed whatever the origin, but they are stored only when the
                    // frame comes from this station's own device number. Replies from other device
                    // numbers are discarded.
                    if (origen == _StationNumDevice)
                    {
                        _stationData.Info.Protocol = _protocol;
                        _stationData.Info.Model = _model_support;
                        _stationData.Info.ModelType = _model_type;
                        _stationData.Info.ModelVersion = _model_version;
                        _stationData.Info.Version_Software = _version_soft;
                        _stationData.Info.Version_Hardware = _version_hard;
                    }

                    break;

                // Clearing flash finished
                case StationCommand.SF.ClearingFlashFinished:
                    // The four flash-programming replies below carry no data used here. Each one,
                    // with no payload check, only raises its own event for whoever drives the
                    // flashing sequence.
                    ClearingFlashFinishedEvent?.Invoke();
                    break;

                // Address memory flash finished
                case StationCommand.SF.AddressMemoryFlashFinished:
                    AddressMemoryFlashFinishedEvent?.Invoke();
                    break;

                // Data memory flash finished
                case StationCommand.SF.DataMemoryFlashFinished:
                    DataMemoryFlashFinishedEvent?.Invoke();
                    break;

                // End Prog finished
                case StationCommand.SF.EndProgFinished:
                    EndProgFinishedEvent?.Invoke();
                    break;

                // Dispenser mode (reduced frame)
                case StationCommand.SF.DispenserMode:
                    // Byte 0 is the mode and byte 1 is the selected program. Any other length is
                    // ignored.
                    if (datos.Length != 2)
                    {
                        return;
                    }

                    // The byte is cast with no range check, so any value becomes a DispenserMode.
                    DispenserMode mode = (DispenserMode)datos[0];

                    // The event carries the port so that subscribers can tell which tool's mode
                    // changed.
                    StationEvent Event = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port
                    };

                    // The mode is reported as its numeric byte value, not as a name.
                    Event.Events.Add(("dispenser_mode", (int)(byte)mode));

                    // This stored mode decides how later FeedingStatus frames are read.
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.DispenserMode, mode, Event);

                    // Byte 1 is used only in PROGRAM mode. In other modes the stored selected
                    // program is left as it was.
                    if (mode == DispenserMode.PROGRAM)
                    {
                        byte programSelected = datos[1];

                        // The same event object is reused: clearing it first makes the second
                        // notification carry only the program entry, not the mode again.
                        Event.Events.Clear();
                        Event.Events.Add(("selected_program", programSelected));

                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.SelectedProgram, programSelected, Event);
                    }

                    break;

                // Communication mode
                case StationCommand.SF.CommunicationMode:
                    // Nothing to do
                    break;

                // Program list
                case StationCommand.SF.ProgramList:
                    // The layout is byte 0 program number, bytes 1 to 8 ASCII name, and six UInt16
                    // values at offsets 9, 11, 13, 15, 17 and 19, which adds up to 21 bytes.
                    if (datos.Length != 21)
                    {
                        return;
                    }

                    // The program number is 1-based on the wire, so 1 maps to slot 0. Numbers
                    // outside 1 to 35 are ignored, as a throw here would drop the link.
                    if (datos[0] == 0 || datos[0] > _stationData.Settings.Programs.Length)
                    {
                        return;
                    }
                    // The check above guarantees datos[0] is at least 1, so the subtraction cannot
                    // go below zero. For example, 3 becomes index 2.
                    byte program_index = Convert.ToByte(datos[0] - 1);

                    // Trim removes padding spaces from the fixed 8-byte name field.
                    _stationData.Settings.Programs[program_index].Name = Encoding.ASCII.GetString(datos, 1, 8).Trim();
                    // BitConverter reads in host byte order, which is little-endian on common
                    // platforms, so bytes 0x34 0x12 give 0x1234, which is 4660.
                    _stationData.Settings.Programs[program_index].Length_1 = BitConverter.ToUInt16(datos, 9);
                    _stationData.Settings.Programs[program_index].Speed_1 = BitConverter.ToUInt16(datos, 11);
                    _stationData.Settings.Programs[program_index].Length_2 = BitConverter.ToUInt16(datos, 13);
                    _stationData.Settings.Programs[program_index].Speed_2 = BitConverter.ToUInt16(datos, 15);
                    _stationData.Settings.Programs[program_index].Length_3 = BitConverter.ToUInt16(datos, 17);
                    _stationData.Settings.Programs[program_index].Speed_3 = BitConverter.ToUInt16(datos, 19);

                    // A slot whose name is eight dashes and whose six length and speed values are
                    // all zero counts as empty and is switched off. Any other content switches the
                    // slot on.
                    if ((_stationData.Settings.Programs[program_index].Name == "--------") &&
                         (_stationData.Settings.Programs[program_index].Length_1 == 0) &&
                         (_stationData.Settings.Programs[program_index].Speed_1 == 0) &&
                         (_stationData.Settings.Programs[program_index].Length_2 == 0) &&
                         (_stationData.Settings.Programs[program_index].Speed_2 == 0) &&
                         (_stationData.Settings.Programs[program_index].Length_3 == 0) &&
                         (_stationData.Settings.Programs[program_index].Speed_3 == 0))
                    {
                        _stationData.Settings.Programs[program_index].Enabled = OnOff._OFF;
                    }
                    else
                    {
                        _stationData.Settings.Programs[program_index].Enabled = OnOff._ON;
                    }

                    break;
                // Concatenate programs
                case StationCommand.SF.ConcatenateProgram:
                    // The payload must be exactly 35 bytes; other lengths leave the list
                    // unchanged.
                    if (datos.Length != 35)
                    {
                        return;
                    }

                    // All 35 bytes are copied raw with no notification. ConcatenateProgramList
                    // must hold at least 35 entries, or Array.Copy throws.
                    Array.Copy(datos, _stationData.Settings.ConcatenateProgramList, datos.Length);

                    break;

                // Speed package
                case StationCommand.SF.SpeedPackage:
                    // The payload is exactly one UInt16.
                    if (datos.Length != 2)
                    {
                        return;
                    }

                    // The station sends tenths, so a raw 125 becomes 12.5 mm/s. This value is
                    // written directly, without an event.
                    _portData[port].ToolStatus.Speed.InMillimetersPerSecond(BitConverter.ToUInt16(datos, 0) / 10.0);
                    break;

                // Length Package
                case StationCommand.SF.LengthPackage:
                    // The payload is exactly one UInt16.
                    if (datos.Length != 2)
                    {
                        return;
                    }

                    // Tenths again: a raw 305 becomes 30.5 mm. No event is raised.
                    _portData[port].ToolStatus.Length.InMillimeters(BitConverter.ToUInt16(datos, 0) / 10.0);
                    break;

                // Speed units
                case StationCommand.SF.SpeedUnits:
                    // Nothing to do
                    break;

                // Temperature units
                case StationCommand.SF.TemperatureUnits:
                    // Nothing to do
                    break;

                // Length units
                case StationCommand.SF.LengthUnits:
                    // This filter is for devices with version 2.x
                    break;

                // Port and Feeding status (reduced frame)
                case StationCommand.SF.FeedingStatus:
                    // Layout: byte 0 is the feeding state, bytes 1 and 2 are a UInt16 value, and
                    // byte 3 is the program. Byte 4 is the program step.
                    if (datos.Length != 5)
                    {
                        return;
                    }

                    // The meaning of bytes 1 and 2 depends on the mode stored by an earlier
                    // DispenserMode frame. If the stored mode matches none of the four branches,
                    // neither percent nor length is changed.
                    if (_portData[port].ToolStatus.DispenserMode == DispenserMode.CONTINUOUS)
                    {
                        // In continuous mode the UInt16 is a length, taken as whole millimetres,
                        // and the percent is forced to 0.
                        _portData[port].ToolStatus.FeedingPercent = Convert.ToUInt16(0);
                        _portData[port].ToolStatus.FeedingLength.InMillimeters(BitConverter.ToUInt16(datos, 1));
                    }
                    else if (_portData[port].ToolStatus.DispenserMode == DispenserMode.DISCONTINUOUS)
                    {
                        // In discontinuous mode the same two bytes are a percent, and the length
                        // is zeroed instead.
                        _portData[port].ToolStatus.FeedingPercent = BitConverter.ToUInt16(datos, 1);
                        _portData[port].ToolStatus.FeedingLength.InMillimeters(0);
                    }
                    else if (_portData[port].ToolStatus.DispenserMode == DispenserMode.PROGRAM)
                    {
                        _portData[port].ToolStatus.FeedingPercent = BitConverter.ToUInt16(datos, 1);
                        _portData[port].ToolStatus.FeedingLength.InMillimeters(0);
                        // Program mode also records byte 3 as the selected program. This is a
                        // direct write with no notification, unlike the DispenserMode case.
                        _stationData.Settings.SelectedProgram = datos[3];
                    }
                    else if (_portData[port].ToolStatus.DispenserMode == DispenserMode.CONCATENATION)
                    {
                        // Concatenation mode is handled the same way as program mode.
                        _portData[port].ToolStatus.FeedingPercent = BitConverter.ToUInt16(datos, 1);
                        _portData[port].ToolStatus.FeedingLength.InMillimeters(0);
                        _stationData.Settings.SelectedProgram = datos[3];
                    }

                    // The program step is taken from byte 4 and is set regardless of mode.
                    _portData[port].ToolStatus.CurrentProgramStep = datos[4];

                    // The feeding state is stored and notified in every dispenser mode, after the
                    // length or percent of the same reply, so a subscriber reads those current.
                    OnOff feeding = (OnOff)datos[0];
                    // A new event is built here, separate from any earlier case, so it holds only
                    // the feeding entry. The flag is true only for _ON; every other byte value
                    // reads as false.
                    StationEvent feedingEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port };
                    feedingEvent.Events.Add(("feeding", feeding == OnOff._ON));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.FeedingState, feeding, feedingEvent);

                    break;

                // Reset length
                case StationCommand.SF.ResetLength:
                    // Nothing to do
                    break;

                // Reset counters
                case StationCommand.SF.ResetCounters:
                    // Nothing to do
                    break;

                // PIN number
                case StationCommand.SF.PinNumberRead:
                    // The PIN is exactly four bytes; other lengths are ignored.
                    if (datos.Length != 4)
                    {
                        return;
                    }

                    // The four bytes are decoded as UTF-8 text and stored as a string, not as a
                    // number.
                    string pin = Encoding.UTF8.GetString(datos);
                    StationEvent pinEvent = new StationEvent { StationId = _stationData.Info.UUID };
                    pinEvent.Events.Add(("pin", pin));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PIN, pin, pinEvent);
                    break;

                // PIN number write and confirmation
                case StationCommand.SF.PinNumberWrite:
                case StationCommand.SF.PinNumberConfirmation:
                    // Nothing to do
                    break;

                // Unknown command
                case StationCommand.SF.UnknownCommand:
                    // Nothing to do
                    break;

                // Station beep
                case StationCommand.SF.StationBeep:
                    // The beep payload is a single byte; other lengths are ignored.
                    if (datos.Length != 1)
                    {
                        return;
                    }

                    // The raw byte is cast to OnOff. The event flag is true only for _ON.
                    OnOff beep = (OnOff)datos[0];
                    StationEvent beepEvent = new StationEvent { StationId = _stationData.Info.UUID };
                    beepEvent.Events.Add(("beep", beep == OnOff._ON));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Beep, beep, beepEvent);
                    break;

                // Length Units command
                case StationCommand.SF.LengthUnitsCommand:
                    // The length unit payload is a single byte.
                    if (datos.Length != 1)
                    {
                        return;
                    }

                    // The byte is cast to the shared LengthUnit enum and reported as its numeric
                    // value.
                    Shared.App.Domain.CLength.LengthUnit lengthUnit = (Shared.App.Domain.CLength.LengthUnit)datos[0];
                    StationEvent lenUnitEvent = new StationEvent { StationId = _stationData.Info.UUID };
                    lenUnitEvent.Events.Add(("length_units", (int)lengthUnit));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.LengthUnit, lengthUnit, lenUnitEvent);

                    break;

                // Error Station
                case StationCommand.SF.ErroStation:
                    // The station error is a single byte code.
                    if (datos.Length != 1)
                    {
                        return;
                    }

                    // The code is cast straight to StationError and reported as its byte value.
                    StationError station_error = (StationError)datos[0];
                    StationEvent errorEvent = new StationEvent { StationId = _stationData.Info.UUID };
                    errorEvent.Events.Add(("error_station", (int)(byte)station_error));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ErrorStation, station_error, errorEvent);

                    break;

                // Station name
                case StationCommand.SF.StationNameRead:
                    // There is no length check: any payload, including an empty one, is decoded
                    // and stored as the name, and an empty payload gives an empty name.
                    string name = Encoding.UTF8.GetString(datos);
                    StationEvent nameEvent = new StationEvent { StationId = _stationData.Info.UUID };
                    nameEvent.Events.Add(("name", name));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Name, name, nameEvent);
                    break;

                // Station name write and confirmation
                case StationCommand.SF.StationNameWrite:
                case StationCommand.SF.StationNameConfirmation:
                    // Nothing to do
                    break;

                // Power off port
                case StationCommand.SF.PowerOffPort:
                    // The power-off payload is a single byte.
                    if (datos.Length != 1)
                    {
                        return;
                    }

                    // The value is stored per port, in EnabledPort, and the event reports
                    // "enabled" as true only for _ON.
                    OnOff powerOffPort = (OnOff)datos[0];
                    StationEvent powerOffEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port };
                    powerOffEvent.Events.Add(("enabled", powerOffPort == OnOff._ON));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.EnabledPort, powerOffPort, powerOffEvent);
                    break;

                // Enable or Disable PIN number
                case StationCommand.SF.PinNumberEnabled:
                    // The PIN-enabled payload is a single byte.
                    if (datos.Length != 1)
                    {
                        return;
                    }

                    // Cast to OnOff; the event flag is true only for _ON.
                    OnOff pinEnabled = (OnOff)datos[0];
                    StationEvent pinEnabledEvent = new StationEvent { StationId = _stationData.Info.UUID };
                    pinEnabledEvent.Events.Add(("pin_enabled", pinEnabled == OnOff._ON));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PINEnabled, pinEnabled, pinEnabledEvent);
                    break;

                // Continuous mode - Speed and activated ports
                case StationCommand.SF.ContinuousMode:
                    // Byte 0 is the speed and byte 1 is the activated-ports byte.
                    if (datos.Length != 2)
                    {
                        return;
                    }

                    // Values from any other device number are ignored. No event is raised here;
                    // the two fields are written directly.
                    if (origen == _StationNumDevice)
                    {
                        _stationData.Status.ContinuousModeStatus.speed = (CContinuousModeStatus.SpeedContinuousMode)datos[0];
                        // The whole port byte is passed to SetPortsFromByte, which owns its
                        // decoding.
                        _stationData.Status.ContinuousModeStatus.SetPortsFromByte(datos[1]);
                    }

                    break;

                // Message Unsolicited Data Receive
                case StationCommand.SF.MessageUnsolicitedDataReceived:
                    // Only exactly three bytes are accepted, but only byte 1 is used.
                    if (datos.Length != 3)
                    {
                        return;
                    }

                    // As with the version reply, only frames from this station's own device number
                    // update the state.
                    if (origen == _StationNumDevice)
                    {
                        // Only bit 0 of byte 1 is the feeding flag. For example, 0x03 masks to 1
                        // and gives _ON, and 0x02 gives _OFF.
                        OnOff feedingMessageUnsolicitedDataReceived = (OnOff)(byte)(datos[1] & 0x1);
                        StationEvent feedingUnEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port };
                        feedingUnEvent.Events.Add(("feeding", feedingMessageUnsolicitedDataReceived == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.FeedingState, feedingMessageUnsolicitedDataReceived, feedingUnEvent);
                    }

                    break;

                // Tin length counter (reduced frame)
                case StationCommand.SF.TinLenghtCounter:
                    // The layout is a UInt64 tin length at 0, then Int32 values at 8, 12 and 16
                    // for plug time, work time and work cycles, which adds up to 20 bytes.
                    if (datos.Length != 20)
                    {
                        return;
                    }

                    // One event object is cleared and refilled for each counter, so each
                    // notification carries exactly one entry.
                    StationEvent tinEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port };
                    long tin_length = (long)BitConverter.ToUInt64(datos, 0);
                    tinEvent.Events.Add(("counters_tin_length", tin_length));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContTinLength, tin_length, tinEvent);
                    // The raw plug value is multiplied by 60 before it is stored as minutes: a raw
                    // 5 becomes 300.
                    int plug_minutes = BitConverter.ToInt32(datos, 8) * 60;
                    tinEvent.Events.Clear();
                    tinEvent.Events.Add(("counters_plug_minutes", plug_minutes));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContPlugMinutes, plug_minutes, tinEvent);
                    // Work time is scaled the same way: a raw 2 becomes 120.
                    int work_minutes = BitConverter.ToInt32(datos, 12) * 60;
                    tinEvent.Events.Clear();
                    tinEvent.Events.Add(("counters_work_minutes", work_minutes));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkMinutes, work_minutes, tinEvent);
                    // Work cycles are a plain count and are not scaled.
                    int work_cycles = BitConverter.ToInt32(datos, 16);
                    tinEvent.Events.Clear();
                    tinEvent.Events.Add(("counters_work_cycles", work_cycles));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkCycles, work_cycles, tinEvent);
                    // Idle minutes are read back from the stored counters, not from the locals, so
                    // the result depends on the calls above having stored them. For example, plug
                    // 300 and work 120 give 180.
                    int idle_minutes = _portData[port].Counters.ContPlugMinutes - _portData[port].Counters.ContWorkMinutes;
                    tinEvent.Events.Clear();
                    tinEvent.Events.Add(("counters_idle_minutes", idle_minutes));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContIdleMinutes, idle_minutes, tinEvent);

                    break;

                // This info reply carries nothing that is used here.
                case StationCommand.SF.TinLenghtCounterInfo:
                    // Nothing to do
                    break;

                // Partial tin length counter (reduced frame)
                case StationCommand.SF.PartialTinLenghtCounter:
                    // The partial counters use the same 20-byte layout as the total counters.
                    if (datos.Length != 20)
                    {
                        return;
                    }

                    // This mirrors the total-counter case but writes PartialCounters and uses
                    // "counters_partial_" event keys.
                    StationEvent partialTinEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port };
                    long partial_tin_length = (long)BitConverter.ToUInt64(datos, 0);
                    partialTinEvent.Events.Add(("counters_partial_tin_length", partial_tin_length));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContTinLength, partial_tin_length, partialTinEvent);
                    // Scaled by 60 like the total plug time.
                    int partial_plug_minutes = BitConverter.ToInt32(datos, 8) * 60;
                    partialTinEvent.Events.Clear();
                    partialTinEvent.Events.Add(("counters_partial_plug_minutes", partial_plug_minutes));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContPlugMinutes, partial_plug_minutes, partialTinEvent);
                    // Scaled by 60 like the total work time.
                    int partial_work_minutes = BitConverter.ToInt32(datos, 12) * 60;
                    partialTinEvent.Events.Clear();
                    partialTinEvent.Events.Add(("counters_partial_work_minutes", partial_work_minutes));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkMinutes, partial_work_minutes, partialTinEvent);
                    // Cycles are not scaled.
                    int partial_work_cycles = BitConverter.ToInt32(datos, 16);
                    partialTinEvent.Events.Clear();
                    partialTinEvent.Events.Add(("counters_partial_work_cycles", partial_work_cycles));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkCycles, partial_work_cycles, partialTinEvent);
                    // This is derived from the stored partial counters: partial plug 600 and
                    // partial work 240 give 360.
                    int partial_idle_minutes = _portData[port].PartialCounters.ContPlugMinutes - _portData[port].PartialCounters.ContWorkMinutes;
                    partialTinEvent.Events.Clear();
                    partialTinEvent.Events.Add(("counters_partial_idle_minutes", partial_idle_minutes));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContIdleMinutes, partial_idle_minutes, partialTinEvent);

                    break;

                // This info reply carries nothing that is used here.
                case StationCommand.SF.PartialTinLenghtCounterInfo:
                    // Nothing to do
                    break;

                // Control Mode read
                case StationCommand.SF.ControlModeRead:
                    // An empty payload leaves the control mode unchanged.
                    if (datos.Length == 0)
                    {
                        return;
                    }

                    // The payload is handled as UTF-8 text.
                    string strControlMode = Encoding.UTF8.GetString(datos);
                    string convertString;

                    // When a colon is present, the text after the first colon is used. Only "C",
                    // in either case, selects CONTROL; anything else, including an empty value,
                    // selects MONITOR.
                    if (strControlMode.IndexOf(':') >= 0)
                    {
                        // With a colon present, only the second field counts, and anything after a
                        // further colon is dropped: "X:c:Y" gives "c".
                        convertString = strControlMode.Split(':')[1].Trim();
                    }
                    else
                    {
                        convertString = strControlMode.Trim();
                    }

                    // ToUpper makes "c" and "C" equal, so the only branch into CONTROL is that
                    // single letter.
                    ControlModeConnection controlMode = convertString.ToUpper() == "C" ? ControlModeConnection.CONTROL : ControlModeConnection.MONITOR;

                    StationEvent controlModeEvent = new StationEvent { StationId = _stationData.Info.UUID };
                    // The event reports a boolean that is true only for CONTROL.
                    controlModeEvent.Events.Add(("control_mode", controlMode == ControlModeConnection.CONTROL));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ControlMode, controlMode, controlModeEvent);

                    break;

                // Control Mode write
                case StationCommand.SF.ControlModeWrite:
                    // Nothing to do
                    break;

                // Robot read configuration
                case StationCommand.SF.RobotConfigurationRead:
                    // This filter is for devices with version 2.x
                    break;

                // Robot read configuration aux
                case StationCommand.SF.RobotConfigurationAuxRead:
                    // Seven bytes are required: speed, data bits, parity, stop bits, protocol and
                    // a two-digit address.
                    if (datos.Length != 7)
                    {
                        return;
                    }

                    // The text form is used for the character tests on parity, stop bits and
                    // protocol, alongside the raw bytes.
                    string strRobotConfiguration = Encoding.UTF8.GetString(datos);

                    StationEvent robotConfigurationEvent = new StationEvent { StationId = _stationData.Info.UUID };
                    // Byte 0 is cast directly to the speed enum with no digit handling.
                    CRobotData.RobotSpeed robotSpeed = (CRobotData.RobotSpeed)datos[0];
                    robotConfigurationEvent.Events.Add(("robot_speed", (int)robotSpeed));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Speed, robotSpeed, robotConfigurationEvent);

                    // Values 0 to 9 are taken as raw numbers; anything else is treated as an ASCII
                    // digit, so '8' (0x38) becomes 8 as well.
                    ushort dataBits = (datos[1] >= 0) && (datos[1] <= 9) ? Convert.ToUInt16(datos[1]) : Convert.ToUInt16(datos[1] - 0x30);
                    robotConfigurationEvent.Events.Clear();
                    robotConfigurationEvent.Events.Add(("robot_databits", dataBits));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.DataBits, dataBits, robotConfigurationEvent);

                    // The parity defaults to None, and only E or O, in either case, at position 2
                    // changes it.
                    CRobotData.RobotParity robotParity = CRobotData.RobotParity.None;
                    switch (strRobotConfiguration.Substring(2, 1))
                    {
                        case "E":
                        case "e":
                            robotParity = CRobotData.RobotParity.Even;
                            break;

                        case "O":
                        case "o":
                            robotParity = CRobotData.RobotParity.Odd;
                            break;
                    }
                    robotConfigurationEvent.Events.Clear();
                    robotConfigurationEvent.Events.Add(("robot_parity", (int)robotParity));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Parity, robotParity, robotConfigurationEvent);

                    // Two stop bits are chosen for either a raw 0x02 or the character '2'; every
                    // other value means one.
                    CRobotData.RobotStop robotStopBits = (datos[3] == 0x02) || (strRobotConfiguration.Substring(3, 1) == "2") ? CRobotData.RobotStop.Two : CRobotData.RobotStop.One;
                    robotConfigurationEvent.Events.Clear();
                    robotConfigurationEvent.Events.Add(("robot_stopbits", (int)robotStopBits));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.StopBits, robotStopBits, robotConfigurationEvent);

                    // CAD is chosen for either a raw 0x01 or the character '1'; every other value
                    // means RAW.
                    CRobotData.RobotProtocol robotProtocol = (datos[4] == 0x01) || (strRobotConfiguration.Substring(4, 1) == "1") ? CRobotData.RobotProtocol.CAD : CRobotData.RobotProtocol.RAW;
                    robotConfigurationEvent.Events.Clear();
                    robotConfigurationEvent.Events.Add(("robot_protocol", (int)robotProtocol));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Protocol, robotProtocol, robotConfigurationEvent);

                    ushort robotAddress;
                    // The address is two decimal digits, tens then units. Byte 5 alone decides
                    // between raw and ASCII: raw 1 and 5 give 15, and ASCII '1' and '5' also give
                    // 15.
                    if ((datos[5] >= 0) && (datos[5] <= 9))
                    {
                        robotAddress = Convert.ToUInt16(datos[5] * 10);
                        robotAddress += Convert.ToUInt16(datos[6]);
                    }
                    else
                    {
                        robotAddress = Convert.ToUInt16((datos[5] - 0x30) * 10);
                        robotAddress += Convert.ToUInt16((datos[6] - 0x30));
                    }
                    robotConfigurationEvent.Events.Clear();
                    robotConfigurationEvent.Events.Add(("robot_address", robotAddress));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Address, robotAddress, robotConfigurationEvent);

                    break;

                // Robot write configuration
                case StationCommand.SF.RobotConfigurationWrite:
                    // Nothing to do
                    break;

                // Robot read status
                case StationCommand.SF.RobotStatusRead:
                    // The robot status is a single character.
                    if (datos.Length != 1)
                    {
                        return;
                    }

                    string strRobotStatus = Encoding.UTF8.GetString(datos);
                    OnOff robotStatus = OnOff._OFF;
                    // Only "C" or "c" means on; any other byte leaves the status _OFF.
                    if ((strRobotStatus == "C") || (strRobotStatus == "c"))
                    {
                        robotStatus = OnOff._ON;
                    }

                    StationEvent robotStatusEvent = new StationEvent { StationId = _stationData.Info.UUID };
                    // The event reports true only when the status is _ON.
                    robotStatusEvent.Events.Add(("robot_status", robotStatus == OnOff._ON));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Status, robotStatus, robotStatusEvent);

                    break;
                // Robot write status
                case StationCommand.SF.RobotStatusWrite:
                    // Nothing to do
                    break;

                // Unlisted commands are ignored without raising any event.
                default:
                    break;
            }
        }
    }
}
