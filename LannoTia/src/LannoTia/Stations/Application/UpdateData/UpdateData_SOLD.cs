/*
 * Queues read requests that refresh the station's data, with a frame priority for each group. Port
 * info, selected temperatures and peripheral status use AboveNormal. Port status, station status
 * and peripheral configuration use Normal. Station and tool parameters and versions use
 * BelowNormal, and counters use Low. Methods that branch on _CommandProtocol send through
 * SendFrame01_SOLD for Protocol_01 or SendFrame02_SOLD for Protocol_02, and queue nothing for any
 * other value. Optional reads depend on the flags in _stationData.Info.Features. The constructor
 * stores the senders and shared data, then starts the inherited UpdateDataProcess.
 */
using LannoTia.Stations.Application.Frames.Send;
using LannoTia.Stations.Application.Stations;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using System.Threading.Tasks;
using static LannoTia.Stations.Domain.Ports.CountersData;

namespace LannoTia.Stations.Application.UpdateData
{ 
internal class UpdateData_SOLD : DataUpdater
{

    /// <summary>
    /// Both senders are stored, but each method uses only the one that matches _CommandProtocol.
    /// </summary>
    private readonly SendFrame01_SOLD _sendFrame_01;
    private readonly SendFrame02_SOLD _sendFrame_02;

    /// <summary>
    /// Set once in the constructor and tested by most methods; a value other than Protocol_01 or
    /// Protocol_02 makes those methods queue nothing.
    /// </summary>
    protected Station.Protocol _CommandProtocol;

    public UpdateData_SOLD(StationCom station_Com, SendFrame01_SOLD sendFrame_01, SendFrame02_SOLD sendFrame_02, 
        Station.Protocol commandProtocol, StationData stationData, PortData[] portData)
    {
        _sendFrame_01 = sendFrame_01;
        _sendFrame_02 = sendFrame_02;

        _CommandProtocol = commandProtocol;

        // These inherited fields are assigned before the background task is started below, so they
        // are in place when it begins.
        _stationData = stationData;
        _portData = portData;

        // Stored for the inherited code; no method in this class uses it directly.
        _station_Com = station_Com;
            
        // The update loop runs on a thread of its own (it never ends, so it would hold a pool
        // thread and starve the link's callbacks) and the constructor does not wait for it. Its
        // returned task is discarded, so an exception thrown inside it is never observed here.
        _ = Task.Factory.StartNew(UpdateDataProcess, TaskCreationOptions.LongRunning);
    }

    //--------------------------------------------------------------------
    // UPDATERS: HIGH PRIORITY VARIABLES
    //--------------------------------------------------------------------
    public override  void UpdatePortInfo()
    {
        // Index i is cast to Port, so entry i of _portData stands for port i; with three entries,
        // ports 0, 1 and 2 are read in that order.
        for (int i = 0; i < _portData.Length; i++)
        {
            if (_CommandProtocol == Station.Protocol.Protocol_01)
            {
                _sendFrame_01.ReadInfoPort((Port)i, StationFrame.Priority.AboveNormal);
            }
            else if (_CommandProtocol == Station.Protocol.Protocol_02)
            {
                _sendFrame_02.ReadInfoPort((Port)i, StationFrame.Priority.AboveNormal);
                // Protocol_02 also reads each port's delay time; Protocol_01 reads the port info
                // alone.
                _sendFrame_02.ReadDelayTime((Port)i, StationFrame.Priority.AboveNormal);
            }
        }
    }

    //--------------------------------------------------------------------
    public override void  UpdatePortStatus()
    {
        for (int i = 0; i < _portData.Length; i++)
        {
            // For each port, the MOS temperature is read on either protocol. The lock read needs
            // QST, and the selected-file read exists only on Protocol_02 and needs Profiles.
            if (_CommandProtocol == Station.Protocol.Protocol_01)
            {
                _sendFrame_01.ReadMOSTemp((Port)i, StationFrame.Priority.Normal);
                if (_stationData.Info.Features.QST)
                {
                    _sendFrame_01.ReadLockPort((Port)i, StationFrame.Priority.Normal);
                }
            }
            else if (_CommandProtocol == Station.Protocol.Protocol_02)
            {
                _sendFrame_02.ReadMOSTemp((Port)i, StationFrame.Priority.Normal);
                if (_stationData.Info.Features.QST)
                {
                    _sendFrame_02.ReadLockPort((Port)i, StationFrame.Priority.Normal);
                }
                if (_stationData.Info.Features.Profiles)
                {
                    _sendFrame_02.ReadSelectedFile((Port)i, StationFrame.Priority.Normal);
                }
            }
        }
    }

