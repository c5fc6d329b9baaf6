using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Search.Domain;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain;
using LannoTia.Stations.Application.Frames.Send;
using LannoTia.Stations.Application.Frames.Receive;
using LannoTia.Stations.Application.UpdateData;
using LannoTia.Stations.Application.UpdateFirmware;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Stations.Domain.Features;
using LannoTia.Stations.Domain.Ports;
using static LannoTia.Stations.Domain.Ports.CStationTools;
using LannoTia.Stations.Domain.Peripherals;
using MILEVIALib.Extensions;
using LannoTia.Stations.Domain.Profiles;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Application.ContinuousMode;
using LannoTia.Stations.Domain.Assistant;
using LannoTia.Stations.Application.Assistant;
using LannoTia.Stations.Application.Events;
using LannoTia.Stations.Domain.Events;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using System.Text;
using LannoTia.Stations.Application.Files;
using LannoTia.Stations.Application.Uuid;

namespace LannoTia.Stations.Application.Stations
{
    internal class CStation_SOLD:Station
    {
        #region Atributes
        private SendFrame01_SOLD _sendFrame_01;
        private SendFrame02_SOLD _sendFrame_02;
        private CUpdateFirmwareFile _updateFirmwareFile;
        private int _updateProgressLatValue;

        private bool _syncFilesLocked;
        private FileSender _filesManager;

        private SolderingAssistant _solderingAssistant;
        #endregion

        #region Init / Dispose methods
        public CStation_SOLD(ConnectionConfiguration connectionData, StationCom station_Com) : base(connectionData, station_Com)
        {
            // The station type is set before InitializeCom, which reads _stationData to choose the
            // frame classes.
            _stationData.Info.StationType = Domain.Station.eStationType.SOLD;
            InitializeCom();
        }

        /// <summary>
        /// _station_Com is disposed before the firmware file updater and the file sender, and only
        /// _filesManager is set to null afterwards.
        /// </summary>
        public override void Dispose()
        {
            _solderingAssistant?.Dispose();
            _updateData?.Dispose();
            _sendFrame_01?.Dispose();
            _sendFrame_02?.Dispose();
            _station_Com?.Dispose();
            _updateFirmwareFile?.Dispose();
            _filesManager?.Dispose();
            _filesManager = null;
        }

        private void InitializeCom()
        {
            if (_commandProtocol == Protocol.Protocol_01)
            {
                _receiveFrame = new ReceiveFrame01_SOLD(_stationData, _externalTcData, _portData, _continuousModeQueueList, _station_Com, _stationNumDevice);
                _sendFrame_01 = new SendFrame01_SOLD(_stationData, _portData, _station_Com, _stationNumDevice);
            }
            else if (_commandProtocol == Protocol.Protocol_02)
            {
                // K26 stations use the k26 frame pair. All other protocol 02 stations use k20.
                if (_stationData.Info.Features.K26_Protocol)
                {
                    _receiveFrame = new ReceiveFrame02_k26_SOLD(_stationData, _externalTcData, _portData, _continuousModeQueueList, _station_Com, _stationNumDevice);
                    _sendFrame_02 = new SendFrame02_k26_SOLD(_stationData, _portData, _station_Com, _stationNumDevice);
                }
                else
                {
                    _receiveFrame = new ReceiveFrame02_k20_SOLD(_stationData, _externalTcData, _portData, _continuousModeQueueList, _station_Com, _stationNumDevice);
                    _sendFrame_02 = new SendFrame02_k20_SOLD(_stationData, _portData, _station_Com, _stationNumDevice);
                }
            }
            // The handlers are attached before the UID read below, so that replies and handshakes
            // are not missed.
            _receiveFrame.EndedTransaction += AddEndedTransaction;
            _receiveFrame.Handshake += OnReceivedHandshake;
            _station_Com.ResetSended += ResetSended;
            _station_Com.ConnectionError += ConnectionError;

            // The device UID is requested at high priority before TrySetUUID, so that the UUID can
            // be set from the reply.
            if (_commandProtocol == Protocol.Protocol_01)
                _sendFrame_01.ReadDeviceUID(Domain.Frames.StationFrame.Priority.Hight);
            else if(_commandProtocol == Protocol.Protocol_02)
                _sendFrame_02.ReadDeviceUID(Domain.Frames.StationFrame.Priority.Hight);

            // Everything below runs only once the UUID has been read. The station is marked
            // Connected, a continuous-mode queue is opened for the assistant, and the file sender
            // is created only under protocol 02. Under protocol 01, _filesManager stays null, so
            // the log and profile methods that use it require protocol 02.
            if (TrySetUUID())
            {
                State = StationState.Connected;

                CContinuousModeStatus continuousModeStatus = new CContinuousModeStatus()
                {
                    speed = CContinuousModeStatus.SpeedContinuousMode.T_100mS
                };
                // The ports are enabled according to the number of ports on the station.
                continuousModeStatus.SetPortsFromCount(_portData.Length);

                // This queue ID is owned by the soldering assistant. The queue keeps continuous
                // mode running on the station for as long as it exists.
                uint continuousModeQueueID = StartContinuousMode(continuousModeStatus);

                _solderingAssistant = new SolderingAssistant(UUID, continuousModeQueueID, _continuousModeQueueList, _portData, _sendFrame_02);

                if (_sendFrame_02 != null)
                {
                    _filesManager = new FileSender(_receiveFrame, _sendFrame_02);
                }
            }
        }

        /// <summary>
        /// Update handlers are attached to receive events before the initial wait, so the first
        /// data that arrives fills the cache.
        /// </summary>
        public override void Init()
        {
            _updateData = new UpdateData_SOLD(_station_Com, _sendFrame_01, _sendFrame_02, _commandProtocol, _stationData, _portData);
            _updateData.SyncProfiles += SyncProfiles;

            _receiveFrame.Changed_StationParameters += _updateData.UpdateStationParam;
            _receiveFrame.Changed_ToolParam += _updateData.UpdateToolParam;
            _receiveFrame.Changed_SelectedTemperature += _updateData.UpdateAllSelectedTemperature;
            _receiveFrame.Changed_Counters += _updateData.UpdateCounters;

            WaitDataInitialized();
            WaitQueryTransaction(SetTransaction());
        }
        #endregion

        #region StationInfo
        public override void EndBootloader()
        {
            if (_commandProtocol == Protocol.Protocol_02)
                _sendFrame_02.EndBootloader();
        }
        #endregion

        #region StationCommandsSubstation_01
        public override OnOff GetEnabledPort(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.EnabledPort;
        }

        public override void SetEnabledPort(Port port, OnOff enabled)
        {
            CheckPortRange(port, NumPorts);
            CheckFeature(_stationData.Info.Features.QST);

            // The caller's value is inverted before sending, because the frame writes a lock
            // state: enabling the port means writing lock OFF, and disabling it means writing lock
            // ON.
            enabled = (enabled == OnOff._OFF) ? OnOff._ON : OnOff._OFF;

            if (_commandProtocol == Protocol.Protocol_01)
            {
                _sendFrame_01.WriteLockPort(port, enabled);
                _sendFrame_01.ReadLockPort(port);
            }
            else if (_commandProtocol == Protocol.Protocol_02)
            {
                _sendFrame_02.WriteLockPort(port, enabled);
                _sendFrame_02.ReadLockPort(port);
            }
            WaitQueryTransaction(SetTransaction());
        }

        public override GenericStationTools GetPortToolID(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.ConnectedTool;
        }

        public override CTemperature GetPortToolSelectedTemp(Port port)
        {
            CheckPortRange(port, NumPorts);
            return new CTemperature(_portData[(int)port].ToolStatus.SelectedTemp.UTI);
        }

        public override void SetPortToolSelectedTemp(Port port, CTemperature temperature)
        {
            CheckPortRange(port, NumPorts);

            CTemperature maxTemp = GetStationMaxTemp();
            CTemperature minTemp = GetStationMinTemp();
            // The value 65535 bypasses the range check, so it can be sent even though it lies
            // outside the station limits.
            if ((temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI) && temperature.UTI != 65535)
                ThrowExceptionTemperatureRange();

            if (_portData[(int)port].ToolStatus.SelectedTemp.UTI != temperature.UTI)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WriteSelectTemp(port, temperature);
                    _sendFrame_01.ReadSelectTemp(port);
                }
                else if (_commandProtocol == Protocol.Protocol_02)
                {
                    _sendFrame_02.WriteSelectTemp(port, temperature);
                    _sendFrame_02.ReadSelectTemp(port);
                }
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override void SetPortToolSelectedTempVolatile(Port port, CTemperature temperature)
        {
            CheckPortRange(port, NumPorts);
            CheckFeature(_stationData.Info.Features.SelectedTempVolatile);

            CTemperature maxTemp = GetStationMaxTemp();
            // The volatile setpoint uses a fixed lower bound of 180, not the station minimum, and
            // allows no 65535 exception.
            CTemperature minTemp = new CTemperature(180);
            if (temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI)
                ThrowExceptionTemperatureRange();

            if (_commandProtocol == Protocol.Protocol_02)
            {
                _sendFrame_02.WriteSelectTempVolatile(port, temperature);
                _sendFrame_02.ReadSelectTemp(port);
            }
            WaitQueryTransaction(SetTransaction());
        }

        public override CTemperature GetPortToolActualTemp(Port port)
        {
            CheckPortRange(port, NumPorts);
            return new CTemperature(_portData[(int)port].ToolStatus.ActualTemp.UTI);
        }

        public override int GetPortActualPower(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.Power_x_Mil;
        }

        public override CToolError.ToolError GetPortError(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.ToolError;
        }

        public override CTemperature GetPortMOStemp(Port port)
        {
            CheckPortRange(port, NumPorts);
            return new CTemperature(_portData[(int)port].ToolStatus.Temp_MOS.UTI);
        }

        public override ToolFutureMode GetPortFutureMode(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.FutureMode_Tool;
        }

        public override int GetPortTimeToFutureMode(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.TimeToSleepHibern;
        }

        public override OnOff GetPortStandStatus(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.Stand_OnOff;
        }

