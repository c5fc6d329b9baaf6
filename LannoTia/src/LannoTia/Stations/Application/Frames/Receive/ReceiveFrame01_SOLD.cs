/*
 * Decodes frames received from a station and applies their payloads to the station and port state
 * the base class holds. The base class passes in each frame, first turned into a port and tool
 * index by GetPortAndTool, and then handles it in ProcessMessage, which chooses a case by command
 * code. Most cases check the payload length, build a StationEvent keyed by the station UUID (plus
 * port, tool or level where relevant), and pass each new value through SetValueAndNotify.
 * Continuous-mode samples instead go into the trace queue as one ContinuousModeData per frame. A
 * few cases only raise change events or write readings in place with no event. CheckTempLevels
 * runs after level updates to keep the level selection on a usable slot.
 */
using System;
using LannoTia.Stations.Application.ContinuousMode;
using LannoTia.Stations.Application.Uuid;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Thermocouple;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using System.Text;
using LannoTia.Stations.Domain.Frames;
using static LannoTia.Stations.Domain.Ports.CStationTools;
using static LannoTia.Stations.Domain.Ports.CToolError;

namespace LannoTia.Stations.Application.Frames.Receive
{
    /// <summary>
    /// Holds no state of its own. Every case reads or writes the inherited _stationData, _portData
    /// and _traceList, so the objects given to the constructor are the ones changed here and seen
    /// by the rest of the program.
    /// </summary>
    class ReceiveFrame01_SOLD : ReceiveFrame
    {
        
        /// <summary>
        /// All arguments go straight to the base constructor. The portData array passed here is
        /// indexed by the port byte of each frame, and its length sets how many 4-byte values the
        /// counter cases read from their payloads.
        /// </summary>
        internal ReceiveFrame01_SOLD (StationData stationData, ExternalTC[] externalTcData, PortData[] portData, ContinuousModeQueues traceList, StationCom station_Com, byte stationNumDevice) : base(stationData, externalTcData, portData, traceList, station_Com, stationNumDevice)
        {
        }

        /// <summary>
        /// Reads the addressing bytes of a frame. One byte gives the port only, and two bytes give
        /// the port plus an internal tool code. The tool code is mapped to a generic tool for the
        /// station's type and model, and SearchToolArray turns that into an index into a port's
        /// ToolSettings. Example: Data {2} gives (2, 0), and Data {1, t} gives port 1 and the index
        /// found for the tool that t maps to.
        /// </summary>
        protected override (int port, int tool) GetPortAndTool(StationFrame messageInt) 
        {
            // Both start at 0, so a frame with no addressing bytes, or with more than two, is
            // handled as port index 0 and tool slot 0.
            int port = 0;
            int tool = 0;
            if (messageInt.Data.Length == 1)
            {
                port = messageInt.Data[0];
            }
            else if (messageInt.Data.Length == 2)
            {
                port = messageInt.Data[0];
                // The mapping uses Info.Model, which case 33 overwrites. The same internal code
                // can therefore give a different tool index before and after that reply is
                // processed.
                tool = SearchToolArray(CStationTools.GetGenericToolFromInternal(messageInt.Data[1], _stationData.Info.StationType, _stationData.Info.Model));
            }
            return (port, tool);
        }

        /// <summary>
        /// Only command 130 is reported as able to arrive without a request. Case 130 below is the
        /// one that pushes continuous-mode samples into the trace queue. For any other byte,
        /// Array.IndexOf returns -1, so the method returns false.
        /// </summary>
        protected override bool MessageWithoutRequest(byte command)
        {
            byte[] MessageWithoutRequest = { 130 };
            return Array.IndexOf(MessageWithoutRequest, command) >= 0;
        }

        /// <summary>
        /// Dispatches on the command byte. numstream is only passed on to the transaction events,
        /// datos is the payload, origen is the sender's device number, and port and tool are the
        /// indexes from GetPortAndTool. Cases that return have handled their code. Cases that
        /// break, and default, reach the end of the method with no state change. A payload of the
        /// wrong length returns early, and nothing is stored or raised.
        /// </summary>
        protected override void ProcessMessage(uint numstream, byte[] datos, byte command, byte origen, int port, int tool)
        {
            switch (command)
            {
                // Codes whose case only breaks are accepted here but none of their payload is
                // used; this holds for every break case in the switch.
                case 0:
                    break;
                // Codes 6 and 21 touch no state. Each one only forwards numstream to its
                // transaction event, and only if that event has a subscriber.
                case 6:
                    EndedTransactionEvent?.Invoke(numstream);
                    return;
                case 21:
                    NACKTransactionEvent?.Invoke(numstream);
                    return;
                case 22:
                    break;
                case 30:
                    {
                        // Exactly one byte is expected, read as a character that selects control
                        // or monitor mode.
                        if (datos.Length != 1)
                            return;

                        // The byte is taken as a character and upper-cased before the comparison.
                        // Both 'c' and 'C' give CONTROL, and every other character, including 'M',
                        // gives MONITOR.
                        ControlModeConnection newControlModeValue = ((char)datos[0]).ToString().ToUpper() == "C" ? ControlModeConnection.CONTROL : ControlModeConnection.MONITOR;
                        StationEvent stationeventControlMode = new StationEvent { StationId = _stationData.Info.UUID };
                        // The event carries a bool that is true only for CONTROL, while the stored
                        // field keeps the enum value.
                        stationeventControlMode.Events.Add(new("control_mode", newControlModeValue == ControlModeConnection.CONTROL));

                        // The field is passed by ref, so the helper can update the shared status
                        // in place. Every case below that reports a change follows this same
                        // pattern.
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ControlMode, newControlModeValue, stationeventControlMode);
                    }
                    return;
                case 31:
                    break;
                case 32:
                    break;
                case 33:
                    {
                        // An empty payload is ignored. Otherwise the UTF-8 text is split on ':'
                        // into protocol, model, software version and hardware version, in that
                        // order.
                        if (datos.Length == 0)
                            return;

                        string strInfo = Encoding.UTF8.GetString(datos);
                        string[] strData = strInfo.Split(':');
                        _stationData.Info.Protocol = strData[0];
                        // The model field is split on '_' into a name, a type and a numeric
                        // version. Worked example: the text P:ABC_X_3:1.2.3.4.5:HW sets Protocol
                        // to P, Model to ABC, ModelType to X, ModelVersion to 3 and the software
                        // version to 1.2.3.4.
                        string[] modelSplit = strData[1].Split('_');
                        var _modelStation = modelSplit[0];
                        // A model name containing CDB anywhere in it is stored as the single name
                        // CD/CF. Later tool lookups, which pass Info.Model, receive that name.
                        if(_modelStation.IndexOf("CDB") > -1)
                        {
                            //Normalize model
                            _modelStation = "CD/CF";
                        }
                        _stationData.Info.Model = _modelStation;
                        // If the model field has no '_', ModelType and ModelVersion keep their
                        // previous values.
                        if(modelSplit.Length > 1)
                            _stationData.Info.ModelType = modelSplit[1];
                        // TryParse means a third part that is not numeric is ignored, and
                        // ModelVersion keeps its old value.
                        if(modelSplit.Length > 2 && int.TryParse(modelSplit[2], out int modelVersion))
                            _stationData.Info.ModelVersion = modelVersion;
                        // At most the first seven characters of each version field are kept.
                        _stationData.Info.Version_Software = strData[2].Trim().Substring(0, Math.Min(7, strData[2].Trim().Length));
                        // Each version is trimmed before the length cut. For example, " 1.2.3.4.5
                        // " becomes 1.2.3.4.
                        _stationData.Info.Version_Hardware = strData[3].Trim().Substring(0, Math.Min(7, strData[3].Trim().Length));
                    }
                    return;
                case 48:
                    {
                        //0:H12 1:State 2-3:UTI 4-5:Power 6-7:Energy 8:Sensor 9:Extra T. 10:Bitband 11:ChangeMask 12-13: Time To Sleep/Hibern 14:FutureMode Len=12 or len=15 with sleep/hibern parameters
                        if (datos.Length != 12 && datos.Length != 15)
                            return;

                        // One StationEvent, tagged with the port but no tool, is reused for every
                        // field below. Its Events list is cleared before each new entry, so at
                        // each call it holds only the entry for the field being set.
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = port};

                        // Byte 0 is an internal tool code. It is translated with the same type and
                        // model lookup that GetPortAndTool uses.
                        GenericStationTools newConnectedToolValue = CStationTools.GetGenericToolFromInternal(datos[0], _stationData.Info.StationType, _stationData.Info.Model);
                        stationevent.Events.Add(new("connected_tool", (int)(byte)newConnectedToolValue));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.ConnectedTool, newConnectedToolValue , stationevent);

