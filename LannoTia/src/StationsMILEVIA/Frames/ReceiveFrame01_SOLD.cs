/*
 * Decodes reply frames from a soldering station into the shared station and per-port data.
 * ProcessMessageResponse pairs each reply with the message sent under the same stream number,
 * takes the target port and tool slot from that message and removes it, then switches on the
 * command byte to a handler that checks the payload length and parses it. Most handlers store
 * values through SetValueFromStation.SetValueAndNotify with a path built from the station UUID,
 * port and tool slot; some write fields directly, raise events, or append continuous-mode records
 * to the trace list. CheckTempLevels runs after each level handler to move the selection off a
 * level set to 65535.
 */
using System;
using System.Text;
using DataMILEVIA;
using StationsMILEVIA;
using StationsMILEVIA.Frames;
using LannoTia.Modules.CommunicationMILEVIA;
using EvsaTix.Station;
using EvsaTix.Units;
using LannoTia.Modules.CommunicationMILEVIA.Messages;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using EvsaTix;

namespace StationsMILEVIA.Frames
{
    //Esta clase implementa las tramas de recepción exclusivas para una estación de soldadura
    internal class ReceiveFrame01_SOLD : ReceiveFrame
    {
        /// <summary>
        /// Passes every dependency unchanged to ReceiveFrame; the port data array, trace list and
        /// communication object given here are the ones the handler below indexes, appends to and
        /// queries.
        /// </summary>
        internal ReceiveFrame01_SOLD(StationData stationData, PortData[] portData, ContinuousModeQueueListStation traceList, Station_Com station_Com, byte stationNumDevice)
            : base(stationData, portData, traceList, station_Com, stationNumDevice)
        {
        }

