/*
 * Decodes response frames from a station running firmware 02.FE and copies the values they carry
 * into the shared station and port data. ProcessMessageResponse overrides the base receiver. It
 * checks the source address and pairs the response with the request stored under the same stream
 * number in the station communication object. It then removes that request and takes the port and
 * subcommand bytes from it. A switch on the command byte either raises transaction or
 * flash-sequence events, or checks the payload length, decodes the payload and passes each value
 * with a topic path to SetValueFromStation.SetValueAndNotify. Topic paths read the UUID from the
 * station info when they are built, so any path built before a 0x1E response has been stored
 * carries the UUID that was there before.
 */
using LannoTia.Modules.CommunicationMILEVIA.Messages;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using EvsaTix;
using EvsaTix.General;
using EvsaTix.Station;
using System;
using System.Text;

using DataMILEVIA;

namespace StationsMILEVIA.Frames
{
    /// <summary>
    /// Esta es la class recepció del firmware 02.FE
    /// </summary>
    class ReceiveFrame02_FE : ReceiveFrame
    {
        /// <summary>
        /// Passes the station, port and communication objects and the station's own device number
        /// to the base receiver, with the third base argument set to null; this class adds no state
        /// of its own.
        /// </summary>
        internal ReceiveFrame02_FE(StationData stationData, PortData[] portData, Station_Com station_Com, byte stationNumDevice)
            : base(stationData, portData, null, station_Com, stationNumDevice)
        {
        }

