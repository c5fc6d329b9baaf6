/*
 * Decodes the payload of each frame received from a soldering station and applies it to the shared
 * station data, port data and external thermocouple data handed to the constructor, raising events
 * along the way. GetPortAndTool reads a port number and, where present, a tool code from the
 * frame's leading bytes and turns the code into an index into that port's ToolSettings.
 * ProcessMessage switches on the command byte, checks the payload length and the port or tool
 * index, and decodes the fields. Decoded values are stored directly or passed to
 * SetValueFromStation.SetValueAndNotify together with a StationEvent, and continuous-mode samples
 * are queued on the trace list. Some replies depend on earlier ones: the firmware reply stores the
 * Model used to map tool codes, and the continuous-send reply selects the ports that later data
 * frames are split into.
 */
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Application.ContinuousMode;
using LannoTia.Stations.Application.Uuid;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Thermocouple;
using System;
using System.Collections.Generic;
using System.Text;

namespace LannoTia.Stations.Application.Frames.Receive
{
    /// <summary>
    /// Receive-side decoder for stations of this family; it overrides the base's port/tool
    /// extraction, its list of unrequested commands and its per-command processing, and works on
    /// the same station, port and thermocouple objects the base was built with.
    /// </summary>
    class ReceiveFrame02_HA : ReceiveFrame
    {
        /// <summary>
        /// Keeps no state of its own apart from the per-tool external TC mode table; every argument
        /// is passed unchanged to ReceiveFrame, which owns _stationData, _externalTcData,
        /// _portData, _traceList and _StationNumDevice.
        /// </summary>
        internal ReceiveFrame02_HA(StationData stationData, ExternalTC[] externalTcData, PortData[] portData, ContinuousModeQueues traceList,
            StationCom station_Com, byte stationNumDevice) : base(stationData, externalTcData, portData, traceList,
                station_Com, stationNumDevice)
        { }

        /// <summary>The external TC mode is a setting of each tool (key port, tool index);
        /// _externalTcData[0].Mode holds the last one read, whichever tool it was.</summary>
        internal readonly System.Collections.Concurrent.ConcurrentDictionary<(int port, int tool), ToolExternalTCMode> ToolExternalTcMode = new();
        
        /// <summary>
        /// The result depends only on the length of Data: with one byte the port is Data[0] and the
        /// tool stays 0, with two bytes the second byte is also mapped to a tool index, and any
        /// other length, including an empty array, gives (0, 0). The port byte is returned as it
        /// was sent, and ProcessMessage checks it against _portData before use.
        /// </summary>
        protected override (int port, int tool) GetPortAndTool(StationFrame messageInt)
        {
            int port = 0;
            int tool = 0;

            if (messageInt.Data.Length == 1)
            {
                port = messageInt.Data[0];
            }
            if (messageInt.Data.Length == 2)
            {
                port = messageInt.Data[0];
                // The raw tool byte is first converted to a generic tool using the station type
                // and the Model string, which is only filled in once a FIRMWARE reply from this
                // device has been processed; the generic tool is then passed to SearchToolArray,
                // whose result becomes the tool index. Before the firmware reply the mapping runs
                // with whatever Model value the station data already holds.
                tool = SearchToolArray(
                    CStationTools.GetGenericToolFromInternal(messageInt.Data[1], _stationData.Info.StationType,
                        _stationData.Info.Model));
            }
            return (port, tool);
        }

        // This method returns true if the received message is one of which we don't send any request.
        protected override bool MessageWithoutRequest(byte command)
        {
            // Only the six commands listed answer true, so a frame with any other command,
            // including an unknown byte, falls into the default arm and returns false.
            return command switch
            {
                (byte)Commands.HANDSHAKE => true,
                (byte)Commands.START_END_OP_FILE => true,
                (byte)Commands.FIRMWARE => true,
                (byte)Commands.CONTINUOUS_SEND => true,
                (byte)Commands.REMOTE_START_CONTINUOUS_MODE => true,
                (byte)Commands.CONTINUOUS_SEND_DATA => true,
                _ => false
            };
        }

        /// <summary>
        /// Guards every port-indexed access below. Example: with two ports, 0 and 1 pass while 2
        /// and -1 fail, and a null _portData fails for every port.
        /// </summary>
        private bool IsPortInRange(int port)
        {
            return _portData != null && port >= 0 && port < _portData.Length;
        }

        /// <summary>
        /// Builds on IsPortInRange, so the port is checked before ToolSettings is read, and a port
        /// with no ToolSettings array rejects every tool index. Example: with three tool settings
        /// on port 1, (1, 2) passes and (1, 3) fails.
        /// </summary>
        private bool IsToolInRange(int port, int tool)
        {
            return IsPortInRange(port) && _portData[port].ToolSettings != null &&
                   tool >= 0 && tool < _portData[port].ToolSettings.Length;
        }