        public override OnOff GetPortSleepStatus(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.Sleep_OnOff;
        }

        public override OnOff GetPortHibernationStatus(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.Hiber_OnOff;
        }

        public override OnOff GetPortExtractorStatus(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.Extractor_OnOff;
        }

        public override OnOff GetPortDesolderStatus(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].ToolStatus.Desold_OnOff;
        }

        public override CTemperature GetPortToolFixTemp(Port port, GenericStationTools tool)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);
            return new CTemperature(_portData[(int)port].ToolSettings[GetToolIndex(tool)].FixedTemp.UTI);
        }

        public override void SetPortToolFixTemp(Port port, GenericStationTools tool, CTemperature temperature)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            CTemperature maxTemp = GetStationMaxTemp();
            CTemperature minTemp = GetStationMinTemp();
            if ((temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI) && temperature.UTI != 65535)
            {
                ThrowExceptionTemperatureRange();
                return;
            }

            // Fixed temperature can be written only under protocol 01. Under protocol 02, the call
            // validates its input and then does nothing.
            if (_portData[(int)port].ToolSettings[GetToolIndex(tool)].FixedTemp.UTI != temperature.UTI && _commandProtocol == Protocol.Protocol_01)
            {
                _sendFrame_01.WriteFixTemp(port, tool, new CTemperature(temperature.UTI));
                _sendFrame_01.ReadFixTemp(port, tool);

                WaitQueryTransaction(SetTransaction());
            }
        }

        public override void ResetPortToolSettings(Port port, GenericStationTools tool)
        {
            // Only protocol 02 has the reset command; under protocol 01 it stays unsupported.
            if (_commandProtocol != Protocol.Protocol_02)
            {
                base.ResetPortToolSettings(port, tool);
                return;
            }
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            _sendFrame_02.ResetPortTool(port, tool);
            _sendFrame_02.ReadLevelsTemps(port, tool);
            _sendFrame_02.ReadSleepDelay(port, tool);
            _sendFrame_02.ReadSleepTemp(port, tool);
            _sendFrame_02.ReadHiberDelay(port, tool);
            _sendFrame_02.ReadAjustTemp(port, tool);
            WaitQueryTransaction(SetTransaction());
        }

        public override ToolTemperatureLevels GetPortToolSelectedTempLevel(Port port, GenericStationTools tool)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);
            return _portData[(int)port].ToolSettings[GetToolIndex(tool)].Levels.LevelsTempSelect;
        }

        public override OnOff GetPortToolSelectedTempLevelsEnabled(Port port, GenericStationTools tool)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);
            OnOff enabled = OnOff._OFF;
            int toolIndex = GetToolIndex(tool);
            if (this._commandProtocol == Protocol.Protocol_01)
            {
                // Under protocol 01, levels count as enabled whenever any level is selected.
                if (_portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempSelect != ToolTemperatureLevels.NO_LEVELS)
                    enabled = OnOff._ON;
            }
            else if (this._commandProtocol == Protocol.Protocol_02)
            {
                enabled = _portData[(int)port].ToolSettings[toolIndex].Levels.LevelsOnOff;
            }
            return enabled;
        }

        public override void SetPortToolSelectedTempLevels(Port port, GenericStationTools tool, ToolTemperatureLevels level)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            if (this._commandProtocol == Protocol.Protocol_01)
            {
                _sendFrame_01.WriteSelectLevelTemp(port, tool, level);
                _sendFrame_01.ReadSelectLevelTemp(port, tool);
            }
            else if (this._commandProtocol == Protocol.Protocol_02)
            {
                int toolIndex = GetToolIndex(tool);
                TempLevelsData tempLevelData = _portData[(int)port].ToolSettings[toolIndex].Levels;

                // Protocol 02 writes all three levels in one frame. A full copy of the current
                // cached levels is built, and only the selected level is replaced, so the other
                // fields are sent back unchanged.
                TempLevelsData levelData = new TempLevelsData(3)
                {
                    LevelsOnOff = tempLevelData.LevelsOnOff,
                    LevelsTempSelect = level
                };
                levelData.LevelsTempOnOff[0] = tempLevelData.LevelsTempOnOff[0];
                levelData.LevelsTemp[0].UTI = tempLevelData.LevelsTemp[0].UTI;
                levelData.LevelsTempOnOff[1] = tempLevelData.LevelsTempOnOff[1];
                levelData.LevelsTemp[1].UTI = tempLevelData.LevelsTemp[1].UTI;
                levelData.LevelsTempOnOff[2] = tempLevelData.LevelsTempOnOff[2];
                levelData.LevelsTemp[2].UTI = tempLevelData.LevelsTemp[2].UTI;

                CheckTempLevelsSetting(levelData);
                _sendFrame_02.WriteLevelsTemps(port, tool, levelData);
                _sendFrame_02.ReadLevelsTemps(port, tool);
            }

            WaitQueryTransaction(SetTransaction());
        }

        public override void SetPortToolSelectedTempLevelsEnabled(Port port, GenericStationTools tool, OnOff _onoff)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);


            int toolIndex = GetToolIndex(tool);
            if (this._commandProtocol == Protocol.Protocol_01)
            {
                // Protocol 01 turns levels off by selecting NO_LEVELS. It turns them on by
                // selecting the first level, but only when none is selected yet. The current
                // selection is then read back.
                if (_onoff == OnOff._OFF)
                    _sendFrame_01.WriteSelectLevelTemp(port, tool, ToolTemperatureLevels.NO_LEVELS);
                else if (_portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempSelect == ToolTemperatureLevels.NO_LEVELS)
                    _sendFrame_01.WriteSelectLevelTemp(port, tool, ToolTemperatureLevels.FIRST_LEVEL);

                _sendFrame_01.ReadSelectLevelTemp(port, tool);
            }
            else if (this._commandProtocol == Protocol.Protocol_02)
            {
                TempLevelsData tempLevelsData = _portData[(int)port].ToolSettings[toolIndex].Levels;

                // All cached level fields are copied, and only the master on/off is replaced by
                // the new value.
                TempLevelsData levelData = new TempLevelsData(3)
                {
                    LevelsOnOff = _onoff,
                    LevelsTempSelect = tempLevelsData.LevelsTempSelect
                };
                levelData.LevelsTempOnOff[0] = tempLevelsData.LevelsTempOnOff[0];
                levelData.LevelsTemp[0].UTI = tempLevelsData.LevelsTemp[0].UTI;
                levelData.LevelsTempOnOff[1] = tempLevelsData.LevelsTempOnOff[1];
                levelData.LevelsTemp[1].UTI = tempLevelsData.LevelsTemp[1].UTI;
                levelData.LevelsTempOnOff[2] = tempLevelsData.LevelsTempOnOff[2];
                levelData.LevelsTemp[2].UTI = tempLevelsData.LevelsTemp[2].UTI;

                CheckTempLevelsSetting(levelData);
                _sendFrame_02.WriteLevelsTemps(port, tool, levelData);
                _sendFrame_02.ReadLevelsTemps(port, tool);
            }

            WaitQueryTransaction(SetTransaction());
        }

        public override CTemperature GetPortToolTempLevel(Port port, GenericStationTools tool, ToolTemperatureLevels level)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);
            return new CTemperature(_portData[(int)port].ToolSettings[GetToolIndex(tool)].Levels.LevelsTemp[(int)level].UTI);
        }

        public override OnOff GetPortToolTempLevelEnabled(Port port, GenericStationTools tool, ToolTemperatureLevels level)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);
            OnOff enabled = OnOff._OFF;
            int toolIndex = GetToolIndex(tool);
            if (this._commandProtocol == Protocol.Protocol_01)
            {
                // Protocol 01 has no per-level flag. A level counts as enabled when its
                // temperature is neither 0 nor 65535.
                if (_portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[(int)level].UTI != 0
                    && _portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[(int)level].UTI != 65535)
                    enabled = OnOff._ON;
            }
            else if (this._commandProtocol == Protocol.Protocol_02)
            {
                enabled = _portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTempOnOff[(int)level];
            }
            return enabled;
        }

        public override void SetPortToolTempLevel(Port port, GenericStationTools tool, ToolTemperatureLevels level, CTemperature temperature)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            CTemperature maxTemp = GetStationMaxTemp();
            CTemperature minTemp = GetStationMinTemp();
            if ((temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI) && temperature.UTI != 65535)
                ThrowExceptionTemperatureRange();

            if (_commandProtocol == Protocol.Protocol_01)
            {
                if (level == ToolTemperatureLevels.FIRST_LEVEL)
                {
                    _sendFrame_01.WriteLevelTemp1(port, tool, temperature);
                    _sendFrame_01.ReadLevelTemp1(port, tool);
                }
                else if (level == ToolTemperatureLevels.SECOND_LEVEL)
                {
                    _sendFrame_01.WriteLevelTemp2(port, tool, temperature);
                    _sendFrame_01.ReadLevelTemp2(port, tool);
                }
                else if (level == ToolTemperatureLevels.THIRD_LEVEL)
                {
                    _sendFrame_01.WriteLevelTemp3(port, tool, temperature);
                    _sendFrame_01.ReadLevelTemp3(port, tool);
                }
            }
            else if (_commandProtocol == Protocol.Protocol_02)
            {
                int toolIndex = GetToolIndex(tool);
                TempLevelsData tempLevelData = _portData[(int)port].ToolSettings[toolIndex].Levels;

                // Only the temperature of the requested level is replaced. The on/off flags and
                // the selection are kept from the cache.
                TempLevelsData levelData = new TempLevelsData(3)
                {
                    LevelsOnOff = tempLevelData.LevelsOnOff,
                    LevelsTempSelect = tempLevelData.LevelsTempSelect
                };
                levelData.LevelsTempOnOff[0] = tempLevelData.LevelsTempOnOff[0];
                levelData.LevelsTemp[0].UTI = (level == ToolTemperatureLevels.FIRST_LEVEL) ? temperature.UTI : tempLevelData.LevelsTemp[0].UTI;
                levelData.LevelsTempOnOff[1] = tempLevelData.LevelsTempOnOff[1];
                levelData.LevelsTemp[1].UTI = (level == ToolTemperatureLevels.SECOND_LEVEL) ? temperature.UTI : tempLevelData.LevelsTemp[1].UTI;
                levelData.LevelsTempOnOff[2] = tempLevelData.LevelsTempOnOff[2];
                levelData.LevelsTemp[2].UTI = (level == ToolTemperatureLevels.THIRD_LEVEL) ? temperature.UTI : tempLevelData.LevelsTemp[2].UTI;

                CheckTempLevelsSetting(levelData);
                _sendFrame_02.WriteLevelsTemps(port, tool, levelData);
                _sendFrame_02.ReadLevelsTemps(port, tool);
            }

            WaitQueryTransaction(SetTransaction());
        }

        public override void SetPortToolTempLevelEnabled(Port port, GenericStationTools tool, ToolTemperatureLevels level, OnOff onoff)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            int toolIndex = GetToolIndex(tool);
            if (_commandProtocol == Protocol.Protocol_01)
            {
                // Protocol 01 disables a level by writing 65535 into it. Enabling a level that
                // holds 0 or 65535 gives it 3150 so that it becomes valid. A level that already
                // holds a real temperature is only read back.
                if (level == ToolTemperatureLevels.FIRST_LEVEL)
                {
                    if (onoff == OnOff._OFF)
                        _sendFrame_01.WriteLevelTemp1(port, tool, new CTemperature(65535));
                    else if (_portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[(int)level].UTI == 0 ||
                        _portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[(int)level].UTI == 65535)
                        _sendFrame_01.WriteLevelTemp1(port, tool, new CTemperature(3150));

                    _sendFrame_01.ReadLevelTemp1(port, tool);
                }
                else if (level == ToolTemperatureLevels.SECOND_LEVEL)
                {
                    if (onoff == OnOff._OFF)
                        _sendFrame_01.WriteLevelTemp2(port, tool, new CTemperature(65535));
                    else if (_portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[(int)level].UTI == 0 ||
                        _portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[(int)level].UTI == 65535)
                        _sendFrame_01.WriteLevelTemp2(port, tool, new CTemperature(3150));

                    _sendFrame_01.ReadLevelTemp2(port, tool);
                }
                else if (level == ToolTemperatureLevels.THIRD_LEVEL)
                {
                    if (onoff == OnOff._OFF)
                        _sendFrame_01.WriteLevelTemp3(port, tool, new CTemperature(65535));
                    else if (_portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[(int)level].UTI == 0 ||
                        _portData[(int)port].ToolSettings[toolIndex].Levels.LevelsTemp[(int)level].UTI == 65535)
                        _sendFrame_01.WriteLevelTemp3(port, tool, new CTemperature(3150));

                    _sendFrame_01.ReadLevelTemp3(port, tool);
                }
            }
            else if (_commandProtocol == Protocol.Protocol_02)
            {
                TempLevelsData tempLevelData = _portData[(int)port].ToolSettings[toolIndex].Levels;

                // Only the on/off flag of the requested level changes. All temperatures and the
                // selection are resent as cached.
                TempLevelsData levelData = new TempLevelsData(3)
                {
                    LevelsOnOff = tempLevelData.LevelsOnOff,
                    LevelsTempSelect = tempLevelData.LevelsTempSelect
                };
                levelData.LevelsTempOnOff[0] = (level == ToolTemperatureLevels.FIRST_LEVEL) ? onoff : tempLevelData.LevelsTempOnOff[0];
                levelData.LevelsTemp[0].UTI = tempLevelData.LevelsTemp[0].UTI;
                levelData.LevelsTempOnOff[1] = (level == ToolTemperatureLevels.SECOND_LEVEL) ? onoff : tempLevelData.LevelsTempOnOff[1];
                levelData.LevelsTemp[1].UTI = tempLevelData.LevelsTemp[1].UTI;
                levelData.LevelsTempOnOff[2] = (level == ToolTemperatureLevels.THIRD_LEVEL) ? onoff : tempLevelData.LevelsTempOnOff[2];
                levelData.LevelsTemp[2].UTI = tempLevelData.LevelsTemp[2].UTI;

                CheckTempLevelsSetting(levelData);
                _sendFrame_02.WriteLevelsTemps(port, tool, levelData);
                _sendFrame_02.ReadLevelsTemps(port, tool);
            }

            WaitQueryTransaction(SetTransaction());
        }

        public override void SetPortToolLevels(Port port, GenericStationTools tool, OnOff LevelsOnOff, ToolTemperatureLevels LevelSelected, OnOff Level1OnOff, CTemperature Level1Temp, OnOff Level2OnOff, CTemperature Level2Temp, OnOff Level3OnOff, CTemperature Level3Temp)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            CTemperature maxTemp = GetStationMaxTemp();
            CTemperature minTemp = GetStationMinTemp();
            // As in the other temperature setters, 65535 (a level's disabled value) passes the
            // range check.
            if (((Level1Temp.UTI > maxTemp.UTI || Level1Temp.UTI < minTemp.UTI) && Level1Temp.UTI != 65535)
                || ((Level2Temp.UTI > maxTemp.UTI || Level2Temp.UTI < minTemp.UTI) && Level2Temp.UTI != 65535)
                || ((Level3Temp.UTI > maxTemp.UTI || Level3Temp.UTI < minTemp.UTI) && Level3Temp.UTI != 65535))
                ThrowExceptionTemperatureRange();

            if (_commandProtocol == Protocol.Protocol_01)
            {
                // Under protocol 01, "levels off" is sent as the NO_LEVELS selection, and each
                // disabled level is sent as the temperature 65535.
                _sendFrame_01.WriteSelectLevelTemp(port, tool, (LevelsOnOff == OnOff._OFF) ? ToolTemperatureLevels.NO_LEVELS : LevelSelected);
                _sendFrame_01.ReadSelectLevelTemp(port, tool);

                _sendFrame_01.WriteLevelTemp1(port, tool, new CTemperature((Level1OnOff == OnOff._OFF) ? 65535 : Level1Temp.UTI));
                _sendFrame_01.ReadLevelTemp1(port, tool);

                _sendFrame_01.WriteLevelTemp2(port, tool, new CTemperature((Level2OnOff == OnOff._OFF) ? 65535 : Level2Temp.UTI));
                _sendFrame_01.ReadLevelTemp2(port, tool);

                _sendFrame_01.WriteLevelTemp3(port, tool, new CTemperature((Level3OnOff == OnOff._OFF) ? 65535 : Level3Temp.UTI));
                _sendFrame_01.ReadLevelTemp3(port, tool);
            }
            else if (_commandProtocol == Protocol.Protocol_02)
            {
                TempLevelsData levelData = new TempLevelsData(3)
                {
                    LevelsOnOff = LevelsOnOff,
                    LevelsTempSelect = LevelSelected
                };
                levelData.LevelsTempOnOff[0] = Level1OnOff;
                levelData.LevelsTemp[0].UTI = Level1Temp.UTI;
                levelData.LevelsTempOnOff[1] = Level2OnOff;
                levelData.LevelsTemp[1].UTI = Level2Temp.UTI;
                levelData.LevelsTempOnOff[2] = Level3OnOff;
                levelData.LevelsTemp[2].UTI = Level3Temp.UTI;

                CheckTempLevelsSetting(levelData);
                _sendFrame_02.WriteLevelsTemps(port, tool, levelData);
                _sendFrame_02.ReadLevelsTemps(port, tool);
            }

            WaitQueryTransaction(SetTransaction());
        }

        public override CTemperature GetPortToolOffsetThermocouple(Port port, GenericStationTools tool)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);
            return new CTemperature(_portData[(int)port].ToolSettings[GetToolIndex(tool)].OffsetThermocouple.UTI);
        }

        public override void SetPortToolOffsetThermocouple(Port port, GenericStationTools tool, CTemperature temperature)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            if (_commandProtocol == Protocol.Protocol_01)
            {
                _sendFrame_01.WriteOffsetThermocouple(port, tool, temperature);
                _sendFrame_01.ReadOffsetThermocouple(port, tool);
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override ToolTimeSleep GetPortToolSleepDelay(Port port, GenericStationTools tool)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            return _portData[(int)port].ToolSettings[GetToolIndex(tool)].SleepTime;
        }

        public override OnOff GetPortToolSleepDelayEnabled(Port port, GenericStationTools tool)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);
            OnOff enabled = OnOff._OFF;
            int toolIndex = GetToolIndex(tool);
            if (this._commandProtocol == Protocol.Protocol_01)
            {
                // Protocol 01 sends "disabled" as NO_SLEEP; the receiver keeps the last delay and
                // clears the enable flag, so the flag is what tells.
                enabled = _portData[(int)port].ToolSettings[toolIndex].SleepTimeOnOff;
            }
            else if(this._commandProtocol == Protocol.Protocol_02)
            {
                enabled = _portData[(int)port].ToolSettings[toolIndex].SleepTimeOnOff;
            }
            return enabled;
        }

        public override void SetPortToolSleepDelay(Port port, GenericStationTools tool, ToolTimeSleep delay)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            int toolIndex = GetToolIndex(tool);
            if (_portData[(int)port].ToolSettings[toolIndex].SleepTime != delay)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WriteSleepDelay(port, tool, delay);
                    _sendFrame_01.ReadSleepDelay(port, tool);
                }
                else if (_commandProtocol == Protocol.Protocol_02)
                {
                    // Protocol 02 sends the delay and the enable flag together, so the cached flag
                    // is resent unchanged.
                    _sendFrame_02.WriteSleepDelay(port, tool, delay, _portData[(int)port].ToolSettings[toolIndex].SleepTimeOnOff);
                    _sendFrame_02.ReadSleepDelay(port, tool);
                }

                WaitQueryTransaction(SetTransaction());
            }
        }

        public override void SetPortToolSleepDelayEnabled(Port port, GenericStationTools tool, OnOff _onoff)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            int toolIndex = GetToolIndex(tool);
            if (this._commandProtocol == Protocol.Protocol_01)
            {
                // Under protocol 01, a write is sent only when the requested state differs from
                // the cached enable flag. Disabling writes NO_SLEEP, enabling sets MINUTE_0.
                if (this._portData[(int)port].ToolSettings[toolIndex].SleepTimeOnOff != _onoff)
                {
                    _sendFrame_01.WriteSleepDelay(port, tool, (_onoff == OnOff._OFF) ? ToolTimeSleep.NO_SLEEP : ToolTimeSleep.MINUTE_0);
                    _sendFrame_01.ReadSleepDelay(port, tool);
                }
            }
            else if (this._commandProtocol == Protocol.Protocol_02)
            {
                if (_portData[(int)port].ToolSettings[toolIndex].SleepTimeOnOff != _onoff)
                {
                    // The cached delay is resent together with the new enable flag.
                    _sendFrame_02.WriteSleepDelay(port, tool, _portData[(int)port].ToolSettings[toolIndex].SleepTime, _onoff);
                    _sendFrame_02.ReadSleepDelay(port, tool);
                }
            }
            WaitQueryTransaction(SetTransaction());
        }

        public override CTemperature GetPortToolSleepTemp(Port port, GenericStationTools tool)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);
            return new CTemperature(_portData[(int)port].ToolSettings[GetToolIndex(tool)].SleepTemp.UTI);
        }

        public override void SetPortToolSleepTemp(Port port, GenericStationTools tool, CTemperature temperature)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            int toolIndex = GetToolIndex(tool);
            CTemperature maxTemp = GetStationMaxTemp();
            // The lower bound here is the feature minimum, not the station's configured minimum,
            // so the sleep temperature may sit below the working range.
            CTemperature minTemp = Features_MinTemp();
            if ((temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI) && temperature.UTI != 65535)
                ThrowExceptionTemperatureRange();

            if (_portData[(int)port].ToolSettings[toolIndex].SleepTemp.UTI != temperature.UTI)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WriteSleepTemp(port, tool, temperature);
                    _sendFrame_01.ReadSleepTemp(port, tool);
                }
                else if (_commandProtocol == Protocol.Protocol_02)
                {
                    _sendFrame_02.WriteSleepTemp(port, tool, temperature);
                    _sendFrame_02.ReadSleepTemp(port, tool);
                }
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override ToolTimeHibernation GetPortToolHibernationDelay(Port port, GenericStationTools tool)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            return _portData[(int)port].ToolSettings[GetToolIndex(tool)].HiberTime;
        }

        public override OnOff GetPortToolHibernationDelayEnabled(Port port, GenericStationTools tool)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);
            OnOff enabled = OnOff._OFF;
            int toolIndex = GetToolIndex(tool);
            if (this._commandProtocol == Protocol.Protocol_01)
                {
                    enabled = _portData[(int)port].ToolSettings[toolIndex].HiberTimeOnOff;
                }
                else if (this._commandProtocol == Protocol.Protocol_02)
                {
                    enabled = _portData[(int)port].ToolSettings[toolIndex].HiberTimeOnOff;
                }
            return enabled;
        }

        public override void SetPortToolHibernationDelay(Port port, GenericStationTools tool, ToolTimeHibernation delay)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            int toolIndex = GetToolIndex(tool);
            if (_portData[(int)port].ToolSettings[toolIndex].HiberTime != delay)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WriteHiberDelay(port, tool, delay);
                    _sendFrame_01.ReadHiberDelay(port, tool);
                }
                else if (_commandProtocol == Protocol.Protocol_02)
                {
                    // The cached enable flag travels with the new delay.
                    _sendFrame_02.WriteHiberDelay(port, tool, delay, _portData[(int)port].ToolSettings[toolIndex].HiberTimeOnOff);
                    _sendFrame_02.ReadHiberDelay(port, tool);
                }

                WaitQueryTransaction(SetTransaction());
            }
        }

        public override void SetPortToolHibernationDelayEnabled(Port port, GenericStationTools tool, OnOff onoff)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            int toolIndex = GetToolIndex(tool);
            if (_commandProtocol == Protocol.Protocol_01)
            {
                // This is the same test as for sleep. Enabling hibernation sets MINUTE_30.
                if (this._portData[(int)port].ToolSettings[toolIndex].HiberTimeOnOff != onoff)
                {
                    _sendFrame_01.WriteHiberDelay(port, tool, (onoff == OnOff._OFF) ? ToolTimeHibernation.NO_HIBERNATION : ToolTimeHibernation.MINUTE_30);
                    _sendFrame_01.ReadHiberDelay(port, tool);
                }
            }
            else if (this._commandProtocol == Protocol.Protocol_02)
            {
                if (_portData[(int)port].ToolSettings[toolIndex].HiberTimeOnOff != onoff)
                {
                    // The cached delay travels with the new enable flag.
                    _sendFrame_02.WriteHiberDelay(port, tool, _portData[(int)port].ToolSettings[toolIndex].HiberTime, onoff);
                    _sendFrame_02.ReadHiberDelay(port, tool);
                }
            }
            WaitQueryTransaction(SetTransaction());
        }

        public override CTemperature GetPortToolAdjustTemp(Port port, GenericStationTools tool)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);
            return new CTemperature(_portData[(int)port].ToolSettings[GetToolIndex(tool)].AdjustTemp.UTI);
        }

        public override void SetPortToolAdjustTemp(Port port, GenericStationTools tool, CTemperature temperature)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);

            // The adjustment is checked against a symmetric range of ±450.
            if (temperature.UTI > 450 | temperature.UTI < -450)
                ThrowExceptionTemperatureRange();

            if (_portData[(int)port].ToolSettings[GetToolIndex(tool)].AdjustTemp.UTI != temperature.UTI)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WriteAjustTemp(port, tool, temperature);
                    _sendFrame_01.ReadAjustTemp(port, tool);
                }
                else if (_commandProtocol == Protocol.Protocol_02)
                {
                    _sendFrame_02.WriteAjustTemp(port, tool, temperature);
                    _sendFrame_02.ReadAjustTemp(port, tool);
                }
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetPortToolProfileMode(Port port, GenericStationTools tool)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);
            return _portData[(int)port].ToolSettings[GetToolIndex(tool)].ProfileMode;
        }

        public override void SetPortProfileMode(Port port, OnOff onoff)
        {
            CheckPortRange(port, NumPorts);
            CheckFeature(_stationData.Info.Features.Profiles);

            for (int i = 0; i < _portData[(int)port].ToolSettings.Length; i++)
            {
                // Only tools whose profile mode differs are written. The wait still runs when no
                // frames were queued.
                if (_portData[(int)port].ToolSettings[i].ProfileMode != onoff && _commandProtocol == Protocol.Protocol_02)
                {
                    GenericStationTools tool = _portData[(int)port].ToolSettings[i].Tool;
                    _sendFrame_02.WriteProfileMode(port, tool, onoff);
                    _sendFrame_02.ReadProfileMode(port, tool);
                }
            }

            WaitQueryTransaction(SetTransaction());
        }

        public override void SetPortToolProfileMode(Port port, GenericStationTools tool, OnOff onoff)
        {
            CheckPortRange(port, NumPorts);
            CheckToolSupported(tool);
            CheckFeature(_stationData.Info.Features.Profiles);

            if (_portData[(int)port].ToolSettings[GetToolIndex(tool)].ProfileMode != onoff)
            {
                if (_commandProtocol == Protocol.Protocol_02)
                {
                    _sendFrame_02.WriteProfileMode(port, tool, onoff);
                    _sendFrame_02.ReadProfileMode(port, tool);
                }
                WaitQueryTransaction(SetTransaction());
            }
        }
        #endregion

        #region StationCommandsSubstation_02
        public override Domain.Station.ControlModeConnection GetControlMode()
        {
            return _stationData.Status.ControlMode;
        }

        public override void SetControlMode(Domain.Station.ControlModeConnection mode)
        {
            if (_commandProtocol == Protocol.Protocol_01)
            {
                _sendFrame_01.WriteConnectStatus(mode);
                _sendFrame_01.ReadConnectStatus();
            }
            else if (_commandProtocol == Protocol.Protocol_02)
            {
                _sendFrame_02.WriteConnectStatus(mode);
                _sendFrame_02.ReadConnectStatus();
            }

            WaitQueryTransaction(SetTransaction());
        }

        public override OnOff GetRemoteMode()
        {
            return _stationData.Status.RemoteMode;
        }

        public override void SetRemoteMode(OnOff _OnOff)
        {
            if (_stationData.Status.RemoteMode != _OnOff)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WriteRemoteMode(_OnOff);
                    _sendFrame_01.ReadRemoteMode();
                }
                else if (_commandProtocol == Protocol.Protocol_02)
                {
                    // Protocol 02 takes a RemoteMode value, so the OnOff value is cast to it.
                    _sendFrame_02.WriteRemoteMode((Domain.RemoteMode.RemoteMode)_OnOff);
                    _sendFrame_02.ReadRemoteMode();
                }
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override uint StartContinuousMode(CContinuousModeStatus continuousModeStatus)
        {
            // Every caller gets its own queue, and each queue holds five entries. The station is
            // switched on at 10 ms only when its reported speed is OFF. Later callers share the
            // stream that is already running, whatever speed they request.
            uint ret = _continuousModeQueueList.NewQueue(continuousModeStatus, new ContinuousModeQueue_SOLD(5));
            if (this._stationData.Status.ContinuousModeStatus.speed == CContinuousModeStatus.SpeedContinuousMode.OFF)
            {
                CContinuousModeStatus c = new CContinuousModeStatus();
                c.SetPortsFromCount(_portData.Length);

                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WriteContiMode(c.GetByteFromPorts(), CContinuousModeStatus.SpeedContinuousMode.T_10mS);
                    _sendFrame_01.ReadContiMode();
                }
                else if (_commandProtocol == Protocol.Protocol_02)
                {
                    _sendFrame_02.WriteContiMode(c.GetByteFromPorts(), CContinuousModeStatus.SpeedContinuousMode.T_10mS);
                    _sendFrame_02.ReadContiMode();
                }

                WaitQueryTransaction(SetTransaction());
            }
            return ret;
        }

        public override void StopContinuousMode(uint queueID)
        {
            CheckContinuousModeQueue(queueID);

            _continuousModeQueueList.DeleteQueue(queueID);
            // The station's stream is switched OFF only when the last queue is deleted. Other
            // listeners keep receiving data until then.
            if (_continuousModeQueueList.QueueCount() == 0)
            {
                CContinuousModeStatus c = new CContinuousModeStatus();
                c.SetPortsFromCount(_portData.Length);

                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WriteContiMode(c.GetByteFromPorts(), CContinuousModeStatus.SpeedContinuousMode.OFF);
                    _sendFrame_01.ReadContiMode();
                }
                else if (_commandProtocol == Protocol.Protocol_02)
                {
                    _sendFrame_02.WriteContiMode(c.GetByteFromPorts(), CContinuousModeStatus.SpeedContinuousMode.OFF);
                    _sendFrame_02.ReadContiMode();
                }

                WaitQueryTransaction(SetTransaction());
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
            if (_commandProtocol == Protocol.Protocol_01)
                _sendFrame_01.ReadResetParam();
            else if(_commandProtocol == Protocol.Protocol_02)
                _sendFrame_02.ReadResetParam();

            // Parameters are refreshed right after the reset request is queued, followed by the
            // wait for the transaction.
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

        public override StationError GetStationError()
        {
            return _stationData.Status.ErrorStation;
        }

        public override CTemperature GetStationTransformerTemp()
        {
            return new CTemperature(_stationData.Status.TempTRAFO.UTI);
        }
        public override CTemperature GetStationTransformerErrorTemp()
        {
            return new CTemperature(_stationData.Status.TempErrorTRAFO.UTI);
        }
        public override CTemperature GetStationMOSerrorTemp()
        {
            return new CTemperature(_stationData.Status.TempErrorMOS.UTI);
        }

        public override string GetStationLog()
        {
            return GetStationLog("log");
        }

        public override string GetStationErrorLog()
        {
            return GetStationLog("elg");
        }

        private string GetStationLog(string logType)
        {
            CheckFeature(_stationData.Info.Features.Log);

            // Log files are sorted by name and joined in that order into a single ASCII string.
            // With no matching files, the result is an empty string.
            byte[] temp1 = new byte[0];
            List<string> files = new List<string>();
            files.AddRange(_filesManager.ReadFilesByExtension(logType));
            files.Sort();

            for (int i = 0; i < files.Count; i++)
            {
                _filesManager.ReadFile(files[i], out byte[] temp2);
                temp1 = temp1.Combine(temp2);
            }

            return Encoding.ASCII.GetString(temp1);
        }
        #endregion

        #region StationCommandsSubstation_03
        public override GenericStationTools[] GetStationTools()
        {
            // Tools are taken from port 0 only. Each NO_TOOL entry shrinks the array by one, and
            // each tool goes to the next free place, so the result holds the tools in order.
            GenericStationTools[] tools = new GenericStationTools[_portData[0].ToolSettings.Length];
            int toolsCount = 0;
            for (int i = 0; i <= _portData[0].ToolSettings.Length - 1; i++)
            {
                if (_portData[0].ToolSettings[i].Tool != GenericStationTools.NO_TOOL)
                    tools[toolsCount++] = _portData[0].ToolSettings[i].Tool;
                else
                    Array.Resize(ref tools, tools.Length - 1);
            }
            return tools;
        }

        /// <summary>
        /// The port count is the length of _portData, which CheckPortRange uses as its upper bound.
        /// </summary>
        public override int NumPorts => _portData.Length;

        public override int NumExtTc => _externalTcData.Length;

        public override string GetStationName()
        {
            return _stationData.Settings.Name;
        }

        public override void SetStationName(string stationName)
        {
            CheckStationName(stationName);
            if (_stationData.Settings.Name != stationName)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WriteDeviceName(stationName);
                    _sendFrame_01.ReadDeviceName();
                }
                else if (_commandProtocol == Protocol.Protocol_02)
                {
                    _sendFrame_02.WriteDeviceName(stationName);
                    _sendFrame_02.ReadDeviceName();
                }
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override string UUID => _stationData.Info.UUID;

        public override void SetNewStationUUID()
        {
            // Protocol 01 gets a generated MAC-style ID, and protocol 02 gets GUIDs.
            UuidGenerator newMac = new UuidGenerator();
            if (_commandProtocol == Protocol.Protocol_01)
            {
                newMac.NewMAC();
                _sendFrame_01.WriteDeviceUID(newMac.StationData);
                _sendFrame_01.ReadDeviceUID();
            }
            else if (_commandProtocol == Protocol.Protocol_02)
            {
                newMac.NewGUIDS();
                _sendFrame_02.WriteDeviceUID(newMac.StationData);
                _sendFrame_02.ReadDeviceUID();
            }

            WaitQueryTransaction(SetTransaction());
        }

        public override string GetStationPIN()
        {
            return _stationData.Settings.PIN;
        }

        public override void SetStationPIN(string newPIN)
        {
            // PINs that are not exactly four characters long are ignored without an error.
            if (newPIN.Length == 4)
            {
                if(_stationData.Settings.PIN != newPIN)
                {
                    if (_commandProtocol == Protocol.Protocol_01)
                    {
                        _sendFrame_01.WriteDevicePIN(newPIN);
                        _sendFrame_01.ReadDevicePIN();
                    }
                    else if (_commandProtocol == Protocol.Protocol_02)
                    {
                        _sendFrame_02.WriteDevicePIN(newPIN);
                        _sendFrame_02.ReadDevicePIN();
                    }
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
            if(_stationData.Settings.PINEnabled != onoff)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WritePINEnabled(onoff);
                    _sendFrame_01.ReadPINEnabled();
                }
                else if (_commandProtocol == Protocol.Protocol_02)
                {
                    _sendFrame_02.WritePINEnabled(onoff);
                    _sendFrame_02.ReadPINEnabled();
                }
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override CTemperature GetStationMaxTemp()
        {
            return new CTemperature(_stationData.Settings.MaxTemp.UTI);
        }

        public override void SetStationMaxTemp(CTemperature temperature)
        {
            CTemperature maxTemp = Features_MaxTemp();
            CTemperature minTemp = Features_MinTemp();
            if ((temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI) && temperature.UTI != 65535)
                ThrowExceptionTemperatureRange();

            if (_stationData.Settings.MaxTemp.UTI != temperature.UTI)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    // The minimum is read back as well as the maximum, since writing one limit can
                    // change the other on the station.
                    _sendFrame_01.WriteMaxTemp(temperature);
                    _sendFrame_01.ReadMinTemp();
                    _sendFrame_01.ReadMaxTemp();
                }
                else if (_commandProtocol == Protocol.Protocol_02)
                {
                    _sendFrame_02.WriteMaxTemp(temperature);
                    _sendFrame_02.ReadMinTemp();
                    _sendFrame_02.ReadMaxTemp();
                }
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override CTemperature GetStationMinTemp()
        {
            return new CTemperature(_stationData.Settings.MinTemp.UTI);
        }

        public override void SetStationMinTemp(CTemperature temperature)
        {
            CTemperature maxTemp = Features_MaxTemp();
            CTemperature minTemp = Features_MinTemp();
            if ((temperature.UTI > maxTemp.UTI || temperature.UTI < minTemp.UTI) && temperature.UTI != 65535)
                ThrowExceptionTemperatureRange();

            if (_stationData.Settings.MinTemp.UTI != temperature.UTI)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    // Both limits are read back after the write for the same reason.
                    _sendFrame_01.WriteMinTemp(temperature);
                    _sendFrame_01.ReadMinTemp();
                    _sendFrame_01.ReadMaxTemp();
                }
                else if (_commandProtocol == Protocol.Protocol_02)
                {
                    _sendFrame_02.WriteMinTemp(temperature);
                    _sendFrame_02.ReadMinTemp();
                    _sendFrame_02.ReadMaxTemp();
                }
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override CTemperature.TemperatureUnit GetStationTempUnits()
        {
            return _stationData.Settings.Unit;
        }

        public override void SetStationTempUnits(CTemperature.TemperatureUnit units)
        {
            CheckFeature(_stationData.Info.Features.DisplaySettings);

            if (_stationData.Settings.Unit != units)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WriteTempUnit(units);
                    _sendFrame_01.ReadTempUnit();
                }
                // The wait runs even under protocol 02, where no frame is queued.
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetStationN2Mode()
        {
            return _stationData.Settings.N2Mode;
        }

        public override void SetStationN2Mode(OnOff mode)
        {
            CheckFeature(_stationData.Info.Features.DisplaySettings);

            if (_stationData.Settings.N2Mode != mode && _commandProtocol == Protocol.Protocol_01)
            {
                _sendFrame_01.WriteN2Mode(mode);
                _sendFrame_01.ReadN2Mode();
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetStationHelpText()
        {
            return _stationData.Settings.HelpText;
        }

        public override void SetStationHelpText(OnOff help)
        {
            CheckFeature(_stationData.Info.Features.DisplaySettings);

            if (_stationData.Settings.HelpText != help)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WriteHelpText(help);
                    _sendFrame_01.ReadHelpText();
                }
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override int GetStationMaxPower()
        {
            return _stationData.Settings.PowerLimit;
        }

        public override void SetStationMaxPower(int powerLimit)
        {
            // The power limit is truncated down to a multiple of ten before validation and
            // comparison; for example, 87 becomes 80 and 29 becomes 20, so 29 is rejected by the
            // minimum of 30.
            powerLimit = Convert.ToInt32(Math.Truncate(powerLimit / 10.0) * 10);
            int featuresMaxPower = Features_MaxPowerLimit();
            // A feature maximum of zero means no upper bound, so only the lower bound of 30
            // applies. The && binds tighter than ||, so the upper check runs only when the maximum
            // is non-zero.
            if (powerLimit < 30 || featuresMaxPower != 0 && powerLimit > featuresMaxPower)
                ThrowExceptionPowerRange();

            if (_stationData.Settings.PowerLimit != powerLimit)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WritePowerLimit(powerLimit);
                    _sendFrame_01.ReadPowerLimit();
                }
                else if (_commandProtocol == Protocol.Protocol_02)
                {
                    _sendFrame_02.WritePowerLimit(powerLimit);
                    _sendFrame_02.ReadPowerLimit();
                }
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override OnOff GetStationBeep()
        {
            return _stationData.Settings.Beep;
        }

        public override void SetStationBeep(OnOff beep)
        {
            CheckFeature(_stationData.Info.Features.DisplaySettings);

            if (_stationData.Settings.Beep != beep)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WriteBeep(beep);
                    _sendFrame_01.ReadBeep();
                }
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override Domain.Station.TypeOfGround GetStationTypeOfGround()
        {
            return _stationData.Settings.TypeOfGround;
        }

        public override void SetStationTypeOfGround(Domain.Station.TypeOfGround ground)
        {
            CheckFeature(_stationData.Info.Features.TypeOfGround);

            if (_stationData.Settings.TypeOfGround != ground)
            {
                if (_commandProtocol == Protocol.Protocol_02)
                {
                    _sendFrame_02.WriteTypeOfGround(ground);
                    _sendFrame_02.ReadTypeOfGround();
                }
                WaitQueryTransaction(SetTransaction());
            }
        }

        public override int GetPortToolPluggedMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContPlugMinutes;
        }

        public override int GetPortToolWorkMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContWorkMinutes;
        }

        public override int GetPortToolSleepMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContSleepMinutes;
        }

        public override int GetPortToolHibernationMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContHiberMinutes;
        }

        public override int GetPortToolIdleMinutes(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContIdleMinutes;
        }

        public override int GetPortToolSleepCycles(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContSleepCycles;
        }

        public override int GetPortToolDesolderCycles(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].Counters.ContDesoldCycles;
        }

        internal override void ResetPortToolMinutesGlobalPorts()
        {
            int[] counters = new int[4] { 0, 0, 0, 0 };

            if (_commandProtocol == Protocol.Protocol_01)
            {
                // The four zeroed counters are resized to the port count. For two ports, the frame
                // gets {0, 0}.
                Array.Resize(ref counters, NumPorts);

                _sendFrame_01.WriteHiberTime(CountersData.CounterTypes.GLOBAL_COUNTER, counters);
                _sendFrame_01.WriteSleepTime(CountersData.CounterTypes.GLOBAL_COUNTER, counters);
                _sendFrame_01.WriteWorkTime(CountersData.CounterTypes.GLOBAL_COUNTER, counters);
                _sendFrame_01.WritePlugTime(CountersData.CounterTypes.GLOBAL_COUNTER, counters);
                _sendFrame_01.WriteSleepCycles(CountersData.CounterTypes.GLOBAL_COUNTER, counters);
                _sendFrame_01.WriteDesoldCycles(CountersData.CounterTypes.GLOBAL_COUNTER, counters);

                _sendFrame_01.ReadPlugTime(CountersData.CounterTypes.GLOBAL_COUNTER);
                _sendFrame_01.ReadWorkTime(CountersData.CounterTypes.GLOBAL_COUNTER);
                _sendFrame_01.ReadSleepTime(CountersData.CounterTypes.GLOBAL_COUNTER);
                _sendFrame_01.ReadHiberTime(CountersData.CounterTypes.GLOBAL_COUNTER);
                _sendFrame_01.ReadIdleTime(CountersData.CounterTypes.GLOBAL_COUNTER);
                _sendFrame_01.ReadSleepCycles(CountersData.CounterTypes.GLOBAL_COUNTER);
                _sendFrame_01.ReadDesoldCycles(CountersData.CounterTypes.GLOBAL_COUNTER);
            }
            else if (_commandProtocol == Protocol.Protocol_02)
            {
                for (int i = 0; i < NumPorts; i++)
                {
                    // k26 has a single reset command for each port and type. k20 needs each
                    // counter zeroed one by one. Idle time is not written under k20.
                    if (_sendFrame_02 is SendFrame02_k26_SOLD)
                    {
                        ((SendFrame02_k26_SOLD)_sendFrame_02).ReadResetCounters((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER);
                        ((SendFrame02_k26_SOLD)_sendFrame_02).ReadCounter((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER);
                    }
                    else if (_sendFrame_02 is SendFrame02_k20_SOLD)
                    {
                        ((SendFrame02_k20_SOLD)_sendFrame_02).WriteHiberTime((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, 0);
                        ((SendFrame02_k20_SOLD)_sendFrame_02).WriteSleepTime((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, 0);
                        ((SendFrame02_k20_SOLD)_sendFrame_02).WriteWorkTime((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, 0);
                        ((SendFrame02_k20_SOLD)_sendFrame_02).WritePlugTime((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, 0);
                        ((SendFrame02_k20_SOLD)_sendFrame_02).WriteSleepCycles((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, 0);
                        ((SendFrame02_k20_SOLD)_sendFrame_02).WriteDesoldCycles((Port)i, CountersData.CounterTypes.GLOBAL_COUNTER, 0);
                    }
                }
            }

            WaitQueryTransaction(SetTransaction());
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

        public override int GetPortToolSleepMinutesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContSleepMinutes;
        }

        public override int GetPortToolHibernationMinutesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContHiberMinutes;
        }

        public override int GetPortToolIdleMinutesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContIdleMinutes;
        }

        public override int GetPortToolSleepCyclesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContSleepCycles;
        }

        public override int GetPortToolDesolderCyclesPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            return _portData[(int)port].PartialCounters.ContDesoldCycles;
        }

        public override void ResetStationCountersPartial(Port port)
        {
            CheckPortRange(port, NumPorts);
            if (_commandProtocol == Protocol.Protocol_01)
            {
                // The reset targets one port, but the read-back requests the partial counters
                // without naming a port.
                _sendFrame_01.WriteResetCounters(port, CountersData.CounterTypes.PARTIAL_COUNTER);

                _sendFrame_01.ReadPlugTime(CountersData.CounterTypes.PARTIAL_COUNTER);
                _sendFrame_01.ReadWorkTime(CountersData.CounterTypes.PARTIAL_COUNTER);
                _sendFrame_01.ReadSleepTime(CountersData.CounterTypes.PARTIAL_COUNTER);
                _sendFrame_01.ReadHiberTime(CountersData.CounterTypes.PARTIAL_COUNTER);
                _sendFrame_01.ReadIdleTime(CountersData.CounterTypes.PARTIAL_COUNTER);
                _sendFrame_01.ReadSleepCycles(CountersData.CounterTypes.PARTIAL_COUNTER);
                _sendFrame_01.ReadDesoldCycles(CountersData.CounterTypes.PARTIAL_COUNTER);
            }
            else if (_commandProtocol == Protocol.Protocol_02)
            {
                if (_sendFrame_02 is SendFrame02_k26_SOLD)
                {
                    ((SendFrame02_k26_SOLD)_sendFrame_02).ReadResetCounters(port, CountersData.CounterTypes.PARTIAL_COUNTER);
                    ((SendFrame02_k26_SOLD)_sendFrame_02).ReadCounter(port, CountersData.CounterTypes.PARTIAL_COUNTER);
                }
                else if (_sendFrame_02 is SendFrame02_k20_SOLD)
                {
                    ((SendFrame02_k20_SOLD)_sendFrame_02).WriteHiberTime(port, CountersData.CounterTypes.PARTIAL_COUNTER, 0);
                    ((SendFrame02_k20_SOLD)_sendFrame_02).WriteSleepTime(port, CountersData.CounterTypes.PARTIAL_COUNTER, 0);
                    ((SendFrame02_k20_SOLD)_sendFrame_02).WriteWorkTime(port, CountersData.CounterTypes.PARTIAL_COUNTER, 0);
                    ((SendFrame02_k20_SOLD)_sendFrame_02).WritePlugTime(port, CountersData.CounterTypes.PARTIAL_COUNTER, 0);
                    ((SendFrame02_k20_SOLD)_sendFrame_02).WriteSleepCycles(port, CountersData.CounterTypes.PARTIAL_COUNTER, 0);
                    ((SendFrame02_k20_SOLD)_sendFrame_02).WriteDesoldCycles(port, CountersData.CounterTypes.PARTIAL_COUNTER, 0);
                    // k20 has no idle write (the idle counter is read-only); the others are read
                    // back, so the partial counters show the reset at once.
                    var k20 = (SendFrame02_k20_SOLD)_sendFrame_02;
                    k20.ReadPlugTime(port, CountersData.CounterTypes.PARTIAL_COUNTER); k20.ReadWorkTime(port, CountersData.CounterTypes.PARTIAL_COUNTER);
                    k20.ReadSleepTime(port, CountersData.CounterTypes.PARTIAL_COUNTER); k20.ReadHiberTime(port, CountersData.CounterTypes.PARTIAL_COUNTER);
                    k20.ReadSleepCycles(port, CountersData.CounterTypes.PARTIAL_COUNTER); k20.ReadDesoldCycles(port, CountersData.CounterTypes.PARTIAL_COUNTER);
                }
            }

            WaitQueryTransaction(SetTransaction());
        }

        internal override OnOff GetQSTActivate()
        {
            return _stationData.Settings.QSTActivate;
        }

        internal override OnOff GetQSTStatus()
        {
            return _stationData.Settings.QSTStatus;
        }

        internal override void SetQSTStatus(OnOff onOff)
        {
            CheckFeature(_stationData.Info.Features.QST);
            if (_stationData.Settings.QSTStatus != onOff)
            {
                if (_commandProtocol == Protocol.Protocol_01)
                {
                    _sendFrame_01.WriteQSTStatus(onOff);
                    _sendFrame_01.ReadQSTStatus();
                    WaitQueryTransaction(SetTransaction());
                }
                else if (_commandProtocol == Protocol.Protocol_02)
                {
                    _sendFrame_02.WriteQSTStatus(onOff);
                    _sendFrame_02.ReadQSTStatus();
                    WaitQueryTransaction(SetTransaction());
                }
            }
        }

        /// <summary>
        /// The assistant getters and setters do not check the port range.
        /// </summary>
        public override OnOff GetAssistantStatus(Port port)
        {
            return _portData[(int)port].ToolStatus.AssistantStatus;
        }

        public override void SetAssistantStatus(Port port, OnOff onOff)
        {
            CheckFeature(_stationData.Info.Features.Assistant);
            // Every tool on the port is written with the new status, and the cached thresholds are
            // resent with it. The matching setters below follow the same pattern, and none of them
            // waits for the transaction.
            if (_commandProtocol == Protocol.Protocol_02)
            {
                foreach (ToolSettingsData toolSettings in _portData[(int)port].ToolSettings)
                {
                    if (toolSettings.Tool != GenericStationTools.NO_TOOL)
                    {
                        _sendFrame_02.WriteAssistantStatus(port, toolSettings.Tool, onOff, _portData[(int)port].ToolStatus.AssistantWarningThreshold, _portData[(int)port].ToolStatus.AssistantErrorThreshold);
                        _sendFrame_02.ReadAssistantStatus(port, toolSettings.Tool);
                    }
                }
            }
        }

        public override int GetAssistantWarningThreshold(Port port)
        {
            return _portData[(int)port].ToolStatus.AssistantWarningThreshold;
        }

        public override void SetAssistantWarningThreshold(Port port, int threshold)
        {
            CheckFeature(_stationData.Info.Features.Assistant);
            if (_commandProtocol == Protocol.Protocol_02)
            {
                foreach (ToolSettingsData toolSettings in _portData[(int)port].ToolSettings)
                {
                    if (toolSettings.Tool != GenericStationTools.NO_TOOL)
                    {
                        _sendFrame_02.WriteAssistantStatus(port, toolSettings.Tool, _portData[(int)port].ToolStatus.AssistantStatus, threshold, _portData[(int)port].ToolStatus.AssistantErrorThreshold);
                        _sendFrame_02.ReadAssistantStatus(port, toolSettings.Tool);
                    }
                }
            }
        }

        public override int GetAssistantErrorThreshold(Port port)
        {
            return _portData[(int)port].ToolStatus.AssistantErrorThreshold;
        }

        public override void SetAssistantErrorThreshold(Port port, int threshold)
        {
            CheckFeature(_stationData.Info.Features.Assistant);
            if (_commandProtocol == Protocol.Protocol_02)
            {
                foreach (ToolSettingsData toolSettings in _portData[(int)port].ToolSettings)
                {
                    if (toolSettings.Tool != GenericStationTools.NO_TOOL)
                    {
                        _sendFrame_02.WriteAssistantStatus(port, toolSettings.Tool, _portData[(int)port].ToolStatus.AssistantStatus, _portData[(int)port].ToolStatus.AssistantWarningThreshold, threshold);
                        _sendFrame_02.ReadAssistantStatus(port, toolSettings.Tool);
                    }
                }
            }
        }

        public override List<ReferenceSolderingData> GetReferenceSolderingList()
        {
            return _stationData.Settings.ReferenceSolderings;
        }

        public override string GetSelectedReferenceSoldering(Port port)
        {
            return _portData[(int)port].ToolStatus.SelectedReferenceSoldering;
        }

        public override void SetSelectedReferenceSoldering(Port port, string name)
        {
            CheckFeature(_stationData.Info.Features.Assistant);
        }

        public override bool SetReferenceSoldering(ReferenceSolderingData referenceSoldering)
        {
            CheckFeature(_stationData.Info.Features.Assistant);
            return false;
        }

        public override void DeleteReferenceSoldering(string name)
        {
            CheckFeature(_stationData.Info.Features.Assistant);
        }

        public override SolderingResult GetSolderingResult(Port port)
        {
            if (_stationData.Info.Features.Assistant && _commandProtocol == Protocol.Protocol_02)
            {
                // This is a realtime read, fetched fresh on every call before the cached result is
                // returned, when the station has the assistant and uses protocol 02.
                _sendFrame_02.ReadSolderingResult(port, Domain.Frames.StationFrame.Priority.Realtime);
                WaitQueryTransaction(SetTransaction(Domain.Frames.StationFrame.Priority.Realtime));
            }
            // Without the feature or under protocol 01, the last cached result is returned.
            return _portData[(int)port].ToolStatus.SolderingResult;
        }

        public override List<CProfileData> GetProfileList()
        {
            return _stationData.Settings.Profiles;
        }

        public override string GetSelectedProfile(Port port)
        {
            return _portData[(int)port].ToolStatus.SelectedProfile;
        }

        public override void SetSelectedProfile(string fileName, Port port)
        {
            CheckFeature(_stationData.Info.Features.Profiles);

            // No protocol check is made here, so this assumes protocol 02.
            _sendFrame_02.WriteSelectedFile(fileName, port);
            _sendFrame_02.ReadSelectedFile(port);
            WaitQueryTransaction(SetTransaction());
        }

        public override bool SetProfile(CProfileData profile)
        {
            CheckFeature(_stationData.Info.Features.Profiles);
            CheckProfileName(profile.Name);
            CheckProfileFormat(profile.Data);

            // This flag keeps profile sends and syncs from overlapping. A caller that arrives
            // while a transfer runs gets false or returns at once. The flag is a plain bool, not a
            // lock.
            if (_syncFilesLocked)
                return false;

            _syncFilesLocked = true;
            bool result = _filesManager.SendFile(profile.Name, profile.Data, false);

            // Each port's selected file is re-read after a send, because the station's selection
            // may have changed.
            for (int i = 0; i < _portData.Length; i++)
            {
                _sendFrame_02.ReadSelectedFile((Port)i);
                WaitQueryTransaction(SetTransaction());
            }

            _syncFilesLocked = false;
            return result;
        }

        public override void DeleteProfile(string profileName)
        {
            CheckFeature(_stationData.Info.Features.Profiles);

            for (int i = 0; i < _portData.Length; i++)
            {
                // The name comparison ignores case, so deleting a profile with another casing of a
                // selected name still throws.
                if (_portData[i].ToolStatus.SelectedProfile.Equals(profileName, StringComparison.OrdinalIgnoreCase))
                    throw new Exception("Can not delete the selected profile.");
            }

            _sendFrame_02.DeleteFile(profileName);
        }

        public override void SyncProfiles()
        {
            CheckFeature(_stationData.Info.Features.Profiles);

            if (_syncFilesLocked)
                return;

            _syncFilesLocked = true;

            List<string> fileNames = new List<string>();
            fileNames.AddRange(_filesManager.ReadFilesByExtension("jpf"));

            // The cached list is cleared before reading. Files that fail to read are left out, so
            // the list shows only the profiles that were read whole.
            _stationData.Settings.Profiles.Clear();

            for (int i = 0; i < fileNames.Count; i++)
            {
                CProfileData temp = new CProfileData()
                {
                    Name = fileNames[i]
                };

                // The file bytes are read straight into the new entry's Data field, and the entry
                // is added only on success.
                if(_filesManager.ReadFile(fileNames[i], out temp.Data))
                    _stationData.Settings.Profiles.Add(temp);
            }

            for (int i = 0; i < _portData.Length; i++)
            {
                _sendFrame_02.ReadSelectedFile((Port)i);
                WaitQueryTransaction(SetTransaction());
            }

            _syncFilesLocked = false;
        }

        public override bool SyncFinishedProfiles()
        {
            // Returns true when no profile send or sync is running.
            return !_syncFilesLocked;
        }

        internal override Domain.Station.CEthernet GetEthernetConfiguration()
        {
            return _stationData.Settings.Ethernet;
        }

        internal override void SetEthernetConfiguration(Domain.Station.CEthernet ethernetData)
        {
            CheckFeature(_stationData.Info.Features.Ethernet);

            // The addresses are compared as strings, so any difference in the text form triggers a
            // full write and read-back.
            if (_stationData.Settings.Ethernet.DHCP != ethernetData.DHCP ||
                _stationData.Settings.Ethernet.IP.ToString() != ethernetData.IP.ToString() ||
                _stationData.Settings.Ethernet.Mask.ToString() != ethernetData.Mask.ToString() ||
                _stationData.Settings.Ethernet.Gateway.ToString() != ethernetData.Gateway.ToString() ||
                _stationData.Settings.Ethernet.DNS1.ToString() != ethernetData.DNS1.ToString() ||
                _stationData.Settings.Ethernet.DNS2.ToString() != ethernetData.DNS2.ToString() ||
                _stationData.Settings.Ethernet.Port != ethernetData.Port)
            {
                if (_commandProtocol == Protocol.Protocol_02)
                {
                    _sendFrame_02.WriteEthernetConfiguration(ethernetData);
                    _sendFrame_02.ReadEthernetConfiguration();

                    WaitQueryTransaction(SetTransaction());
                }
            }
        }

        internal override Domain.Station.CRobotData GetRobotConfiguration()
        {
            return _stationData.Settings.Robot;
        }

        internal override void SetRobotConfiguration(Domain.Station.CRobotData robotData)
        {
            CheckFeature(_stationData.Info.Features.Robot);

            if (_stationData.Settings.Robot.Status != robotData.Status ||
                _stationData.Settings.Robot.Protocol != robotData.Protocol ||
                _stationData.Settings.Robot.Address != robotData.Address ||
                _stationData.Settings.Robot.Speed != robotData.Speed ||
                _stationData.Settings.Robot.DataBits != robotData.DataBits ||
                _stationData.Settings.Robot.StopBits != robotData.StopBits ||
                _stationData.Settings.Robot.Parity != robotData.Parity)
            {
                if (_commandProtocol == Protocol.Protocol_02)
                {
                    // The serial parameters are written only while the robot link is OFF on the
                    // station. The status is always written afterwards, so the configuration is
                    // applied before the link is switched on.
                    if (_stationData.Settings.Robot.Status == OnOff._OFF)
                    {
                        _sendFrame_02.WriteRobotConfiguration(robotData);
                        _sendFrame_02.ReadRobotConfiguration();
                        WaitQueryTransaction(SetTransaction());
                    }

                    _sendFrame_02.WriteRobotStatus(robotData.Status);
                    _sendFrame_02.ReadRobotStatus();
                    WaitQueryTransaction(SetTransaction());
                }
            }
        }

        public override OnOff GetRobotStatus()
        {
            return _stationData.Settings.Robot.Status;
        }

        public override List<CPeripheralData> GetPeripheralList()
        {
            return _stationData.Peripherals;
        }

        public override void SetPeripheralConfiguration(int peripheralID, CPeripheralData peripheralData)
        {
            // The check uses peripheralData.ID, while the frame is sent with peripheralID.
            if (_stationData.Peripherals.Count <= peripheralData.ID)
                ThrowExceptionPeripheralNotFound();

            if (_commandProtocol == Protocol.Protocol_02)
            {
                _sendFrame_02.WritePeripheralConfiguration(peripheralID, peripheralData);
                _sendFrame_02.ReadPeripheralConfiguration(peripheralID);
                WaitQueryTransaction(SetTransaction());
            }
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
            set
            {
                // This writes straight to the cached feature flag, which UpdateMicrosFirmware
                // checks before starting.
                _stationData.Info.Features.FirmwareUpdate = value;
            }
            get
            {
                return _stationData.Info.Features.FirmwareUpdate;
            }
        }

        /// <summary>
        /// Marks the frames queued so far as one transaction, then returns its ID for
        /// WaitQueryTransaction. Any protocol other than 01 uses the protocol 02 sender.
        /// </summary>
        public override uint SetTransaction(Domain.Frames.StationFrame.Priority priority = Domain.Frames.StationFrame.Priority.Hight)
        {
            if (_commandProtocol == Protocol.Protocol_01)
                return _sendFrame_01.MarkACK(priority);

            return _sendFrame_02.MarkACK(priority);
        }
        #endregion

        #region Events
        /// <summary>
        /// Fires StationDisconnectedEvent with the current UUID after the file sender is released.
        /// </summary>
        private void ConnectionError()
        {
            // Dispose ASAP to release resources and prevent other commandos to be sent to the device.
            if (_filesManager != null)
            {
                _filesManager.Dispose();
                _filesManager = null;
            }

            StationDisconnectedEvent?.Invoke(UUID);
        }

        private void ResetSended(byte address)
        {
            // When the station resets partway through a protocol 01 firmware update, data updating
            // stops and the update continues on a worker thread instead of the event thread.
            if (_commandProtocol == Protocol.Protocol_01 && _updateFirmware01 != null && _updateFirmware01.IsMicroUpdatingProgress())
            {
                _updateData.Dispose();
                // The link goes to the boot loader: an error of the closing frame link (a read cut
                // by the close) must not drop the station before the update has finished.
                _station_Com.ConnectionError -= ConnectionError;
                Task.Run(delegate { _updateFirmware01.ContinueUpdating(); });
            }
        }


        private void OnReceivedHandshake()
        {
            // A protocol 02 station that announces itself again (reboot, link lost) has its
            // stream off: it is switched on again for the open queues (the assistant's at least).
            if (_sendFrame_02 != null && _continuousModeQueueList.QueueCount() > 0)
            {
                CContinuousModeStatus c = new CContinuousModeStatus();
                c.SetPortsFromCount(_portData.Length);
                _sendFrame_02.WriteContiMode(c.GetByteFromPorts(), CContinuousModeStatus.SpeedContinuousMode.T_10mS);
                _sendFrame_02.ReadContiMode();
            }
            // After a handshake, CONTROL mode is written again so that it survives a reconnection.
            if (_stationData.Status.ControlMode == Domain.Station.ControlModeConnection.CONTROL)
                SetControlMode(Domain.Station.ControlModeConnection.CONTROL);
        }

        #region Microcontroller Update
        public override void UpdateMicrosFirmware(string softwareVersion, string model, byte[] firmware)
        {
            CheckFeature(_stationData.Info.Features.FirmwareUpdate);

            // "update_in_progress" is announced before any updater runs. Progress is reset so that
            // the first non-zero value is reported.
            var stationEvent = new StationEvent { StationId = UUID };
            stationEvent.Events.Add(("update_in_progress", true));
            StationMessageMonitor.GetInstance().Send(stationEvent);
            // The last progress value is reset so that a new update reports again from the start.
            _updateProgressLatValue = 0;

            if (_commandProtocol == Protocol.Protocol_01)
            {
                if (_updateFirmware01 == null)
                {
                    // The updater is created once per station. Its handlers are attached only on
                    // creation, so they are not attached again.
                    _updateFirmware01 = new CUpdateFirmware01(UUID, _sendFrame_01, _station_Com);
                    _updateFirmware01.UpdateMicroFirmwareFinished += Event_UpdateMicroFirmwareFinished;
                    _updateFirmware01.ProgressChanged += Event_UpdateProgressChanged;
                }
                // The hardware version comes from the station, while the model argument is not
                // used under protocol 01.
                _updateFirmware01.UpdateMicrosFirmware(softwareVersion, _stationData.Info.Version_Hardware, firmware);
                return;
            }

            if (_commandProtocol == Protocol.Protocol_02)
            {
                // The file-based path reuses the station's file sender. It ends like the others,
                // with "update_in_progress false" and the finished event.
                if (_stationData.Info.Features.FirmwareUpdateWithFile)
                {
                    if (_updateFirmwareFile == null)
                    {
                        // This cast, like the one below, assumes the protocol 02 receive frame
                        // derives from ReceiveFrame02_SOLD.
                        _updateFirmwareFile = new CUpdateFirmwareFile(_filesManager, (ReceiveFrame02_SOLD)_receiveFrame, _sendFrame_02);
                        _updateFirmwareFile.ProgressChanged += Event_UpdateProgressChanged;
                        _updateFirmwareFile.UpdateFinished += () => Event_UpdateMicroFirmwareFinished(UUID);
                    }
                    _updateFirmwareFile.UpdateFirmware(softwareVersion, firmware);
                    return;
                }

                if (_updateFirmware02 == null)
                {
                    // The updater is created once and reused for later updates.
                    _updateFirmware02 = new CUpdateFirmware02(UUID, (ReceiveFrame02_SOLD)_receiveFrame, _sendFrame_02);
                    _updateFirmware02.UpdateMicroFirmwareFinished += Event_UpdateMicroFirmwareFinished;
                    _updateFirmware02.ProgressChanged += Event_UpdateProgressChanged;
                }
                _updateFirmware02.UpdateMicrosFirmware(_stationNumDevice, softwareVersion, _stationData.Info.Version_Hardware, _stationData.Info.Protocol, model, firmware);
                return;
            }
        }

        private void Event_UpdateMicroFirmwareFinished(string _UUID)
        {
            // "update_in_progress false" goes out before the finished event, which drops the
            // station: MILEVIA_API passes on events of stations it holds only.
            var stationEvent = new StationEvent { StationId = _UUID };
            stationEvent.Events.Add(("update_in_progress", false));
            StationMessageMonitor.GetInstance().Send(stationEvent);

            UpdateMicroFirmwareFinishedEvent?.Invoke(_UUID);
        }

        private void Event_UpdateProgressChanged(int progress)
        {
            // Progress is capped at 100, and only changed values are published. A sequence of 40,
            // 40, 120 sends 40 and then 100.
            progress = Math.Min(progress, 100);
            if (progress != _updateProgressLatValue)
            {
                _updateProgressLatValue = progress;
                var stationEvent = new StationEvent { StationId = UUID };
                stationEvent.Events.Add(("update_in_progress_value", progress));
                StationMessageMonitor.GetInstance().Send(stationEvent);
            }
        }

        public override bool IsUpdating()
        {
            bool result = false;
            if (_commandProtocol == Protocol.Protocol_01)
            {
                if (_updateFirmware01 != null)
                {
                    result = _updateFirmware01.IsMicroUpdatingProgress();
                }
            }
            else if (_commandProtocol == Protocol.Protocol_02)
            {
                // The updater checked depends on the feature flag, which must match the flag that
                // was used when the update started.
                if (_stationData.Info.Features.FirmwareUpdateWithFile)
                {
                    if (_updateFirmwareFile != null)
                    {
                        result = _updateFirmwareFile.IsUpdating;
                    }
                }
                else
                {
                    if (_updateFirmware02 != null)
                    {
                        result = _updateFirmware02.IsUpdating;
                    }
                }
            }
            return result;
        }

        public override int GetUpdaterPogress()
        {
            int result = 0;
            if (_commandProtocol == Protocol.Protocol_01)
            {
                if (_updateFirmware01 != null)
                {
                    result = _updateFirmware01.GetUpdaterPogress();
                }
            }
            else if (_commandProtocol == Protocol.Protocol_02)
            {
                if (_stationData.Info.Features.FirmwareUpdateWithFile)
                {
                    if (_updateFirmwareFile != null)
                    {
                        result = _updateFirmwareFile.GetUpdaterPogress();
                    }
                }
                else
                {
                    if (_updateFirmware02 != null)
                    {
                        result = _updateFirmware02.GetUpdaterPogress();
                    }
                }
            }
            return result;
        }
        #endregion
        #endregion

        /// <summary>
        /// Throws EXCEPTION_INVALID_FORMAT unless the data is ASCII JSON whose _Type is
        /// "PROFILE_SOLD" and where every entry in _.Points has Temp and Time. Parse errors and a
        /// missing Points array also end in that exception.
        /// </summary>
        private void CheckProfileFormat(byte[] data)
        {
            bool valid = false;
            try
            {
                JObject temp = JObject.Parse(Encoding.ASCII.GetString(data));

                if ((string)temp["_Type"] == "PROFILE_SOLD")
                {
                    valid = true;

                    // A missing "_" or "Points" key throws inside the try block and is reported as
                    // an invalid format.
                    foreach (JObject item in temp["_"]["Points"])
                    {
                        if (item["Temp"] == null || item["Time"] == null)
                        {
                            valid = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                valid = false;
            }
            finally
            {
                // The check runs in finally, so any failure, whether it raised an exception or
                // not, ends in a single invalid-format exception.
                if (!valid)
                    throw new Exception(EXCEPTION_INVALID_FORMAT);
            }
        }
    }
}
