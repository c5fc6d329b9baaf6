/*
 * Decodes frames received from a station that uses the ProtocolCL1_2 command set and applies them
 * to the shared station and port data. It overrides three hooks of ReceiveFrame. GetPortAndTool
 * takes the port from the frame, MessageWithoutRequest marks three commands, and ProcessMessage
 * branches on the command byte. Each branch either raises a parameterless or stream-numbered
 * event, for the handshake, transaction replies and flash programming steps, or writes a field
 * through SetValueFromStation.SetValueAndNotify along with a StationEvent naming the change. Most
 * value branches check the payload length first and return silently when it does not match.
 */
using System;
using System.IO.Ports;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Stations.Application.Uuid;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Thermocouple;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Infrastructure;
using LannoTia.Shared.App.Domain;
using System.Text;

namespace LannoTia.Stations.Application.Frames.Receive
{
    internal class ReceiveFrame02_CL : ReceiveFrame
    {
        /// <summary>
        /// Passes null as the fourth base-constructor argument and forwards the other four values
        /// unchanged.
        /// </summary>
        internal ReceiveFrame02_CL(StationData stationData,
                        ExternalTC[] externalTcData,
                        PortData[] portData,
                        StationCom station_Com,
                        byte stationNumDevice)
            : base(stationData, externalTcData, portData, null, station_Com, stationNumDevice)
        { }

        /// <summary>
        /// The port is read from the data only when the payload is exactly one byte. Any other
        /// length yields port 0. The tool is always 0. For example, Data {3} gives (3, 0) and Data
        /// {3, 1} gives (0, 0).
        /// </summary>
        protected override (int port, int tool) GetPortAndTool(StationFrame messageInt)
        {
            int port = 0;
            int tool = 0;
            if (messageInt.Data.Length == 1)
            {
                port = messageInt.Data[0];
            }
            return (port, tool);
        }

        /// <summary>
        /// Returns true for exactly three commands: UP_HANDSHAKE, DW_DEVICE_NACK and
        /// UP_GET_VERSION. It returns false for every other command, DW_DEVICE_ACK included.
        /// </summary>
        protected override bool MessageWithoutRequest(byte command)
        {
            return (command == ProtocolCL1_2.UP_HANDSHAKE || command == ProtocolCL1_2.DW_DEVICE_NACK || command == ProtocolCL1_2.UP_GET_VERSION);
        }

