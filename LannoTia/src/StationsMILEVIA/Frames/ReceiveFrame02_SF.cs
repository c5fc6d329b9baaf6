/*
 * Decodes response frames from a station device and writes their payloads into the shared
 * StationData and PortData objects passed in at construction. ProcessMessageResponse first drops
 * frames from a source address the base class rejects. It then matches the stream number against
 * messages sent earlier. Finally it switches on the command byte, slices the payload at fixed
 * offsets, and either stores values through SetValueAndNotify or raises a transaction or
 * flash-programming event. Port values always land on port index 0. Some cases depend on earlier
 * frames: feeding data is read according to the stored dispenser mode, and every notification
 * topic embeds the UUID recorded by CM_IN_HardUID.
 */
using System;
using System.Text;
using LannoTia.Modules.CommunicationMILEVIA.Messages;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using EvsaTix.Station;

namespace StationsMILEVIA.Frames
{
    /// <summary>
    /// Receive-side frame handler for one station. It holds no state of its own and works only on
    /// the station, port and communication objects handed to the base class.
    /// </summary>
    class ReceiveFrame02_SF : ReceiveFrame
    {
        /// <summary>
        /// Passes null as the base constructor's third argument. The remaining objects are shared
        /// with the caller, so every update made here is visible to whoever owns them.
        /// </summary>
        internal ReceiveFrame02_SF(StationData stationData, PortData[] portData, Station_Com station_Com, byte stationNumDevice)
                               : base(stationData, portData, null, station_Com, stationNumDevice) { }

