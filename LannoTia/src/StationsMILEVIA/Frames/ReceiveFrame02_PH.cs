/*
 * Decodes reply and unsolicited frames from a station that speaks protocol V2 with the PH model
 * frames, and writes the decoded values into the shared station and port data objects.
 * ProcessMessageResponse first drops frames from a source address that IsValidSourceAddress
 * rejects. It then matches the frame's stream number against the messages sent through the station
 * communication object. A match removes that pending message and may supply the port and external
 * thermocouple index from its one-byte payload; unmatched frames go on only for a few unsolicited
 * commands. A switch on the command byte then checks each payload's length, converts its fields
 * and stores them, mostly through SetValueFromStation.SetValueAndNotify with a topic path built
 * from the station UUID. Continuous-mode frames are instead packed into a ContinuousModeData and
 * queued on the trace list.
 */
using DataMILEVIA;
using StationsMILEVIA.Station;
using EvsaTix.General;
using EvsaTix.Station;
using EvsaTix.Units;
using LannoTia.Modules.CommunicationMILEVIA.Messages;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using System;
using System.Linq;
using System.Text;

namespace StationsMILEVIA.Frames
{
    /// <summary>
    /// Receiver frame class for stations CD, DDE, T210, PH Model.
    /// These are the MILEVIA stations that supports the Protocol V2 + PH Model frames
    /// </summary>
    internal class ReceiveFrame02_PH : ReceiveFrame
    {
        /// <summary>
        /// Constructor for station type CD, DDE, T210, PH
        /// </summary>
        internal ReceiveFrame02_PH(EvsaTix.Station.StationData stationData,
            EvsaTix.Station.PortData[] portData,
            ContinuousModeQueueListStation traceList,
            Station_Com station_Com, byte stationNumDevice)
            : base(stationData, portData, traceList, station_Com, stationNumDevice)
        {
            
        }

