/*
 * Adapts the Station base to the HA station type. It builds the HA receive and send frame objects
 * over one station connection, reads the device UID, and exposes per-port tool status, tool and
 * level settings, station settings, counters, profiles, continuous-mode queues and firmware
 * update. Getters return values from the inherited caches _stationData, _portData and
 * _externalTcData, which the receive frame and the update data keep filled. Most setters validate
 * port, tool and range, skip the write when the cache already matches, then queue a write frame
 * and a read of the same value and wait on the transaction id from SetTransaction. Init must run
 * after construction so that the update data exists and receives the station's change reports;
 * profile transfers need the file sender, which exists only when a UUID was read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Search.Domain;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Application.ContinuousMode;
using LannoTia.Stations.Application.Events;
using LannoTia.Stations.Application.Files;
using LannoTia.Stations.Application.Frames.Receive;
using LannoTia.Stations.Application.Frames.Send;
using LannoTia.Stations.Application.UpdateData;
using LannoTia.Stations.Application.UpdateFirmware;
using LannoTia.Stations.Application.Uuid;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Features;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Profiles;
using LannoTia.Stations.Domain.Station;
using static LannoTia.Stations.Domain.Ports.CStationTools;
using Newtonsoft.Json.Linq;

namespace LannoTia.Stations.Application.Stations
{
    /// <summary>
    /// Every public getter reads the cache directly, so it returns what the last reply from the
    /// station left there. A value changed outside these setters only shows up after the receive
    /// frame or the update data has refreshed the cache.
    /// </summary>
    internal class CStation_HA : Station
    {
        //Atributos
        private SendFrame02_HA _sendFrame;
        /// <summary>
        /// Set while SetProfile or SyncProfiles runs. A second call during that time returns false
        /// or returns at once, and SyncFinishedProfiles reports false until the flag is cleared.
        /// </summary>
        private bool m_syncFilesLocked = false;
        /// <summary>
        /// Created in InitializeCom, and only when a UUID was read. Dispose and ConnectionError
        /// dispose it and set it to null, so after a connection error the profile members have no
        /// file sender to work with.
        /// </summary>
        private FileSender m_filesManager;
        /// <summary>
        /// Last progress value published by Event_UpdateProgressChanged. An equal value is not sent
        /// again, and UpdateMicrosFirmware resets it to 0 before each update.
        /// </summary>
        private int _updateProgressLatValue;

        /// <summary>
        /// The fields used by InitializeCom (_stationData, _portData, _externalTcData, the
        /// continuous-mode queue list, _station_Com and _stationNumDevice) are inherited from
        /// Station, and the base constructor runs before this body.
        /// </summary>
        public CStation_HA(ConnectionConfiguration connectionData, StationCom station_Com) : base(connectionData, station_Com)
        {
            // The type is set before InitializeCom, so the frames map the HA tool codes.
            _stationData.Info.StationType = eStationType.HA;
            InitializeCom();
        }

        //Destuctor
        public override void Dispose()
        {
            // _updateData is created only by Init, so the null-conditional covers a station
            // disposed before Init ran. _sendFrame is always built in InitializeCom and gets no
            // check.
            _updateData?.Dispose();
            _sendFrame.Dispose();
            _station_Com.Dispose();
            m_filesManager?.Dispose();
            // Cleared so that a later ConnectionError finds null and does not dispose the same
            // object a second time.
            m_filesManager = null;
        }

        //Inicializar
        private void InitializeCom()
        {
            // The receive frame is created first because the files manager and the firmware
            // updater subscribe to its events or take it as an argument.
            _receiveFrame = new ReceiveFrame02_HA(_stationData, _externalTcData, _portData, _continuousModeQueueList, _station_Com, _stationNumDevice);
            // Hooked before any frame is sent, so the reply to the UID request below already
            // reports its ended transaction through AddEndedTransaction.
            _receiveFrame.EndedTransaction += this.AddEndedTransaction;
            _sendFrame = new SendFrame02_HA(_stationData, _portData, _station_Com, _stationNumDevice);
            // ConnectionError drops the files manager and raises StationDisconnectedEvent. It is
            // attached before the first request, so a failure during the UID read is also
            // reported.
            _station_Com.ConnectionError += ConnectionError;
            // The UID is requested before TrySetUUID. The files manager is only built when a UUID
            // is obtained; otherwise it stays null and the members that use it must not be called.
            _sendFrame.ReadDeviceUID(StationFrame.Priority.Hight);
            if (TrySetUUID())
            {
                // Without a UUID, State is left unchanged and no files manager exists.
                State = StationState.Connected;
                m_filesManager = new FileSender(_receiveFrame, _sendFrame);
            }
        }

        /// <summary>
        /// The update data starts polling here. Parameter, tool, selected-temperature and counter
        /// changes reported by the station (change flags of the 16-byte status) are routed to it,
        /// so it refreshes the cache.
        /// </summary>
        public override void Init()
        {
            // Init must run after the constructor and before SetDefaultStationParams, which calls
            // _updateData without a null check.
            _updateData = new UpdateData_HA(_station_Com, _sendFrame, _stationData, _portData);
            _receiveFrame.Changed_StationParameters += _updateData.UpdateStationParam;
            _receiveFrame.Changed_ToolParam += _updateData.UpdateToolParam;
            _receiveFrame.Changed_SelectedTemperature += _updateData.UpdateAllSelectedTemperature;
            _receiveFrame.Changed_Counters += _updateData.UpdateCounters;

            // The four handlers are attached before this wait. Change flags reported while the
            // initial data loads therefore reach the update data and are not missed.
            WaitDataInitialized();
            // A transaction is marked after everything queued so far, and its id is waited on
            // before Init returns.
            WaitQueryTransaction(SetTransaction());
        }

        public override void EndBootloader()
        {
            // Passed straight to the send frame. No transaction is marked or awaited here.
            _sendFrame.EndBootloader();
        }

        //Funciones de acceso a información

        //Port
        public override OnOff GetEnabledPort(Port port)
        {
            // Every per-port accessor checks the port against NumPorts before indexing _portData,
            // which has one entry per port.
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.EnabledPort;
        }
        public override void SetEnabledPort(Port port, OnOff enabled)
        {
            CheckPortRange(port, NumPorts);
            // Only the cached flag changes. No frame goes to the station, so the station keeps its
            // own value.
            _portData[(int)port].ToolStatus.EnabledPort = enabled;
        }
        public override GenericStationTools GetPortToolID(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.ConnectedTool;
        }

        public override CTemperature GetPortToolSelectedTemp(Port port)
        {
            CheckPortRange(port, NumPorts);
            // A new CTemperature is built from the cached UTI value, so the caller gets its own
            // object and not the one held in _portData.
            return new CTemperature(_portData[(int)port].ToolStatus.SelectedTemp.UTI);
        }
        public override void SetPortToolSelectedTemp(Port port, CTemperature temperature)
        {
            CheckPortRange(port, NumPorts);
            CTemperature maxTemp = this.GetStationMaxTemp();
            CTemperature minTemp = this.GetStationMinTemp();
            // The value must lie within the station's current min and max settings, not the
            // feature limits, and 65535 passes whatever the limits are. Example: with min 100 and
            // max 450 UTI, 500 throws; 300 is sent if it differs from the cache; 65535 is sent if
            // it differs.
            if ((temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI) &&
                temperature.UTI != 65535)
            {
                ThrowExceptionTemperatureRange();
            }
            else
            {
                // Nothing is sent when the cache already holds this value. Otherwise the write is
                // followed by a read of the same value, so the station's reply refreshes the
                // cache, and the method waits on the transaction marked after both frames.
                if (_portData[(int)port].ToolStatus.SelectedTemp.UTI != temperature.UTI)
                {
                    _sendFrame.WriteSelectTemp(port, temperature);
                    _sendFrame.ReadSelectTemp(port);
                    WaitQueryTransaction(SetTransaction());
                }
            }
        }
        public override int GetPortToolSelectedFlow(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.SelectedFlow_x_Mil;
        }
        public override void SetPortToolSelectedFlow(Port port, int flow)
        {
            CheckPortRange(port, NumPorts);

            // No range check is made on the flow here. The flow level and station flow limit
            // setters accept only 0 to 1000.
            if (_portData[(int)port].ToolStatus.SelectedFlow_x_Mil != flow)
            {
                _sendFrame.WriteSelectFlow(port, flow);
                _sendFrame.ReadSelectFlow(port);
                WaitQueryTransaction(SetTransaction());
            }
        }
        /// <summary>
        /// ReceiveFrame02_HA keeps the HA's one external TC (selected and actual temperature, mode,
        /// connected) at _externalTcData[0], whichever port the request named.
        /// </summary>
        public override CTemperature GetPortToolSelectedExternalTemp(Port port)
        {
            CheckPortRange(port, NumPorts);
            return new CTemperature(_externalTcData[0].SelectedTC_Temp.UTI);
        }
        public override void SetPortToolSelectedExternalTemp(Port port, CTemperature temperature)
        {
            CheckPortRange(port, NumPorts);
            CTemperature maxTemp = this.GetStationMaxExtTemp();
            CTemperature minTemp = this.GetStationMinExtTemp();
            // The limits come from the station's external temperature settings. The cached value
            // compared is the single one in _externalTcData[0], and the port goes to the frames
            // unchanged.
            if ((temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI) &&
                temperature.UTI != 65535)
            {
                ThrowExceptionTemperatureRange();
            }
            else
            {
                if (_externalTcData[0].SelectedTC_Temp.UTI != temperature.UTI)
                {
                    _sendFrame.WriteSelectExternalTemp(port, temperature);
                    _sendFrame.ReadSelectExternalTemp(port);
                    WaitQueryTransaction(SetTransaction());
                }
            }
        }
        public override CTemperature GetPortToolActualTemp(Port port)
        {
            CheckPortRange(port, NumPorts); 
            return new CTemperature(_portData[(int)port].ToolStatus.ActualTemp.UTI);
        }
        public override int GetPortActualPower(Port port)
        {
            CheckPortRange(port, NumPorts);
            // Power and flow are returned as the _x_Mil fields hold them, with no conversion in
            // this class.
            return _portData[(int)port].ToolStatus.Power_x_Mil;
        }
        public override int GetPortActualFlow(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.Flow_x_Mil;
        }
        public override CToolError.ToolError GetPortError(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.ToolError;
        }
        public override OnOff GetPortStandStatus(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.Stand_OnOff;
        }
        public override OnOff GetPortPedalStatus(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.PedalStatus_OnOff;
        }
        public override OnOff GetPortPedalConnectedStatus(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.PedalConnected_OnOff;
        }
        public override OnOff GetPortSuctionRequestedStatus(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.SuctionRequestedStatus_OnOff;
        }
        public override OnOff GetPortSuctionStatus(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.SuctionStatus_OnOff;
        }
        public override void SetPortSuctionStatus(Port port, OnOff onoff)
        {
            CheckPortRange(port, NumPorts);
            // Same compare, write, read-back and wait sequence as the selected temperature. An
            // equal cached status sends nothing.
            if (_portData[(int)port].ToolStatus.SuctionStatus_OnOff != onoff)
            {
                _sendFrame.WriteSuctionStatus(port, onoff);
                _sendFrame.ReadSuctionStatus(port);
                WaitQueryTransaction(SetTransaction());
            }
        }
        public override OnOff GetPortHeaterRequestedStatus(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.HeaterRequestedStatus_OnOff;
        }
        public override OnOff GetPortHeaterStatus(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.HeaterStatus_OnOff;
        }
        public override void SetPortHeaterStatus(Port port, OnOff onoff)
        {
            CheckPortRange(port, NumPorts);

            if (_portData[(int)port].ToolStatus.HeaterStatus_OnOff != onoff)
            {
                _sendFrame.WriteHeaterStatus(port, onoff);
                _sendFrame.ReadHeaterStatus(port);
                WaitQueryTransaction(SetTransaction());
            }
        }
        public override OnOff GetPortCoolingStatus(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.CoolingStatus_OnOff;
        }
        public override int GetPortTimeToStopStatus(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.TimeToStop;
        }
        public override void ResetPortToolSettings(Port port, GenericStationTools tool)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            // The reset frame is queued without marking or waiting on a transaction, so the cache
            // is not read back by this call.
            this._sendFrame.ResetPortTool(port, tool);
        }
        public override ToolTemperatureLevels GetPortToolSelectedTempLevel(Port port, GenericStationTools tool)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            // CheckToolSupported runs before GetToolIndex picks the ToolSettings slot. The stored
            // selected-level value is cast to the enum.
            return (ToolTemperatureLevels)this._portData[(int)port].ToolSettings[GetToolIndex(tool)].Levels.LevelsTempSelect;

        }
        public override OnOff GetPortToolSelectedTempLevelsEnabled(Port port, GenericStationTools tool)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            return this._portData[(int)port].ToolSettings[GetToolIndex(tool)].Levels.LevelsOnOff;

        }
        public override void SetPortToolSelectedTempLevels(Port port,
                                                           GenericStationTools tool,
                                                           ToolTemperatureLevels level)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            // Of the level setters, only this one requires the TempLevelsWithStatus feature, and
            // CheckFeature runs before anything is sent.
            CheckFeature(_stationData.Info.Features.TempLevelsWithStatus);
            int toolIndex = GetToolIndex(tool);
                // WriteLevelsTemps carries the whole level block: the levels on/off, the selected
                // level, and for each of the three levels its on/off, temperature, flow and
                // external temperature. Every field except the selected level is copied from the
                // cache, so the cache must be current or stale values are written back.
                this._sendFrame.WriteLevelsTemps(port, tool, this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsOnOff,
                                                 level, this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[0],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[0],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[0],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[0],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[1],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[1],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[1],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[1],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[2],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[2],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[2],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[2]);
                 // There is no equality check here, so the block is written and read back even
                 // when the selected level is unchanged.
                 this._sendFrame.ReadLevelsTemps(port, tool);
                this.WaitQueryTransaction(this.SetTransaction());

        }
        public override void SetPortToolSelectedTempLevelsEnabled(Port port,
                                                           GenericStationTools tool,
                                                           OnOff _onoff)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            int toolIndex = GetToolIndex(tool);
            // Same full-block write, with only the levels on/off replaced by _onoff. The
            // TempLevelsWithStatus check is not made here, and there is no equality check.
            this._sendFrame.WriteLevelsTemps(port, tool, _onoff,
                                                this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempSelect,
                                                this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[0],
                                                this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[0],
                                                this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[0],
                                                this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[0],
                                                this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[1],
                                                this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[1],
                                                this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[1],
                                                this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[1],
                                                this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[2],
                                                this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[2],
                                                this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[2],
                                                this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[2]);
             this._sendFrame.ReadLevelsTemps(port, tool);
            this.WaitQueryTransaction(this.SetTransaction());

        }
        public override CTemperature GetPortToolTempLevel(Port port,
                                                                                GenericStationTools tool,
                                                                                ToolTemperatureLevels level)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            // The level enum is cast through byte to index the three-entry arrays, so
            // FIRST_LEVEL..THIRD_LEVEL map to 0..2.
            return new CTemperature(this._portData[(int)port].ToolSettings[GetToolIndex(tool)].Levels.LevelsTemp[(int)(byte)level].UTI);

        }
        public override OnOff GetPortToolTempLevelEnabled(Port port,
                                                                                GenericStationTools tool,
                                                                                ToolTemperatureLevels level)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            return this._portData[(int)port].ToolSettings[GetToolIndex(tool)].Levels.LevelsTempOnOff[(int)(byte)level];

        }

        public override void SetPortToolTempLevel(Port port,
                                                  GenericStationTools tool,
                                                  ToolTemperatureLevels level,
                                                  CTemperature temperature)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);

            CTemperature maxTemp = this.GetStationMaxTemp();
            CTemperature minTemp = this.GetStationMinTemp();
            // Level temperatures are checked against the station's current min and max settings,
            // with the same 65535 exception as the selected temperature.
            if ((temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI) &&
                temperature.UTI != 65535)
            {
                ThrowExceptionTemperatureRange();
            }
            else
            {
                int toolIndex = GetToolIndex(tool);
                // Only the slot named by level receives the new temperature, and the other two
                // come from the cache. Example: SECOND_LEVEL with 300 writes LevelsTemp[0], 300
                // and LevelsTemp[2], with every on/off, flow and external value unchanged.
                this._sendFrame.WriteLevelsTemps(port, tool, this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsOnOff,
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempSelect,
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[0],
                                                 (level == ToolTemperatureLevels.FIRST_LEVEL ? temperature : this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[0]),
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[0],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[0],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[1],
                                                 (level == ToolTemperatureLevels.SECOND_LEVEL ? temperature : this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[1]),
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[1],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[1],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[2],
                                                 (level == ToolTemperatureLevels.THIRD_LEVEL ? temperature : this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[2]),
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[2],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[2]);
                 this._sendFrame.ReadLevelsTemps(port, tool);
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }
        public override void SetPortToolTempLevelEnabled(Port port,
                                                  GenericStationTools tool,
                                                  ToolTemperatureLevels level,
                                                  OnOff onoff)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            int toolIndex = GetToolIndex(tool);
            // The chosen level's on/off is replaced and everything else, temperatures included, is
            // copied from the cache. No temperature range check applies because no temperature
            // changes.
            this._sendFrame.WriteLevelsTemps(port, tool, this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsOnOff,
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempSelect,
                                             (level == ToolTemperatureLevels.FIRST_LEVEL ? onoff : this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[0]),
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[0],
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[0],
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[0],
                                             (level == ToolTemperatureLevels.SECOND_LEVEL ? onoff : this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[1]),
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[1],
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[1],
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[1],
                                             (level == ToolTemperatureLevels.THIRD_LEVEL ? onoff : this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[2]),
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[2],
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[2],
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[2]);
            this._sendFrame.ReadLevelsTemps(port, tool);
            this.WaitQueryTransaction(this.SetTransaction());

        }
        public override void SetPortToolLevels(Port port,
                                               GenericStationTools tool,
                                               OnOff LevelsOnOff,
                                               ToolTemperatureLevels LevelSelected,
                                               OnOff Level1OnOff,
                                               CTemperature Level1Temp,
                                               int flowLevel1,
                                               CTemperature tempExternalLevel1,
                                               OnOff Level2OnOff,
                                               CTemperature Level2Temp,
                                               int flowLevel2,
                                               CTemperature tempExternalLevel2,
                                               OnOff Level3OnOff,
                                               CTemperature Level3Temp,
                                               int flowLevel3,
                                               CTemperature tempExternalLevel3)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            // Each of the three level temperatures must lie within the station min/max, except
            // 65535, which is let through as in the other temperature setters. Flow and external
            // temperatures are passed on without checks here.
            if ((((Level1Temp.UTI > this.GetStationMaxTemp().UTI ||
                 Level1Temp.UTI < this.GetStationMinTemp().UTI) && Level1Temp.UTI != 65535) ||
                 (((Level2Temp.UTI > this.GetStationMaxTemp().UTI ||
                 Level2Temp.UTI < this.GetStationMinTemp().UTI) && Level2Temp.UTI != 65535) ||
                 ((Level3Temp.UTI > this.GetStationMaxTemp().UTI ||
                 Level3Temp.UTI < this.GetStationMinTemp().UTI) && Level3Temp.UTI != 65535))))
            {
                this.ThrowExceptionTemperatureRange();
            }
            else
            {
                // Every temperature is wrapped in a new CTemperature built from its UTI value.
                // Nothing is taken from the cache in this setter, so all sixteen values come from
                // the caller.
                this._sendFrame.WriteLevelsTemps(port, tool, LevelsOnOff, LevelSelected,
                                        Level1OnOff, new CTemperature(Level1Temp.UTI),
                                        flowLevel1, new CTemperature(tempExternalLevel1.UTI),
                                        Level2OnOff, new CTemperature(Level2Temp.UTI), flowLevel2,
                                        new CTemperature(tempExternalLevel2.UTI),
                                        Level3OnOff, new CTemperature(Level3Temp.UTI), flowLevel3,
                                        new CTemperature(tempExternalLevel3.UTI));
                this._sendFrame.ReadLevelsTemps(port, tool);
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }
        public override int GetPortToolFlowLevel(Port port,
                                                   GenericStationTools tool,
                                                   ToolTemperatureLevels level)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            // The flow slot is indexed like the temperature getters and converted with
            // Convert.ToInt32 before it is returned.
            return System.Convert.ToInt32(this._portData[(int)port].ToolSettings[GetToolIndex(tool)].Levels.LevelsFlow[(int)(byte)level]);

        }
        public override void SetPortToolFlowLevel(Port port,
                                                  GenericStationTools tool,
                                                  ToolTemperatureLevels level,
                                                  int flow)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            // Flow must be between 0 and 1000 inclusive. 1000 is accepted; 1001 or -1 throws
            // before anything is sent.
            if (flow > 1000 || flow < 0)
            {
                this.ThrowExceptionFlowRange();
            }
            int toolIndex = GetToolIndex(tool);
            // As with the temperature levels, only the flow slot of the named level takes the new
            // value, and the rest of the block is copied from the cache.
            this._sendFrame.WriteLevelsTemps(port, tool, this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsOnOff,
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempSelect,
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[0],
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[0],
                                             (level == ToolTemperatureLevels.FIRST_LEVEL ? flow : this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[0]),
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[0],
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[1],
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[1],
                                             (level == ToolTemperatureLevels.SECOND_LEVEL ? flow : this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[1]),
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[1],
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[2],
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[2],
                                             (level == ToolTemperatureLevels.THIRD_LEVEL ? flow : this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[2]),
                                             this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[2]);
            this._sendFrame.ReadLevelsTemps(port, tool);
            this.WaitQueryTransaction(this.SetTransaction());
        }
        public override CTemperature GetPortToolExternalTempLevel(Port port,
                                           GenericStationTools tool,
                                           ToolTemperatureLevels level)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            return new CTemperature(this._portData[(int)port].ToolSettings[GetToolIndex(tool)].Levels.LevelsExtTemp[(int)(byte)level].UTI);

        }
        public override void SetPortToolExternalTempLevel(Port port,
                                                       GenericStationTools tool,
                                                       ToolTemperatureLevels level,
                                                       CTemperature temperature)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);

            CTemperature maxTemp = this.GetStationMaxTemp();
            CTemperature minTemp = this.GetStationMinTemp();
            // External level temperatures are checked against the station's main min and max
            // temperature settings, with 65535 let through.
            if ((temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI) &&
                temperature.UTI != 65535)
            {
                ThrowExceptionTemperatureRange();
            }
            else
            {
                int toolIndex = GetToolIndex(tool);
                // Only the external temperature of the named level is replaced. Level
                // temperatures, flows and on/off states are copied from the cache.
                this._sendFrame.WriteLevelsTemps(port, tool, this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsOnOff,
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempSelect,
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[0],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[0],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[0],
                                                 (level == ToolTemperatureLevels.FIRST_LEVEL ? temperature : this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[0]),
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[1],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[1],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[1],
                                                 (level == ToolTemperatureLevels.SECOND_LEVEL ? temperature : this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[1]),
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[2],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[2],
                                                 this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsFlow[2],
                                                 (level == ToolTemperatureLevels.THIRD_LEVEL ? temperature : this._portData[(int)port].ToolSettings[toolIndex].Levels.LevelsExtTemp[2]));
                this._sendFrame.ReadLevelsTemps(port, tool);
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }
        /// <summary>
        /// The base keys the external TC mode by TC index; on the HA (one port, one TC) the index
        /// is also the port the frame carries, and the reply is kept on _externalTcData[0].
        /// </summary>
        public override ToolExternalTCMode GetPortToolExternalTCMode(int iTc,
                                                                GenericStationTools tool)
        {
            // The TC index is cast to Port only to reuse the port range check, so it is checked
            // against NumPorts.
            this.CheckPortRange((Port)iTc, this.NumPorts);
            CheckToolSupported(tool);
            return ToolExternalTcMode(iTc, tool);
        }

        /// <summary>
        /// Looks up the mode the receive frame stored for this TC index and tool index. When there
        /// is no entry yet, the mode held in _externalTcData[0] is returned instead, for example
        /// before any mode reply has arrived for that tool.
        /// </summary>
        private ToolExternalTCMode ToolExternalTcMode(int iTc, GenericStationTools tool) =>
            ((ReceiveFrame02_HA)_receiveFrame).ToolExternalTcMode.GetValueOrDefault((iTc, GetToolIndex(tool)), _externalTcData[0].Mode);

        public override void SetPortToolExternalTCMode(int iTc,
                                               GenericStationTools tool,
                                               ToolExternalTCMode mode)
        {
            this.CheckPortRange((Port)iTc, this.NumPorts);
            CheckToolSupported(tool);
            // The comparison uses the same lookup, so a mode equal to the fallback value also
            // skips the write.
            if (ToolExternalTcMode(iTc, tool) != mode)
            {
                this._sendFrame.WriteExternalTCMode(iTc, tool, mode);
                this._sendFrame.ReadExternalTCMode(iTc, tool);
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }
        public override int GetPortToolTimeToStop(Port port,
                                        GenericStationTools tool)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            return this._portData[(int)port].ToolSettings[GetToolIndex(tool)].TimeToStop;
        }

        public override void SetPortToolTimeToStop(Port port,
                                          GenericStationTools tool,
                                          int value)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            // The accepted range is 0 to 864000 inclusive: 864000 passes and 864001 throws. The
            // non-short-circuit | evaluates both sides but gives the same result as ||.
            if (value < 0 | value > 864000)
            {
                this.ThrowExceptionTimeRange();
            }
            if (this._portData[(int)port].ToolSettings[GetToolIndex(tool)].TimeToStop != value)
            {
                this._sendFrame.WriteTimeToStop(port, tool, value);
                this._sendFrame.ReadTimeToStop(port, tool);
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }
        public override CTemperature GetPortToolAdjustTemp(Port port, GenericStationTools tool)
        {
            CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            return new CTemperature(_portData[(int)port].ToolSettings[GetToolIndex(tool)].AdjustTemp.UTI);
        }

        public override void SetPortToolAdjustTemp(Port port,
                                                   GenericStationTools tool,
                                                   CTemperature temperature)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            // The adjustment must lie within -450 to 450 UTI inclusive: 450 passes and 451 throws.
            if (temperature.UTI > 450 | temperature.UTI < -450)
            {
                this.ThrowExceptionTemperatureRange();
            }
            if (this._portData[(int)port].ToolSettings[GetToolIndex(tool)].AdjustTemp.UTI != temperature.UTI)
            {
                this._sendFrame.WriteAjustTemp(port, tool, temperature);
                this._sendFrame.ReadAjustTemp(port, tool);
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }

        public override CToolStartMode GetPortToolStartMode(Port port,
                                                                      GenericStationTools tool)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            return this._portData[(int)port].ToolSettings[GetToolIndex(tool)].StartMode;
        }
        public override void SetPortToolStartMode(Port port,
                                                  GenericStationTools tool,
                                                  CToolStartMode value)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            // The comparison is by reference. Passing the very object the cache holds skips the
            // write, while any other instance, even one with equal content, is written and read
            // back.
            if (!object.ReferenceEquals(this._portData[(int)port].ToolSettings[GetToolIndex(tool)].StartMode, value))
            {
                this._sendFrame.WriteStartMode(port, tool, value);
                this._sendFrame.ReadStartMode(port, tool);
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }
        public override OnOff GetPortToolProfileMode(Port port,
                                            GenericStationTools tool)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            return this._portData[(int)port].ToolSettings[GetToolIndex(tool)].ProfileMode;
        }

        public override void SetPortProfileMode(Port port, OnOff onoff)
        {
            this.CheckPortRange(port, this.NumPorts);
            // Sends the port's profile mode with no tool argument and no equality check.
            this._sendFrame.WriteProfileMode(port, onoff);
            this._sendFrame.ReadProfileMode(port);
            this.WaitQueryTransaction(this.SetTransaction());

        }

        public override void SetPortToolProfileMode(Port port,
                                                  GenericStationTools tool,
                                                  OnOff onoff)
        {
            this.CheckPortRange(port, this.NumPorts);
            CheckToolSupported(tool);
            // The cached value compared is the given tool's ProfileMode, but the frames carry only
            // the port and not the tool.
            if (this._portData[(int)port].ToolSettings[GetToolIndex(tool)].ProfileMode != onoff)
            {
                this._sendFrame.WriteProfileMode(port, onoff);
                this._sendFrame.ReadProfileMode(port);
                this.WaitQueryTransaction(this.SetTransaction());
            }

        }
        public override ControlModeConnection GetControlMode()
        {
            return this._stationData.Status.ControlMode;
        }
        /// <summary>
        /// The frame carries ":C" or ":M" only, as in the other current stations (the old
        /// machine-name argument, sent empty here, is gone).
        /// </summary>
        public override void SetControlMode(ControlModeConnection mode)
        {
            if (this._stationData.Status.ControlMode != mode)
            {
                this._sendFrame.WriteConnectStatus(mode);
                this._sendFrame.ReadConnectStatus();
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }

        public override OnOff GetRemoteMode()
        {
            return this._stationData.Status.RemoteMode;
        }
        public override void SetRemoteMode(OnOff _OnOff)
        {
            if (this._stationData.Status.RemoteMode != _OnOff)
            {
                this._sendFrame.WriteRemoteMode(_OnOff);
                this._sendFrame.ReadRemoteMode();
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }
        public override uint StartContinuousMode(CContinuousModeStatus continuousModeStatus)
        {
            uint queueID;
            // Each caller gets its own queue, created with an HA queue object. The returned id is
            // what StopContinuousMode and the data getters take.
            queueID = _continuousModeQueueList.NewQueue(continuousModeStatus,
                                                        new ContinuousModeQueue_HA());
            // Only a caller that finds the cached speed OFF starts the station's stream; later
            // callers just add a queue. The port mask is built from the port count, and the speed
            // is fixed at T_10mS.
            if (this._stationData.Status.ContinuousModeStatus.speed == CContinuousModeStatus.SpeedContinuousMode.OFF)
            {
                CContinuousModeStatus contStatus = new CContinuousModeStatus();
                contStatus.SetPortsFromCount(_portData.Length);
                this._sendFrame.WriteContiMode(contStatus.GetByteFromPorts(), 
                                              CContinuousModeStatus.SpeedContinuousMode.T_10mS);
                this._sendFrame.ReadContiMode();
                this.WaitQueryTransaction(this.SetTransaction());
            }
            return queueID;
        }

        public override void StopContinuousMode(uint queueID)
        {
            // The queue id is checked before deletion. The stop frame (speed OFF, same port mask)
            // is sent only when no queue is left, so other subscribers keep receiving data.
            CheckContinuousModeQueue(queueID);
            _continuousModeQueueList.DeleteQueue(queueID);
            if (_continuousModeQueueList.QueueCount() == 0)
            {
                CContinuousModeStatus contStatus = new CContinuousModeStatus();
                contStatus.SetPortsFromCount(_portData.Length);
                this._sendFrame.WriteContiMode(contStatus.GetByteFromPorts(),
                                                  CContinuousModeStatus.SpeedContinuousMode.OFF);
                this._sendFrame.ReadContiMode();
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }
        public override CContinuousModeStatus GetContinuousMode()
        {
            return _stationData.Status.ContinuousModeStatus;
        }
        public override int GetContinuousModeDataCount(uint queueID)
        {
            CheckContinuousModeQueue(queueID);
            return _continuousModeQueueList.DataCount(queueID);
        }
        public override ContinuousModeData GetContinuousModeNextData(uint queueID)
        {
            CheckContinuousModeQueue(queueID);
            return _continuousModeQueueList.GetData(queueID);
        }
        public override void SetDefaultStationParams()
        {
            // The reset request is queued first and UpdateStationParam is called next, so the
            // cache is refreshed after the reset. One transaction wait follows both.
            _sendFrame.ReadResetParam();
            this._updateData.UpdateStationParam();
            this.WaitQueryTransaction(this.SetTransaction());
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
        public override StationError GetStationError()
        {
            return _stationData.Status.ErrorStation;
        }
        public override GenericStationTools[] GetStationTools()
        {
            // Builds the tool list from port 0's settings, leaving out slots whose tool value is
            // 0. Each tool kept goes to the next free place, so the shrinking array holds them all.
            GenericStationTools[] _genericStationTools = null;
            _genericStationTools = new GenericStationTools[_portData[0].ToolSettings.Length];
            int toolsCount = 0;
            for (int i = 0; i <= _portData[0].ToolSettings.Length - 1; i++)
            {
                if ((byte)_portData[0].ToolSettings[i].Tool != 0)
                {
                    _genericStationTools[toolsCount++] = _portData[0].ToolSettings[i].Tool;
                }
                else
                {
                    // Example: settings holding tool A, 0, tool B start a three-slot array. A goes
                    // to slot 0, the zero shrinks the array to two slots, and B goes to slot 1, so
                    // the result is exactly A, B.
                    Array.Resize(ref _genericStationTools, _genericStationTools.Length - 1);
                }
            }
            return _genericStationTools;
        }
        public override int NumPorts
        {
            // The port count is the length of _portData, so every per-port range check and loop
            // follows the cache's size.
            get { return _portData.Length; }
        }
        /// <summary>The external TC read (ReceiveFrame02_HA keeps it at _externalTcData[0]).</summary>
        public override int NumExtTc => _externalTcData.Length;
        public override bool GetExternalTcIsconnected(int iTc)
        {
            // The TC index is cast to Port to reuse the range check, here against NumExtTc.
            CheckPortRange((Port)iTc, NumExtTc);
            return _externalTcData[iTc].IsConnected;
        }
        public override CTemperature GetActualExternalTCTemp(byte TCchannel)
        {
            CheckPortRange((Port)TCchannel, NumExtTc);
            return new CTemperature(_externalTcData[TCchannel].TC_Temp.UTI);
        }

        public override string GetStationName()
        {
            return _stationData.Settings.Name;
        }

        public override void SetStationName(string stationName)
        {
            // The name is validated by CheckStationName before it is compared with the cached one.
            CheckStationName(stationName);
            if (this._stationData.Settings.Name != stationName)
            {
                this._sendFrame.WriteDeviceName(stationName);
                this._sendFrame.ReadDeviceName();
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }

        public override string UUID
        {
            get { return _stationData.Info.UUID; }
        }

        public override void SetNewStationUUID()
        {
            UuidGenerator _stationUID = new UuidGenerator();
            _stationUID.NewGUIDS();
            // A new generator makes fresh GUIDs and its StationData is written and read back.
            // There is no equality check, so every call sends a new value.
            this._sendFrame.WriteDeviceUID(_stationUID.StationData);
            this._sendFrame.ReadDeviceUID();
            this.WaitQueryTransaction(this.SetTransaction());
        }

        public override string GetStationPIN()
        {
            return _stationData.Settings.PIN;
        }

        public override void SetStationPIN(string newPIN)
        {
            // Only a four-character PIN that differs from the cached one is sent. A PIN of any
            // other length returns without sending or throwing, so a five-character PIN does
            // nothing.
            if (newPIN.Length == 4 && this._stationData.Settings.PIN != newPIN)
            {
                this._sendFrame.WriteDevicePIN(newPIN);
                this._sendFrame.ReadDevicePIN();
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }
        public override OnOff GetStationPINEnabled()
        {
            return _stationData.Settings.PINEnabled;
        }
        public override void SetStationPINEnabled(OnOff onoff)
        {
            if (this._stationData.Settings.PINEnabled != onoff)
            {
                this._sendFrame.WritePINEnabled(onoff);
                this._sendFrame.ReadPINEnabled();
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }
        public override CTemperature GetStationMaxTemp()
        {
            return new CTemperature(_stationData.Settings.MaxTemp.UTI);
        }

        public override void SetStationMaxTemp(CTemperature temperature)
        {
            CTemperature maxTemp = this.Features_MaxTemp();
            CTemperature minTemp = this.Features_MinTemp();
            // The new maximum is checked against the feature limits, not against the current min.
            // The current min travels in the same frame. Example: with features 100 to 450 and
            // current min 150, 400 writes (400, 150).
            if ((temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI) &&
                temperature.UTI != 65535)
            {
                this.ThrowExceptionTemperatureRange();
            }
            else
            { 
                if (this._stationData.Settings.MaxTemp.UTI != temperature.UTI)
                {
                    this._sendFrame.WriteMaxMinTemp(temperature, this.GetStationMinTemp());
                    this._sendFrame.ReadMaxMinTemp();
                    this.WaitQueryTransaction(this.SetTransaction());
                }
            }
        }
        public override CTemperature GetStationMinTemp()
        {
            return new CTemperature(_stationData.Settings.MinTemp.UTI);
        }

        public override void SetStationMinTemp(CTemperature temperature)
        {
            CTemperature maxTemp = this.Features_MaxTemp();
            CTemperature minTemp = this.Features_MinTemp();
            if ((temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI) &&
                temperature.UTI != 65535)
            {
                this.ThrowExceptionTemperatureRange();
            }
            else
            { 
                if (this._stationData.Settings.MinTemp.UTI != temperature.UTI)
                {
                    // The current max is sent along with the new min, because both travel in one
                    // frame.
                    this._sendFrame.WriteMaxMinTemp(this.GetStationMaxTemp(), temperature);
                    this._sendFrame.ReadMaxMinTemp();
                    this.WaitQueryTransaction(this.SetTransaction());
                }
            }
        }
        public override int GetStationMaxFlow()
        {
            return _stationData.Settings.MaxFlow;
        }

        public override void SetStationMaxFlow(int flow)
        {
            if (flow > 1000 || flow < 0)
            {
                this.ThrowExceptionFlowRange();
            }
            if (this._stationData.Settings.MaxFlow != flow)
            {
                // The current minimum is sent with the new maximum. Example: max 800 with min 200
                // writes (800, 200).
                this._sendFrame.WriteMaxMinFlow(flow, this.GetStationMinFlow());
                this._sendFrame.ReadMaxMinFlow();
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }
        public override int GetStationMinFlow()
        {
            return _stationData.Settings.MinFlow;
        }

        public override void SetStationMinFlow(int flow)
        {
            if (flow > 1000 || flow < 0)
            {
                this.ThrowExceptionFlowRange();
            }
            if (this._stationData.Settings.MinFlow != flow)
            {
                this._sendFrame.WriteMaxMinFlow(this.GetStationMaxFlow(), flow);
                this._sendFrame.ReadMaxMinFlow();
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }
        public override void SetStationMaxMinFlow(int flowMax, int flowMin)
        {
            if (flowMax > 1000 || flowMax < 0 || flowMin > 1000 || flowMin < 0)
            {
                this.ThrowExceptionFlowRange();
            }
            // Both values are written together when either differs from the cache, and both are
            // range-checked first.
            if (this._stationData.Settings.MaxFlow != flowMax || this._stationData.Settings.MinFlow != flowMin)
            {
                this._sendFrame.WriteMaxMinFlow(flowMax, flowMin);
                this._sendFrame.ReadMaxMinFlow();
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }

        //*****************************************
        //External Temperatures
        public override CTemperature GetStationMaxExtTemp()
        {
            return new CTemperature(_stationData.Settings.MaxExtTemp.UTI);
        }
        public override void SetStationMaxExtTemp(CTemperature temperature)
        {
            CTemperature maxTemp = _stationData.Info.Features.ExtTCMaxTemp;
            CTemperature minTemp = _stationData.Info.Features.ExtTCMinTemp;
            // Unlike the other temperature setters, there is no 65535 exception here: the value
            // must lie within the external TC feature limits.
            if (temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI)
            {
                this.ThrowExceptionTemperatureRange();
            }
            else
            {
                if (this._stationData.Settings.MaxExtTemp.UTI != temperature.UTI)
                {
                    // The cached external minimum travels in the same frame as the new maximum.
                    this._sendFrame.WriteMaxMinExternalTemp(temperature, this.GetStationMinExtTemp());
                    this._sendFrame.ReadMaxMinExternalTemp();
                    this.WaitQueryTransaction(this.SetTransaction());
                }
            }
        }

        public override CTemperature GetStationMinExtTemp()
        {
            return new CTemperature(_stationData.Settings.MinExtTemp.UTI);
        }

        public override void SetStationMinExtTemp(CTemperature temperature)
        {
            CTemperature maxTemp = _stationData.Info.Features.ExtTCMaxTemp;
            CTemperature minTemp = _stationData.Info.Features.ExtTCMinTemp;
            if (temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI)
            {
                this.ThrowExceptionTemperatureRange();
            }
            else
            {
                if (this._stationData.Settings.MinExtTemp.UTI != temperature.UTI)
                {
                    // The cached external maximum travels in the same frame as the new minimum.
                    this._sendFrame.WriteMaxMinExternalTemp(this.GetStationMaxExtTemp(), temperature);
                    this._sendFrame.ReadMaxMinExternalTemp();
                    this.WaitQueryTransaction(this.SetTransaction());
                }
            }
        }
        //*****************************************
        public override CTemperature.TemperatureUnit GetStationTempUnits()
        {
            return _stationData.Settings.Unit;
        }

        public override void SetStationTempUnits(CTemperature.TemperatureUnit units)
        {

            if (this._stationData.Settings.Unit != units)
            {
                this._sendFrame.WriteTempUnit(units);
                this._sendFrame.ReadTempUnit();
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }
        public override OnOff GetStationBeep()
        {
            return _stationData.Settings.Beep;
        }

        public override void SetStationBeep(OnOff beep)
        {
            if (this._stationData.Settings.Beep != beep)
            {
                this._sendFrame.WriteBeep(beep);
                this._sendFrame.ReadBeep();
                this.WaitQueryTransaction(this.SetTransaction());
            }
        }
        public override int GetPortToolPluggedMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
            // Global counters come from Counters; the Partial getters below read PartialCounters
            // instead.
            return _portData[(int)port].Counters.ContPlugMinutes;
        }
        public override int GetPortToolWorkMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContWorkMinutes;
        }
        public override int GetPortToolIdleMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContIdleMinutes;
        }
        public override int GetPortToolWorkCycles(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContWorkCycles;
        }
        public override int GetPortToolSuctionCycles(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContSuctionCycles;
        }
        internal override void ResetPortToolMinutesGlobalPorts()
        {
            int[] newMinuts = new int[4];
            for (int i = 0; i <= NumPorts - 1; i++)
            {
                // The array is all zeros, so each port's global work time, plug time, work cycles
                // and suction cycles are written as 0. They are read back, and one transaction is
                // waited on per port.
                _sendFrame.WriteWorkTime((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, newMinuts[i]);
                _sendFrame.WritePlugTime((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, newMinuts[i]);
                _sendFrame.WriteWorkCycles((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, newMinuts[i]);
                _sendFrame.WriteSuctionCycles((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, newMinuts[i]);
                _sendFrame.ReadPlugTime((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER);
                _sendFrame.ReadWorkTime((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER);
                _sendFrame.ReadWorkCycles((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER);
                _sendFrame.ReadSuctionCycles((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER);
                WaitQueryTransaction(SetTransaction());
            }
        }
        public override int GetPortToolPluggedMinutesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContPlugMinutes;
        }
        public override int GetPortToolWorkMinutesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkMinutes;
        }
        public override int GetPortToolIdleMinutesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContIdleMinutes;
        }
        public override int GetPortToolWorkCyclesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContWorkCycles;
        }
        public override int GetPortToolSuctionCyclesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContSuctionCycles;
        }
        public override void ResetStationCountersPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            // Zeroes the four partial counters of one port, then reads them back under a single
            // transaction wait.
            _sendFrame.WriteWorkTime(port, CountersData.CounterTypes.PARTIAL_COUNTER, 0);
            _sendFrame.WritePlugTime(port, CountersData.CounterTypes.PARTIAL_COUNTER, 0);
            _sendFrame.WriteWorkCycles(port, CountersData.CounterTypes.PARTIAL_COUNTER, 0);
            _sendFrame.WriteSuctionCycles(port, CountersData.CounterTypes.PARTIAL_COUNTER, 0);
            _sendFrame.ReadPlugTime(port, CountersData.CounterTypes.PARTIAL_COUNTER);
            _sendFrame.ReadWorkTime(port, CountersData.CounterTypes.PARTIAL_COUNTER);
            _sendFrame.ReadWorkCycles(port, CountersData.CounterTypes.PARTIAL_COUNTER);
            _sendFrame.ReadSuctionCycles(port, CountersData.CounterTypes.PARTIAL_COUNTER);
            WaitQueryTransaction(SetTransaction());
            
        }
     
        internal override CRobotData GetRobotConfiguration()
        {
            return _stationData.Settings.Robot;
        }

        internal override void SetRobotConfiguration(CRobotData robotData)
        {
            // A write happens only when at least one of the seven robot fields differs from the
            // cache.
            if (_stationData.Settings.Robot.Status != robotData.Status ||
                _stationData.Settings.Robot.Protocol != robotData.Protocol ||
                _stationData.Settings.Robot.Address != robotData.Address ||
                _stationData.Settings.Robot.Speed != robotData.Speed ||
                _stationData.Settings.Robot.DataBits != robotData.DataBits ||
                _stationData.Settings.Robot.StopBits != robotData.StopBits ||
                _stationData.Settings.Robot.Parity != robotData.Parity)
            {
                // The configuration frame is sent only while the cached robot status is OFF, and
                // its transaction is awaited before the status frame. Example: cached ON, with a
                // new address and status OFF, sends only the status, so the address is not
                // written.
                if(_stationData.Settings.Robot.Status == OnOff._OFF)
                {
                    _sendFrame.WriteRobotConfiguration(robotData);
                    _sendFrame.ReadRobotConfiguration();
                    WaitQueryTransaction(SetTransaction());
                }
                // The status frame is sent whenever any field differed, even when the status
                // itself is unchanged.
                _sendFrame.WriteRobotStatus(robotData.Status);
                _sendFrame.ReadRobotStatus();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetRobotStatus()
        {
            return _stationData.Settings.Robot.Status;
        }

        public override List<CProfileData> GetProfileList()
        {
            return _stationData.Settings.Profiles;
        }

        public override string GetSelectedProfile(Port port)
        {
            // Reads the cached name without a port range check.
            return _portData[(int)port].ToolStatus.SelectedProfile;
        }

        public override void SetSelectedProfile(string fileName, Port port)
        {
            // The port argument is not used; only the file name is written and read back.
            _sendFrame.WriteSelectedFile(fileName);
            _sendFrame.ReadSelectedFile();
            this.WaitQueryTransaction(this.SetTransaction());
        }

        public override bool SetProfile(CProfileData profile)
        {
            // Name and content are validated before the lock test, so invalid input throws even
            // while a sync runs.
            this.CheckProfileName(profile.Name);
            CheckProfileFormat(profile.Data);
            if (m_syncFilesLocked)
            {
                return false;
            }
            m_syncFilesLocked = true;
            // The file goes through the files manager. Only after a successful send is the
            // selected file read again; a false result is returned with the lock released.
            bool done = m_filesManager.SendFile(profile.Name, profile.Data, false);
            if (done)
            {
                _sendFrame.ReadSelectedFile();
                WaitQueryTransaction(SetTransaction());
            }
            m_syncFilesLocked = false;
            return done;
        }

        public override void DeleteProfile(string profileName)
        {
            for(int i = 0; i < _portData.Length; i++)
            {
                // Any port whose selected profile matches the name, ignoring case, blocks the
                // delete with an exception.
                if(_portData[i].ToolStatus.SelectedProfile.Equals(profileName, StringComparison.OrdinalIgnoreCase))
                {
                    throw new Exception("Can not delete the selected profile.");
                }
            }
            // The delete frame is queued without a transaction wait, and the cached profile list
            // is not changed here.
            _sendFrame.DeleteFile(profileName);
        }

        public override void SyncProfiles()
        {
            // A sync started while another sync or a SetProfile holds the lock returns at once and
            // does nothing.
            if (m_syncFilesLocked)
            {
                return;
            }
            m_syncFilesLocked = true;
            try
            {
                List<String> fileNames = new List<string>();
                fileNames.AddRange(m_filesManager.ReadFilesByExtension("jpf"));

                // The cached list is cleared before reading, so profiles whose file cannot be read
                // drop out of it. A failure partway through leaves a partial list.
                _stationData.Settings.Profiles.Clear();
                for (int i = 0; i < fileNames.Count; i++)
                {
                    CProfileData profile = new CProfileData { Name = fileNames[i] };
                    // ReadFile fills profile.Data through its out argument, and a false result
                    // skips that file.
                    if (m_filesManager.ReadFile(fileNames[i], out profile.Data))
                    {
                        _stationData.Settings.Profiles.Add(profile);
                    }
                }
                // After the list is rebuilt, the selected file is read and waited on inside the
                // same try.
                this._sendFrame.ReadSelectedFile();
                this.WaitQueryTransaction(this.SetTransaction());
            }
            catch(Exception e)
            {
                // Any exception is written to the console and swallowed. The lock is released
                // below in either case.
                Console.WriteLine(e.Message);
            }
            m_syncFilesLocked = false;
        }
        public override Boolean SyncFinishedProfiles()
        {
            // True when neither SetProfile nor SyncProfiles holds the lock.
            return (m_syncFilesLocked == false);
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

        public override int Features_MaxPowerLimit()
        {
            return _stationData.Info.Features.MaxPowerLimit;
        }

        public override bool Features_TempLevelsWithStatus()
        {
            return _stationData.Info.Features.TempLevelsWithStatus;
        }

        public override bool Features_FirmwareUpdate
        {
            get { return _stationData.Info.Features.FirmwareUpdate; }
            // Setting this changes the cached feature that UpdateMicrosFirmware checks before it
            // starts.
            set { _stationData.Info.Features.FirmwareUpdate = value; }
        }

        public override uint SetTransaction(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Marks an ACK point at the given priority and returns its id. The setters queue their
            // write and read frames, then pass this id to WaitQueryTransaction.
            return _sendFrame.MarkACK(priority);
        }
        private void ConnectionError()
        {
            // The files manager is disposed and dropped on a connection error, so later profile
            // calls have none to use.
            if (m_filesManager != null)
            {
                m_filesManager.Dispose();
                m_filesManager = null;
            }
            // StationDisconnectedEvent is raised whether or not a files manager existed.
            StationDisconnectedEvent?.Invoke(UUID);
        }

        /// <summary>
        /// Throws if the station lacks FirmwareUpdate. Publishes update_in_progress true before
        /// starting. The updater is created once and reused, so its event handlers are attached
        /// only on the first update.
        /// </summary>
        public override void UpdateMicrosFirmware(string softwareVersion, string model, byte[] firmware)
        {
            CheckFeature(_stationData.Info.Features.FirmwareUpdate);
            var stationEvent = new StationEvent() { StationId = UUID };
            stationEvent.Events.Add(("update_in_progress", true));
            StationMessageMonitor.GetInstance().Send(stationEvent);
            // Reset so that the first progress report of this update is published even if it
            // equals the last value of an earlier update. A first report of 0 is not published.
            _updateProgressLatValue = 0;
            if (_updateFirmware02 == null)
            {
                // The cast requires the receive frame built in InitializeCom, which is a
                // ReceiveFrame02_HA.
                _updateFirmware02 = new CUpdateFirmware02(UUID, (ReceiveFrame02_HA)_receiveFrame, _sendFrame);
                _updateFirmware02.UpdateMicroFirmwareFinished += this.Event_UpdateMicroFirmwareFinished;
                _updateFirmware02.ProgressChanged += Event_UpdateProgressChanged;
            }
            // Device number, hardware version and protocol come from the station; the software
            // version, model and image come from the caller.
            _updateFirmware02.UpdateMicrosFirmware(_stationNumDevice, softwareVersion, _stationData.Info.Version_Hardware,
                                          _stationData.Info.Protocol, model, firmware);
        }
        /// <summary>
        /// update_in_progress false is published for the UUID the updater reports, then listeners
        /// are told. That drops the station, and MILEVIA_API passes on events of the stations it
        /// holds only.
        /// </summary>
        private void Event_UpdateMicroFirmwareFinished(string _UUID)
        {
            var stationEvent = new StationEvent() { StationId = _UUID };
            stationEvent.Events.Add(("update_in_progress", false));
            StationMessageMonitor.GetInstance().Send(stationEvent);
            this.UpdateMicroFirmwareFinishedEvent?.Invoke(_UUID);
        }

        private void Event_UpdateProgressChanged(int progress)
        {
            // Values above 100 are clamped, and only a change is published. Example: reports 37,
            // 37, 120, 130 publish 37 and then 100.
            progress = Math.Min(progress, 100);
            if (progress != _updateProgressLatValue)
            {
                _updateProgressLatValue = progress;
                var stationEvent = new StationEvent() { StationId = UUID };
                stationEvent.Events.Add(("update_in_progress_value", progress));
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }
        public override bool IsUpdating()
        {
            // False until the first UpdateMicrosFirmware creates the updater.
            var res = false;
            if (_updateFirmware02 != null)
            {
                res = _updateFirmware02.IsUpdating;
            }
            return res;
        }
        public override int GetUpdaterPogress()
        {
            // Stays 0 until an updater exists.
            int progress = 0;
            if (_updateFirmware02 != null)
            {
                progress = _updateFirmware02.GetUpdaterPogress();
            }

            return progress;
        }

        private void CheckProfileFormat(byte[] data)
        {
            // USACHE LA LIBRERIA DE JSON PARA TESTEAR EL FORMATO DEL JPF.
            Boolean res = false;
            try
            {
                // The bytes are decoded as UTF-8 and parsed, and _Type must equal PROFILE exactly.
                JObject json = JObject.Parse(Encoding.UTF8.GetString(data));
                if((string)json["_Type"] == "PROFILE")
                {
                    // Mode under the "_" object must be 0 or 1. A missing or non-numeric Mode
                    // throws during the cast and is caught as invalid.
                    if ((int)json["_"]["Mode"] == 0 || (int)json["_"]["Mode"] == 1)
                    {
                        res = true;
                        // Every point needs ATemp, ETemp1, ETemp2, AFlow and Time, and the first
                        // point lacking one stops the loop. An empty Points array leaves res true,
                        // while a missing Points fails in the foreach.
                        foreach(JObject point in json["_"]["Points"])
                        {
                            if(point["ATemp"] == null ||
                               point["ETemp1"] == null ||
                               point["ETemp2"] == null ||
                               point["AFlow"] == null ||
                               point["Time"] == null)
                            {
                                res = false;
                                break;
                            }
                        }
                    }
                }
            }
            catch(Exception)
            {
                // Any parse or cast failure counts as an invalid format.
                res = false;
            }
            finally
            {
                // The throw sits in finally, so every path that left res false, including a caught
                // exception, ends in the same invalid-format exception.
                if(res == false)
                {
                    throw new Exception(EXCEPTION_INVALID_FORMAT);
                }
            }
        }
    }
}