    //--------------------------------------------------------------------
    public override void UpdateAllSelectedTemperature()
    {            
        // Here the protocol is tested once before the loop; this gives the same reads as a
        // per-port test, since _CommandProtocol is not changed after construction.
        if (_CommandProtocol == Station.Protocol.Protocol_01)
        {
            for (int i = 0; i < _portData.Length; i++)
            {
                _sendFrame_01.ReadSelectTemp((Port)i, StationFrame.Priority.AboveNormal);
            }
        }
        else if(_CommandProtocol == Station.Protocol.Protocol_02)
        {
            for (int i = 0; i < _portData.Length; i++)
            {
                _sendFrame_02.ReadSelectTemp((Port)i, StationFrame.Priority.AboveNormal);
            }
        }
    }

    //--------------------------------------------------------------------
    // UPDATERS: NORMAL PRIORITY VARIABLES
    //--------------------------------------------------------------------
    public override void  UpdateStationStatus()
    {
        // Station-wide reads, queued once per call rather than once per port; the robot status
        // read exists only on Protocol_02 and needs Robot.
        if (_CommandProtocol == Station.Protocol.Protocol_01)
        {
            _sendFrame_01.ReadStationError(StationFrame.Priority.Normal);
            _sendFrame_01.ReadTrafoTemp(StationFrame.Priority.Normal);
            if (_stationData.Info.Features.QST)
            {
                _sendFrame_01.ReadQSTActivate(StationFrame.Priority.Normal);
                _sendFrame_01.ReadQSTStatus(StationFrame.Priority.Normal);
            }
        }
        else if (_CommandProtocol == Station.Protocol.Protocol_02)
        {
            _sendFrame_02.ReadStationError(StationFrame.Priority.Normal);
            _sendFrame_02.ReadTrafoTemp(StationFrame.Priority.Normal);
            if (_stationData.Info.Features.QST)
            {
                _sendFrame_02.ReadQSTActivate(StationFrame.Priority.Normal);
                _sendFrame_02.ReadQSTStatus(StationFrame.Priority.Normal);
            }
            if (_stationData.Info.Features.Robot)
            {
                _sendFrame_02.ReadRobotStatus(StationFrame.Priority.Normal);
            }
        }
    }

    //--------------------------------------------------------------------
    // UPDATERS: BELOW NORMAL PRIORITY VARIABLES
    //--------------------------------------------------------------------
    public override void  UpdateStationParam()
    {
        // The Protocol_01 set adds temperature unit, N2 mode, help text, beep and the trafo and
        // MOS error temperatures. Protocol_02 instead adds Ethernet and robot configuration when
        // those features are on.
        if (_CommandProtocol == Station.Protocol.Protocol_01)
        {           
            _sendFrame_01.ReadDeviceUID(StationFrame.Priority.BelowNormal);
            _sendFrame_01.ReadTempUnit(StationFrame.Priority.BelowNormal);
            _sendFrame_01.ReadN2Mode(StationFrame.Priority.BelowNormal);
            _sendFrame_01.ReadHelpText(StationFrame.Priority.BelowNormal);
            _sendFrame_01.ReadPowerLimit(StationFrame.Priority.BelowNormal);
            _sendFrame_01.ReadBeep(StationFrame.Priority.BelowNormal);
            _sendFrame_01.ReadTempErrorTrafo(StationFrame.Priority.BelowNormal);
            _sendFrame_01.ReadTempErrorMOS(StationFrame.Priority.BelowNormal);
            _sendFrame_01.ReadDeviceName(StationFrame.Priority.BelowNormal);
            _sendFrame_01.ReadDevicePIN(StationFrame.Priority.BelowNormal);
            _sendFrame_01.ReadPINEnabled(StationFrame.Priority.BelowNormal);
            _sendFrame_01.ReadMaxTemp(StationFrame.Priority.BelowNormal);
            _sendFrame_01.ReadMinTemp(StationFrame.Priority.BelowNormal);
            _sendFrame_01.ReadConnectStatus(StationFrame.Priority.BelowNormal);
        }
        else if (_CommandProtocol == Station.Protocol.Protocol_02)
        {
            _sendFrame_02.ReadDeviceUID(StationFrame.Priority.BelowNormal);
            _sendFrame_02.ReadDeviceName(StationFrame.Priority.BelowNormal);
            _sendFrame_02.ReadDevicePIN(StationFrame.Priority.BelowNormal);
            _sendFrame_02.ReadPINEnabled(StationFrame.Priority.BelowNormal);
            _sendFrame_02.ReadMaxTemp(StationFrame.Priority.BelowNormal);
            _sendFrame_02.ReadMinTemp(StationFrame.Priority.BelowNormal);
            _sendFrame_02.ReadPowerLimit(StationFrame.Priority.BelowNormal);
            _sendFrame_02.ReadConnectStatus(StationFrame.Priority.BelowNormal);
            if (_stationData.Info.Features.Ethernet)
            {
                _sendFrame_02.ReadEthernetConfiguration(StationFrame.Priority.BelowNormal);
            }
            if (_stationData.Info.Features.Robot)
            {
                 _sendFrame_02.ReadRobotConfiguration(StationFrame.Priority.BelowNormal);
            }

        }
    }

