using System;
using System.Collections.Generic;
using System.Text;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using StationsMILEVIA.Frames;
using LannoTia.Modules.SearchMILEVIA;
using EvsaTix;
using EvsaTix.Units;
using Newtonsoft.Json.Linq;
using DataMILEVIA;
using EvsaTix.Station.CStationTools;
using LannoTia;
using System.Linq;

namespace StationsMILEVIA
{
    // Pinhead station class
    class CStation_PH : Station
    {
        private SendFrame02_PH _sendFrame;
        private int _updateProgressLatValue;

        /// <summary>
        /// Creates an instance of <see cref="CStation_PH"/>.
        /// </summary>
        /// <param name="connectionData">Data of connection, used in Connect() method.</param>
        /// <param name="station_Com">The COM to exchange frames.</param>
        /// <param name="initializeAssistant">true if it is a Pinhead Assistant</param>
        public CStation_PH(CConnectionData connectionData, Station_Com station_Com, Boolean initializeAssistant) : base(connectionData, station_Com)
        {
            StationType = EvsaTix.Station.eStationType.PinheadStation;
            InitializeCom(initializeAssistant);
        }

        public override void Dispose()
        {
            _updateData?.Dispose();
            _sendFrame.Dispose();
            _station_Com.Dispose();
        }

        private void InitializeCom(Boolean initializeAssistant)
        {
            _receiveFrame = new ReceiveFrame02_PH(_stationData, _portData, _continuousModeQueueList, _station_Com, _stationNumDevice);
            // The handler is attached before any frame is sent, so acknowledgements from the first
            // reads reach the base class.
            _receiveFrame.EndedTransaction += new ReceiveFrame.EndedTransactionEventHandler(base.AddEndedTransaction);
            _sendFrame = new SendFrame02_PH(_stationData, _portData, _station_Com, _stationNumDevice);
            _station_Com.ConnectionError += new Station_Com.ConnectionErrorEventHandler(ConnectionError);

            // The UID is requested before TrySetUUID so the station's identity can be filled in.
            // UpdateData is created only when that succeeds, which leaves _updateData null
            // otherwise. Dispose and SetDefaultStationParams tolerate that.
            _sendFrame.ReadDeviceUID();
            if (TrySetUUID())
            {
                _updateData = new UpdateData_PH(_station_Com, _sendFrame, _stationData, _portData);
                _updateData.InitiallyDataEnqueued += new UpdateData.InitiallyDataEnqueuedEventHandler(CheckDataInitialized);
            }
        }

        public override void EndBootloader()
        {
            _sendFrame.EndBootloader();
        }

        /// <summary>
        /// Gets the work mode of tool in port.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>Returns an enumerated of the work mode.</returns>
        public override Station.PortWorkMode_PH GetPortWorkMode(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].ToolSettings[0].WorkMode;
        }

        /// <summary>
        /// Sets the work mode of tool in port.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <param name="workMode">Work mode PH enumerated.</param>
        public override void SetPortWorkMode(Station.Port port, Station.PortWorkMode_PH workMode)
        {
            CheckPortRange(port, this.NumPorts);
            // Like the other setters, this one compares with cached data and sends nothing when
            // the value already matches. A cache that is out of date can make a real change look
            // like no change.
            if (_portData[(int)port].ToolSettings[0].WorkMode != workMode)
            {
                // The read-back after each write refreshes the cache. WaitQueryTransaction on the
                // marker from SetTransaction blocks until the frames queued before it are
                // acknowledged.
                _sendFrame.WriteWorkMode(port, workMode);
                _sendFrame.ReadWorkMode(port);
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the current port error of the tool.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>Code error of port.</returns>
        public override Station.CToolError.ToolError GetPortError(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].ToolStatus.ToolError;
        }

        /// <summary>
        /// Gets the status heater the current port.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>True if heater is on, False if heater is off.</returns>
        public override General.OnOff GetPortHeaterStatus(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);

            return _portData[(int)port].ToolStatus.HeaterStatus_OnOff;
        }

        /// <summary>
        /// Sets the status heater the current port.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <param name="_OnOff">True to heater ON, False to heater OFF.</param>
        public override void SetPortHeaterStatus(Station.Port port, General.OnOff _OnOff)
        {
            CheckPortRange(port, this.NumPorts);
            if (_portData[(int)port].ToolStatus.HeaterStatus_OnOff != _OnOff)
            {
                _sendFrame.WriteHeaterStatus(port, _OnOff);
                _sendFrame.ReadHeaterStatus(port);
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the status of the tool pedal in the port.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>Returns True to pedal pressed, False to pedal no pressed.</returns>
        public override General.OnOff GetPortPedalStatus(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].ToolStatus.PedalStatus_OnOff;
        }

        /// <summary>
        /// Gets the status of the pedal connected in the port.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>Returns True to pedal connected, False to pedal not connected.</returns>
        public override General.OnOff GetPortPedalConnectedStatus(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].ToolStatus.PedalConnected_OnOff;
        }