        /// <summary>
        /// Handles one frame given its stream number, payload bytes, command byte and source
        /// address. It returns nothing; its only effects are changes to _stationData and _portData,
        /// raised events, and data added to _traceList.
        /// </summary>
        protected override void ProcessMessageResponse(uint numstream, byte[] datos, byte command, byte origen)
        {
            // Frames from an address this station does not accept are dropped before any pending
            // message is consumed.
            if (!IsValidSourceAddress(origen))
                return;

            // port and tc stay 0 unless a matched request carried a one-byte payload.
            int port = 0;
            // slot is never reassigned in this method, so every slot-indexed setting below reads
            // or writes ToolSettings[0].
            int slot = 0;
            int tc = 0;
            StationMessage message;

            // A reply is tied to its request by the stream number; a match means this frame
            // answers something this side sent earlier.
            if (_station_Com.TryReadMessageSent(numstream, out message))
            {
                // The pending entry is removed as soon as it is matched, so a later frame with the
                // same stream number is treated as unsolicited.
                _station_Com.DeleteMessageSent(numstream);
                // A request whose payload is a single byte sets both the port and the thermocouple
                // index; for example, a request with Data = {2} makes port-indexed cases use
                // _portData[2] and TC-indexed cases use ExternalTC[2].
                if (message.Data.Length == 1)
                {
                    port = message.Data[0];
                    tc = message.Data[0];
                }
                //We only attend the incoming frame depending on the message sent.
            }
            else if (command != 0x00 && command != 33 && command != 128 && 
                 command != 129 && command != 130 && command != 21)
                 //incoming new frame, that comes from:
                 // Ack, typeDevice, continuous mode status, continuous mode frame, and NACK
                return;

            // From here on the frame either answered a pending request or is one of the
            // unsolicited commands 0x00, 0x15, 0x21, 0x80, 0x81 or 0x82 (decimal 0, 21, 33, 128,
            // 129, 130); any other unsolicited command has already returned.
            switch (command)
            {
                // A plain acknowledgement changes no state.
                case 0x00://Ack
                    break;

                case 0x06: //EndedTransaction
                    // The stream number is passed on so subscribers can tell which transaction
                    // finished.
                    EndedTransactionEvent?.Invoke(numstream);
                    break;

                case 0x15: //NACK
                    // The rejected transaction is identified to subscribers by its stream number.
                    NACKTransactionEvent?.Invoke(numstream);
                    break;

                // Recognised commands with an empty case change nothing, just like the default
                // branch.
                case 0x16:
                    break;

                case 0x04://ToolStatus
                    break;

                case 0x1E://UID
                    // The whole payload is handed to ClsStationUID. The resulting UID becomes the
                    // station UUID that every later topic path in this method includes.
                    ClsStationUID stationID = new ClsStationUID(datos);
                    _stationData.Info.UUID = stationID.UID;
                    break;

                case 0x1F://SlotTypes
                case 0x20://SlotUIDs
                    break;

                case 0x21://TypeDevice
                    // The payload is UTF-8 text with colon-separated fields: protocol, model
                    // block, software, hardware. For example "X:M_T_5:S:H" yields protocol X,
                    // model M, type T, version 5, software S and hardware H.
                    string[] typeDevice = System.Text.Encoding.UTF8.GetString(datos).Split(':');

                    // A reply with fewer than four fields is ignored as a whole; extra fields
                    // beyond the fourth are not read.
                    if (typeDevice.Length < 4)
                        break;

                    string protocol = typeDevice[0];
                    // The model block is split on '_'; a missing second part leaves type empty.
                    string[] typeModel = typeDevice[1].Split('_');
                    string model = typeModel[0];
                    string type = "";
                    if (typeModel.Length > 1)
                    {
                        type = typeModel[1];
                    }
                    int version = -1;
                    // A missing or non-numeric third part keeps version at -1.
                    if (typeModel.Length > 2 && int.TryParse(typeModel[2], out int vernum))
                    {
                        version = vernum;
                    }

                    string software = typeDevice[2];
                    string hardware = typeDevice[3];

                     // The parsed values are stored only when the frame came from this station's
                     // own device number; other accepted addresses are parsed and then discarded.
                     if (origen == _StationNumDevice)
                    {
                        _stationData.Info.Protocol = protocol;
                        _stationData.Info.Model = model;
                        _stationData.Info.ModelType = type;
                        _stationData.Info.ModelVersion = version;
                        _stationData.Info.Version_Software = software;
                        _stationData.Info.Version_Hardware = hardware;
                    }
                    break;

                case 0x22://ClearingFlash
                    // The flash-programming replies raise parameterless events, and their payloads
                    // are not read.
                    ClearingFlashFinishedEvent?.Invoke();
                    break;

                case 0x23://AddressMemoryFlash
                    AddressMemoryFlashFinishedEvent?.Invoke();
                    break;

                case 0x24://DataMemoryFlash
                    DataMemoryFlashFinishedEvent?.Invoke();
                    break;
                case 0x25: //EndProgFlash
                    EndProgFinishedEvent?.Invoke();
                    break;

                case 0x30://UpdateToolStatus
                    // The payload must be exactly 17 bytes. Byte 0 is the tool error, bytes 1-8
                    // are four 16-bit TC temperatures, bytes 9-10 are power, bytes 11-14 are time
                    // to stop and byte 15 holds the status bits; byte 16 is not read.
                    if (datos.Length != 17)
                        break;

                    // The raw error byte is translated through the station type, so the same byte
                    // can map to different errors on different station types.
                    CToolError.ToolError toolError = CToolError.GetToolErrorFromInternal(datos[0], _stationData.Info.StationType);
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.ToolError, 
                        toolError, $"station/{_stationData.Info.UUID}/port/{port}/status/toolerror/{toolError}");

                    // The four external TC temperatures are station-wide and are written directly,
                    // with no notification. BitConverter reads each 16-bit field in host byte
                    // order.
                    _stationData.Status.ExternalTC[0].TC_Temp.UTI = (int)BitConverter.ToUInt16(datos, 1);
                    _stationData.Status.ExternalTC[1].TC_Temp.UTI = (int)BitConverter.ToUInt16(datos, 3);
                    _stationData.Status.ExternalTC[2].TC_Temp.UTI = (int)BitConverter.ToUInt16(datos, 5);
                    _stationData.Status.ExternalTC[3].TC_Temp.UTI = (int)BitConverter.ToUInt16(datos, 7);

                    // Power and time to stop are also stored without notification, unlike the
                    // error and status bits.
                    _portData[port].ToolStatus.Power_x_Mil = BitConverter.ToUInt16(datos, 9);
                    _portData[port].ToolStatus.TimeToStop = BitConverter.ToInt32(datos, 11);

                    // Bit 0 is heater, bit 1 zone B, bit 2 zone A, bit 3 internal fan, bit 4 pedal
                    // connected and bit 5 pedal status; bits 6 and 7 are not read. For example,
                    // 0x05 sets bits 0 and 2, so heater and zone A get 1 and the other four get 0
                    // before the cast to OnOff.
                    byte statusByte = datos[15];

                    OnOff heaterStatus_OnOff = (OnOff)(statusByte & 0x01);
                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[port].ToolStatus.HeaterStatus_OnOff, heaterStatus_OnOff,
                        $"station/{_stationData.Info.UUID}/port/{port}/status/heater/{heaterStatus_OnOff}");

                    OnOff zoneB_OnOff = (OnOff)((statusByte >> 1) & 0x01);
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.ZoneB_OnOff, zoneB_OnOff,
                        $"station/{_stationData.Info.UUID}/port/{port}/status/zoneb/{zoneB_OnOff}");

