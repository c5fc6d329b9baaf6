/*
 * Controls one PH station over a StationCom link. Getters read cached station, port and
 * external-thermocouple data. Most setters check a range, compare the request with that cache, and
 * send only when it differs. When they send, they queue a write frame, a read frame and an
 * acknowledgement mark on the send frame, then pass the mark's id to WaitQueryTransaction. The
 * constructor sets the station type, builds the receive and send frames over the shared data
 * objects and requests the device UID, and Init must run after it to create the update helper.
 * Profiles travel as ASCII JSON in a PROFILE_PH envelope, and firmware updates go to an updater
 * built on first use, whose progress is forwarded to the station message monitor.
 */
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Search.Domain;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Application.UpdateData;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Features;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;


namespace LannoTia.Stations.Application.Stations
{
    /// <summary>
    /// Port numbers index _portData and external channels index _externalTcData, so NumPorts and
    /// NumExtTc follow the lengths of those inherited arrays.
    /// </summary>
    internal class CStation_PH : Station
    {
        /// <summary>
        /// Built in InitializeCom and used by every write, read and SetTransaction; UpdateData_PH
        /// and the firmware updater are handed this same instance.
        /// </summary>
        Frames.Send.SendFrame02_PH _sendFrame;
        /// <summary>
        /// Last progress value forwarded to the monitor; it is set to 0 at the start of each
        /// update, and Event_UpdateProgressChanged compares new reports against it.
        /// </summary>
        int _updateProgressLatValue;

        public CStation_PH(ConnectionConfiguration connectionData, StationCom station_Com) : base(connectionData, station_Com)
        {
            // The type is stored before InitializeCom, so it is already in _stationData when the
            // frames are given that object.
            _stationData.Info.StationType = Domain.Station.eStationType.PH;
            InitializeCom();
        }

        public override void Dispose()
        {
            // _updateData is created only by Init, so it is null if the station is disposed before
            // Init; _sendFrame always exists once the constructor has run.
            this._updateData?.Dispose();
            _sendFrame.Dispose();
            _station_Com.Dispose();
        }

        void InitializeCom()
        {
            // The receive frame is given the same station, thermocouple, port and continuous-mode
            // objects that the getters read, and its EndedTransaction event is routed to
            // AddEndedTransaction.
            _receiveFrame = new Frames.Receive.ReceiveFrame02_PH(_stationData, _externalTcData, _portData, _continuousModeQueueList, _station_Com, _stationNumDevice);
            _receiveFrame.EndedTransaction += AddEndedTransaction;

            _sendFrame = new Frames.Send.SendFrame02_PH(_stationData, _portData, _station_Com, _stationNumDevice);

            // A link error reaches ConnectionError, which raises StationDisconnectedEvent with
            // this station's UUID.
            _station_Com.ConnectionError += ConnectionError;

            // The UID request is the first frame queued and uses high priority; State becomes
            // Connected only if TrySetUUID succeeds, otherwise State is not changed here.
            _sendFrame.ReadDeviceUID(Domain.Frames.StationFrame.Priority.Hight);

            if (TrySetUUID())
            {
                State = StationState.Connected;
            }
        }

        #region [Public Station functions]

        public override void Init()
        {
            // Must follow the constructor: it creates _updateData, which SetDefaultStationParams
            // and Dispose rely on, then calls WaitDataInitialized and waits on one acknowledgement
            // mark.
            _updateData = new UpdateData_PH(_station_Com, _sendFrame, _stationData, _portData);
            WaitDataInitialized();
            WaitQueryTransaction(SetTransaction());
        }

        public override void EndBootloader()
        {
            _sendFrame.EndBootloader();
        }

        public override Domain.Ports.PortWorkMode_PH GetPortWorkMode(Domain.Ports.Port port)
        {
            return _portData[(int)port].ToolStatus.WorkMode;
        }
        public override void SetPortWorkMode(Domain.Ports.Port port, Domain.Ports.PortWorkMode_PH workMode)
        {
            CheckPortRange(port, NumPorts);

            // Nothing is sent when the cached mode already matches. Otherwise the write, a read of
            // the same setting and an acknowledgement mark are queued in that order, and the
            // mark's id goes to WaitQueryTransaction; the setters below follow the same pattern.
            if (_portData[(int)port].ToolStatus.WorkMode != workMode)
            {
                _sendFrame.WriteWorkMode(port, workMode);
                _sendFrame.ReadWorkMode(port);
                WaitQueryTransaction(SetTransaction());
            }
        }
        public override Domain.Ports.CToolError.ToolError GetPortError(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.ToolError;
        }