        /// <summary>
        /// A single if/else chain on the command byte. A command that matches no branch has no
        /// effect. The port and tool arguments are used as array indexes into _portData and
        /// ToolSettings.
        /// </summary>
        protected override void ProcessMessage(uint numstream, byte[] datos, byte command, byte origen, int port, int tool)
        {
            if (command == ProtocolCL1_2.UP_HANDSHAKE)
            {
                // The null-conditional call means nothing happens when no handler is attached. The
                // same holds for every event raised below.
                HandshakeEvent?.Invoke();
            }
            else if (command == ProtocolCL1_2.UP_ACK)
            {
            }
            else if (command == ProtocolCL1_2.DW_DEVICE_ACK)
            {
                // Passes the stream number so a subscriber can tell which transaction the device
                // acknowledged.
                EndedTransactionEvent?.Invoke(numstream);
            }
            else if (command == ProtocolCL1_2.DW_DEVICE_NACK)
            {
                NACKTransactionEvent?.Invoke(numstream);
            }
            else if (command == ProtocolCL1_2.UP_REQUEST)
            {
            }
            else if (command == ProtocolCL1_2.UP_GET_UUID)
            {
                // The UUID is built from the raw payload and stored on the station. Later branches
                // copy Info.UUID into each StationEvent, so events raised before this reply carry
                // whatever UUID was stored earlier.
                UuidGenerator uuidGenerator = new UuidGenerator(datos);
                _stationData.Info.UUID = uuidGenerator.UID;
            }
            else if (command == ProtocolCL1_2.UP_CLEANER_MODE)
            {
                // The cleaner mode must arrive as exactly one byte.
                if (datos.Length != 1)
                {
                    return;
                }
                // The cast does not check that the byte is a defined CleanerMode value, so any
                // byte is stored as it is.
                CleanerMode cleanerMode = (CleanerMode)datos[0];
                var stationEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port };
                // The event carries the mode as its numeric byte value. The stored field keeps the
                // enum itself.
                stationEvent.Events.Add(("cleaner_mode", (int)(byte)cleanerMode));
                // The tool index comes from GetPortAndTool, so this always writes ToolSettings[0]
                // of the port.
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolSettings[tool].CleanerMode, cleanerMode, stationEvent);
            }
            else if (command == ProtocolCL1_2.UP_CLEANER)
            {
                if (datos.Length != 1)
                {
                    return;
                }
                OnOff cleaner = (OnOff)datos[0];
                var stationEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port };
                // The event reports a boolean under "motors" that is true only when the byte
                // equals OnOff._ON. MotorsOn stores the OnOff value.
                stationEvent.Events.Add(("motors", cleaner == OnOff._ON));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.MotorsOn, cleaner, stationEvent);
            }
            else if (command == ProtocolCL1_2.UP_CLEANER_PULLER)
            {
                if (datos.Length != 1)
                {
                    return;
                }
                OnOff puller = (OnOff)datos[0];
                var stationEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port };
                // The puller state is published as "door_open" and stored in ToolStatus.DoorOpen.
                stationEvent.Events.Add(("door_open", puller == OnOff._ON));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].ToolStatus.DoorOpen, puller, stationEvent);
            }
            else if (command == ProtocolCL1_2.UP_DEVICE_NAME)
            {
                // The whole payload is decoded as UTF-8 with no length check, so an empty payload
                // sets an empty name. The event has no StationPort because the name belongs to the
                // station.
                var value = Encoding.UTF8.GetString(datos);
                var stationEvent = new StationEvent { StationId = _stationData.Info.UUID };
                stationEvent.Events.Add(("name", value));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Name, value, stationEvent);
            }
            else if (command == ProtocolCL1_2.UP_DEVICE_NAME_RW)
            {
            }
            else if (command == ProtocolCL1_2.UP_CLEARING_FLASH_FINISHED)
            {
                // Each of the four flash programming steps raises its own event, with no payload
                // data.
                ClearingFlashFinishedEvent?.Invoke();
            }
            else if (command == ProtocolCL1_2.UP_ADDRESS_MEMORY_FLASH_FINISHED)
            {
                AddressMemoryFlashFinishedEvent?.Invoke();
            }
            else if (command == ProtocolCL1_2.UP_DATA_MEMORY_FLASH_FINISHED)
            {
                DataMemoryFlashFinishedEvent?.Invoke();
            }
            else if (command == ProtocolCL1_2.UP_END_PROG_FINISHED)
            {
                EndProgFinishedEvent?.Invoke();
            }
            else if (command == ProtocolCL1_2.UP_GET_VERSION)
            {
                if (datos.Length > 0)
                {
                    // The version reply is colon-separated and needs at least four fields. For a
                    // reply shaped "P:M_T_3:S:H", protocol is P, model M, type T, version 3,
                    // software S and hardware H. Fields after the fourth are ignored.
                    string[] devicedata = Encoding.UTF8.GetString(datos).Split(':');
                    if (devicedata.Length > 3)
                    {
                        string protocol = devicedata[0];
                        // The model field is split on underscores. A missing type leaves an empty
                        // string, and a missing or non-numeric version leaves -1.
                        string[] modeldata = devicedata[1].Split('_');
                        string model = modeldata[0];
                        string modeltype = "";
                        if (modeldata.Length > 1)
                        {
                            modeltype = modeldata[1];
                        }
                        int modelversion = -1;
                        if (modeldata.Length > 2)
                        {
                            if (Int32.TryParse(modeldata[2], out int result))
                            {
                                modelversion = result;
                            }
                        }

                        string software = devicedata[2];
                        string hardware = devicedata[3];

                        // The parsed values are stored only when the reply's origin equals this
                        // station's device number. Replies from other devices are parsed and then
                        // dropped.
                        if (origen == _StationNumDevice)
                        {
                            _stationData.Info.Protocol = protocol;
                            _stationData.Info.Model = model;
                            _stationData.Info.ModelType = modeltype;
                            _stationData.Info.ModelVersion = modelversion;
                            _stationData.Info.Version_Software = software;
                            _stationData.Info.Version_Hardware = hardware;
                        }
                    }
                }
            }
            else if (command == ProtocolCL1_2.UP_GET_SETTINGS)
            {
                if (datos.Length == 0)
                {
                    return;
                }
            }
            else if (command == ProtocolCL1_2.UP_COUNTERS)
            {
                // Twenty bytes hold five 4-byte counters at offsets 0, 4, 8, 12 and 16.
                if (datos.Length != 20)
                {
                    return;
                }
                // One StationEvent is reused for all five counters. Its Events list is cleared
                // before each new entry, so each notification carries a single counter.
                var stationEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port };
                // Each counter is a 4-byte integer read in the machine's byte order. The three times
                // come in seconds and are divided by 60 with truncation, so 150 becomes 2 and 59
                // becomes 0; the two cycle counts are counts.
                int value = BitConverter.ToInt32(datos, 0) / 60;
                stationEvent.Events.Add(("counters_plug_minutes", value));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContPlugMinutes, value, stationEvent);
                value = BitConverter.ToInt32(datos, 4) / 60;
                stationEvent.Events.Clear();
                stationEvent.Events.Add(("counters_cleaning_continuous_mode_minutes", value));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContCleaningContinuousModeMinutes, value, stationEvent);
                value = BitConverter.ToInt32(datos, 8) / 60;
                stationEvent.Events.Clear();
                stationEvent.Events.Add(("counters_cleaning_detection_mode_minutes", value));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContCleaningDetectionModeMinutes, value, stationEvent);
                value = BitConverter.ToInt32(datos, 12);
                stationEvent.Events.Clear();
                stationEvent.Events.Add(("counters_work_cycles", value));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContWorkCycles, value, stationEvent);
                value = BitConverter.ToInt32(datos, 16);
                stationEvent.Events.Clear();
                stationEvent.Events.Add(("counters_door_open_cycles", value));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].Counters.ContDoorOpenCycles, value, stationEvent);
            }
            else if (command == ProtocolCL1_2.UP_PARTIAL_COUNTERS)
            {
                // Uses the same 20-byte layout and conversions as UP_COUNTERS, but writes into
                // PartialCounters under keys that contain "partial".
                if (datos.Length != 20)
                {
                    return;
                }
                var stationEvent = new StationEvent { StationId = _stationData.Info.UUID, StationPort = port };
                int value = BitConverter.ToInt32(datos, 0) / 60;
                stationEvent.Events.Add(("counters_partial_plug_minutes", value));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContPlugMinutes, value, stationEvent);
                value = BitConverter.ToInt32(datos, 4) / 60;
                stationEvent.Events.Clear();
                stationEvent.Events.Add(("counters_partial_cleaning_continuous_mode_minutes", value));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContCleaningContinuousModeMinutes, value, stationEvent);
                value = BitConverter.ToInt32(datos, 8) / 60;
                stationEvent.Events.Clear();
                stationEvent.Events.Add(("counters_partial_cleaning_detection_mode_minutes", value));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContCleaningDetectionModeMinutes, value, stationEvent);
                value = BitConverter.ToInt32(datos, 12);
                stationEvent.Events.Clear();
                stationEvent.Events.Add(("counters_partial_work_cycles", value));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContWorkCycles, value, stationEvent);
                value = BitConverter.ToInt32(datos, 16);
                stationEvent.Events.Clear();
                stationEvent.Events.Add(("counters_partial_door_open_cycles", value));
                SetValueFromStation.SetValueAndNotify(ref _portData[port].PartialCounters.ContDoorOpenCycles, value, stationEvent);
            }
            else if (command == ProtocolCL1_2.UP_CONTROL_MODE)
            {
                if (datos.Length == 0)
                {
                    return;
                }

                var valor = Encoding.UTF8.GetString(datos);
                string controlMode;
                // When a colon is present, only the text between the first and second colon is
                // used, then trimmed. For example, "X: c " gives "c" and "a:b:c" gives "b". A
                // trailing colon gives an empty string, which selects MONITOR.
                if (valor.IndexOf(':') >= 0)
                {
                    controlMode = valor.Split(new char[] { ':' })[1].Trim();
                }
                else
                {
                    controlMode = valor.Trim();
                }
                // Only "C" in any letter case selects CONTROL. Every other value, including an
                // empty string after trimming, falls back to MONITOR.
                ControlModeConnection control = controlMode.ToUpper() == "C" ? 
                                                ControlModeConnection.CONTROL : ControlModeConnection.MONITOR;
                var stationEvent = new StationEvent { StationId = _stationData.Info.UUID };
                // The event publishes a boolean that is true only for CONTROL. The stored field
                // keeps the enum value.
                stationEvent.Events.Add(("control_mode", control == ControlModeConnection.CONTROL));
                SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ControlMode, control, stationEvent);
            }
        }
    }
}