        /// <summary>
        /// Gets the status of the tool internal fan.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>True if internal fan is working, False if internal fan is not working</returns>
        public override General.OnOff GetPortInternalFanStatus(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].ToolStatus.InternalFan_OnOff;
        }

        /// <summary>
        /// Gets the status of the tool zone A.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>True if the zone A is on, False if zone A is off.</returns>
        public override General.OnOff GetPortZoneAStatus(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].ToolStatus.ZoneA_OnOff;
        }

        /// <summary>
        /// Gets the status of the tool zone B.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>True if the zone B is on, False if the zone B is off.</returns>
        public override General.OnOff GetPortZoneBStatus(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].ToolStatus.ZoneB_OnOff;
        }

        /// <summary>
        /// Gets the remaining time to heater stop in intervals between 0-864.000 seconds (0-10 days).
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>Time in seconds (it returns value between 0-864.000).</returns> 
        public override int GetPortTimeToStopStatus(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].ToolStatus.TimeToStop;
        }

        /// <summary>
        /// Gets the configurated time to heater stop in intervals between 0-864.000 seconds (0-10 days) in port.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>Time in seconds (it returns value between 0-864.000).</returns>
        public override int GetPortTimeToStop(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].ToolSettings[0].TimeToStop;
        }

        /// <summary>
        /// Sets the configurated time to heater stop in intervals between 0-864.000 seconds (0-10 days) in port.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <param name="value">Time in seconds (it is validated a value between 0-864.000).</param>
        public override void SetPortTimeToStop(Station.Port port, int value)
        {
            CheckPortRange(port, this.NumPorts);
            // The limit of 864000 seconds is 10 days, or 10 × 86400. The check uses a
            // non-short-circuit | but gives the same result for ints.
            if (value < 0 | value > 864000)
            {
                this.ThrowExceptionTimeRange();
            }
            if (_portData[(int)port].ToolSettings[0].TimeToStop != value)
            {
                _sendFrame.WriteTimeToStop(port, value);
                _sendFrame.ReadTimeToStop(port);
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the configurate power of the tool in the port of the station.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>Power in number multiple to 1000 (lowest value) increments of one. Ex. a value of 400 is equal to 400x.</returns>
        public override int GetPortSelectedPower(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].ToolStatus.SelectedPower_x_mil;
        }

        /// <summary>
        /// Sets the configurate power of the tool in the port of the station.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <param name="value">Power in number multiple to 1000 (lowest value) increments of one. Ex. a value of 400 is equal to 400x.</param>
        public override void SetPortSelectedPower(Station.Port port, int value)
        {
            CheckPortRange(port, this.NumPorts);
            // Power is in thousandths, 0..1000. For example, 400 means 40% of full power.
            if (value > 1000 || value < 0)
            {
                this.ThrowExceptionPowerRange();
            }
            if (_portData[(int)port].ToolStatus.SelectedPower_x_mil != value)
            {
                _sendFrame.WriteSelectPower(port, value);
                _sendFrame.ReadSelectPower(port);
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the power actual of the tool in the port of the station.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>Power in number multiple to 1000 (lowest value) increments of one. Ex. a value of 400 is equal to 400x.</returns>
        public override int GetPortActualPower(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].ToolStatus.Power_x_Mil;
        }

        /// <summary>
        /// Gets the configurate enabled temperature zones of the tool in the port of the station.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>Value of select zones.</returns>
        public override Station.Zone_PH GetPortActiveZones(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].ToolStatus.SelectedActiveZone;
        }

        /// <summary>
        /// Sets the configurate enabled temperature zones of the tool in the port of the station.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <param name="zone">Value to select zone, 0-Zone A, 1-Zone B, 2-Both</param>
        public override void SetPortActiveZones(Station.Port port, Station.Zone_PH zone)
        {
            CheckPortRange(port, this.NumPorts);
    
            if (_portData[(int)port].ToolStatus.SelectedActiveZone != zone)
            {
                _sendFrame.WriteActiveZones(port, zone);
                _sendFrame.ReadActiveZones(port);
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the configurate connect mode of the station.
        /// </summary>
        /// <returns>ControlMode of station</returns>
        public override Station.ControlModeConnection GetControlMode()
        {
            return _stationData.Status.ControlMode;
        }

        /// <summary>
        /// Sets the configurate connect mode of the station.
        /// </summary>
        /// <param name="mode">New ControlMode of the station.</param>
        public override void SetControlMode(Station.ControlModeConnection mode)
        {
            if (_stationData.Status.ControlMode != mode)
            {
                _sendFrame.WriteConnectStatus(mode, "");
                _sendFrame.ReadConnectStatus();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override General.OnOff GetRemoteMode()
        {
            return _stationData.Status.RemoteMode;
        }

        public override void SetRemoteMode(General.OnOff _OnOff)
        {
            if (_stationData.Status.RemoteMode != _OnOff)
            {
                _sendFrame.WriteRemoteMode(_OnOff);
                _sendFrame.ReadRemoteMode();
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Starts the continuous mode sending of all frames sent for control ports.
        /// </summary>
        /// <param name="continuousModeStatus">This parameter filters multiple data send from station. <see cref="_ContinuousModeStatus"/>.</param>
        public override uint StartContinuousMode(Station.CContinuousModeStatus continuousModeStatus)
        {
            uint queueID;
            // Create a queue for data of continuos mode
            queueID = _continuousModeQueueList.NewQueue(continuousModeStatus, new ContinuousModeQueue_PH());

            // Only the first subscriber switches the station to NORMAL speed for all ports. Later
            // subscribers share that stream and are filtered by their own queue status.
            if (_stationData.Status.ContinuousModeStatus.speed == Station.CContinuousModeStatus.SpeedContinuousMode.NONE)
            {
                // Only say the station, all data for all port's
                Station.CContinuousModeStatus availablePorts = new Station.CContinuousModeStatus();
                // The request always covers every port; per-caller filtering is done locally by
                // the queue.
                availablePorts.SetPortsFromCount(_portData.Length);

                _sendFrame.WriteContiMode(availablePorts.GetByteFromPorts(), Station.CContinuousModeStatus.SpeedContinuousMode.NORMAL);
                _sendFrame.ReadContiMode();
                WaitQueryTransaction(SetTransaction());
            }

            return queueID;
        }

        /// <summary>
        /// Ends the continuous mode sending of all frames sent for control ports.
        /// </summary>
        /// <param name="queueID">the queue ID to send.</param>
        public override void StopContinuousMode(uint queueID)
        {
            // An unknown queue ID is rejected before anything is deleted or sent.
            CheckContinuousModeQueue(queueID);

            _continuousModeQueueList.DeleteQueue(queueID);

            // Streaming stops on the station only when the last queue is removed. Stopping one of
            // several consumers leaves the others receiving data.
            if (_continuousModeQueueList.QueueCount() == 0)
            {
                // Only say the station, all data for all port's
                Station.CContinuousModeStatus availablePorts = new Station.CContinuousModeStatus();
                availablePorts.SetPortsFromCount(_portData.Length);

                _sendFrame.WriteContiMode(availablePorts.GetByteFromPorts(), Station.CContinuousModeStatus.SpeedContinuousMode.NONE);
                _sendFrame.ReadContiMode();
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the object of continuous mode to start and stop method.
        /// </summary>
        /// <returns><see cref="_ContinuousModeStatus"/> object</returns>
        public override Station.CContinuousModeStatus GetContinuousMode()
        {
            return _stationData.Status.ContinuousModeStatus;
        }

        /// <summary>
        /// Returns the current data count in the continuous mode queue.
        /// </summary>
        /// <param name="queueID">The queue ID number.</param>
        /// <returns>Returns the number of data.</returns>
        public override int GetContinuousModeDataCount(uint queueID)
        {
            CheckContinuousModeQueue(queueID);

            return _continuousModeQueueList.DataCount(queueID);
        }

        /// <summary>
        /// Gets the first data in the queue of continuous mode and pop it.
        /// </summary>
        /// <param name="queueID">The Queue ID number.</param>
        /// <returns></returns>
        public override ContinuousModeData GetContinuousModeNextData(uint queueID)
        {
            CheckContinuousModeQueue(queueID);

            return _continuousModeQueueList.GetData(queueID);
        }

        /// <summary>
        /// Gets all profiles of the station.
        /// </summary>
        /// <returns>List of profiles</returns>
        public override List<Station.CProfileData> GetProfileList()
        {
            List<Station.CProfileData> result = new List<Station.CProfileData>();
            // Save Profile
            JArray ProfilePoints = new JArray();
            // Each point stores its value under only the ETempN key selected by
            // Profile_TCRegulation, and the other three stay 0. SetProfile reads back from the
            // same key, so both sides must agree on the mapping.
            for (int i = 0; i < _stationData.Settings.Profile_PH.Count; i++)
            {
                JObject profile = new JObject();
                profile["ETemp1"] = 0;
                profile["ETemp2"] = 0;
                profile["ETemp3"] = 0;
                profile["ETemp4"] = 0;

                // Type of temperature selection
                switch (_stationData.Settings.Profile_TCRegulation)
                {
                    // A Profile_TCRegulation outside 0..3 leaves all four point temperatures at 0.
                    case 0:
                        profile["ETemp1"] = _stationData.Settings.Profile_PH[i].value;
                        break;
                    case 1:
                        profile["ETemp2"] = _stationData.Settings.Profile_PH[i].value;
                        break;
                    case 2:
                        profile["ETemp3"] = _stationData.Settings.Profile_PH[i].value;
                        break;
                    case 3:
                        profile["ETemp4"] = _stationData.Settings.Profile_PH[i].value;
                        break;
                }

                profile["Time"] = _stationData.Settings.Profile_PH[i].time;

                ProfilePoints.Add(profile);
            }
            // Save Profile Teach
            JArray ProfilePointsTeach = new JArray();
            for (int i = 0; i < _stationData.Settings.ProfileTeach.Count; i++)
            {
                JObject profile = new JObject();
                profile["Power"] = _stationData.Settings.ProfileTeach[i].value;
                ProfilePointsTeach.Add(profile);
            }
            // Save Profile Settings and values
            JObject profileData = new JObject();
            profileData["Name"] = "";
            profileData["Desc"] = "";
            // The mode and regulation fields are written as bytes because SetProfile casts them
            // back through byte. For example, TCRegulation 2 maps point values to "ETemp3".
            profileData["Consign"] = (byte)_stationData.Settings.Profile_Consignment;
            profileData["EMode1"] = (byte)_stationData.Status.ExternalTC[0].Mode;
            profileData["EMode2"] = (byte)_stationData.Status.ExternalTC[1].Mode;
            profileData["EMode3"] = (byte)_stationData.Status.ExternalTC[2].Mode;
            profileData["EMode4"] = (byte)_stationData.Status.ExternalTC[3].Mode;
            profileData["ETemp1"] = _stationData.Status.ExternalTC[0].SelectedTC_Temp.UTI;
            profileData["ETemp2"] = _stationData.Status.ExternalTC[1].SelectedTC_Temp.UTI;
            profileData["ETemp3"] = _stationData.Status.ExternalTC[2].SelectedTC_Temp.UTI;
            profileData["ETemp4"] = _stationData.Status.ExternalTC[3].SelectedTC_Temp.UTI;
            profileData["TCRegulation"] = _stationData.Settings.Profile_TCRegulation;
            profileData["Points"] = ProfilePoints;
            profileData["Points_Teach"] = ProfilePointsTeach;
            profileData["Interval_Teach"] = _stationData.Settings.ProfileTeach_Interval;

            JObject profileWhole = new JObject();
            // "_Type" must stay "PROFILE_PH"; SetProfile rejects any other value. "_" holds the
            // payload.
            profileWhole["_Type"] = "PROFILE_PH";
            profileWhole["_V"] = "1";
            profileWhole["_"] = profileData;

            Station.CProfileData returned = new Station.CProfileData();
            returned.Name = "";
            // The station keeps one profile, so the list always has exactly one entry. Its name is
            // empty, and its data is ASCII JSON.
            returned.Data = Encoding.ASCII.GetBytes(profileWhole.ToString());
            result.Add(returned);
            return result;
        }

        /// <summary>
        /// Sets the configurate settings profile saved in station.
        /// </summary>
        /// <param name="profile">Profile object.</param>
        /// <returns>True if the profile has set correctly, False otherwise has error.</returns>
        public override bool SetProfile(Station.CProfileData profile)
        {
            bool profileConfigOk = false;

            // The profile bytes are decoded as ASCII, matching the encoding used in
            // GetProfileList. Invalid JSON throws from Parse before any frame is queued.
            JObject json = JObject.Parse(Encoding.ASCII.GetString(profile.Data));
            // if json contain type and data               
            if (json["_Type"] != null && (string)json["_Type"] == "PROFILE_PH" && json["_"] != null)
            {
                // Configurate the mode of External thermocouple.
                if (json["_"]["EMode1"] != null)
                {
                    _sendFrame.WriteExternalTCMode((Station.ToolExternalTCMode)(byte)json["_"]["EMode1"], 0);
                }
                if (json["_"]["EMode2"] != null)
                {
                    _sendFrame.WriteExternalTCMode((Station.ToolExternalTCMode)(byte)json["_"]["EMode2"], 1);
                }
                if (json["_"]["EMode3"] != null)
                {
                    _sendFrame.WriteExternalTCMode((Station.ToolExternalTCMode)(byte)json["_"]["EMode3"], 2);
                }
                if (json["_"]["EMode4"] != null)
                {
                    _sendFrame.WriteExternalTCMode((Station.ToolExternalTCMode)(byte)json["_"]["EMode4"], 3);
                }

                // Configurate the select temperature external TC
                if (json["_"]["ETemp1"] != null)
                {
                    // ETemp1..ETemp4 at this level are the per-channel selected temperatures in
                    // UTI units. They are separate from the per-point ETempN keys inside "Points".
                    _sendFrame.WriteSelectTemp(0, new CTemperature((int)json["_"]["ETemp1"]));
                }
                if (json["_"]["ETemp2"] != null)
                {
                    _sendFrame.WriteSelectTemp(1, new CTemperature((int)json["_"]["ETemp2"]));
                }
                if (json["_"]["ETemp3"] != null)
                {
                    _sendFrame.WriteSelectTemp(2, new CTemperature((int)json["_"]["ETemp3"]));
                }
                if (json["_"]["ETemp4"] != null)
                {
                    _sendFrame.WriteSelectTemp(3, new CTemperature((int)json["_"]["ETemp4"]));
                }

                // cosignment type ad points
                if (json["_"]["Consign"] != null)
                {
                    Station.Consignment consignment = (Station.Consignment)(byte)json["_"]["Consign"];

                    // Selects the type of temperature and the frame data type [structure of data profile]
                    if (json["_"]["TCRegulation"] != null)
                    {
                        // TCRegulation picks which per-point ETempN key holds the profile value. A
                        // value outside 0..3 leaves TC empty, so every point is read from a
                        // missing key.
                        byte TCRegulation = (byte)json["_"]["TCRegulation"];
                        string TC = "";
                        if (TCRegulation == 0)
                        {
                            TC = "ETemp1";
                        }
                        else if (TCRegulation == 1)
                        {
                            TC = "ETemp2";
                        }
                        else if (TCRegulation == 2)
                        {
                            TC = "ETemp3";
                        }
                        else if (TCRegulation == 3)
                        {
                            TC = "ETemp4";
                        }

                        // configurate the points of profile
                        if (json["_"]["Points"] != null)
                        {
                            List<Station.CProfileDataPoint_PH> profilePoints = new List<Station.CProfileDataPoint_PH>();
                            JArray array = (JArray)json["_"]["Points"];
                            for (int i = 0; i < array.Count; i++)
                            {
                                Station.CProfileDataPoint_PH point = new Station.CProfileDataPoint_PH();
                                // The casts to short throw if the chosen key or "Time" is absent
                                // or null in a point. Frames queued before that point are left in
                                // the send queue and the transaction is never awaited.
                                point.value = (short)array[i][TC];
                                point.time = (short)array[i]["Time"];

                                profilePoints.Add(point);
                            }
                            _sendFrame.WriteProfile(profilePoints);
                            // The point count is sent as a byte, so more than 255 points wraps.
                            // For example, 300 points is sent as 44.
                            _sendFrame.WriteProfileSettings((byte)profilePoints.Count, consignment, TCRegulation);

                            _sendFrame.ReadProfile();
                            _sendFrame.ReadProfileSettings();

                            // True means at least one of the two point lists was queued. It does
                            // not mean the station accepted it, since the awaited transaction
                            // result is not checked.
                            profileConfigOk = true;
                        }
                    }
                }

                // profile interval
                if (json["_"]["Interval_Teach"] != null)
                {
                    int interval = (int)json["_"]["Interval_Teach"];

                    // configurate the points of profileTeach
                    if (json["_"]["Points_Teach"] != null)
                    {
                        List<Station.CProfileDataPoint_PH> profilePoints = new List<Station.CProfileDataPoint_PH>();
                        JArray array = (JArray)json["_"]["Points_Teach"];
                        for (int i = 0; i < array.Count; i++)
                        {
                            Station.CProfileDataPoint_PH point = new Station.CProfileDataPoint_PH();
                            point.value = (short)array[i]["Power"];
                            profilePoints.Add(point);
                        }
                        _sendFrame.WriteProfileTeach(profilePoints, interval);

                        _sendFrame.ReadProfileTeach();

                        profileConfigOk = true;
                    }
                }
            }
            // One wait covers every frame queued above, so all profile writes are confirmed
            // together, including when nothing was queued.
            WaitQueryTransaction(SetTransaction());
            return profileConfigOk;
        }

        /// <summary>
        /// Sets the parameters default of the station.
        /// </summary>
        public override void SetDefaultStationParams()
        {
            // Only a read frame is sent here. The station parameters are then re-read through
            // UpdateData, when it exists, before waiting.
            _sendFrame.ReadResetParam();
            _updateData?.UpdateStationParam();

            WaitQueryTransaction(SetTransaction());
        }

        /// <summary>
        /// Gets the communication protocol of the station.
        /// </summary>
        /// <returns>String with the communication station protocol.</returns>
        public override string GetStationProtocol()
        {
            return _stationData.Info.Protocol;
        }

        /// <summary>
        /// Gets the model of the station.
        /// </summary>
        /// <returns>String with model of the station.</returns>
        public override string GetStationModel()
        {
            return _stationData.Info.Model;
        }

        /// <summary>
        /// Gets the model type of the station.
        /// </summary>
        /// <returns>String with the model type of the station.</returns>
        public override string GetStationModelType()
        {
            return _stationData.Info.ModelType;
        }

        /// <summary>
        /// Gets the model version of station.
        /// </summary>
        /// <returns>A number with the model version of station.</returns>
        public override int GetStationModelVersion()
        {
            return _stationData.Info.ModelVersion;
        }

        /// <summary>
        /// Gets the hardware version of the station.
        /// </summary>
        /// <returns>A string with the hardware station version.</returns>
        public override string GetStationHWversion()
        {
            return _stationData.Info.Version_Hardware;
        }

        /// <summary>
        /// Gets the software version of the station.
        /// </summary>
        /// <returns>A string with the software station version.</returns>
        public override string GetStationSWversion()
        {
            return _stationData.Info.Version_Software;
        }

        /// <summary>
        /// Gets the code error of the station.
        /// </summary>
        /// <returns>Station code error</returns>
        public override Station.StationError GetStationError()
        {
            return _stationData.Status.ErrorStation;
        }

        /// <summary>
        /// Gets all tools connected in the station.
        /// </summary>
        /// <returns><see cref="CStationTools"/></returns>
        public override CStationTools.GenericStationTools[] GetStationTools()
        {
            // This station always reports an empty tool list.
            return new CStationTools.GenericStationTools[0];
        }

        /// <summary>
        /// Gets the number of ports available.
        /// </summary>
        public override Int32 NumPorts
        {
            get
            {
                return _portData.Length;
            }
        }

        /// <summary>
        /// Gets the station name configured.
        /// </summary>
        /// <returns>Name of station</returns>
        public override string GetStationName()
        {
            return _stationData.Settings.Name;
        }

        /// <summary>
        /// Sets the station name.
        /// </summary>
        /// <param name="stationName">name of station</param>
        public override void SetStationName(string stationName)
        {
            CheckStationName(stationName);
            if (_stationData.Settings.Name != stationName)
            {
                _sendFrame.WriteDeviceName(stationName);
                _sendFrame.ReadDeviceName();
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the UUID of the station.
        /// </summary>
        public override String UUID
        {
            get 
            {
                return _stationData.Info.UUID;
            }
        }

        /// <summary>
        /// Sets the new UUD random of the station.
        /// </summary>
        public override void SetNewStationUUID()
        {
            // A fresh random identity is written and then read back, so UUID reflects the value
            // the station stored.
            ClsStationUID newID = new ClsStationUID();
            newID.NewGUIDS();

            _sendFrame.WriteDeviceUID(newID.StationData);
            _sendFrame.ReadDeviceUID();
            WaitQueryTransaction(SetTransaction());
        }

        /// <summary>
        /// Gets the mode of external TC.
        /// </summary>
        /// <param name="TCchannel">The TC channel to filter the data.</param>
        /// <returns>External TC mode.</returns>
        public override ToolExternalTCMode GetExternalTCMode(byte TCchannel)
        {
            // TCchannel is a byte, so < 0 is never true. Valid channels are 0..3, matching the
            // four ExternalTC entries.
            if (TCchannel >= 4 || TCchannel < 0)
            {
                ThrowExceptionPortRange();
            }
            return _stationData.Status.ExternalTC[(int)TCchannel].Mode;
        }
        
        /// <summary>
        /// Sets the mode of external TC.
        /// </summary>
        /// <param name="mode">The mode of TC to filter the data.</param>
        /// <param name="TCchannel">The TC channel to affect the mode select.</param>
        public override void SetExternalTCMode(ToolExternalTCMode mode, byte TCchannel)
        {
            if (TCchannel >= 4 || TCchannel < 0)
            {
                ThrowExceptionPortRange();
            }
            if (_stationData.Status.ExternalTC[(int)TCchannel].Mode != mode)
            {
                _sendFrame.WriteExternalTCMode(mode, TCchannel);
                _sendFrame.ReadExternalTCMode(TCchannel);
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the select temperature of External TC.
        /// </summary>
        /// <param name="TCchannel">The TC channel to filter the data.</param>
        /// <returns>Temperature.</returns>
        public override CTemperature GetExternalTCSelectedTemp(byte TCchannel)
        {
            if (TCchannel >= 4 || TCchannel < 0)
            {
                ThrowExceptionPortRange();
            }
            // A new CTemperature is returned so callers get their own object, separate from the
            // cached temperature object.
            return new CTemperature(_stationData.Status.ExternalTC[(int)TCchannel].SelectedTC_Temp.UTI);
        }

        /// <summary>
        /// Sets the select temperature of External TC.
        /// </summary>
        /// <param name="TCchannel">The TC channel to filter the data.</param>
        /// <param name="temperature">Value of temperature</param>
        public override void SetExternalTCSelectedTemp(byte TCchannel, CTemperature temperature)
        {
            if (TCchannel >= 4 || TCchannel < 0)
            {
                this.ThrowExceptionPortRange();
            }
            // A TC set temperature must lie within the station's configured min and max, which are
            // themselves bounded by the feature limits.
            CTemperature maxVal = GetStationMaxTemp();
            CTemperature minVal = GetStationMinTemp();
            if (temperature.UTI > maxVal.UTI || temperature.UTI < minVal.UTI)
            {
                ThrowExceptionTemperatureRange();
            }
            if (_stationData.Status.ExternalTC[(int)TCchannel].SelectedTC_Temp.UTI != temperature.UTI)
            {
                _sendFrame.WriteSelectTemp(TCchannel, temperature);
                _sendFrame.ReadSelectTemp(TCchannel);
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the alert external TC.
        /// </summary>
        /// <param name="TCchannel">The TC channel to filter the data.</param>
        /// <returns>Structure with alert configurated.</returns>
        public override TC_Warning GetExternalTCWarning(byte TCchannel)
        {
            if (TCchannel >= 4 || TCchannel < 0)
            {
                ThrowExceptionPortRange();
            }
            return _stationData.Status.ExternalTC[(int)TCchannel].TC_Warning;
        }

        /// <summary>
        /// Gets the actual temperature of External TC.
        /// </summary>
        /// <param name="TCchannel">The TC channel to filter the data.</param>
        /// <returns>Temperature.</returns>
        public override CTemperature GetActualExternalTCTemp(byte TCchannel)
        {
            if (TCchannel >= 4 || TCchannel < 0)
            {
                ThrowExceptionPortRange();
            }
            return new CTemperature(_stationData.Status.ExternalTC[(int)TCchannel].TC_Temp.UTI);
        }

        /// <summary>
        /// Gets the max power configured in station.
        /// </summary>
        /// <returns>Power in number multiple to 1000 (lowest value) increments of one. Ex. a value of 400 is equal to 400x.</returns>
        public override int GetStationMaxPower()
        {
            return _stationData.Settings.MaxPower;
        }

        /// <summary>
        /// Sets the max power configured in station.
        /// </summary>
        /// <param name="power">Power in number multiple to 1000 (lowest value) increments of one. Ex. a value of 400 is equal to 400x.</param>
        public override void SetStationMaxPower(int power)
        {
            if (power > 1000 || power < 0)
            {
                ThrowExceptionPowerRange();
            }
            if (_stationData.Settings.MaxPower != power)
            {
                // Max and min share one frame, so the other limit is re-sent from the cache
                // unchanged. The code does not check that max stays at or above min.
                _sendFrame.WriteMaxMinPower(power, GetStationMinPower());
                _sendFrame.ReadMaxMinPower();
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the min power configured in station.
        /// </summary>
        /// <returns>Power in number multiple to 1000 (lowest value) increments of one. Ex. a value of 400 is equal to 400x</returns>
        public override int GetStationMinPower()
        {
            return _stationData.Settings.MinPower;
        }

        /// <summary>
        /// Sets the min power configured in station.
        /// </summary>
        /// <param name="power">Power in number multiple to 1000 (lowest value) increments of one. Ex. a value of 400 is equal to 400x</param>
        public override void SetStationMinPower(int power)
        {
            if (power > 1000 || power < 0)
            {
                ThrowExceptionPowerRange();
            }
            if (_stationData.Settings.MinPower != power)
            {
                // The cached max is sent along with the new min in the same shared frame.
                _sendFrame.WriteMaxMinPower(GetStationMaxPower(), power);
                _sendFrame.ReadMaxMinPower();
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the max temperature configured in station.
        /// </summary>
        /// <returns><see cref="CTemperature"/></returns>
        public override CTemperature GetStationMaxTemp()
        {
            return new CTemperature(_stationData.Settings.MaxTemp.UTI);
        }

        /// <summary>
        /// Sets the max temperature configured in station.
        /// </summary>
        /// <param name="temperature">the Temperature configure in station.</param>
        public override void SetStationMaxTemp(CTemperature temperature)
        {
            CTemperature max = this.Features_MaxTemp();
            CTemperature min = this.Features_MinTemp();

            if (temperature.UTI > max.UTI || temperature.UTI < min.UTI)
            {
                ThrowExceptionTemperatureRange();
            }
            if (_stationData.Settings.MaxTemp.UTI != temperature.UTI)
            {
                // The new max is checked against the station's feature limits, not against the
                // current min.
                _sendFrame.WriteMaxMinTemp(temperature, GetStationMinTemp());
                _sendFrame.ReadMaxMinTemp();
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the min temperature configured in station.
        /// </summary>
        /// <returns><see cref="CTemperature"/></returns>
        public override CTemperature GetStationMinTemp()
        {
            return new CTemperature(_stationData.Settings.MinTemp.UTI);
        }

        /// <summary>
        /// Sets the min temperature configured in station.
        /// </summary>
        /// <param name="temperature">the Temperature configure in station.</param>
        public override void SetStationMinTemp(CTemperature temperature)
        {
            CTemperature max = this.Features_MaxTemp();
            CTemperature min = this.Features_MinTemp();

            if (temperature.UTI > max.UTI || temperature.UTI < min.UTI)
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

        /// <summary>
        /// Gets the PIN configured in the station.
        /// </summary>
        /// <returns>string pin</returns>
        public override string GetStationPIN()
        {
            return _stationData.Settings.PIN;
        }

        /// <summary>
        /// Sets a new PIN configured in the station.
        /// </summary>
        /// <param name="newPIN">string pin</param>
        public override void SetStationPIN(string newPIN)
        {
            // A PIN of any length other than 4 is ignored silently, with no exception. A null PIN
            // throws on Length.
            if (newPIN.Length == 4 && _stationData.Settings.PIN != newPIN)
            {
                _sendFrame.WriteDevicePIN(newPIN);
                _sendFrame.ReadDevicePIN();
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the PIN locked configured in the station.
        /// </summary>
        /// <returns>True to locked PIN in the station, False to unlocked PIN in the station.</returns>
        public override General.OnOff GetStationPINEnabled()
        {
            return _stationData.Settings.PINEnabled;
        }

        /// <summary>
        /// Sets the PIN locked/unlocked in the station.
        /// </summary>
        /// <param name="onoff">True to locked, False to unlocked.</param>
        public override void SetStationPINEnabled(General.OnOff onoff)
        {
            if (_stationData.Settings.PINEnabled != onoff)
            {
                _sendFrame.WritePINEnabled(onoff);
                _sendFrame.ReadPINEnabled();
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the beep configured in the station.
        /// </summary>
        /// <returns>True if beep on, False if beep off</returns>
        public override General.OnOff GetStationBeep()
        {
            return _stationData.Settings.Beep;
        }

        /// <summary>
        /// Sets the beep in the station.
        /// </summary>
        /// <param name="beep">True beep on, False beep off</param>
        public override void SetStationBeep(General.OnOff beep)
        {
            if (_stationData.Settings.Beep != beep)
            {
                _sendFrame.WriteBeep(beep);
                _sendFrame.ReadBeep();
                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the total minutes the tool has been connected. The minutes are obtained by adding up the times spent while the tool was plugged in even if the power was cut off. 
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>Total minutes the tool has been connected to the station.</returns>
        public override int GetPortToolPluggedMinutes(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);

            return _portData[(int)port].Counters.ContPlugMinutes;
        }
        
        /// <summary>
        /// Gets the total minutes the tool has worked in power mode. The minutes are obtained by adding up the times different from 0 of the power delivered by the tool. They are running only when the pedal is pushed or when the heater is on in Power mode of work. 
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>Total minutes the tool has worked in power mode.</returns>
        public override int GetPortToolWorkPowerMinutes(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].Counters.ContWorkMinutes_Power;
        }
        
        /// <summary>
        /// Gets the total minutes the tool has worked in temperature mode. The minutes are obtained by adding up the times different from 0 of the power delivered by the tool. They are running only when the pedal is pressed or when the heater is on in Temperature Mode of work. 
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>Total minutes the tool has worked in temperature mode.</returns>
        public override int GetPortToolWorkTemperatureMinutes(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].Counters.ContWorkMinutes_Temp;
        }

        /// <summary>
        /// Gets the total minutes the tool has worked in profile mode. The minutes are obtained by adding up the times different from 0 of the power delivered by the tool. They are running only when the pedal is pressed or when the heater is on.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>Total minutes the tool has worked in profile mode.</returns>
        public override int GetPortToolWorkProfileMinutes(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].Counters.ContWorkMinutes_Profile;
        }

        /// <summary>
        /// Gets the total Idle Minutes which a tool has been connected to the station. The minutes are registered by adding up the times whose power sent by the tool is 0. The minutes start registering when you finish heating. When you pull power you stop on this account. This count is the difference between connection minutes and working minutes.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        /// <returns>Total minutes the tool has been connected to the station with no power.</returns>
        public override int GetPortToolIdleMinutes(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].Counters.ContIdleMinutes;
        }

        /// <summary>
        /// Gets the total cycles the tool has worked in power mode. The cycles are registered when the tool gets the power target. The registers only take place when the pedal is pressed in Power mode or when the heater is on.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        public override int GetPortToolWorkPowerCycles(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].Counters.ContWorkCycles_Power;
        }

        /// <summary>
        /// Gets the total cycles the tool has worked in temperature mode. The cycles are registered when the tool gets the temperature target. The registers only take place when the pedal is pressed or when the heater is on.
        /// </summary>
        /// <param name="port">The port to filter the data.</param>
        public override int GetPortToolWorkTemperatureCycles(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].Counters.ContWorkCycles_Temp;
        }

        public override int GetPortToolWorkProfileCycles(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].Counters.ContWorkCycles_Profile;
        }

        internal override void ResetPortToolMinutesGlobalPorts()
        {
            // Each port waits for its own transaction before the next port's frames are queued.
            // The three counter groups are zeroed, then read back to refresh the cache.
            for (int i = 0; i < this.NumPorts; i++)
            {
                _sendFrame.WritePlugTime((Station.Port)i, Station.CountersData.CounterTypes.Global, 0);
                _sendFrame.WriteWorkTime((Station.Port)i, Station.CountersData.CounterTypes.Global, 0, 0, 0);
                _sendFrame.WriteWorkCycles((Station.Port)i, Station.CountersData.CounterTypes.Global, 0, 0, 0);
                
                _sendFrame.ReadPlugTime((Station.Port)i, Station.CountersData.CounterTypes.Global);
                _sendFrame.ReadWorkTime((Station.Port)i, Station.CountersData.CounterTypes.Global);
                _sendFrame.ReadWorkCycles((Station.Port)i, Station.CountersData.CounterTypes.Global);
                
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override int GetPortToolPluggedMinutesPartial(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);

            return _portData[(int)port].PartialCounters.ContPlugMinutes;
        }

        public override int GetPortToolWorkPowerMinutesPartial(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkMinutes_Power;
        }

        public override int GetPortToolWorkTemperatureMinutesPartial(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkMinutes_Temp;
        }

        public override int GetPortToolWorkProfileMinutesPartial(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkMinutes_Profile;
        }

        public override int GetPortToolIdleMinutesPartial(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].PartialCounters.ContIdleMinutes;
        }

        public override int GetPortToolWorkPowerCyclesPartial(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkCycles_Power;
        }

        public override int GetPortToolWorkTemperatureCyclesPartial(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkCycles_Temp;
        }

        public override int GetPortToolWorkProfileCyclesPartial(Station.Port port)
        {
            CheckPortRange(port, this.NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkCycles_Profile;
        }

        /// <summary>
        /// The port argument is not used; partial counters are reset on every port.
        /// </summary>
        public override void ResetStationCountersPartial(Station.Port port)
        {
            for (int i = 0; i < this.NumPorts; i++)
            {
                _sendFrame.WritePlugTime((Station.Port)i, Station.CountersData.CounterTypes.Partial, 0);
                _sendFrame.WriteWorkTime((Station.Port)i, Station.CountersData.CounterTypes.Partial, 0, 0, 0);
                _sendFrame.WriteWorkCycles((Station.Port)i, Station.CountersData.CounterTypes.Partial, 0, 0, 0);

                _sendFrame.ReadPlugTime((Station.Port)i, Station.CountersData.CounterTypes.Partial);
                _sendFrame.ReadWorkTime((Station.Port)i, Station.CountersData.CounterTypes.Partial);
                _sendFrame.ReadWorkCycles((Station.Port)i, Station.CountersData.CounterTypes.Partial);

                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the robot configuration
        /// </summary>
        internal override Station.CRobotData GetRobotConfiguration()
        {
            return _stationData.Settings.Robot;
        }

        /// <summary>
        /// Sets the robot configuration
        /// </summary>
        /// <param name="robotData">The robot data</param>
        internal override void SetRobotConfiguration(Station.CRobotData robotData)
        {
            // Only a change in one of the seven robot fields sends anything; if the robot is
            // already off, the new configuration is written before the status frame. If it is on,
            // only the status is written, so changes to protocol, address, speed, data bits, stop
            // bits or parity are not sent in the same call.
            if (_stationData.Settings.Robot.Status != robotData.Status ||
                _stationData.Settings.Robot.Protocol != robotData.Protocol ||
                _stationData.Settings.Robot.Address != robotData.Address ||
                _stationData.Settings.Robot.Speed != robotData.Speed ||
                _stationData.Settings.Robot.DataBits != robotData.DataBits ||
                _stationData.Settings.Robot.StopBits != robotData.StopBits ||
                _stationData.Settings.Robot.Parity != robotData.Parity)
            {
                // Write the configuration only while the robot is off
                if (_stationData.Settings.Robot.Status == EvsaTix.General.OnOff.OF)
                {
                    _sendFrame.WriteRobotConfiguration(robotData);
                    _sendFrame.ReadRobotConfiguration();

                    WaitQueryTransaction(SetTransaction());
                }
                // Set the status of the robot
                _sendFrame.WriteRobotStatus(robotData.Status);
                _sendFrame.ReadRobotStatus();

                WaitQueryTransaction(SetTransaction());
            }
        }

        /// <summary>
        /// Gets the robot control status
        /// </summary>
        public override General.OnOff GetRobotStatus()
        {
            return _stationData.Settings.Robot.Status;
        }

        public override Station.CFeatures GetStationFeatures()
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

        public override UInt32 SetTransaction()
        {
            return _sendFrame.MarkACK();
        }

        private void ConnectionError()
        {
            // The event carries the cached UUID. It is empty or stale if the UID was never read.
            StationDisconnectedEvent?.Invoke(this.UUID);
        }


        //============= firmware upgrade

        /// <summary>
        /// Sends the binary info to the station under pinhead motor and soldering tool.
        /// </summary>
        /// <param name="softwareVersion">software version.</param>
        /// <param name="model">software model type.</param>
        /// <param name="firmware">buffer of firmware.</param>
        public override void UpdateMicrosFirmware(string softwareVersion, string model, Byte[] firmware)
        {
            CheckFeature(_stationData.Info.Features.FirmwareUpdate);
            StationMessageMonitor.GetInstance().StationMessage(string.Format("station/{0}/status/updateinprogress/{1}", this.UUID, EvsaTix.General.OnOff.ON));
            // Progress is reset so the first report of a new update is always published.
            _updateProgressLatValue = 0;

            // The updater is created once and reused, so its event handlers are attached only once
            // across repeated updates.
            if (_updateFirmware02 == null)
            {
                _updateFirmware02 = new CUpdateFirmware02(this.UUID, (ReceiveFrame02_PH)_receiveFrame, _sendFrame);
                _updateFirmware02.UpdateMicroFirmwareFinished += new CUpdateFirmware02.UpdateMicroFirmwareFinishedEventHandler(Event_UpdateMicroFirmwareFinished);
                _updateFirmware02.ProgressChanged += new CUpdateFirmware02.ProgressChangedEventHandler(Event_UpdateProgressChanged);
            }
            _updateFirmware02.UpdateMicrosFirmware(_stationNumDevice, softwareVersion, _stationData.Info.Version_Hardware, _stationData.Info.Protocol, model, firmware);
        }

        private void Event_UpdateMicroFirmwareFinished(string _UUID)
        {
            UpdateMicroFirmwareFinishedEvent?.Invoke(_UUID);
            StationMessageMonitor.GetInstance().StationMessage(string.Format("station/{0}/status/updateinprogress/{1}", _UUID, EvsaTix.General.OnOff.OF));
        }

        private void Event_UpdateProgressChanged(int progress)
        {
            // Progress above 100 is clamped. Repeated values are dropped, so each percentage is
            // published once. For example, 100, 105 and 100 publish only the first.
            progress = Math.Min(progress, 100);
            if (progress != _updateProgressLatValue)
            {
                _updateProgressLatValue = progress;
                StationMessageMonitor.GetInstance().StationMessage(string.Format("station/{0}/status/updateprogressvalue/{1}", this.UUID, progress.ToString()));
            }
        }

        public override bool IsUpdating()
        {
            bool isUpdating = false;
            // Before any update has been started there is no updater, so the station reports not
            // updating and a progress of 0.
            if (_updateFirmware02 != null)
            {
                isUpdating = _updateFirmware02.IsUpdating;
            }
            return isUpdating;
        }

        public override int GetUpdaterPogress()
        {
            int res = 0;
            if (_updateFirmware02 != null)
            {
                res = _updateFirmware02.GetUpdaterPogress();
            }
            return res;
        }
    }
}
