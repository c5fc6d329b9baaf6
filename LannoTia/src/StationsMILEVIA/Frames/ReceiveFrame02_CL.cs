/*
 * Handles the response frames a station sends back. Each frame's sender address is checked first.
 * The reply is then matched by stream number to a message sent earlier, which can supply the port
 * index. Finally it dispatches on the command byte, either raising a transaction or
 * flash-programming event or writing a decoded value into the shared station and port data through
 * SetValueFromStation.SetValueAndNotify. Each write uses a topic string built from the station
 * UUID, so the UUID stored by command 0x1e shapes the topics of every later update.
 */
using System;
using LannoTia.Modules.CommunicationMILEVIA.Messages;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using EvsaTix.Station;
using System.Text;
using DataMILEVIA;

namespace StationsMILEVIA.Frames
{
    internal class ReceiveFrame02_CL : ReceiveFrame
    {
        /// <summary>
        /// Forwards every argument to the base constructor unchanged, except that null is passed as
        /// the third base argument.
        /// </summary>
        internal ReceiveFrame02_CL(
            StationData stationData,
            PortData[] portData,
            Station_Com station_Com,
            byte stationNumDevice)
            : base(stationData, portData, null, station_Com, stationNumDevice)
        { }

        /// <summary>
        /// numstream ties this reply to a sent request, datos is the payload, command selects the
        /// handling below and origen is the sender address.
        /// </summary>
        protected override void ProcessMessageResponse(
            uint numstream,
            byte[] datos,
            byte command,
            byte origen)
        {
            // Frames from an address that fails this check are dropped before the sent-message
            // registry or any station data is touched.
            if (!IsValidSourceAddress(origen))
                return;

            // The port index stays 0 unless the matched request carried exactly one data byte,
            // which is then used as the index; a request with Data {2}, for example, sends the
            // port updates below into _portData[2].
            int numport = 0;
            // Never changes in this method, so the cleaner-mode update always writes tool 0 of the
            // port.
            int numtool = 0;

            // A reply whose stream number has no sent message is processed only for commands 0x00,
            // 0x15 and 0x21, with the port left at 0.
            if (_station_Com.TryReadMessageSent(numstream, out StationMessage message))
            {
                // The entry is removed as soon as it is matched, so a second reply with the same
                // stream number will not find it.
                _station_Com.DeleteMessageSent(numstream);

                if (message.Data.Length == 1)
                    numport = (int)message.Data[0];
            }
            else if (command != 0x00 && command != 0x15 && command != 0x21)
                return;

            switch (command)
            {
                // These commands are accepted and take no action.
                case 0x00:
                case 0x04:
                    {
                        break;
                    }
                case 0x06:
                    {
                        // Passes the stream number on so the listener can tell which exchange
                        // ended; with no subscriber nothing happens.
                        EndedTransactionEvent?.Invoke(numstream);
                        break;
                    }
                case 0x15:
                    {
                        // Reports a negative acknowledgement for this stream; this command is
                        // handled even when no sent message matched.
                        NACKTransactionEvent?.Invoke(numstream);
                        break;
                    }
                // Accepted without action.
                case 0x16:
                    break;
                case 0x1e:
                    {
                        // The payload is parsed into a station UID and stored; every topic string
                        // built afterwards embeds this value.
                        ClsStationUID ss_stationUID = new ClsStationUID(datos);
                        _stationData.Info.UUID = ss_stationUID.UID;
                        break;
                    }
                case 0x1f:
                case 0x20:
                    {
                        break;
                    }
                case 0x21:
                    {
                        // An empty payload ends processing with no change.
                        if (datos.Length == 0) return;

                        // The payload is UTF-8 text with at least four colon-separated fields:
                        // protocol, model, software version and hardware version; fields after the
                        // fourth are ignored.
                        string[] strPartesFirmware = Encoding.UTF8.GetString(datos).Split(':');
                        if (strPartesFirmware.Length < 4)
                            return;

                        string protocol = strPartesFirmware[0];

                        // The model field is split on underscores into name, type and numeric
                        // version. For "P:M_T_3:S:H" this gives protocol "P", model "M", type "T",
                        // version 3, software "S" and hardware "H".
                        string[] strPartesModel = strPartesFirmware[1].Split('_');

                        string modelMILEVIA = strPartesModel[0];
                        string modelMILEVIAType = "";
                        if (strPartesModel.Length >= 2)
                        {
                            modelMILEVIAType = strPartesModel[1];
                        }
                        // Stays -1 when the version part is missing or is not an integer; a
                        // missing type stays an empty string.
                        int modelMILEVIAVersion = -1;
                        if (strPartesModel.Length >= 3)
                        {
                            if (int.TryParse(strPartesModel[2], out int zmodelMILEVIAVersion))
                            {
                                modelMILEVIAVersion = zmodelMILEVIAVersion;
                            }
                        }
                        string vsoft = strPartesFirmware[2];
                        string vhardware = strPartesFirmware[3];
                        //Graba versión hardware y software informadas por la estación
                        if (origen == _StationNumDevice)
                        {
                            // These are stored only when the sender is this station's own device
                            // number; replies from other addresses are parsed and then discarded.
                            _stationData.Info.Protocol = protocol;
                            _stationData.Info.Model = modelMILEVIA;
                            _stationData.Info.ModelType = modelMILEVIAType;
                            _stationData.Info.ModelVersion = modelMILEVIAVersion;
                            _stationData.Info.Version_Software = vsoft;
                            _stationData.Info.Version_Hardware = vhardware;
                        }
                        break;
                    }
                case 0x22:
                    {
                        // Each step of flash programming reports its completion through its own
                        // event, with no payload checked.
                        ClearingFlashFinishedEvent?.Invoke();
                        break;
                    }
                case 0x23:
                    {
                        AddressMemoryFlashFinishedEvent?.Invoke();
                        break;
                    }
                case 0x24:
                    {
                        DataMemoryFlashFinishedEvent?.Invoke();
                        break;
                    }
                case 0x25:
                    {
                        EndProgFinishedEvent?.Invoke();
                        break;
                    }
                case 0x30:
                    {
                        //CleanerMode
                        if (datos.Length != 1) break;

                        // The single payload byte is cast straight to the enum; a payload of any
                        // other length leaves the setting unchanged. The topic ends with the value
                        // formatted as text.
                        var questionPeElement = (CleanerMode)datos[0];
                        SetValueFromStation.SetValueAndNotify(ref _portData[numport].ToolSettings[numtool].CleanerMode,
                                                              questionPeElement,
                                                              string.Format("station/{0}/port/{1}/settings/cleanermode/{2}", _stationData.Info.UUID, numport, questionPeElement));
                        break;
                    }
                case 0x31:
                    {
                        break;
                    }
                case 0x32:
                    {
                        if (datos.Length != 1) break;

                        // Same pattern as cleaner mode, applied to the motor on/off status of the
                        // port.
                        var questionPeElement = (EvsaTix.General.OnOff)datos[0];
                        SetValueFromStation.SetValueAndNotify(ref _portData[numport].ToolStatus.MotorsOn,
                                                              questionPeElement,
                                                              string.Format("station/{0}/port/{1}/status/motors/{2}", _stationData.Info.UUID, numport, questionPeElement));
                        break;
                    }
                case 0x33:
                    {
                        break;
                    }
                case 0x38:
                    {
                        if (datos.Length != 1) break;

                        // Same one-byte pattern, applied to the door-open status of the port.
                        var questionPeElement = (EvsaTix.General.OnOff)datos[0];
                        SetValueFromStation.SetValueAndNotify(ref _portData[numport].ToolStatus.DoorOpen,
                                                              questionPeElement,
                                                              string.Format("station/{0}/port/{1}/status/dooropen/{2}", _stationData.Info.UUID, numport, questionPeElement));
                        break;
                    }
                case 0x50:
                case 0x51:
                    {
                        break;
                    }
                case 0x54:
                    {
                        // The whole payload is read as the UTF-8 name with no length check, so an
                        // empty payload sets an empty name.
                        string name = Encoding.UTF8.GetString(datos);
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Name,
                                                              name,
                                                              string.Format("station/{0}/settings/name/{1}",_stationData.Info.UUID, name));
                        break;
                    }
                case 0x55:
                    {
                        break;
                    }
                case 0xc0:
                    {
                        // The payload must hold exactly five 32-bit integers at byte offsets 0, 4,
                        // 8, 12 and 16, read in the machine's byte order by BitConverter.
                        if (datos.Length != 20) break;

                        // The first three counters are divided by 60 with integer division, so
                        // 3599 becomes 59 minutes; the two cycle counters are stored as received.
                        int contPlugMin = BitConverter.ToInt32(datos, 0x00) / 60;
                        SetValueFromStation.SetValueAndNotify(ref _portData[numport].Counters.ContPlugMinutes, contPlugMin, string.Format("station/{0}/port/{1}/counters/plugminutes/{2}",_stationData.Info.UUID,numport,contPlugMin));

                        int contContMin = BitConverter.ToInt32(datos, 0x04) / 60;
                        SetValueFromStation.SetValueAndNotify(ref _portData[numport].Counters.ContCleaningContinuousModeMinutes, contContMin, string.Format("station/{0}/port/{1}/counters/cleaningcontinuousmodeminutes/{2}",_stationData.Info.UUID,numport,contContMin));

                        int contDetMin = BitConverter.ToInt32(datos, 0x08) / 60;
                        SetValueFromStation.SetValueAndNotify(ref _portData[numport].Counters.ContCleaningDetectionModeMinutes, contDetMin, string.Format("station/{0}/port/{1}/counters/cleaningdetectionmodeminutes/{2}",_stationData.Info.UUID,numport,contDetMin));

                        int contWorkCycles = BitConverter.ToInt32(datos, 0x0c);
                        SetValueFromStation.SetValueAndNotify(ref _portData[numport].Counters.ContWorkCycles, contWorkCycles, string.Format("station/{0}/port/{1}/counters/workcycles/{2}",_stationData.Info.UUID,numport,contWorkCycles));

                        int contDoorOpenCycles = BitConverter.ToInt32(datos, 0x10);
                        SetValueFromStation.SetValueAndNotify(ref _portData[numport].Counters.ContDoorOpenCycles, contDoorOpenCycles, string.Format("station/{0}/port/{1}/counters/dooropencycles/{2}",_stationData.Info.UUID,numport,contDoorOpenCycles));
                        break;
                    }
                case 0xc1:
                    {
                        break;
                    }
                case 0xc2:
                    {
                        // Same five-integer layout as the totals, written into PartialCounters and
                        // published under a counterspartial topic.
                        if (datos.Length != 20) break;

                        int contPlugMin = BitConverter.ToInt32(datos, 0x00) / 60;
                        SetValueFromStation.SetValueAndNotify(ref _portData[numport].PartialCounters.ContPlugMinutes, contPlugMin, string.Format("station/{0}/port/{1}/counterspartial/plugminutes/{2}",_stationData.Info.UUID,numport,contPlugMin));

                        int contContMin = BitConverter.ToInt32(datos, 0x04) / 60;
                        SetValueFromStation.SetValueAndNotify(ref _portData[numport].PartialCounters.ContCleaningContinuousModeMinutes, contContMin, string.Format("station/{0}/port/{1}/counterspartial/cleaningcontinuousmodeminutes/{2}",_stationData.Info.UUID,numport,contContMin));

                        int contDetMin = BitConverter.ToInt32(datos, 0x08) / 60;
                        SetValueFromStation.SetValueAndNotify(ref _portData[numport].PartialCounters.ContCleaningDetectionModeMinutes, contDetMin, string.Format("station/{0}/port/{1}/counterspartial/cleaningdetectionmodeminutes/{2}",_stationData.Info.UUID,numport,contDetMin));

                        int contWorkCycles = BitConverter.ToInt32(datos, 0x0c);
                        SetValueFromStation.SetValueAndNotify(ref _portData[numport].PartialCounters.ContWorkCycles, contWorkCycles, string.Format("station/{0}/port/{1}/counterspartial/workcycles/{2}",_stationData.Info.UUID,numport,contWorkCycles));

                        int contDoorOpenCycles = BitConverter.ToInt32(datos, 0x10);
                        SetValueFromStation.SetValueAndNotify(ref _portData[numport].PartialCounters.ContDoorOpenCycles, contDoorOpenCycles, string.Format("station/{0}/port/{1}/counterspartial/dooropencycles/{2}",_stationData.Info.UUID,numport,contDoorOpenCycles));

                        break;
                    }
                case 0xc3:
                    {
                        break;
                    }
                case 0xe0:
                    {
                        // An empty payload ends processing with no change.
                        if (datos.Length == 0) return;

                        string result = Encoding.UTF8.GetString(datos);
                        string strValue;
                        // When the text contains a colon, the value is the second colon-separated
                        // field, trimmed; for "X:Y:Z" that is "Y". Otherwise the whole text is
                        // used, trimmed.
                        if (result.IndexOf(':') >= 0)
                            strValue = result.Split(':')[1].Trim();
                        else
                            strValue = result.Trim();

                        // Only "C", in either case, selects Computer; any other value selects
                        // TouchScreen. For example "MODE: c" becomes "c" and then Computer.
                        var questionPeElement = strValue.ToUpper() == "C"? ControlModeConnection.Computer : ControlModeConnection.TouchScreen;
                        // Unlike the other topics, this one ends with the enum's integer value
                        // rather than its name.
                        SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ControlMode,
                                                              questionPeElement,
                                                              string.Format("station/{0}/status/controlmode/{1}", _stationData.Info.UUID, (int)questionPeElement));
                        break;
                    }
                // Accepted without action.
                case 0xe1:
                case 0xe2:
                    {
                        break;
                    }
            }
        }
    }
}
