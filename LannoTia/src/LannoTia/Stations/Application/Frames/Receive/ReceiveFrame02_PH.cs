/*
 * Decodes frames received from a station and writes their contents into the station, port and
 * external-thermocouple objects passed in at construction. ProcessMessage selects a branch by the
 * command byte. Most branches check the payload length and the port or channel index, decode the
 * fields with BitConverter or by hand, and store each value through
 * SetValueFromStation.SetValueAndNotify. Each such value goes with a StationEvent naming the
 * station UUID, the port or thermocouple, and one named entry. Some commands instead raise the
 * class's handshake, transaction and flash events, and continuous-mode logs are built into
 * ContinuousModeData and queued on the trace list.
 */
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Thermocouple;
using LannoTia.Stations.Domain.Frames;
using System;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Profiles;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Application.Uuid;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using static LannoTia.Stations.Domain.Station.CRobotData;

namespace LannoTia.Stations.Application.Frames.Receive
{
    /// <summary>
    /// Declares no fields of its own. The station, port, thermocouple and trace objects it updates,
    /// and the device number it compares origins with, are reached through inherited members. It
    /// specialises ReceiveFrame through three overrides: port and tool extraction, the
    /// MessageWithoutRequest command set, and payload handling.
    /// </summary>
    internal class ReceiveFrame02_PH : ReceiveFrame
    {

        /// <summary>
        /// Passes every argument straight to the base constructor and adds no setup of its own.
        /// </summary>
        internal ReceiveFrame02_PH(StationData stationData, ExternalTC[] externalTcData, PortData[] portData, LannoTia.Stations.Application.ContinuousMode.ContinuousModeQueues traceList, StationCom station_Com, byte stationNumDevice) : base(stationData, externalTcData, portData, traceList, station_Com, stationNumDevice)
        {

        }


        /// <summary>
        /// Port and channel both come from the same single data byte, so a frame whose only data
        /// byte is 2 yields (2, 2). Any other data length, including empty, yields (0, 0). The
        /// results are therefore never negative and never above 255.
        /// </summary>
        protected override (int, int) GetPortAndTool(StationFrame messageInt)
        {
            int port = 0; int channel = 0;
            if (messageInt.Data.Length == 1)
            {
                port = messageInt.Data[0];
                channel = messageInt.Data[0];
            }

            return new(port, channel);
        }

        /// <summary>
        /// Returns true for exactly six command bytes, 0x00, 0x15, 0x21, 0x80, 0x81 and 0x82, and
        /// false for every other value. Some of these sit in case labels and the others in the
        /// default branch, so a command added to the set can go in either place.
        /// </summary>
        protected override bool MessageWithoutRequest(byte command)
        {

            switch (command)
            {
                case 0x00:
                    {

                        return (true);
                    }
                case 0x15:
                    {
                        return (true);
                    }

                case 0x82:
                    {
                        return (true);
                    }

                default:
                    {
                        // These three are tested inside the default branch rather than given their
                        // own case labels; the result is the same as separate cases returning
                        // true.
                        if (command == 0x80 ||
                           command == 0x81 ||
                           command == 0x21)
                            return (true);
                        break;
                    }
            }

            return (false);
        }