        /// <summary>
        /// Handles one reply: numstream names the request it answers, datos is the payload, command
        /// selects the handler and origen is the sender's device number, which only the
        /// continuous-mode case checks. A handler whose payload has the wrong length returns before
        /// writing anything, so a malformed frame is dropped without an exception and without
        /// partial updates.
        /// </summary>
        protected override void ProcessMessageResponse(uint numstream, byte[] datos, byte command, byte origen)
        {
            // Port and tool slot default to 0 and stay 0 when no sent message matches (only
            // reachable for command 130) or when the sent payload is neither 1 nor 2 bytes long,
            // so such replies act on port 0 and tool slot 0.
            int myport = 0;
            int selectedTool = 0;
            //Primero obtengo el puerto y la herramienta a los que va dirigido el mensaje con CMD 0, 16, 32 y 48 (se encontraban con lo que se enviaba)
            if (_station_Com.TryReadMessageSent(numstream, out StationMessage message))
            {
                // Removing the sent message right after reading it means each request is matched
                // once; a second reply with the same stream number finds nothing and is dropped
                // unless it is command 130.
                _station_Com.DeleteMessageSent(numstream);
                // Si el mensaje enviado { 0, 16, 32, 48 } es de 1 byte, entonces es solo el puerto {0-1-2-3}
                if (message.Data.Length == 1)
                {
                    // A one-byte request carried only the port, so the tool slot stays 0. The byte
                    // is used directly as an index into _portData, so it has to be a valid port
                    // number for the handlers below.
                    myport = (int)message.Data[0];
                }
                // Si el mensaje enviado { 0, 16, 32, 48 } es de 2 bytes, entonces es el puerto {0-1-2-3} y la herramienta {0-1-2-3}
                else if (message.Data.Length == 2)
                {
                    myport = (int)message.Data[0];
                    // The station's internal tool code is mapped to a generic tool using the
                    // station type and model, and SearchToolArray turns that tool into the index
                    // of the ToolSettings slot that the per-tool handlers below write to.
                    selectedTool = SearchToolArray(CStationTools.GetGenericToolFromInternal(message.Data[1], _stationData.Info.StationType, _stationData.Info.Model));
                }
            }
            else if (command != 130)
                return;
            // Each case handles one command byte; any command not listed falls to default and
            // changes nothing.
            switch (command)
            {
                // Commands 0 and 22 need no payload handling; their only effect is the removal of
                // the sent message above.
                case 0:
                    break;

                case 22:
                    break;

                case 6:
                    {
                        // Reports the transaction for this stream number as ended to any
                        // subscriber of the event.
                        this.EndedTransactionEvent?.Invoke(numstream);
                        break;
                    }
                case 21:
                    {
                        // Reports a negative acknowledgment for this stream number to any
                        // subscriber of the event.
                        this.NACKTransactionEvent?.Invoke(numstream);
                        break;
                    }
                case 30:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        // The single byte is read as a character and compared with C after
                        // upper-casing, so 'C' or 'c' gives mode value 1 and any other byte gives
                        // mode value 0.
                        var controlMode = (ControlModeConnection)(((char)datos[0]).ToString().ToUpper() == "C" ? 1 : 0);
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Status.ControlMode, controlMode, $"station/{this._stationData.Info.UUID}/status/controlmode/{(int)controlMode}");
                        break;
                    }
                case 33:
                    {
                        if (datos.Length == 0)
                        {
                            return;
                        }
                        string[] splitString = Encoding.UTF8.GetString(datos).Split(new char[] { ':' });
                        // With fewer than four fields the frame is dropped before any field is
                        // written, so Info is not left half updated.
                        if (splitString.Length < 4)
                        {
                            return;
                        }
                        _stationData.Info.Protocol = splitString[0];
                        // The model field splits on underscores into model, model type and a
                        // numeric model version; when a part is missing, or the version is not a
                        // number, the previous ModelType or ModelVersion is kept.
                        string[] modelDataSplit = splitString[1].Split(new char[] { '_' });
                        _stationData.Info.Model = modelDataSplit[0];
                        if (modelDataSplit.Length > 1)
                        {
                            _stationData.Info.ModelType = modelDataSplit[1];
                        }
                        int version;
                        if (modelDataSplit.Length > 2 && int.TryParse(modelDataSplit[2], out version))
                        {
                            _stationData.Info.ModelVersion = version;
                        }
                        // Both version strings are trimmed and cut to at most seven characters;
                        // Math.Min keeps Substring from throwing on shorter strings. All Info
                        // fields in this case are assigned directly, with no path published.
                        _stationData.Info.Version_Software = splitString[2].Trim().Substring(0, Math.Min(7, splitString[2].Trim().Length));
                        _stationData.Info.Version_Hardware = splitString[3].Trim().Substring(0, Math.Min(7, splitString[3].Trim().Length));
                        break;
                    }
                case 48:
                    {
                        // Full status frame for one port: 12 bytes, or 15 when it also carries the
                        // sleep delay and next mode. Byte 0 is the tool code, byte 1 the tool
                        // error, byte 10 the mode flags and byte 11 the change flags.
                        if (datos.Length != 12 && datos.Length != 15)
                        {
                            return;
                        }
                        // The tool byte goes through the same station type and model lookup as the
                        // tool byte of the request.
                        CStationTools.GenericStationTools genericTool = CStationTools.GetGenericToolFromInternal(datos[0], _stationData.Info.StationType, _stationData.Info.Model);
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.ConnectedTool, genericTool, $"station/{this._stationData.Info.UUID}/port/{myport}/status/connectedtool/{genericTool}");
                        CToolError.ToolError toolError = (CToolError.ToolError)((CToolError.ToolError)datos[1]);
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.ToolError, toolError, $"station/{this._stationData.Info.UUID}/port/{myport}/status/toolerror/{toolError}");
                        // Actual temperature comes from bytes 2-3 and power from bytes 4-5. Bytes
                        // 6-7 (energy) and 8-9 are not read here.
                        this._portData[myport].ToolStatus.ActualTemp.UTI = (int)BitConverter.ToUInt16(datos, 2);
                        // Temperature and power are written straight into ToolStatus without
                        // SetValueAndNotify, so no path is produced for them. BitConverter follows
                        // the host byte order, which on little-endian hosts makes the lower-offset
                        // byte the low byte.
                        this._portData[myport].ToolStatus.Power_x_Mil = BitConverter.ToUInt16(datos, 4);
                        // Byte 10 carries one flag per bit: bit 0 sleep, bit 1 hibernation, bit 2
                        // extractor, bit 3 desoldering. Each bit is shifted down to 0 or 1 and
                        // cast to OnOff; for example 0x0A gives 1 for hibernation and desoldering
                        // and 0 for sleep and extractor.
                        General.OnOff extractor_OnOff = (General.OnOff)((byte)((datos[10] & 4) >> 2));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.Extractor_OnOff, extractor_OnOff, $"station/{this._stationData.Info.UUID}/port/{myport}/status/extractor/{extractor_OnOff}");
                        General.OnOff hiber_OnOff = (General.OnOff)((byte)((datos[10] & 2) >> 1));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.Hiber_OnOff, hiber_OnOff, $"station/{this._stationData.Info.UUID}/port/{myport}/status/hibernation/{hiber_OnOff}");
                        // Sleep is decoded here but published only after the stand check below,
                        // because a pending stand can override it.
                        General.OnOff sleep_OnOff = (General.OnOff)((byte)(datos[10] & 1));
                        // Stand starts OFF and is only switched ON inside the 15-byte branch, so a
                        // 12-byte frame always publishes stand OFF.
                        General.OnOff stand_OnOff = General.OnOff.OFF;
                        General.OnOff desold_OnOff = (General.OnOff)((byte)((datos[10] & 8) >> 3));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.Desold_OnOff, desold_OnOff, $"station/{this._stationData.Info.UUID}/port/{myport}/status/desold/{desold_OnOff}");
                        ushort sleep_delay;
                        ToolFutureMode mode;
                        // The extra bytes store the delay and the next mode on the port before the
                        // check, so later command 87 replies can reuse them. With a delay above
                        // zero and next mode STAND, sleep is forced OFF and stand ON; for example
                        // delay 30 with mode STAND turns a sleep bit of 1 into sleep OFF and stand
                        // ON.
                        if (datos.Length == 15) 
                        {
                            sleep_delay = BitConverter.ToUInt16(datos, 12);
                            mode = (ToolFutureMode)datos[14];
                            _portData[myport].ToolStatus.TimeToSleepHibern = sleep_delay;
                            _portData[myport].ToolStatus.FutureMode_Tool = mode;
                            if (_portData[myport].ToolStatus.TimeToSleepHibern > 0 && _portData[myport].ToolStatus.FutureMode_Tool == ToolFutureMode.STAND)
                            {
                                sleep_OnOff = General.OnOff.OFF;
                                stand_OnOff = General.OnOff.ON;
                            }
                        }
                        
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.Sleep_OnOff, sleep_OnOff, $"station/{this._stationData.Info.UUID}/port/{myport}/status/sleep/{sleep_OnOff}");
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.Stand_OnOff, stand_OnOff, $"station/{this._stationData.Info.UUID}/port/{myport}/status/stand/{stand_OnOff}");
                        // Byte 11 flags settings that changed on the station: bit 0 selected
                        // temperature, bit 1 station parameters, bits 2 to 5 raise the tool
                        // parameter event with 0 to 3, and bit 7 the counters. Each set bit raises
                        // its own event, so 0x84 raises the tool event with 0 and the counters
                        // event.
                        if ((datos[11] & 1) > 0)
                            this.Changed_SelectedTemperatureEvent?.Invoke();
                        if ((datos[11] & 2) > 0)
                            this.Changed_StationParametersEvent?.Invoke();
                        if ((datos[11] & 4) > 0)
                            this.Changed_ToolParamEvent?.Invoke(0);
                        if ((datos[11] & 8) > 0)
                            this.Changed_ToolParamEvent?.Invoke(1);
                        if ((datos[11] & 16) > 0)
                            this.Changed_ToolParamEvent?.Invoke(2);
                        if ((datos[11] & 32) > 0)
                            this.Changed_ToolParamEvent?.Invoke(3);
                        if ((datos[11] & 128) > 0)
                            this.Changed_CountersEvent?.Invoke();
                        break;
                    }
                case 49:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        // The value 65535 marks the fixed temperature as off, giving OnOff value
                        // 0; any other value gives 1. Example: 350 stores temperature 350 with
                        // flag 1, while 65535 stores 65535 as the temperature with flag 0.
                        ushort fixedTemp = BitConverter.ToUInt16(datos, 0);
                        CTemperature fixedTemperature = new CTemperature((int)fixedTemp);
                        General.OnOff fixedOnOff = (General.OnOff)((byte)((fixedTemp == ushort.MaxValue) ? 0 : 1));
                        // Both values go to the ToolSettings slot chosen from the request's tool
                        // byte, and the path carries the raw number read from the payload rather
                        // than the CTemperature.
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolSettings[selectedTool].FixedTemp_OnOff, fixedOnOff, string.Format(string.Concat(new object[] { "station/{0}/port/{1}/settings/{2}/tool/fixedtemp/on/{3}" }), new object[]
                        {
                            this._stationData.Info.UUID,
                            myport,
                            selectedTool,
                            fixedOnOff
                        }));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolSettings[selectedTool].FixedTemp, fixedTemperature, string.Format(string.Concat(new object[] { "station/{0}/port/{1}/settings/{2}/tool/fixedtemp/temp/{3}" }), new object[]
                        {
                            this._stationData.Info.UUID,
                            myport,
                            selectedTool,
                            fixedTemp
                        }));
                        break;
                    }
                case 51:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        // The byte is cast directly to the selected level; CheckTempLevels then
                        // moves the selection if that level holds 65535.
                        ToolTemperatureLevels levelsTempSelect = (ToolTemperatureLevels)((ToolTemperatureLevels)datos[0]);
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolSettings[selectedTool].Levels.LevelsTempSelect, levelsTempSelect, string.Format(string.Concat(new object[] { "station/{0}/port/{1}/settings/{2}/tool/levels/tempselect/{3}" }), new object[]
                        {
                            this._stationData.Info.UUID,
                            myport,
                            selectedTool,
                            levelsTempSelect
                        }));
                        // Passes the tool stored in the slot rather than selectedTool, so
                        // CheckTempLevels finds the slot again through SearchToolArray.
                        this.CheckTempLevels((Port)myport, this._portData[myport].ToolSettings[selectedTool].Tool);
                        break;
                    }
                case 53:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        // Commands 53, 55 and 57 write level temperatures 0, 1 and 2 as unsigned
                        // 16-bit values, and each rechecks the selection since the level just
                        // written may now be 65535 and selected.
                        CTemperature temp1 = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolSettings[selectedTool].Levels.LevelsTemp[0], temp1, string.Format(string.Concat(new object[] { "station/{0}/port/{1}/settings/{2}/tool/levels/{3}/temp/{4}" }), new object[]
                        {
                            this._stationData.Info.UUID,
                            myport,
                            selectedTool,
                            0,
                            temp1.UTI
                        }));
                        this.CheckTempLevels((Port)myport, this._portData[myport].ToolSettings[selectedTool].Tool);
                        break;
                    }
                case 55:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        CTemperature temp2 = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolSettings[selectedTool].Levels.LevelsTemp[1], temp2, string.Format(string.Concat(new object[] { "station/{0}/port/{1}/settings/{2}/tool/levels/{3}/temp/{4}" }), new object[]
                        {
                            this._stationData.Info.UUID,
                            myport,
                            selectedTool,
                            1,
                            temp2.UTI
                        }));
                        this.CheckTempLevels((Port)myport, this._portData[myport].ToolSettings[selectedTool].Tool);
                        break;
                    }
                case 57:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        CTemperature temp3 = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolSettings[selectedTool].Levels.LevelsTemp[2], temp3, string.Format(string.Concat(new object[] { "station/{0}/port/{1}/settings/{2}/tool/levels/{3}/temp/{4}" }), new object[]
                        {
                            this._stationData.Info.UUID,
                            myport,
                            selectedTool,
                            2,
                            temp3.UTI
                        }));
                        this.CheckTempLevels((Port)myport, this._portData[myport].ToolSettings[selectedTool].Tool);
                        break;
                    }
                case 64:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        // The raw 16-bit value is stored as the sleep delay enum; the path prints
                        // the enum member name, or the number when no member has that value.
                        ToolTimeSleep sleepTime = (ToolTimeSleep)((ToolTimeSleep)BitConverter.ToUInt16(datos, 0));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolSettings[selectedTool].SleepTime, sleepTime, string.Format(string.Concat(new object[] { "station/{0}/port/{1}/settings/{2}/tool/sleepdelay/time/{3}" }), new object[]
                        {
                            this._stationData.Info.UUID,
                            myport,
                            selectedTool,
                            sleepTime
                        }));
                        break;
                    }
                case 66:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        // Sleep temperature is read unsigned like the other temperatures; only the
                        // adjustment in command 70 is signed.
                        CTemperature sleepTemp = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolSettings[selectedTool].SleepTemp, sleepTemp, string.Format(string.Concat(new object[] { "station/{0}/port/{1}/settings/{2}/tool/sleepdelay/temp/{3}" }), new object[]
                        {
                            this._stationData.Info.UUID,
                            myport,
                            selectedTool,
                            sleepTemp.UTI
                        }));
                        break;
                    }
                case 68:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        // Stored the same way as the sleep delay: the raw 16-bit value cast to the
                        // hibernation delay enum.
                        ToolTimeHibernation hiberTime = (ToolTimeHibernation)((ToolTimeHibernation)BitConverter.ToUInt16(datos, 0));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolSettings[selectedTool].HiberTime, hiberTime, string.Format(string.Concat(new object[] { "station/{0}/port/{1}/settings/{2}/tool/hibernationdelay/time/{3}" }), new object[]
                        {
                            this._stationData.Info.UUID,
                            myport,
                            selectedTool,
                            hiberTime
                        }));
                        break;
                    }
                case 70:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        // The adjustment is read as a signed 16-bit offset, so it can be negative:
                        // bytes F6 FF give -10 on a little-endian host.
                        CTemperature adjustTemp = new CTemperature((int)BitConverter.ToInt16(datos, 0));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolSettings[selectedTool].AdjustTemp, adjustTemp, string.Format(string.Concat(new object[] { "station/{0}/port/{1}/settings/{2}/tool/adjusttemp/{3}" }), new object[]
                        {
                            this._stationData.Info.UUID,
                            myport,
                            selectedTool,
                            adjustTemp.UTI
                        }));
                        break;
                    }
                case 80:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        CTemperature selectTemp = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                        // Writes the port's selected temperature, not a tool slot, so selectedTool
                        // plays no part; the path carries the raw value read again from the
                        // payload.
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.SelectedTemp, selectTemp, string.Format(string.Concat(new object[] { "station/{0}/port/{1}/status/selectedtemp/{2}" }), new object[]
                        {
                            this._stationData.Info.UUID,
                            myport,
                            BitConverter.ToUInt16(datos, 0)
                        }));
                        break;
                    }
                case 82:
                    {
                        if (datos.Length != 4)
                        {
                            return;
                        }
                        // Of the four payload bytes only the first two are read, as the actual
                        // temperature, assigned in place with no path.
                        this._portData[myport].ToolStatus.ActualTemp.UTI = (int)BitConverter.ToUInt16(datos, 0);
                        break;
                    }
                case 84:
                    {
                        if (datos.Length != 4)
                        {
                            return;
                        }
                        // Of the four payload bytes only the first two are read, as the power
                        // value, assigned in place with no path.
                        this._portData[myport].ToolStatus.Power_x_Mil = BitConverter.ToUInt16(datos, 0);
                        break;
                    }
                case 85:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        // Same tool lookup as the full status frame, for a reply that carries only
                        // the tool code.
                        CStationTools.GenericStationTools genericTool2 = CStationTools.GetGenericToolFromInternal(datos[0], _stationData.Info.StationType, _stationData.Info.Model);
                        SetValueFromStation.SetValueAndNotify(
                            ref _portData[myport].ToolStatus.ConnectedTool,
                            genericTool2,
                            $"station/{_stationData.Info.UUID}/port/{myport}/status/connectedtool/{genericTool2}"
                        );
                        break;
                    }
                case 86:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        // The error byte is cast directly to the tool error enum and published
                        // with the same path as in the full status frame.
                        CToolError.ToolError toolError = (CToolError.ToolError)((CToolError.ToolError)datos[0]);
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.ToolError, toolError, $"station/{this._stationData.Info.UUID}/port/{myport}/status/toolerror/{toolError}");
                        break;
                    }
                case 87:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        // EXTRACTOR 4 ON / OFF 0
                        General.OnOff extractor_OnOff = (General.OnOff)((byte)((datos[0] & 4) >> 2));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.Extractor_OnOff, extractor_OnOff, $"station/{this._stationData.Info.UUID}/port/{myport}/status/extractor/{extractor_OnOff}");
                        // HIBERNACION 2 ON / OFF 0
                        General.OnOff hiber_OnOff = (General.OnOff)((byte)((datos[0] & 2) >> 1));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.Hiber_OnOff, hiber_OnOff, $"station/{this._stationData.Info.UUID}/port/{myport}/status/hibernation/{hiber_OnOff}");
                        // SLEEP 1 ON / OFF 0
                        General.OnOff sleep_OnOff = (General.OnOff)((byte)(datos[0] & 1));
                        // Stand is not encoded in this byte; it is derived from the delay and next
                        // mode last stored by a 15-byte status frame or command 89, so its value
                        // depends on those earlier replies.
                        General.OnOff stand_OnOff;
                        // DESOLDAR 8 ON / OFF 0
                        General.OnOff desold_OnOff = (General.OnOff)((byte)((datos[0] & 8) >> 3));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.Desold_OnOff, desold_OnOff, $"station/{this._stationData.Info.UUID}/port/{myport}/status/desold/{desold_OnOff}");
                        if (_portData[myport].ToolStatus.TimeToSleepHibern > 0 && _portData[myport].ToolStatus.FutureMode_Tool == ToolFutureMode.STAND)
                        {
                            sleep_OnOff = General.OnOff.OFF;
                            stand_OnOff = General.OnOff.ON;
                        }
                        else
                        {
                            stand_OnOff = General.OnOff.OFF;
                        }
                        // Sleep and stand are published after desoldering and after the stand
                        // check, in the same order as the full status frame.
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.Sleep_OnOff, sleep_OnOff, $"station/{this._stationData.Info.UUID}/port/{myport}/status/sleep/{sleep_OnOff}");
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.Stand_OnOff, stand_OnOff, $"station/{this._stationData.Info.UUID}/port/{myport}/status/stand/{stand_OnOff}");
                        break;
                    }
                case 88:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        CTemperature tempMos = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.Temp_MOS, tempMos, $"station/{this._stationData.Info.UUID}/port/{myport}/status/mostemp/{tempMos.UTI}");
                        break;
                    }
                case 89:
                    {
                        if (datos.Length != 3)
                        {
                            return;
                        }
                        // Starts from the stored sleep state, since this frame carries no sleep
                        // bit; it is changed only when a stand is pending.
                        General.OnOff sleepHiber = _portData[myport].ToolStatus.Sleep_OnOff;
                        ushort sleep_delay;
                        ToolFutureMode mode;
                        // Bytes 0-1 are the delay and byte 2 the next mode; both are stored before
                        // the check so later command 87 frames see them. Example: delay 0 with
                        // mode STAND gives stand OFF and republishes the stored sleep state.
                        sleep_delay = BitConverter.ToUInt16(datos, 0);
                        mode = (ToolFutureMode)datos[2];
                        _portData[myport].ToolStatus.TimeToSleepHibern = sleep_delay;
                        _portData[myport].ToolStatus.FutureMode_Tool = mode;
                        General.OnOff stand_Hiber;
                        if (_portData[myport].ToolStatus.TimeToSleepHibern > 0 && _portData[myport].ToolStatus.FutureMode_Tool == ToolFutureMode.STAND)
                        {
                            sleepHiber = General.OnOff.OFF;
                            stand_Hiber = General.OnOff.ON;
                        }
                        else
                        {
                            stand_Hiber = General.OnOff.OFF;
                        }
                        this.SetValueFromStation.SetValueAndNotify(ref _portData[myport].ToolStatus.Sleep_OnOff, sleepHiber, $"station/{this._stationData.Info.UUID}/port/{myport}/status/sleep/{sleepHiber}");
                        this.SetValueFromStation.SetValueAndNotify(ref _portData[myport].ToolStatus.Stand_OnOff, stand_Hiber, $"station/{this._stationData.Info.UUID}/port/{myport}/status/stand/{stand_Hiber}");
                        break;
                    }
                case 96:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        // The byte is cast straight to OnOff, so the station's value is stored as
                        // sent; the same holds for the other single-byte OnOff settings below.
                        General.OnOff RemoteMode = (General.OnOff)((General.OnOff)datos[0]);
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Status.RemoteMode, RemoteMode, $"station/{this._stationData.Info.UUID}/status/remotemode/{RemoteMode}");
                        break;
                    }
                case 98:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        // Uses the bit layout of command 87's flag byte but updates only
                        // extractor, desoldering and sleep; hibernation and stand keep their
                        // stored values.
                        General.OnOff extractorSol = (General.OnOff)((byte)((datos[0] & 4) >> 2));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.Extractor_OnOff, extractorSol, $"station/{this._stationData.Info.UUID}/port/{myport}/status/extractor/{extractorSol}");
                        General.OnOff desoldSol = (General.OnOff)((byte)((datos[0] & 8) >> 3));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.Desold_OnOff, desoldSol, $"station/{this._stationData.Info.UUID}/port/{myport}/status/desold/{desoldSol}");
                        General.OnOff sleepSol = (General.OnOff)((byte)(datos[0] & 1));
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.Sleep_OnOff, sleepSol, $"station/{this._stationData.Info.UUID}/port/{myport}/status/sleep/{sleepSol}");
                        break;
                    }
                case 128:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        // Continuous-mode settings: byte 0 is the speed and byte 1 a port bitmask
                        // decoded by SetPortsFromByte. These port flags decide how later command
                        // 130 frames are split into records.
                        _stationData.Status.ContinuousModeStatus.speed = (CContinuousModeStatus.SpeedContinuousMode)datos[0];
                        _stationData.Status.ContinuousModeStatus.SetPortsFromByte(datos[1]);
                        break;
                    }
                case 130:
                    {
                        // Trace frames whose origin differs from this device number are ignored;
                        // this check runs whether or not a sent message matched.
                        if(origen != _StationNumDevice)
                        {
                            break;
                        }
                        // ports collects the indices of active ports in order, so flags false,
                        // true, false, true give ports {1, 3}, and ports[ip] names the port of the
                        // ip-th record. The array is sized by PortCount, so that count has to
                        // equal the number of true flags.
                        int numPorts = _stationData.Status.ContinuousModeStatus.PortCount();
                        Port[] ports = new Port[numPorts];
                        bool[] ActivePorts = new bool[]
                        {
                            _stationData.Status.ContinuousModeStatus.port1,
                            _stationData.Status.ContinuousModeStatus.port2,
                            _stationData.Status.ContinuousModeStatus.port3,
                            _stationData.Status.ContinuousModeStatus.port4
                        };
                        int numPortActive = 0;
                        for (int i = 0; i <= 3; i++)
                        {
                            if (ActivePorts[i])
                            {
                                ports[numPortActive] = (Port)i;
                                numPortActive++;
                            }
                        }

                        // Frame layout: byte 0 is a sequence number followed by one 9-byte record
                        // per active port. A frame shorter than 10 bytes, less than one record,
                        // adds nothing to the trace list.
                        int recPosition = 9;
                        if (datos.Length >= 1 + recPosition)
                        {
                            var traceData = new ContinuousModeData();
                            ContinuousModePortData_SOLD[] tempdata = new ContinuousModePortData_SOLD[numPorts];
                            traceData.data = tempdata; 
                            // Every element is created first, so a port whose record is cut off
                            // still appears in the trace with only its port set.
                            for (int i = 0; i < numPorts; i++)
                            {
                                // Inicializar elementos individuales en el arreglo
                                traceData.data[i] = new ContinuousModePortData_SOLD();
                            }
                            for (int ip = 0; ip <= numPorts - 1; ip++)
                            {
                                ContinuousModePortData_SOLD data = (ContinuousModePortData_SOLD)(traceData.data[ip]);
                                data.port = ports[ip];
                                // Record ip starts at byte 1 + 9*ip; for ip 1 that is byte 10, and
                                // the record is parsed only if bytes 10 to 18 exist.
                                int positionData = 1 + (ip * recPosition);
                                if (positionData + recPosition <= datos.Length)
                                {
                                    // Values are little-endian 16-bit pairs assembled by hand: two
                                    // temperatures at record offsets 0 and 2. For REGULAR_XPole
                                    // and REGULAR_JTBC tools the two readings are averaged with
                                    // integer division, so 300 and 311 give 305; other tools use
                                    // the first reading only.
                                    int tempset = (datos[positionData + 1] << 8 | datos[positionData + 0]);
                                    int tempKFactor = (datos[positionData + 3] << 8 | datos[positionData + 2]);
                                    if (this._portData[(int)data.port].ToolStatus.ConnectedTool == CStationTools.GenericStationTools.REGULAR_XPole || this._portData[(int)data.port].ToolStatus.ConnectedTool == CStationTools.GenericStationTools.REGULAR_JTBC)
                                        data.temperature = new CTemperature((tempset + tempKFactor) / 2);
                                    else
                                        data.temperature = new CTemperature(tempset);
                                    // The power pair at record offsets 4 and 6 is combined the
                                    // same way, chosen by the port's connected tool.
                                    positionData = 1 + (ip * recPosition) + 4;
                                    int power = (datos[positionData + 1] << 8 | datos[positionData + 0]);
                                    int KPower = (datos[positionData + 3] << 8 | datos[positionData + 2]);
                                    if (this._portData[(int)data.port].ToolStatus.ConnectedTool == CStationTools.GenericStationTools.REGULAR_XPole || this._portData[(int)data.port].ToolStatus.ConnectedTool == CStationTools.GenericStationTools.REGULAR_JTBC)
                                        data.power = (power + KPower) / 2;
                                    else
                                        data.power = power;
                                    // Offset 8 is the status byte. Sleep, hibernation and
                                    // extractor bits are tested in that order, so only the first
                                    // set one counts: 0x06 gives PLUG_HIBER. Bit 3 sets
                                    // desoldering independently.
                                    positionData = 1 + (ip * recPosition) + 4 + 4;
                                    if ((datos[positionData] & 0x01) > 0)
                                        data.status = ToolStatus_SOLD.PLUG_SLEEP;
                                    else if ((datos[positionData] & 0x02) > 0)
                                        data.status = ToolStatus_SOLD.PLUG_HIBER;
                                    else if ((datos[positionData] & 0x04) > 0)
                                        data.status = ToolStatus_SOLD.PLUG_EXTRACTOR;
                                    else
                                        data.status = ToolStatus_SOLD.NONE;
                                    if ((datos[positionData] & 0x08) > 0)
                                        data.desoldering = General.OnOff.ON;
                                    else
                                        data.desoldering = General.OnOff.OFF;
                                }
                            }
                            // The sequence byte is set after all ports are filled, and the record
                            // is added to the trace list once per frame.
                            traceData.sequence = datos[0];
                            this._traceList.AddData(traceData);
                        }
                        break;
                    }
                case 160:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        // The byte is cast directly to the temperature unit enum of the station
                        // settings.
                        CTemperature.TemperatureUnit tempUnit = (CTemperature.TemperatureUnit)((CTemperature.TemperatureUnit)datos[0]);
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.Unit, tempUnit, $"station/{this._stationData.Info.UUID}/settings/temperatureunits/{tempUnit}");
                        break;
                    }
                case 162:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        // Maximum and minimum temperatures are unsigned 16-bit values, published
                        // with their UTI value in the path.
                        CTemperature maxTemp = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.MaxTemp, maxTemp, $"station/{this._stationData.Info.UUID}/settings/maxtemp/{maxTemp.UTI}");
                        break;
                    }
                case 164:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        CTemperature temp4 = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.MinTemp, temp4, $"station/{this._stationData.Info.UUID}/settings/mintemp/{temp4.UTI}");
                        break;
                    }
                case 166:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        General.OnOff nitrogen = (General.OnOff)((General.OnOff)datos[0]);
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.N2Mode, nitrogen, $"station/{this._stationData.Info.UUID}/settings/n2mode/{nitrogen}");
                        break;
                    }
                case 168:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        General.OnOff helpText = (General.OnOff)((General.OnOff)datos[0]);
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.HelpText, helpText, $"station/{this._stationData.Info.UUID}/settings/helptext/{helpText}");
                        break;
                    }
                case 170:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        // The power limit is an unsigned 16-bit value widened to int for storage
                        // and published with the raw number.
                        ushort maxWatt = BitConverter.ToUInt16(datos, 0);
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.PowerLimit, (int)maxWatt, $"station/{this._stationData.Info.UUID}/settings/powerlimit/{maxWatt}");
                        break;
                    }
                case 179:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        General.OnOff beep = (General.OnOff)((General.OnOff)datos[0]);
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.Beep, beep, $"station/{this._stationData.Info.UUID}/settings/beep/{beep}");
                        break;
                    }
                case 181:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        // The byte is cast directly to the language enum, with no check that it
                        // names a member.
                        EvsaTix.General.CLanguage.Language language = (EvsaTix.General.CLanguage.Language)datos[0];
                        this.SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Language, language, $"station/{_stationData.Info.UUID}/settings/language/{language}");
                        break;
                    }
                case 183:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        CTemperature trafoTemp = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Status.TempErrorTRAFO, trafoTemp, $"station/{this._stationData.Info.UUID}/status/trafoerrortemp/{trafoTemp.UTI}");
                        break;
                    }
                case 184:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        CTemperature mosTemp = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Status.TempErrorMOS, mosTemp, $"station/{this._stationData.Info.UUID}/status/moserrortemp/{mosTemp.UTI}");
                        break;
                    }
                case 172:
                    {
                        if (datos.Length != 4)
                        {
                            return;
                        }
                        // The four bytes are decoded as UTF-8 text, and the resulting PIN string
                        // is also placed in the published path.
                        string pin = Encoding.UTF8.GetString(datos);
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.PIN, pin, $"station/{this._stationData.Info.UUID}/settings/pin/{pin}");
                        break;
                    }
                case 174:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        StationError stationError = (StationError)((StationError)datos[0]);
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Status.ErrorStation, stationError, $"station/{this._stationData.Info.UUID}/status/errorstation/{stationError}");
                        break;
                    }
                case 175:
                    {
                        if (datos.Length != 2)
                        {
                            break;
                        }
                        CTemperature temp5 = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Status.TempTRAFO, temp5, $"station/{this._stationData.Info.UUID}/status/trafotemp/{temp5.UTI}");
                        break;
                    }
                case 177:
                    {
                        // No length check: any payload, including an empty one, becomes the
                        // station name as UTF-8 text.
                        string StationName = Encoding.UTF8.GetString(datos);
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.Name, StationName, $"station/{this._stationData.Info.UUID}/settings/name/{StationName}");
                        break;
                    }
                case 185:
                    {
                        // The whole payload is handed to ClsStationUID and its UID replaces the
                        // station UUID, so every path built afterwards uses the new UUID.
                        ClsStationUID device = new ClsStationUID(datos);
                        this._stationData.Info.UUID = device.UID;
                        break;
                    }
                case 192:
                    {

                        // Counter frames hold one signed 32-bit value per port, 4 bytes each from
                        // offset 0. The loop stops at whichever runs out first, ports or bytes:
                        // with 3 ports and 8 bytes, ports 0 and 1 are updated and port 2 keeps its
                        // old count. Trailing bytes fewer than 4 are ignored.
                        for (int ipl = 0; ipl < _portData.Length && 4 * ipl + 4 <= datos.Length; ipl++)
                        {
                            //Leer plugminutes: 4 bytes por puerto a partir de la posición 0
                            int plugMinutes = BitConverter.ToInt32(datos, 4 * ipl);
                            this.SetValueFromStation.SetValueAndNotify(ref this._portData[ipl].Counters.ContPlugMinutes, plugMinutes, $"station/{this._stationData.Info.UUID}/port/{ipl}/counters/plugminutes/{plugMinutes}");
                        }
                        break;
                    }
                case 194:
                    {
                        // Same per-port layout and stopping rule as command 192, writing work
                        // minutes.
                        for (int iwm = 0; iwm < _portData.Length && 4 * iwm + 4 <= datos.Length; iwm++)
                        {
                            //Leer workminutes: 4 bytes por puerto a partir de la posición 0
                            int workMinutes = BitConverter.ToInt32(datos, 4 * iwm);
                            this.SetValueFromStation.SetValueAndNotify(ref this._portData[iwm].Counters.ContWorkMinutes, workMinutes, $"station/{this._stationData.Info.UUID}/port/{iwm}/counters/workminutes/{workMinutes}");
                        }
                        break;
                    }
                case 196:
                    {
                        // Same per-port layout and stopping rule as command 192, writing sleep
                        // minutes.
                        for (int isl = 0; isl < _portData.Length && 4 * isl + 4 <= datos.Length; isl++)
                        {
                            //Leer sleepminutes: 4 bytes por puerto a partir de la posición 0
                            int sleepMinutes = BitConverter.ToInt32(datos, 4 * isl);
                            this.SetValueFromStation.SetValueAndNotify(ref this._portData[isl].Counters.ContSleepMinutes, sleepMinutes, $"station/{this._stationData.Info.UUID}/port/{isl}/counters/sleepminutes/{sleepMinutes}");
                        }
                        break;
                    }
                case 198:
                    {
                        // Same per-port layout and stopping rule as command 192, writing
                        // hibernation minutes.
                        for (int ihm = 0; ihm < _portData.Length && 4 * ihm + 4 <= datos.Length; ihm++)
                        {
                            //Leer hiberminutes: 4 bytes por puerto a partir de la posición 0
                            int hiberMinutes = BitConverter.ToInt32(datos, 4 * ihm);
                            this.SetValueFromStation.SetValueAndNotify(ref this._portData[ihm].Counters.ContHiberMinutes, hiberMinutes, $"station/{this._stationData.Info.UUID}/port/{ihm}/counters/hiberminutes/{hiberMinutes}");
                        }
                        break;
                    }
                case 200:
                    {
                        // Same per-port layout and stopping rule as command 192, writing idle
                        // minutes.
                        for (int iim = 0; iim < _portData.Length && 4 * iim + 4 <= datos.Length; iim++)
                        {
                            //Leer idleminutes: 4 bytes por puerto a partir de la posición 0
                            int idleMinutes = BitConverter.ToInt32(datos, 4 * iim);
                            this.SetValueFromStation.SetValueAndNotify(ref this._portData[iim].Counters.ContIdleMinutes, idleMinutes, $"station/{this._stationData.Info.UUID}/port/{iim}/counters/idleminutes/{idleMinutes}");
                        }
                        break;
                    }
                case 202:
                    {
                        // Same per-port layout and stopping rule as command 192, writing sleep
                        // cycles.
                        for (int isc = 0; isc < _portData.Length && 4 * isc + 4 <= datos.Length; isc++)
                        {
                            //Leer sleepcycles: 4 bytes por puerto a partir de la posición 0
                            int sleepCycles = BitConverter.ToInt32(datos, 4 * isc);
                            this.SetValueFromStation.SetValueAndNotify(ref this._portData[isc].Counters.ContSleepCycles, sleepCycles, $"station/{this._stationData.Info.UUID}/port/{isc}/counters/sleepcycles/{sleepCycles}");
                        }
                        break;
                    }
                case 204:
                    {
                        // Same per-port layout and stopping rule as command 192, writing
                        // desoldering cycles.
                        for (int idc = 0; idc < _portData.Length && 4 * idc + 4 <= datos.Length; idc++)
                        {
                            //Leer desoldcycles: 4 bytes por puerto a partir de la posición 0
                            int desoldCycles = BitConverter.ToInt32(datos, 4 * idc);
                            this.SetValueFromStation.SetValueAndNotify(ref this._portData[idc].Counters.ContDesoldCycles, desoldCycles, $"station/{this._stationData.Info.UUID}/port/{idc}/counters/desoldcycles/{desoldCycles}");
                        }
                        break;
                    }
                case 240:
                    {
                        // Commands 240 to 252 mirror 192 to 204 value for value, but write
                        // PartialCounters and publish under counterspartial in the path.
                        for (int ippl = 0; ippl < _portData.Length && 4 * ippl + 4 <= datos.Length; ippl++)
                        {
                            //Leer plugminutes: 4 bytes por puerto a partir de la posición 0
                            int contPlugMinutesPartial = BitConverter.ToInt32(datos, 4 * ippl);
                            this.SetValueFromStation.SetValueAndNotify(ref this._portData[ippl].PartialCounters.ContPlugMinutes, contPlugMinutesPartial, $"station/{_stationData.Info.UUID}/port/{ippl}/counterspartial/plugminutes/{contPlugMinutesPartial}");
                        }
                        break;
                    }
                case 242:
                    {
                        for (int ipwm = 0; ipwm < _portData.Length && 4 * ipwm + 4 <= datos.Length; ipwm++)
                        {
                            //Leer workminutes: 4 bytes por puerto a partir de la posición 0
                            int contWorkMinutesPartial = BitConverter.ToInt32(datos, 4 * ipwm);
                            this.SetValueFromStation.SetValueAndNotify(ref this._portData[ipwm].PartialCounters.ContWorkMinutes, contWorkMinutesPartial, $"station/{this._stationData.Info.UUID}/port/{ipwm}/counterspartial/workminutes/{contWorkMinutesPartial}");
                        }
                        break;
                    }
                case 244:
                    {
                        for (int ipsl = 0; ipsl < _portData.Length && 4 * ipsl + 4 <= datos.Length; ipsl++)
                        {
                            //Leer sleepminutes: 4 bytes por puerto a partir de la posición 0
                            int contSleepMinutesPartial = BitConverter.ToInt32(datos, 4 * ipsl);
                            this.SetValueFromStation.SetValueAndNotify(ref this._portData[ipsl].PartialCounters.ContSleepMinutes, contSleepMinutesPartial, $"station/{this._stationData.Info.UUID}/port/{ipsl}/counterspartial/sleepminutes/{contSleepMinutesPartial}");
                        }
                        break;
                    }
                case 246:
                    {
                        for (int iphm = 0; iphm < _portData.Length && 4 * iphm + 4 <= datos.Length; iphm++)
                        {
                            //Leer hiberminutes: 4 bytes por puerto a partir de la posición 0
                            int contHiberMinutesPartial = BitConverter.ToInt32(datos, 4 * iphm);
                            this.SetValueFromStation.SetValueAndNotify(ref this._portData[iphm].PartialCounters.ContHiberMinutes, contHiberMinutesPartial, $"station/{this._stationData.Info.UUID}/port/{iphm}/counterspartial/hiberminutes/{contHiberMinutesPartial}");
                        }
                        break;
                    }
                case 248:
                    {
                        for (int ipim = 0; ipim < _portData.Length && 4 * ipim + 4 <= datos.Length; ipim++)
                        {
                            //Leer idleminutes: 4 bytes por puerto a partir de la posición 0
                            int contIdleMinutesPartial = BitConverter.ToInt32(datos, 4 * ipim);
                            this.SetValueFromStation.SetValueAndNotify(ref this._portData[ipim].PartialCounters.ContIdleMinutes, contIdleMinutesPartial, $"station/{this._stationData.Info.UUID}/port/{ipim}/counterspartial/idleminutes/{contIdleMinutesPartial}");
                        }
                        break;
                    }
                case 250:
                    {
                        for (int ipsc = 0; ipsc < _portData.Length && 4 * ipsc + 4 <= datos.Length; ipsc++)
                        {
                            //Leer sleepcycles: 4 bytes por puerto a partir de la posición 0
                            int contSleepCyclesPartial = BitConverter.ToInt32(datos, 4 * ipsc);
                            this.SetValueFromStation.SetValueAndNotify(ref this._portData[ipsc].PartialCounters.ContSleepCycles, contSleepCyclesPartial, $"station/{this._stationData.Info.UUID}/port/{ipsc}/counterspartial/sleepcycles/{contSleepCyclesPartial}");
                        }
                        break;
                    }
                case 252:
                    {
                        for (int ipdc = 0; ipdc < _portData.Length && 4 * ipdc + 4 <= datos.Length; ipdc++)
                        {
                            //Leer desoldcycles: 4 bytes por puerto a partir de la posición 0
                            int contDesoldCyclesPartial = BitConverter.ToInt32(datos, 4 * ipdc);
                            this.SetValueFromStation.SetValueAndNotify(ref this._portData[ipdc].PartialCounters.ContDesoldCycles, contDesoldCyclesPartial, $"station/{this._stationData.Info.UUID}/port/{ipdc}/counterspartial/desoldcycles/{contDesoldCyclesPartial}");
                        }
                        break;
                    }
                case 208:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        // The byte is cast directly to OnOff and stored as the QST activation
                        // setting.
                        General.OnOff qstActivate = (General.OnOff)((General.OnOff)datos[0]);
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.QSTActivate, qstActivate, $"station/{this._stationData.Info.UUID}/settings/qstactivated/{qstActivate}");
                        break;
                    }
                case 210:
                    {
                        if (datos.Length != 1)
                        {
                            return;
                        }
                        // The byte is cast directly to OnOff and stored as the QST status setting.
                        General.OnOff qststatus = (General.OnOff)((General.OnOff)datos[0]);
                        this.SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.QSTStatus, qststatus, $"station/{this._stationData.Info.UUID}/settings/qststatus/{qststatus}");
                        break;
                    }
                case 212:
                    {
                        if (datos.Length != 2)
                        {
                            return;
                        }
                        // Only byte 0 is read, and the mapping is inverted: 0 sets the port's
                        // enabled state ON and any other value sets it OFF.
                        byte state = datos[0];
                        General.OnOff on_off;
                        if (state == 0)
                        {
                            on_off = General.OnOff.ON;
                        }
                        else
                        {
                            on_off = General.OnOff.OFF;
                        }
                        this.SetValueFromStation.SetValueAndNotify(ref this._portData[myport].ToolStatus.EnabledPort, on_off, $"station/{this._stationData.Info.UUID}/port/{myport}/status/enabled/{on_off}");
                        break;
                    }
                // Unknown commands are ignored; the matching sent message has already been
                // removed.
                default:
                    break;
            }
        }
        //Comprobación de los niveles de temperatura en la respuesta a set_tip_level_1/2/3 ya implementada
        //Un nivel vale 65535
        private void CheckTempLevels(Port Port, CStationTools.GenericStationTools Tool)
        {
            // A tool value of 0 skips the check entirely.
            if ((byte)Tool != 0)
            {
                // The settings slot is found again from the tool through SearchToolArray.
                int j = SearchToolArray(Tool);
                // isReset becomes true when the currently selected level holds 65535; a selection
                // other than 0, 1 or 2 leaves it false and nothing changes.
                bool isReset = false;
                if ((byte)this._portData[(int)Port].ToolSettings[j].Levels.LevelsTempSelect == 0)
                {
                    isReset = (this._portData[(int)Port].ToolSettings[j].Levels.LevelsTemp[0].UTI == 65535);
                }
                else if (this._portData[(int)Port].ToolSettings[j].Levels.LevelsTempSelect == (ToolTemperatureLevels)1)
                {
                    isReset = (this._portData[(int)Port].ToolSettings[j].Levels.LevelsTemp[1].UTI == 65535);
                }
                else if (this._portData[(int)Port].ToolSettings[j].Levels.LevelsTempSelect == (ToolTemperatureLevels)2)
                {
                    isReset = (this._portData[(int)Port].ToolSettings[j].Levels.LevelsTemp[2].UTI == 65535);
                }
                if (isReset)
                {
                    // Falls back to the first level, checked in order 0, 1, 2, whose temperature
                    // is not 65535, or to 255 when all three are 65535. Example: selection 1 with
                    // levels 200, 65535, 380 becomes selection 0.
                    ToolTemperatureLevels TempSelect = (ToolTemperatureLevels)255;
                    if (this._portData[(int)Port].ToolSettings[j].Levels.LevelsTemp[0].UTI != 65535)
                    {
                        TempSelect = (ToolTemperatureLevels)0;
                    }
                    else if (this._portData[(int)Port].ToolSettings[j].Levels.LevelsTemp[1].UTI != 65535)
                    {
                        TempSelect = (ToolTemperatureLevels)1;
                    }
                    else if (this._portData[(int)Port].ToolSettings[j].Levels.LevelsTemp[2].UTI != 65535)
                    {
                        TempSelect = (ToolTemperatureLevels)2;
                    }
                    // The corrected selection is stored and published with the same path format
                    // that command 51 uses.
                    this.SetValueFromStation.SetValueAndNotify(ref this._portData[(int)Port].ToolSettings[j].Levels.LevelsTempSelect, TempSelect, string.Format("station/{0}/port/{1}/settings/{2}/tool/levels/tempselect/{3}", new object[]
                    {
                        this._stationData.Info.UUID,
                        (int)Port,
                        j,
                        TempSelect
                    }));
                }
            }
        }
    }
}
