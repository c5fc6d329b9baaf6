/*
 * Decodes frames received from a station and turns each command into either a raised event or an
 * update of the shared station and port models. GetPortAndTool reads a port and intake index from
 * the frame's data bytes, and MessageWithoutRequest marks which commands count as arriving without
 * a request. ProcessMessage dispatches on the command byte and writes per-port values into the
 * _portData entries and station-wide values into _stationData. Each of these writes goes through
 * SetValueFromStation.SetValueAndNotify together with a StationEvent tagged with
 * _stationData.Info.UUID, so events carry whatever UUID was stored when the frame was handled.
 */
using System;
using System.Text;

using LannoTia.Stations.Application.Uuid;
using LannoTia.Stations.Domain.Peripherals;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Thermocouple;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Stations.Domain.Frames;

using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;

using LannoTia.Shared.App.Domain;

namespace LannoTia.Stations.Application.Frames.Receive
{
    internal class ReceiveFrame02_FE : ReceiveFrame
    {
        /// <summary>
        /// Hands every argument to ReceiveFrame, with null as its fourth argument; _stationData,
        /// _portData, _StationNumDevice and the events raised below are inherited rather than
        /// declared here.
        /// </summary>
        internal ReceiveFrame02_FE(StationData stationData, ExternalTC[] externalTcData, PortData[] portData,
                                   StationCom station_Com, Byte stationNumDevice) :
                     base(stationData, externalTcData, portData, null, station_Com, stationNumDevice)
        { }

        /// <summary>
        /// Chooses port and intake from the payload length: one byte gives (Data[0], 0), two bytes
        /// give (Data[0], Data[1]), and any other length, including empty, gives (0, 0). For
        /// example Data = {3, 1} yields port 3 and intake 1. The tuple's second element is named
        /// tool but holds the intake index.
        /// </summary>
        protected override (int port, int tool) GetPortAndTool(StationFrame messageInt)
        {
            Int32 PortNum = 0;
            Int32 IntakeNum = 0;

            if (messageInt.Data.Length == 1) 
            {
                PortNum = messageInt.Data[0];
            }
            else if (messageInt.Data.Length == 2)
            {
                PortNum = messageInt.Data[0];
                IntakeNum = messageInt.Data[1];
            }

            return (PortNum, IntakeNum);
        }

        /// <summary>
        /// True only for indexes 0 to Length-1 of _portData. The port-specific branches of
        /// ProcessMessage check this before indexing, so an out-of-range port drops the frame
        /// instead of throwing. With 2 ports, 0 and 1 pass and 2 fails.
        /// </summary>
        private bool IsValidPort(Int32 port)
        {
            return port >= 0 && port < _portData.Length;
        }