        /// <summary>
        /// The if/else chain runs exactly one branch per call. Branches that index a port or
        /// thermocouple first check the payload length and the index, and they return silently on a
        /// mismatch, leaving stored data untouched and raising no event. numstream is used only by
        /// the 0x06 and 0x15 transaction events. origen is used only where it is compared with
        /// _StationNumDevice.
        /// </summary>
        protected override void ProcessMessage(uint numstream, byte[] datos, byte command,  byte origen, int port, int channel)
        {
            // Commands 0x00, 0x06 and 0x15 read no payload. They only raise events, and 0x06 and
            // 0x15 pass numstream along with the event.
            if (command == 0x00)
            {
                HandshakeEvent?.Invoke();
            }
            else if (command == 0x04)
            {
            }
            else if (command == 0x06)
            {
                EndedTransactionEvent?.Invoke(numstream);
            }
            else if (command == 0x15)
            {
                NACKTransactionEvent?.Invoke(numstream);
            }

            else if (command == 0x16)
            {
            }

            else if (command == 0x1E)
            {
                // The UUID is built from the whole payload with no length check here, and whatever
                // UuidGenerator derives replaces the station's UUID. Every StationEvent built
                // later reads Info.UUID as its StationId, so events decoded before this frame
                // carry the earlier value.
                UuidGenerator uuid = new UuidGenerator(datos);

                this._stationData.Info.UUID = uuid.UID;

            }
            else if (command == 0x1F)
            {
            }
            else if (command == 0x20)
            {
            }
            else if (command == 0x21)
            {
                //Version de firmwarw
                string[] values = System.Text.Encoding.UTF8.GetString(datos).Split(':');
                // Fewer than four colon-separated fields ends processing with nothing changed, and
                // fields after the fourth are ignored. For example, "P:M_T_3:S1:H2" gives protocol
                // P, model M, type T, version 3, software S1 and hardware H2.
                if (values.Length < 4)
                    return;
                // The second field is split again on underscores. Only the first part is certain
                // to exist, because String.Split always returns at least one element.
                string[] values_model = values[1].Split('_');
                string protocol = values[0];
                string model = values_model[0];
                string type_model = "";
                if (values_model.Length > 1)
                    type_model = values_model[1];
                // The version stays -1 when the third underscore part is missing or is not an
                // integer, so both "M_T" and "M_T_x" give -1. The type stays empty when there is
                // no second part.
                int version_model = -1;
                if (values_model.Length > 2)
                {
                    if ( int.TryParse(values_model[2], out int vm))
                        version_model = vm;
                }

                string soft = values[2], hard = values[3];

                // The string is parsed for any origin, but the results are stored only when the
                // frame came from this station's own device number. They are assigned directly,
                // with no StationEvent notification.
                if (origen == this._StationNumDevice)
                {
                    this._stationData.Info.Protocol = protocol;
                    this._stationData.Info.Model = model;
                    this._stationData.Info.ModelType = type_model;
                    this._stationData.Info.ModelVersion = version_model;
                    this._stationData.Info.Version_Software = soft;
                    this._stationData.Info.Version_Hardware = hard;
                }
            }

            else  if (command == 0x22)
            {
                // Commands 0x22 to 0x25 only raise their parameterless events; their payloads are
                // not read.
                ClearingFlashFinishedEvent?.Invoke();
            }

            else  if (command == 0x23)
            {
                AddressMemoryFlashFinishedEvent?.Invoke();
            }
            else  if (command == 0x24)
            {
                DataMemoryFlashFinishedEvent?.Invoke();
            }
            else  if (command == 0x25)
            {
                EndProgFinishedEvent?.Invoke();
            }

            else if (command == 0x30)
            {
                //Monitorización foto estado
                if (datos.Length != 17)
                    return;

                // The 17-byte layout is: byte 0 is the tool error code, bytes 1 to 8 the four
                // probe temperatures, bytes 9-10 the power, bytes 11 to 14 the time to stop, and
                // byte 15 a bit register. Byte 16 is not read. Any other length is ignored, as is
                // a port outside the port array.
                if (port < 0 || port >= _portData.Length)
                    return;

                // One StationEvent object serves all seven notifications below. Its Events list is
                // cleared before each later entry is added, so each SetValueAndNotify call is
                // handed a single named entry: the tool error first, then the six flags.
                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };


                // The raw byte is translated by CToolError.GetToolErrorFromInternal using the
                // station type. The stored and reported error is the mapped value, not datos[0]
                // itself, and the event carries its numeric byte form.
                CToolError.ToolError _ToolError = CToolError.GetToolErrorFromInternal(datos[0], _stationData.Info.StationType);
                stationEvent.Events.Add(new("tool_error", (int)(byte)_ToolError));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.ToolError, _ToolError, stationEvent);


                // The four probe temperatures sit at offsets 1, 3, 5 and 7 as UInt16 values in
                // machine byte order. They are written directly, with no change event, to indices
                // 0-3 whatever the port, for as many thermocouples as the model has.
                for (int tc = 0; tc < Math.Min(4, _externalTcData.Length); tc++)
                    _externalTcData[tc].TC_Temp.UTI = BitConverter.ToUInt16(datos, 1 + 2 * tc);




                // Power and the countdown are written straight into the tool status with no event.
                // Both are read with BitConverter, so they follow machine byte order like the
                // temperatures above, and the countdown is a signed Int32 spanning bytes 11 to 14.
                _portData[port].ToolStatus.Power_x_Mil = BitConverter.ToUInt16(datos, 9);
                _portData[port].ToolStatus.TimeToStop = BitConverter.ToInt32(datos, 11);
                // Bits 0 to 5 of this register each hold one flag. Read from low to high, they are
                // heater, zone B, zone A, internal fan, pedal connected and pedal status; bits 6
                // and 7 are not read. For reg 0x25, binary 100101, the heater, zone A and pedal
                // status bits are 1 and the other three are 0.
                byte reg = datos[15];


                // Each flag is masked and shifted down to 0 or 1 before the cast to OnOff. The
                // event reports a bool that is true when the result equals OnOff._ON.
                OnOff _HeaterStatus_OnOff = (OnOff)((byte)(reg & 0x01));
                // Clearing first keeps the tool error entry from being sent again with the heater
                // notification; the same step repeats before each later flag.
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("heater", (_HeaterStatus_OnOff == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.HeaterStatus_OnOff, _HeaterStatus_OnOff, stationEvent);


                OnOff _ZoneB_OnOff = (OnOff)((byte)((reg & 0x02) >> 1));
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("zone_b", (_ZoneB_OnOff == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.ZoneB_OnOff, _ZoneB_OnOff, stationEvent);


                OnOff _ZoneA_OnOff = (OnOff)((byte)((reg & 0x04) >> 2));
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("zone_a", (_ZoneA_OnOff == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.ZoneA_OnOff, _ZoneA_OnOff, stationEvent);


                OnOff _InternalFan_OnOff = (OnOff)((byte)((reg & 0x08) >> 3));
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("internal_fan", (_InternalFan_OnOff == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.InternalFan_OnOff, _InternalFan_OnOff, stationEvent);

                OnOff _PedalConnected_OnOff = (OnOff)((byte)((reg & 0x10) >> 4));
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("pedal_connected", (_PedalConnected_OnOff == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.PedalConnected_OnOff, _PedalConnected_OnOff, stationEvent);


                OnOff _PedalStatus_OnOff = (OnOff)((byte)((reg & 0x20) >> 5));
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("pedal_status", (_PedalStatus_OnOff == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.PedalStatus_OnOff, _PedalStatus_OnOff, stationEvent);

            }
            else if (command == 0x33)
            {
                // Two bytes are required, but only byte 0 is read. It is cast to PortWorkMode_PH
                // without a range check, so an unknown byte is stored as an unnamed enum value.
                if (datos.Length != 2)
                    return;

                if (port < 0 || port >= _portData.Length)
                    return;

                //Modo productivo, servicio, parado
                PortWorkMode_PH work = (PortWorkMode_PH)datos[0];

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };

                stationEvent.Events.Add(new("work_mode", (int)(byte)work));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.WorkMode, work, stationEvent);

            }
            else

            if (command == 0x35)
            {
                // Byte 0 is the heater state and byte 1 is ignored. This writes the same
                // HeaterStatus_OnOff field that bit 0 of the 0x30 register writes, so whichever of
                // the two frames arrives last decides the stored value.
                if (datos.Length != 2)
                    return;

                if (port < 0 || port >= _portData.Length)
                    return;

                //Activación del calefactor
                OnOff _HeaterStatus_OnOff = (OnOff)datos[0];

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };

                stationEvent.Events.Add(new("heater", _HeaterStatus_OnOff == OnOff._ON));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.HeaterStatus_OnOff, _HeaterStatus_OnOff, stationEvent);
            }

            else   if (command == 0x36)
            {


            }

            else if (command == 0x39)
            {
                // Only byte 0, the sensor mode, is read. The thermocouple is chosen by the channel
                // argument rather than by a port.
                if (datos.Length != 2)
                    return;

                if (channel >= _externalTcData.Length)
                    return;

                //Modo de trabajo del sensor
                ToolExternalTCMode mode = (ToolExternalTCMode)datos[0];

                // The event names the thermocouple through StationExtTc, not StationPort.
                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                    StationExtTc = channel
                };

                stationEvent.Events.Add(new("external_tc_mode", (int)(byte)mode));
                SetValueFromStation.SetValueAndNotify(ref _externalTcData[channel].Mode, mode, stationEvent);

            }
            else if (command == 0x3A)
            {

            }