        // Processing of valid commands.
        //
        // In the 'port' variable receives the value of the port minus 1, if the application only has one port, this value is 0.
        //
        // In the 'tool' parameter receives the index in the 'ToolSettings' array of the respective port of the response message. This parameter is only informed for those commands that must have a tool attached to it.
        protected override void ProcessMessage(UInt32 numstream, byte[] datos, byte command, byte origen, int port, int tool)
        {
            // Most cases follow one pattern: a payload of the wrong length, or a port or tool out
            // of range, makes the method return without touching any state. Otherwise the fields
            // are decoded and each value goes to SetValueAndNotify with a StationEvent whose
            // Events list is cleared before each Add, so every notification carries exactly one
            // named entry. Events raised with ?. do nothing when no handler is attached.
            switch (command)
            {
                case (byte)Commands.HANDSHAKE:
                    HandshakeEvent?.Invoke();
                    break;
                case (byte)Commands.REMOTE:
                    break;
                case (byte)Commands.TRANSACTION_END:
                    // The transaction number from the frame header is passed on unchanged, so
                    // handlers can pair the reply with the request that opened it.
                    EndedTransactionEvent?.Invoke(numstream);
                    break;
                
                case (byte)Commands.START_END_OP_FILE:
                    // Byte 1 selects which file operation is being reported; the frame is dropped
                    // if it holds fewer than two bytes, because byte 1 must be present before it
                    // can be compared.
                    if (datos.Length < 2)
                    {
                        return;
                    }
                    if (datos[1] == (byte)Commands.READ_FILE)
                    {
                        // In this branch the flag argument is false and the size argument is 0,
                        // whereas the direct READ_FILE reply further down passes true together
                        // with a size read from the payload.
                        StartReadingFileEvent?.Invoke(false, 0);
                    }
                    else if (datos[1] == (byte)Commands.WRITE_FILE)
                    {
                        StartWritingFileEvent?.Invoke(false);
                    }
                    else if (datos[1] == (byte)Commands.WRITE_BLOCK)
                    {
                        // ToInt32 at offset 0 needs four bytes, so this check is what keeps the
                        // conversion below from throwing on a short frame. The value read starts
                        // at byte 0 and so includes the subcommand byte at index 1.
                        if (datos.Length < 4)
                        {
                            return;
                        }
                        BlockWritingFileEvent?
                            .Invoke(BitConverter.ToInt32(datos, 0), false);
                    }
                    else if (datos[1] == (byte)Commands.DELETE_FILE)
                    {
                        DeletedFileNameEvent?.Invoke(false);
                    }
                    else
                    {
                        // Any subcommand byte not matched above is reported as a negative answer
                        // to the transaction identified by numstream, not silently ignored.
                        NACKTransactionEvent?.Invoke(numstream);
                    }
                    break;
                case (byte)Commands.UUID:
                    // The whole payload is handed to UuidGenerator and the resulting UID replaces
                    // the station UUID. Every StationEvent built afterwards copies this UUID into
                    // StationId, so events raised before this reply carry the earlier value.
                    UuidGenerator result_UUID = new UuidGenerator(datos);
                    _stationData.Info.UUID = result_UUID.UID;
                    break;
                // Replies to these two commands are accepted and discarded; nothing in the station
                // data changes.
                case (byte)Commands.PROTOCOL_VERSION:
                case (byte)Commands.BITRATE:
                    break;
                case (byte)Commands.FIRMWARE:
                    if (datos.Length > 0)
                    {
                        // The payload is read as UTF-8 text with ':' separating four fields:
                        // protocol, type descriptor, software version and hardware version. With
                        // fewer than four fields the reply is ignored, and fields beyond the
                        // fourth are not read.
                        string str = Encoding.UTF8.GetString(datos);
                        string[] strSplit = str.Split(':');
                        if (strSplit.Length < 4)
                        {
                            break;
                        }
                        string protocol = strSplit[0];
                        // The second field is split on '_' into station type, model type and model
                        // version. Example: "P1:AB_X_3:1.0:2.0" gives type "AB", model type "X",
                        // version 3; "P1:AB:1.0:2.0" gives "AB", an empty model type and version
                        // -1.
                        string[] strSplit2 = strSplit[1].Split('_');
                        string stationTypeStr = strSplit2[0];
                        string stationModelType = "";
                        if (strSplit2.Length > 1)
                        {
                            stationModelType = strSplit2[1];
                        }
                        int stationModelVersion = -1;
                        // The version stays -1 when the third part is missing or is not a valid
                        // integer, so -1 can be read as "no model version".
                        if (strSplit2.Length > 2 && Int32.TryParse(strSplit2[2], out int parsedVersion))
                        {
                            stationModelVersion = parsedVersion;
                        }

                        string softwareVersion = strSplit[2];
                        string hardwareVersion = strSplit[3];
                        // Replies coming from any other device number are parsed and then dropped.
                        // Only the reply from this station overwrites Info; its Model field is
                        // what GetPortAndTool and the tool-related cases use to map raw tool
                        // codes.
                        if (origen == _StationNumDevice)
                        {
                            // Station information
                            _stationData.Info.Protocol = protocol;
                            _stationData.Info.Model = stationTypeStr;
                            _stationData.Info.ModelType = stationModelType;
                            _stationData.Info.ModelVersion = stationModelVersion;
                            _stationData.Info.Version_Software = softwareVersion;
                            _stationData.Info.Version_Hardware = hardwareVersion;
                        }
                    }

                    break;
                case (byte)Commands.DELETE_FLASH:
                    // The four flash-programming replies carry no data that is read here; each
                    // only signals that its step has finished.
                    ClearingFlashFinishedEvent?.Invoke();
                    break;
                case (byte)Commands.ADDRESS_MEMORY_FLASH:
                    AddressMemoryFlashFinishedEvent?.Invoke();
                    break;
                case (byte)Commands.DATA_MEMORY_FLASH:
                    DataMemoryFlashFinishedEvent?.Invoke();
                    break;
                case (byte)Commands.END_PROG:
                    EndProgFinishedEvent?.Invoke();
                    break;
                case (byte)Commands.STATION_STATUS:
                    ushort flow_x_mil;
                    ushort power_x_mil;
                    ushort time_to_stop;
                    byte status;
                    // Two layouts are accepted: 14 bytes for the basic status, or 16 bytes when
                    // the station also appends change flags in byte 15. Bytes 4-5, 13 and 14 are
                    // not read. The port must already index _portData.
                    if ((datos.Length != 14 && datos.Length != 16) || !IsPortInRange(port))
                    {
                        return;
                    }
                    StationEvent stationEvent = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port,
                    };
                    StationEvent stationEvent2 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationExtTc = 0
                    };
                    // Connected tool
                    var cTool =
                        CStationTools.GetGenericToolFromInternal(datos[0], _stationData.Info.StationType, _stationData.Info.Model);
                    // Byte 0 is the connected tool in the station's internal coding and byte 1 the
                    // tool error; both are converted to generic values through the station type
                    // before they are stored and notified, the tool conversion also using the
                    // Model.
                    stationEvent.Events.Add(("connected_tool", (int)cTool));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.ConnectedTool, cTool, stationEvent);
                    var tError = CToolError.GetToolErrorFromInternal(datos[1], _stationData.Info.StationType);
                    // The same event object is reused for every field in this reply; clearing
                    // Events before each Add keeps each notification limited to the one field
                    // being set.
                    stationEvent.Events.Clear();
                    stationEvent.Events.Add(("tool_error", (int)tError));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.ToolError, tError, stationEvent);
                    // Actual temperature
                    _portData[port].ToolStatus.ActualTemp.UTI = BitConverter.ToUInt16(datos, 2);
                    // Power
                    // OJO!!!!! El EVO puede enviar negativo mientras los otros no.
                    power_x_mil = BitConverter.ToUInt16(datos, 6);
                    // Actual temperature, power, flow and time to stop are assigned directly,
                    // without SetValueAndNotify, so these four fields change without a
                    // StationEvent being passed on for them. All are read as unsigned 16-bit
                    // values at offsets 2, 6, 8 and 10.
                    _portData[port].ToolStatus.Power_x_Mil = power_x_mil;
                    // Flow
                    flow_x_mil = BitConverter.ToUInt16(datos, 8);
                    _portData[port].ToolStatus.Flow_x_Mil = flow_x_mil;                    
                    // Time to stop
                    // OJO!!!!! El EVO puede enviar negativo mientras los otros no.
                    time_to_stop = BitConverter.ToUInt16(datos, 10);
                    _portData[port].ToolStatus.TimeToStop = time_to_stop;
                    // Tool status
                    status = datos[12];
                    // Bit 0: Heater
                    OnOff heater = (OnOff)((byte)(status & (byte)1));
                    // Each flag below repeats the same steps: clear the event list, add a boolean
                    // entry named after the flag, then pass the decoded value to SetValueAndNotify
                    // for the matching ToolStatus field.
                    stationEvent.Events.Clear();
                    stationEvent.Events.Add(("heater", (heater == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.HeaterStatus_OnOff, heater, stationEvent);
                    // Bit 1: Heater requested
                    OnOff heater_requested = (OnOff)((byte)((status & (byte)2)) >> 1);
                    stationEvent.Events.Clear();
                    stationEvent.Events.Add(("heater_requested", (heater_requested == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.HeaterRequestedStatus_OnOff, heater_requested, stationEvent);
                    // Bit 2: Cooling
                    OnOff cooling = (OnOff)((byte)((status & (byte)4)) >> 2);
                    stationEvent.Events.Clear();
                    stationEvent.Events.Add(("cooling", (cooling == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.CoolingStatus_OnOff, cooling, stationEvent);
                    // Bit 3: Suction
                    OnOff suction = (OnOff)((byte)((status & (byte)8)) >> 3);
                    stationEvent.Events.Clear();
                    stationEvent.Events.Add(("suction", (suction == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.SuctionStatus_OnOff, suction, stationEvent);
                    // Bit 4: Suction requested
                    OnOff suction_requested = (OnOff)((byte)((status & (byte)16)) >> 4);
                    stationEvent.Events.Clear();
                    stationEvent.Events.Add(("suction_requested", (suction_requested == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.SuctionRequestedStatus_OnOff, suction_requested, stationEvent);
                    // Bit 5: Pedal connected
                    OnOff pedal_connected = (OnOff)((byte)((status & (byte)32)) >> 5);
                    stationEvent.Events.Clear();
                    stationEvent.Events.Add(("pedal_connected", (pedal_connected == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.PedalConnected_OnOff, pedal_connected, stationEvent);
                    // Bit 6: Pedal status
                    OnOff pedal_status = (OnOff)((byte)((status & (byte)64)) >> 6);
                    stationEvent.Events.Clear();
                    stationEvent.Events.Add(("pedal_status", (pedal_status == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.PedalStatus_OnOff, pedal_status, stationEvent);
                    // Bit 7: Stand
                    OnOff stand = (OnOff)(byte)((byte)((status & (byte)128)) >> 7);
                    stationEvent.Events.Clear();
                    stationEvent.Events.Add(("stand", (stand == OnOff._ON)));
                    // The stand flag is the last of the eight; all eight are always written, even
                    // when the status byte is zero.
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Stand_OnOff, stand, stationEvent);

                    // Changes Status Information
                    if (datos.Length == 16)
                    {
                        // Receiving a 16-byte status once marks the station as able to report
                        // changes this way; the flag is only ever set to true here, never back to
                        // false.
                        _stationData.Info.Features.ChangesStatusInformation = true;
                        // Each bit of byte 15 raises its own event, checked in bit order, so
                        // several bits in one frame raise several events. Bit 6 is not tested.
                        if ((datos[15] & (byte)0x01) > 0)
                        {
                            Changed_SelectedTemperatureEvent?.Invoke();
                        }
                        if ((datos[15] & (byte)0x02) > 0)
                        {
                            Changed_StationParametersEvent?.Invoke();
                        }
                        if ((datos[15] & (byte)0x04) > 0)
                        {
                            // Bits 2 to 5 stand for ports 0 to 3. Reassigning port only affects
                            // the value passed to the event, since all per-port writes for this
                            // frame are already done. Example: 0x0C raises the tool parameter
                            // event for port 0, then for port 1.
                            port = 0;                            
                            Changed_ToolParamEvent?.Invoke(port);
                        }
                        if ((datos[15] & (byte)0x08) > 0)
                        {
                            port = 1;                            
                            Changed_ToolParamEvent?.Invoke(port);
                        }
                        if ((datos[15] & (byte)0x10) > 0)
                        {
                            port = 2;                            
                            Changed_ToolParamEvent?.Invoke(port);
                        }
                        if ((datos[15] & (byte)0x20) > 0)
                        {
                            port = 3;                            
                            Changed_ToolParamEvent?.Invoke(port);
                        }
                        if ((datos[15] & (byte)0x80) > 0)
                        {
                            Changed_CountersEvent?.Invoke();
                        }
                    }
                    break;
                case (byte)Commands.PROFILE_MODE:
                    // Byte 0 equal to 1 turns profile mode on; any other value turns it off. The
                    // second byte is required by the length check but not read.
                    if (datos.Length != 2 || !IsPortInRange(port))
                    {
                        return;
                    }
                    OnOff enableProfile = datos[0] == 1 ? OnOff._ON : OnOff._OFF;
                    // The setting is applied to every tool of the port, each with its own event
                    // whose StationTool is the array index t; the tool-specific cases below put
                    // ToolSettings[tool].Tool there instead.
                    for (int t = 0; t < _portData[port].ToolSettings.Length; t++)
                    {
                        StationEvent stationEvent3 = new StationEvent
                        {
                            StationId = _stationData.Info.UUID,
                            StationPort = port,
                            StationTool = t
                        };
                        stationEvent3.Events.Add(("profile_mode_on", (enableProfile == OnOff._ON)));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[t].ProfileMode, enableProfile, stationEvent3);
                    }
                    break;
                case (byte)Commands.HEATER:
                    if (datos.Length != 2 || !IsPortInRange(port))
                    {
                        return;
                    }
                    // Byte 0 has three meanings: the ON value means heating, the OFF value means
                    // idle, and 2 means cooling. In every branch the heater is set before cooling.
                    // Any other value leaves both fields unchanged.
                    if (datos[0] == (int)OnOff._ON)
                    {
                        var stationEvent4 = new StationEvent
                        {
                            StationId = _stationData.Info.UUID,
                            StationPort = port
                        };
                        stationEvent4.Events.Add(("heater", true));
                        // Heating forces cooling off, so the two status flags never both read on
                        // after this reply.
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.HeaterStatus_OnOff, OnOff._ON, stationEvent4);
                        stationEvent4.Events.Clear();
                        stationEvent4.Events.Add(("cooling", false));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.CoolingStatus_OnOff, OnOff._OFF, stationEvent4);
                    }
                    else if (datos[0] == (int)OnOff._OFF)
                    {
                        var stationEvent4 = new StationEvent
                        {
                            StationId = _stationData.Info.UUID,
                            StationPort = port
                        };
                        stationEvent4.Events.Add(("heater", false));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.HeaterStatus_OnOff, OnOff._OFF, stationEvent4);
                        stationEvent4.Events.Clear();
                        stationEvent4.Events.Add(("cooling", false));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.CoolingStatus_OnOff, OnOff._OFF, stationEvent4);
                    }
                    else if (datos[0] == 2)
                    {
                        // The value 2 is compared as a literal, not through OnOff; it sets the
                        // heater off and cooling on.
                        var stationEvent4 = new StationEvent
                        {
                            StationId = _stationData.Info.UUID,
                            StationPort = port
                        };
                        stationEvent4.Events.Add(("heater", false));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.HeaterStatus_OnOff, OnOff._OFF, stationEvent4);
                        stationEvent4.Events.Clear();
                        stationEvent4.Events.Add(("cooling", true));
                        SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.CoolingStatus_OnOff, OnOff._ON, stationEvent4);
                    }
                    break;
                case (byte)Commands.SUCTION:
                    if (datos.Length != 2 || !IsPortInRange(port))
                    {
                        return;
                    }
                    // Same rule as profile mode: only byte value 1 means on.
                    OnOff sta = datos[0] == 1 ? OnOff._ON : OnOff._OFF;
                    var stationEvent5 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port
                    };
                    stationEvent5.Events.Add(("suction", (sta == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.SuctionStatus_OnOff, sta, stationEvent5);
                    break;
                case (byte)Commands.EXTERNAL_TC_MODE:
                    // This reply is tool-specific, so both the port and the tool index from
                    // GetPortAndTool are checked; three bytes are required but only byte 0 is
                    // read.
                    if (datos.Length != 3 || !IsToolInRange(port, tool))
                    {
                        return;
                    }
                    // The raw byte is cast straight to the mode enum with no range check, so an
                    // undefined byte value is stored as it is.
                    ToolExternalTCMode ext_tc_mode = (ToolExternalTCMode)datos[0];

                    var stationEvent6 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port,
                        StationTool = (byte)_portData[port].ToolSettings[tool].Tool
                    };
                    // The per-tool table is written before the shared slot is notified, so a
                    // handler that reads the table sees the new mode. The indexer adds or
                    // overwrites the (port, tool) entry.
                    ToolExternalTcMode[(port, tool)] = ext_tc_mode;
                    stationEvent6.Events.Add(("external_tc_mode", (int)ext_tc_mode));
                    // The shared external TC entry is always index 0, whichever port or tool the
                    // reply names.
                    SetValueFromStation.SetValueAndNotify(ref _externalTcData[0].Mode, ext_tc_mode, stationEvent6);

                    break;
                case (byte)Commands.TOOL_TEMPERATURE_LEVEL:
                    // The 25-byte payload holds two header bytes and then three 7-byte level
                    // blocks starting at offsets 2, 9 and 16; bytes 23 and 24 are not read. Each
                    // block is laid out as on/off flag, temperature, flow and external
                    // temperature, the last three as unsigned 16-bit values.
                    if (datos.Length != 25 || !IsToolInRange(port, tool))
                    {
                        return;
                    }
                    var stationEvent7 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port,
                        StationTool = (byte)_portData[port].ToolSettings[tool].Tool
                    };
                    // On_Off
                    OnOff levelOn_x_tool = (OnOff)datos[0];
                    // The two header notifications are raised before StationLevel is first
                    // assigned, so they carry whatever StationLevel a new StationEvent starts
                    // with; only the per-level notifications below carry a level index.
                    stationEvent7.Events.Add(("levels_on", (levelOn_x_tool == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsOnOff, levelOn_x_tool, stationEvent7);
                    ToolTemperatureLevels levelTempSelect_x_tool = (ToolTemperatureLevels)datos[1];
                    stationEvent7.Events.Clear();
                    stationEvent7.Events.Add(("levels_temp_select", (int)levelTempSelect_x_tool));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsTempSelect, levelTempSelect_x_tool, stationEvent7);

                    // Level 1
                    stationEvent7.StationLevel = 0;
                    OnOff level1On = (OnOff)datos[2];
                    stationEvent7.Events.Clear();
                    stationEvent7.Events.Add(("level_on", (level1On == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsTempOnOff[0], level1On, stationEvent7);
                    // Level 1 temperature at offset 3, flow at 5 and external temperature at 7; in
                    // general block n starts at 2 + 7n, e.g. level 3 at 16 with its fields at 17,
                    // 19 and 21.
                    CTemperature level1Temp = new CTemperature(BitConverter.ToUInt16(datos, 3));
                    stationEvent7.Events.Clear();
                    stationEvent7.Events.Add(("level_temp", level1Temp.UTI));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsTemp[0], level1Temp, stationEvent7);
                    ushort level1Flow = BitConverter.ToUInt16(datos, 5);
                    stationEvent7.Events.Clear();
                    stationEvent7.Events.Add(("level_flow", level1Flow));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsFlow[0], level1Flow, stationEvent7);

                    CTemperature level1ExtTemp = new CTemperature(BitConverter.ToUInt16(datos, 7));
                    stationEvent7.Events.Clear();
                    stationEvent7.Events.Add(("level_ext_temp", level1ExtTemp.UTI));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsExtTemp[0], level1ExtTemp, stationEvent7);

                    // Level 2
                    stationEvent7.StationLevel = 1;
                    OnOff level2On = (OnOff)datos[9];
                    stationEvent7.Events.Clear();
                    stationEvent7.Events.Add(("level_on", (level2On == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsTempOnOff[1], level2On, stationEvent7);

                    CTemperature level2Temp = new CTemperature(BitConverter.ToUInt16(datos, 10));
                    stationEvent7.Events.Clear();
                    stationEvent7.Events.Add(("level_temp", level2Temp.UTI));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsTemp[1], level2Temp, stationEvent7);
                    ushort level2Flow = BitConverter.ToUInt16(datos, 12);
                    stationEvent7.Events.Clear();
                    stationEvent7.Events.Add(("level_flow", level2Flow));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsFlow[1], level2Flow,
                        stationEvent7);

                    CTemperature level2ExtTemp = new CTemperature(BitConverter.ToUInt16(datos, 14));
                    stationEvent7.Events.Clear();
                    stationEvent7.Events.Add(("level_ext_temp", level2ExtTemp.UTI));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsExtTemp[1], level2ExtTemp, stationEvent7);

                    // Level 3
                    stationEvent7.StationLevel = 2;
                    OnOff level3On = (OnOff)datos[16];
                    stationEvent7.Events.Clear();
                    stationEvent7.Events.Add(("level_on", (level3On == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsTempOnOff[2], level3On, stationEvent7);

                    CTemperature level3Temp = new CTemperature(BitConverter.ToUInt16(datos, 17));
                    stationEvent7.Events.Clear();
                    stationEvent7.Events.Add(("level_temp", level3Temp.UTI));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsTemp[2], level3Temp, stationEvent7);

                    ushort level3Flow = BitConverter.ToUInt16(datos, 19);
                    stationEvent7.Events.Clear();
                    stationEvent7.Events.Add(("level_flow", level3Flow));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsFlow[2], level3Flow,
                        stationEvent7);

                    CTemperature level3ExtTemp = new CTemperature(BitConverter.ToUInt16(datos, 21));
                    stationEvent7.Events.Clear();
                    stationEvent7.Events.Add(("level_ext_temp", level3ExtTemp.UTI));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].Levels.LevelsExtTemp[2], level3ExtTemp, stationEvent7);

                    break;
                case (byte)Commands.TOOL_ADJ_TEMP:
                    // Only the first two bytes are read; the remaining two of the four-byte
                    // payload are required but ignored.
                    if (datos.Length != 4 || !IsToolInRange(port, tool))
                    {
                        return;
                    }
                    // Read as a signed 16-bit value, so the adjustment can be negative: bytes F6
                    // FF on a little-endian host give -10.
                    CTemperature adjust_temp_x_tool =new CTemperature(BitConverter.ToInt16(datos, 0));
                    var stationEvent8 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port,
                        StationTool = (byte)_portData[port].ToolSettings[tool].Tool
                    };
                    stationEvent8.Events.Add(("adjust_temp", adjust_temp_x_tool.UTI));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].AdjustTemp, adjust_temp_x_tool, stationEvent8);

                    break;
                case (byte)Commands.TOOL_TIME_TO_STOP:
                    if (datos.Length != 4 || !IsToolInRange(port, tool))
                    {
                        return;
                    }
                    // Also read as a signed 16-bit value, unlike the unsigned time-to-stop field
                    // in the station status frame.
                    short TimeToStop_x_tool = BitConverter.ToInt16(datos, 0);
                    var stationEvent9 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port,
                        StationTool = (byte)_portData[port].ToolSettings[tool].Tool
                    };
                    stationEvent9.Events.Add(("time_to_stop", TimeToStop_x_tool));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].TimeToStop, TimeToStop_x_tool, stationEvent9);

                    break;
                case (byte)Commands.TOOL_START_MODE:
                    if (datos.Length != 3 || !IsToolInRange(port, tool))
                    {
                        return;
                    }
                    // The single mode byte is split by CToolStartMode into a tool-button flag and
                    // a pedal mode, which are notified one after the other in that order.
                    CToolStartMode start_mode_x_tool = new CToolStartMode(datos[0]);
                    var stationEvent10 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port,
                        StationTool = (byte)_portData[port].ToolSettings[tool].Tool
                    };
                    stationEvent10.Events.Add(("start_mode_tool_button", (start_mode_x_tool.ToolButton == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].StartMode.ToolButton, start_mode_x_tool.ToolButton,
                        stationEvent10);
                    stationEvent10.Events.Clear();
                    stationEvent10.Events.Add(("start_mode_pedal", (int)start_mode_x_tool.Pedal));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].StartMode.Pedal, start_mode_x_tool.Pedal,
                        stationEvent10);

                    break;
                case (byte)Commands.TOOL_POWER_MODE:
                    // No está implementado en la estación de momento.
                    break;
                case (byte)Commands.SELECTED_TEMPERATURE:
                    // Three bytes are required; the temperature comes from the first two and the
                    // third is not read.
                    if (datos.Length != 3 || !IsPortInRange(port))
                    {
                        return;
                    }
                    // A new CTemperature object replaces the stored selected temperature, whereas
                    // actual temperature below is updated by changing UTI on the object already
                    // held.
                    var tempSel = new CTemperature(BitConverter.ToUInt16(datos, 0));

                    var stationEvent11 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port,
                    };
                    stationEvent11.Events.Add(("selected_temp", tempSel.UTI));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.SelectedTemp, tempSel, stationEvent11);

                    break;
                case (byte)Commands.ACTUAL_TEMPERATURE:
                    if (datos.Length != 3 || !IsPortInRange(port))
                    {
                        return;
                    }
                    // Stored without SetValueAndNotify, so like the actual temperature in
                    // STATION_STATUS it is not passed on as a StationEvent.
                    _portData[port].ToolStatus.ActualTemp.UTI = BitConverter.ToUInt16(datos, 0);
                    break;                

                case (byte)Commands.POWER:
                    if (datos.Length != 3 || !IsPortInRange(port))
                    {
                        return;
                    }
                    // OJO!!!!! El EVO puede enviar negativo mientras los otros no.
                    _portData[port].ToolStatus.Power_x_Mil = BitConverter.ToUInt16(datos, 0);
                    break;
                case (byte)Commands.CONNECTED_TOOL:
                    if (datos.Length != 2 || !IsPortInRange(port))
                    {
                        return;
                    }
                    // Same conversion as byte 0 of the station status frame, here taken from byte
                    // 0 of a two-byte payload.
                    var resultTool =
                        CStationTools.GetGenericToolFromInternal(datos[0], _stationData.Info.StationType, _stationData.Info.Model);

                    var stationEvent12 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port,
                    };
                    stationEvent12.Events.Add(("connected_tool", (int)resultTool));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.ConnectedTool, resultTool, stationEvent12);

                    break;
                case (byte)Commands.TOOL_ERROR:
                    if (datos.Length != 2 || !IsPortInRange(port))
                    {
                        return;
                    }
                    // Same conversion as byte 1 of the station status frame; only the station type
                    // is used, not the Model.
                    var result = CToolError.GetToolErrorFromInternal(datos[0], _stationData.Info.StationType);

                    var stationEvent13 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port,
                    };
                    stationEvent13.Events.Add(("tool_error", (int)result));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.ToolError, result, stationEvent13);

                    break;
                case (byte)Commands.TOOL_STATUS:
                    if (datos.Length != 2 || !IsPortInRange(port))
                    {
                        return;
                    }
                    // Bit 0: Heater
                    OnOff heater_x_tool = (OnOff)(byte)(datos[0] & (byte)1);
                    var stationEvent14 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port,
                    };
                    stationEvent14.Events.Add(("heater", (heater_x_tool == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.HeaterStatus_OnOff, heater_x_tool, stationEvent14);

                    // Bit 1: Heater requested
                    OnOff heater_requested_x_tool = (OnOff)(byte)((datos[0] & (byte)2) >> 1);
                    stationEvent14.Events.Clear();
                    stationEvent14.Events.Add(("heater_requested", (heater_requested_x_tool == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.HeaterRequestedStatus_OnOff, heater_requested_x_tool,
                        stationEvent14);
                    // Bit 2: Cooling
                    OnOff cooling_x_tool = (OnOff)(byte)((datos[0] & (byte)4) >> 2);
                    stationEvent14.Events.Clear();
                    stationEvent14.Events.Add(("cooling", (cooling_x_tool == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.CoolingStatus_OnOff, cooling_x_tool, stationEvent14);
                    // Bit 3: Suction
                    OnOff suction_x_tool = (OnOff)(byte)((datos[0] & (byte)8) >> 3);
                    stationEvent14.Events.Clear();
                    stationEvent14.Events.Add(("suction", (suction_x_tool == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.SuctionStatus_OnOff, suction_x_tool, stationEvent14);
                    // Bit 4: Suction requested
                    OnOff suction_requested_x_tool = (OnOff)(byte)((datos[0] & (byte)16) >> 4);
                    stationEvent14.Events.Clear();
                    stationEvent14.Events.Add(("suction_requested", (suction_requested_x_tool == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.SuctionRequestedStatus_OnOff, suction_requested_x_tool,
                        stationEvent14);

                    // Bit 5: Pedal connected
                    OnOff pedal_connected_x_tool = (OnOff)(byte)((datos[0] & (byte)32) >> 5);
                    stationEvent14.Events.Clear();
                    stationEvent14.Events.Add(("pedal_connected", (pedal_connected_x_tool == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.PedalConnected_OnOff, pedal_connected_x_tool, stationEvent14);
                    // Bit 6: Pedal status
                    OnOff pedal_status_x_tool = (OnOff)(byte)((datos[0] & (byte)64) >> 6);
                    stationEvent14.Events.Clear();
                    stationEvent14.Events.Add(("pedal_status", (pedal_status_x_tool == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.PedalStatus_OnOff, pedal_status_x_tool, stationEvent14);
                    // Bit 7: Stand
                    OnOff stand_x_tool = (OnOff)(byte)((datos[0] & (byte)128) >> 7);
                    stationEvent14.Events.Clear();
                    stationEvent14.Events.Add(("stand", (stand_x_tool == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.Stand_OnOff, stand_x_tool, stationEvent14);
                    break;
                case (byte)Commands.SELECTED_FLOW:
                    if (datos.Length != 3 || !IsPortInRange(port))
                    {
                        return;
                    }
                    var stationEvent16 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port,
                    };

                    // The selected flow is kept as the raw unsigned value, in the same units as
                    // the other _x_Mil fields.
                    ushort tempFlow = BitConverter.ToUInt16(datos, 0);
                    stationEvent16.Events.Add(("selected_flow_x_mil", tempFlow));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.SelectedFlow_x_Mil, tempFlow, stationEvent16);
                    break;
                case (byte)Commands.EXTERNAL_TC_TEMP_SELECT:
                    // Not tied to a port, so only the length is checked; the value always goes to
                    // external thermocouple 0.
                    if (datos.Length != 3)
                    {
                        return;
                    }
                    var stationEvent17 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationExtTc = 0
                    };

                    var tempTCSel = new CTemperature(BitConverter.ToUInt16(datos, 0));
                    stationEvent17.Events.Add(("ext_tc_temp_select", tempTCSel.UTI));
                    SetValueFromStation.SetValueAndNotify(ref _externalTcData[0].SelectedTC_Temp, tempTCSel, stationEvent17);

                    break;
                case (byte)Commands.ACTUAL_FLOW:
                    if (datos.Length != 3 || !IsPortInRange(port))
                    {
                        return;
                    }
                    // Assigned directly with no notification, like actual temperature and power.
                    _portData[port].ToolStatus.Flow_x_Mil = BitConverter.ToUInt16(datos, 0);
                    break;
                case (byte)Commands.EXTERNAL_TC_TEMP_READ:
                    if (datos.Length != 3)
                    {
                        return;
                    }

                    var stationEvent18 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationExtTc = 0
                    };

                    // 65535 marks that no sensor is available and is folded to 0 before it is
                    // stored, so the stored temperature never holds that marker.
                    int temp = BitConverter.ToUInt16(datos, 0);
                    // It is not an available sensor
                    if (temp == 65535)
                    {
                        temp = 0;
                    }

                    // The temperature is written directly; only the connection flag that follows
                    // is notified.
                    _externalTcData[0].TC_Temp.UTI = temp;
                    
                    // Connection is derived from the value alone, so a raw reading of 0 is
                    // reported as not connected, the same as 65535.
                    bool connected = temp != 0 ? true : false;
                    stationEvent18.Events.Clear();
                    stationEvent18.Events.Add(("ext_tc_connected", connected));
                    SetValueFromStation.SetValueAndNotify(ref _externalTcData[0].IsConnected, connected, stationEvent18);
                    
                    break;
                case (byte)Commands.REMOTE_MODE:
                    if (datos.Length != 1)
                    {
                        return;
                    }
                    // The byte is cast straight to OnOff with no range check.
                    OnOff remote = (OnOff)datos[0];

                    var stationEvent19 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                    };
                    stationEvent19.Events.Add(("remote_mode", (remote == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.RemoteMode, remote, stationEvent19);

                    break;
                case (byte)Commands.CONTINUOUS_SEND:
                    if (datos.Length != 2)
                    {
                        return;
                    }
                    // Only this station's own reply updates the continuous-mode settings; the data
                    // frames handled next rely on these settings to know which ports they contain.
                    if (origen == _StationNumDevice)
                    {
                        // I update the continuous speed and the continuous port
                        _stationData.Status.ContinuousModeStatus.speed = 
                            (CContinuousModeStatus.SpeedContinuousMode)datos[0];
                        // Byte 1 is a port mask decoded by SetPortsFromByte into the four port
                        // flags read in the next case.
                        _stationData.Status.ContinuousModeStatus.SetPortsFromByte(datos[1]);
                    }
                    break;
                case (byte)Commands.CONTINUOUS_SEND_DATA:
                    if (origen == _StationNumDevice)
                    {
                        // The port count and the four port flags come from the last
                        // CONTINUOUS_SEND reply, so the data layout is only interpreted correctly
                        // if that configuration matches what the station is sending.
                        int numPorts = _stationData.Status.ContinuousModeStatus.PortCount();
                        Port[] portArray = new Port[numPorts];
                        bool[] portContinuous = {_stationData.Status.ContinuousModeStatus.port1,
                                _stationData.Status.ContinuousModeStatus.port2,
                                _stationData.Status.ContinuousModeStatus.port3,
                                _stationData.Status.ContinuousModeStatus.port4};
                        int pos = 0;
                        // Collects the indices of the enabled ports in ascending order. Example:
                        // ports 1 and 3 enabled gives portArray = {(Port)0, (Port)2}, so the first
                        // data block belongs to port index 0 and the second to index 2.
                        for (int t = 0; t <= 3; t++)
                        {
                            if (portContinuous[t] == true)
                            {
                                portArray[pos] = (Port)t;
                                pos++;
                            }
                        }

                        // Bytes per port: temperature, flow, power, external temperature, time to stop and tool status
                        int intMaxData = 14;
                        // Byte 0 is the sequence number and each port has a 14-byte block after
                        // it, so at least 15 bytes are needed before any block is read; shorter
                        // frames are dropped without queuing anything.
                        if (datos.Length >= (1 + intMaxData))
                        {
                            // Received from station data
                            ContinuousModeData conData = new ContinuousModeData();
                            // Every entry is created up front, so a port whose block is cut short
                            // still appears in the queued data, with default values.
                            IContinuousModePortData[] conPortData = new ContinuousModePortData_HA[numPorts];
                            conData.data = conPortData;
                            for (int t = 0; t < numPorts; t++)
                            {
                                conData.data[t] = new ContinuousModePortData_HA();
                            }
                            int posData = 0;
                            int posI2 = 0;
                            for (int i = 0; i <= numPorts - 1; i++)
                            {
                                ((ContinuousModePortData_HA)conData.data[i]).port = portArray[i];
                                // Block i starts at 1 + 14i; the check that byte start + 12 (the
                                // status byte) exists keeps every read in the block inside the
                                // array. Example: two ports and 29 bytes puts block 1 at 15, and
                                // 27 < 29 passes.
                                posData = 1 + i * intMaxData;
                                if (posData + 12 < datos.Length)
                                {
                                    // Bytes are combined by hand as little-endian, low byte first:
                                    // 0x2C then 0x01 gives 0x012C = 300. Temperature is at block
                                    // offset 0, flow at 2, power at 4.
                                    posI2 = Convert.ToInt32(Convert.ToInt32(datos[posData + 1]) << 8 | Convert.ToInt32(datos[posData]));
                                    ((ContinuousModePortData_HA)conData.data[i]).temperature = new CTemperature(posI2);

                                    posData = 1 + i * intMaxData + 2;
                                    posI2 = Convert.ToInt32(Convert.ToInt32(datos[posData+1]) << 8 | Convert.ToInt32(datos[posData]));
                                    ((ContinuousModePortData_HA)conData.data[i]).flow = posI2;

                                    posData = 1 + i * intMaxData + 2 + 2;
                                    posI2 = Convert.ToInt32(Convert.ToInt32(datos[posData+1]) << 8 | Convert.ToInt32(datos[posData]));
                                    ((ContinuousModePortData_HA)conData.data[i]).power = posI2;

                                    posData = 1 + i * intMaxData + 2 + 2 + 2;
                                    posI2 = Convert.ToInt32(Convert.ToInt32(datos[posData + 1]) << 8 | Convert.ToInt32(datos[posData]));
                                    // Same marker as in EXTERNAL_TC_TEMP_READ: 65535 means no
                                    // sensor and is stored as 0.
                                    if (posI2 == 65535)
                                    {
                                        posI2 = 0;
                                    }
                                    ((ContinuousModePortData_HA)conData.data[i]).externalTcTemp = new CTemperature(posI2);

                                    // Block offsets 8 and 9 are skipped; time to stop comes from
                                    // offsets 10 and 11, and the status byte follows at 12. Offset
                                    // 13 is not read.
                                    posData = 1 + i * intMaxData + 2 + 2 + 2 + 2 + 2;
                                    posI2 = Convert.ToInt32(Convert.ToInt32(datos[posData+1]) << 8 | Convert.ToInt32(datos[posData]));
                                    ((ContinuousModePortData_HA)conData.data[i]).timeToStop = posI2;

                                    posData = 1 + i * intMaxData + 2 + 2 + 2 + 2 + 2 + 2;
                                    // Only one status is kept per port, chosen by the lowest set
                                    // bit, since each later test is reached only when every lower
                                    // bit is clear. Example: 0x0A (bits 1 and 3) yields
                                    // HEATER_REQUESTED, and 0 yields NONE.
                                    if ((datos[posData] & (byte)0x01) == 1)
                                    {
                                        ((ContinuousModePortData_HA)conData.data[i]).status = ToolStatus_HA.HEATER;
                                    }
                                    else if ((datos[posData] & (byte)0x02) == 2)
                                    {
                                        ((ContinuousModePortData_HA)conData.data[i]).status = ToolStatus_HA.HEATER_REQUESTED;
                                    }
                                    else if ((datos[posData] & (byte)0x04) == 4)
                                    {
                                        ((ContinuousModePortData_HA)conData.data[i]).status = ToolStatus_HA.COOLING;
                                    }
                                    else if ((datos[posData] & (byte)0x08) == 8)
                                    {
                                        ((ContinuousModePortData_HA)conData.data[i]).status = ToolStatus_HA.SUCTION;
                                    }
                                    else if ((datos[posData] & (byte)0x16) == 16)
                                    {
                                        ((ContinuousModePortData_HA)conData.data[i]).status = ToolStatus_HA.SUCTION_REQUESTED;
                                    }
                                    else if ((datos[posData] & (byte)0x32) == 32)
                                    {
                                        ((ContinuousModePortData_HA)conData.data[i]).status = ToolStatus_HA.PEDAL_CONNECTED;
                                    }
                                    else if ((datos[posData] & (byte)0x64) == 64)
                                    {
                                        ((ContinuousModePortData_HA)conData.data[i]).status = ToolStatus_HA.PEDAL_PRESSED;
                                    }
                                    else if ((datos[posData] & (byte)0x80) == 128)
                                    {
                                        ((ContinuousModePortData_HA)conData.data[i]).status = ToolStatus_HA.STAND;
                                    }
                                    else
                                    {
                                        ((ContinuousModePortData_HA)conData.data[i]).status = ToolStatus_HA.NONE;
                                    }
                                }
                            }
                            // The sequence byte is assigned after all blocks are decoded, and the
                            // finished record is then handed to the trace queue.
                            conData.sequence = datos[0];
                            _traceList.AddData(conData);
                        }
                    }
                    break;
                case (byte)Commands.READ_FILE:
                    // Five bytes are needed because the Int32 passed on is read from bytes 1 to 4;
                    // byte 0 is not read.
                    if (datos.Length < 5)
                    {
                        return;
                    }
                    StartReadingFileEvent?
                        .Invoke(true, BitConverter.ToInt32(datos, 1));
                    break;
                case (byte)Commands.READ_BLOCK:
                    if (datos.Length < 4)
                    {
                        return;
                    }
                    // The leading four bytes become the Int32 argument and the rest is copied out
                    // as the block's payload; a payload of exactly four bytes gives an empty
                    // array.
                    byte[] result_c = new byte[datos.Length-4];
                    Array.Copy(datos, 4, result_c, 0, result_c.Length);
                    BlockReadingFileEvent?
                        .Invoke(BitConverter.ToInt32(datos, 0), result_c);
                    break;
                case (byte)Commands.READ_END:
                    EndReadingFileEvent?.Invoke();
                    break;
                case (byte)Commands.WRITE_FILE:
                    StartWritingFileEvent?.Invoke(true);
                    break;
                case (byte)Commands.WRITE_BLOCK:
                    // Four bytes guard the Int32 read at offset 0; any extra bytes are ignored.
                    if (datos.Length < 4)
                    {
                        return;
                    }
                    BlockWritingFileEvent?
                        .Invoke(BitConverter.ToInt32(datos, 0), true);
                    break;
                case (byte)Commands.WRITE_END:
                    EndWritingFileEvent?.Invoke();
                    break;
                case (byte)Commands.FILE_COUNT:
                    if (datos.Length < 4)
                    {
                        return;
                    }
                    // The file count is a four-byte integer at offset 0; longer payloads are
                    // accepted and the extra bytes ignored.
                    FileCountEvent?.Invoke(BitConverter.ToInt32(datos, 0));
                    break;
                case (byte)Commands.FILE_NAME:
                    // Every zero byte is removed, not only trailing ones, before the remaining
                    // bytes are read as ASCII; an empty payload gives an empty name.
                    List<byte> x = new List<byte>();
                    foreach (byte var in datos)
                    {
                        if (var != 0)
                        {
                            x.Add(var);
                        }
                    }

                    FileNameEvent?.Invoke(Encoding.ASCII.GetString(x.ToArray()));
                    break;
                case (byte)Commands.DELETE_FILE:
                    DeletedFileNameEvent?.Invoke(true);
                    break;
                case (byte)Commands.PROFILE_SELECTED_PROFILE:
                    // The port is forced to 0, so the port from GetPortAndTool is ignored and the
                    // profile name always goes to the first port.
                    port = 0;
                    if (datos.Length == 0 || !IsPortInRange(port))
                    {
                        return;
                    }
                    // The final byte is dropped before decoding, so a 4-byte payload gives a
                    // 3-character name. Array.Resize rebinds only this method's local datos,
                    // leaving the caller's array as it was.
                    Array.Resize(ref datos, datos.Length - 1);
                    string temp2 = Encoding.ASCII.GetString(datos);
                    var stationEvent20 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port
                    };
                    stationEvent20.Events.Add(("profile_selected_profile", temp2));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.SelectedProfile, temp2, stationEvent20);

                    break;
                case (byte)Commands.TOOL_SET_NAME:
                    // Replies to this command are accepted and nothing is stored.
                    break;
                case (byte)Commands.SETTINGS_TEMPERATURE_UNIT:
                    // Temperature units
                    if (datos.Length != 1)
                    {
                        return;
                    }
                    // The unit byte is cast straight to the enum with no range check.
                    CTemperature.TemperatureUnit units = (CTemperature.TemperatureUnit)datos[0];
                    var stationEvent21 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                    };

                    stationEvent21.Events.Add(("temperature_units", (int)units));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Unit, units, stationEvent21);

                    break;
                case (byte)Commands.SETTINGS_MAX_TEMP_MIN_TEMP:
                    if (datos.Length != 4)
                    {
                        return;
                    }
                    var stationEvent22 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                    };
                    // Maximum comes from bytes 0-1 and minimum from bytes 2-3, both unsigned, and
                    // they are notified in that order, so a handler run for the maximum still sees
                    // the previous minimum.
                    CTemperature tempMax = new CTemperature(BitConverter.ToUInt16(datos, 0));
                    stationEvent22.Events.Add(("max_temp", tempMax.UTI));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MaxTemp, tempMax, stationEvent22);

                    CTemperature tempMin = new CTemperature(BitConverter.ToUInt16(datos, 2));
                    stationEvent22.Events.Clear();
                    stationEvent22.Events.Add(("min_temp", tempMin.UTI));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MinTemp, tempMin, stationEvent22);

                    break;
                case (byte)Commands.SETTINGS_MAX_FLOW_MIN_FLOW:
                    if (datos.Length != 4)
                    {
                        return;
                    }
                    var stationEvent23 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                    };
                    // Same layout as the temperature limits: maximum flow first, then minimum,
                    // each as a raw unsigned value.
                    ushort maxFlow = BitConverter.ToUInt16(datos, 0);
                    stationEvent23.Events.Add(("max_flow", maxFlow));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MaxFlow, maxFlow, stationEvent23);

                    ushort minFlow = BitConverter.ToUInt16(datos, 2);
                    stationEvent23.Events.Clear();
                    stationEvent23.Events.Add(("min_flow", minFlow));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MinFlow, minFlow, stationEvent23);

                    break;
                case (byte)Commands.SETTINGS_MAX_EXT_TEMP_MIN_EXT_TEMP:
                    if (datos.Length != 4)
                    {
                        return;
                    }
                    var stationEvent24 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                    };
                    // Same two-field layout again, here for the external temperature limits.
                    CTemperature maxExtTemp = new CTemperature(BitConverter.ToUInt16(datos, 0));
                    stationEvent24.Events.Add(("max_ext_temp", maxExtTemp.UTI));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MaxExtTemp, maxExtTemp, stationEvent24);

                    CTemperature minExtTemp = new CTemperature(BitConverter.ToUInt16(datos, 2));
                    stationEvent24.Events.Clear();
                    stationEvent24.Events.Add(("min_ext_temp", minExtTemp.UTI));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MinExtTemp, minExtTemp, stationEvent24);

                    break;
                case (byte)Commands.SETTINGS_PASSWORD:
                    if (datos.Length != 1)
                    {
                        return;
                    }
                    // A single byte cast to OnOff decides whether the PIN is enabled; the PIN
                    // value itself arrives in the separate PASSWORD reply.
                    OnOff password = (OnOff)datos[0];
                    var stationEvent25 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                    };
                    stationEvent25.Events.Add(("pin_enabled", (password == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PINEnabled, password, stationEvent25);

                    break;
                case (byte)Commands.SETTINGS_BEEP:
                    if (datos.Length != 1)
                    {
                        return;
                    }
                    OnOff beep = (OnOff)datos[0];
                    var stationEvent26 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                    };
                    stationEvent26.Events.Add(("beep", (beep == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Beep, beep, stationEvent26);

                    break;
                case (byte)Commands.PASSWORD:
                    if (datos.Length != 4)
                    {
                        return;
                    }
                    // The four bytes are decoded as UTF-8 into the PIN string, so a four-digit
                    // ASCII PIN becomes a four-character string.
                    string pin = Encoding.UTF8.GetString(datos);
                    var stationEvent27 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                    };
                    stationEvent27.Events.Add(("pin", pin));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PIN, pin, stationEvent27);

                    break;
                case (byte)Commands.ERROR_STATION:
                    if (datos.Length != 1)
                    {
                        return;
                    }
                    // The error byte is cast to StationError with no range check.
                    StationError error = (StationError)datos[0];

                    var stationEvent28 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                    };
                    stationEvent28.Events.Add(("error_station", (int)error));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ErrorStation, error, stationEvent28);
                    break;
                case (byte)Commands.STATION_NAME:
                    // No length check: the whole payload is decoded, and unlike FILE_NAME any zero
                    // bytes are kept in the string; an empty payload gives an empty name.
                    string name = Encoding.UTF8.GetString(datos);
                    var stationEvent29 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                    };
                    stationEvent29.Events.Add(("name", name));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Name, name, stationEvent29);

                    break;
                case (byte)Commands.STATION_PORT_COUNTERS_INFO:
                    // All eight counter replies share one layout: five bytes with a four-byte
                    // integer at offset 0 and a final byte that is not read.
                    if (datos.Length != 5 || !IsPortInRange(port))
                    {
                        return;
                    }
                    var stationEvent30 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port
                    };
                    int plug_in_minutes = BitConverter.ToInt32(datos, 0);

                    stationEvent30.Events.Add(("counters_plug_minutes", plug_in_minutes));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContPlugMinutes, plug_in_minutes, stationEvent30);

                    // Idle time is recomputed from the stored plug and work minutes each time
                    // either of them arrives, so it stays consistent whichever reply comes last.
                    // Example: plug 500 and work 320 give idle 180.
                    int idle_minutes = _portData[port].Counters.ContPlugMinutes - _portData[port].Counters.ContWorkMinutes;
                    stationEvent30.Events.Clear();
                    stationEvent30.Events.Add(("counters_idle_minutes", idle_minutes));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContIdleMinutes, idle_minutes, stationEvent30);

                    break;
                case (byte)Commands.STATION_PORT_COUNTERS_MINUTES_SINCE_ON:
                    if (datos.Length != 5 || !IsPortInRange(port))
                    {
                        return;
                    }

                    var stationEvent31 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port
                    };
                    int work_in_minutes = BitConverter.ToInt32(datos, 0);
                    stationEvent31.Events.Add(("counters_work_minutes", work_in_minutes));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkMinutes, work_in_minutes, stationEvent31);

                    // Uses the plug minutes already stored, so a work-minutes reply arriving
                    // before the first plug-minutes reply produces a negative idle value until
                    // plug minutes come in.
                    idle_minutes = _portData[port].Counters.ContPlugMinutes - _portData[port].Counters.ContWorkMinutes;
                    stationEvent31.Events.Clear();
                    stationEvent31.Events.Add(("counters_idle_minutes", idle_minutes));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContIdleMinutes, idle_minutes, stationEvent31);

                    break;
                case (byte)Commands.STATION_PORT_COUNTERS_HEATING_CYCLES:
                    if (datos.Length != 5 || !IsPortInRange(port))
                    {
                        return;
                    }
                    var stationEvent32 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port
                    };
                    int heating_cycles = BitConverter.ToInt32(datos, 0);
                    stationEvent32.Events.Add(("counters_work_cycles", heating_cycles));
                    // Heating cycles are kept in the work-cycles counter and notified under the
                    // work-cycles name.
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkCycles, heating_cycles, stationEvent32);
                    break;
                case (byte)Commands.STATION_PORT_COUNTERS_SUCTION_CYCLES:
                    if (datos.Length != 5 || !IsPortInRange(port))
                    {
                        return;
                    }
                    var stationEvent33 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port
                    };
                    int suction_cycles = BitConverter.ToInt32(datos, 0);
                    stationEvent33.Events.Add(("counters_suction_cycles", suction_cycles));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContSuctionCycles, suction_cycles, stationEvent33);
                    break;
                case (byte)Commands.STATION_PORT_PARTIAL_COUNTERS_INFO:
                    if (datos.Length != 5 || !IsPortInRange(port))
                    {
                        return;
                    }
                    var stationEvent34 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port
                    };
                    int partial_plug_in_minutes = BitConverter.ToInt32(datos, 0);
                    stationEvent34.Events.Add(("counters_partial_plug_minutes", partial_plug_in_minutes));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContPlugMinutes, partial_plug_in_minutes, stationEvent34);
                    // Same idle calculation as the total counters, applied to the partial counters
                    // only.
                    int partial_idle_minutes = _portData[port].PartialCounters.ContPlugMinutes - _portData[port].PartialCounters.ContWorkMinutes;
                    stationEvent34.Events.Clear();
                    stationEvent34.Events.Add(("counters_partial_idle_minutes", partial_idle_minutes));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContIdleMinutes, partial_idle_minutes, stationEvent34);
                    break;
                case (byte)Commands.STATION_PORT_PARTIAL_COUNTERS_MINUTES_SINCE_ON:
                    if (datos.Length != 5 || !IsPortInRange(port))
                    {
                        return;
                    }
                    var stationEvent35 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port
                    };
                    int partial_work_in_minutes = BitConverter.ToInt32(datos, 0);
                    stationEvent35.Events.Add(("counters_partial_work_minutes", partial_work_in_minutes));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkMinutes, partial_work_in_minutes, stationEvent35);
                    partial_idle_minutes = _portData[port].PartialCounters.ContPlugMinutes - _portData[port].PartialCounters.ContWorkMinutes;
                    stationEvent35.Events.Clear();
                    stationEvent35.Events.Add(("counters_partial_idle_minutes", partial_idle_minutes));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContIdleMinutes, partial_idle_minutes, stationEvent35);
                    break;
                case (byte)Commands.STATION_PORT_PARTIAL_COUNTERS_HEATING_CYCLES:
                    if (datos.Length != 5 || !IsPortInRange(port))
                    {
                        return;
                    }
                    int partial_heating_cycles = BitConverter.ToInt32(datos, 0);
                    var stationEvent36 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port
                    };
                    stationEvent36.Events.Add(("counters_partial_work_cycles", partial_heating_cycles));
                    // Partial heating cycles likewise go into the partial work-cycles counter.
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkCycles, partial_heating_cycles, stationEvent36);
                    break;
                case (byte)Commands.STATION_PORT_PARTIAL_COUNTERS_SUCTION_CYCLES:
                    if (datos.Length != 5 || !IsPortInRange(port))
                    {
                        return;
                    }
                    var stationEvent37 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port
                    };
                    int partial_suction_cycles = BitConverter.ToInt32(datos, 0);
                    stationEvent37.Events.Add(("counters_partial_suction_cycles", partial_suction_cycles));
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContSuctionCycles, partial_suction_cycles, stationEvent37);
                    break;
                case (byte)Commands.STATION_CONTROL_MODE:
                    if (datos.Length == 0) return;
                    string controlMode = Encoding.UTF8.GetString(datos);
                    string strCont;
                    // Text after the first ':' is used if a colon is present, otherwise the whole
                    // string. "C" in either case means CONTROL, and anything else means MONITOR.
                    if (controlMode.IndexOf(':') >= 0)
                    {
                        // Split takes the text between the first and second colon, so "x:c:y"
                        // gives "c".
                        strCont = controlMode.Split(':')[1].Trim();
                    }
                    else
                    {
                        strCont = controlMode.Trim();
                    }

                    // The comparison is done after upper-casing, so "c" and "C" both select
                    // CONTROL.
                    ControlModeConnection value = strCont.ToUpper() == "C" ? ControlModeConnection.CONTROL : ControlModeConnection.MONITOR;
                    var stationEvent38 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                    };
                    stationEvent38.Events.Add(("control_mode", (value == ControlModeConnection.CONTROL)));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ControlMode, value, stationEvent38);
                    break;
                case (byte)Commands.ROBOT_INFO:
                    if (datos.Length != 7)
                    {
                        return;
                    }

                    var stationEvent39 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                    };
                    // The same seven bytes are read two ways: as raw numbers through datos and as
                    // characters through tempRobot, so each field can be sent either as a binary
                    // value or as an ASCII character.
                    string tempRobot = Encoding.UTF8.GetString(datos);

                    CRobotData.RobotSpeed robot_speed = (CRobotData.RobotSpeed)datos[0];
                    stationEvent39.Events.Add(("robot_speed", (int)robot_speed));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Speed, robot_speed, stationEvent39);
                    // A value 0-9 is used as it is, and anything else is treated as an ASCII
                    // digit: '8' (byte 56) gives 8.
                    ushort robot_dataBits = (datos[1] >= 0 && datos[1] <= 9) ? Convert.ToUInt16(datos[1]) : Convert.ToUInt16(datos[1] - '0');
                    stationEvent39.Events.Clear();
                    stationEvent39.Events.Add(("robot_databits", robot_dataBits));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.DataBits, robot_dataBits, stationEvent39);
                    CRobotData.RobotParity robot_parity = CRobotData.RobotParity.None;

                    // Byte 2 read as a character: E or e gives even parity, O or o gives odd, and
                    // anything else leaves None.
                    switch (tempRobot.Substring(2, 1))
                    {
                        case "E": case "e":
                            robot_parity = CRobotData.RobotParity.Even;
                            break;
                        case "O": case "o":
                            robot_parity = CRobotData.RobotParity.Odd;
                            break;
                    }
                    stationEvent39.Events.Clear();
                    stationEvent39.Events.Add(("robot_parity", (int)robot_parity));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Parity, robot_parity, stationEvent39);

                    // Byte 3 gives two stop bits when it is the number 2 or the character '2', and
                    // one stop bit otherwise.
                    CRobotData.RobotStop robot_stopbits = (datos[3] == 2 || tempRobot.Substring(3, 1) == "2") ? CRobotData.RobotStop.Two : CRobotData.RobotStop.One;
                    stationEvent39.Events.Clear();
                    stationEvent39.Events.Add(("robot_stopbits", (int)robot_stopbits));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.StopBits, robot_stopbits, stationEvent39);

                    // Byte 4 selects RS232C when it is the number 1 or the character '1', and
                    // RS422A otherwise.
                    CRobotData.RobotProtocol robot_protocol = (datos[4] == 1 || tempRobot.Substring(4, 1) == "1") ? CRobotData.RobotProtocol.RS232C : CRobotData.RobotProtocol.RS422A;
                    stationEvent39.Events.Clear();
                    stationEvent39.Events.Add(("robot_protocol", (int)robot_protocol));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Protocol, robot_protocol, stationEvent39);
                    ushort robot_address;
                    // Bytes 5 and 6 form a two-digit address, tens then units; whether both are
                    // read as raw numbers or as ASCII digits depends only on byte 5. Example: raw
                    // 1, 5 and characters '1', '5' both give 15.
                    if (datos[5] >= 0 && datos[5] <= 9 )
                    {
                        robot_address = Convert.ToUInt16(datos[5] * 10);
                        robot_address += Convert.ToUInt16(datos[6]);
                    }
                    else
                    {
                        robot_address = Convert.ToUInt16((datos[5] - '0') * 10);
                        robot_address += Convert.ToUInt16(datos[6] - '0');
                    }
                    stationEvent39.Events.Clear();
                    stationEvent39.Events.Add(("robot_address", robot_address));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Address, robot_address, stationEvent39);

                    break;
                case (byte)Commands.ROBOT_ENABLE_DISABLE:
                    if (datos.Length != 1)
                    {
                        return;
                    }
                    var stationEvent40 = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                    };
                    string tempRobot2 = Encoding.UTF8.GetString(datos);
                    OnOff robot_status = OnOff._OFF;
                    // Only the single character C or c enables the robot setting; every other byte
                    // turns it off.
                    if (tempRobot2 == "C" || tempRobot2 == "c")
                    {
                        robot_status = OnOff._ON;
                    }
                    stationEvent40.Events.Add(("robot_status", (robot_status == OnOff._ON)));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Status, robot_status, stationEvent40);

                    break;

            }
            // Command bytes without a case fall through the switch and leave all state unchanged.
            return;
        }
    }
}