                        // Byte 1 is cast straight to ToolError, and the event carries its numeric
                        // value.
                        ToolError newToolErrorValue = (ToolError)datos[1];
                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("tool_error", (int)(byte)newToolErrorValue));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.ToolError, newToolErrorValue, stationevent);

                        // Actual temperature and power are written in place with no event. Both
                        // are read by BitConverter in host byte order. Bytes 6 to 9 of the frame
                        // are not read by this case.
                        _portData[port].ToolStatus.ActualTemp.UTI = BitConverter.ToUInt16(datos, 2);
                        _portData[port].ToolStatus.Power_x_Mil = BitConverter.ToUInt16(datos, 4);

                        // Byte 10 is a bit field: 0x01 sleep, 0x02 hibernation, 0x04 extractor,
                        // 0x08 desoldering. Each bit is shifted down to 0 or 1 and cast to OnOff.
                        // Example: 0x0A has hibernation and desoldering set and extractor and
                        // sleep clear.
                        OnOff newExtractorOnOffValue = (OnOff)((byte)((datos[10] & (byte)0x04) >> 2));
                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("extractor", newExtractorOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Extractor_OnOff, newExtractorOnOffValue, stationevent);

                        OnOff newHibernationOnOffValue = (OnOff)((byte)((datos[10] & (byte)0x02) >> 1));
                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("hibernation", newHibernationOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Hiber_OnOff, newHibernationOnOffValue, stationevent);
                        
                        // Sleep is taken from its bit here but is reported only after the 15-byte
                        // block, because that block can turn a sleep into a stand.
                        OnOff newSleepOnOffValue = (OnOff)((byte)(datos[10] & (byte)0x01));
                        // Stand starts off, and only the 15-byte form of this frame can switch it
                        // on.
                        OnOff newStandOnOffValue = OnOff._OFF;

                        OnOff newDesoldOnOffValue = (OnOff)((byte)((datos[10] & (byte)0x08) >> 3));
                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("desold", newDesoldOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Desold_OnOff, newDesoldOnOffValue, stationevent);

                        // Only the 15-byte form carries the time to sleep or hibernation and the
                        // future mode. A 12-byte frame leaves the stored TimeToSleepHibern and
                        // FutureMode_Tool as they were, and codes 87 and 89 also read or write
                        // them.
                        if (datos.Length == 15)
                        {
                            _portData[port].ToolStatus.TimeToSleepHibern = BitConverter.ToUInt16(datos, 12);
                            // Bytes 12-13 are the countdown, read in host byte order, and byte 14
                            // is cast to ToolFutureMode. Both are stored before the test below
                            // reads them back.
                            _portData[port].ToolStatus.FutureMode_Tool = (ToolFutureMode)datos[14];

                            // A positive countdown toward Sleep forces sleep off and stand on,
                            // whatever bit 0x01 said. Example: a countdown of 30 with future mode
                            // Sleep gives sleep OFF and stand ON. A countdown of 0 keeps the sleep
                            // bit as sent and leaves stand OFF.
                            if (_portData[port].ToolStatus.TimeToSleepHibern > 0 && _portData[port].ToolStatus.FutureMode_Tool == ToolFutureMode.Sleep)
                            {
                                newSleepOnOffValue = OnOff._OFF;
                                newStandOnOffValue = OnOff._ON;
                            }
                        }

                        // Sleep and stand are stored and reported last, after any override, so the
                        // values set are the final sleep and stand pair.
                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("sleep", newSleepOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Sleep_OnOff, newSleepOnOffValue, stationevent);
                        
                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("stand", newStandOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Stand_OnOff, newStandOnOffValue, stationevent);

                        // Byte 11 is a change mask. Each set bit raises its own event, in bit
                        // order, so one frame can raise several. Bits 0x04, 0x08, 0x10 and 0x20
                        // all raise Changed_ToolParamEvent, with index 0, 1, 2 and 3. Bit 0x40 is
                        // not tested. Example: mask 0x0A raises the station-parameters event, then
                        // the tool-param event with index 1.
                        if ((datos[11] & (byte)0x01) > 0)
                            Changed_SelectedTemperatureEvent?.Invoke(); 

                        if ((datos[11] & (byte)0x02) > 0)
                            Changed_StationParametersEvent?.Invoke();

                        if ((datos[11] & (byte)0x04) > 0)
                            Changed_ToolParamEvent?.Invoke(0);

                        if ((datos[11] & (byte)0x08) > 0)
                            Changed_ToolParamEvent?.Invoke(1);

                        if ((datos[11] & (byte)0x10) > 0)
                            Changed_ToolParamEvent?.Invoke(2);

                        if ((datos[11] & (byte)0x20) > 0)
                            Changed_ToolParamEvent?.Invoke(3);

                        if ((datos[11] & (byte)0x80) > 0)
                            Changed_CountersEvent?.Invoke();
                    }
                    return;
                case 49:
                    {
                        // 0-1: tool temperature
                        if (datos.Length != 2)
                            return;

                        // Two bytes read in host byte order. The value 0xFFFF marks the fixed
                        // temperature as off, and any other value marks it as on.
                        UInt16 FixedTemp = BitConverter.ToUInt16(datos, 0);
                        CTemperature newFixedTempValue = new CTemperature(FixedTemp);

                        OnOff newFixedTemp_OnOffValue = (FixedTemp == 0xFFFF) ? OnOff._OFF : OnOff._ON;

                        // Tool-level settings live in ToolSettings[tool], and the event carries
                        // the generic tool stored in that slot, cast to a byte.
                        StationEvent stationEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool };
                        stationEvent.Events.Add(new("fixed_temp_on", newFixedTemp_OnOffValue == OnOff._ON));
                        // The on/off flag is reported before the temperature. The temperature is
                        // still stored when it is 0xFFFF, and its event carries the raw 16-bit
                        // number rather than CTemperature.UTI.
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].FixedTemp_OnOff, newFixedTemp_OnOffValue, stationEvent);
                        
                        stationEvent.Events.Clear();
                        stationEvent.Events.Add(new("fixed_temp_temp", FixedTemp));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].FixedTemp, newFixedTempValue, stationEvent);
                    }
                    return;
                case 50:
                    break;
                case 51:
                    {
                        if (datos.Length != 1)
                            return;

                        // One byte is cast to ToolTemperatureLevels. Any selection other than
                        // NO_LEVELS switches levels on.
                        ToolTemperatureLevels levelsTempSelect = (ToolTemperatureLevels)datos[0];
                        OnOff levelsOnOffValue = levelsTempSelect == ToolTemperatureLevels.NO_LEVELS ? OnOff._OFF : OnOff._ON;

                        StationEvent stationEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool };
                        stationEvent.Events.Add(new("levels_on", levelsOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsOnOff, levelsOnOffValue, stationEvent);

                        stationEvent.Events.Clear();
                        stationEvent.Events.Add(new("levels_temp_select", (int)(byte)levelsTempSelect));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsTempSelect, levelsTempSelect, stationEvent);

                        // Runs after the new selection is stored. If that selection points at a
                        // slot whose temperature is 0xFFFF, it is moved at once to the first
                        // usable slot, with a notification of its own.
                        CheckTempLevels((Port)port, _portData[port].ToolSettings[tool].Tool);
                    }
                    return;
                case 52:
                    break;
                case 53:
                    {
                        // 0-1: tool temperature      
                        if (datos.Length != 2)
                            return;

                        // Codes 53, 55 and 57 share this layout and differ only in the level slot,
                        // 0, 1 or 2, which is also sent as StationLevel. The value 0xFFFF marks
                        // the level off but is still stored as its temperature, and
                        // CheckTempLevels tests the stored UTI against 0xFFFF.
                        CTemperature levelTempValue = new CTemperature(BitConverter.ToUInt16(datos, 0));
                        OnOff levelOnOffValue = BitConverter.ToUInt16(datos, 0) == 0xFFFF ? OnOff._OFF : OnOff._ON;

                        StationEvent stationEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool , StationLevel = 0};
                        stationEvent.Events.Add(new("level_on", levelOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsTempOnOff[0], levelOnOffValue, stationEvent);

                        stationEvent.Events.Clear();
                        stationEvent.Events.Add(new("level_temp", levelTempValue.UTI));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsTemp[0], levelTempValue, stationEvent);

                        // Called after both the flag and the temperature are stored, so the check
                        // sees the new value of this slot.
                        CheckTempLevels((Port)port, _portData[port].ToolSettings[tool].Tool);
                    }
                    return;
                case 54:
                    break;
                case 55:
                    {
                        // 0-1: tool temperature      
                        if (datos.Length != 2)
                            return;

                        // Same decoding as code 53, for level slot 1.
                        CTemperature levelTempValue = new CTemperature(BitConverter.ToUInt16(datos, 0));
                        OnOff levelOnOffValue = BitConverter.ToUInt16(datos, 0) == 0xFFFF ? OnOff._OFF : OnOff._ON;

         
                        StationEvent stationEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool, StationLevel = 1 };
                        stationEvent.Events.Add(new("level_on", levelOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsTempOnOff[1], levelOnOffValue, stationEvent);

                        stationEvent.Events.Clear();
                        stationEvent.Events.Add(new("level_temp", levelTempValue.UTI));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsTemp[1], levelTempValue, stationEvent);

                        CheckTempLevels((Port)port, _portData[port].ToolSettings[tool].Tool);
                    }
                    return;
                case 56:
                    break;
                case 57:
                    {
                        // 0-1: tool temperature      
                        if (datos.Length != 2)
                            return;

                        // Same decoding as code 53, for level slot 2.
                        CTemperature levelTempValue = new CTemperature(BitConverter.ToUInt16(datos, 0));
                        OnOff levelOnOffValue = BitConverter.ToUInt16(datos, 0) == 0xFFFF ? OnOff._OFF : OnOff._ON;

                        StationEvent stationEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool, StationLevel = 2 };
                        stationEvent.Events.Add(new("level_on", levelOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsTempOnOff[2], levelOnOffValue, stationEvent);

                        stationEvent.Events.Clear();
                        stationEvent.Events.Add(new("level_temp", levelTempValue.UTI));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsTemp[2], levelTempValue, stationEvent);

                        CheckTempLevels((Port)port, _portData[port].ToolSettings[tool].Tool);
                    }
                    return;
                case 58:
                    break;
                case 59:
                    {
                        // 0-1: Offset selector
                        if (datos.Length != 2)
                            return;

                        // The offset is read with ToInt16, so it can be negative: the bytes F6 FF
                        // give -10 on a little-endian host. Most other temperatures in this method
                        // are read unsigned.
                        CTemperature newTempOffsetValue = new CTemperature(BitConverter.ToInt16(datos, 0));

                        StationEvent stationEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool };
                        stationEvent.Events.Add(new("thermocouple_offset", newTempOffsetValue.UTI));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].OffsetThermocouple, newTempOffsetValue, stationEvent);
                    }
                    return;
                case 60:
                    break;
                case 64:
                    {
                        // 0: disabled
                        // 0-1: time
                        if (datos.Length != 2)
                            return;

                        // If byte 0 is 0xFF, the sleep delay is switched off and the method
                        // returns at once, so SleepTime keeps its previous value. Any other byte
                        // is cast to ToolTimeSleep and stored, and then the delay is marked on.
                        // Byte 1 is not read.
                        StationEvent stationevent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool };

                        OnOff newSleepDelayOnOffValue;
                        if (datos[0] == 0xff)
                        {
                            newSleepDelayOnOffValue = OnOff._OFF;
                            stationevent.Events.Add(new("sleep_delay_on", newSleepDelayOnOffValue == OnOff._ON));
                            SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].SleepTimeOnOff, newSleepDelayOnOffValue, stationevent);
                            return;
                        }

                        ToolTimeSleep newSleepTimeValue = (ToolTimeSleep)datos[0];
                        // The event reports the enum's numeric value through a UInt16 cast.
                        stationevent.Events.Add(new("sleep_delay_time", (int)(UInt16)newSleepTimeValue));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].SleepTime, newSleepTimeValue, stationevent);

                        OnOff onOffValue = OnOff._ON;
                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("sleep_delay_on", onOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].SleepTimeOnOff, onOffValue, stationevent);
                    }
                    return;
                case 65:
                    break;
                case 66:
                    {
                        // 0-1: tool temperature      
                        if (datos.Length != 2)
                            return;

                        // Stored and reported without any on/off flag, and 0xFFFF is given no
                        // special meaning here, unlike codes 49 and 53.
                        CTemperature sleepDelayTempValue = new CTemperature(BitConverter.ToUInt16(datos, 0));

                        StationEvent stationevent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool };
                        stationevent.Events.Add(new("sleep_delay_temp", sleepDelayTempValue.UTI));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].SleepTemp, sleepDelayTempValue, stationevent);

                    }
                    return;
                case 67:
                    break;
                case 68:
                    {
                        // 0: disable
                        // 0-1: time
                        if (datos.Length != 2)
                            return;

                        // Same layout and flow as code 64, for the hibernation delay. A byte 0 of
                        // 0xFF only turns HiberTimeOnOff off. Any other value is stored as
                        // ToolTimeHibernation and turns it on.
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool};

                        OnOff newHiberDelayOnOffValue;
                        if (datos[0] == 0xff)
                        {
                            newHiberDelayOnOffValue = OnOff._OFF;
                            stationevent.Events.Add(new("hibernation_delay_on", newHiberDelayOnOffValue == OnOff._ON));
                            SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].HiberTimeOnOff, newHiberDelayOnOffValue, stationevent);
                            return;
                        }

                        ToolTimeHibernation newHiberTimeValue = (ToolTimeHibernation)datos[0];
                        stationevent.Events.Add(new("hibernation_delay_time", (int)(UInt16)newHiberTimeValue));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].HiberTime, newHiberTimeValue, stationevent);

                        OnOff onOffValue = OnOff._ON;
                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("hibernation_delay_on", onOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].HiberTimeOnOff, onOffValue, stationevent);
                    }
                    return;
                case 69:
                    break;
                case 70:
                    {
                        // 0-1: tool temperature      
                        if (datos.Length != 2)
                            return;

                        // Adjust temperature is signed, like the thermocouple offset, so a
                        // correction below zero keeps its sign when read.
                        CTemperature adjustTempValue = new CTemperature(BitConverter.ToInt16(datos, 0));

                        StationEvent stationevent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port, StationTool = (byte)_portData[port].ToolSettings[tool].Tool };
                        stationevent.Events.Add(new("adjust_temp", adjustTempValue.UTI));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].AdjustTemp, adjustTempValue, stationevent);
                    }
                    return;
                case 71:
                    break;
                case 80:
                    {
                        if (datos.Length != 2)
                            return;

                        CTemperature newToolSelectedTempValue = new CTemperature(BitConverter.ToUInt16(datos, 0));
                        // The event has no tool, which matches where the value is stored: the
                        // port's ToolStatus, not a ToolSettings slot.
                        StationEvent stationEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port };
                        stationEvent.Events.Add(new("selected_temp", newToolSelectedTempValue.UTI));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.SelectedTemp, newToolSelectedTempValue, stationEvent);
                    }
                    return;
                case 81:
                    break;
                case 82:
                    {
                        // The payload is four bytes, but only the first two are read. They go into
                        // ActualTemp.UTI in place with no event, as in code 48.
                        if (datos.Length != 4)
                            return;

                        _portData[port].ToolStatus.ActualTemp.UTI = BitConverter.ToUInt16(datos, 0);
                    }
                    return;
                case 83:
                    break;
                case 84:
                    {
                        // As with code 82, only the first two of four bytes are read, and power is
                        // written in place with no event.
                        if (datos.Length != 4)
                            return;

                        _portData[port].ToolStatus.Power_x_Mil = BitConverter.ToUInt16(datos, 0);
                    }
                    return;
                case 85:
                    {
                        if (datos.Length != 1)
                            return;

                        // Same decoding as byte 0 of code 48, sent on its own.
                        GenericStationTools newConnectedToolValue = CStationTools.GetGenericToolFromInternal(datos[0], _stationData.Info.StationType,_stationData.Info.Model);
                        StationEvent stationEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port };
                        stationEvent.Events.Add(new("connected_tool", (int)(byte)newConnectedToolValue));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.ConnectedTool, newConnectedToolValue, stationEvent);
                    }
                    return;
                case 86:
                    {
                        if (datos.Length != 1)
                            return;

                        // Same decoding as byte 1 of code 48, sent on its own.
                        ToolError newToolErrorValue = (ToolError)datos[0];
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = port};
                        stationevent.Events.Add(new("tool_error", (int)(byte)newToolErrorValue));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.ToolError, newToolErrorValue, stationevent);
                    }
                    return;
                case 87:
                    {
                        if (datos.Length != 1)
                            return;
                        
                        // Uses the bit layout of byte 10 in code 48. This frame has no countdown,
                        // so the stand test below reads the TimeToSleepHibern and FutureMode_Tool
                        // last stored by code 48 or code 89.
                        OnOff newExtractorOnOffValue = (OnOff)((byte)((datos[0] & (byte)0x04) >> 2));
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = port};
                        stationevent.Events.Add(new("extractor", newExtractorOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Extractor_OnOff, newExtractorOnOffValue, stationevent);

                        OnOff newHibernationOnOffValue = (OnOff)((byte)((datos[0] & (byte)0x02) >> 1));
                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("hibernation", newHibernationOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Hiber_OnOff, newHibernationOnOffValue, stationevent);

                        OnOff newSleepOnOffValue = (OnOff)((byte)(datos[0] & (byte)0x01));
                        OnOff newStandOnOffValue;

                        OnOff newDesoldOnOffValue = (OnOff)((byte)((datos[0] & (byte)0x08) >> 3));
                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("desold", newDesoldOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Desold_OnOff, newDesoldOnOffValue, stationevent);

                        // Example: if code 89 last stored a countdown of 20 with future mode
                        // Sleep, a sleep bit of 1 is reported as sleep OFF and stand ON.
                        if (_portData[port].ToolStatus.TimeToSleepHibern > 0 && _portData[port].ToolStatus.FutureMode_Tool == ToolFutureMode.Sleep)
                        {
                            newSleepOnOffValue = OnOff._OFF;
                            newStandOnOffValue = OnOff._ON;
                        }
                        else
                            newStandOnOffValue = OnOff._OFF;

                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("sleep", newSleepOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Sleep_OnOff, newSleepOnOffValue, stationevent);

                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("stand", newStandOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Stand_OnOff, newStandOnOffValue, stationevent);
                    }
                    return;
                case 88:
                    {
                        if (datos.Length != 2)
                            return;

                        CTemperature newToolMosTempValue = new CTemperature(BitConverter.ToUInt16(datos, 0)); 
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = port};
                        stationevent.Events.Add(new("mos_temp", newToolMosTempValue.UTI));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Temp_MOS, newToolMosTempValue, stationevent);
                    }
                    return;
                case 89:
                    {
                        if (datos.Length != 3)
                            return;

                        // Starts from the stored sleep state. Without an active countdown toward
                        // Sleep, only stand changes, and it changes to off. Bytes 0-1 are the
                        // countdown and byte 2 is the future mode. Both are stored before the
                        // test, and code 87 reads them later.
                        OnOff newSleepOnOffValue = _portData[port].ToolStatus.Sleep_OnOff;
                        OnOff newStandOnOffValue;

                        _portData[port].ToolStatus.TimeToSleepHibern = BitConverter.ToUInt16(datos, 0);
                        _portData[port].ToolStatus.FutureMode_Tool = (ToolFutureMode)datos[2];
                        if (_portData[port].ToolStatus.TimeToSleepHibern > 0 && _portData[port].ToolStatus.FutureMode_Tool == ToolFutureMode.Sleep)
                        {
                            newSleepOnOffValue = OnOff._OFF;
                            newStandOnOffValue = OnOff._ON;
                        }
                        else
                            newStandOnOffValue = OnOff._OFF;

                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = port};
                        stationevent.Events.Add(new("sleep", newSleepOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Sleep_OnOff, newSleepOnOffValue, stationevent);

                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("stand", newStandOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Stand_OnOff, newStandOnOffValue, stationevent);
                    }
                    return;
                case 96:
                    {
                        if (datos.Length != 1)
                            return;

                        // The byte is cast straight to OnOff. The value applies to the whole
                        // station, so the event has no port.
                        OnOff newRemoteModeValue = (OnOff)datos[0];
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID};
                        stationevent.Events.Add(new("remote_mode", newRemoteModeValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Status.RemoteMode, newRemoteModeValue, stationevent);
                    }
                    return;
                case 97:
                    break;
                case 98:
                    {
                        if (datos.Length != 1)
                            return;

                        // Reads extractor, desoldering and sleep from the same bit positions as
                        // code 87. Unlike code 87, sleep is set straight from bit 0x01 with no
                        // stand logic, and hibernation and stand are left untouched.
                        OnOff newExtractorOnOffValue = (OnOff)((byte)((datos[0] & (byte)0x04) >> 2));
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = port};
                        stationevent.Events.Add(new("extractor", newExtractorOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Extractor_OnOff, newExtractorOnOffValue, stationevent);

                        OnOff newDesoldOnOffValue = (OnOff)((byte)((datos[0] & (byte)0x08) >> 3));
                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("desold", newDesoldOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Desold_OnOff, newDesoldOnOffValue, stationevent);

                        OnOff newSleepOnOffValue = (OnOff)((byte)(datos[0] & (byte)0x01));
                        stationevent.Events.Clear();
                        stationevent.Events.Add(new("sleep", newSleepOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Sleep_OnOff, newSleepOnOffValue, stationevent);
                    }
                    return;
                case 128:
                    {
                        if (datos.Length != 2)
                            return;

                        // Byte 0 is the speed, and byte 1 is a port bit field handed to
                        // SetPortsFromByte. No event is raised. The port flags set here decide
                        // which ports code 130 decodes, and in what order.
                        _stationData.Status.ContinuousModeStatus.speed = (CContinuousModeStatus.SpeedContinuousMode)datos[0];
                        _stationData.Status.ContinuousModeStatus.SetPortsFromByte(datos[1]);
                    }
                    return;
                case 129:
                    break;
                case 130:
                    // Samples are accepted only from the device number this instance was built
                    // with. Frames from any other origin are dropped.
                    if (origen == _StationNumDevice)
                    {
                        int nPorts = _stationData.Status.ContinuousModeStatus.PortCount(); //Numero de puertos activos

                        Port[] pPorts = new Port[nPorts];
                        // The four flags map to port indexes 0 to 3. The loop packs the set ones
                        // in ascending order, so with port1 and port3 on, pPorts is {(Port)0,
                        // (Port)2} and nPorts is 2.
                        bool[] bPorts = { _stationData.Status.ContinuousModeStatus.port1, _stationData.Status.ContinuousModeStatus.port2, _stationData.Status.ContinuousModeStatus.port3, _stationData.Status.ContinuousModeStatus.port4 };

                        int j = 0;
                        for (int i = 0; i <= 3; i++)
                        {
                            if (bPorts[i])
                            {
                                pPorts[j] = (Port)i;
                                j++;
                            }
                        }

                        // After the sequence byte at offset 0, each active port has a block laid
                        // out as: bytes 0-1 first temperature, 2-3 second temperature, 4-5 first
                        // power, 6-7 second power, 8 status. Port i therefore starts at 1 + 9i, so
                        // the second port starts at 10.
                        int bytes_port_string = 9; //bytes por cada puerto activo

                        // A frame must have room for at least one port block, 10 bytes in all, or
                        // nothing is queued.
                        if (datos.Length >= 1 + bytes_port_string)
                        {
                            // tamaño de datos diferente puesto que hay de 1 a cuatro puertos por capturar su información
                            ContinuousModeData data = new ContinuousModeData 
                            {
                                data = new ContinuousModePortData_SOLD[nPorts]
                            };

                            // Every entry is created before any is filled. The port of each entry
                            // is set before its position test, so an entry whose block lies past
                            // the end keeps its port and default readings.
                            for (int i = 0; i < nPorts; i++)
                            {
                                data.data[i] = new ContinuousModePortData_SOLD();
                            }
                            for (int i = 0; i < nPorts; i++)
                            {
                                ContinuousModePortData_SOLD localdata = (ContinuousModePortData_SOLD)data.data[i];
                                localdata.port = pPorts[i];

                                int pos = 1 + i * bytes_port_string;
                                if (pos < datos.Length)
                                {
                                    //Actual temperature
                                    int tempin = datos[pos + 1] << 8 | datos[pos + 0];
                                    // Each value is built low byte first whatever the host order:
                                    // the bytes 2C 01 give 300.
                                    int tempfin = datos[pos + 3] << 8 | datos[pos + 2];

                                    // Tools HT and PA report two readings, and the sample uses
                                    // their integer mean: 300 and 311 give 305. Any other tool
                                    // uses only the first reading. The tool is taken from the
                                    // port's stored ConnectedTool, not from this frame.
                                    if (_portData[(int)localdata.port].ToolStatus.ConnectedTool == GenericStationTools.HT ||
                                        _portData[(int)localdata.port].ToolStatus.ConnectedTool == GenericStationTools.PA)
                                    {
                                        // Dual screen (HT += PA)
                                        localdata.temperature = new CTemperature((tempin + tempfin) / 2);
                                    }
                                    else
                                    {
                                        localdata.temperature = new CTemperature(tempin);
                                    }

                                    //Actual power
                                    pos = 1 + i * bytes_port_string + 4;
                                    tempin = (datos[pos + 1] << 8 | datos[pos + 0]);
                                    tempfin = datos[pos + 3] << 8 | datos[pos + 2];

                                    // Power follows the same rule: the mean of both readings for
                                    // HT and PA, otherwise the first reading.
                                    if (_portData[(int)localdata.port].ToolStatus.ConnectedTool == GenericStationTools.HT ||
                                        _portData[(int)localdata.port].ToolStatus.ConnectedTool == GenericStationTools.PA)
                                    {
                                        // Dual screen (HT += PA)
                                        localdata.power = (tempin + tempfin) / 2;
                                        
                                    }
                                    else
                                    {
                                        localdata.power = tempin;
                                    }

                                    //Actual status
                                    pos = 1 + i * bytes_port_string + 4 + 4;

                                    // Status takes the first set bit in this order: sleep 0x01,
                                    // then hibernation 0x02, then extractor 0x04. A status byte of
                                    // 0x03 therefore reads as SLEEP. The desoldering bit 0x08 is
                                    // read separately.
                                    if ((datos[pos] & (byte)0x01) > 0)
                                        localdata.status = ToolStatus_SOLD.SLEEP;
                                    else if ((datos[pos] & (byte)0x02) > 0)
                                        localdata.status = ToolStatus_SOLD.HIBERNATION;
                                    else if ((datos[pos] & (byte)0x04) > 0)
                                        localdata.status = ToolStatus_SOLD.EXTRACTOR;
                                    else
                                        localdata.status = ToolStatus_SOLD.NONE;

                                    if ((datos[pos] & (byte)0x08) > 0)
                                        localdata.desoldering = OnOff._ON;
                                    else
                                        localdata.desoldering = OnOff._OFF;

                                    // The enabled state is copied from the port's stored status,
                                    // last set by code 212, not from this frame.
                                    localdata.portEnabled = _portData[(int)localdata.port].ToolStatus.EnabledPort;
                                }
                            }

                            // Byte 0 is a sequence number kept with the whole sample set.
                            data.sequence = datos[0];

                            // The set is queued once per frame, after every port entry has been
                            // built.
                            _traceList.AddData(data);
                        }
                    }
                    return;
                case 160:
                    {
                        //Temperature units
                        if (datos.Length != 1)
                            return;
                        // The byte is cast to the temperature unit, and the event reports it as an
                        // int.
                        CTemperature.TemperatureUnit temperatureUnitNewValue = (CTemperature.TemperatureUnit)datos[0];
                        StationEvent stationevent = new StationEvent { StationId = _stationData.Info.UUID };
                        stationevent.Events.Add(new("temperature_units", (int)temperatureUnitNewValue));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Unit, temperatureUnitNewValue, stationevent);
                    }
                    return;
                case 161:
                    break;
                case 162:
                    {
                        if (datos.Length != 2)
                            return;

                        // Station limits are read unsigned and apply to the whole station, so this
                        // event and the one for code 164 have no port.
                        CTemperature temperatureMaxValue = new CTemperature(BitConverter.ToUInt16(datos, 0));
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID};
                        stationevent.Events.Add(new("max_temp", temperatureMaxValue.UTI));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MaxTemp, temperatureMaxValue, stationevent);
                    }
                    return;
                case 163:
                    break;
                case 164:
                    {
                        if (datos.Length != 2)
                            return;

                        CTemperature temperatureMinValue = new CTemperature(BitConverter.ToUInt16(datos, 0));
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID };
                        stationevent.Events.Add(new("min_temp", temperatureMinValue.UTI));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MinTemp, temperatureMinValue, stationevent);
                    }
                    return;
                case 166:
                    {
                        if (datos.Length != 1)
                            return;

                        // Codes 166, 168, 179, 189, 208 and 210 share this form: one byte cast
                        // straight to OnOff, stored in station settings, and reported as a bool
                        // that is true only for _ON.
                        OnOff newON_OFFStatN2Value = (OnOff)datos[0];
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID };
                        stationevent.Events.Add(new("n2_mode", newON_OFFStatN2Value == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.N2Mode, newON_OFFStatN2Value, stationevent);
                    }
                    return;
                case 167:
                    break;
                case 168:
                    {
                        if (datos.Length != 1)
                            return;

                        OnOff newHelpStatusValue = (OnOff)datos[0];
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID };
                        stationevent.Events.Add(new("help_text", newHelpStatusValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.HelpText, newHelpStatusValue, stationevent);
                    }
                    return;
                case 169:
                    break;
                case 170:
                    {
                        if (datos.Length != 2)
                            return;
                        // The power limit is a raw unsigned 16-bit number, stored and reported
                        // with no CTemperature wrapping.
                        var powerLimit = BitConverter.ToUInt16(datos, 0);

                        StationEvent stationEvent = new StationEvent { StationId = _stationData.Info.UUID };
                        stationEvent.Events.Add(new("power_limit", powerLimit));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PowerLimit, powerLimit, stationEvent);
                    }
                    return;
                case 171:
                    break;
                case 172:
                    {
                        if (datos.Length != 4)
                            return;
                        // The four bytes are decoded as UTF-8 text, so the PIN is stored as a
                        // string and not as a number.
                        var pin = System.Text.Encoding.UTF8.GetString(datos);

                        StationEvent stationEvent = new StationEvent { StationId = _stationData.Info.UUID };
                        stationEvent.Events.Add(new("pin", pin));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PIN, pin, stationEvent);
                    }
                    return;
                case 173:
                    break;
                case 174:
                    {
                        // Error de estación (0=No error)
                        if (datos.Length != 1)
                            return;
                        // The byte is cast straight to StationError and reported as its int value.
                        StationError nErrorStation = (StationError)datos[0];
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID };
                        stationevent.Events.Add(new("error_station", (int)nErrorStation));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ErrorStation, nErrorStation, stationevent);
                    }
                    return;
                case 175:
                    {
                        // Temperatura transformador
                        if (datos.Length != 2)
                            return;

                        UInt16 trafoTemp = BitConverter.ToUInt16(datos, 0);
                        // The transformer temperature is read unsigned in host byte order, like
                        // the error thresholds of codes 183 and 184.
                        CTemperature newtrafoTempValue = new CTemperature(trafoTemp);
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID};
                        stationevent.Events.Add(new("trafo_temp", newtrafoTempValue.UTI));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Status.TempTRAFO, newtrafoTempValue, stationevent);
                    }
                    return;
                case 176:
                    break;
                case 177:
                    {
                        // Name
                        var name = Encoding.UTF8.GetString(datos);

                        // The name has no length test: the whole payload is decoded as UTF-8, and
                        // an empty payload gives an empty name.
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID };
                        stationevent.Events.Add(new("name", name));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Name, name, stationevent);
                    }
                    return;
                case 178:
                    break;
                case 179:
                    {
                        // 0: disabled, 1: enabled
                        if (datos.Length != 1)
                            return;

                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID };
                        OnOff newBeepStatusValue = (OnOff)datos[0];

                        stationevent.Events.Add(new("beep", newBeepStatusValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Beep, newBeepStatusValue, stationevent);
                    }
                    return;
                case 180:
                    break;
                case 183:
                    {
                        // Temperatura trafo error
                        if (datos.Length != 2)
                            return;

                        UInt16 trafoErrorTemp = BitConverter.ToUInt16(datos, 0);
                        CTemperature newtrafoErrorTempValue = new CTemperature(trafoErrorTemp);

                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID};
                        stationevent.Events.Add(new("trafo_error_temp", newtrafoErrorTempValue.UTI));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Status.TempErrorTRAFO, newtrafoErrorTempValue, stationevent);

                    }
                    return;
                case 184:
                    {
                        // Temperatura MOS error
                        if (datos.Length != 2)
                            return;

                        UInt16 mosErrorTemp = BitConverter.ToUInt16(datos, 0);
                        CTemperature newmosErrorTempValue = new CTemperature(mosErrorTemp);

                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID};
                        stationevent.Events.Add(new("mos_error_temp", newmosErrorTempValue.UTI));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Status.TempErrorMOS, newmosErrorTempValue, stationevent);
                    }
                    return;
                case 185:
                    {
                        // The UUID is built from the raw payload, and no event is raised for the
                        // change. Events built afterwards take this new value as their StationId.
                        UuidGenerator uidGenerator = new UuidGenerator(datos);
                        _stationData.Info.UUID = uidGenerator.UID;
                    }
                    return;
                case 186:
                    break;
                case 189:
                    {
                        if (datos.Length != 1)
                            return;

                        OnOff newON_OFFStatPinEnabledValue = (OnOff)datos[0];
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID };
                        stationevent.Events.Add(new("pin_enabled", newON_OFFStatPinEnabledValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PINEnabled, newON_OFFStatPinEnabledValue, stationevent);
                    }
                    return;
                case 190:
                    break;
                case 192:
                    {
                        // 0-3: counterPlugMinutes      
                        for (int idx = 0; idx < _portData.Length; idx++)
                        {
                            // The payload holds one signed 32-bit count per port, with port idx at
                            // bytes 4*idx to 4*idx+3. With two ports, bytes 0-3 belong to port 0
                            // and bytes 4-7 to port 1. Each port gets its own event tagged with
                            // its own index, not the frame's port.
                            int counterPlugMinutes = BitConverter.ToInt32(datos, 4 * idx);

                            StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = idx};
                            stationevent.Events.Add(new("counters_plug_minutes", counterPlugMinutes));
                            SetValueFromStation.SetValueAndNotify(ref _portData[idx].Counters.ContPlugMinutes, counterPlugMinutes, stationevent);
                        }
                    }
                    return;
                case 193:
                    break;
                case 194:
                    {
                        // 0-3: counterWorkMinutes      
                        for (int idx = 0; idx < _portData.Length; idx++)
                        {
                            // Same layout as code 192, written to the work-minutes counter.
                            int counterWorkMinutes = BitConverter.ToInt32(datos, 4 * idx);
                            StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = idx};
                            stationevent.Events.Add(new("counters_work_minutes", counterWorkMinutes));
                            SetValueFromStation.SetValueAndNotify(ref _portData[idx].Counters.ContWorkMinutes, counterWorkMinutes, stationevent);
                        }
                    }
                    return;
                case 195:
                    break;
                case 196:
                    {
                        // 0-3: counterSleepMinutes      
                        for (int idx = 0; idx < _portData.Length; idx++)
                        {
                            // Same layout as code 192, written to the sleep-minutes counter.
                            int counterSleepMinutes = BitConverter.ToInt32(datos, 4 * idx);
                            StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = idx};
                            stationevent.Events.Add(new("counters_sleep_minutes", counterSleepMinutes));
                            SetValueFromStation.SetValueAndNotify(ref _portData[idx].Counters.ContSleepMinutes, counterSleepMinutes, stationevent);
                        }
                    }
                    return;
                case 197:
                    break;
                case 198:
                    {
                        // 0-3: counterHiberMinutes      
                        for (int idx = 0; idx < _portData.Length; idx++)
                        {
                            // Same layout as code 192, written to the hibernation-minutes counter.
                            int counterHiberMinutes = BitConverter.ToInt32(datos, 4 * idx);
                            StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = idx};
                            stationevent.Events.Add(new("counters_hiber_minutes", counterHiberMinutes));
                            SetValueFromStation.SetValueAndNotify(ref _portData[idx].Counters.ContHiberMinutes, counterHiberMinutes, stationevent);
                        }
                    }
                    return;
                case 199:
                    break;
                case 200:
                    {
                        // 0-3: counterIdleMinutes      
                        for (int idx = 0; idx < _portData.Length; idx++)
                        {
                            // Same layout as code 192, written to the idle-minutes counter.
                            int counterIdleMinutes = BitConverter.ToInt32(datos, 4 * idx);
                            StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = idx};
                            stationevent.Events.Add(new("counters_idle_minutes", counterIdleMinutes));
                            SetValueFromStation.SetValueAndNotify(ref _portData[idx].Counters.ContIdleMinutes, counterIdleMinutes, stationevent);
                        }
                    }
                    return;
                case 202:
                    {
                        // 0-3: counterSleepCycles      
                        for (int idx = 0; idx < _portData.Length; idx++)
                        {
                            // Same layout as code 192, written to the sleep-cycles counter.
                            int counterSleepCycles = BitConverter.ToInt32(datos, 4 * idx);
                            StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = idx};
                            stationevent.Events.Add(new("counters_sleep_cycles", counterSleepCycles));
                            SetValueFromStation.SetValueAndNotify(ref _portData[idx].Counters.ContSleepCycles, counterSleepCycles, stationevent);
                        }
                        return;
                    }
                case 203:
                    break;
                case 204:
                    {
                        // 0-3: counterDesoldCycles      
                        for (int idx = 0; idx < _portData.Length; idx++)
                        {
                            // Same layout as code 192, written to the desoldering-cycles counter.
                            int counterDesoldCycles = BitConverter.ToInt32(datos, 4 * idx);
                            StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = idx};
                            stationevent.Events.Add(new("counters_desold_cycles", counterDesoldCycles));
                            SetValueFromStation.SetValueAndNotify(ref _portData[idx].Counters.ContDesoldCycles, counterDesoldCycles, stationevent);
                        }
                    }
                    return;
                case 205:
                    break;
                case 240:
                    {
                        // 0-3: counterPlugMinutes      
                        for (int idx = 0; idx < _portData.Length; idx++)
                        {
                            // Codes 240 to 252 mirror codes 192 to 204. They use the same
                            // one-count-per-port layout but write PartialCounters, and their event
                            // names carry partial.
                            int counterPlugMinutes = BitConverter.ToInt32(datos, 4 * idx);
                            StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = idx};
                            stationevent.Events.Add(new("counters_partial_plug_minutes", counterPlugMinutes));
                            SetValueFromStation.SetValueAndNotify(ref _portData[idx].PartialCounters.ContPlugMinutes, counterPlugMinutes, stationevent);
                        }
                    }
                    return;
                case 241:
                    break;
                case 242:
                    {
                        // 0-3: counterWorkMinutes      
                        for (int idx = 0; idx < _portData.Length; idx++)
                        {
                            int counterWorkMinutes = BitConverter.ToInt32(datos, 4 * idx);
                            StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = idx};
                            stationevent.Events.Add(new("counters_partial_work_minutes", counterWorkMinutes));
                            SetValueFromStation.SetValueAndNotify(ref _portData[idx].PartialCounters.ContWorkMinutes, counterWorkMinutes, stationevent);
                        }
                    }
                    return;
                case 243:
                    break;
                case 244:
                    {
                        // 0-3: counterSleepMinutes      
                        for (int idx = 0; idx < _portData.Length; idx++)
                        {
                            int counterSleepMinutes = BitConverter.ToInt32(datos, 4 * idx);
                            StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = idx};
                            stationevent.Events.Add(new("counters_partial_sleep_minutes", counterSleepMinutes));
                            SetValueFromStation.SetValueAndNotify(ref _portData[idx].PartialCounters.ContSleepMinutes, counterSleepMinutes, stationevent);
                        }
                    }
                    return;
                case 245:
                    break;
                case 246:
                    {
                        // 0-3: counterHiberMinutes      
                        for (int idx = 0; idx < _portData.Length; idx++)
                        {
                            int counterHiberMinutes = BitConverter.ToInt32(datos, 4 * idx);
                            StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = idx};
                            stationevent.Events.Add(new("counters_partial_hiber_minutes", counterHiberMinutes));
                            SetValueFromStation.SetValueAndNotify(ref _portData[idx].PartialCounters.ContHiberMinutes, counterHiberMinutes, stationevent);
                        }
                    }
                    return;
                case 247:
                    break;
                case 248:
                    {
                        // 0-3: counterIdleMinutes      
                        for (int idx = 0; idx < _portData.Length; idx++)
                        {
                            int counterIdleMinutes = BitConverter.ToInt32(datos, 4 * idx);
                            StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = idx};
                            stationevent.Events.Add(new("counters_partial_idle_minutes", counterIdleMinutes));
                            SetValueFromStation.SetValueAndNotify(ref _portData[idx].PartialCounters.ContIdleMinutes, counterIdleMinutes, stationevent);
                        }
                    }
                    return;
                case 250:
                    {
                        // 0-3: counterSleepCycles      
                        for (int idx = 0; idx < _portData.Length; idx++)
                        {
                            int counterSleepCycles = BitConverter.ToInt32(datos, 4 * idx);
                            StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = idx};
                            stationevent.Events.Add(new("counters_partial_sleep_cycles", counterSleepCycles));
                            SetValueFromStation.SetValueAndNotify(ref _portData[idx].PartialCounters.ContSleepCycles, counterSleepCycles, stationevent);
                        }
                    }
                    return;
                case 251:
                    break;
                case 252:
                    {
                        // 0-3: counterDesoldCycles      
                        for (int idx = 0; idx < _portData.Length; idx++)
                        {
                            int counterDesoldCycles = BitConverter.ToInt32(datos, 4 * idx);
                            StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = idx};
                            stationevent.Events.Add(new("counters_partial_desold_cycles", counterDesoldCycles));
                            SetValueFromStation.SetValueAndNotify(ref _portData[idx].PartialCounters.ContDesoldCycles, counterDesoldCycles, stationevent);
                        }
                        return;
                    }
                case 253:
                    break;
                case 254:
                    break;
                case 208:
                    {
                        if (datos.Length != 1)
                            return;
                        OnOff newQSTOnOffValue = (OnOff)datos[0];
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID};
                        stationevent.Events.Add(new("qst_activated", newQSTOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.QSTActivate, newQSTOnOffValue, stationevent);
                    }
                    return;
                case 210:
                    {
                        if (datos.Length != 1)
                            return;
                        OnOff newQSTStatusOnOffValue = (OnOff)datos[0];
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID};
                        stationevent.Events.Add(new("qst_status", newQSTStatusOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.QSTStatus, newQSTStatusOnOffValue, stationevent);
                    }
                    return;
                case 211:
                    break;
                case 212:
                    {
                        if (datos.Length != 2)
                            return;
                        // Byte 0 is the port's lock flag, as written with 0xD5: 0 means the port
                        // is enabled.
                        OnOff newPortOnOffValue = datos[0] == 0 ? OnOff._ON : OnOff._OFF;

                        // Byte 1 of this frame is not read, and the event carries the port from
                        // the frame's addressing bytes.
                        StationEvent stationevent=new StationEvent { StationId = _stationData.Info.UUID, StationPort = port};
                        stationevent.Events.Add(new("enabled", newPortOnOffValue == OnOff._ON));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.EnabledPort, newPortOnOffValue, stationevent);
                    }
                    return;

                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps the level selection on a usable level. If the selected slot holds 0xFFFF, the
        /// selection moves to the first slot whose temperature is not 0xFFFF, or to NO_LEVELS when
        /// all three hold it, and the change is notified. Example: SECOND_LEVEL is selected, slot 1
        /// holds 0xFFFF and slot 0 holds 350, so the selection becomes FIRST_LEVEL. Codes 51, 53,
        /// 55 and 57 call this after storing their values.
        /// </summary>
        private void CheckTempLevels(Port Port, GenericStationTools Tool)
        {
            // A port with no tool is skipped, so a level frame for an empty port changes no
            // selection.
            if (Tool != GenericStationTools.NO_TOOL)
            {
                // The settings slot is looked up again from the generic tool rather than taken
                // from the caller's tool index.
                int idx = SearchToolArray(Tool);
                bool levelOff = false;
                // The level slot tested depends on the current selection. FIRST_LEVEL,
                // SECOND_LEVEL and THIRD_LEVEL are mapped to slots 0, 1 and 2. Any other
                // selection, NO_LEVELS included, leaves levelOff false, so the selection is kept.
                if (_portData[(int)Port].ToolSettings[idx].Levels.LevelsTempSelect == ToolTemperatureLevels.FIRST_LEVEL) levelOff = _portData[(int)Port].ToolSettings[idx].Levels.LevelsTemp[0].UTI == 0xffff;
                else if (_portData[(int)Port].ToolSettings[idx].Levels.LevelsTempSelect == ToolTemperatureLevels.SECOND_LEVEL) levelOff = _portData[(int)Port].ToolSettings[idx].Levels.LevelsTemp[1].UTI == 0xffff;
                else if (_portData[(int)Port].ToolSettings[idx].Levels.LevelsTempSelect == ToolTemperatureLevels.THIRD_LEVEL) levelOff = _portData[(int)Port].ToolSettings[idx].Levels.LevelsTemp[2].UTI == 0xffff;

                if (levelOff)
                {
                    ToolTemperatureLevels newLevelsTempSelect = ToolTemperatureLevels.NO_LEVELS;
                    // The search runs from slot 0 upward, so the lowest usable level wins. If slot
                    // 0 holds 0xFFFF but slot 2 does not, the result is THIRD_LEVEL.
                    if (_portData[(int)Port].ToolSettings[idx].Levels.LevelsTemp[0].UTI != 0xffff) newLevelsTempSelect = ToolTemperatureLevels.FIRST_LEVEL;
                    else if (_portData[(int)Port].ToolSettings[idx].Levels.LevelsTemp[1].UTI != 0xffff) newLevelsTempSelect = ToolTemperatureLevels.SECOND_LEVEL;
                    else if (_portData[(int)Port].ToolSettings[idx].Levels.LevelsTemp[2].UTI != 0xffff) newLevelsTempSelect = ToolTemperatureLevels.THIRD_LEVEL;

                    // This event is built only when the current selection points at a slot holding
                    // 0xFFFF. A valid selection, or NO_LEVELS, produces no notification.
                    StationEvent stationEvent = new StationEvent 
                    { 
                        StationId = _stationData.Info.UUID,
                        StationPort = (int)Port,
                        StationTool = (byte)_portData[(int)Port].ToolSettings[idx].Tool
                    };
                    stationEvent.Events.Add(new("levels_temp_select", (int)(byte)newLevelsTempSelect));
                    SetValueFromStation.SetValueAndNotify(ref _portData[(int)Port].ToolSettings[idx].Levels.LevelsTempSelect, newLevelsTempSelect, stationEvent);
                }
            }
        }

    }
}