        /// <summary>
        /// Returns true for HANDSHAKE, NACK_TRANS and MINIMUM_VERSION only; every other command
        /// returns false.
        /// </summary>
        protected override bool MessageWithoutRequest(byte command) 
        {
            if (command == (byte)FE_Messages.HANDSHAKE ||
                command == (byte)FE_Messages.NACK_TRANS ||
                command == (byte)FE_Messages.MINIMUM_VERSION)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Each branch checks the payload length, and the port where it indexes one, and returns
        /// silently on a mismatch, so a malformed frame changes no state. numstream is read only by
        /// the transaction events, origen only by MINIMUM_VERSION, and port and intake only by the
        /// per-port branches.
        /// </summary>
        protected override void ProcessMessage(UInt32 numstream, byte[] datos, byte command, byte origen,
                                               Int32 port, Int32 intake)
        {
            if (command == (byte)FE_Messages.HANDSHAKE)
            {
                // The null-conditional invoke means a handshake with no subscribers is simply
                // ignored.
                HandshakeEvent?.Invoke();
            }
            else if (command == (byte)FE_Messages.SNR_RESPOND)
            {
            }
            else if (command == (byte)FE_Messages.ENDED_TRANS)
            {
                // Both transaction outcomes, this one and the NACK below, forward only the frame's
                // stream number; the payload is not read.
                EndedTransactionEvent?.Invoke(numstream);
            }
            else if (command == (byte)FE_Messages.NACK_TRANS)
            {
                NACKTransactionEvent?.Invoke(numstream);
            }
            else if (command == (byte)FE_Messages.UUID_RESPOND)
            {
                // The whole payload goes to UuidGenerator, and its UID replaces Info.UUID. Every
                // StationEvent built afterwards uses this value as its StationId.
                UuidGenerator oUUID = new UuidGenerator(datos);
                _stationData.Info.UUID = oUUID.UID;
            }
            else if (command == (byte)FE_Messages.CLEARING_FLASH_FINISHED) 
            {
                // The four flash-progress commands read no payload; each one just raises its own
                // event.
                ClearingFlashFinishedEvent?.Invoke();
            }
            else if (command == (byte)FE_Messages.ADDRESS_MEMORY_FLASH_FINISHED)
            {
                AddressMemoryFlashFinishedEvent?.Invoke();
            }
            else if (command == (byte)FE_Messages.DATA_MEMORY_FLASH_FINISHED)
            {
                DataMemoryFlashFinishedEvent?.Invoke();
            }
            else if (command == (byte)FE_Messages.END_PROG_FINISHED)
            {
                EndProgFinishedEvent?.Invoke();
            }
            else if (command == (byte)FE_Messages.MINIMUM_VERSION)
            {
                // The payload is UTF-8 text made of colon-separated fields: protocol, model,
                // software version, hardware version and an optional fifth field.
                if (datos.Length == 0)
                    return;

                String[] sDatos = Encoding.UTF8.GetString(datos).Split(':');
                // Fewer than four fields drops the frame. The same check guarantees that indexes 0
                // to 3 exist for the reads below.
                if (sDatos.Length < 4)
                    return;

                String sProtocol = sDatos[0];
                String sModelo = sDatos[1];

                // Software and hardware versions always sit at fields 2 and 3, whether or not a
                // fifth field is present.
                Int32 iBloque = 2;
                // Only when there are exactly five fields, a fifth field replaces the model text
                // unless, once trimmed, it is exactly "B". With six or more fields the fifth is
                // never looked at. For example, "P:M1:1.0:2.0:M2_T" uses the model text "M2_T".
                if (sDatos.Length == 5)
                {
                    String sBloqueB = sDatos[4].Trim();
                    if (sBloqueB != "B")
                    {
                        sModelo = sBloqueB;
                    }
                }

                // The model text splits on '_' into name, type and a numeric version. Split always
                // returns at least one element, so index 0 exists. "M_T_3" gives M, T and 3; "M"
                // gives M, "" and -1; "M_T_x" gives version -1 because TryParse fails.
                String[] sBloques = sModelo.Split('_');
                String sModel = sBloques[0];
                String sModeltype = "";
                if (sBloques.Length > 1)
                    sModeltype = sBloques[1];

                Int32 iModelVersion = -1;
                if (sBloques.Length > 2)
                {
                    if (Int32.TryParse(sBloques[2], out Int32 iVersion))
                        iModelVersion = iVersion;
                }

                String sVersionSoftware = sDatos[iBloque + 0];
                String sVersionHardware = sDatos[iBloque + 1];

                // The fields are parsed whatever the origin, but they are stored only when the
                // frame came from this receiver's own device number. Replies from any other device
                // are discarded.
                if (origen == _StationNumDevice)
                {
                    _stationData.Info.Protocol = sProtocol;
                    _stationData.Info.Model = sModel;
                    _stationData.Info.ModelType = sModeltype;
                    _stationData.Info.ModelVersion = iModelVersion;
                    _stationData.Info.Version_Software = sVersionSoftware;
                    _stationData.Info.Version_Hardware = sVersionHardware;
                }
            }
            else if (command == (byte)FE_Messages.SUCTION_LEVEL_RESPOND)
            {
                if (datos.Length != 1)
                    return;

                // The byte is cast straight to SuctionLevel with no range check. The single level
                // is written into every port, each with its own event whose StationPort is that
                // port index. The event carries the level's numeric value.
                SuctionLevel level = (SuctionLevel)datos[0];

                for (int iPort = 0; iPort < _portData.Length; iPort++)
                {
                    StationEvent oEvent = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = iPort
                    };
                    oEvent.Events.Add(("suction_level", (int)(byte)level));

                    SetValueFromStation.SetValueAndNotify(ref _portData[iPort].ToolStatus.SuctionLevel, level, oEvent);
                }
            }
            else if (command == (byte)FE_Messages.FLOW_MIL_RESPOND)
            {
                if (datos.Length != 2)
                    return;

                // BitConverter reads in the host's byte order, so on a little-endian host the
                // bytes {0x10, 0x02} give 0x0210 = 528. As with the suction level, the value is
                // copied into every port.
                UInt16 value = BitConverter.ToUInt16(datos, 0);

                for (Int32 iPort = 0; iPort < _portData.Length; iPort++)
                {
                    StationEvent oEvent = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = iPort
                    };
                    oEvent.Events.Add(("flow_x_mil", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[iPort].ToolStatus.Flow_x_Mil, value, oEvent
                    );
                }
            }
            else if (command == (byte)FE_Messages.SPEED_RESPOND)
            {
                if (datos.Length != 2)
                    return;

                // Speed uses the same two-byte decode and all-ports fan-out as the flow reading,
                // and is stored as Speed_RPM.
                UInt16 value = BitConverter.ToUInt16(datos, 0);

                for (Int32 iPort = 0; iPort < _portData.Length; iPort++)
                {
                    StationEvent oEvent = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = iPort
                    };
                    oEvent.Events.Add(("speed_rpm", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[iPort].ToolStatus.Speed_RPM, value, oEvent
                    );
                }

            }
            else if (command == (byte)FE_Messages.FLOW_SEL_RESPOND)
            {
                if (datos.Length != 2)
                    return;

                // Selected flow follows the same pattern: a two-byte value copied into every port.
                UInt16 value = BitConverter.ToUInt16(datos, 0);

                for (Int32 iPort = 0; iPort < _portData.Length; iPort++)
                {
                    StationEvent oEvent = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = iPort
                    };
                    oEvent.Events.Add(("selected_flow_x_mil", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[iPort].ToolStatus.SelectedFlow_x_Mil, value, oEvent
                    );
                }
            }
            else if (command == (byte)FE_Messages.STANDINTAKES_RESPOND)
            {
                // This branch is port-specific. It needs a valid port argument and exactly two
                // payload bytes, of which only the first is stored.
                if (datos.Length != 2 || !IsValidPort(port))
                    return;

                Byte value = datos[0];

                    StationEvent oEvent = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = port
                    };
                    oEvent.Events.Add(("stand_intakes", value));

                SetValueFromStation.SetValueAndNotify(
                        ref _portData[port].ToolStatus.StandIntakes, value, oEvent
                );
            }
            else if (command == (byte)FE_Messages.INTAKEACTIVATION_RESPOND)
            {
                if (datos.Length != 3 || !IsValidPort(port))
                    return;

                // The intake picks the target field: 0 writes the work-side activation and 1 the
                // stand-side one. Any other intake builds the event but stores and notifies
                // nothing. Only datos[0] of the three bytes is read.
                OnOff value = (OnOff)datos[0];
                StationEvent oEvent = new StationEvent
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };

                if (intake == 0)
                {
                    oEvent.Events.Add(("intake_activation_work", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[port].ToolStatus.IntakeActivationWork, value, oEvent
                    );
                } 
                else if (intake == 1)
                {
                    oEvent.Events.Add(("intake_activation_stand", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[port].ToolStatus.IntakeActivationStand, value, oEvent
                    );
                }
            }
            else if (command == (byte)FE_Messages.SUCTION_DELAY_RESPOND)
            {
                if (datos.Length != 4 || !IsValidPort(port))
                    return;

                // The value is the first two bytes of the four-byte payload, and the last two are
                // not read. Intake 0 or 1 chooses the work or stand delay, and any other intake
                // stores nothing.
                UInt16 value = BitConverter.ToUInt16(datos, 0);
                StationEvent oEvent = new StationEvent
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };

                if (intake == 0)
                {
                    oEvent.Events.Add(("suction_delay_work", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[port].ToolStatus.SuctionDelayWork, value, oEvent
                    );
                } 
                else if (intake == 1)
                {
                    oEvent.Events.Add(("suction_delay_stand", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[port].ToolStatus.SuctionDelayStand, value, oEvent
                    );
                }
            }
            else if (command == (byte)FE_Messages.STOP_TIME_RESPOND)
            {
                if (datos.Length != 4 || !IsValidPort(port))
                    return;

                // Same layout and intake selection as the suction delay, written to the
                // time-to-stop fields instead.
                UInt16 value = BitConverter.ToUInt16(datos, 0);
                StationEvent oEvent = new StationEvent
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };

                if (intake == 0)
                {
                    oEvent.Events.Add(("suction_time_to_stop_work", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[port].ToolStatus.TimeToStopSuctionWork, value, oEvent
                    );
                } 
                else if (intake == 1)
                {
                    oEvent.Events.Add(("suction_time_to_stop_stand", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[port].ToolStatus.TimeToStopSuctionStand, value, oEvent
                    );
                }
            }
            else if (command == (byte)FE_Messages.PEDALACTIVATION_RESPOND)
            {
                if (datos.Length != 2 || !IsValidPort(port))
                    return;

                StationEvent oEvent = new StationEvent
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };

                // Byte 0 maps 0 to HOLD_DOWN and 1 to PULSE. Any other value leaves
                // PedalActivation untouched and raises no notification. The event carries the
                // enum's integer value.
                if (datos[0] == 0)
                {
                    CPeripheralData.PedalAction value = CPeripheralData.PedalAction.HOLD_DOWN;
                    oEvent.Events.Add(("pedal_activation", (int)value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[port].ToolStatus.PedalActivation, value, oEvent
                    );
                } 
                else if (datos[0] == 1)
                {
                    CPeripheralData.PedalAction value = CPeripheralData.PedalAction.PULSE;
                    oEvent.Events.Add(("pedal_activation", (int)value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[port].ToolStatus.PedalActivation, value, oEvent
                    );
                }
            }
            else if (command == (byte)FE_Messages.PEDALMODE_RESPOND)
            {
                if (datos.Length != 2 || !IsValidPort(port))
                    return;

                StationEvent oEvent = new StationEvent
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };
                // Unlike pedal activation, the mode byte is cast directly to PedalMode with no
                // check on its range.
                CPeripheralData.PedalMode value = (CPeripheralData.PedalMode)datos[0];
                oEvent.Events.Add(("pedal_mode", (int)value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[port].ToolStatus.PedalMode, value, oEvent
                    );
            }
            else if (command == (byte)FE_Messages.FILTER_RESPOND)
            {
                if (datos.Length != 2)
                    return;

                // Filter status is a two-byte value applied to every port, the same way as the
                // flow readings.
                UInt16 value = BitConverter.ToUInt16(datos, 0);

                for (Int32 iPort = 0; iPort < _portData.Length; iPort++)
                {
                    StationEvent oEvent = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = iPort
                    };
                    oEvent.Events.Add(("filter_status", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[iPort].ToolStatus.FilterStatus, value, oEvent
                    );
                }
            }
            else if (command == (byte)FE_Messages.PEDALCONNECTED_RESPOND)
            {
                if (datos.Length != 2 || !IsValidPort(port))
                    return;

                StationEvent oEvent = new StationEvent
                {
                    StationId = _stationData.Info.UUID,
                    StationPort = port
                };
                // The stored field keeps the OnOff value, while the event reports a bool that is
                // true only for _ON.
                OnOff value = (OnOff)datos[0];
                oEvent.Events.Add(("pedal_connected", value == OnOff._ON));

                SetValueFromStation.SetValueAndNotify(
                    ref _portData[port].ToolStatus.PedalConnected, value, oEvent
                );
            }
            else if (command == (byte)FE_Messages.PIN_RESPOND)
            {
                if (datos.Length != 4)
                    return;

                // Exactly four bytes are decoded as UTF-8 text and stored as the station PIN.
                // Station-level events like this one leave StationPort unset.
                String value = Encoding.UTF8.GetString(datos);

                StationEvent oEvent = new StationEvent
                {
                    StationId = _stationData.Info.UUID
                };

                oEvent.Events.Add(("pin", value));
                SetValueFromStation.SetValueAndNotify(
                    ref _stationData.Settings.PIN, value, oEvent
                );
            }
            else if (command == (byte)FE_Messages.BEEP_RESPOND)
            {
                if (datos.Length != 1)
                    return;

                // Beep and continuous suction share one pattern: a single byte is cast to OnOff,
                // stored as is, and reported in the event as a bool.
                OnOff value = (OnOff)datos[0];

                StationEvent oEvent = new StationEvent
                {
                    StationId = _stationData.Info.UUID
                };

                oEvent.Events.Add(("beep", value == OnOff._ON));

                SetValueFromStation.SetValueAndNotify(
                    ref _stationData.Settings.Beep, value, oEvent
                );
            }
            else if (command == (byte)FE_Messages.CONT_SUCTION_RESPOND)
            {
                if (datos.Length != 1)
                    return;

                OnOff value = (OnOff)datos[0];

                StationEvent oEvent = new StationEvent
                {
                    StationId = _stationData.Info.UUID
                };

                oEvent.Events.Add(("continuous_suction", value == OnOff._ON));

                SetValueFromStation.SetValueAndNotify(
                    ref _stationData.Settings.ContinuousSuction, value, oEvent
                );
            }
            else if (command == (byte)FE_Messages.ERROR_STATION_RESPOND)
            {
                if (datos.Length != 2)
                    return;

                // A 16-bit value is read and only its low 8 bits are kept by the (byte) cast. On a
                // little-endian host, {0x05, 0x01} is 0x0105 and becomes 5. The event carries that
                // same byte as an int.
                StationError value = (StationError)(byte)BitConverter.ToInt16(datos, 0);

                StationEvent oEvent = new StationEvent
                {
                    StationId = _stationData.Info.UUID
                };

                oEvent.Events.Add(("error_station", (int)(byte)value));

                SetValueFromStation.SetValueAndNotify(
                    ref _stationData.Status.ErrorStation, value, oEvent
                );
            }
            else if (command == (byte)FE_Messages.NAME_STATION_RESPOND)
            {
                // There is no length check here: the whole payload becomes the name, and an empty
                // payload yields an empty string.
                String value = Encoding.UTF8.GetString(datos);

                StationEvent oEvent = new StationEvent
                {
                    StationId = _stationData.Info.UUID
                };

                oEvent.Events.Add(("name", value));

                SetValueFromStation.SetValueAndNotify(
                    ref _stationData.Settings.Name, value, oEvent
                );
            }
            else if (command == (byte)FE_Messages.WR_RESPOND)
            {
            }
            else if (command == (byte)FE_Messages.RD_RESPOND)
            {
            }
            else if (command == (byte)FE_Messages.PLUG_MINUTES_CONTADOR_RESPOND)
            {
                Int32 datos_len = 4 * _portData.Length;
                if (datos.Length != 20 * _portData.Length)
                    return;

                for (Int32 iPort = 0; iPort < _portData.Length; iPort++)
                {
                    Int32 value = BitConverter.ToInt32(datos, iPort * 4 + datos_len * 0);
                    StationEvent oEvent = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = iPort
                    };
                    oEvent.Events.Add(("counters_plug_minutes", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[iPort].Counters.ContPlugMinutes, value, oEvent
                    );
                    value = BitConverter.ToInt32(datos, iPort * 4 + datos_len * 1);
                    // One event object is reused for each port. Events is cleared before each Add,
                    // so each SetValueAndNotify call sees only the counter it is writing, with
                    // StationPort unchanged.
                    oEvent.Events.Clear();
                    oEvent.Events.Add(("counters_idle_minutes", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[iPort].Counters.ContIdleMinutes, value, oEvent
                    );
                    value = BitConverter.ToInt32(datos, iPort * 4 + datos_len * 2);
                    oEvent.Events.Clear();
                    oEvent.Events.Add(("counters_work_intakes_minutes", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[iPort].Counters.ContWorkIntakeMinutes, value, oEvent
                    );
                    value = BitConverter.ToInt32(datos, iPort * 4 + datos_len * 3);
                    oEvent.Events.Clear();
                    oEvent.Events.Add(("counters_stand_intakes_minutes", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[iPort].Counters.ContStandIntakeMinutes, value, oEvent
                    );
                    value = BitConverter.ToInt32(datos, iPort * 4 + datos_len * 4);
                    oEvent.Events.Clear();
                    oEvent.Events.Add(("counters_work_cycles", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[iPort].Counters.ContWorkCycles, value, oEvent
                    );
                }
            }
            else if (command == (byte)FE_Messages.PLUG_MINUTES_PARTIAL_CONT_RESPOND)
            {
                // Uses the same block layout of 20 bytes per port as the total counters, but
                // writes to PartialCounters and uses the partial event keys.
                Int32 datos_len = 4 * _portData.Length;
                if (datos.Length != 20 * _portData.Length)
                    return;

                for (Int32 iPort = 0; iPort < _portData.Length; iPort++)
                {
                    Int32 value = BitConverter.ToInt32(datos, iPort * 4 + datos_len * 0);
                    StationEvent oEvent = new StationEvent
                    {
                        StationId = _stationData.Info.UUID,
                        StationPort = iPort
                    };
                    oEvent.Events.Add(("counters_partial_plug_minutes", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[iPort].PartialCounters.ContPlugMinutes, value, oEvent
                    );
                    value = BitConverter.ToInt32(datos, iPort * 4 + datos_len * 1);
                    oEvent.Events.Clear();
                    oEvent.Events.Add(("counters_partial_idle_minutes", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[iPort].PartialCounters.ContIdleMinutes, value, oEvent
                    );
                    value = BitConverter.ToInt32(datos, iPort * 4 + datos_len * 2);
                    oEvent.Events.Clear();
                    oEvent.Events.Add(("counters_partial_work_intakes_minutes", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[iPort].PartialCounters.ContWorkIntakeMinutes, value, oEvent
                    );
                    value = BitConverter.ToInt32(datos, iPort * 4 + datos_len * 3);
                    oEvent.Events.Clear();
                    oEvent.Events.Add(("counters_partial_stand_intakes_minutes", value));
                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[iPort].PartialCounters.ContStandIntakeMinutes, value, oEvent
                    );

                    value = BitConverter.ToInt32(datos, iPort * 4 + datos_len * 4);
                    oEvent.Events.Clear();
                    oEvent.Events.Add(("counters_partial_work_cycles", value));

                    SetValueFromStation.SetValueAndNotify(
                        ref _portData[iPort].PartialCounters.ContWorkCycles, value, oEvent
                    );
                }
            }
            else if (command == (byte)FE_Messages.CONTROLMODE_RESPOND)
            {
                // Accepts either bare mode text or text containing a colon. With a colon, only the
                // part between the first and second colon is used.
                if (datos.Length == 0)
                    return;

                String sDatos = Encoding.UTF8.GetString(datos);
                String sModo;
                if (sDatos.IndexOf(':') >= 0)
                    sModo = sDatos.Split(':')[1].Trim();
                else
                    sModo = sDatos.Trim();

                StationEvent oEvent = new StationEvent
                {
                    StationId = _stationData.Info.UUID
                };

                // The test is a case-insensitive match on "C": "X:c" and "C" both give CONTROL,
                // and any other text, including an empty one after trimming, gives MONITOR. The
                // event reports true only for CONTROL.
                ControlModeConnection value = sModo.ToUpper() == "C" ? ControlModeConnection.CONTROL : ControlModeConnection.MONITOR;
                oEvent.Events.Add(("control_mode", value == ControlModeConnection.CONTROL));

                SetValueFromStation.SetValueAndNotify(
                    ref _stationData.Status.ControlMode, value, oEvent
                );
            }
            else if (command == (byte)FE_Messages.COMCONFIG_RESPOND)
            {
                // Exactly seven bytes, one setting per position: speed, data bits, parity, stop
                // bits, protocol and two address digits. Each setting is stored and notified in
                // turn, reusing one event that is cleared between settings.
                if (datos.Length != 7)
                    return;

                String sConfiguracion = Encoding.UTF8.GetString(datos);

                StationEvent oEvent = new StationEvent
                {
                    StationId = _stationData.Info.UUID
                };
                // Speed is the raw first byte cast to RobotSpeed, with no range check.
                CRobotData.RobotSpeed iSpeed = (CRobotData.RobotSpeed)datos[0];
                oEvent.Events.Add(("robot_speed", (int)iSpeed));
                    SetValueFromStation.SetValueAndNotify(
                        ref _stationData.Settings.Robot.Speed, iSpeed, oEvent
                    );

                    // Accepts either a raw digit or its ASCII character: byte 8 gives 8, and '8'
                    // (0x38) gives 0x38 - 0x30 = 8.
                    UInt16 iDataBits = (datos[1] >= 0 && datos[1] <= 9) ? Convert.ToUInt16(datos[1]) : Convert.ToUInt16(datos[1] - 0x30);
                    oEvent.Events.Clear();
                    oEvent.Events.Add(("robot_databits", iDataBits));
                    SetValueFromStation.SetValueAndNotify(
                        ref _stationData.Settings.Robot.DataBits, iDataBits, oEvent
                    );

                    CRobotData.RobotParity iParity = CRobotData.RobotParity.None;
                // Parity comes from the character at index 2 of the decoded text. E or e gives
                // Even, O or o gives Odd, and anything else stays None.
                switch (sConfiguracion.Substring(2, 1))
                {
                    case "E":
                    case "e":
                        iParity = CRobotData.RobotParity.Even;
                        break;
                    case "O":
                    case "o":
                        iParity = CRobotData.RobotParity.Odd;
                        break;
                }
                    oEvent.Events.Clear();
                    oEvent.Events.Add(("robot_parity", (int)iParity));

                    SetValueFromStation.SetValueAndNotify(
                        ref _stationData.Settings.Robot.Parity, iParity, oEvent
                    );

                    // Stop bits are 2 when byte 3 is either the raw value 2 or the character '2',
                    // and 1 otherwise. Both encodings are accepted, as with the data bits.
                    CRobotData.RobotStop iStopBits = (CRobotData.RobotStop)((datos[3] == 2 || sConfiguracion.Substring(3, 1) == "2") ? 2 : 1);
                    oEvent.Events.Clear();
                    oEvent.Events.Add(("robot_stopbits", (int)iStopBits));

                    SetValueFromStation.SetValueAndNotify(
                        ref _stationData.Settings.Robot.StopBits, iStopBits, oEvent
                    );

                    // Protocol is 1 when byte 4 is either the raw value 1 or the character '1',
                    // and 0 otherwise.
                    CRobotData.RobotProtocol iProtocolo = (CRobotData.RobotProtocol)(((datos[4] == 1) || (sConfiguracion.Substring(4, 1) == "1")) ? 1 : 0);
                    oEvent.Events.Clear();
                    oEvent.Events.Add(("robot_protocol", (int)iProtocolo));

                    SetValueFromStation.SetValueAndNotify(
                        ref _stationData.Settings.Robot.Protocol, iProtocolo, oEvent
                    );

                    UInt16 iDireccion;
                // The address is two decimal digits, tens then units. datos[5] alone decides
                // whether both digits are read as raw or ASCII. Raw {4, 7} gives 47, and the text
                // "47" (0x34, 0x37) gives 4*10 + 7 = 47.
                if (datos[5] >= 0 && datos[5] <= 9)
                {
                    iDireccion = Convert.ToUInt16(datos[5] * 10);
                    iDireccion += Convert.ToUInt16(datos[6]);
                }
                else
                {
                    iDireccion = Convert.ToUInt16((datos[5] - 0x30) * 10);
                    iDireccion += Convert.ToUInt16(datos[6] - 0x30);
                }
                    oEvent.Events.Clear();
                    oEvent.Events.Add(("robot_address", iDireccion));

                    SetValueFromStation.SetValueAndNotify(
                        ref _stationData.Settings.Robot.Address, iDireccion, oEvent
                    );
            }
            else if (command == (byte)FE_Messages.ROBOTACTIVATION_RESPOND)
            {
                if (datos.Length != 1)
                    return;

                // The one-byte payload is decoded as text. Only "C" or "c" sets the robot status
                // to _ON; every other byte leaves it _OFF, and the event reports the result as a
                // bool.
                String sEstado = Encoding.UTF8.GetString(datos);

                OnOff iEstado = OnOff._OFF;
                if (sEstado == "C" || sEstado == "c")
                    iEstado = OnOff._ON;

                StationEvent oEvent = new StationEvent
                {
                    StationId = _stationData.Info.UUID
                };

                oEvent.Events.Add(("robot_status", iEstado == OnOff._ON));

                SetValueFromStation.SetValueAndNotify(
                    ref _stationData.Settings.Robot.Status, iEstado, oEvent
                );
            }
        }
    }
};