                    OnOff zoneA_OnOff = (OnOff)((statusByte >> 2) & 0x01);
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.ZoneA_OnOff, zoneA_OnOff,
                        $"station/{_stationData.Info.UUID}/port/{port}/status/zonea/{zoneA_OnOff}");

                    OnOff internalFan_OnOff = (OnOff)((statusByte >> 3) & 0x01);
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.InternalFan_OnOff, internalFan_OnOff,
                        $"station/{_stationData.Info.UUID}/port/{port}/status/internalfan/{internalFan_OnOff}");

                    OnOff pedalConnected_OnOff = (OnOff)((statusByte >> 4) & 0x01);
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.PedalConnected_OnOff, pedalConnected_OnOff,
                        $"station/{_stationData.Info.UUID}/port/{port}/status/pedalconnected/{pedalConnected_OnOff}");

                    OnOff pedalStatus_OnOff = (OnOff)((statusByte >> 5) & 0x01);
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.PedalStatus_OnOff, pedalStatus_OnOff,
                        $"station/{_stationData.Info.UUID}/port/{port}/status/pedalstatus/{pedalStatus_OnOff}");

                    break;

                case 0x33://PortWorkMode
                    if (datos.Length != 2)
                        break;

                    // The first of the two required bytes is the work mode; the second is not
                    // read.
                    PortWorkMode_PH workMode = (PortWorkMode_PH)datos[0];
                    // Because slot is never changed, the work mode lands in ToolSettings[0] of the
                    // port.
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[slot].WorkMode, workMode,
                        $"station/{_stationData.Info.UUID}/port/{port}/settings/{slot}/tool/workmode/{workMode}");
                    break;

                case 0x34:
                    break;

                case 0x35://SetHeater
                    if (datos.Length != 2)
                        break;

                    // This writes the same HeaterStatus_OnOff field that bit 0 of the tool status
                    // frame updates, with the same topic path.
                    OnOff heater_OnOff = (OnOff)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.HeaterStatus_OnOff, heater_OnOff,
                        $"station/{_stationData.Info.UUID}/port/{port}/status/heater/{heater_OnOff}");
                    break;

                case 0x36:
                    break;

                case 0x39://ToolExternalTCMode
                    if (datos.Length != 2)
                        break;

                    // tc comes from the matched request's payload, or stays 0 if there was none.
                    ToolExternalTCMode tcExtMode = (ToolExternalTCMode)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ExternalTC[tc].Mode, tcExtMode,
                        $"station/{_stationData.Info.UUID}/status/externaltc/{tc}/mode/{tcExtMode}");
                    break;

                case 0x3a: //ToolExternalTemp
                    break;

                case 0x44://ToolTimeToStop
                    // Five bytes are required, but only the 32-bit value in bytes 0-3 is read, and
                    // it goes to slot 0.
                    if (datos.Length != 5)
                        break;

                    _portData[port].ToolSettings[slot].TimeToStop = BitConverter.ToInt32(datos, 0);
                    break;

                case 0x45://ToolMemoryFlashError

                    break;
                case 0x50://SetSelectedTemperature
                    // The payload is a 16-bit temperature in bytes 0-1 followed by the TC index in
                    // byte 2.
                    if (datos.Length != 3)
                        break;

                    // A TC index past the end of ExternalTC is ignored, so no out-of-range write
                    // happens here.
                    if (datos[2] >= _stationData.Status.ExternalTC.Count())
                        break;

                    // Here the TC index comes from the frame itself and overrides any index taken
                    // from the request.
                    tc = datos[2];
                    CTemperature temp = new CTemperature(BitConverter.ToUInt16(datos, 0));
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ExternalTC[tc].SelectedTC_Temp, temp,
                        $"station/{_stationData.Info.UUID}/status/externaltc/{tc}/tempselect/{temp.UTI}");
                    break;

                case 0x51: //GetSelectedTemperature



                    break;
                case 0x52://SetIndicatedPower
                    if (datos.Length != 3)
                        break;

                    // Bytes 0-1 hold the power; the third required byte is not read.
                    ushort indPower = BitConverter.ToUInt16(datos, 0);
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.SelectedPower_x_mil, indPower,
                        $"station/{_stationData.Info.UUID}/port/{port}/status/selectedpower/{indPower}");
                    break;

                case 0x53: //GetIndicatedPower
                    break;

                case 0x58: //MaxTempExceeded
                    if (datos.Length != 1)
                        break;

                    // The single byte is stored as the warning of the TC selected by the request
                    // (index 0 by default).
                    TC_Warning tcWarning = (TC_Warning)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ExternalTC[tc].TC_Warning, tcWarning,
                        $"station/{_stationData.Info.UUID}/status/externaltc/{tc}/warning/{tcWarning}");
                    break;
                case 0x5b://Zone

                    if (datos.Length != 2)
                        break;

                    // Byte 0 is the active zone; the second required byte is not read.
                    Zone_PH selectedZone = (Zone_PH)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.SelectedActiveZone, selectedZone,
                        $"station/{_stationData.Info.UUID}/port/{port}/status/selectedactivezone/{selectedZone}");
                    break;

                case 0x5c://Zone
                    break;

                case 0x5f://SetExtTemperature
                    if (datos.Length != 2)
                        break;


                    // 0xFFFF is mapped to 0 before storing, and the value is written without
                    // notification.
                    int valueTemp = BitConverter.ToUInt16(datos, 0);

                    if (valueTemp == 0xFFFF)
                        valueTemp = 0;

                    _stationData.Status.ExternalTC[tc].TC_Temp.UTI = valueTemp;
                    break;

                case 0x60://EnableRemoteMode
                    if (datos.Length != 1)
                        break;

                    // The single byte is cast straight to OnOff with no range check on its value.
                    OnOff remoteMode = (OnOff)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.RemoteMode, remoteMode, $"station/{_stationData.Info.UUID}/status/remotemode/{remoteMode}");
                    break;

                case 0x61: //RemoteMode

                    break;
                case 0x80://ContinuousModeStatus
                    
                    // The payload is two bytes: byte 0 is the speed and byte 1 is the port mask.
                    if (datos.Length != 2)
                        break;

                    // Only the station's own device number may change the continuous-mode
                    // configuration.
                    if (origen != _StationNumDevice)
                        break;

                    _stationData.Status.ContinuousModeStatus.speed = (CContinuousModeStatus.SpeedContinuousMode)datos[0];
                    // The port flags set here decide how the 0x82 case below splits its payload,
                    // so a status frame must be handled before continuous-mode frames decode
                    // against the right ports.
                    _stationData.Status.ContinuousModeStatus.SetPortsFromByte(datos[1]);
                   
                    break;

                case 0x81:
                    break;

                case 0x82://ContinuousModeFrame
                    // Continuous-mode data from any other device number is dropped.
                    if (origen != _StationNumDevice)
                        break;

                    // The payload is laid out as byte 0 for the sequence, then one 15-byte block
                    // per enabled port.
                    int count = _stationData.Status.ContinuousModeStatus.PortCount();
                    Port[] ports = new Port[count];
                    // The four port flags are gathered in port order so the loop below can compact
                    // them.
                    bool[] internalPorts = new bool[] { _stationData.Status.ContinuousModeStatus.port1, _stationData.Status.ContinuousModeStatus.port2,
                _stationData.Status.ContinuousModeStatus.port3, _stationData.Status.ContinuousModeStatus.port4 };

                    int cont = 0;
                    // Only enabled ports are collected. For example, with port1 and port3 enabled,
                    // ports becomes {(Port)0, (Port)2}, count is 2, and the first block belongs to
                    // Port 0.
                    for (int i = 0; i <= 3; i++)
                    {
                        if (internalPorts[i])
                        {
                            ports[cont] = (Port)i;
                            cont++;
                        }
                    }

                    int oneportBytes = 15;

                    // Nothing is queued unless the frame holds the sequence byte plus at least one
                    // full 15-byte block.
                    if (datos.Length >= 1 + (oneportBytes))
                    {
                        // One entry is created for every enabled port up front, so a port whose
                        // block is cut short still appears with default values.
                        ContinuousModeData data = new ContinuousModeData() { data = new ContinuousModePortData_PH[count] };

                        for (int i = 0; i < count; i++)
                        {
                            data.data[i] = new ContinuousModePortData_PH();
                        }

                        for (int i = 0; i <= count - 1; i++)
                        {
                            ((ContinuousModePortData_PH)data.data[i]).port = ports[i];

                            // Block i starts at 1 + 15*i; for example, the second port (i = 1)
                            // uses bytes 16 to 30.
                            int index = 1 + (i * oneportBytes);

                            // A block that does not fit entirely within the payload is skipped;
                            // its entry keeps only the port set above.
                            if (index + oneportBytes <= datos.Length)
                            {
                                index = 1 + (i * oneportBytes);
                                // Each 16-bit field is assembled with the low byte first. For
                                // example, bytes 0x2C 0x01 give 0x012C = 300 regardless of host
                                // byte order.
                                int tempTCExt = Convert.ToInt32(Convert.ToInt32(datos[index + 1]) << 8 | Convert.ToInt32(datos[index]));

                                // 0xFFFF marks a TC with no reading and is stored as 0.
                                if (tempTCExt == 0xFFFF)
                                    tempTCExt = 0;

                                ((ContinuousModePortData_PH)data.data[i]).externalTC1_Temp = new CTemperature(tempTCExt);

                                // TC2 sits at block offset 2, TC3 at 4 and TC4 at 6.
                                index = 1 + (i * oneportBytes) + 2;
                                tempTCExt = Convert.ToInt32(Convert.ToInt32(datos[index + 1]) << 8 | Convert.ToInt32(datos[index]));

                                if (tempTCExt == 0xFFFF)
                                    tempTCExt = 0;

                                ((ContinuousModePortData_PH)data.data[i]).externalTC2_Temp = new CTemperature(tempTCExt);

                                index = 1 + (i * oneportBytes) + 2 + 2;
                                tempTCExt = Convert.ToInt32(Convert.ToInt32(datos[index + 1]) << 8 | Convert.ToInt32(datos[index]));

                                if (tempTCExt == 0xFFFF)
                                    tempTCExt = 0;

                                ((ContinuousModePortData_PH)data.data[i]).externalTC3_Temp = new CTemperature(tempTCExt);

                                index = 1 + (i * oneportBytes) + 2 + 2 + 2;
                                tempTCExt = Convert.ToInt32(Convert.ToInt32(datos[index + 1]) << 8 | Convert.ToInt32(datos[index]));

                                if (tempTCExt == 0xFFFF)
                                    tempTCExt = 0;

                                ((ContinuousModePortData_PH)data.data[i]).externalTC4_Temp = new CTemperature(tempTCExt);

                                index = 1 + (i * oneportBytes) + 2 + 2 + 2 + 2;
                                // Power at block offset 8 is taken as is, with no 0xFFFF mapping.
                                int power = Convert.ToInt32(Convert.ToInt32(datos[index + 1]) << 8 | Convert.ToInt32(datos[index]));
                                ((ContinuousModePortData_PH)data.data[i]).power = power;

                                index = 1 + (i * oneportBytes) + 2 + 2 + 2 + 2 + 2;
                                // timeToStop is built from block offsets 10 and 11 only.
                                int timeToStop = Convert.ToInt32(Convert.ToInt32(datos[index + 1]) << 8 | Convert.ToInt32(datos[index]));
                                ((ContinuousModePortData_PH)data.data[i]).timeToStop = timeToStop;

                                // The status byte is at block offset 14 and uses the same bit
                                // layout as the 0x30 status byte.
                                index = 1 + (i * oneportBytes) + 2 + 2 + 2 + 2 + 2 + 4;
                                byte byteStatus = datos[index];

                                ((ContinuousModePortData_PH)data.data[i]).HeaterStatus_OnOff = (EvsaTix.General.OnOff)(byteStatus & 0x01);
                                ((ContinuousModePortData_PH)data.data[i]).ZoneB_OnOff = (EvsaTix.General.OnOff)((byteStatus >> 1) & 0x01);
                                ((ContinuousModePortData_PH)data.data[i]).ZoneA_OnOff = (EvsaTix.General.OnOff)((byteStatus >> 2) & 0x01);
                                ((ContinuousModePortData_PH)data.data[i]).InternalFan_OnOff = (EvsaTix.General.OnOff)((byteStatus >> 3) & 0x01);
                                ((ContinuousModePortData_PH)data.data[i]).PedalConnected_OnOff = (EvsaTix.General.OnOff)((byteStatus >> 4) & 0x01);
                                ((ContinuousModePortData_PH)data.data[i]).PedalStatus_OnOff = (EvsaTix.General.OnOff)((byteStatus >> 5) & 0x01);

                            }
                        }

                        // The sequence number in byte 0 is attached after all port entries are
                        // filled.
                        data.sequence = datos[0];
                        // Decoded frames go to the trace list rather than into _stationData or
                        // _portData.
                        _traceList.AddData(data);
                    }

                    break;

                case 0x90://ProfileData
                    // Byte 0 is the point count, followed by 4 bytes per point: a 16-bit time and
                    // then a 16-bit value.
                    if (datos.Length == 0)
                        break;

                    int profileNumPoints = datos[0];

                    // The count must equal (length - 1) / 4 using integer division. A 9-byte
                    // payload needs a count of 2; a 10-byte payload also gives 2, and its last
                    // byte is ignored.
                    if (profileNumPoints != (datos.Length - 1) / 4)
                        break;

                    // The stored profile is replaced only after the count check passes, so a
                    // rejected frame leaves the old points untouched.
                    _stationData.Settings.Profile_PH.Clear();
                    for (int i = 0; i < profileNumPoints; i++)
                    {
                        CProfileDataPoint_PH item = new CProfileDataPoint_PH()
                        {
                            time = BitConverter.ToInt16(datos, 1 + i * 4),
                            value = BitConverter.ToInt16(datos, 1 + i * 4 + 2)
                        };

                        _stationData.Settings.Profile_PH.Add(item);
                    }
                    break;

                case 0x91:
                    break;

                case 0x92://SetProfileGeneralSetting
                    if (datos.Length != 3)
                        break;

                    // Byte 0 is not read; byte 1 is the consignment and byte 2 the TC regulation.
                    Consignment consigment = (Consignment)datos[1];
                    byte tc_Regulation = datos[2];

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Profile_Consignment, consigment,
                        $"station/{_stationData.Info.UUID}/settings/profile/consigment/{consigment}");

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Profile_TCRegulation, tc_Regulation,
                        $"station/{_stationData.Info.UUID}/settings/profile/tcregulation/{tc_Regulation}");

                    break;

                case 0x93:
                    break;

                case 0x94://GetProfileTeachSetting
                    // The layout is bytes 0-1 for the interval, bytes 2-3 for the point count,
                    // then 2 bytes per point.
                    if (datos.Length < 4)
                        break;

                    int numPoints = BitConverter.ToInt16(datos, 2);

                    // A negative count, or more points than the payload holds, rejects the frame.
                    // A 10-byte payload allows at most (10 - 4) / 2 = 3 points.
                    if (numPoints < 0 || numPoints > (datos.Length - 4) / 2)
                        break;

                    // The interval is stored without notification, and only once the count has
                    // passed validation.
                    _stationData.Settings.ProfileTeach_Interval = BitConverter.ToInt16(datos, 0);

                    _stationData.Settings.ProfileTeach.Clear();
                    for (int i = 0; i < numPoints; i++)
                    {
                        // Teach points carry only a value; time keeps its default.
                        CProfileDataPoint_PH item = new CProfileDataPoint_PH()
                        {
                            value = BitConverter.ToInt16(datos, 4 + i * 2)
                        };
                        _stationData.Settings.ProfileTeach.Add(item);
                    }
                  
                    break;

                case 0x95:
                    break;

                case 0xa2://SetMaxMinPower
                    if (datos.Length != 4)
                        break;

                    // Both limits are signed 16-bit values, maximum first.
                    short maxPower = BitConverter.ToInt16(datos, 0);
                    short minPower = BitConverter.ToInt16(datos, 2);

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MaxPower, maxPower,
                        $"station/{_stationData.Info.UUID}/settings/maxpower/{maxPower}");

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MinPower, minPower,
                        $"station/{_stationData.Info.UUID}/settings/minpower/{minPower}");

                    break;

                case 0xa3:
                    break;

                case 0xa6://SetLimitTemperaturesation
                    if (datos.Length != 4)
                        break;

                    // The maximum temperature is in bytes 0-1 and the minimum in bytes 2-3, both
                    // raw 16-bit values wrapped in CTemperature.
                    CTemperature maxTemp = new CTemperature(BitConverter.ToUInt16(datos, 0));
                    CTemperature minTemp = new CTemperature(BitConverter.ToUInt16(datos, 2));

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MaxTemp, maxTemp,
                        $"station/{_stationData.Info.UUID}/settings/maxtemp/{maxTemp.UTI}");

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MinTemp, minTemp,
                        $"station/{_stationData.Info.UUID}/settings/mintemp/{minTemp.UTI}");

                    break;

                case 0xa7:
                    break;

                case 0xa8://SetPINEnabled
                    if (datos.Length != 1)
                        break;

                    // The single byte is cast to OnOff unchecked.
                    OnOff pinOnOff = (OnOff)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PINEnabled, pinOnOff,
                        $"station/{_stationData.Info.UUID}/settings/pinenabled/{pinOnOff}");

                    break;

                case 0xa9:
                    break;

                case 0xac://SetPIN
                    if (datos.Length != 4)
                        break;

                    // The four bytes are decoded as UTF-8 text, and the resulting string is also
                    // placed in the topic path.
                    string pin = Encoding.UTF8.GetString(datos);

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PIN, pin, $"station/{_stationData.Info.UUID}/settings/pin/{pin}");
                    break;

                case 0xad:
                    break;

                case 0xae://ClearStationError
                    if (datos.Length != 1)
                        break;

                    StationError stationError = (StationError)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ErrorStation,
                        stationError, $"station/{_stationData.Info.UUID}/status/errorstation/{stationError}");

                    break;

                case 0xb0:
                    break;

                case 0xb1://SetStationName
                    // There is no length check, so an empty payload stores an empty name.
                    string newName = Encoding.UTF8.GetString(datos);

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Name,
                        newName,
                        $"station/{_stationData.Info.UUID}/settings/name/{newName}");

                    break;

                case 0xb2:
                    break;

                case 0xb3://SetBeepEnabled
                    if (datos.Length != 1)
                        break;

                    OnOff beepOnOff = (OnOff)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Beep, beepOnOff,
                        $"station/{_stationData.Info.UUID}/settings/beep/{beepOnOff}");
                    break;

                case 0xb4:
                    break;

                case 0xc0://PortCounter
                    // The payload is a single 32-bit plug-minutes value.
                    if (datos.Length != 4)
                        break;

                    int contPlugMinutes = BitConverter.ToInt32(datos, 0);
                    // Idle minutes are computed from the counters already stored, before the new
                    // plug minutes are written. For example, with stored plug 100, power 30, temp
                    // 20 and profile 10, idle is 40 whatever the new value is.
                    int contIdleMinutes = _portData[port].Counters.ContPlugMinutes - _portData[port].Counters.ContWorkMinutes_Power - _portData[port].Counters.ContWorkMinutes_Temp - _portData[port].Counters.ContWorkMinutes_Profile;

                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContPlugMinutes, contPlugMinutes,
                        $"station/{_stationData.Info.UUID}/port/{port}/counters/plugminutes/{contPlugMinutes}");
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContIdleMinutes, contIdleMinutes,
                        $"station/{_stationData.Info.UUID}/port/{port}/counters/idleminutes/{contIdleMinutes}");
                    break;

                case 0xc1://PortWorkMinutes
                    break;

                case 0xc2://PortCounterHH
                    // The payload is three 32-bit work-minute counters: power, temperature,
                    // profile.
                    if (datos.Length != 12)
                        break;

                    int workPowerMinutes = BitConverter.ToInt32(datos, 0);
                    int workTempMinutes = BitConverter.ToInt32(datos, 4);
                    int profileMinutes = BitConverter.ToInt32(datos, 8);
                    // As in 0xC0, idle minutes use the stored values from before this frame's
                    // three work-minute values are written.
                    contIdleMinutes = _portData[port].Counters.ContPlugMinutes - _portData[port].Counters.ContWorkMinutes_Power - _portData[port].Counters.ContWorkMinutes_Temp - _portData[port].Counters.ContWorkMinutes_Profile;

                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkMinutes_Power, workPowerMinutes,
                        $"station/{_stationData.Info.UUID}/port/{port}/counters/workpowerminutes/{workPowerMinutes}");
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkMinutes_Temp, workTempMinutes,
                        $"station/{_stationData.Info.UUID}/port/{port}/counters/worktempminutes/{workTempMinutes}");
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkMinutes_Profile, profileMinutes,
                        $"station/{_stationData.Info.UUID}/port/{port}/counters/workprofileminutes/{profileMinutes}");
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContIdleMinutes, contIdleMinutes,
                        $"station/{_stationData.Info.UUID}/port/{port}/counters/idleminutes/{contIdleMinutes}");
                    break;

                case 0xc3:
                    break;

                case 0xc7://PortCyclesHH
                    // The payload is three 32-bit cycle counters in the order power, temperature,
                    // profile; no idle value is derived from them.
                    if (datos.Length != 12)
                        break;

                    int hhCounterToolCyclePower = BitConverter.ToInt32(datos, 0);
                    int hhCounterToolCycletemperature = BitConverter.ToInt32(datos, 4);
                    int hhCounterToolCycleProfile = BitConverter.ToInt32(datos, 8);

                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkCycles_Power, hhCounterToolCyclePower,
                        $"station/{_stationData.Info.UUID}/port/{port}/counters/workpowercycles/{hhCounterToolCyclePower}");
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkCycles_Temp, hhCounterToolCycletemperature,
                        $"station/{_stationData.Info.UUID}/port/{port}/counters/worktempcycles/{hhCounterToolCycletemperature}");
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkCycles_Profile, hhCounterToolCycleProfile,
                        $"station/{_stationData.Info.UUID}/port/{port}/counters/workprofilecycles/{hhCounterToolCycleProfile}");
                    break;

                case 0xc8:
                    break;

                case 0xd0://PartialCounter
                    // This is the partial-counter version of 0xC0 and writes to PartialCounters
                    // instead of Counters.
                    if (datos.Length != 4)
                        break;

                    int contWorkPartialMinutes = BitConverter.ToInt32(datos, 0);
                    // The idle value is again based on the partial counters as they stood before
                    // this frame.
                    int contIdlePartialMinutes = _portData[port].PartialCounters.ContPlugMinutes - _portData[port].PartialCounters.ContWorkMinutes_Power - _portData[port].PartialCounters.ContWorkMinutes_Temp - _portData[port].PartialCounters.ContWorkMinutes_Profile;

                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContPlugMinutes, contWorkPartialMinutes,
                        $"station/{_stationData.Info.UUID}/port/{port}/counterspartial/plugminutes/{contWorkPartialMinutes}");
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContIdleMinutes, contIdlePartialMinutes,
                        $"station/{_stationData.Info.UUID}/port/{port}/counterspartial/idleminutes/{contIdlePartialMinutes}");
                    break;

                case 0xd1://PortPartialWorkMinutes
                    break;

                case 0xd2://PortPartialCounterHH

                    if (datos.Length != 12)
                        break;

                    int workPowerPartialMinutes = BitConverter.ToInt32(datos, 0);
                    int workTempPartialMinutes = BitConverter.ToInt32(datos, 4);
                    int profilePartialMinutes = BitConverter.ToInt32(datos, 8);
                    // The previous partial values are used here, because the new work minutes are
                    // written only after this line.
                    contIdlePartialMinutes = _portData[port].PartialCounters.ContPlugMinutes - _portData[port].PartialCounters.ContWorkMinutes_Power - _portData[port].PartialCounters.ContWorkMinutes_Temp - _portData[port].PartialCounters.ContWorkMinutes_Profile;

                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkMinutes_Power, workPowerPartialMinutes,
                        $"station/{_stationData.Info.UUID}/port/{port}/counterspartial/workpowerminutes/{workPowerPartialMinutes}");
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkMinutes_Temp, workTempPartialMinutes,
                        $"station/{_stationData.Info.UUID}/port/{port}/counterspartial/worktempminutes/{workTempPartialMinutes}");
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkMinutes_Profile, profilePartialMinutes,
                        $"station/{_stationData.Info.UUID}/port/{port}/counterspartial/workprofileminutes/{profilePartialMinutes}");
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContIdleMinutes, contIdlePartialMinutes,
                        $"station/{_stationData.Info.UUID}/port/{port}/counterspartial/idleminutes/{contIdlePartialMinutes}");
                    break;

                case 0xd3:
                    break;

                case 0xd7://PortPartialCyclesHH

                    if (datos.Length != 12)
                        break;

                    // Partial cycle counters share the 0xC7 layout and go to PartialCounters.
                    int hhCounterPartialToolCyclePower = BitConverter.ToInt32(datos, 0);
                    int hhCounterPartialToolCycletemperature = BitConverter.ToInt32(datos, 4);
                    int hhCounterPartialToolCycleProfile = BitConverter.ToInt32(datos, 8);

                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkCycles_Power, hhCounterPartialToolCyclePower,
                    $"station/{_stationData.Info.UUID}/port/{port}/counterspartial/workpowercycles/{hhCounterPartialToolCyclePower}");
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkCycles_Temp, hhCounterPartialToolCycletemperature,
                        $"station/{_stationData.Info.UUID}/port/{port}/counterspartial/worktempcycles/{hhCounterPartialToolCycletemperature}");
                    SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkCycles_Profile, hhCounterPartialToolCycleProfile,
                        $"station/{_stationData.Info.UUID}/port/{port}/counterspartial/workprofilecycles/{hhCounterPartialToolCycleProfile}");
                    break;

                case 0xd8:
                    break;

                case 0xe0:

                    // An empty payload leaves the control mode unchanged.
                    if (datos.Length == 0)
                        break;

                    // When a colon is present, only the text after the first colon is compared.
                    string dataConnection = Encoding.UTF8.GetString(datos);

                    string substr;
                    if (dataConnection.IndexOf(':') >= 0)
                    {
                        // Has ":" -> caso como "F:O/A" o "F:F/A"
                        substr = dataConnection.Split(':')[1].Trim();
                    }
                    else
                    {
                        // No hay ":" -> caso como "F" o "C"
                        substr = dataConnection.Trim();
                    }

                    // Comparar correctamente (siempre en uppercase por seguridad)
                    ControlModeConnection mode = substr.ToUpper() == "C"
                        ? ControlModeConnection.RemoteStation
                        : ControlModeConnection.FrontPanel;

                    // Unlike the other topics, this path carries the mode's integer value instead
                    // of its name.
                    SetValueFromStation.SetValueAndNotify(
                        ref _stationData.Status.ControlMode,
                        mode,
                        $"station/{_stationData.Info.UUID}/status/controlmode/{(int)mode}"
                    );

                    break;
                case 0xe1:
                    break;
                case 0xF0://RobotConfig
                    // The robot configuration needs exactly 7 bytes. Most fields are accepted
                    // either as a raw number or as an ASCII character.
                    if (datos.Length != 7)
                        break;

                    // The same bytes are also decoded as text so the parity, stop-bit and protocol
                    // fields can be compared as characters.
                    string modeComunication = Encoding.UTF8.GetString(datos);

                    CRobotData.RobotSpeed robotSpeed = (CRobotData.RobotSpeed)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Speed, robotSpeed, $"station/{_stationData.Info.UUID}/settings/robot/speed/{robotSpeed}");

                    // A byte from 0 to 9 is taken as is, and any other byte has 0x30 subtracted,
                    // so ASCII '8' (0x38) gives 8.
                    ushort robotDataBits = datos[1] >= 0x00 && datos[1] <= 0x09 ? Convert.ToUInt16(datos[1]) : Convert.ToUInt16(datos[1] - 0x30);

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.DataBits, robotDataBits, $"station/{_stationData.Info.UUID}/settings/robot/databits/{robotDataBits}");

                    CRobotData.RobotParity robotparity = CRobotData.RobotParity.None;
                    // The parity character sits at index 2; anything other than E, e, O or o
                    // leaves parity as None.
                    string parity = modeComunication.Substring(2, 1);
                    switch (parity)
                    {
                        case "E":
                        case "e":
                            robotparity = CRobotData.RobotParity.Even;
                            break;
                        case "O":
                        case "o":
                            robotparity = CRobotData.RobotParity.Odd;
                            break;
                    }
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Parity, robotparity, $"station/{_stationData.Info.UUID}/settings/robot/parity/{robotparity}");

                    // Two stop bits are chosen for a raw byte 2 or the character '2'; any other
                    // value gives one stop bit.
                    CRobotData.RobotStop robotStopbits = datos[3] == 0x02 || modeComunication.Substring(3,1) == "2" ? CRobotData.RobotStop.two_bits : CRobotData.RobotStop.one_bit;

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.StopBits, robotStopbits, $"station/{_stationData.Info.UUID}/settings/robot/stopbits/{robotStopbits}");

                    // The protocol is MILEVIA for a raw 1 or the character '1', and Kosmos for
                    // anything else.
                    CRobotData.RobotProtocol robotprotocol = datos[4] == 0x01 || modeComunication.Substring(4, 1) == "1" ? CRobotData.RobotProtocol.MILEVIA : CRobotData.RobotProtocol.Kosmos;
                    // The protocol setting is stored and notified like the other robot settings.
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Protocol, robotprotocol, $"station/{_stationData.Info.UUID}/settings/robot/protocol/{robotprotocol}");

                    ushort robotAddress;
                    // The address is two decimal digits in bytes 5 and 6, and the raw-or-ASCII
                    // choice depends on byte 5 alone. For example, raw 0x01 0x05 and ASCII '1' '5'
                    // both give 15.
                    if (datos[5] >= 0x00 && datos[5] <= 0x09)
                    {
                        robotAddress = Convert.ToUInt16(datos[5] * 10);
                        robotAddress += Convert.ToUInt16(datos[6]);
                    }
                    else
                    {
                        robotAddress = Convert.ToUInt16((datos[5] - 0x30) * 10);
                        robotAddress += Convert.ToUInt16(datos[6] - 0x30);
                    }

                    // The combined two-digit address is stored and notified.
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Address, robotAddress, $"station/{_stationData.Info.UUID}/settings/robot/address/{robotAddress}");

                    break;

                case 0xF1://SetRobotMode
                    break;

                case 0xF2://GetRobotEMEStatus
                    if (datos.Length != 1)
                        break;

                    // One byte is decoded as text; only 'C' or 'c' turns the status On, and
                    // anything else leaves it Off.
                    string emerge = Encoding.UTF8.GetString(datos);

                    OnOff emergeStatus = OnOff.Off;
                    if (emerge != null)
	                {
                        if (emerge == "C" || emerge == "c")
                            emergeStatus = OnOff.On;
	                }

                    // The emergency status is kept in the robot settings rather than in the
                    // station status.
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Status, emergeStatus, $"station/{_stationData.Info.UUID}/settings/robot/status/{emergeStatus}");
                    break;
                // Unknown commands change nothing.
                default:
                    break;
            }

        }
    }
}