        public override OnOff GetPortHeaterStatus(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.HeaterStatus_OnOff;
        }
        public override void SetPortHeaterStatus(Domain.Ports.Port port, OnOff _OnOff)
        {
            CheckPortRange(port, NumPorts);

            if (_portData[(int)port].ToolStatus.HeaterStatus_OnOff != _OnOff)
            {
                _sendFrame.WriteHeaterStatus(port, _OnOff);
                _sendFrame.ReadHeaterStatus(port);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetPortPedalStatus(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.PedalStatus_OnOff;
        }
        public override OnOff GetPortPedalConnectedStatus(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.PedalConnected_OnOff;
        }
        public override OnOff GetPortInternalFanStatus(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.InternalFan_OnOff;
        }
        public override OnOff GetPortZoneAStatus(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.ZoneA_OnOff;
        }
        public override OnOff GetPortZoneBStatus(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.ZoneB_OnOff;
        }

        public override int GetPortTimeToStopStatus(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.TimeToStop;
        }

        public override int GetPortTimeToStop(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            // The stored stop time comes from the first tool-settings entry, while
            // GetPortTimeToStopStatus reads a separate status field.
            return _portData[(int)port].ToolSettings[0].TimeToStop;
        }

        public override void SetPortTimeToStop(Domain.Ports.Port port, int value)
        {
            CheckPortRange(port, NumPorts);

            // Accepted range is 0 to 864000 inclusive: 864000 passes, while 864001 and -1 go to
            // ThrowExceptionTimeRange before any frame is queued.
            if (value < 0 || value > 864000)
            {
                ThrowExceptionTimeRange();
            }

            // The comparison uses the same ToolSettings[0] entry that GetPortTimeToStop returns,
            // so an unchanged value sends nothing.
            if (_portData[(int)port].ToolSettings[0].TimeToStop != value)
            {
                _sendFrame.WriteTimeToStop(port, value);
                _sendFrame.ReadTimeToStop(port);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override int GetPortSelectedPower(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.SelectedPower_x_mil;
        }
        public override void SetPortSelectedPower(Domain.Ports.Port port, int value)
        {
            CheckPortRange(port, NumPorts);
            // Bound is 0 to 1000 inclusive, the same bound used for station max and min power:
            // 1000 is accepted, 1001 is not.
            if (value > 1000 || value < 0)
            {
                ThrowExceptionPowerRange();
            }

            if (_portData[(int)port].ToolStatus.SelectedPower_x_mil != value)
            {
                _sendFrame.WriteSelectPower(port, value);
                _sendFrame.ReadSelectPower(port);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override int GetPortActualPower(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.Power_x_Mil;
        }

        public override Domain.Ports.Zone_PH GetPortActiveZones(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.SelectedActiveZone;
        }

        public override void SetPortActiveZones(Domain.Ports.Port port, Domain.Ports.Zone_PH zone)
        {
            CheckPortRange(port, NumPorts);

            if (_portData[(int)port].ToolStatus.SelectedActiveZone != zone)
            {
                _sendFrame.WriteActiveZones(port, zone);
                _sendFrame.ReadActiveZones(port);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override Domain.Station.ControlModeConnection GetControlMode()
        {
            return _stationData.Status.ControlMode;
        }
        public override void SetControlMode(Domain.Station.ControlModeConnection mode)
        {
            if (_stationData.Status.ControlMode != mode)
            {
                _sendFrame.WriteConnectStatus(mode);
                _sendFrame.ReadConnectStatus();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetRemoteMode()
        {
            return _stationData.Status.RemoteMode;
        }
        public override void SetRemoteMode(OnOff _OnOff)
        {
            if (_stationData.Status.RemoteMode != _OnOff)
            {
                _sendFrame.WriteRemoteMode(_OnOff);
                _sendFrame.ReadRemoteMode();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override uint StartContinuousMode(Domain.ContinuousMode.CContinuousModeStatus continuousModeStatus)
        {
            // The queue is registered first, so its id is returned whether or not a frame is sent
            // below.
            uint id = _continuousModeQueueList.NewQueue(continuousModeStatus, new ContinuousMode.ContinuousModeQueue_PH());
            // Continuous mode is switched on only while the cached speed reads OFF, for the port
            // set built from the port count at T_10mS. With two callers, the first call sends the
            // frame; the second only adds a queue, once the cached status no longer reads OFF.
            if (_stationData.Status.ContinuousModeStatus.speed == Domain.ContinuousMode.CContinuousModeStatus.SpeedContinuousMode.OFF) //first queue
            {
                Domain.ContinuousMode.CContinuousModeStatus con = new Domain.ContinuousMode.CContinuousModeStatus();
                // SetPortsFromCount is given the number of ports, and GetByteFromPorts turns that
                // into the port byte the frame carries.
                con.SetPortsFromCount(_portData.Length);
                _sendFrame.WriteContiMode(con.GetByteFromPorts(), Domain.ContinuousMode.CContinuousModeStatus.SpeedContinuousMode.T_10mS);
                _sendFrame.ReadContiMode();
                WaitQueryTransaction(SetTransaction());
            }

            return id;
        }
        public override void StopContinuousMode(uint queueID)
        {
            // An unknown id goes to CheckContinuousModeQueue before anything is deleted.
            CheckContinuousModeQueue(queueID);

            _continuousModeQueueList.DeleteQueue(queueID);

            // The station is switched OFF only when the last queue is removed. With two queues
            // open, stopping one sends nothing and stopping the other sends the OFF frame.
            if (_continuousModeQueueList.QueueCount() == 0) //last queue
            {
                Domain.ContinuousMode.CContinuousModeStatus con = new Domain.ContinuousMode.CContinuousModeStatus();
                con.SetPortsFromCount(_portData.Length);
                _sendFrame.WriteContiMode(con.GetByteFromPorts(), Domain.ContinuousMode.CContinuousModeStatus.SpeedContinuousMode.OFF);
                _sendFrame.ReadContiMode();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override Domain.ContinuousMode.CContinuousModeStatus GetContinuousMode()
        {
            return _stationData.Status.ContinuousModeStatus;
        }

        /// <summary>
        /// Count and data come from the local queue list, which is shared with the receive frame;
        /// nothing is requested from the station here.
        /// </summary>
        public override int GetContinuousModeDataCount(uint queueID)
        {
            CheckContinuousModeQueue(queueID);

            return _continuousModeQueueList.DataCount(queueID);
        }
        public override Domain.ContinuousMode.ContinuousModeData GetContinuousModeNextData(uint queueID)
        {
            CheckContinuousModeQueue(queueID);

            return _continuousModeQueueList.GetData(queueID);
        }

        #region [PROFILE]
        /// <summary>
        /// Returns a list holding a single profile, built from the cached settings and thermocouple
        /// data without querying the station.
        /// </summary>
        public override List<Domain.Profiles.CProfileData> GetProfileList()
        {
            List<Domain.Profiles.CProfileData> profilesList = new List<Domain.Profiles.CProfileData>();

            /*Profile_PH*/
            JArray pointsArray = new JArray();
            // Each stored point has one value, placed in the ETemp slot picked by
            // Profile_TCRegulation, with the other three left at 0; a regulation outside 0 to 3
            // leaves all four at 0. For example, regulation 2 with value 300 and time 10 gives
            // ETemp1 0, ETemp2 0, ETemp3 300, ETemp4 0, Time 10.
            for (int i = 0; i < _stationData.Settings.Profile_PH.Count; i++)
            {
                JObject jsonpoint = new JObject();

                jsonpoint["ETemp1"] = 0;
                jsonpoint["ETemp2"] = 0;
                jsonpoint["ETemp3"] = 0;
                jsonpoint["ETemp4"] = 0;
                switch (_stationData.Settings.Profile_TCRegulation) {
                    case 0:
                        jsonpoint["ETemp1"] = _stationData.Settings.Profile_PH[i].value;
                        break;
                    case 1:
                        jsonpoint["ETemp2"] = _stationData.Settings.Profile_PH[i].value;
                        break;
                    case 2:
                        jsonpoint["ETemp3"] = _stationData.Settings.Profile_PH[i].value;
                        break;
                    case 3:
                        jsonpoint["ETemp4"] = _stationData.Settings.Profile_PH[i].value;
                        break;
                }
                jsonpoint["Time"] = _stationData.Settings.Profile_PH[i].time;
                
                pointsArray.Add(jsonpoint);
            } 

            /*ProfileTeach_PH*/
            JArray pointsTeachArray = new JArray();
            // Teach points carry only a power value each; their sampling interval is stored once
            // in Interval_Teach.
            for (int i = 0; i < _stationData.Settings.ProfileTeach.Count; i++)
            {
                JObject jsonpoint = new JObject();

                jsonpoint["Power"] = _stationData.Settings.ProfileTeach[i].value;

                pointsTeachArray.Add(jsonpoint);
            }


            /** MAIN PROFILE */
            JObject json = new JObject();
            json["Name"] = "";
            json["Desc"] = "";
            // Written as a byte; SetProfile casts it back through byte to Consignment.
            json["Consign"] = (byte)_stationData.Settings.Profile_Consignment;
            // Only the model's own channels are written; SetProfile skips a missing key.
            for (int i = 0; i < Math.Min(4, NumExtTc); i++)
            {
                // With NumExtTc of 2, for instance, only EMode1, ETemp1, EMode2 and ETemp2 are
                // written, and a station with more than four channels still writes four.
                json["EMode" + (i + 1)] = (byte)_externalTcData[i].Mode;
                json["ETemp" + (i + 1)] = _externalTcData[i].SelectedTC_Temp.UTI;
            }
            // SetProfile uses this value to choose which ETemp key of each point to read, so a
            // saved profile loads back into the same slot.
            json["TCRegulation"] = _stationData.Settings.Profile_TCRegulation;
            json["Points"] = pointsArray;
            json["Points_Teach"] = pointsTeachArray;
            json["Interval_Teach"] = _stationData.Settings.ProfileTeach_Interval;


            // SetProfile accepts the envelope only when _Type is PROFILE_PH and the body sits
            // under _; _V is written here but not checked there.
            JObject jsonProfile = new JObject();
            jsonProfile["_Type"] = "PROFILE_PH";
            jsonProfile["_V"] = "1";
            jsonProfile["_"] = json;

            Domain.Profiles.CProfileData profile = new Domain.Profiles.CProfileData();
            profile.Name = "";
            // Encoding.ASCII replaces any non-ASCII character with a question mark, and SetProfile
            // decodes with ASCII too.
            profile.Data = Encoding.ASCII.GetBytes(jsonProfile.ToString());

            profilesList.Add(profile);
            return profilesList;
        }

        public override bool SetProfile(Domain.Profiles.CProfileData profile)
        {
            bool ret = false;
            // JObject.Parse throws on text that is not valid JSON, so such a profile fails before
            // any frame is queued.
            JObject jsonAux = JObject.Parse(Encoding.ASCII.GetString(profile.Data));
            // A profile of another type, or one without a body, queues nothing and returns false,
            // but still reaches SetTransaction and WaitQueryTransaction at the end.
            if (jsonAux["_Type"] != null && (string)jsonAux["_Type"] == "PROFILE_PH" && jsonAux["_"] != null)
            {
                // Each external channel key is optional and applied on its own: EMode1 to EMode4
                // map to channels 0 to 3. No read is queued after these writes, unlike the profile
                // writes below.
                if (jsonAux["_"]["EMode1"] != null)
                {
                    _sendFrame.WriteExternalTCMode((Domain.Ports.ToolExternalTCMode)(byte)jsonAux["_"]["EMode1"], 0);
                }
                if (jsonAux["_"]["EMode2"] != null)
                {
                    _sendFrame.WriteExternalTCMode((Domain.Ports.ToolExternalTCMode)(byte)jsonAux["_"]["EMode2"], 1);
                }
                if (jsonAux["_"]["EMode3"] != null)
                {
                    _sendFrame.WriteExternalTCMode((Domain.Ports.ToolExternalTCMode)(byte)jsonAux["_"]["EMode3"], 2);
                }
                if (jsonAux["_"]["EMode4"] != null)
                {
                    _sendFrame.WriteExternalTCMode((Domain.Ports.ToolExternalTCMode)(byte)jsonAux["_"]["EMode4"], 3);
                }

                // ETemp1 to ETemp4 likewise map to channels 0 to 3, each value becoming a
                // CTemperature.
                if (jsonAux["_"]["ETemp1"] != null)
                {
                    _sendFrame.WriteSelectTemp(0, new CTemperature((int)jsonAux["_"]["ETemp1"]));
                }
                if (jsonAux["_"]["ETemp2"] != null)
                {
                    _sendFrame.WriteSelectTemp(1, new CTemperature((int)jsonAux["_"]["ETemp2"]));
                }
                if (jsonAux["_"]["ETemp3"] != null)
                {
                    _sendFrame.WriteSelectTemp(2, new CTemperature((int)jsonAux["_"]["ETemp3"]));
                }
                if (jsonAux["_"]["ETemp4"] != null)
                {
                    _sendFrame.WriteSelectTemp(3, new CTemperature((int)jsonAux["_"]["ETemp4"]));
                }

                // The temperature profile is written only when Consign, TCRegulation and Points
                // are all present; if any one is missing, this block leaves ret unchanged.
                if (jsonAux["_"]["Consign"] != null)
                {
                    Domain.Profiles.Consignment tempConsignmentType = (Domain.Profiles.Consignment)(byte)jsonAux["_"]["Consign"];
                    if (jsonAux["_"]["TCRegulation"] != null)
                    {
                        byte tempTCRegulation = (byte)jsonAux["_"]["TCRegulation"];
                        string tempETemp = "";
                        // The regulation names the key that holds each point's value, mirroring
                        // GetProfileList: regulation 1 reads ETemp2 from every point.
                        switch(tempTCRegulation)
                        {
                            case 0: tempETemp = "ETemp1"; break;
                            case 1: tempETemp = "ETemp2"; break;
                            case 2: tempETemp = "ETemp3"; break;
                            case 3: tempETemp = "ETemp4"; break;
                        }

                        if (jsonAux["_"]["Points"] != null)
                        {
                            List<Domain.Profiles.CProfileDataPoint_PH> profilePH= new List<Domain.Profiles.CProfileDataPoint_PH>();
                            JArray pointsArray = (JArray)jsonAux["_"]["Points"];
                            for (int i = 0; i < pointsArray.Count; i++)
                            {
                                Domain.Profiles.CProfileDataPoint_PH profilePoint = new Domain.Profiles.CProfileDataPoint_PH();
                                // Values and times are narrowed to short through Newtonsoft's
                                // explicit JToken conversion.
                                profilePoint.value = (short)pointsArray[i][tempETemp];
                                profilePoint.time = (short)pointsArray[i]["Time"];

                                profilePH.Add(profilePoint);
                            }
                            // Points go first, then the settings carrying the point count,
                            // consignment and regulation, then reads of both.
                            _sendFrame.WriteProfile(profilePH);
                            _sendFrame.WriteProfileSettings((byte)profilePH.Count, tempConsignmentType, tempTCRegulation);
                            _sendFrame.ReadProfile();
                            _sendFrame.ReadProfileSettings();
                            ret = true;
                        }
                    }
                }
                // Teach data is independent of the temperature profile: it needs Interval_Teach
                // and Points_Teach, and either block on its own sets ret to true.
                if (jsonAux["_"]["Interval_Teach"] != null)
                {
                    int tempInterval = (int)jsonAux["_"]["Interval_Teach"];
                    if (jsonAux["_"]["Points_Teach"] != null)
                    {
                        
                        List<Domain.Profiles.CProfileDataPoint_PH> profilePHTeach = new List<Domain.Profiles.CProfileDataPoint_PH>();
                        JArray pointsArray = (JArray)jsonAux["_"]["Points_Teach"];
                        for (int i = 0; i < pointsArray.Count; i++)
                        {
                            Domain.Profiles.CProfileDataPoint_PH profilePoint = new Domain.Profiles.CProfileDataPoint_PH();
                            profilePoint.value = (short)pointsArray[i]["Power"];

                            profilePHTeach.Add(profilePoint);
                            
                        }
                        _sendFrame.WriteProfileTeach(profilePHTeach,tempInterval);
                        _sendFrame.ReadProfileTeach();
                        ret = true;
                    }
                }

            }
            // One acknowledgement mark covers all frames queued above, whichever blocks ran.
            WaitQueryTransaction(SetTransaction());
            return ret;
        }
        #endregion
        #region [Station settings]
        public override void SetDefaultStationParams()
        {
            // Needs _updateData, so Init must have run. The reset-parameters request is queued
            // first, then UpdateStationParam, then the acknowledgement wait.
            _sendFrame.ReadResetParam();
            _updateData.UpdateStationParam();
            WaitQueryTransaction(SetTransaction());
        }

        public override string GetStationProtocol()
        {
            return _stationData.Info.Protocol;
        }

        public override string GetStationModel()
        {
            return _stationData.Info.Model;
        }
        public override string GetStationModelType()
        {
            return _stationData.Info.ModelType;
        }
        public override int GetStationModelVersion()
        {
            return _stationData.Info.ModelVersion;
        }
        public override string GetStationHWversion()
        {
            return _stationData.Info.Version_Hardware;
        }
        public override string GetStationSWversion()
        {
            return _stationData.Info.Version_Software;
        }

        public override Domain.Errors.StationError GetStationError()
        {
            return _stationData.Status.ErrorStation;
        }

        public override Domain.Ports.CStationTools.GenericStationTools[] GetStationTools()
        {
            // PH stations report no tools; each call returns a new empty array.
            return new Domain.Ports.CStationTools.GenericStationTools[0];
        }


        public override int NumPorts
        {
            // CheckPortRange and the counter loops are bounded by this length.
            get { return _portData.Length; }
        }
        public override int NumExtTc
        {
            get { return _externalTcData.Length; }
        }

        public override string GetStationName()
        {
            return _stationData.Settings.Name;
        }
        public override void SetStationName(string stationName)
        {
            // CheckStationName runs before the comparison; an unchanged name sends nothing.
            CheckStationName(stationName);
            if (_stationData.Settings.Name != stationName)
            {
                _sendFrame.WriteDeviceName(stationName);
                _sendFrame.ReadDeviceName();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override string UUID
        {
            get { return _stationData.Info.UUID; }
        }
        public override void SetNewStationUUID()
        { 
            // A fresh UID is always generated and written, with no comparison against the current
            // one, then read back.
            Application.Uuid.UuidGenerator uuid = new Application.Uuid.UuidGenerator();
            uuid.NewGUIDS();
            
            _sendFrame.WriteDeviceUID(uuid.StationData);
            _sendFrame.ReadDeviceUID();
            WaitQueryTransaction(SetTransaction());
        }


        public override Domain.Ports.ToolExternalTCMode GetExternalTCMode(byte TCchannel)
        {
            // Only the model's own channels are accepted. A byte is never negative, so the lower
            // check never fires.
            if (TCchannel >= NumExtTc || TCchannel < 0)
            {
                ThrowExceptionPortRange();
            }
            return _externalTcData[TCchannel].Mode;
        }
        public override void SetExternalTCMode(Domain.Ports.ToolExternalTCMode mode, byte TCchannel)
        {
            if (TCchannel >= NumExtTc || TCchannel < 0)
            {
                ThrowExceptionPortRange();
            }

            if (_externalTcData[TCchannel].Mode != mode)
            {
                _sendFrame.WriteExternalTCMode(mode, TCchannel);
                _sendFrame.ReadExternalTCMode(TCchannel);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override CTemperature GetExternalTCSelectedTemp(byte TCchannel)
        {
            if (TCchannel >= NumExtTc || TCchannel < 0)
            {
                ThrowExceptionPortRange();
            }
            // A new CTemperature is built from the UTI value, so the caller does not get the
            // cached object itself.
            return new CTemperature(_externalTcData[TCchannel].SelectedTC_Temp.UTI);
        }
        public override void SetExternalTCSelectedTemp(byte TCchannel, CTemperature temperature)
        {
            if (TCchannel >= NumExtTc || TCchannel < 0)
            {
                ThrowExceptionPortRange();
            }

            // Bounds are the station's configured min and max, not the feature limits that
            // SetStationMaxTemp and SetStationMinTemp use. Say the station is set to 100 to 400
            // UTI: 400 passes and 401 is rejected, even if the features allow more.
            CTemperature temperatureMax = GetStationMaxTemp();
            CTemperature temperatureMin = GetStationMinTemp();
            
            if (temperature.UTI > temperatureMax.UTI || temperature.UTI < temperatureMin.UTI)
            {
                ThrowExceptionTemperatureRange();
            }

            if (_externalTcData[TCchannel].SelectedTC_Temp.UTI != temperature.UTI)
            {
                _sendFrame.WriteSelectTemp(TCchannel, temperature);
                _sendFrame.ReadSelectTemp(TCchannel);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override Domain.Thermocouple.TC_Warning GetExternalTCWarning(byte TCchannel)
        {
            if (TCchannel >= NumExtTc || TCchannel < 0)
            {
                ThrowExceptionPortRange();
            }
            // Like the other channel reads, this returns cached data filled by received frames,
            // with no request to the station.
            return _externalTcData[TCchannel].TC_Warning;
        }
        public override CTemperature GetActualExternalTCTemp(byte TCchannel)
        {
            if (TCchannel >= NumExtTc || TCchannel < 0)
            {
                ThrowExceptionPortRange();
            }
            return new CTemperature(_externalTcData[TCchannel].TC_Temp.UTI);
        }

        public override int GetStationMaxPower()
        {
            return _stationData.Settings.MaxPower;
        }

        public override void SetStationMaxPower(int power)
        {
            if (power > 1000 || power < 0)
            {
                ThrowExceptionPowerRange();
            }

            if (_stationData.Settings.MaxPower != power)
            {
                // Max and min always travel together, so the current min is re-sent with the new
                // max: with min 100, setting max 800 writes the pair 800, 100.
                _sendFrame.WriteMaxMinPower(power, GetStationMinPower());
                _sendFrame.ReadMaxMinPower();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override int GetStationMinPower()
        {
            return _stationData.Settings.MinPower;
        }

        public override void SetStationMinPower(int power)
        {
            if (power > 1000 || power < 0)
            {
                ThrowExceptionPowerRange();
            }

            if (_stationData.Settings.MinPower != power)
            {
                // Same pairing the other way: the cached max is re-sent alongside the new min.
                _sendFrame.WriteMaxMinPower(GetStationMaxPower(), power);
                _sendFrame.ReadMaxMinPower();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override CTemperature GetStationMaxTemp()
        {
            return new CTemperature(_stationData.Settings.MaxTemp.UTI);
        }

        public override void SetStationMaxTemp(CTemperature temperature)
        {
            // The configured limit is checked against the feature limits from the station info,
            // which bound both max and min.
            CTemperature temperatureMax = Features_MaxTemp();
            CTemperature temperatureMin = Features_MinTemp();

            if (temperature.UTI > temperatureMax.UTI || temperature.UTI < temperatureMin.UTI)
            {
                ThrowExceptionTemperatureRange();
            }

            if (_stationData.Settings.MaxTemp.UTI != temperature.UTI)
            {
                // The cached min temperature is sent with the new max, as the frame carries both.
                _sendFrame.WriteMaxMinTemp(temperature, GetStationMinTemp());
                _sendFrame.ReadMaxMinTemp();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override CTemperature GetStationMinTemp()
        {
            return new CTemperature(_stationData.Settings.MinTemp.UTI);
        }

        public override void SetStationMinTemp(CTemperature temperature)
        {
            CTemperature temperatureMax = Features_MaxTemp();
            CTemperature temperatureMin = Features_MinTemp();

            if (temperature.UTI > temperatureMax.UTI || temperature.UTI < temperatureMin.UTI)
            {
                ThrowExceptionTemperatureRange();
            }

            if (_stationData.Settings.MinTemp.UTI != temperature.UTI)
            {
                _sendFrame.WriteMaxMinTemp(GetStationMaxTemp(), temperature);
                _sendFrame.ReadMaxMinTemp();
                WaitQueryTransaction(SetTransaction());
            }
        }


        public override string GetStationPIN()
        {
            return _stationData.Settings.PIN;
        }
        public override void SetStationPIN(string newPIN)
        {
            // Only a four-character PIN is sent; any other length returns without error, and a
            // null PIN throws NullReferenceException on Length.
            if (newPIN.Length == 4)
            {
                if (_stationData.Settings.PIN != newPIN)
                {
                    _sendFrame.WriteDevicePIN(newPIN);
                    _sendFrame.ReadDevicePIN();
                    WaitQueryTransaction(SetTransaction());
                }
            }
        }

        public override OnOff GetStationPINEnabled()
        {
            return _stationData.Settings.PINEnabled;
        }
        public override void SetStationPINEnabled(OnOff onoff)
        {
            if (_stationData.Settings.PINEnabled != onoff)
            {
                _sendFrame.WritePINEnabled(onoff);
                _sendFrame.ReadPINEnabled();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetStationBeep()
        {
            return _stationData.Settings.Beep;
        }
        public override void SetStationBeep(OnOff beep)
        {
            if (_stationData.Settings.Beep != beep)
            {
                _sendFrame.WriteBeep(beep);
                _sendFrame.ReadBeep();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override int GetPortToolPluggedMinutes(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContPlugMinutes;
        }
        public override int GetPortToolWorkPowerMinutes(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContWorkMinutes_Power;
        }
        public override int GetPortToolWorkTemperatureMinutes(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContWorkMinutes_Temp;
        }
        public override int GetPortToolWorkProfileMinutes(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContWorkMinutes_Profile;
        }
        public override int GetPortToolIdleMinutes(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContIdleMinutes;
        }
        public override int GetPortToolWorkPowerCycles(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContWorkCycles_Power;
        }
        public override int GetPortToolWorkTemperatureCycles(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContWorkCycles_Temp;
        }
        public override int GetPortToolWorkProfileCycles(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContWorkCycles_Profile;
        }

        internal override void ResetPortToolMinutesGlobalPorts()
        {
            // Each port gets its own acknowledgement wait: zero is written to the global plug
            // time, the three work-time values and the three cycle values, then all three are read
            // back, so a two-port station runs two transactions.
            for (int port = 0; port < NumPorts; port++)
            {
                _sendFrame.WritePlugTime((Domain.Ports.Port)port, Domain.Ports.CountersData.CounterTypes.GLOBAL_COUNTER, 0);
                _sendFrame.WriteWorkTime((Domain.Ports.Port)port, Domain.Ports.CountersData.CounterTypes.GLOBAL_COUNTER, 0, 0, 0);
                _sendFrame.WriteWorkCycles((Domain.Ports.Port)port, Domain.Ports.CountersData.CounterTypes.GLOBAL_COUNTER, 0, 0, 0);
                _sendFrame.ReadPlugTime((Domain.Ports.Port)port, Domain.Ports.CountersData.CounterTypes.GLOBAL_COUNTER);
                _sendFrame.ReadWorkTime((Domain.Ports.Port)port, Domain.Ports.CountersData.CounterTypes.GLOBAL_COUNTER);
                _sendFrame.ReadWorkCycles((Domain.Ports.Port)port, Domain.Ports.CountersData.CounterTypes.GLOBAL_COUNTER);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override int GetPortToolPluggedMinutesPartial(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContPlugMinutes;
        }
        public override int GetPortToolWorkPowerMinutesPartial(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkMinutes_Power;
        }
        public override int GetPortToolWorkTemperatureMinutesPartial(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkMinutes_Temp;
        }
        public override int GetPortToolWorkProfileMinutesPartial(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkMinutes_Profile;
        }
        public override int GetPortToolIdleMinutesPartial(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContIdleMinutes;
        }
        public override int GetPortToolWorkPowerCyclesPartial(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkCycles_Power;
        }
        public override int GetPortToolWorkTemperatureCyclesPartial(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkCycles_Temp;
        }
        public override int GetPortToolWorkProfileCyclesPartial(Domain.Ports.Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkCycles_Profile;
        }
        public override void ResetStationCountersPartial(Domain.Ports.Port port)
        {
            // Any port reset all station
            for (int p = 0; p < NumPorts; p++)
            {
                // Same sequence as the global reset but on the partial counters, with one
                // acknowledgement wait per port.
                _sendFrame.WritePlugTime((Domain.Ports.Port)p, Domain.Ports.CountersData.CounterTypes.PARTIAL_COUNTER, 0);
                _sendFrame.WriteWorkTime((Domain.Ports.Port)p, Domain.Ports.CountersData.CounterTypes.PARTIAL_COUNTER, 0, 0, 0);
                _sendFrame.WriteWorkCycles((Domain.Ports.Port)p, Domain.Ports.CountersData.CounterTypes.PARTIAL_COUNTER, 0, 0, 0);
                _sendFrame.ReadPlugTime((Domain.Ports.Port)p, Domain.Ports.CountersData.CounterTypes.PARTIAL_COUNTER);
                _sendFrame.ReadWorkTime((Domain.Ports.Port)p, Domain.Ports.CountersData.CounterTypes.PARTIAL_COUNTER);
                _sendFrame.ReadWorkCycles((Domain.Ports.Port)p, Domain.Ports.CountersData.CounterTypes.PARTIAL_COUNTER);
                WaitQueryTransaction(SetTransaction());
            }
        }

        internal override Domain.Station.CRobotData GetRobotConfiguration()
        {
            return _stationData.Settings.Robot;
        }
        internal override void SetRobotConfiguration(Domain.Station.CRobotData robotData)
        {
            // Nothing is sent when all seven fields match the cached configuration.
            if (_stationData.Settings.Robot.Status != robotData.Status ||
                _stationData.Settings.Robot.Protocol != robotData.Protocol ||
                _stationData.Settings.Robot.Address != robotData.Address ||
                _stationData.Settings.Robot.Speed != robotData.Speed ||
                _stationData.Settings.Robot.DataBits != robotData.DataBits ||
                _stationData.Settings.Robot.StopBits != robotData.StopBits ||
                _stationData.Settings.Robot.Parity != robotData.Parity)
            {
                // Serial settings are written only while the cached status is OFF; when the robot
                // is on, only the status is written. For example, with the robot ON and a new
                // Speed requested, just the status frame goes out.
                if (_stationData.Settings.Robot.Status == OnOff._OFF)
                {
                    _sendFrame.WriteRobotConfiguration(robotData);
                    _sendFrame.ReadRobotConfiguration();
                    WaitQueryTransaction(SetTransaction());
                }
                
                // The status is written in every changed case, after the configuration when that
                // was sent, with its own acknowledgement wait.
                _sendFrame.WriteRobotStatus(robotData.Status);
                _sendFrame.ReadRobotStatus();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetRobotStatus()
        {
            return _stationData.Settings.Robot.Status;
        }

        public override CFeatures GetStationFeatures()
        {
            return _stationData.Info.Features;
        }

        public override CTemperature Features_MaxTemp()
        {
            return _stationData.Info.Features.MaxTemp;
        }
        public override CTemperature Features_MinTemp()
        {
            return _stationData.Info.Features.MinTemp;
        }

        public override UInt32 SetTransaction(Domain.Frames.StationFrame.Priority priority = Domain.Frames.StationFrame.Priority.Hight)
        {
            // MarkACK returns the transaction id that the setters pass to WaitQueryTransaction;
            // the default priority is the same level used for the first UID read.
            return _sendFrame.MarkACK(priority);
        }

        #endregion

        /// <summary>
        /// Attached to the link's ConnectionError event in InitializeCom.
        /// </summary>
        void ConnectionError()
        {
            StationDisconnectedEvent?.Invoke(UUID);
        }

        #endregion

        #region [UPDATE FIRMWARE]

        public override void UpdateMicrosFirmware(string softwareVersion, string model, byte[] firmware)
        {
            // The feature check runs before the monitor is told that an update has started.
            CheckFeature(_stationData.Info.Features.FirmwareUpdate);

            var stationEvent = new Domain.Events.StationEvent()
            {
                StationId = UUID
            };
            stationEvent.Events.Add(new ValueTuple<string, dynamic>("update_in_progress", true));
            Application.Events.StationMessageMonitor.GetInstance().Send(stationEvent);

            // Set to 0 so that any first progress above 0 is forwarded; a first report of exactly
            // 0 is not.
            _updateProgressLatValue = 0;

            // The updater is built once per station and reused, so its two handlers are attached
            // only once however many updates run.
            if (this._updateFirmware02 == null)
            {
                // The updater needs the receive frame cast to ReceiveFrame02_PH, which
                // InitializeCom created.
                _updateFirmware02 = new UpdateFirmware.CUpdateFirmware02(UUID, (Frames.Receive.ReceiveFrame02_PH)_receiveFrame, _sendFrame);
                this._updateFirmware02.UpdateMicroFirmwareFinished += new UpdateFirmware.CUpdateFirmware02.UpdateMicroFirmwareFinishedEventHandler(this.Event_UpdateMicroFirmwareFinished);
                this._updateFirmware02.ProgressChanged += new UpdateFirmware.CUpdateFirmware02.ProgressChangedEventHandler(this.Event_UpdateProgressChanged);
            }

            // Hardware version and protocol come from the cached station info, while software
            // version, model and firmware bytes are the caller's.
            this._updateFirmware02.UpdateMicrosFirmware(_stationNumDevice, softwareVersion, _stationData.Info.Version_Hardware, _stationData.Info.Protocol, model, firmware);
        }

        /// <summary>
        /// This sends update_in_progress false to the monitor, then raises the finished event,
        /// which drops the station (MILEVIA_API passes on events of stations it holds only).
        /// </summary>
        void Event_UpdateMicroFirmwareFinished(string _UUID)
        {
            var stationEvent = new Domain.Events.StationEvent()
            {
                StationId = _UUID
            };
            stationEvent.Events.Add(new ValueTuple<string, dynamic>("update_in_progress", false));
            Application.Events.StationMessageMonitor.GetInstance().Send(stationEvent);

            UpdateMicroFirmwareFinishedEvent?.Invoke(_UUID);
        }

        void Event_UpdateProgressChanged(int progress)
        {
            // Values over 100 are clamped and repeats are dropped: reports of 40, 40, 41, 120
            // forward 40, 41 and 100.
            progress = Math.Min(progress, 100);
            if (progress != _updateProgressLatValue)
            {
                _updateProgressLatValue = progress;

                var stationEvent = new Domain.Events.StationEvent()
                {
                    StationId = UUID
                };
                stationEvent.Events.Add(new ValueTuple<string, dynamic>("update_in_progress_value", progress));
                Application.Events.StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }

        public override bool IsUpdating()
        {
            // Before the first update has built the updater, this returns false and
            // GetUpdaterPogress returns 0.
            bool ret = false;
            if (_updateFirmware02 != null)
            {
                ret = _updateFirmware02.IsUpdating;
            }
            return ret;
        }

        public override int GetUpdaterPogress()
        {
            int progress = 0;

            if (_updateFirmware02 != null)
            {
                progress = _updateFirmware02.GetUpdaterPogress();
            }

            return progress;
        }

        #endregion
    }
}