        protected override void ProcessMessageResponse(uint numstream, byte[] datos, byte command, byte origen)
        {
            // The source check runs before any lookup, so frames from an address that fails it
            // leave the pending-message list untouched.
            if (!IsValidSourceAddress(origen)) return;

            // Port index used for every PortData access below. It starts at 0 and is only ever
            // reset to 0, so all port-level values go to the first port entry.
            Int32 p = 0;

            // A frame that answers a message we sent clears that entry through DeleteMessageSent
            // for the same stream number. This lets a repeated answer with the same number fall
            // into the unsolicited branch below.
            if (_station_Com.TryReadMessageSent(numstream, out StationMessage stm))
            {
                _station_Com.DeleteMessageSent(numstream);
                p = 0;
            }
            else
            {
                // Unsolicited frames are accepted only for the plain OK, plain NOK and echo
                // commands. Of these, only the echo does any work, so every other command,
                // including the OK_LAST and NOSTATUS events, needs a matching sent message.
                if (command != (byte)Command.CM_IN_Comm_OK &&
                    command != (byte)Command.CM_IN_Comm_NOK && command != (Byte)Command.CM_RX_EchoCommand)
                {
                    return;
                }
            }

            switch (command)
            {
                case (byte)Command.CM_IN_Comm_NOK:
                    break;
                case (byte)Command.CM_IN_Comm_OK:
                    break;
                // The end-of-transaction and NACK events pass along the stream number, so
                // subscribers can tell which transaction finished.
                case (byte)Command.CM_IN_Comm_OK_LAST:
                    if (EndedTransactionEvent != null) { EndedTransactionEvent(numstream); }
                    break;
                case (byte)Command.CM_IN_Comm_NOK_NOSTATUS:
                    if (NACKTransactionEvent != null) { NACKTransactionEvent(numstream); }
                    break;
                case (byte)Command.CM_IN_HardUID:
                    // The whole payload goes to the UID class unchecked. Later topic strings embed
                    // the UUID stored here, so until this frame arrives they carry whatever UUID
                    // was there before.
                    DataMILEVIA.ClsStationUID UID = new DataMILEVIA.ClsStationUID(datos);
                    _stationData.Info.UUID = UID.UID;
                    break;
                case (byte)Command.CM_RX_EchoCommand:
                    if (datos.Length == 0) break;
                    // Expected text is colon-separated as protocol:model:software:hardware, with
                    // the model part underscore-separated as name_type_version. For example
                    // "P1:ABC_X_3:1.0:2.0" gives model ABC, type X, version 3. Fields beyond the
                    // fourth are ignored.
                    string[] resp = System.Text.Encoding.UTF8.GetString(datos).Split(':');
                    if (resp.Length < 4) break;
                    string prot = resp[0];
                    string[] modelos = resp[1].Split('_');
                    string mod = modelos[0];
                    string tmod = "";
                    // A missing type stays "". A missing or non-numeric version stays -1.
                    if (modelos.Length > 1) tmod = modelos[1];
                    int vmod = -1;
                    if (modelos.Length > 2) if (int.TryParse(modelos[2], out int x)) vmod = x;
                    string vsoft = resp[2];
                    string vhard = resp[3];
                    // The echo is parsed for any accepted source, but only the device's own
                    // address updates the station info; echoes from other addresses are discarded.
                    if (origen == _StationNumDevice)
                    {
                        _stationData.Info.Protocol = prot;
                        _stationData.Info.Model = mod;
                        _stationData.Info.ModelType = tmod;
                        _stationData.Info.ModelVersion = vmod;
                        _stationData.Info.Version_Software = vsoft;
                        _stationData.Info.Version_Hardware = vhard;
                    }
                    break;
                case (byte)Command.CM_IN_Clear:
                    // The four flash-programming completion events carry no data and are raised
                    // regardless of the payload.
                    if (ClearingFlashFinishedEvent != null) { ClearingFlashFinishedEvent(); }
                    break;
                case (byte)Command.CM_IN_Addr:
                    if (AddressMemoryFlashFinishedEvent != null) { AddressMemoryFlashFinishedEvent(); }
                    break;
                case (byte)Command.CM_IN_DATA:
                    if (DataMemoryFlashFinishedEvent != null) { DataMemoryFlashFinishedEvent(); }
                    break;
                case (byte)Command.CM_IN_EndProg:
                    if (EndProgFinishedEvent != null) { EndProgFinishedEvent(); }
                    break;
                case (byte)Command.CM_IN_DispenserMode:
                    // Payload is two bytes: mode in byte 0, program number in byte 1. The program
                    // byte is applied only in PRG mode and is otherwise ignored.
                    if (datos.Length != 2) return;
                    DispenserMode Mode = (DispenserMode)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _portData[p].ToolStatus.DispenserMode, Mode, $"station/{_stationData.Info.UUID}/port/{p}/status/dispensermode/{Mode}");
                    if (Mode == DispenserMode.DISPENSERMODE_PRG)
                    {
                        byte sprog = datos[1];
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.SelectedProgram, sprog, $"station/{_stationData.Info.UUID}/settings/selectedprogram/{sprog}");
                    }
                    break;
                case (byte)Command.CM_IN_ProgramData:
                    // Payload is 21 bytes: a 1-based program number, an 8-byte ASCII name, then
                    // three 16-bit length/speed pairs at offsets 9 to 19. A number of 0, or one
                    // above the Programs array length, drops the frame.
                    if (datos.Length != 21) return;
                    if (datos[0] == 0 || datos[0] > _stationData.Settings.Programs.Length) return;
                    // Converts to a zero-based index, so program number 3 updates Programs[2].
                    byte numprog = Convert.ToByte(datos[0] - 1);
                    _stationData.Settings.Programs[numprog].Name = Encoding.ASCII.GetString(datos, 1, 8).Trim();
                    // BitConverter reads in the machine's byte order, so the device values are
                    // taken as that order.
                    _stationData.Settings.Programs[numprog].Length_1 = BitConverter.ToUInt16(datos, 9);
                    _stationData.Settings.Programs[numprog].Speed_1 = BitConverter.ToUInt16(datos, 11);
                    _stationData.Settings.Programs[numprog].Length_2 = BitConverter.ToUInt16(datos, 13);
                    _stationData.Settings.Programs[numprog].Speed_2 = BitConverter.ToUInt16(datos, 15);
                    _stationData.Settings.Programs[numprog].Length_3 = BitConverter.ToUInt16(datos, 17);
                    _stationData.Settings.Programs[numprog].Speed_3 = BitConverter.ToUInt16(datos, 19);
                    // A program whose name is all dashes and whose six values are all zero is
                    // treated as an empty slot and switched off. Any other content switches it on.
                    // The assignments here do not go through SetValueAndNotify, so no notification
                    // is sent.
                    if (_stationData.Settings.Programs[numprog].Name == "--------" && _stationData.Settings.Programs[numprog].Length_1 == 0 && _stationData.Settings.Programs[numprog].Speed_1 == 0 && _stationData.Settings.Programs[numprog].Length_2 == 0
                     && _stationData.Settings.Programs[numprog].Speed_2 == 0 && _stationData.Settings.Programs[numprog].Length_3 == 0 && _stationData.Settings.Programs[numprog].Speed_3 == 0)
                    {
                        _stationData.Settings.Programs[numprog].Enabled = EvsaTix.General.OnOff.OnOff_OFF;
                    }
                    else
                    {
                        _stationData.Settings.Programs[numprog].Enabled = EvsaTix.General.OnOff.OnOff_ON;
                    }
                    break;
                case (byte)Command.CM_IN_AllProgramResume:
                    // Exactly 35 bytes are copied verbatim. Array.Copy throws if
                    // ConcatenateProgramList is shorter than that.
                    if (datos.Length != 35) return;
                    Array.Copy(datos, _stationData.Settings.ConcatenateProgramList, datos.Length);
                    break;
                case (byte)Command.CM_IN_ProgramStart:
                    break;
                case (byte)Command.CM_IN_Speed:
                    if (datos.Length != 2) return;
                    // The device reports tenths of a unit, so a raw value of 1234 becomes 123.4
                    // mm/s.
                    _portData[p].ToolStatus.Speed.InMillimetersPerSecond((BitConverter.ToUInt16(datos, 0)) / 10.0);
                    break;
                case (byte)Command.CM_IN_SP_slot:
                    if (datos.Length != 2) return;
                    // Same tenths scaling as the speed case: a raw 50 becomes a length of 5.0 mm.
                    _portData[p].ToolStatus.Length.InMillimeters((BitConverter.ToUInt16(datos, 0)) / 10.0);
                    break;
                case (byte)Command.CM_IN_Alarm:
                case (byte)Command.CM_IN_Forward:
                case (byte)Command.CM_IN_Backward:
                    break;
                case (byte)Command.CM_IN_Feeding:
                    // Payload is five bytes: state in byte 0, a 16-bit value in bytes 1–2, program
                    // number in byte 3, step in byte 4. How bytes 1–2 are read depends on the
                    // DispenserMode stored by an earlier dispenser-mode frame, so that frame must
                    // arrive first for the right field to be set.
                    if (datos.Length != 5) return;
                    _portData[p].ToolStatus.FeedingState = (EvsaTix.General.OnOff)datos[0];
                    // In standard mode the 16-bit value is a feeding length in millimetres and the
                    // percent is cleared. In the other three modes it is a percent and the length
                    // is cleared.
                    if (_portData[p].ToolStatus.DispenserMode == DispenserMode.DISPENSERMODE_STD)
                    {
                        _portData[p].ToolStatus.FeedingPercent = Convert.ToUInt16(0);
                        _portData[p].ToolStatus.FeedingLength.InMillimeters(BitConverter.ToUInt16(datos, 1));
                    }
                    else if (_portData[p].ToolStatus.DispenserMode == DispenserMode.DISPENSERMODE_MM)
                    {
                        _portData[p].ToolStatus.FeedingPercent = BitConverter.ToUInt16(datos, 1);
                        _portData[p].ToolStatus.FeedingLength.InMillimeters(0);
                    }
                    else if (_portData[p].ToolStatus.DispenserMode == DispenserMode.DISPENSERMODE_PRG)
                    {
                        _portData[p].ToolStatus.FeedingPercent = BitConverter.ToUInt16(datos, 1);
                        _portData[p].ToolStatus.FeedingLength.InMillimeters(0);
                        // The selected program is assigned directly here without a notification,
                        // unlike the dispenser-mode case.
                        _stationData.Settings.SelectedProgram = datos[3];
                    }
                    else if (_portData[p].ToolStatus.DispenserMode == DispenserMode.DISPENSERMODE_PRG1TO1)
                    {
                        _portData[p].ToolStatus.FeedingPercent = BitConverter.ToUInt16(datos, 1);
                        _portData[p].ToolStatus.FeedingLength.InMillimeters(0);
                        _stationData.Settings.SelectedProgram = datos[3];
                    }
                    // The current program step is taken from byte 4, the last byte of the
                    // frame.
                    _portData[p].ToolStatus.CurrentProgramStep = datos[4];
                    break;
                case (byte)Command.CM_IN_ExtFeed:
                case (byte)Command.CM_IN_homepos:
                case (byte)Command.CM_RX_GetDispState:
                    break;
                case (byte)Command.CM_IN_PIN:
                    // Exactly four bytes, decoded as UTF-8 text.
                    if (datos.Length != 4) return;
                    String PIN = System.Text.Encoding.UTF8.GetString(datos);
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PIN, PIN, $"station/{_stationData.Info.UUID}/settings/pin/{PIN}");
                    break;
                case (byte)Command.CM_IN_RX_EN_PIN:
                    break;
                case (byte)Command.CM_IN_Beep:
                    if (datos.Length != 1) return;
                    EvsaTix.General.OnOff Beep = (EvsaTix.General.OnOff)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Beep, Beep, $"station/{_stationData.Info.UUID}/settings/beep/{Beep}");
                    break;
                case (byte)Command.CM_IN_LengthUnits:
                    if (datos.Length != 1) return;
                    EvsaTix.Units.CLength.LengthUnit LengthUnit = (EvsaTix.Units.CLength.LengthUnit)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.LengthUnit, LengthUnit, $"station/{_stationData.Info.UUID}/settings/lengthunits/{LengthUnit}");
                    break;
                case (byte)Command.CM_IN_Error:
                    if (datos.Length != 1) return;
                    StationError ErrorStation = (StationError)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ErrorStation, ErrorStation, $"station/{_stationData.Info.UUID}/status/errorstation/{ErrorStation}");
                    break;
                case (byte)Command.CM_IN_N_STATION:
                    // There is no length check here, so an empty payload stores an empty name.
                    String name = System.Text.Encoding.UTF8.GetString(datos);
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Name, name, $"station/{_stationData.Info.UUID}/settings/name/{name}");
                    break;
                case (byte)Command.CM_IN_En_Port:
                    if (datos.Length != 1) return;
                    EvsaTix.General.OnOff enabled = (EvsaTix.General.OnOff)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _portData[p].ToolStatus.EnabledPort, enabled, $"station/{_stationData.Info.UUID}/port/{p}/status/enabled/{enabled}");
                    break;
                case (byte)Command.CM_IN_Status_pinEnabled:
                    if (datos.Length != 1) return;
                    EvsaTix.General.OnOff pinenabled = (EvsaTix.General.OnOff)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PINEnabled, pinenabled, $"station/{_stationData.Info.UUID}/settings/pinenabled/{pinenabled}");
                    break;
                case (byte)Command.CM_IN_CountDigisMan:
                    // Payload is 20 bytes: an unsigned 64-bit total at offset 0, then three 32-bit
                    // values at 8, 12 and 16. The total is cast to Int64 before it is stored.
                    if (datos.Length != 20) return;
                    Int64 ttotal = (Int64)BitConverter.ToUInt64(datos, 0);
                    SetValueFromStation.SetValueAndNotify(ref _portData[p].Counters.ContTinLength, ttotal, $"station/{_stationData.Info.UUID}/port/{p}/counters/tinlength/{ttotal}");
                    // The raw values at offsets 8 and 12 are multiplied by 60 before being stored
                    // in the minutes counters, so a raw 5 becomes 300.
                    Int32 charming = (BitConverter.ToInt32(datos, 8)) * 60;
                    SetValueFromStation.SetValueAndNotify(ref _portData[p].Counters.ContPlugMinutes, charming, $"station/{_stationData.Info.UUID}/port/{p}/counters/plugminutes/{charming}");
                    Int32 workmin = (BitConverter.ToInt32(datos, 12)) * 60;
                    SetValueFromStation.SetValueAndNotify(ref _portData[p].Counters.ContWorkMinutes, workmin, $"station/{_stationData.Info.UUID}/port/{p}/counters/workminutes/{workmin}");
                    Int32 workcyc = (BitConverter.ToInt32(datos, 16));
                    SetValueFromStation.SetValueAndNotify(ref _portData[p].Counters.ContWorkCycles, workcyc, $"station/{_stationData.Info.UUID}/port/{p}/counters/workcycles/{workcyc}");

                    // Idle time is derived from the stored plug and work counters just written,
                    // not from the payload. For example, 300 plug minus 120 work gives 180 idle.
                    Int32 idlemin = _portData[p].Counters.ContPlugMinutes - _portData[p].Counters.ContWorkMinutes;
                    SetValueFromStation.SetValueAndNotify(ref _portData[p].Counters.ContIdleMinutes, idlemin, $"station/{_stationData.Info.UUID}/port/{p}/counters/idleminutes/{idlemin}");
                    break;
                case (byte)Command.CM_IN_CountDigisMan_Partial:
                    // Same layout and arithmetic as the totals case, but written to
                    // PartialCounters and published under the counterspartial topics.
                    if (datos.Length != 20) return;
                    Int64 ttotal_P = (Int64)BitConverter.ToUInt64(datos, 0);
                    SetValueFromStation.SetValueAndNotify(ref _portData[p].PartialCounters.ContTinLength, ttotal_P, $"station/{_stationData.Info.UUID}/port/{p}/counterspartial/tinlength/{ttotal_P}");
                    Int32 charming_P = (BitConverter.ToInt32(datos, 8)) * 60;
                    SetValueFromStation.SetValueAndNotify(ref _portData[p].PartialCounters.ContPlugMinutes, charming_P, $"station/{_stationData.Info.UUID}/port/{p}/counterspartial/plugminutes/{charming_P}");
                    Int32 workmin_P = (BitConverter.ToInt32(datos, 12)) * 60;
                    SetValueFromStation.SetValueAndNotify(ref _portData[p].PartialCounters.ContWorkMinutes, workmin_P, $"station/{_stationData.Info.UUID}/port/{p}/counterspartial/workminutes/{workmin_P}");
                    Int32 workcyc_P = (BitConverter.ToInt32(datos, 16));
                    SetValueFromStation.SetValueAndNotify(ref _portData[p].PartialCounters.ContWorkCycles, workcyc_P, $"station/{_stationData.Info.UUID}/port/{p}/counterspartial/workcycles/{workcyc_P}");

                    Int32 idlemin_P = _portData[p].PartialCounters.ContPlugMinutes - _portData[p].PartialCounters.ContWorkMinutes;
                    SetValueFromStation.SetValueAndNotify(ref _portData[p].PartialCounters.ContIdleMinutes, idlemin_P, $"station/{_stationData.Info.UUID}/port/{p}/counterspartial/idleminutes/{idlemin_P}");
                    break;
                case (byte)Command.CM_RX_ControlMode:
                    if (datos.Length == 0) break;
                    String ControlModeData = System.Text.Encoding.UTF8.GetString(datos);
                    String ControlMode;
                    // If a colon is present, the text after the first colon is used, so "MODE: c "
                    // yields "c". A second colon would cut the value short at that point.
                    if (ControlModeData.IndexOf(':') >= 0)
                        ControlMode = ControlModeData.Split(':')[1].Trim();
                    else
                        ControlMode = ControlModeData.Trim();

                    // Only "C", in either case, selects computer control; any other text,
                    // including an empty value after trimming, selects remote. The topic carries
                    // the numeric enum value rather than its name.
                    ControlModeConnection ControlModeValue = ControlMode.ToUpper() == "C" ? ControlModeConnection.MC_COMPUTER : ControlModeConnection.MC_REMOTE;
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ControlMode, ControlModeValue, $"station/{_stationData.Info.UUID}/status/controlmode/{(int)ControlModeValue}");
                    break;
                case (byte)Command.CM_RX_SetRobot:
                    // Payload is seven bytes: speed, data bits, parity, stop bits, protocol, and a
                    // two-digit address. Each field other than speed is accepted either as a raw
                    // number or as an ASCII character.
                    if (datos.Length != 7) return;
                    String setRobot = System.Text.Encoding.UTF8.GetString(datos);

                    CRobotData.RobotSpeed robotSpeed = (CRobotData.RobotSpeed)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Speed, robotSpeed, $"station/{_stationData.Info.UUID}/settings/robot/speed/{robotSpeed}");

                    // Values 0–9 are taken as they are; anything else is treated as an ASCII
                    // digit, so byte 56 ('8') becomes 8.
                    UInt16 robotDataBits = datos[1] >= 0 && datos[1] <= 9 ? Convert.ToUInt16(datos[1]) : Convert.ToUInt16(datos[1] - 48);
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.DataBits, robotDataBits, $"station/{_stationData.Info.UUID}/settings/robot/databits/{robotDataBits}");

                    CRobotData.RobotParity robotParity = CRobotData.RobotParity.None;
                    // The parity letter is read from the UTF-8 decoded string at position 2. E or
                    // e gives even, O or o gives odd, and any other character leaves None.
                    String robotParityValue = setRobot.Substring(2, 1);
                    switch (robotParityValue)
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

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Parity, robotParity, $"station/{_stationData.Info.UUID}/settings/robot/parity/{robotParity}");

                    // Two stop bits are chosen for a raw 2 or the character '2'; everything else
                    // means one.
                    CRobotData.RobotStop robotStop = datos[3] == 2 || (String)setRobot.Substring(3, 1) == "2" ? CRobotData.RobotStop.TWO : CRobotData.RobotStop.ONE;
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.StopBits, robotStop, $"station/{_stationData.Info.UUID}/settings/robot/stopbits/{robotStop}");

                    // ASCII protocol is chosen for a raw 1 or the character '1'; everything else
                    // means binary.
                    CRobotData.RobotProtocol robotProtocol = datos[4] == 1 || (String)setRobot.Substring(4, 1) == "1" ? CRobotData.RobotProtocol.ASCII : CRobotData.RobotProtocol.BINARY;
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Protocol, robotProtocol, $"station/{_stationData.Info.UUID}/settings/robot/protocol/{robotProtocol}");

                    UInt16 robotAddress;

                    // Only byte 5 decides whether both address bytes are raw or ASCII digits, so
                    // mixed encodings are not handled. For example, ASCII "81" (56, 49) gives
                    // 8*10+1 = 81, and raw 8, 1 gives the same result.
                    if (datos[5] >= 0 && datos[5] <= 9)
                    {
                        robotAddress = Convert.ToUInt16(datos[5] * 10);
                        robotAddress += Convert.ToUInt16(datos[6]);
                    }
                    else
                    {
                        robotAddress = Convert.ToUInt16((datos[5] - 48) * 10);
                        robotAddress += Convert.ToUInt16(datos[6] - 48);
                    }

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Address, robotAddress, $"station/{_stationData.Info.UUID}/settings/robot/address/{robotAddress}");

                    break;
                case (byte)Command.CM_RX_GetRobot:
                    // A single byte: 'C' in either case turns the robot status on; anything else
                    // turns it off.
                    if (datos.Length != 1) return;
                    String getRobotValue = System.Text.Encoding.UTF8.GetString(datos);
                    EvsaTix.General.OnOff getRobot = EvsaTix.General.OnOff.OnOff_OFF;
                    switch (getRobotValue)
                    {
                        case "C":
                        case "c":
                            getRobot = EvsaTix.General.OnOff.OnOff_ON;
                            break;
                    }

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Status, getRobot, $"station/{_stationData.Info.UUID}/settings/robot/status/{getRobot}");
                    break;
                case (byte)Command.CM_DBG:
                    break;
                default:
                    break;
            }
        }
    }
}