    //--------------------------------------------------------------------
    public override void  UpdateProfiles()
    {
        // No frames are queued here: when Profiles is on, SyncProfilesEvent is raised for its
        // subscriber to act on, and with no subscriber nothing happens.
        if (_stationData.Info.Features.Profiles)
        {
            SyncProfilesEvent?.Invoke();
        }
    }

    //--------------------------------------------------------------------
    public override void  UpdateAllToolParam()
    {
        // Hands each port to UpdateToolParam; these indices always pass its range check.
        for (int i = 0; i < _portData.Length; i++)
        {
            UpdateToolParam(i);
        }
    }
    public override void UpdateToolParam(int i)
    {
        // An index outside the port array returns without queuing anything; with two ports, i = 2
        // or i = -1 is ignored.
        if (i >= _portData.Length || i < 0)
        {
            return;
        }

        if (_CommandProtocol == Station.Protocol.Protocol_01)
        {            
            foreach (ToolSettingsData toolData in _portData[i].ToolSettings)
            {
                // Tool settings whose Tool converts to byte 0 are skipped, so no reads are queued
                // for those entries.
                if ((byte)toolData.Tool != 0)
                {
                    // Protocol_01 reads the fixed temperature and each of the three level
                    // temperatures separately. The Protocol_02 branch below has a single
                    // ReadLevelsTemps call and no fixed-temperature read.
                    _sendFrame_01.ReadFixTemp((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame_01.ReadLevelTemp1((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame_01.ReadLevelTemp2((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame_01.ReadLevelTemp3((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame_01.ReadSelectLevelTemp((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame_01.ReadSleepDelay((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame_01.ReadSleepTemp((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame_01.ReadHiberDelay((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame_01.ReadAjustTemp((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    // The thermocouple offset read exists only on Protocol_01 and needs
                    // OffsetThermocouple.
                    if (_stationData.Info.Features.OffsetThermocouple)
                    {
                        _sendFrame_01.ReadOffsetThermocouple((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    }
                }
            }
        }
        else if (_CommandProtocol == Station.Protocol.Protocol_02)
        {            
            foreach (ToolSettingsData toolData in _portData[i].ToolSettings)
            {
                if ((byte)toolData.Tool != 0)
                {
                    _sendFrame_02.ReadLevelsTemps((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame_02.ReadSleepDelay((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame_02.ReadSleepTemp((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame_02.ReadHiberDelay((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    _sendFrame_02.ReadAjustTemp((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    // The assistant and profile-mode reads exist only on Protocol_02, each behind
                    // its own feature flag.
                    if (_stationData.Info.Features.Assistant)
                    {
                        _sendFrame_02.ReadAssistantStatus((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    }
                    if (_stationData.Info.Features.Profiles)
                    {
                        _sendFrame_02.ReadProfileMode((Port)i, toolData.Tool, StationFrame.Priority.BelowNormal);
                    }
                }
            }
        }
    }

    //--------------------------------------------------------------------
    public override void  UpdateAllPeripheralStatus()
    {
        // Peripheral reads exist only on Protocol_02; on Protocol_01 the loop still runs but
        // queues nothing. The count comes from the peripherals list already held in _stationData,
        // so an empty list queues no reads.
        if (_stationData.Info.Features.Peripherals)
        {
            for (int i = 0; i < _stationData.Peripherals.Count; i++)
            {
                if (_CommandProtocol == Station.Protocol.Protocol_02)
                {
                    // Peripherals are addressed by their list index, not by a Port value.
                    _sendFrame_02.ReadPeripheralStatus(i, StationFrame.Priority.AboveNormal);
                }
            }
        }
    }

    //--------------------------------------------------------------------
    public override void  UpdateAllPeripheralConfiguration()
    {
        if (_stationData.Info.Features.Peripherals)
        {
            if (_CommandProtocol == Station.Protocol.Protocol_02)
            {
                // The count read is queued first, but the loop below uses the Peripherals count
                // that _stationData holds at the time of this call.
                _sendFrame_02.ReadPeripheralCount(StationFrame.Priority.Normal);
            }

            for (int i = 0; i < _stationData.Peripherals.Count; i++)
            {
                if (_CommandProtocol == Station.Protocol.Protocol_02)
                {
                    _sendFrame_02.ReadPeripheralConfiguration(i, StationFrame.Priority.Normal);
                }
            }
        }
    }

    //--------------------------------------------------------------------
    // UPDATERS: LOW PRIORITY VARIABLES
    //--------------------------------------------------------------------
    public override void  UpdateMicros()
    {
        if (_CommandProtocol == Station.Protocol.Protocol_01)
        {
            // On Protocol_01 the versions are read only until IsDataInitialized becomes true,
            // while Protocol_02 queues its two version reads on every call.
            if (!IsDataInitialized)
            {
                _sendFrame_01.ReadDeviceVersions(StationFrame.Priority.BelowNormal);
            }
        }
        else if (_CommandProtocol == Station.Protocol.Protocol_02)
        {
            _sendFrame_02.ReadDeviceVersions(127, StationFrame.Priority.BelowNormal, true);
            _sendFrame_02.ReadDeviceVersions(0, StationFrame.Priority.BelowNormal, false);
        }
    }

    //--------------------------------------------------------------------
    public override void UpdateCounters()
    {
        // Protocol_01 counters are station-wide and take no port argument; Protocol_02 reads them
        // for each port.
        if (_CommandProtocol == Station.Protocol.Protocol_01)
        {
            _sendFrame_01.ReadPlugTime(CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
            _sendFrame_01.ReadWorkTime(CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
            _sendFrame_01.ReadSleepTime(CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
            _sendFrame_01.ReadHiberTime(CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
            _sendFrame_01.ReadIdleTime(CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
            _sendFrame_01.ReadSleepCycles(CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
            _sendFrame_01.ReadDesoldCycles(CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
            // Partial counters are read only when the station has PartialCounters; otherwise only
            // the seven global reads are queued.
            if (_stationData.Info.Features.PartialCounters)
            {
                _sendFrame_01.ReadPlugTime(CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                _sendFrame_01.ReadWorkTime(CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                _sendFrame_01.ReadSleepTime(CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                _sendFrame_01.ReadHiberTime(CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                _sendFrame_01.ReadIdleTime(CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                _sendFrame_01.ReadSleepCycles(CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                _sendFrame_01.ReadDesoldCycles(CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
            }
        }
        else if (_CommandProtocol == Station.Protocol.Protocol_02)
        {
            for (int i = 0; i < _portData.Length; i++)
            {
                // The concrete sender type picks the form. A k26 sender queues one ReadCounter
                // call per port and counter type, a k20 sender needs seven separate reads, and any
                // other Protocol_02 sender queues no counter reads. With two ports and
                // PartialCounters on, k26 queues 4 reads and k20 queues 28.
                if (_sendFrame_02 is SendFrame02_k26_SOLD frame_k26)
                {
                    frame_k26.ReadCounter((Port)i, CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
                }
                else if (_sendFrame_02 is SendFrame02_k20_SOLD frame_k20)
                {
                    frame_k20.ReadPlugTime((Port)i, CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
                    frame_k20.ReadWorkTime((Port)i, CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
                    frame_k20.ReadSleepTime((Port)i, CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
                    frame_k20.ReadHiberTime((Port)i, CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
                    frame_k20.ReadIdleTime((Port)i, CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
                    frame_k20.ReadSleepCycles((Port)i, CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
                    frame_k20.ReadDesoldCycles((Port)i, CounterTypes.GLOBAL_COUNTER, StationFrame.Priority.Low);
                }
                // Partial counters are queued after the global ones for the same port, and only
                // when PartialCounters is on.
                if (_stationData.Info.Features.PartialCounters)
                {
                    if (_sendFrame_02 is SendFrame02_k26_SOLD partialFrame_k26)
                    {
                        partialFrame_k26.ReadCounter((Port)i, CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                    }
                    else if (_sendFrame_02 is SendFrame02_k20_SOLD frame_k20)
                    {
                        frame_k20.ReadPlugTime((Port)i, CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                        frame_k20.ReadWorkTime((Port)i, CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                        frame_k20.ReadSleepTime((Port)i, CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                        frame_k20.ReadHiberTime((Port)i, CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                        frame_k20.ReadIdleTime((Port)i, CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                        frame_k20.ReadSleepCycles((Port)i, CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                        frame_k20.ReadDesoldCycles((Port)i, CounterTypes.PARTIAL_COUNTER, StationFrame.Priority.Low);
                    }
                }
            }
        }
    }
}
}
