/*
 * Decodes reply frames from a soldering-station style device and writes what they carry into
 * shared station and port data. It also raises events for transaction, flash-programming and
 * file-transfer steps. ProcessMessageResponse first checks the source address, then looks up the
 * frame's stream number among messages sent earlier to learn which port and tool the reply
 * concerns; frames with no matching sent entry go on only for a small set of commands. A switch on
 * the command byte then checks the payload length and parses fixed offsets, mostly through
 * SetValueAndNotify with a topic path built from the station UUID, port and tool. Continuous-mode
 * samples are grouped per active port and queued on the trace list, using the port flags stored
 * when the continuous-mode status reply arrives.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections.Concurrent;
using LannoTia.Modules.CommunicationMILEVIA.Messages;
using EvsaTix.General;
using EvsaTix.Station;
using EvsaTix.Units;

namespace StationsMILEVIA.Frames
{
    /// <summary>
    /// Specialization of ReceiveFrame that adds only the command dispatch below; the station data,
    /// port array, trace list, communication object and device number it reads are all supplied
    /// through the base constructor.
    /// </summary>
    internal class ReceiveFrame02_HA : ReceiveFrame
    {

        #region "Constructors"

        /// <summary>
        /// Forwards every argument unchanged to the ReceiveFrame constructor; this type keeps no
        /// state of its own beyond what the base holds.
        /// </summary>
        internal ReceiveFrame02_HA(StationData stationData, PortData[] portData, DataMILEVIA.ContinuousModeQueueListStation traceList,
                                    LannoTia.Modules.CommunicationMILEVIA.StationCommunication.Station_Com station_Com, byte stationNumDevice)
                    : base(stationData, portData, traceList, station_Com, stationNumDevice)
        {
        }

        #endregion
        #region "Methods"

        // ================================================   Process Data Received   ================================================

        protected override void ProcessMessageResponse(UInt32 numstream, byte[] datos, byte command, byte origen)
        {

            //Validamos dirección origen:
            //- La direccion de origen nos la pasan en el campo addres del StationManager

            if (!IsValidSourceAddress(origen))
                return;

            // Both indexes default to 0, so a reply with no matching sent message, or one whose
            // sent payload was neither one nor two bytes long, updates port 0 and tool slot 0.
            int numPort = 0;
            int numTool = 0;

            StationMessage message;

            // -------------------- Al recibir un envio de datos se intenta identificar a traves del numero de Stream --------------------
            if (_station_Com.TryReadMessageSent(numstream, out message))
            {

                // The sent entry is removed on the first match, so a later frame carrying the same
                // stream number is treated as unsolicited and has to pass the command filter
                // below.
                _station_Com.DeleteMessageSent(numstream);
                // Se guarda el puerto y herramienta en la que se envió para poder ser usado despues
                if (message.Data.Length == 1)
                {
                    // A one-byte request payload held only the port number; for example a sent
                    // payload {2} makes this reply update _portData[2].
                    numPort = message.Data[0];
                }
                else if (message.Data.Length == 2)
                {
                    numPort = message.Data[0];
                    // With two bytes the second is the station's internal tool code: it is mapped
                    // to a generic tool for this station type and model, then SearchToolArray
                    // turns that into the ToolSettings index used by tool-level commands such as
                    // 0x39, 0x40 and 0x42.
                    numTool = SearchToolArray(CStationTools.GetGenericToolFromInternal(message.Data[1], _stationData.Info.StationType, _stationData.Info.Model));

                }

            }
            else
            {
                // Sin mensaje enviado asociado solo se procesan estos comandos
                if (command != 0x00 && command != 0x15 && command != 0x82 &&
                    command != 0x80 && command != 0x81 && command != 0x21)
                    return;
            }



            // -------------------- Segun el comando se realiza una acción o otra --------------------

            switch (command)
            {

                // Accepted even when no sent message matches, but nothing is stored or raised.
                case 0x00: break;                              //If NACK signal read, ERROR EN PUESTO

                // Acknowledgement that changes no data; it is not in the unsolicited list, so it
                // only gets here when its stream number matched.
                case 0x04: break;                              //If ACK signal read, OK EN PUESTO

                // Passes the stream number to EndedTransactionEvent; like every event raised in
                // this switch, it fires only when a handler is attached.
                case 0x06: //if End Message
                    if (EndedTransactionEvent != null) EndedTransactionEvent(numstream);
                    break;
                // A 0x15 frame is a NACK whose second payload byte names the rejected file
                // command: 0x90, 0x93, 0x94 and 0x98 go to their file event with a false result,
                // and anything else, including a payload of one byte or less, raises
                // NACKTransactionEvent with the stream number.
                case 0x15:

                    // The Length > 1 checks keep datos[1] in range; the 0x94 branch asks for four
                    // bytes because it also reads an Int32 starting at offset 0.
                    if (datos.Length > 1 && datos[1] == 0x90)
                    {
                        //Se recibio NACK al iniciar la lectura de archivo:
                        if (StartReadingFileEvent != null) StartReadingFileEvent(false, 0);
                    }
                    else if (datos.Length > 1 && datos[1] == 0x93)
                    {
                        //Se recibio NACK al iniciar la escritura de archivo:
                        if (StartWritingFileEvent != null) StartWritingFileEvent(false);
                    }
                    else if (datos.Length >= 4 && datos[1] == 0x94)
                    {
                        //Se recibio NACK al escribir bloque del archivo
                        if (BlockWritingFileEvent != null) BlockWritingFileEvent(BitConverter.ToInt32(datos, 0), false);
                    }
                    else if (datos.Length > 1 && datos[1] == 0x98)
                    {
                        //Se recibio NACK al eliminar archivo
                        if (DeletedFileNameEvent != null) DeletedFileNameEvent(false);
                    }
                    else
                    {
                        //Si no es de ninguno de los casos anteriors, avisar de NACK generico
                        if (NACKTransactionEvent != null) NACKTransactionEvent(numstream);
                    }


                    break;

                case 0x16: break;                              //OP in progress


                // The whole payload is handed to ClsStationUID and its UID replaces
                // _stationData.Info.UUID, which every notification topic built later in this
                // switch embeds.
                case 0x1E: //UID

                    DataMILEVIA.ClsStationUID devCode = new DataMILEVIA.ClsStationUID(datos);

                    _stationData.Info.UUID = devCode.UID;

                    break;


                // 0x1F and 0x20 share one empty branch: they are accepted but nothing is decoded.
                case 0x1F:
                case 0x20:

                    break;

                // Device info arrives as colon-separated UTF-8 text in the order protocol, model
                // field, software version, hardware version; fewer than four fields leaves the
                // branch with nothing stored, and fields past the fourth are ignored.
                case 0x21: //Device Info
                    if (datos.Length > 0)
                    {

                        string devInfo = Encoding.UTF8.GetString(datos);
                        string[] devInfoLines = devInfo.Split(':');

                        if (devInfoLines.Length < 4) break;

                        string protocol = devInfoLines[0];


                        string devModelType = "";

                        // The model field is split again on '_': for example "X:ABC_T_2:S:H"
                        // yields model "ABC", type "T" and version 2, while a field of just "ABC"
                        // yields an empty type and version -1.
                        string[] strAuxModel = devInfoLines[1].Split('_');
                        string strModel = strAuxModel[0];

                        if (strAuxModel.Length > 1)
                        {
                            devModelType = strAuxModel[1];
                        }

                        // -1 stays when the third part is missing or not an integer, so "ABC_T_v2"
                        // still leaves ModelVersion at -1.
                        int devModelVersion = -1;
                        if (strAuxModel.Length > 2)
                        {
                            if (int.TryParse(strAuxModel[2], out int intModelVersion))
                            {
                                devModelVersion = intModelVersion;
                            }
                        }

                        // A lone "{0}" format returns the field text as it is.
                        string strDevVer = String.Format("{0}", devInfoLines[2]);
                        string strDevHwVer = devInfoLines[3];

                        // Only a frame from the station's own device number updates Info; info
                        // from other addresses is parsed and dropped. Since 0x21 passes the
                        // unsolicited filter, this can happen without a request having been sent.
                        if (origen == _StationNumDevice)
                        {
                            _stationData.Info.Protocol = protocol;

                            _stationData.Info.Model = strModel;
                            _stationData.Info.ModelType = devModelType;
                            _stationData.Info.ModelVersion = devModelVersion;

                            _stationData.Info.Version_Software = strDevVer;

                            _stationData.Info.Version_Hardware = strDevHwVer;
                        }

                    }

                    break;

                case 0x22:
                    if (ClearingFlashFinishedEvent != null) ClearingFlashFinishedEvent();
                    break;

                case 0x23:
                    if (AddressMemoryFlashFinishedEvent != null) AddressMemoryFlashFinishedEvent();
                    break;

                case 0x24:
                    if (DataMemoryFlashFinishedEvent != null) DataMemoryFlashFinishedEvent();
                    break;

                case 0x25:
                    if (EndProgFinishedEvent != null) EndProgFinishedEvent();
                    break;

                // Status frame layout: byte 0 tool code, byte 1 error code, 16-bit values at
                // offsets 2, 4, 6, 8 and 10, byte 12 the status flags and, in the 16-byte form,
                // byte 15 the change flags; any other length leaves everything untouched.
                case 0x30:      //Read status

                    if (datos.Length != 14 && datos.Length != 16) break;


                    //- Obtener la herramienta
                    CStationTools.GenericStationTools tool_1 = CStationTools.GetGenericToolFromInternal(datos[0], _stationData.Info.StationType, _stationData.Info.Model);

                    // Tool and error go through SetValueAndNotify with a topic such as
                    // station/<UUID>/port/<n>/status/connectedtool/<tool>, so they depend on UUID
                    // having been set by a 0x1E reply.
                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.ConnectedTool, tool_1, String.Format("station/{0}/port/{1}/status/connectedtool/{2}", _stationData.Info.UUID, numPort, tool_1));


                    //- Obtener el Error
                    CToolError.ToolError error = CToolError.GetToolErrorFromInternal(datos[1], _stationData.Info.StationType);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.ToolError, error, String.Format("station/{0}/port/{1}/status/toolerror/{2}", _stationData.Info.UUID, numPort, error));


                    // Unlike tool and error, the five measured values are assigned directly and
                    // not passed to SetValueAndNotify. BitConverter reads in host byte order, so
                    // on a little-endian host bytes 0x2C,0x01 at offset 2 give ActualTemp.UTI 300.
                    _portData[numPort].ToolStatus.ActualTemp.UTI = (int)BitConverter.ToUInt16(datos, 2);

                    _portData[numPort].ToolStatus.ProtectionTC_Temp.UTI = (int)BitConverter.ToUInt16(datos, 4);

                    _portData[numPort].ToolStatus.Power_x_Mil = BitConverter.ToUInt16(datos, 6);

                    _portData[numPort].ToolStatus.Flow_x_Mil = BitConverter.ToUInt16(datos, 8);

                    _portData[numPort].ToolStatus.TimeToStop = BitConverter.ToUInt16(datos, 10);

                    //Estados de la Herramienta
                    byte AuxStatus = datos[12];

                    //-Estado Heater
                    OnOff OnOffValue = (OnOff)((byte)(AuxStatus & 1));
                    // Each flag in byte 12 is masked, shifted down to 0 or 1 and cast to OnOff:
                    // bit 0 heater, 1 heater requested, 2 cooling, 3 suction, 4 suction requested,
                    // 5 pedal connected, 6 pedal status, 7 stand; for example 0x05 gives 1 for
                    // heater and cooling and 0 for the rest.
                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.HeaterStatus_OnOff, OnOffValue, String.Format("station/{0}/port/{1}/status/heater/{2}", _stationData.Info.UUID, numPort, OnOffValue));

                    //-Estado Heater solicitado
                    OnOffValue = (OnOff)(byte)((AuxStatus & 2) >> 1);
                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.HeaterRequestedStatus_OnOff, OnOffValue, String.Format("station/{0}/port/{1}/status/heaterrequested/{2}", _stationData.Info.UUID, numPort, OnOffValue));

                    //-Estado Cooling
                    OnOffValue = (OnOff)(byte)((AuxStatus & 4) >> 2);
                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.CoolingStatus_OnOff, OnOffValue, String.Format("station/{0}/port/{1}/status/cooling/{2}", _stationData.Info.UUID, numPort, OnOffValue));

                    //-Estado Succion
                    OnOffValue = (OnOff)(byte)((AuxStatus & 8) >> 3);
                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.SuctionStatus_OnOff, OnOffValue, String.Format("station/{0}/port/{1}/status/suction/{2}", _stationData.Info.UUID, numPort, OnOffValue));

                    //-Estado Succion solicitado
                    OnOffValue = (OnOff)(byte)((AuxStatus & 16) >> 4);
                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.SuctionRequestedStatus_OnOff, OnOffValue, String.Format("station/{0}/port/{1}/status/suctionrequested/{2}", _stationData.Info.UUID, numPort, OnOffValue));

                    //-Estado Pedal
                    OnOffValue = (OnOff)(byte)((AuxStatus & 32) >> 5);
                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.PedalConnected_OnOff, OnOffValue, String.Format("station/{0}/port/{1}/status/pedalconnected/{2}", _stationData.Info.UUID, numPort, OnOffValue));

                    //-Estado Pedal
                    OnOffValue = (OnOff)(byte)((AuxStatus & 64) >> 6);
                    // Bit 6 (mask 64) feeds PedalStatus_OnOff, while bit 5 above feeds
                    // PedalConnected_OnOff, although both carry the same pedal label.
                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.PedalStatus_OnOff, OnOffValue, String.Format("station/{0}/port/{1}/status/pedalstatus/{2}", _stationData.Info.UUID, numPort, OnOffValue));

                    //-Estado Stand
                    OnOffValue = (OnOff)(byte)((AuxStatus & 128) >> 7);
                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.Stand_OnOff, OnOffValue, String.Format("station/{0}/port/{1}/status/stand/{2}", _stationData.Info.UUID, numPort, OnOffValue));


                    //Cuando se recibe un status en concreto, quiere decir que el dispositivo no es detectable por UDP, pero si da la informacion de estado
                    if (datos.Length == 16)
                    {
                        // Receiving the 16-byte form sets ChangesStatusInformation to true;
                        // nothing in this method sets it back to false.
                        _stationData.Info.Features.ChangesStatusInformation = true;

                        // Byte 15 flags: 0x01 selected temperature, 0x02 station parameters, 0x04
                        // to 0x20 tool parameters for tool indexes 0 to 3, 0x80 counters. Several
                        // set flags raise several events, so 0x06 raises the station-parameter
                        // event and the tool-parameter event for index 0; bit 0x40 is not checked.
                        if ((datos[15] & 0x01) > 0) { if (Changed_SelectedTemperatureEvent != null) Changed_SelectedTemperatureEvent(); }


                        if ((datos[15] & 0x02) > 0) { if (Changed_StationParametersEvent != null) Changed_StationParametersEvent(); }


                        if ((datos[15] & 0x04) > 0) { if (Changed_ToolParamEvent != null) Changed_ToolParamEvent(0); }


                        if ((datos[15] & 0x08) > 0) { if (Changed_ToolParamEvent != null) Changed_ToolParamEvent(1); }


                        if ((datos[15] & 0x10) > 0) { if (Changed_ToolParamEvent != null) Changed_ToolParamEvent(2); }


                        if ((datos[15] & 0x20) > 0) { if (Changed_ToolParamEvent != null) Changed_ToolParamEvent(3); }


                        // The return after the counters event leaves the method; since nothing
                        // follows the switch, this ends the same way as the break below.
                        if ((datos[15] & 0x80) > 0) { if (Changed_CountersEvent != null) { Changed_CountersEvent(); return; } }
                    }
                    break;


                // Byte 0 equal to 0x01 gives 1 and any other value gives 0; the same profile mode
                // is then written to every tool slot of the port, each with its own topic carrying
                // the slot index.
                case 0x33:  // read Station/Tool settings (Profile Mode ON/OFF)

                    if (datos.Length != 2) break;

                    //Profile mode ON/OFF
                    OnOff profileMode = (OnOff)((datos[0] == 0x01) ? (byte)1 : (byte)0);
                    for (int iTool = 0; iTool < _portData[numPort].ToolSettings.Length; iTool++)
                    {

                        SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[iTool].ProfileMode, profileMode, String.Format("station/{0}/port/{1}/settings/{2}/tool/profilemode/on/{3}", _stationData.Info.UUID, numPort, iTool, profileMode));

                    }


                    break;

                // Set and save replies like this one are accepted without changing any stored
                // value.
                case 0x34: break;       // Set Station/Tool settings (Profile Mode ON/OFF)

                // Byte 0 of 0x01 means heater on and cooling off, 0x00 both off, and 0x02 heater
                // off and cooling on; any other value updates nothing. In each branch the local
                // named Off holds the heater value.
                case 0x35: // SET DEVICE AS HOT/COLD
                    if (datos.Length != 2) break;
                    if (datos[0] == 0x01) // ---------- HOT ----------
                    {
                        OnOff Off = OnOff.ON;
                        OnOff Cooling = OnOff.OFF;

                        SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.HeaterStatus_OnOff, Off, String.Format("station/{0}/port/{1}/status/heater/{2}", _stationData.Info.UUID, numPort, Off));

                        SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.CoolingStatus_OnOff, Cooling, String.Format("station/{0}/port/{1}/status/cooling/{2}", _stationData.Info.UUID, numPort, Cooling));

                    }
                    else if (datos[0] == 0x00) // ---------- COLD ----------
                    {
                        OnOff Off = OnOff.OFF;
                        OnOff Cooling = OnOff.OFF;

                        SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.HeaterStatus_OnOff, Off, String.Format("station/{0}/port/{1}/status/heater/{2}", _stationData.Info.UUID, numPort, Off));

                        SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.CoolingStatus_OnOff, Cooling, String.Format("station/{0}/port/{1}/status/cooling/{2}", _stationData.Info.UUID, numPort, Cooling));

                    }
                    else if (datos[0] == 0x02)  // ---------- COOLING ----------
                    {
                        OnOff Off = OnOff.OFF;
                        OnOff Cooling = OnOff.ON;

                        SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.HeaterStatus_OnOff, Off, String.Format("station/{0}/port/{1}/status/heater/{2}", _stationData.Info.UUID, numPort, Off));

                        SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.CoolingStatus_OnOff, Cooling, String.Format("station/{0}/port/{1}/status/cooling/{2}", _stationData.Info.UUID, numPort, Cooling));

                    }
                    break;

                case 0x36:
                    break;

                case 0x37: //SET SUCTION ON/OFF
                    if (datos.Length != 2) break;

                    // Only 0x01 counts as on; any other byte becomes the 0 value of OnOff.
                    OnOff SuctionValue = (OnOff)((datos[0] == 0x01) ? (byte)1 : (byte)0);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.SuctionStatus_OnOff, SuctionValue, String.Format("station/{0}/port/{1}/status/suction/{2}", _stationData.Info.UUID, numPort, SuctionValue));

                    break;

                case 0x38: break;

                // Writes the tool slot taken from the sent message; byte 0 is cast straight to
                // ToolExternalTCMode and bytes 1 and 2 are not read.
                case 0x39:  // set ExternalTC mode
                    if (datos.Length != 3) break;

                    ToolExternalTCMode ctm = (ToolExternalTCMode)datos[0];

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].ExternalTCMode, ctm, String.Format("station/{0}/port/{1}/settings/{2}/tool/externaltc/mode/on/{3}", _stationData.Info.UUID, numPort, numTool, ctm));


                    break;


                case 0x3A: break;

                // Levels frame: byte 0 levels on, byte 1 selected level, then three 7-byte blocks
                // at offsets 2, 9 and 16, each an on byte followed by 16-bit temperature, flow and
                // external temperature; bytes 23 and 24 are not read.
                case 0x40: //Read Levels

                    if (datos.Length != 25) break;

                    OnOff level_OnOff = (OnOff)datos[0];

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].Levels.LevelsOnOff, level_OnOff, String.Format("station/{0}/port/{1}/settings/{2}/tool/levels/on/{3}", _stationData.Info.UUID, numPort, numTool, level_OnOff));


                    ToolTemperatureLevels level_Select = (ToolTemperatureLevels)datos[1];

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].Levels.LevelsTempSelect, level_Select, String.Format("station/{0}/port/{1}/settings/{2}/tool/levels/tempselect/{3}", _stationData.Info.UUID, numPort, numTool, level_Select));


                    //Level A
                    OnOff oLevelA = (OnOff)datos[2];

                    // Level A fills index 0 of each Levels array, B index 1 and C index 2; the
                    // topic carries the index as the text "0", "1" or "2".
                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].Levels.LevelsTempOnOff[0], oLevelA, String.Format("station/{0}/port/{1}/settings/{2}/tool/levels/{3}/on/{4}", _stationData.Info.UUID, numPort, numTool, "0", oLevelA));


                    // On a little-endian host bytes 0xF4,0x01 at offsets 3 and 4 give a level A
                    // temperature of 500.
                    CTemperature dLevelA = new CTemperature((int)BitConverter.ToUInt16(datos, 3));

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].Levels.LevelsTemp[0], dLevelA, String.Format("station/{0}/port/{1}/settings/{2}/tool/levels/{3}/temp/{4}", _stationData.Info.UUID, numPort, numTool, "0", dLevelA.UTI));


                    ushort fLevelA = BitConverter.ToUInt16(datos, 5);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].Levels.LevelsFlow[0], (int)fLevelA, String.Format("station/{0}/port/{1}/settings/{2}/tool/levels/{3}/flow/{4}", _stationData.Info.UUID, numPort, numTool, "0", fLevelA));


                    CTemperature dExtTLevelA = new CTemperature((int)BitConverter.ToUInt16(datos, 7));

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].Levels.LevelsExtTemp[0], dExtTLevelA, String.Format("station/{0}/port/{1}/settings/{2}/tool/levels/{3}/exttemp/{4}", _stationData.Info.UUID, numPort, numTool, "0", dExtTLevelA.UTI));



                    //Level B
                    OnOff oLevelB = (OnOff)datos[9];

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].Levels.LevelsTempOnOff[1], oLevelB, String.Format("station/{0}/port/{1}/settings/{2}/tool/levels/{3}/on/{4}", _stationData.Info.UUID, numPort, numTool, "1", oLevelB));


                    CTemperature dLevelB = new CTemperature((int)BitConverter.ToUInt16(datos, 10));

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].Levels.LevelsTemp[1], dLevelB, String.Format("station/{0}/port/{1}/settings/{2}/tool/levels/{3}/temp/{4}", _stationData.Info.UUID, numPort, numTool, "1", dLevelB.UTI));


                    ushort fLevelB = BitConverter.ToUInt16(datos, 12);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].Levels.LevelsFlow[1], (int)fLevelB, String.Format("station/{0}/port/{1}/settings/{2}/tool/levels/{3}/flow/{4}", _stationData.Info.UUID, numPort, numTool, "1", fLevelB));


                    CTemperature dExtTLevelB = new CTemperature((int)BitConverter.ToUInt16(datos, 14));

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].Levels.LevelsExtTemp[1], dExtTLevelB, String.Format("station/{0}/port/{1}/settings/{2}/tool/levels/{3}/exttemp/{4}", _stationData.Info.UUID, numPort, numTool, "1", dExtTLevelB.UTI));



                    //Level C
                    OnOff oLevelC = (OnOff)datos[16];

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].Levels.LevelsTempOnOff[2], oLevelC, String.Format("station/{0}/port/{1}/settings/{2}/tool/levels/{3}/on/{4}", _stationData.Info.UUID, numPort, numTool, "2", oLevelC));


                    CTemperature dLevelC = new CTemperature((int)BitConverter.ToUInt16(datos, 17));

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].Levels.LevelsTemp[2], dLevelC, String.Format("station/{0}/port/{1}/settings/{2}/tool/levels/{3}/temp/{4}", _stationData.Info.UUID, numPort, numTool, "2", dLevelC.UTI));


                    ushort fLevelC = BitConverter.ToUInt16(datos, 19);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].Levels.LevelsFlow[2], (int)fLevelC, String.Format("station/{0}/port/{1}/settings/{2}/tool/levels/{3}/flow/{4}", _stationData.Info.UUID, numPort, numTool, "2", fLevelC));


                    CTemperature dExtTLevelC = new CTemperature((int)BitConverter.ToUInt16(datos, 21));

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].Levels.LevelsExtTemp[2], dExtTLevelC, String.Format("station/{0}/port/{1}/settings/{2}/tool/levels/{3}/exttemp/{4}", _stationData.Info.UUID, numPort, numTool, "2", dExtTLevelC.UTI));



                    break;

                case 0x41: break;        // save levels

                case 0x42:

                    if (datos.Length != 4) break;

                    // Read as signed 16-bit, so an adjustment below zero is kept: bytes 0xF6,0xFF
                    // give -10. Bytes 2 and 3 are not read.
                    CTemperature actualAdjusttemp = new CTemperature(BitConverter.ToInt16(datos, 0));

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].AdjustTemp, actualAdjusttemp, String.Format("station/{0}/port/{1}/settings/{2}/tool/adjusttemp/{3}", _stationData.Info.UUID, numPort, numTool, actualAdjusttemp.UTI));


                    break;

                case 0x43: break;           //Save Adjust Temp 


                case 0x44:

                    if (datos.Length != 4) break;

                    // Same signed read, but TimeToStop is assigned directly with no notification.
                    _portData[numPort].ToolSettings[numTool].TimeToStop = BitConverter.ToInt16(datos, 0);

                    break;

                case 0x45: break;           //Save Tool TimeToSleep


                case 0x46:

                    if (datos.Length != 3) break;

                    // CToolStartMode decodes byte 0 into the tool-button and pedal start settings,
                    // and each is notified under its own topic.
                    CToolStartMode ctsm = new CToolStartMode(datos[0]);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].StartMode.ToolButton, ctsm.ToolButton, String.Format("station/{0}/port/{1}/settings/{2}/tool/startmode/toolbutton/{3}", _stationData.Info.UUID, numPort, numTool, ctsm.ToolButton));

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolSettings[numTool].StartMode.Pedal, ctsm.Pedal, String.Format("station/{0}/port/{1}/settings/{2}/tool/startmode/pedal/{3}", _stationData.Info.UUID, numPort, numTool, ctsm.Pedal));

                    break;

                case 0x47: break;       // Save Mode Start


                case 0x50:

                    if (datos.Length != 3) break;

                    // Unsigned 16-bit selected temperature from bytes 0 and 1; the third byte is
                    // not read.
                    CTemperature temp_s = new CTemperature(BitConverter.ToUInt16(datos, 0));

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.SelectedTemp, temp_s, String.Format("station/{0}/port/{1}/status/selectedtemp/{2}", _stationData.Info.UUID, numPort, temp_s.UTI));

                    break;

                case 0x51: break;               //Set Selected Temperature as an specific temperatura RAW (In FFFF it changes to Hibernation Temp)

                case 0x52:
                    if (datos.Length != 3) break;
                    // The single reads of actual temperature here, power in 0x54 and flow in 0x5D
                    // are assigned directly, matching how the 0x30 status frame writes the same
                    // fields.
                    _portData[numPort].ToolStatus.ActualTemp.UTI = (int)BitConverter.ToUInt16(datos, 0);
                    break;

                case 0x54:

                    if (datos.Length != 3) break;

                    _portData[numPort].ToolStatus.Power_x_Mil = BitConverter.ToUInt16(datos, 0);

                    break;

                // 0x55 and 0x56 repeat the tool and error decoding of 0x30 alone, each from byte 0
                // of a 2-byte payload.
                case 0x55:
                    if (datos.Length != 2) break;

                    //- Obtener la herramienta
                    CStationTools.GenericStationTools tool = CStationTools.GetGenericToolFromInternal(datos[0], _stationData.Info.StationType, _stationData.Info.Model);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.ConnectedTool, tool, String.Format("station/{0}/port/{1}/status/connectedtool/{2}", _stationData.Info.UUID, numPort, tool));
                    break;

                case 0x56:
                    if (datos.Length != 2) break;

                    //- Obtener el Error
                    CToolError.ToolError toolError = CToolError.GetToolErrorFromInternal(datos[0], _stationData.Info.StationType);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.ToolError, toolError, String.Format("station/{0}/port/{1}/status/toolerror/{2}", _stationData.Info.UUID, numPort, toolError));

                    break;

                // Decodes the same eight flags as byte 12 of the 0x30 frame, here from byte 0; for
                // example 0x80 sets only the stand flag to 1.
                case 0x57:

                    if (datos.Length != 2) break;

                    //Heater Status
                    OnOff lastHeaterStatus = (OnOff)(byte)(datos[0] & 0x01);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.HeaterStatus_OnOff, lastHeaterStatus, String.Format("station/{0}/port/{1}/status/heater/{2}", _stationData.Info.UUID, numPort, lastHeaterStatus));


                    //Heater Requested Status
                    OnOff lastHeaterRequestedStatus = (OnOff)(byte)((datos[0] & 0x02) >> 1);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.HeaterRequestedStatus_OnOff, lastHeaterRequestedStatus, String.Format("station/{0}/port/{1}/status/heaterrequested/{2}", _stationData.Info.UUID, numPort, lastHeaterRequestedStatus));


                    //Cooling Status
                    OnOff lastCoolingStatus = (OnOff)(byte)((datos[0] & 0x04) >> 2);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.CoolingStatus_OnOff, lastCoolingStatus, String.Format("station/{0}/port/{1}/status/cooling/{2}", _stationData.Info.UUID, numPort, lastCoolingStatus));


                    //Suction Status
                    OnOff lastSuctionStatus = (OnOff)(byte)((datos[0] & 0x08) >> 3);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.SuctionStatus_OnOff, lastSuctionStatus, String.Format("station/{0}/port/{1}/status/suction/{2}", _stationData.Info.UUID, numPort, lastSuctionStatus));


                    //Suction Requested Status
                    OnOff lastSuctionRequestedStatus = (OnOff)(byte)((datos[0] & 0x10) >> 4);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.SuctionRequestedStatus_OnOff, lastSuctionRequestedStatus, String.Format("station/{0}/port/{1}/status/suctionrequested/{2}", _stationData.Info.UUID, numPort, lastSuctionRequestedStatus));


                    //Pedal Connected Status
                    OnOff lastPedalConnectedStatus = (OnOff)(byte)((datos[0] & 0x20) >> 5);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.PedalConnected_OnOff, lastPedalConnectedStatus, String.Format("station/{0}/port/{1}/status/pedalconnected/{2}", _stationData.Info.UUID, numPort, lastPedalConnectedStatus));


                    //Pedal Status Status
                    OnOff lastPedalStatusStatus = (OnOff)(byte)((datos[0] & 0x40) >> 6);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.PedalStatus_OnOff, lastPedalStatusStatus, String.Format("station/{0}/port/{1}/status/pedalstatus/{2}", _stationData.Info.UUID, numPort, lastPedalStatusStatus));


                    //Stand Status
                    OnOff lastStandStatus = (OnOff)(byte)((datos[0] & 0x80) >> 7);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.Stand_OnOff, lastStandStatus, String.Format("station/{0}/port/{1}/status/stand/{2}", _stationData.Info.UUID, numPort, lastStandStatus));


                    break;

                case 0x58: break;                           //desconexion forzada de la herramienta


                case 0x59:

                    if (datos.Length != 3) break;

                    // The unsigned read is widened to Int32, so the selected flow ranges from 0 to
                    // 65535.
                    Int32 currentFlow_x_Mil = BitConverter.ToUInt16(datos, 0);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.SelectedFlow_x_Mil, currentFlow_x_Mil, String.Format("station/{0}/port/{1}/status/selectedflowxmil/{2}", _stationData.Info.UUID, numPort, currentFlow_x_Mil));

                    break;

                case 0x5A: break;               //Set Selected Flow in x/mil


                case 0x5B:

                    if (datos.Length != 3) break;

                    CTemperature sExtTempValue = new CTemperature(BitConverter.ToUInt16(datos, 0));

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.SelectedExtTemp, sExtTempValue, String.Format("station/{0}/port/{1}/status/selectedexttemp/{2}", _stationData.Info.UUID, numPort, sExtTempValue.UTI));


                    break;

                case 0x5C: break;              //Set Selected External Temperature
                case 0x5D:


                    if (datos.Length != 3) break;

                    _portData[numPort].ToolStatus.Flow_x_Mil = BitConverter.ToUInt16(datos, 0);

                    break;

                case 0x5E: break;           //Set Selected Flow x/Mil RAW

                case 0x5F:

                    if (datos.Length != 3) break;

                    Int32 actualExtTemp = (Int32)BitConverter.ToUInt16(datos, 0);

                    // A raw 0xFFFF is stored as 0; every other value passes through unchanged.
                    if (actualExtTemp == 0xFFFF) actualExtTemp = 0;

                    _portData[numPort].ToolStatus.ActualExtTemp.UTI = actualExtTemp;
                    break;

                case 0x60:

                    if (datos.Length != 1) break;

                    OnOff rm = (OnOff)datos[0];

                    // Station-level value, so the topic has no port segment and numPort plays no
                    // part.
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.RemoteMode, rm, String.Format("station/{0}/status/remotemode/{1}", _stationData.Info.UUID, rm));

                    break;

                case 0x61: break;             //Set RemoteMode


                #region "Continuous Mode"

                case 0x80: break; // CONTINUOUS MODE ON

                case 0x81: break; // CONTINUOUS MODE OFF

                // Accepted without a matching sent message. Byte 0 is the speed and byte 1 a port
                // mask passed to SetPortsFromByte; the port1 to port4 flags it sets decide how
                // many blocks the 0x84 branch expects.
                case 0x82:

                    if (datos.Length != 2) break;



                    //Se informa de 2 bytes, speed y puertos activos
                    if (origen == _StationNumDevice)
                    {
                        _stationData.Status.ContinuousModeStatus.speed = (CContinuousModeStatus.SpeedContinuousMode)datos[0];
                        _stationData.Status.ContinuousModeStatus.SetPortsFromByte(datos[1]);
                    }


                    break;

                case 0x83: break;    // CONTINUOUS MODE UPDATE

                case 0x84:           // RECEIVED CONTINUOUS MODE DATA

                    // Samples are decoded only from the station's own device number; frames from
                    // other addresses are dropped.
                    if (origen == _StationNumDevice)
                    {

                        //- Miramos cuántos puertos hemos pedido medidas para generar el objeto de ContinuousModeData
                        int portCount = _stationData.Status.ContinuousModeStatus.PortCount();

                        // ports lists the active port indexes in order: with port1 and port3
                        // active, portCount is 2 and ports becomes {(Port)0, (Port)2}, so payload
                        // block 0 belongs to the first and block 1 to the third port.
                        Port[] ports = new Port[portCount];

                        //- Esto va de esta manera para que salga en el mismo orden que lo hemos mandado
                        bool[] activePorts = new bool[] { _stationData.Status.ContinuousModeStatus.port1, _stationData.Status.ContinuousModeStatus.port2, _stationData.Status.ContinuousModeStatus.port3, _stationData.Status.ContinuousModeStatus.port4 };

                        int portIndex = 0;

                        // Index i from 0 to 3 follows port1 to port4, which fixes the order of the
                        // blocks in the payload.
                        for (int i = 0; i <= 3; i++)
                        {
                            if (activePorts[i])
                            {
                                ports[portIndex] = (Port)i;

                                portIndex += 1;
                            }
                        }


                        // Each port block is 14 bytes after a leading sequence byte: six 16-bit
                        // values at block offsets 0 to 10 (temperature, flow, power, external TC1,
                        // external TC2, time to stop) and a status byte at offset 12; byte 13 is
                        // not read. Payloads shorter than 15 bytes queue nothing.
                        int tamBloque = 14;

                        if (datos.Length >= 1 + tamBloque) //1 del nSigno
                        {



                            ContinuousModeData cmd = new ContinuousModeData();
                            // Every slot gets a fresh ContinuousModePortData_HA, and its port is
                            // set before the length check, so a port whose block is cut off still
                            // appears with only its port number and default fields.
                            cmd.data = new ContinuousModePortData_HA[portCount];

                            for (int np = 0; np < portCount; np++)
                            {
                                cmd.data[np] = new ContinuousModePortData_HA();
                            }




                            int iByteInicioTrama;
                            int auxValue = 0;

                            for (int iPort = 0; iPort <= portCount - 1; iPort++)
                            {
                                ((ContinuousModePortData_HA)cmd.data[iPort]).port = ports[iPort];

                                //Detectar el inicio de puerto -------------------
                                iByteInicioTrama = 1 + (iPort * tamBloque);

                                // Keeps the status byte at block offset 12 inside the payload;
                                // with two ports and 20 bytes, the second block starts at 15 and
                                // 27 is not below 20, so that block is skipped.
                                if (iByteInicioTrama + 12 < datos.Length)
                                {
                                    //actual temperature
                                    auxValue = Convert.ToInt32(Convert.ToInt32(datos[iByteInicioTrama + 1]) << 8 | Convert.ToInt32(datos[iByteInicioTrama]));
                                    ((ContinuousModePortData_HA)cmd.data[iPort]).temperature = new CTemperature(auxValue);

                                    //flow x Mil
                                    iByteInicioTrama = 1 + (iPort * tamBloque) + 2;
                                    // Bytes are joined low byte first whatever the host order:
                                    // 0x2C followed by 0x01 gives 0x012C, which is 300.
                                    auxValue = Convert.ToInt32(Convert.ToInt32(datos[iByteInicioTrama + 1]) << 8 | Convert.ToInt32(datos[iByteInicioTrama]));
                                    ((ContinuousModePortData_HA)cmd.data[iPort]).flow = auxValue;

                                    //power x Mil
                                    iByteInicioTrama = 1 + (iPort * tamBloque) + 2 + 2;
                                    auxValue = Convert.ToInt32(Convert.ToInt32(datos[iByteInicioTrama + 1]) << 8 | Convert.ToInt32(datos[iByteInicioTrama]));
                                    ((ContinuousModePortData_HA)cmd.data[iPort]).power = auxValue;

                                    //ExternalTC1 Temp Value
                                    iByteInicioTrama = 1 + (iPort * tamBloque) + 2 + 2 + 2;
                                    auxValue = Convert.ToInt32(Convert.ToInt32(datos[iByteInicioTrama + 1]) << 8 | Convert.ToInt32(datos[iByteInicioTrama]));
                                    // A raw 0xFFFF external TC value becomes 0, as in the 0x5F
                                    // branch; the same applies to TC2 below.
                                    if (auxValue == 0xFFFF) auxValue = 0;

                                    ((ContinuousModePortData_HA)cmd.data[iPort]).externalTC1_Temp = new CTemperature(auxValue);

                                    //ExternalTC2 Temp Value
                                    iByteInicioTrama = 1 + (iPort * tamBloque) + 2 + 2 + 2 + 2;
                                    auxValue = Convert.ToInt32(Convert.ToInt32(datos[iByteInicioTrama + 1]) << 8 | Convert.ToInt32(datos[iByteInicioTrama]));
                                    if (auxValue == 0xFFFF) auxValue = 0;

                                    ((ContinuousModePortData_HA)cmd.data[iPort]).externalTC2_Temp = new CTemperature(auxValue);

                                    //time to stop
                                    iByteInicioTrama = 1 + (iPort * tamBloque) + 2 + 2 + 2 + 2 + 2;
                                    auxValue = Convert.ToInt32(Convert.ToInt32(datos[iByteInicioTrama + 1]) << 8 | Convert.ToInt32(datos[iByteInicioTrama]));
                                    ((ContinuousModePortData_HA)cmd.data[iPort]).timeToStop = auxValue;

                                    //Status

                                    iByteInicioTrama = 1 + (iPort * tamBloque) + 2 + 2 + 2 + 2 + 2 + 2;
                                    // Flags are tested in order and the first hit wins, so 0x06
                                    // yields SUCTION_START even though the cooling bit is also
                                    // set; a zero status byte falls through to NOT_DEFINED.
                                    if ((datos[iByteInicioTrama] & 0x01) == 0x01)
                                    {
                                        ((ContinuousModePortData_HA)cmd.data[iPort]).status = ToolStatus_HA.TOOLSTATUS_HEATING;
                                    }
                                    else if ((datos[iByteInicioTrama] & 0x02) == 0x02)
                                    {
                                        ((ContinuousModePortData_HA)cmd.data[iPort]).status = ToolStatus_HA.TOOLSTATUS_SUCTION_START;
                                    }
                                    else if ((datos[iByteInicioTrama] & 0x04) == 0x04)
                                    {
                                        ((ContinuousModePortData_HA)cmd.data[iPort]).status = ToolStatus_HA.TOOLSTATUS_COOLING;
                                    }
                                    else if ((datos[iByteInicioTrama] & 0x08) == 0x08)
                                    {
                                        ((ContinuousModePortData_HA)cmd.data[iPort]).status = ToolStatus_HA.TOOLSTATUS_SUCTION_END;
                                    }
                                    else if ((datos[iByteInicioTrama] & 22) == 0x10)
                                    {
                                        ((ContinuousModePortData_HA)cmd.data[iPort]).status = ToolStatus_HA.TOOLSTATUS_TOOL_STAND0;
                                    }
                                    else if ((datos[iByteInicioTrama] & 50) == 0x20)
                                    {
                                        ((ContinuousModePortData_HA)cmd.data[iPort]).status = ToolStatus_HA.TOOLSTATUS_PEDAL1;
                                    }
                                    else if ((datos[iByteInicioTrama] & 100) == 0x40)
                                    {
                                        ((ContinuousModePortData_HA)cmd.data[iPort]).status = ToolStatus_HA.TOOLSTATUS_TOOL_STAND1;
                                    }
                                    else if ((datos[iByteInicioTrama] & 0x80) == 0x80)
                                    {
                                        ((ContinuousModePortData_HA)cmd.data[iPort]).status = ToolStatus_HA.TOOLSTATUS_OVERHEATING;
                                    }
                                    else
                                    {
                                        ((ContinuousModePortData_HA)cmd.data[iPort]).status = ToolStatus_HA.TOOLSTATUS_NOT_DEFINED;
                                    }


                                }

                            }

                            // The sequence number comes from payload byte 0 and is set only after
                            // every port block is filled, just before the sample is queued.
                            cmd.sequence = datos[0];
                            _traceList.AddData(cmd); //esta lista se monitoriza desde el Station.cs
                        }
                    }

                    break;
                #endregion


                // Positive start-of-read: byte 0 is skipped and the Int32 at bytes 1 to 4 is
                // passed with true; a payload under five bytes raises nothing.
                case 0x90:

                    if (datos.Length < 5) break;

                    if (StartReadingFileEvent != null) StartReadingFileEvent(true, BitConverter.ToInt32(datos, 1));

                    break;

                case 0x91:

                    if (datos.Length < 4) break;

                    // The Int32 in the first four bytes is passed as the first argument and the
                    // rest is copied into a new array: a 10-byte payload gives a 6-byte block and
                    // exactly 4 bytes give an empty one.
                    byte[] data = new byte[datos.Length - 4];
                    Array.Copy(datos, 4, data, 0, data.Length);

                    if (BlockReadingFileEvent != null) BlockReadingFileEvent(BitConverter.ToInt32(datos, 0), data);

                    break;

                case 0x92:

                    // End-of-read, start-of-write (0x93), end-of-write (0x95) and deleted-file
                    // (0x98) events fire for any payload, since these branches check no length.
                    if (EndReadingFileEvent != null) EndReadingFileEvent();

                    break;

                case 0x93:

                    if (StartWritingFileEvent != null) StartWritingFileEvent(true);

                    break;

                case 0x94:

                    if (datos.Length < 4) break;

                    // Positive block-write reply, raised with the Int32 from the first four bytes
                    // and true; the 0x15 branch raises the same event with false.
                    if (BlockWritingFileEvent != null) BlockWritingFileEvent(BitConverter.ToInt32(datos, 0), true);

                    break;

                case 0x95:

                    if (EndWritingFileEvent != null) EndWritingFileEvent();

                    break;

                case 0x96:

                    if (datos.Length < 4) break;

                    // The file count is the Int32 in the first four bytes; extra bytes are
                    // ignored.
                    if (FileCountEvent != null) FileCountEvent(BitConverter.ToInt32(datos, 0));

                    break;

                case 0x97:

                    // PASAR EL ARRAY RECIBIDO A STRING - PARA ELLO HABRA QUE ELIMINAR AQUELLOS CARACTERES NULOS
                    // YA QUE EL STRING MANEJA LOS CARACTERES NULOS COMO SI FUESEN EL FIN DE STRING

                    List<byte> listaDatos = new List<byte>();

                    // Every zero byte is dropped, not just trailing ones, so 'A', 0x00, 'B'
                    // becomes "AB".
                    foreach (byte dato in datos)
                    {
                        if (dato != 0x00) listaDatos.Add(dato);
                    }

                    if (FileNameEvent != null) FileNameEvent(Encoding.ASCII.GetString(listaDatos.ToArray()));

                    break;

                case 0x98:

                    if (DeletedFileNameEvent != null) DeletedFileNameEvent(true);

                    break;

                case 0x9A:

                    // The profile always goes to port 0, replacing any port taken from the sent
                    // message.
                    numPort = 0;

                    if (datos.Length == 0) break;

                    // The final byte is dropped before ASCII decoding, so a one-byte payload gives
                    // an empty profile name. Array.Resize puts a new, shorter array into the local
                    // parameter, leaving the caller's array unchanged.
                    Array.Resize(ref datos, datos.Length - 1);
                    string profileName = Encoding.ASCII.GetString(datos);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].ToolStatus.SelectedProfile, profileName, String.Format("station/{0}/port/{1}/profile/selectedprofile/{2}", _stationData.Info.UUID, numPort, profileName));

                    break;

                case 0x9B:  // Save Profile. ACK received

                    break;

                case 0xA0:

                    if (datos.Length != 1) break;

                    // One byte is cast straight to TemperatureUnit and stored as a station
                    // setting.
                    CTemperature.TemperatureUnit tu = (CTemperature.TemperatureUnit)datos[0];

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Unit, tu, String.Format("station/{0}/settings/temperatureunits/{1}", _stationData.Info.UUID, tu));

                    break;

                case 0xA1: break;

                case 0xA2:

                    if (datos.Length != 4) break;

                    // The maximum comes from bytes 0 and 1 and the minimum from bytes 2 and 3;
                    // both are notified, maximum first.
                    CTemperature MaxTemp = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                    CTemperature MinTemp = new CTemperature((int)BitConverter.ToUInt16(datos, 2));

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MaxTemp, MaxTemp, String.Format("station/{0}/settings/maxtemp/{1}", _stationData.Info.UUID, MaxTemp.UTI));

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MinTemp, MinTemp, String.Format("station/{0}/settings/mintemp/{1}", _stationData.Info.UUID, MinTemp.UTI));

                    break;

                case 0xA3: break;

                case 0xA4:


                    if (datos.Length != 4) break;

                    // Same layout as 0xA2, maximum first, but read as plain flow numbers with no
                    // temperature wrapper.
                    Int32 maxFlow = BitConverter.ToUInt16(datos, 0);
                    Int32 minFlow = BitConverter.ToUInt16(datos, 2);

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MaxFlow, maxFlow, String.Format("station/{0}/settings/maxflow/{1}", _stationData.Info.UUID, maxFlow));

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MinFlow, minFlow, String.Format("station/{0}/settings/minflow/{1}", _stationData.Info.UUID, minFlow));

                    break;

                case 0xA5: break;           //Set Max and Min Station Flow


                case 0xA6:


                    if (datos.Length != 4) break;

                    // External temperature limits use the same max-then-min layout as 0xA2.
                    CTemperature maxExtTemp = new CTemperature((int)BitConverter.ToUInt16(datos, 0));
                    CTemperature minExtTemp = new CTemperature((int)BitConverter.ToUInt16(datos, 2));

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MaxExtTemp, maxExtTemp, String.Format("station/{0}/settings/maxexttemp/{1}", _stationData.Info.UUID, maxExtTemp.UTI));

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.MinExtTemp, minExtTemp, String.Format("station/{0}/settings/minexttemp/{1}", _stationData.Info.UUID, minExtTemp.UTI));

                    break;

                case 0xA7: break;               //Save Max and Min External Temps

                case 0xA8:

                    if (datos.Length != 1) break;

                    OnOff pin = (OnOff)datos[0];

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PINEnabled, pin, String.Format("station/{0}/settings/pinenabled/{1}", _stationData.Info.UUID, pin));

                    break;

                case 0xA9: break;               //Save PIN Enabled



                case 0xB3:

                    if (datos.Length != 1) break;

                    OnOff be = (OnOff)datos[0];

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Beep, be, String.Format("station/{0}/settings/beep/{1}", _stationData.Info.UUID, be));

                    break;

                case 0xB4: break;       //Save Beep (ON/OFF)

                case 0xB5:

                    if (datos.Length != 2) break;

                    // The two bytes are decoded as UTF-8 text and mapped to a language by
                    // CLanguage.GetLanguageFromLangText.
                    CLanguage.Language lang = CLanguage.GetLanguageFromLangText(Encoding.UTF8.GetString(datos));

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Language, lang, String.Format("station/{0}/settings/language/{1}", _stationData.Info.UUID, lang));

                    break;

                case 0xB6: break;       //Save Language

                case 0xAC:

                    if (datos.Length != 4) break;

                    // Exactly four bytes are decoded as UTF-8 and stored as the PIN string.
                    string pStationPIN = Encoding.UTF8.GetString(datos);

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.PIN, pStationPIN, String.Format("station/{0}/settings/pin/{1}", _stationData.Info.UUID, pStationPIN));

                    break;

                case 0xAD: break;

                case 0xAE:
                    if (datos.Length != 1) break;

                    // The byte is cast straight to StationError and stored at station level.
                    StationError se = (StationError)datos[0];

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ErrorStation, se, String.Format("station/{0}/status/errorstation/{1}", _stationData.Info.UUID, se));

                    break;

                case 0xB0: break;                           //desconexion forzada generica - no se especifica el puerto/herramienta a la que ha sido desconectada

                case 0xB1:
                    // There is no length check here: the whole payload becomes the name, and an
                    // empty payload gives "".
                    string pStationName = Encoding.UTF8.GetString(datos);

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Name, pStationName, String.Format("station/{0}/settings/name/{1}", _stationData.Info.UUID, pStationName));
                    break;

                case 0xB2: break; // Reset Station Name (OK later, not needed)



                // Counter replies are five bytes, with an Int32 in the first four; byte 4 is not
                // read.
                case 0xC0:

                    if (datos.Length != 5) break;

                    Int32 contPlugMinutes1 = BitConverter.ToInt32(datos, 0);
                    // Idle minutes are plug minutes minus work minutes, both taken from the values
                    // already in Counters; stored values of 500 and 320 give 180.
                    Int32 contIdleMinutes1 = _portData[numPort].Counters.ContPlugMinutes - _portData[numPort].Counters.ContWorkMinutes;

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].Counters.ContPlugMinutes, contPlugMinutes1, String.Format("station/{0}/port/{1}/counters/plugminutes/{2}", _stationData.Info.UUID, numPort, contPlugMinutes1));

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].Counters.ContIdleMinutes, contIdleMinutes1, String.Format("station/{0}/port/{1}/counters/idleminutes/{2}", _stationData.Info.UUID, numPort, contIdleMinutes1));

                    break;

                case 0xC1: break;            //Set Counter Plug Minutes

                case 0xC2:

                    if (datos.Length != 5) break;

                    Int32 contWorkMinutes1 = BitConverter.ToInt32(datos, 0);
                    // Same idle derivation as in 0xC0, from the plug and work minutes already
                    // stored for this port.
                    Int32 contIdleMinutes2 = _portData[numPort].Counters.ContPlugMinutes - _portData[numPort].Counters.ContWorkMinutes;

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].Counters.ContWorkMinutes, contWorkMinutes1, String.Format("station/{0}/port/{1}/counters/workminutes/{2}", _stationData.Info.UUID, numPort, contWorkMinutes1));
                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].Counters.ContIdleMinutes, contIdleMinutes2, String.Format("station/{0}/port/{1}/counters/idleminutes/{2}", _stationData.Info.UUID, numPort, contIdleMinutes2));


                    break;

                case 0xC3: break;             //Set Counter Work Minutes

                case 0xC4:

                    if (datos.Length != 5) break;

                    Int32 workC = BitConverter.ToInt32(datos, 0);

                    // Cycle counters have no derived idle value; only the one counter is updated.
                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].Counters.ContWorkCycles, workC, String.Format("station/{0}/port/{1}/counters/workcycles/{2}", _stationData.Info.UUID, numPort, workC));

                    break;

                case 0xC5: break;             //Set Counter Work Cycles

                case 0xC6:

                    if (datos.Length != 5) break;

                    Int32 suctionC = BitConverter.ToInt32(datos, 0);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].Counters.ContSuctionCycles, suctionC, String.Format("station/{0}/port/{1}/counters/suctioncycles/{2}", _stationData.Info.UUID, numPort, suctionC));

                    break;

                case 0xC7: break;       //Set Counter Suction Cycles

                #region "Counters Partial"

                // The partial counters repeat the 0xC0 to 0xC6 handling, but write PartialCounters
                // and use counterspartial in the topic.
                case 0xD0:

                    if (datos.Length != 5) break;

                    Int32 contPlugMinutesPartial = BitConverter.ToInt32(datos, 0);
                    Int32 contIdleMinutesPartial = _portData[numPort].PartialCounters.ContPlugMinutes - _portData[numPort].PartialCounters.ContWorkMinutes;

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].PartialCounters.ContPlugMinutes, contPlugMinutesPartial, String.Format("station/{0}/port/{1}/counterspartial/plugminutes/{2}", _stationData.Info.UUID, numPort, contPlugMinutesPartial));
                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].PartialCounters.ContIdleMinutes, contIdleMinutesPartial, String.Format("station/{0}/port/{1}/counterspartial/idleminutes/{2}", _stationData.Info.UUID, numPort, contIdleMinutesPartial));


                    break;

                case 0xD1: break;            //Set Counter Plug Minutes Partial

                case 0xD2:

                    if (datos.Length != 5) break;

                    Int32 contWorkMinutesPartial1 = BitConverter.ToInt32(datos, 0);
                    Int32 contIdleMinutesPartial2 = _portData[numPort].PartialCounters.ContPlugMinutes - _portData[numPort].PartialCounters.ContWorkMinutes;

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].PartialCounters.ContWorkMinutes, contWorkMinutesPartial1, String.Format("station/{0}/port/{1}/counterspartial/workminutes/{2}", _stationData.Info.UUID, numPort, contWorkMinutesPartial1));
                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].PartialCounters.ContIdleMinutes, contIdleMinutesPartial2, String.Format("station/{0}/port/{1}/counterspartial/idleminutes/{2}", _stationData.Info.UUID, numPort, contIdleMinutesPartial2));


                    break;

                case 0xD3: break;             //Set Counter Work Minutes Partial

                case 0xD4:

                    if (datos.Length != 5) break;

                    Int32 workCPartial = BitConverter.ToInt32(datos, 0);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].PartialCounters.ContWorkCycles, workCPartial, String.Format("station/{0}/port/{1}/counterspartial/workcycles/{2}", _stationData.Info.UUID, numPort, workCPartial));

                    break;

                case 0xD5: break;             //Set Counter Work Cycles Partial

                case 0xD6:

                    if (datos.Length != 5) break;

                    Int32 suctionCPartial = BitConverter.ToInt32(datos, 0);

                    SetValueFromStation.SetValueAndNotify(ref _portData[numPort].PartialCounters.ContSuctionCycles, suctionCPartial, String.Format("station/{0}/port/{1}/counterspartial/suctioncycles/{2}", _stationData.Info.UUID, numPort, suctionCPartial));

                    break;

                case 0xD7: break;       //Set Counter Suction Cycles Partial
                #endregion


                case 0xE0:


                    if (datos.Length == 0) break;


                    // Control-mode text: with a colon the second piece is trimmed, so "Sup: C"
                    // gives "C"; without one the whole text is trimmed. Only the piece after the
                    // first colon is used.
                    string strDevCC = Encoding.UTF8.GetString(datos);
                    string strCMConnection;


                    if (strDevCC.IndexOf(':') >= 0)
                    {
                        strCMConnection = strDevCC.Split(':')[1].Trim(); //>Sup: R
                    }
                    else
                    {
                        strCMConnection = strDevCC.Trim(); //Rev: R o Simple: R
                    }


                    // After ToUpper only "C" maps to LOCAL; every other text, including an empty
                    // one, maps to REMOTE.
                    ControlModeConnection value = (strCMConnection.ToUpper() == "C") ? ControlModeConnection.LOCAL : ControlModeConnection.REMOTE;

                    // This topic carries the enum's number, (int)value, where the other topics use
                    // the value's text form.
                    SetValueFromStation.SetValueAndNotify(ref _stationData.Status.ControlMode, value, String.Format("station/{0}/status/controlmode/{1}", _stationData.Info.UUID, (int)value));




                    break;

                case 0xE1: break;

                // Robot configuration is seven bytes: speed, data bits, parity, stop bits,
                // protocol, and two address digits.
                case 0xF0:

                    if (datos.Length != 7) break;

                    string strRobotData = Encoding.UTF8.GetString(datos);

                    CRobotData.RobotSpeed rs = (CRobotData.RobotSpeed)datos[0];

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Speed, rs, String.Format("station/{0}/settings/robot/speed/{1}", _stationData.Info.UUID, rs));

                    // Data bits accept a raw digit or an ASCII digit: byte 8 gives 8, and '8' (56)
                    // also gives 8 after subtracting 48.
                    ushort rDataBits = (datos[1] >= 0 && datos[1] <= (byte)9) ? Convert.ToUInt16((byte)datos[1]) : Convert.ToUInt16((byte)datos[1] - 48);

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.DataBits, rDataBits, String.Format("station/{0}/settings/robot/databits/{1}", _stationData.Info.UUID, rDataBits));


                    CRobotData.RobotParity rParity = CRobotData.RobotParity.NONE;

                    // Parity is the character at index 2 of the decoded text, which lines up with
                    // byte 2 when every byte decodes to one character; E or e gives EVEN, O or o
                    // gives ODD, and anything else leaves NONE.
                    string auxStrPAR = strRobotData.Substring(2, 1);

                    switch (auxStrPAR) // CONVERTIR GENERICO
                    {
                        case "E":
                        case "e":
                            rParity = CRobotData.RobotParity.EVEN;
                            break;
                        case "O":
                        case "o":
                            rParity = CRobotData.RobotParity.ODD;

                            break;
                    }

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Parity, rParity, String.Format("station/{0}/settings/robot/parity/{1}", _stationData.Info.UUID, rParity));

                    // A raw 0x02 or the character '2' in byte 3 gives two stop bits; anything else
                    // gives one.
                    CRobotData.RobotStop rs2 = (datos[3] == 0x02 || strRobotData.Substring(3, 1) == "2") ? CRobotData.RobotStop.TWO : CRobotData.RobotStop.ONE;

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.StopBits, rs2, String.Format("station/{0}/settings/robot/stopbits/{1}", _stationData.Info.UUID, rs2));


                    // A raw 0x01 or the character '1' in byte 4 selects SLAVE; anything else
                    // selects MASTER.
                    CRobotData.RobotProtocol rProt = (datos[4] == 0x01 || strRobotData.Substring(4, 1) == "1") ? CRobotData.RobotProtocol.SLAVE : CRobotData.RobotProtocol.MASTER;

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Protocol, rProt, String.Format("station/{0}/settings/robot/protocol/{1}", _stationData.Info.UUID, rProt));


                    ushort rAddress;
                    // The address is two decimal digits, tens in byte 5 and ones in byte 6. Raw
                    // 1,2 give 12, and ASCII '1','2' give (49-48)*10 + (50-48) = 12; byte 5 alone
                    // decides which form is applied to both.
                    if (datos[5] >= 0 && datos[5] <= (byte)9)
                    {
                        rAddress = Convert.ToUInt16((byte)datos[5] * 10);
                        rAddress += Convert.ToUInt16((byte)datos[6]);
                    }
                    else
                    {
                        rAddress = Convert.ToUInt16(((byte)datos[5] - 48) * 10);
                        rAddress += Convert.ToUInt16((byte)datos[6] - 48);
                    }


                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Address, rAddress, String.Format("station/{0}/settings/robot/address/{1}", _stationData.Info.UUID, rAddress));

                    break;

                case 0xF1: break;  //Save Robot Configuration

                case 0xF2:
                    if (datos.Length != 1) break;

                    // The single byte is read as text; "C" or "c" gives ON and any other character
                    // gives OFF.
                    string robotStatus = Encoding.UTF8.GetString(datos);

                    OnOff ros = OnOff.OFF;

                    if (robotStatus != null)
                    {
                        if (robotStatus == "C" || robotStatus == "c")
                        {
                            ros = OnOff.ON;
                        }
                    }

                    SetValueFromStation.SetValueAndNotify(ref _stationData.Settings.Robot.Status, ros, String.Format("station/{0}/settings/robot/status/{1}", _stationData.Info.UUID, ros));

                    break;

                // Commands with no case of their own are ignored.
                default: break;

            }

        }

        #endregion
    }
}