        /// <summary>
        /// Processar una solicitud d'estació resposta
        /// </summary>
        protected override void ProcessMessageResponse(uint numstream, byte[] datos, byte command, byte origen)
        {
            // Frames that fail the base class's source check are dropped before the lookup below,
            // so their stored request is left pending rather than deleted.
            if (!this.IsValidSourceAddress(origen))
                return;

            // Port and subcommand default to 0 when no stored request is found or its data is not
            // one or two bytes long, so per-port commands then write to port 0.
            int numPort = 0;
            // Only the 0x38, 0x3A and 0x3C cases read the subcommand, and they use it to choose
            // between the work and stand variants of a setting.
            int numSubcommand = 0;

            //Primer comprovem si tenim el missatge que plou llegit i l'esborrem
            if (this._station_Com.TryReadMessageSent(numstream, out StationMessage message))
            {
                // The stored request is removed as soon as it is read, so a second response with
                // the same stream number finds nothing and goes to the branch below.
                this._station_Com.DeleteMessageSent(numstream);
                // A request carrying one byte names only a port; a request carrying two bytes
                // names a port followed by a subcommand.
                if (message.Data.Length == 1)
                    numPort = (int)message.Data[0];
                else if (message.Data.Length == 2)
                {
                    // The port byte is used as an index into _portData by the per-port cases with
                    // no range check here.
                    numPort = (int)message.Data[0];
                    numSubcommand = (int)message.Data[1];
                }
            }
            else if ((command != 0) && (command != 33) && (command != 21))
                return;

            // The guard above lets only three commands through without a matching request: 0
            // (0x00), 21 (0x15, NACK) and 33 (0x21, protocol and model). Any other command without
            // a stored request has already returned, so a lost or duplicate response such as 0x30
            // updates nothing.
            switch (command)
            {
                // These commands are accepted and ignored; when a stored request matched, it has
                // still been removed above.
                case 0x00:
                case 0x04:
                    break;
                case 0x06:
                    // The stream number is passed on so that listeners can tell which transaction
                    // ended.
                    this.EndedTransactionEvent?.Invoke(numstream);
                    break;
                case 0x15: //NACK
                    // A NACK may arrive with no stored request, because the guard above lets
                    // command 21 through either way, so listeners can receive stream numbers they
                    // never tracked here.
                    this.NACKTransactionEvent?.Invoke(numstream);
                    break;
                case 0x16:
                    break;
                case 0x1e: //UIDStation
                    // The raw payload is handed whole to ClsStationUID, and its UID becomes the
                    // station identifier that every later topic path embeds.
                    ClsStationUID clsStationUID = new ClsStationUID(datos);
                    this._stationData.Info.UUID = clsStationUID.UID;
                    break;
                case 0x1f:
                case 0x20:
                    break;
                case 0x21: //Protocolo i model
                    // An empty payload is ignored; a non-empty one is expected to split into at
                    // least four colon-separated fields, since splits[2] and splits[3] are read
                    // below.
                    if (datos.Length == 0)
                        break;
                    // The payload is decoded as UTF-8 text in the form
                    // protocol:model:software:hardware, with an optional fifth field. For example
                    // "P:AB_S_2:1.0:3" gives protocol "P", model "AB", type "S", version 2,
                    // software "1.0" and hardware "3".
                    var splits = Encoding.UTF8.GetString(datos).Split(':');
                    int numSplits = splits.Length;
                    string protocol = splits[0];
                    // With five fields, a fifth field other than "B" replaces the model field. For
                    // "P:AB_S_2:1.0:3:CD_P" the model becomes "CD" and the type "P"; with "B" in
                    // the fifth place, "AB_S_2" is kept.
                    if ((numSplits == 5) && (splits[4].Trim() != "B"))
                        splits[1] = splits[4].Trim();   //splits[4] TIPOLOGIA

                    // The model field is split on underscores into name, type and an optional
                    // numeric version.
                    string[] arrSplitModel = splits[1].Split('_');
                    string model = arrSplitModel[0];

                    // The type stays empty when the model field has no underscore.
                    string modelType = "";  //S, P, B, D
                    if (arrSplitModel.Length > 1)
                        modelType = arrSplitModel[1];

                    // The version stays -1 when there is no third part or it is not an integer, so
                    // "AB_S" and "AB_S_x" both give -1.
                    int modelVersion = -1;
                    if ((arrSplitModel.Length > 2) && int.TryParse(arrSplitModel[2], out int iModelVersion))
                        modelVersion = iModelVersion;

                    string version_Soft = splits[2];
                    string version_Hard = splits[3];

                    // Parsing runs for every sender, but the values are stored only when the
                    // response comes from this station's own device number.
                    if (origen != this._StationNumDevice)
                        break;

                    //Assignem valors a stationData
                    this._stationData.Info.Protocol = protocol;
                    // These fields are assigned directly, unlike the other commands, so no topic
                    // notification is sent for them.
                    this._stationData.Info.Model = model;
                    this._stationData.Info.ModelType = modelType;
                    this._stationData.Info.ModelVersion = modelVersion;
                    this._stationData.Info.Version_Software = version_Soft;
                    this._stationData.Info.Version_Hardware = version_Hard;

                    break;

                //FLASH PROCESS commands
                case 0x22:
                    // The four flash replies (0x22 to 0x25) carry no payload that is read here;
                    // each one only signals that its step of the flash sequence has finished.
                    this.ClearingFlashFinishedEvent?.Invoke();
                    break;
                case 0x23:
                    this.AddressMemoryFlashFinishedEvent?.Invoke();
                    break;
                case 0x24:
                    this.DataMemoryFlashFinishedEvent?.Invoke();
                    break;
                case 0x25:
                    this.EndProgFinishedEvent?.Invoke();
                    break;

                //LEVEL
                case 0x30: //Get Level
                    // A one-byte level applies to the whole station, so the same value is copied
                    // into every port.
                    if (datos.Length != 1)
                        break;
                    // The byte is cast straight to SuctionLevel with no range check, so an unknown
                    // byte is stored as a numeric enum value.
                    SuctionLevel Level = (SuctionLevel)datos[0];
                    for (int iPort = 0; iPort < this._portData.Length; iPort++)
                    {
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].ToolStatus.SuctionLevel,
                                                                            Level,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/status/suctionlevel/{Level}");
                    }
                    break;
                case 0x31:
                    break;

                //FLOW X MIL
                case 0x32: //Get Flow x Mil
                    if (datos.Length != 2)
                        break;
                    // BitConverter reads two bytes in the platform's byte order; on a
                    // little-endian machine the bytes 0x10 0x27 give 10000.
                    ushort flow_x_Mil = BitConverter.ToUInt16(datos, 0);
                    // Flow, speed, selected flow and filter status come back as a single station
                    // value and are written into every port, each with its own port index in the
                    // topic path.
                    for (int iPort = 0; iPort < this._portData.Length; iPort++)
                    {
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].ToolStatus.Flow_x_Mil,
                                                                            flow_x_Mil,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/status/flowxmil/{flow_x_Mil}");
                    }
                    break;