            else if (command == 0x44)
            {
                // The payload is five bytes, but only the first four are read, as an Int32. The
                // value is stored without raising an event. It is the setting (CStation_PH
                // Get/SetPortTimeToStop); the live countdown comes with the status (0x30).
                if (datos.Length != 5)
                    return;

                if (port < 0 || port >= _portData.Length)
                    return;

                _portData[port].ToolSettings[0].TimeToStop = BitConverter.ToInt32(datos, 0);
            }


            else if (command == 0x45)
            {

            }

            else if (command == 0x50)
            {
                // The three bytes are the selected temperature as a UInt16 in bytes 0-1 and the
                // thermocouple index in byte 2. For this command the index from the payload
                // replaces the channel argument.
                if (datos.Length != 3)
                    return;

                channel = datos[2];

                if (channel >= _externalTcData.Length)
                    return;


                // The unsigned value is widened to int before CTemperature is built. 0xFFFF
                // therefore becomes 65535 and is not turned into 0 here, unlike in 0x5F.
                CTemperature _TC_SelectedTemp = new CTemperature((int)BitConverter.ToUInt16(datos, 0));

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                    StationExtTc = channel
                };

                stationEvent.Events.Add(new("ext_tc_temp_select", _TC_SelectedTemp.UTI));
                SetValueFromStation.SetValueAndNotify(ref _externalTcData[channel].SelectedTC_Temp, _TC_SelectedTemp, stationEvent);

            }


            else if (command == 0x52)
            {
                // Of the three bytes, bytes 0-1 give the selected power as a UInt16 and byte 2 is
                // ignored. The stored field takes the value as an int, while the event carries the
                // UInt16.
                if (datos.Length != 3)
                    return;

                if (port < 0 || port >= _portData.Length)
                    return;

                UInt16 power_x_mil = BitConverter.ToUInt16(datos, 0);

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };

                stationEvent.Events.Add(new("selected_power", power_x_mil));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.SelectedPower_x_mil, (int)power_x_mil, stationEvent);
            }

            else if (command == 0x58)
            {
                // The single byte is cast to TC_Warning and stored on the thermocouple chosen by
                // channel.
                if (datos.Length != 1)
                    return;

                if (channel < 0 || channel >= _externalTcData.Length)
                    return;

                TC_Warning tC_Warning = (TC_Warning)datos[0];

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = channel
                };

                stationEvent.Events.Add(new("warning", (int)(byte)tC_Warning));
                SetValueFromStation.SetValueAndNotify(ref _externalTcData[channel].TC_Warning, tC_Warning, stationEvent);


            }

            else if (command == 0x5B)
            {

                // Byte 0 selects the active zone as a Zone_PH value, and byte 1 is ignored.
                if (datos.Length != 2)
                    return;

                if (port < 0 || port >= _portData.Length)
                    return;

                Zone_PH zone = (Zone_PH)datos[0];

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };

                stationEvent.Events.Add(new("selected_active_zone", (int)(byte)zone));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.SelectedActiveZone, zone, stationEvent);

            }

            else if (command == 0x5c)
            {

            }

            else if (command == 0x5F)
            {
                if (datos.Length != 2)
                    return;

                if (channel < 0 || channel >= _externalTcData.Length)
                    return;

                // The value is read as a UInt16, so only the exact value 65535 is replaced by 0;
                // 65534 passes through unchanged.
                int decimal_value = BitConverter.ToUInt16(datos, 0);
                // Por si existen sondas desconectadas muestra 0 sólo en los casos que por mensaje llegue con el valor de la constante desconexion

                if (decimal_value == 0xFFFF)
                    decimal_value = 0;


                // The reading is written with no event, as in the 0x30 status path, and it
                // overwrites whatever the last status frame put in this slot.
                _externalTcData[channel].TC_Temp.UTI = decimal_value;

            }


            else   if (command == 0x60)
            {
                // This is a station-level value, so the event carries only the station id and no
                // port. Byte 0 is cast to OnOff for the remote mode.
                if (datos.Length != 1)
                    return;


                //Recepción foto completa puertos; modo ext.(remote)
                OnOff _RemoteMode = (OnOff)datos[0];

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                };

                stationEvent.Events.Add(new("remote_mode", (_RemoteMode == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Status.RemoteMode, _RemoteMode, stationEvent);

            }
            else  if (command == 0x61)
            {
            }
            else if (command == 0x80)
            {
               

                // Byte 0 is the continuous-mode speed, and byte 1 is a port mask handed to
                // SetPortsFromByte. The 0x82 branch reads its port count and port flags from the
                // same ContinuousModeStatus object, so a log decoded before this frame uses the
                // earlier settings.
                if (datos.Length != 2)
                    return;

                if (origen == this._StationNumDevice)
                {
                    // Both values are written directly, without a StationEvent, and only when the
                    // frame came from the station's own device number.
                    this._stationData.Status.ContinuousModeStatus.speed = (CContinuousModeStatus.SpeedContinuousMode) datos[0];
                    this._stationData.Status.ContinuousModeStatus.SetPortsFromByte(datos[1]);
                }
            }
            else if (command == 0x81)
            {
  

            }
            else if (command == 0x82)
            {
                //Log flujo continuo
                if (origen == this._StationNumDevice)
                {
                // The port count and the four port flags come from the stored continuous-mode
                // status, not from the frame. ports lists the enabled ports in flag order, so with
                // port1 and port3 set it holds (Port)0 and (Port)2.
                int portCount = this._stationData.Status.ContinuousModeStatus.PortCount();
                var ports = new Port[portCount];
                bool[] idPorts = new bool[] { this._stationData.Status.ContinuousModeStatus.port1,
                            this._stationData.Status.ContinuousModeStatus.port2,
                            this._stationData.Status.ContinuousModeStatus.port3,
                            this._stationData.Status.ContinuousModeStatus.port4
                };

                int port_cnt = 0;
                for (int i = 0; i <= 3; i++)
                {
                    if (idPorts[i])
                    {
                        ports[port_cnt] = (Port)i;
                        port_cnt++;
                    }
                }

                // Each port record is 15 bytes and follows a one-byte sequence number, so record i
                // starts at 1 + 15*i: offsets 1, 16, 31 and 46 for four ports. Inside a record,
                // the four temperatures sit at offsets 0, 2, 4 and 6, power at 8, time to stop at
                // 10, and the flag register at 14.
                int sizePortData = 15;

                // A frame shorter than 16 bytes adds nothing to the trace. A longer frame is
                // queued even when later records are cut short. Such records get their port
                // assignment but no decoded fields, keeping whatever a new
                // ContinuousModePortData_PH holds.
                if (datos.Length >= 1 + sizePortData)
                {
                    ContinuousModeData continuousModeData = new ContinuousModeData() { data = new ContinuousModePortData_PH[portCount]};
                    for (int i = 0; i < portCount; i++)
                    {
                            continuousModeData.data[i] = new ContinuousModePortData_PH();
                   
                    }

                    for (int i = 0; i <= portCount - 1; i++)
                    {
                            ((ContinuousModePortData_PH)continuousModeData.data[i]).port = ports[i];
                    
                        int position = 1 + i * sizePortData;

                        if (position + sizePortData <= datos.Length)
                        {
                            //Log Flujo continuo
                            position = 1 + i * sizePortData;
                            // The bytes are combined by hand, low byte first, so the result does
                            // not depend on machine byte order. For example, bytes 0x2C then 0x01
                            // give 0x012C, which is 300.
                            int decimal_value = Convert.ToInt32((Convert.ToInt32(datos[position + 1]) << 8) | Convert.ToInt32(datos[position]));
                            // Por si existen sondas desconectadas muestra 0 sólo en los casos que por mensaje llegue con el valor de la constante desconexión
                            if (decimal_value == 0xFFFF)
                                decimal_value = 0;

                            ((ContinuousModePortData_PH)continuousModeData.data[i]).externalTC1_Temp = new CTemperature(decimal_value);

                            position = (1 + i * sizePortData) + 2;
                            decimal_value = Convert.ToInt32((Convert.ToInt32(datos[position + 1]) << 8) | Convert.ToInt32(datos[position]));
                            // Por si existen sondas desconectadas muestra 0 sólo en los casos que por mensaje llegue con el valor de la constante desconexión
                            if (decimal_value == 0xFFFF)
                                decimal_value = 0;

                            ((ContinuousModePortData_PH)continuousModeData.data[i]).externalTC2_Temp = new CTemperature(decimal_value);

                            position = (1 + i * sizePortData) + 2 + 2;
                            decimal_value = Convert.ToInt32((Convert.ToInt32(datos[position + 1]) << 8) | Convert.ToInt32(datos[position]));
                            // Por si existen sondas desconectadas muestra 0 sólo en los casos que por mensaje llegue con el valor de la constante desconexión
                            if (decimal_value == 0xFFFF)
                                decimal_value = 0;

                            ((ContinuousModePortData_PH)continuousModeData.data[i]).externalTC3_Temp = new CTemperature(decimal_value);

                            position = (1 + i * sizePortData) + 2 + 2 + 2;
                            decimal_value = Convert.ToInt32((Convert.ToInt32(datos[position + 1]) << 8) | Convert.ToInt32(datos[position]));
                            // Por si existen sondas desconectadas muestra 0 sólo en los casos que por mensaje llegue con el valor de la constante desconexión
                            if (decimal_value == 0xFFFF)
                                decimal_value = 0;

                            ((ContinuousModePortData_PH)continuousModeData.data[i]).externalTC4_Temp = new CTemperature(decimal_value);


                            position = (1 + i * sizePortData) + 2 + 2 + 2 + 2;
                            // Power gets no 0xFFFF replacement; only the four temperatures do.
                            decimal_value = Convert.ToInt32((Convert.ToInt32(datos[position + 1]) << 8) | Convert.ToInt32(datos[position]));

                            ((ContinuousModePortData_PH)continuousModeData.data[i]).power = decimal_value;

                            position = (1 + i * sizePortData) + 2 + 2 + 2 + 2 + 2;
                            // Time to stop is built from the two bytes at record offsets 10 and
                            // 11, in the same low-first order, and it is also left unreplaced when
                            // it reads 0xFFFF.
                            decimal_value = Convert.ToInt32((Convert.ToInt32(datos[position + 1]) << 8) | Convert.ToInt32(datos[position]));

                            ((ContinuousModePortData_PH)continuousModeData.data[i]).timeToStop = decimal_value;

                            // The flag register at record offset 14 uses the same bit layout as
                            // byte 15 of the 0x30 status frame.
                            position = (1 + i * sizePortData) + 2 + 2 + 2 + 2 + 2 + 4;
                            byte reg = datos[position];

                            ((ContinuousModePortData_PH)continuousModeData.data[i]).HeaterStatus_OnOff = (OnOff)((byte)(reg & 0x01));
                            ((ContinuousModePortData_PH)continuousModeData.data[i]).ZoneB_OnOff = (OnOff)((byte)((reg & 0x02) >> 1));
                            ((ContinuousModePortData_PH)continuousModeData.data[i]).ZoneA_OnOff = (OnOff)((byte)((reg & 0x04) >> 2));
                            ((ContinuousModePortData_PH)continuousModeData.data[i]).InternalFan_OnOff = (OnOff)((byte)((reg & 0x08) >> 3));
                            ((ContinuousModePortData_PH)continuousModeData.data[i]).PedalConnected_OnOff = (OnOff)((byte)((reg & 0x10) >> 4));
                            ((ContinuousModePortData_PH)continuousModeData.data[i]).PedalStatus_OnOff = (OnOff)((byte)((reg & 0x20) >> 5));

                        }

                    }


                    // The sequence byte is set after all records are filled, and the finished
                    // object goes to the continuous-mode queue. Nothing in this branch raises a
                    // StationEvent.
                    continuousModeData.sequence = datos[0];
                    this._traceList.AddData(continuousModeData);
                    }
                }
            }
            else if (command == 0x90)
            {
                // An empty frame returns before datos[0] is read.
                if (datos.Length == 0)
                    return;

                int numProfileOrder = (int)datos[0];

                // Each point takes four bytes: an Int16 time followed by an Int16 value. The count
                // must equal (length - 1) / 4 with integer division, so a 9-byte frame must
                // announce 2 points. A 10-byte frame is also accepted for 2 points, with its last
                // byte ignored.
                if (numProfileOrder != (datos.Length - 1) / 4)
                    return;


                // The stored profile is replaced, not merged. It is cleared only after the count
                // check passes, so a rejected frame keeps the old points. A count of 0 in a frame
                // of 1 to 4 bytes leaves the profile empty.
                this._stationData.Settings.Profile_PH.Clear();
                for (int i = 0; i < numProfileOrder; i++)
                {
                    CProfileDataPoint_PH cProfileOrder = new CProfileDataPoint_PH
                    {
                        time = BitConverter.ToInt16(datos, 1 + i * 4),
                        value = BitConverter.ToInt16(datos, 1 + i * 4 + 2),
                    };

                    this._stationData.Settings.Profile_PH.Add(cProfileOrder);
                }
            }
            else if (command == 0x92)
            {
                // Byte 0 is not read. Byte 1 is the consignment and byte 2 the TC regulation,
                // stored as a raw byte, and both are station-level settings.
                if (datos.Length != 3)
                    return;
                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                };


                Consignment _Profile_Consignment = (Consignment)datos[1];
                stationEvent.Events.Add(new("profile_consigment", (int)(byte)_Profile_Consignment));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Profile_Consignment, _Profile_Consignment, stationEvent);


                byte _Profile_TCRegulation = datos[2];
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("profile_tc_regulation", _Profile_TCRegulation));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Profile_TCRegulation, _Profile_TCRegulation, stationEvent);


            }



            else if (command == 0x93)
            {

            }
            else if (command == 0x95)
            {

            }
            else if (command == 0x94)
            {

                // Bytes 0-1 hold the teach interval, bytes 2-3 the point count, and then one Int16
                // value follows per point. A negative count is rejected, and the frame must hold 4
                // + 2*count bytes: a count of 3 needs at least 10, and any extra trailing bytes
                // are ignored.
                if (datos.Length < 4)
                    return;

                int numProfileOrder = BitConverter.ToInt16(datos, 2);

                if (numProfileOrder < 0 || 4 + numProfileOrder * 2 > datos.Length)
                    return;

                // The interval and the points are stored without events. Each teach point sets
                // only value, and time keeps whatever a new CProfileDataPoint_PH starts with.
                this._stationData.Settings.ProfileTeach_Interval = BitConverter.ToInt16(datos, 0);

                this._stationData.Settings.ProfileTeach.Clear();
                for (int i = 0; i < numProfileOrder; i++)
                {
                    CProfileDataPoint_PH cProfileOrder = new CProfileDataPoint_PH
                    {
                        value = BitConverter.ToInt16(datos, 4 + (i * 2)),
                    };

                    this._stationData.Settings.ProfileTeach.Add(cProfileOrder);
                }

            }


            else if (command == 0xA2)
            {
                // Both limits are signed Int16 values in machine byte order, the maximum from
                // bytes 0-1 and the minimum from bytes 2-3. Each gets its own notification on the
                // shared event object.
                if (datos.Length != 4)
                    return;


                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                };

                //Potencia máxima
                short maxPower = BitConverter.ToInt16(datos, 0);
                stationEvent.Events.Add(new("max_power", maxPower));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MaxPower, maxPower, stationEvent);

                //Potencia mínima
                short minPower = BitConverter.ToInt16(datos, 2);
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("min_power", minPower));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MinPower, minPower, stationEvent);


            }

            else if (command == 0xA6)
            {
                // Unlike the power limits, the temperatures are read as UInt16 and wrapped in
                // CTemperature, and the event reports the UTI of each.
                if (datos.Length != 4)
                    return;


                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                };

                //Temperatura máxima
                CTemperature maxTemp = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                stationEvent.Events.Add(new("max_temp", maxTemp.UTI));

                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MaxTemp, maxTemp, stationEvent);

                //Temperatura mínima
                CTemperature minTemp = new CTemperature((int)BitConverter.ToUInt16(datos, 2));
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("min_temp", minTemp.UTI));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MinTemp, minTemp, stationEvent);

            }


            else if (command == 0xa8)
            {
                // The single byte is cast to OnOff, and the event reports true only when it equals
                // OnOff._ON.
                if (datos.Length != 1)
                    return;


                OnOff PINEnabled = (OnOff)datos[0];
                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                };

                stationEvent.Events.Add(new("pin_enabled", (PINEnabled == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PINEnabled, PINEnabled, stationEvent);

            }
            
            else if (command == 0xa9)
            {
  

            }
            else if (command == 0xac)
            {
                // Exactly four bytes are decoded as UTF-8 and stored as the PIN string. Byte
                // sequences that are not valid UTF-8 become replacement characters rather than
                // raising an error.
                if (datos.Length != 4)
                    return;


                string PIN = System.Text.Encoding.UTF8.GetString(datos);

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                };

                stationEvent.Events.Add(new("pin", PIN));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PIN, PIN, stationEvent);


            }
            else if (command == 0xae)
            {
                if (datos.Length != 1)
                    return;


                // The byte is cast straight to StationError with no range check.
                StationError _Error = (StationError)datos[0];

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                };

                stationEvent.Events.Add(new("error_station", (int)(byte)_Error));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ErrorStation, _Error, stationEvent);


            }
            else if (command == 0xb0)
            {
   
            }
            else if (command == 0xb1)
            {
                // There is no length check, so any payload is decoded as UTF-8 and stored as the
                // name, and an empty payload sets an empty name.
                string Name = System.Text.Encoding.UTF8.GetString(datos);
                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                };

                stationEvent.Events.Add(new("name", Name));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Name, Name, stationEvent);


            }
            else if (command == 0xb3)
            {
                if (datos.Length != 1)
                    return;


                // As with the PIN flag, the single byte is cast to OnOff, and the event reports
                // true only for OnOff._ON.
                OnOff Beep = (OnOff)datos[0];

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                };

                stationEvent.Events.Add(new("beep", (Beep == OnOff._ON)));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Beep, Beep, stationEvent);


            }
            else if (command == 0xb4)
            {
      
            }
            else if (command == 0xc0)
            {
                // The four bytes hold the total plugged-in minutes as an Int32. The idle figure is
                // then derived from this value and the three stored work counters.
                if (datos.Length != 4)
                    return;

                if (port < 0 || port >= _portData.Length)
                    return;

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };

                int contPlugPortMinutes = BitConverter.ToInt32(datos, 0);
                stationEvent.Events.Add(new("counters_plug_minutes", contPlugPortMinutes));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContPlugMinutes, contPlugPortMinutes, stationEvent);


                // Idle is plug minus the power, temp and profile minutes, read back from the port
                // counters after the call above. With plug 100, power 30, temp 20 and profile 10,
                // idle is 40. No clamping is applied, so idle goes negative if the work counters
                // add up to more than plug. Both 0xC0 and 0xC2 recompute it, so it follows
                // whichever of the two arrived last.
                int contIdlePortMinutes = _portData[port].Counters.ContPlugMinutes - _portData[port].Counters.ContWorkMinutes_Power -
                                      _portData[port].Counters.ContWorkMinutes_Temp - _portData[port].Counters.ContWorkMinutes_Profile;

                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("counters_idle_minutes", contIdlePortMinutes));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContIdleMinutes, contIdlePortMinutes, stationEvent);


            }
            else if (command == 0xc1)
            {

            }
            else if (command == 0xc2)
            {
                // The twelve bytes are three Int32 work-minute counters, for power, temp and
                // profile, at offsets 0, 4 and 8 in machine byte order.
                if (datos.Length != 12)
                    return;

                if (port < 0 || port >= _portData.Length)
                    return;

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };


                //POWER
                int contWorkPortMinutesPower = BitConverter.ToInt32(datos, 0);
                stationEvent.Events.Add(new("counters_work_power_minutes", contWorkPortMinutesPower));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkMinutes_Power, contWorkPortMinutesPower, stationEvent);


                //TEMP
                int contWorkPortMinutesTemp = BitConverter.ToInt32(datos, 4);
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("counters_work_temp_minutes", contWorkPortMinutesTemp));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkMinutes_Temp, contWorkPortMinutesTemp, stationEvent);


                //PROFILE
                int contWorkPortMinutesProfile = BitConverter.ToInt32(datos, 8);
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("counters_work_profile_minutes", contWorkPortMinutesProfile));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkMinutes_Profile, contWorkPortMinutesProfile, stationEvent);


                //IDLE
                int contIdlePortMinutes = _portData[port].Counters.ContPlugMinutes - _portData[port].Counters.ContWorkMinutes_Power -
                                      _portData[port].Counters.ContWorkMinutes_Temp - _portData[port].Counters.ContWorkMinutes_Profile;
                // This is the same idle formula as in 0xC0, now using the new work counters and
                // the stored plug minutes.
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("counters_idle_minutes", contIdlePortMinutes));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContIdleMinutes, contIdlePortMinutes, stationEvent);


            }

            else if (command == 0xc3)
            {
 

            }

            else if (command == 0xc7)
        {
            // The layout matches 0xC2, but for cycle counts, and no idle value is derived for
            // cycles.
            if (datos.Length != 12)
                    return;

                if (port < 0 || port >= _portData.Length)
                    return;

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };


                //POWER
                int contWorkPortCyclesPower = BitConverter.ToInt32(datos, 0);
                stationEvent.Events.Add(new("counters_work_power_cycles", contWorkPortCyclesPower));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkCycles_Power, contWorkPortCyclesPower, stationEvent);


                //TEMP
                int contWorkPortCyclesTemp = BitConverter.ToInt32(datos, 4);
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("counters_work_temp_cycles", contWorkPortCyclesTemp));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkCycles_Temp, contWorkPortCyclesTemp, stationEvent);


                //PROFILE
                int contWorkPortCyclesProfile = BitConverter.ToInt32(datos, 8);
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("counters_work_profile_cycles", contWorkPortCyclesProfile));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkCycles_Profile, contWorkPortCyclesProfile, stationEvent);
        }
            else if (command == 0xd0)
        {
            // Mirrors 0xC0 on PartialCounters instead of Counters, with event names prefixed
            // counters_partial. Total and partial counters never mix in the idle formula.
            if (datos.Length != 4)
                    return;

                if (port < 0 || port >= _portData.Length)
                    return;

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };

                int contPlugPortMinutes = BitConverter.ToInt32(datos, 0);
                stationEvent.Events.Add(new("counters_partial_plug_minutes", contPlugPortMinutes));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContPlugMinutes, contPlugPortMinutes, stationEvent);


                int contIdlePortMinutes = _portData[port].PartialCounters.ContPlugMinutes - _portData[port].PartialCounters.ContWorkMinutes_Power -
                                      _portData[port].PartialCounters.ContWorkMinutes_Temp - _portData[port].PartialCounters.ContWorkMinutes_Profile;
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("counters_partial_idle_minutes", contIdlePortMinutes));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContIdleMinutes, contIdlePortMinutes, stationEvent);

        }
            else if (command == 0xd2)
        {
            // Mirrors 0xC2 for the partial counters and ends with the same idle recomputation.
            if (datos.Length != 12)
                    return;

                if (port < 0 || port >= _portData.Length)
                    return;

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };


                //POWER
                int contWorkPortMinutesPower = BitConverter.ToInt32(datos, 0);
                stationEvent.Events.Add(new("counters_partial_work_power_minutes", contWorkPortMinutesPower));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkMinutes_Power, contWorkPortMinutesPower, stationEvent);


                //TEMP
                int contWorkPortMinutesTemp = BitConverter.ToInt32(datos, 4);
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("counters_partial_work_temp_minutes", contWorkPortMinutesTemp));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkMinutes_Temp, contWorkPortMinutesTemp, stationEvent);


                //PROFILE
                int contWorkPortMinutesProfile = BitConverter.ToInt32(datos, 8);
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("counters_partial_work_profile_minutes", contWorkPortMinutesProfile));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkMinutes_Profile, contWorkPortMinutesProfile, stationEvent);


                //IDLE
                int contIdlePortMinutes = _portData[port].PartialCounters.ContPlugMinutes - _portData[port].PartialCounters.ContWorkMinutes_Power -
                                      _portData[port].PartialCounters.ContWorkMinutes_Temp - _portData[port].PartialCounters.ContWorkMinutes_Profile;
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("counters_partial_idle_minutes", contIdlePortMinutes));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContIdleMinutes, contIdlePortMinutes, stationEvent);


            }
            else if (command == 0xd7)
        {
            // Mirrors 0xC7 for the partial cycle counters.
            if (datos.Length != 12)
                    return;

                if (port < 0 || port >= _portData.Length)
                    return;

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };

                //POWER
                int contWorkPortCyclesPower = BitConverter.ToInt32(datos, 0);
                stationEvent.Events.Add(new("counters_partial_work_power_cycles", contWorkPortCyclesPower));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkCycles_Power, contWorkPortCyclesPower, stationEvent);


                //TEMP
                int contWorkPortCyclesTemp = BitConverter.ToInt32(datos, 4);
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("counters_partial_work_temp_cycles", contWorkPortCyclesTemp));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkCycles_Temp, contWorkPortCyclesTemp, stationEvent);


                //PROFILE
                int contWorkPortCyclesProfile = BitConverter.ToInt32(datos, 8);
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("counters_partial_work_profile_cycles", contWorkPortCyclesProfile));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkCycles_Profile, contWorkPortCyclesProfile, stationEvent);

            }

            else if (command == 0xe0)
            {

 
                // An empty payload is ignored.
                if (datos.Length == 0)
                    return;

                string frame_text = System.Text.Encoding.UTF8.GetString(datos);
                string sRemote = "";
                // With a colon present, the text after the first colon, up to any second colon, is
                // used; without one, the whole text is used. For example, "R:c" gives "c" and
                // CONTROL, while "R: m" gives "m" and MONITOR.
                int index = frame_text.IndexOf(':');
                if (index >= 0) 
                {
                    sRemote = frame_text.Split(':')[1].Trim();
                }
                else
                {
                    sRemote = frame_text.Trim();
                }

                // "C" in either case selects CONTROL. Any other text, including empty, gives
                // MONITOR.
                ControlModeConnection _ControlMode = sRemote.ToUpper() == "C" ? ControlModeConnection.CONTROL : ControlModeConnection.MONITOR;
                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                };

                stationEvent.Events.Add(new("control_mode", (_ControlMode == ControlModeConnection.CONTROL)));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ControlMode, _ControlMode, stationEvent);



            }

            else if (command == 0xe1)
            {

            }
            else if (command == 0xf0)
            {
                // The seven bytes are the robot settings. Byte 0 is the speed, byte 1 the data
                // bits, byte 2 the parity, byte 3 the stop bits, byte 4 the protocol, and bytes
                // 5-6 a two-digit address. Several fields are accepted either as raw numbers or as
                // characters, which is why the payload is also decoded as UTF-8 text.
                if (datos.Length != 7)
                    return;
                string robot = System.Text.Encoding.UTF8.GetString(datos);
                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                };

                // The speed is cast from the raw byte with no conversion.
                RobotSpeed robotSpeed = (RobotSpeed)datos[0];

                //Velocidad
                stationEvent.Events.Add(new("robot_speed", (int)robotSpeed));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Speed, robotSpeed, stationEvent);

                //Data bits
                UInt16 dataBits = (datos[1] >= 0 && datos[1] <= 9 ? Convert.ToUInt16(datos[1]) : Convert.ToUInt16(datos[1] - 48));
                // For data bits, raw values 0 to 9 are kept, and any other byte is treated as an
                // ASCII digit and reduced by 48, so '8' (56) becomes 8. A byte from 10 to 47 makes
                // the subtraction negative, and Convert.ToUInt16 throws OverflowException.
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("robot_databits", dataBits));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.DataBits, dataBits, stationEvent);

                //Paridad
                RobotParity parity = RobotParity.None;
                // Only the letters E and O, in either case, select a parity. Any other character,
                // including a raw numeric byte, leaves None.
                switch (robot.Substring(2, 1))
                {
                    case "E":
                    case "e":
                        {

                            parity = RobotParity.Even;
                            break;
                        }
                    case "O":
                    case "o":
                        {

                            parity = RobotParity.Odd;
                            break;
                        }
                }
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("robot_parity", (int)parity));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Parity, parity, stationEvent);

                //Stop bit
                RobotStop stop = (datos[3] == 2 || robot.Substring(3, 1) == "2" ? RobotStop.Two_BITS : RobotStop.One_BIT);
                // Stop bits are two when byte 3 is the raw value 2 or the character '2', and one
                // otherwise. The protocol below follows the same pattern: 1 or '1' selects ASCII,
                // and anything else gives MODBUS.
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("robot_stopbits", (int)stop));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.StopBits, stop, stationEvent);

                //Protocolo
                RobotProtocol protocol = (datos[4] == 1 || robot.Substring(4, 1) == "1" ? RobotProtocol.ASCII : RobotProtocol.MODBUS);
                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("robot_protocol", (int)protocol));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Protocol, protocol, stationEvent);

                //Station ID
                UInt16 stationID;
                // Only byte 5 decides whether the address is raw or ASCII, and byte 6 is decoded
                // the same way. Raw bytes 1 and 7 give 17, and characters '1' and '7' (49, 55)
                // give 10 + 7 = 17. In the ASCII branch, a byte below 48 makes Convert.ToUInt16
                // throw OverflowException.
                if (datos[5] >= 0 && datos[5] <= 9)
                {
                    stationID = Convert.ToUInt16((datos[5] * 10));
                    stationID += Convert.ToUInt16(datos[6]);
                }
                else
                {
                    stationID = Convert.ToUInt16((datos[5] - 48) * 10);
                    stationID += Convert.ToUInt16(datos[6] - 48);
                }

                stationEvent.Events.Clear();
                stationEvent.Events.Add(new("robot_address", stationID));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Address, stationID, stationEvent);


            }


            else if (command == 0xf2)
              
            {

                // The single byte is decoded as text. Only "C" or "c" turns the status on, and
                // every other byte leaves it off.
                if (datos.Length != 1)
                    return;

                string robot_status = System.Text.Encoding.UTF8.GetString(datos);

                OnOff onOff = OnOff._OFF;
                if (robot_status == "C" || robot_status == "c")
                    onOff = OnOff._ON;

                StationEvent stationEvent = new StationEvent()
                {
                    StationId = _stationData.Info.UUID,
                };

                stationEvent.Events.Add(new("robot_status", onOff == OnOff._ON));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Status, onOff, stationEvent);

            }
        }




    }
}