                //speed
                case 0x33: //Get Speed
                    if (datos.Length != 2)
                        break;
                    // The speed is read as an unsigned 16-bit number, so its range is 0 to 65535.
                    ushort speed_RPM = BitConverter.ToUInt16(datos, 0);
                    for (int iPort = 0; iPort < this._portData.Length; iPort++)
                    {
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].ToolStatus.Speed_RPM,
                                                                            speed_RPM,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/status/speedrpm/{speed_RPM}");
                    }
                    break;

                //SELECTED FLOW x MIL
                case 0x34: //Get Flow x Mil (Presel)
                    if (datos.Length != 2)
                        break;
                    // This is the preselected flow, stored separately from the measured flow of
                    // command 0x32.
                    ushort selectedFlow_x_Mil = BitConverter.ToUInt16(datos, 0);
                    for (int iPort = 0; iPort < this._portData.Length; iPort++)
                    {
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].ToolStatus.SelectedFlow_x_Mil,
                                                                            selectedFlow_x_Mil,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/status/selectedflowxmil/{selectedFlow_x_Mil}");
                    }
                    break;
                case 0x35:
                    break;

                //STAND INTAKES
                case 0x36: //Stand Intakes
                    // The payload must be two bytes long, but only the first byte is used; unlike
                    // the station-wide values above, it goes to the port named in the request.
                    if (datos.Length != 2)
                        break;
                    byte standIntakes = datos[0];
                    SetValueFromStation.SetValueAndNotify(ref this._portData[numPort].ToolStatus.StandIntakes,
                                                                            standIntakes,
                                                                            $"station/{_stationData.Info.UUID}/port/{numPort}/status/standintakes/{standIntakes}");
                    break;
                case 0x37:
                    break;
                case 0x38: //Intakes ON/OFF
                    // The payload must be three bytes long and only the first is read; the
                    // subcommand from the request decides whether it is the work or the stand
                    // intake.
                    if (datos.Length != 3)
                        break;
                    // The byte is cast to OnOff with no check; any subcommand other than 0 or 1
                    // stores nothing.
                    OnOff intake = (OnOff)datos[0];
                    switch (numSubcommand)
                    {
                        case 0: //Intake work
                            SetValueFromStation.SetValueAndNotify(ref this._portData[numPort].ToolStatus.IntakeActivationWork,
                                                                                intake,
                                                                                $"station/{_stationData.Info.UUID}/port/{numPort}/status/intakeactivationwork/{intake}");
                            break;
                        case 1: //Intake stand
                            SetValueFromStation.SetValueAndNotify(ref this._portData[numPort].ToolStatus.IntakeActivationStand,
                                                                                intake,
                                                                                $"station/{_stationData.Info.UUID}/port/{numPort}/status/intakeactivationstand/{intake}");
                            break;
                        default:
                            break;
                    }
                    break;
                case 0x39:
                    break;

                //Tmax
                case 0x3A: //Suction Delay x100mS
                    // The delay is in units of 100 ms, so a value of 15 means 1.5 s. Only the
                    // first two of the four required bytes are decoded.
                    if (datos.Length != 4)
                        break;
                    ushort delay_100Ms = BitConverter.ToUInt16(datos, 0);
                    // Subcommand 0 sets the work delay and 1 sets the stand delay; any other value
                    // drops the reply.
                    switch (numSubcommand)
                    {
                        case 0: //Intake work
                            SetValueFromStation.SetValueAndNotify(ref this._portData[numPort].ToolStatus.SuctionDelayWork,
                                                                                delay_100Ms,
                                                                                $"station/{_stationData.Info.UUID}/port/{numPort}/status/suctiondelaywork/{delay_100Ms}");
                            break;
                        case 1: //Intake stand
                            SetValueFromStation.SetValueAndNotify(ref this._portData[numPort].ToolStatus.SuctionDelayStand,
                                                                                delay_100Ms,
                                                                                $"station/{_stationData.Info.UUID}/port/{numPort}/status/suctiondelaystand/{delay_100Ms}");
                            break;
                        default:
                            break;
                    }
                    break;
                case 0x3B:
                    break;
                //Tm suction
                case 0x3C: //Time to Stop Suction x10mS
                    // The time is in units of 10 ms, so a value of 250 means 2.5 s. As with 0x3A,
                    // four bytes are required but two are read.
                    if (datos.Length != 4)
                        break;
                    // The subcommand from the request chooses the work or stand field, as it does
                    // for the suction delay.
                    ushort timeToStopSuction_10Ms = BitConverter.ToUInt16(datos, 0);
                    switch (numSubcommand)
                    {
                        case 0: //Intake work
                            SetValueFromStation.SetValueAndNotify(ref this._portData[numPort].ToolStatus.TimeToStopSuctionWork,
                                                                                timeToStopSuction_10Ms,
                                                                                $"station/{_stationData.Info.UUID}/port/{numPort}/status/suctiontimetostopwork/{timeToStopSuction_10Ms}");
                            break;
                        case 1: //Intake stand
                            SetValueFromStation.SetValueAndNotify(ref this._portData[numPort].ToolStatus.TimeToStopSuctionStand,
                                                                                timeToStopSuction_10Ms,
                                                                                $"station/{_stationData.Info.UUID}/port/{numPort}/status/suctiontimetostopstand/{timeToStopSuction_10Ms}");
                            break;
                        default:
                            break;
                    }
                    break;

                //PEDAL

                //SOLDERING ON (pedal)     
                case 0x3D:
                    // The first byte is compared with the OnOff values; a byte that matches
                    // neither OFF nor ON leaves the pedal activation unchanged and sends no
                    // notification.
                    if (datos.Length != 2)
                        break;
                    CPeripheralData.PedalAction pedalAction;
                    if (datos[0] == (byte)OnOff.OFF)
                    {
                        pedalAction = CPeripheralData.PedalAction.OFF;
                        SetValueFromStation.SetValueAndNotify(ref this._portData[numPort].ToolStatus.PedalActivation,
                                                                            pedalAction,
                                                                            $"station/{_stationData.Info.UUID}/port/{numPort}/status/pedalactivation/{pedalAction}");
                    }
                    else if (datos[0] == (byte)OnOff.ON)
                    {
                        pedalAction = CPeripheralData.PedalAction.ON;
                        SetValueFromStation.SetValueAndNotify(ref this._portData[numPort].ToolStatus.PedalActivation,
                                                                            pedalAction,
                                                                            $"station/{_stationData.Info.UUID}/port/{numPort}/status/pedalactivation/{pedalAction}");
                    }

                    break;
                case 0x3E:
                    break;
                //SOLDERING MODE/OPERATION MODE
                case 0x3F:
                    // The first byte is cast directly to PedalMode and stored on the port named in
                    // the request.
                    if (datos.Length != 2)
                        break;
                    CPeripheralData.PedalMode pedalOperatioMode = (CPeripheralData.PedalMode)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref this._portData[numPort].ToolStatus.PedalMode,
                                                                        pedalOperatioMode,
                                                                        $"station/{_stationData.Info.UUID}/port/{numPort}/status/pedalmode/{pedalOperatioMode}");
                    break;
                case 0x40:
                    break;

                case 0x41: //Filter status
                    if (datos.Length != 2)
                        break;
                    // The filter status is a 16-bit value that is copied to every port, like the
                    // level and flow values.
                    ushort filterStatus = BitConverter.ToUInt16(datos, 0);
                    for (int iPort = 0; iPort < this._portData.Length; iPort++)
                    {
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].ToolStatus.FilterStatus,
                                                                            filterStatus,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/status/filterstatus/{filterStatus}");
                    }
                    break;
                case 0x42:
                    break;

                //CONNECTION
                case 0x44: //Pedal connected
                    if (datos.Length != 2)
                        break;
                    // Pedal connection is stored per port, using the port byte taken from the
                    // request.
                    OnOff pedalConnected = (OnOff)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref this._portData[numPort].ToolStatus.PedalConnected,
                                                                        pedalConnected,
                                                                        $"station/{_stationData.Info.UUID}/port/{numPort}/status/pedalconnected/{pedalConnected}");
                    break;

                case 0x50:
                    break;
                case 0x51: //PIN Number
                    // The PIN must be exactly four bytes and is stored as UTF-8 text, so the bytes
                    // '1' '2' '3' '4' give the string "1234".
                    if (datos.Length != 4)
                        break;
                    string PIN = Encoding.UTF8.GetString(datos);
                    SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.PIN,
                                                                        PIN,
                                                                        $"station/{_stationData.Info.UUID}/settings/pin/{PIN}");
                    break;
                case 0x52:
                    break;

                //BEEP ON/OFF
                case 0x55: //Beep ON/OFF
                    // Beep, continuous suction, error, name and PIN are station settings, so they
                    // go to _stationData rather than to a port.
                    if (datos.Length != 1)
                        break;
                    OnOff beep = (OnOff)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.Beep,
                                                                        beep,
                                                                        $"station/{_stationData.Info.UUID}/settings/beep/{beep}");
                    break;
                case 0x56:
                    break;
                //Continuous suction ON/OFF
                case 0x57: //Continuous suction ON/OFF
                    if (datos.Length != 1)
                        break;
                    // A single byte is cast to OnOff and stored as the continuous suction setting.
                    OnOff suction = (OnOff)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.ContinuousSuction,
                                                                        suction,
                                                                        $"station/{_stationData.Info.UUID}/settings/continuoussuction/{suction}");
                    break;
                case 0x58:
                    break;

                //ERRORS
                case 0x59: //Station error
                    // The error is read as a signed 16-bit value in the platform's byte order and
                    // then cast to StationError.
                    if (datos.Length != 2)
                        break;
                    StationError stationError = (StationError)BitConverter.ToInt16(datos, 0);
                    SetValueFromStation.SetValueAndNotify(ref this._stationData.Status.ErrorStation,
                                                                        stationError,
                                                                        $"station/{_stationData.Info.UUID}/status/errorstation/{stationError}");
                    break;

                //NAME STATION
                case 0x5b: //Name station
                    // The name is accepted at any length, including an empty payload, which stores
                    // an empty string.
                    string stationName = Encoding.UTF8.GetString(datos);
                    SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.Name,
                                                                        stationName,
                                                                        $"station/{_stationData.Info.UUID}/settings/name/{stationName}");
                    break;

                // These commands, like the other empty cases, are accepted without changing any
                // data.
                case 0x5c:
                case 0x60:
                    break;

                //COUNTERS

                //PLUG MINUTES
                //IDLE_MINUTES
                //WORKING INTAKES_MINUTES
                //STAND INTAKES_MINUTES
                //WORK CYCLES
                case 0xC0:
                    // The payload holds five blocks of 4-byte integers (plug, idle, work intake,
                    // stand intake and work cycles), one integer per port in each block, so it
                    // must be 20 bytes per port. Two ports need 40 bytes.
                    if (datos.Length != 20 * this._portData.Length)
                        break;
                    // The same five counters are read for every port; only the offset changes.
                    for (int iPort = 0; iPort < this._portData.Length; iPort++)
                    {
                        // The offset is port times 4 plus block number times 4 times the port
                        // count. With two ports, port 1 idle minutes is read at 1*4 + 1*4*2 = 12.
                        int Plug_minutes = BitConverter.ToInt32(datos, iPort * 4 + 0 * 4 * this._portData.Length);
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].Counters.ContPlugMinutes,
                                                                            Plug_minutes,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/counters/plugminutes/{Plug_minutes}");

                        // Each next block starts 4 * port count bytes further on, so the blocks
                        // never overlap.
                        int Idle_minutes = BitConverter.ToInt32(datos, iPort * 4 + 1 * 4 * this._portData.Length);
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].Counters.ContIdleMinutes,
                                                                            Idle_minutes,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/counters/idleminutes/{Idle_minutes}");

                        int Working_intakes_minutes = BitConverter.ToInt32(datos, iPort * 4 + 2 * 4 * this._portData.Length);
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].Counters.ContWorkIntakeMinutes,
                                                                            Working_intakes_minutes,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/counters/workintakesminutes/{Working_intakes_minutes}");

                        int Stand_intakes_minutes = BitConverter.ToInt32(datos, iPort * 4 + 3 * 4 * this._portData.Length);
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].Counters.ContStandIntakeMinutes,
                                                                            Stand_intakes_minutes,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/counters/standintakesminutes/{Stand_intakes_minutes}");

                        // Work cycles are the fifth block, starting at 16 * port count; for two
                        // ports, port 1 is read at 4 + 32 = 36, the last four bytes of the 40.
                        int Work_cycles = BitConverter.ToInt32(datos, iPort * 4 + 4 * 4 * this._portData.Length);
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].Counters.ContWorkCycles,
                                                                            Work_cycles,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/counters/workcycles/{Work_cycles}");
                    }
                    break;
                case 0xC1:
                    break;

                //PARCIAL COUNTERS
                //PLUG MINUTES
                //IDLE_MINUTES
                //WORKING INTAKES_MINUTES
                //STAND INTAKES_MINUTES
                //WORK CYCLES
                case 0xC2:  //Port partial counters
                    // The partial counters use the same 20-bytes-per-port layout as 0xC0 but are
                    // written to PartialCounters and published under "counterspartial".
                    if (datos.Length != 20 * this._portData.Length)
                        break;
                    for (int iPort = 0; iPort < this._portData.Length; iPort++)
                    {
                        // The offsets are the same as in the total counters, so one payload layout
                        // serves both commands.
                        int Plug_minutes = BitConverter.ToInt32(datos, iPort * 4 + 0 * 4 * this._portData.Length);
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].PartialCounters.ContPlugMinutes,
                                                                            Plug_minutes,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/counterspartial/plugminutes/{Plug_minutes}");

                        int Idle_minutes = BitConverter.ToInt32(datos, iPort * 4 + 1 * 4 * this._portData.Length);
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].PartialCounters.ContIdleMinutes,
                                                                            Idle_minutes,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/counterspartial/idleminutes/{Idle_minutes}");

                        int Working_intakes_minutes = BitConverter.ToInt32(datos, iPort * 4 + 2 * 4 * this._portData.Length);
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].PartialCounters.ContWorkIntakeMinutes,
                                                                            Working_intakes_minutes,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/counterspartial/workintakesminutes/{Working_intakes_minutes}");

                        int Stand_intakes_minutes = BitConverter.ToInt32(datos, iPort * 4 + 3 * 4 * this._portData.Length);
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].PartialCounters.ContStandIntakeMinutes,
                                                                            Stand_intakes_minutes,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/counterspartial/standintakesminutes/{Stand_intakes_minutes}");

                        int Work_cycles = BitConverter.ToInt32(datos, iPort * 4 + 4 * 4 * this._portData.Length);
                        SetValueFromStation.SetValueAndNotify(ref this._portData[iPort].PartialCounters.ContWorkCycles,
                                                                            Work_cycles,
                                                                            $"station/{_stationData.Info.UUID}/port/{iPort}/counterspartial/workcycles/{Work_cycles}");
                    }
                    break;
                case 0xC3:
                    break;

                //CONTROL MACHINE
                case 0xE0: //Control Mode
                    // An empty payload is ignored; otherwise the text may be a bare mode or
                    // "prefix:mode".
                    if (datos.Length == 0)
                        break;
                    string strControlMode = Encoding.UTF8.GetString(datos);
                    string strControlMode2;
                    // When a colon is present, only the part after the first colon is used; "M:c"
                    // gives "c", and any part after a second colon is dropped.
                    if (strControlMode.IndexOf(':') >= 0)
                        strControlMode2 = strControlMode.Split(':')[1].Trim();
                    else
                        strControlMode2 = strControlMode.Trim();

                    // The comparison ignores case, so "c" and "C" give COMPUTER, and every other
                    // text, including an empty one, gives COMUNICATION.
                    ControlModeConnection controlMode = strControlMode2.ToUpper() == "C" ? ControlModeConnection.COMPUTER : ControlModeConnection.COMUNICATION;

                    // This topic path carries the numeric value of the enum, while the other paths
                    // print values by their enum name.
                    SetValueFromStation.SetValueAndNotify(ref this._stationData.Status.ControlMode,
                                                                        controlMode,
                                                                        $"station/{_stationData.Info.UUID}/status/controlmode/{(int)controlMode}");
                    break; //E0
                case 0xE1:
                    break;

                case 0xF0: //Get Baudrate Raspi
                    // Exactly seven bytes are needed: speed, data bits, parity, stop bits,
                    // protocol and two address digits.
                    if (datos.Length != 7)
                        break;

                    // The same bytes are also decoded as text, so the parity, stop-bit and
                    // protocol positions can be matched either as characters or as raw byte
                    // values.
                    string RaspiValues = Encoding.UTF8.GetString(datos);
                    // The first byte is cast directly to RobotSpeed without being checked.
                    CRobotData.RobotSpeed RaspiSpeed = (CRobotData.RobotSpeed)datos[0];
                    SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.Robot.Speed,
                                                                    RaspiSpeed,
                                                                    $"station/{_stationData.Info.UUID}/settings/robot/speed/{RaspiSpeed}");

                    ushort RaspiBits;
                    // A byte from 0 to 9 is taken as the number itself; any other byte is treated
                    // as an ASCII digit and 0x30 is subtracted, so '8' (0x38) gives 8.
                    if ((datos[1] >= 0) && (datos[1] <= 9))
                        RaspiBits = Convert.ToUInt16(datos[1]);
                    else
                        RaspiBits = Convert.ToUInt16(datos[1] - 0x30);
                    SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.Robot.DataBits,
                                                                    RaspiBits,
                                                                    $"station/{_stationData.Info.UUID}/settings/robot/databits/{RaspiBits}");

                    // Parity defaults to NONE; only the third character E or e (EVEN) and O or o
                    // (ODD) change it, in either case.
                    CRobotData.RobotParity robotParity = CRobotData.RobotParity.NONE;
                    switch (RaspiValues.Substring(2, 1))
                    {
                        case "E":
                        case "e":
                            robotParity = CRobotData.RobotParity.EVEN;
                            break;
                        case "O":
                        case "o":
                            robotParity = CRobotData.RobotParity.ODD;
                            break;
                    }
                    SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.Robot.Parity,
                                                                        robotParity,
                                                                        $"station/{_stationData.Info.UUID}/settings/robot/parity/{robotParity}");


                    // Stop bits are TWO when the fourth byte is 2 or the character '2', and ONE
                    // otherwise.
                    CRobotData.RobotStop RobotStop = ((datos[3] == 0x02) || (RaspiValues.Substring(3, 1) == "2")) ? CRobotData.RobotStop.TWO : CRobotData.RobotStop.ONE;
                    SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.Robot.StopBits,
                                                                        RobotStop,
                                                                        $"station/{_stationData.Info.UUID}/settings/robot/stopbits/{RobotStop}");

                    // The protocol is ONE when the fifth byte is 1 or the character '1', and ZERO
                    // otherwise.
                    CRobotData.RobotProtocol RobotProtocol = ((datos[4] == 0x01) || (RaspiValues.Substring(4, 1) == "1")) ? CRobotData.RobotProtocol.ONE : CRobotData.RobotProtocol.ZERO;
                    SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.Robot.Protocol,
                                                                        RobotProtocol,
                                                                        $"station/{_stationData.Info.UUID}/settings/robot/protocol/{RobotProtocol}");

                    // The address is two decimal digits, tens first, giving a range of 0 to 99.
                    ushort address;
                    // Only the tens byte decides whether both digits are raw numbers or ASCII
                    // characters; raw bytes 4 and 2 give 42.
                    if ((datos[5] >= 0) && (datos[5] <= 9))
                    {
                        address = Convert.ToUInt16(datos[5] * 10);
                        address += Convert.ToUInt16(datos[6]);
                    }
                    else
                    {
                        // In the ASCII branch, '4' (0x34) and '2' (0x32) give (0x34-0x30)*10 +
                        // (0x32-0x30) = 42.
                        address = Convert.ToUInt16((datos[5] - 0x30) * 10);
                        address += Convert.ToUInt16(datos[6] - 0x30);
                    }
                    SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.Robot.Address,
                                                                        address,
                                                                        $"station/{_stationData.Info.UUID}/settings/robot/address/{address}");
                    break;
                case 0xF1:
                    break;
                case 0xF2: //Get State Raspi
                    // The state is a single character; C or c means ON and anything else leaves it
                    // OFF.
                    if (datos.Length != 1)
                        break;

                    // The decoded text is exactly one character long here because the length was
                    // checked just above.
                    string RaspiGetState = Encoding.UTF8.GetString(datos);
                    OnOff RaspiState = OnOff.OFF;
                    if (RaspiGetState != null)
                    {
                        if ((RaspiGetState == "C") || (RaspiGetState == "c"))
                            RaspiState = OnOff.ON;
                    }
                    // The robot state is published under the robot settings path rather than under
                    // the status path.
                    SetValueFromStation.SetValueAndNotify(ref this._stationData.Settings.Robot.Status,
                                                                        RaspiState,
                                                                        $"station/{_stationData.Info.UUID}/settings/robot/status/{RaspiState}");
                    break;
            }
        }
    }
}
