/*
 * Exposes station control to callers as flat methods keyed by a station UUID string, with ports,
 * tools, levels and thermocouple channels passed as further arguments. Nearly every method takes
 * the static lock, resolves the Station through the private GetStation helper backed by the
 * Program instance, forwards one call and returns the result unchanged; setters return without
 * effect when the lookup yields null. Station events flow the other way: the constructor
 * subscribes the object to the StationMessageMonitor, and OnNext filters each incoming
 * StationEvent and re-sends it through a StationEventObservable to observers added with Subscribe.
 * Search control and the FEAuto configuration calls go straight to Program without taking the
 * lock. A caller creates the object, starts a search, works with the UUIDs from GetStationList,
 * and finishes with Unsubscribe and Close.
 */
using System;
using System.Collections.Generic;
using LannoTia.Shared.App.Domain;
using LannoTia.Shared.PubSub;
using LannoTia.Stations.Application.Events;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Station;
using LannoTia.Search.Domain;
using LannoTia.Stations.Domain.TinDispenser;
using LannoTia.Stations.Application.Stations;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Features;
using LannoTia.Stations.Domain.UpdateFirmware;
using LannoTia.Stations.Domain.Assistant;
using LannoTia.Stations.Domain.Profiles;
using LannoTia.ColabStations.FumeExtractorAuto.Domain;
using LannoTia.Stations.Domain.Thermocouple;
using LannoTia.Stations.Domain.Peripherals;

namespace LannoTia
{
    /// <summary>
    /// Implements both sides of the observer pattern for StationEvent: as IObserver it receives
    /// events from the monitor, and as IObservable it hands the accepted ones to its own
    /// subscribers. No Station object is cached between calls; each public method looks its station
    /// up again by UUID, so a station the program has dropped cannot be reached through an old
    /// reference kept here.
    /// </summary>
    public class MILEVIA_API : IObservable<StationEvent>, IObserver<StationEvent>
    {
        /// <summary>
        /// Owns the station collection and the search machinery; every station lookup in this class
        /// goes through it, and Close disposes it.
        /// </summary>
        private readonly Program _program;
        /// <summary>
        /// Token returned when the constructor subscribed this object to the monitor; disposing it
        /// in Unsubscribe stops further OnNext calls from that source.
        /// </summary>
        private readonly IDisposable _unsubscriber;
        /// <summary>
        /// Outgoing side of the event flow: OnNext pushes accepted events into it and Subscribe
        /// registers external observers on it.
        /// </summary>
        private readonly StationEventObservable _stationEventObservable;
        /// <summary>
        /// The lock is static, so all MILEVIA_API instances in the process wait on each other, not
        /// only calls on the same object.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Builds the program first, then subscribes to the monitor, then creates the outgoing
        /// observable, all in the calling thread.
        /// </summary>
        public MILEVIA_API()
        {
            _program = new Program();
            // The monitor is obtained from StationMessageMonitor.GetInstance(); the IDisposable
            // returned by Subscribe is kept so Unsubscribe can end the subscription later.
            _unsubscriber = StationMessageMonitor.GetInstance().Subscribe(this);
            _stationEventObservable = new StationEventObservable();
        }

        /// <summary>
        /// Disposes only the program; the monitor subscription held in _unsubscriber stays active
        /// until Unsubscribe is called, and _lock is not taken here.
        /// </summary>
        public void Close()
        {
            _program.Dispose();
        }

        /// <summary>
        /// Counts only UUIDs whose Station reports StationState.Connected, so stations the program
        /// holds in any other state are left out. Example: the program yields three UUIDs, two
        /// report Connected and one does not, so the result is 2.
        /// </summary>
        public int GetStationCount()
        {
            lock (_lock)
            {
                int stationCount = 0;
                // Walks the UUIDs from the program in the order it yields them; GetStationList
                // applies the same Connected filter, so its array length matches this count when
                // nothing changes between the two calls.
                foreach (var stationKey in _program.GetStationsUUID())
                {
                    // GetStation takes no lock of its own, so this per-UUID lookup relies on the
                    // lock held above to keep the station set steady during the loop.
                    if (GetStation(stationKey).State == Stations.Application.Stations.Station.StationState.Connected) stationCount++;
                }
                return stationCount;
            }
        }

        /// <summary>
        /// Returns the same Connected-only set that GetStationCount counts, as a new array each
        /// call; when no station is connected the array is empty rather than null.
        /// </summary>
        public string[] GetStationList()
        {
            lock (_lock)
            {
                List<string> stationUUIDlist = new List<string>();
                foreach (var stationKey in _program.GetStationsUUID())
                {
                    // A UUID is added only when its Station is in the Connected state; stations
                    // still held by the program in other states are skipped, so StationExists can
                    // be true for a UUID absent from this list.
                    if (GetStation(stationKey).State == Stations.Application.Stations.Station.StationState.Connected) stationUUIDlist.Add(stationKey);
                }
                return stationUUIDlist.ToArray();
            }
        }

        /// <summary>
        /// Getters such as this one hand back the Station's answer as-is; no conversion, caching or
        /// default value is applied in this class.
        /// </summary>
        public OnOff GetPortEnabled(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetEnabledPort(port);
            }
        }

        /// <summary>
        /// Setters share one shape: look the station up under the lock, return early when there is
        /// none, otherwise forward the value. The caller gets no signal that a write was skipped
        /// for an unknown UUID.
        /// </summary>
        public void SetPortEnabled(string stationUUID, Port port, OnOff enabled)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                // Unknown UUID: the method returns and the Station method below is never called.
                if (station == null) return;

                station.SetEnabledPort(port, enabled);
            }
        }

        /// <summary>
        /// Reads the temperature the port's tool is set to, as opposed to GetPortActualTemp, which
        /// reads the measured value.
        /// </summary>
        public CTemperature GetPortSelectedTemp(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolSelectedTemp(port);
            }
        }

        /// <summary>
        /// Persistent variant; SetPortSelectedTempVolatile takes the same arguments but forwards to
        /// a separate Station method, SetPortToolSelectedTempVolatile.
        /// </summary>
        public void SetPortSelectedTemp(string stationUUID, Port port, CTemperature newTemp)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortToolSelectedTemp(port, newTemp);
            }
        }

        /// <summary>
        /// Same arguments and null handling as SetPortSelectedTemp; the only difference in this
        /// class is which Station method receives the value.
        /// </summary>
        public void SetPortSelectedTempVolatile(string stationUUID, Port port, CTemperature newTemp)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortToolSelectedTempVolatile(port, newTemp);
            }
        }

        /// <summary>
        /// Measured tool temperature for the port, returned as a CTemperature rather than a raw
        /// number, so units are carried by the object.
        /// </summary>
        public CTemperature GetPortActualTemp(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolActualTemp(port);
            }
        }

        /// <summary>
        /// Reads a per-port MOS temperature; the station-wide MOS error threshold is read
        /// separately through GetStationMOSerrorTemp.
        /// </summary>
        public CTemperature GetPortMOStemp(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortMOStemp(port);
            }
        }

        /// <summary>
        /// Flow is an int here and in the matching setter, unlike temperatures, which use
        /// CTemperature objects.
        /// </summary>
        public int GetPortSelectedFlow(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolSelectedFlow(port);
            }
        }

        /// <summary>
        /// Writes the selected flow for the port's tool; GetPortActualFlow reads the measured
        /// counterpart.
        /// </summary>
        public void SetPortSelectedFlow(string stationUUID, Port port, int newFlow)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortToolSelectedFlow(port, newFlow);
            }
        }

        public int GetPortActualFlow(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortActualFlow(port);
            }
        }

        /// <summary>
        /// Takes an int index iTc instead of a Port; GetExtTcCount returns the station's NumExtTc
        /// for the external thermocouple count.
        /// </summary>
        public bool GetExternalTcIsconnected(string stationUUID, int iTc)
        {
            // The lookup and the call run inside the same lock statement, so no other API call can
            // change the station set between them.
            lock (_lock)
            { return GetStation(stationUUID).GetExternalTcIsconnected(iTc); }
        }

        // External TC SELECTED TEMP

        public CTemperature GetPortSelectedExternalTemp(string stationUUID, Port port)
        {
            // Selected external temperature for the port's tool, the per-port counterpart of the
            // per-level GetPortToolExternalTempLevel.
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolSelectedExternalTemp(port);
            }
        }

        /// <summary>
        /// Writes the selected external temperature; the station-wide external limits are set
        /// through SetStationMaxExternalTemp and SetStationMinExternalTemp.
        /// </summary>
        public void SetPortSelectedExternalTemp(string stationUUID, Port port, CTemperature newTemp)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortToolSelectedExternalTemp(port, newTemp);
            }
        }

        // SELECTED POWER
        public int GetPortSelectedPower(string stationUUID, Port port)
        {
            // Selected power is an int for the port, the same type returned by GetPortActualPower.
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortSelectedPower(port);
            }
        }

        /// <summary>
        /// Power is forwarded as given; the station-level limits from SetStationMaxPower and
        /// SetStationMinPower are not checked in this class.
        /// </summary>
        public void SetPortSelectedPower(string stationUUID, Port port, int newPower)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortSelectedPower(port, newPower);
            }
        }

        // ACTUAL POWER
        public int GetPortActualPower(string stationUUID, Port port)
        {
            // Measured power for the port, read from the Station each call.
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortActualPower(port);
            }
        }

        // ACTUAL RPM SPEED
        public int GetPortSpeed_RPM(string stationUUID, Port port)
        {
            // RPM is returned as a plain int, while GetPortSpeed below returns a CSpeed object;
            // the two read different Station methods.
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortSpeed_RPM(port);
            }
        }

        // SPEED
        public CSpeed GetPortSpeed(string stationUUID, Port port)
        {
            // Returns the CSpeed setting that SetPortSpeed writes.
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortSpeed(port);
            }
        }

        /// <summary>
        /// Writes a CSpeed value for the port; unknown UUID is a no-op.
        /// </summary>
        public void SetPortSpeed(string stationUUID, Port port, CSpeed speed)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortSpeed(port, speed);
            }
        }

        // LENGTH
        public CLength GetPortLength(string stationUUID, Port port)
        {
            // Returns a CLength object, so its unit travels with the value; the station default
            // unit is read through GetStationLengthUnits.
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortLength(port);
            }
        }

        /// <summary>
        /// Writes the CLength value for the port without converting its unit here.
        /// </summary>
        public void SetPortLength(string stationUUID, Port port, CLength length)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortLength(port, length);
            }
        }

        /// <summary>
        /// Tool-specific read: the tool argument picks which tool's profile mode on the port is
        /// returned.
        /// </summary>
        public OnOff GetPortToolProfileMode(string stationUUID, Port port, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolProfileMode(port, tool);
            }
        }

        /// <summary>
        /// Port-wide write with no tool argument; SetPortToolProfileMode below targets one tool on
        /// the port instead.
        /// </summary>
        public void SetPortProfileMode(string stationUUID, Port port, OnOff onoff)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortProfileMode(port, onoff);
            }
        }

        /// <summary>
        /// Per-tool write of the profile mode; the getter above takes the same port and tool pair.
        /// </summary>
        public void SetPortToolProfileMode(string stationUUID, Port port, CStationTools.GenericStationTools tool, OnOff onoff)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortToolProfileMode(port, tool, onoff);
            }
        }

        /// <summary>
        /// Returns the tool error code for the port as a CToolError.ToolError value.
        /// </summary>
        public CToolError.ToolError GetPortError(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortError(port);
            }
        }

        /// <summary>
        /// Returns the mode the port is heading to; GetPortTimeToFutureMode gives the int time
        /// reported for reaching it.
        /// </summary>
        public ToolFutureMode GetPortFutureMode(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortFutureMode(port);
            }
        }

        /// <summary>
        /// Int time read from the Station; its unit is whatever the Station uses.
        /// </summary>
        public int GetPortTimeToFutureMode(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortTimeToFutureMode(port);
            }
        }

        /// <summary>
        /// The status getters from here to GetPortCoolingStatus each return an OnOff snapshot; only
        /// suction and heater have setters in this group.
        /// </summary>
        public OnOff GetPortStandStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortStandStatus(port);
            }
        }

        /// <summary>
        /// Sleep flag for the port; the delay and temperature that drive sleep are read per tool
        /// with GetPortToolSleepDelay and GetPortToolSleepTemp.
        /// </summary>
        public OnOff GetPortSleepStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortSleepStatus(port);
            }
        }

        /// <summary>
        /// Hibernation flag; its per-tool delay is set through SetPortToolHibernationDelay.
        /// </summary>
        public OnOff GetPortHibernationStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortHibernationStatus(port);
            }
        }

        public OnOff GetPortExtractorStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortExtractorStatus(port);
            }
        }

        public OnOff GetPortDesolderStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortDesolderStatus(port);
            }
        }

        /// <summary>
        /// Pedal state; GetPortPedalConnectedStatus below reports whether a pedal is attached,
        /// which is read separately.
        /// </summary>
        public OnOff GetPortPedalStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortPedalStatus(port);
            }
        }

        public OnOff GetPortPedalConnectedStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortPedalConnectedStatus(port);
            }
        }

        public OnOff GetPortInternalFanStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortInternalFanStatus(port);
            }
        }

        /// <summary>
        /// Zone A and zone B are read through two separate methods; GetPortActiveZones returns the
        /// combined Zone_PH setting.
        /// </summary>
        public OnOff GetPortZoneAStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortZoneAStatus(port);
            }
        }
        public OnOff GetPortZoneBStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortZoneBStatus(port);
            }
        }

        /// <summary>
        /// Requested suction, as opposed to GetPortSuctionStatus below, which reads the active
        /// state.
        /// </summary>
        public OnOff GetPortSuctionRequestedStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortSuctionRequestedStatus(port);
            }
        }
        //########## SUCTION ACTIVE
        public OnOff GetPortSuctionStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                    // The read happens inside the lock, so it does not interleave with a
                    // concurrent SetPortSuctionStatus on any instance.
                    return GetStation(stationUUID).GetPortSuctionStatus(port);
            }

        }

        /// <summary>
        /// Writes the suction OnOff for the port; the requested flag read above has no setter in
        /// this class.
        /// </summary>
        public void SetPortSuctionStatus(string stationUUID, Port port, OnOff onoff)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortSuctionStatus(port, onoff);
            }
        }

     

        /// <summary>
        /// Requested heater state; GetPortHeaterStatus reads the active state and has the matching
        /// setter.
        /// </summary>
        public OnOff GetPortHeaterRequestedStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                    return GetStation(stationUUID).GetPortHeaterRequestedStatus(port);
            }
        }


        public OnOff GetPortHeaterStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortHeaterStatus(port);
            }
        }

        /// <summary>
        /// Switches the port heater with an OnOff value; unknown UUID is a no-op.
        /// </summary>
        public void SetPortHeaterStatus(string stationUUID, Port port, OnOff onoff)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortHeaterStatus(port, onoff);
            }
        }

        /// <summary>
        /// Cooling flag, read-only in this class.
        /// </summary>
        public OnOff GetPortCoolingStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortCoolingStatus(port);
            }
        }

        /// <summary>
        /// Int time-to-stop status; GetPortTimeToStop further down reads a separate Station method.
        /// </summary>
        public int GetPortTimeToStopStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortTimeToStopStatus(port);
            }
        }

        /// <summary>
        /// Suction level for the port as a SuctionLevel value, written back with
        /// SetPortSuctionLevel.
        /// </summary>
        public SuctionLevel GetPortSuctionLevel(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortSuctionLevel(port);
            }
        }
        public void SetPortSuctionLevel(string stationUUID, Port port, SuctionLevel level)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortSuctionLevel(port, level);
            }
        }

        /// <summary>
        /// The ToolStatus_FE intake argument selects which intake's delay is read; the same
        /// selector is used by SetPortSuctionDelay, GetPortTimeToStopSuction and
        /// GetPortIntakeActivation.
        /// </summary>
        public int GetPortSuctionDelay(string stationUUID, Port port, ToolStatus_FE intake)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortSuctionDelay(port, intake);
            }
        }

        /// <summary>
        /// Delay is an int forwarded for the chosen intake; no range check is made here.
        /// </summary>
        public void SetPortSuctionDelay(string stationUUID, Port port, ToolStatus_FE intake, int delay)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortSuctionDelay(port, intake, delay);
            }
        }

        /// <summary>
        /// Remaining time for the chosen intake, read from the Station on each call.
        /// </summary>
        public int GetPortTimeToStopSuction(string stationUUID, Port port, ToolStatus_FE intake)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortTimeToStopSuction(port, intake);
            }
        }

        /// <summary>
        /// Current dispenser mode for the port; SetPortDispenserMode writes it together with an
        /// optional program number.
        /// </summary>
        public DispenserMode GetPortDispenserMode(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortDispenserMode(port);
            }
        }

        /// <summary>
        /// nbrProgram defaults to 0 and is passed on whatever the mode; whether the Station uses it
        /// for a given DispenserMode is decided there.
        /// </summary>
        public void SetPortDispenserMode(string stationUUID, Port port, DispenserMode dispenserMode, byte nbrProgram = 0)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortDispenserMode(port, dispenserMode, nbrProgram);
            }
        }

        /// <summary>
        /// Returns the step of the running program as a byte.
        /// </summary>
        public byte GetPortCurrentProgramStep(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortCurrentProgramStep(port);
            }
        }

        public OnOff GetPortFeedingState(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortFeedingState(port);
            }
        }

        /// <summary>
        /// Feeding percentage as a UInt16, alongside GetPortFeedingLength, which gives the length
        /// as a CLength.
        /// </summary>
        public UInt16 GetPortFeedingPercent(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortFeedingPercent(port);
            }
        }

        public CLength GetPortFeedingLength(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortFeedingLength(port);
            }
        }

        /// <summary>
        /// Number of stand intakes as an int, written by SetPortStandIntakes.
        /// </summary>
        public int GetPortStandIntakes(string stationUUID, Port port)
        {
            lock (_lock)
            {
                    return GetStation(stationUUID).GetPortStandIntakes(port);
            }
        }
        /// <summary>
        /// Per-port stand intakes; the station-wide work intakes are written through
        /// SetStationPortWorkIntakes instead.
        /// </summary>
        public void SetPortStandIntakes(string stationUUID, Port port, int intakes)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortStandIntakes(port, intakes);
            }
        }

        /// <summary>
        /// Activation of any intake chosen by ToolStatus_FE can be read, but only the work intake
        /// has a setter below.
        /// </summary>
        public OnOff GetPortIntakeActivation(string stationUUID, Port port, ToolStatus_FE intake)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortIntakeActivation(port, intake);
            }
        }

        /// <summary>
        /// Writes only the work intake activation; there is no intake selector argument.
        /// </summary>
        public void SetPortWorkIntakeActivation(string stationUUID, Port port, OnOff activated)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortWorkIntakeActivation(port, activated);
            }
        }

        /// <summary>
        /// Work mode is a PortWorkMode_PH value returned unchanged from the Station.
        /// </summary>
        public PortWorkMode_PH GetPortWorkMode(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortWorkMode(port);
            }
        }

        public void SetPortWorkMode(string stationUUID, Port port, PortWorkMode_PH workMode)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortWorkMode(port, workMode);
            }
        }

        /// <summary>
        /// Returns the active zones as one Zone_PH value, the same type SetPortActiveZones takes.
        /// </summary>
        public Zone_PH GetPortActiveZones(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortActiveZones(port);
            }
        }

        public void SetPortActiveZones(string stationUUID, Port port, Zone_PH zone)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortActiveZones(port, zone);
            }
        }
        /// <summary>
        /// Which pedal action activates the port, as a CPeripheralData.PedalAction.
        /// </summary>
        public CPeripheralData.PedalAction GetPortActivationPedal(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortActivationPedal(port);
            }
        }

        public void SetPortActivationPedal(string stationUUID, Port port, CPeripheralData.PedalAction activation)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortActivationPedal(port, activation);
            }
        }
        /// <summary>
        /// Pedal mode for the port, separate from the activation action above.
        /// </summary>
        public CPeripheralData.PedalMode GetPortPedalMode(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortPedalMode(port);
            }
        }

        public void SetPortPedalMode(string stationUUID, Port port, CPeripheralData.PedalMode mode)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortPedalMode(port, mode);
            }
        }

        /// <summary>
        /// Filter status as an int; ResetPortFilter below clears it through the Station.
        /// </summary>
        public int GetPortFilterStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortFilterStatus(port);
            }
        }

        /// <summary>
        /// A command with no value argument; forwards to the Station's SetPortResetFilter.
        /// </summary>
        public void ResetPortFilter(string stationUUID, Port port)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortResetFilter(port);
            }
        }

        /// <summary>
        /// Cleaner mode read and write pair for the port.
        /// </summary>
        public CleanerMode GetPortCleanerMode(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortCleanerMode(port);
            }
        }

        public void SetPortCleanerMode(string stationUUID, Port port, CleanerMode mode)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortCleanerMode(port, mode);
            }
        }

        /// <summary>
        /// Motors state, writable through SetPortMotorsState.
        /// </summary>
        public OnOff GetPortMotorsState(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortMotorsState(port);
            }
        }

        public void SetPortMotorsState(string stationUUID, Port port, OnOff onOff)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortMotorsState(port, onOff);
            }
        }

        /// <summary>
        /// Doors state is read-only here; the door open count comes from GetPortDoorOpenCycles.
        /// </summary>
        public OnOff GetPortDoorsState(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortDoorsState(port);
            }
        }

        /// <summary>
        /// Returns the tool on the port as the same GenericStationTools type taken by the per-tool
        /// methods below.
        /// </summary>
        public CStationTools.GenericStationTools GetPortToolID(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolID(port);
            }
        }

        /// <summary>
        /// Fixed temperature for one tool on the port, written with SetPortToolFixTemp.
        /// </summary>
        public CTemperature GetPortToolFixTemp(string stationUUID, Port port, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolFixTemp(port, tool);
            }
        }

        public void SetPortToolFixTemp(string stationUUID, Port port, CStationTools.GenericStationTools tool, CTemperature newTemp)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortToolFixTemp(port, tool, newTemp);
            }
        }

        /// <summary>
        /// Returns which ToolTemperatureLevels entry is selected, via the Station's
        /// GetPortToolSelectedTempLevel; GetPortToolTempLevel reads the temperature stored for a
        /// level.
        /// </summary>
        public ToolTemperatureLevels GetPortToolSelectedTempLevels(string stationUUID, Port port, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolSelectedTempLevel(port, tool);
            }
        }

        public void SetPortToolSelectedTempLevels(string stationUUID, Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortToolSelectedTempLevels(port, tool, level);
            }
        }

        /// <summary>
        /// Whether level selection as a whole is on for the tool; GetPortToolTempLevelEnabled reads
        /// the flag of one specific level.
        /// </summary>
        public OnOff GetPortToolSelectedTempLevelsEnabled(string stationUUID, Port port, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolSelectedTempLevelsEnabled(port, tool);
            }
        }

        public void SetPortToolSelectedTempLevelsEnabled(string stationUUID, Port port, CStationTools.GenericStationTools tool, OnOff onoff)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortToolSelectedTempLevelsEnabled(port, tool, onoff);
            }
        }

        /// <summary>
        /// Per-level enable flag, keyed by port, tool and level.
        /// </summary>
        public OnOff GetPortToolTempLevelEnabled(string stationUUID, Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolTempLevelEnabled(port, tool, level);
            }
        }

        public void SetPortToolTempLevelEnabled(string stationUUID, Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level, OnOff onoff)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortToolTempLevelEnabled(port, tool, level, onoff);
            }
        }

        /// <summary>
        /// Temperature stored for one level of the tool; the flow and external temperature of the
        /// same level are read by the next two getters.
        /// </summary>
        public CTemperature GetPortToolTempLevel(string stationUUID, Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolTempLevel(port, tool, level);
            }
        }

        public void SetPortToolTempLevel(string stationUUID, Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level, CTemperature newTemp)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortToolTempLevel(port, tool, level, newTemp);
            }
        }

        /// <summary>
        /// Flow stored for one level, an int like the port-level flow.
        /// </summary>
        public int GetPortToolFlowLevel(string stationUUID, Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolFlowLevel(port, tool, level);
            }
        }

        public void SetPortToolFlowLevel(string stationUUID, Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level, int newFlow)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortToolFlowLevel(port, tool, level, newFlow);
            }
        }

        /// <summary>
        /// External temperature stored for one level of the tool.
        /// </summary>
        public CTemperature GetPortToolExternalTempLevel(string stationUUID, Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolExternalTempLevel(port, tool, level);
            }
        }

        public void SetPortToolExternalTempLevel(string stationUUID, Port port, CStationTools.GenericStationTools tool, ToolTemperatureLevels level, CTemperature newTemp)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortToolExternalTempLevel(port, tool, level, newTemp);
            }
        }

        /// <summary>
        /// Writes the selected level, its enable flag and three levels with their enables in one
        /// Station call, so the whole set is applied while the lock is held once.
        /// </summary>
        public void SetPortToolLevels_SOLD(string stationUUID, Port port, CStationTools.GenericStationTools tool,
                                     OnOff selectedLevelEnabled, ToolTemperatureLevels selectedLevel,
                                     OnOff level1Enabled, CTemperature tempLevel1,
                                     OnOff level2Enabled, CTemperature tempLevel2,
                                     OnOff level3Enabled, CTemperature tempLevel3)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                // Overload of SetPortToolLevels with temperatures only; the call with flows and
                // external temperatures below resolves to another overload by its argument list.
                station.SetPortToolLevels(port, tool, selectedLevelEnabled, selectedLevel,
                                     level1Enabled, tempLevel1,
                                     level2Enabled, tempLevel2,
                                     level3Enabled, tempLevel3);
            }
        }

        /// <summary>
        /// Extends the _SOLD variant with a flow and an external temperature per level; the order
        /// is enable, temperature, flow, external temperature for each of the three levels.
        /// </summary>
        public void SetPortToolLevels_HA(string stationUUID, Port port, CStationTools.GenericStationTools tool,
            OnOff selectedLevelEnabled, ToolTemperatureLevels selectedLevel,
            OnOff level1Enabled, CTemperature tempLevel1, int flowLevel1, CTemperature tempExternalLevel1,
            OnOff level2Enabled, CTemperature tempLevel2, int flowLevel2, CTemperature tempExternalLevel2,
            OnOff level3Enabled, CTemperature tempLevel3, int flowLevel3, CTemperature tempExternalLevel3)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortToolLevels(port, tool, selectedLevelEnabled, selectedLevel,
                                     level1Enabled, tempLevel1, flowLevel1, tempExternalLevel1,
                                     level2Enabled, tempLevel2, flowLevel2, tempExternalLevel2,
                                     level3Enabled, tempLevel3, flowLevel3, tempExternalLevel3);
            }
        }
        /// <summary>
        /// Thermocouple offset per tool on the port, returned as a CTemperature.
        /// </summary>
        public CTemperature GetPortToolOffsetThermocouple(string stationUUID, Port port, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolOffsetThermocouple(port, tool);
            }
        }

        public void SetPortToolOffsetThermocouple(string stationUUID, Port port, CStationTools.GenericStationTools tool, CTemperature temperature)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortToolOffsetThermocouple(port, tool, temperature);
            }
        }
        /// <summary>
        /// Takes an int iTc rather than a Port together with the tool; the station-level
        /// GetStationExternalTCMode takes a byte channel instead.
        /// </summary>
        public ToolExternalTCMode GetPortToolExternalTCMode(string stationUUID, int iTc, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolExternalTCMode(iTc, tool);
            }
        }

        public void SetPortToolExternalTCMode(string stationUUID, int iTc, CStationTools.GenericStationTools tool, ToolExternalTCMode mode)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortToolExternalTCMode(iTc, tool, mode);
            }
        }

        /// <summary>
        /// Sleep delay as a ToolTimeSleep value; its enable flag is a separate pair of methods
        /// below.
        /// </summary>
        public ToolTimeSleep GetPortToolSleepDelay(string stationUUID, Port port, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolSleepDelay(port, tool);
            }
        }

        public void SetPortToolSleepDelay(string stationUUID, Port port, CStationTools.GenericStationTools tool, ToolTimeSleep delay)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortToolSleepDelay(port, tool, delay);
            }
        }

        /// <summary>
        /// Enable flag for the sleep delay, independent of the delay value itself.
        /// </summary>
        public OnOff GetPortToolSleepDelayEnabled(string stationUUID, Port port, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolSleepDelayEnabled(port, tool);
            }
        }

        public void SetPortToolSleepDelayEnabled(string stationUUID, Port port, CStationTools.GenericStationTools tool, OnOff onoff)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortToolSleepDelayEnabled(port, tool, onoff);
            }
        }

        public CTemperature GetPortToolSleepTemp(string stationUUID, Port port, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                // The station is kept in a local before the call; the result is the Station's
                // sleep temperature for the tool.
                Station station = GetStation(stationUUID);
                return station.GetPortToolSleepTemp(port, tool);
            }
        }

        public void SetPortToolSleepTemp(string stationUUID, Port port, CStationTools.GenericStationTools tool, CTemperature newTemp)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortToolSleepTemp(port, tool, newTemp);
            }
        }

        /// <summary>
        /// Hibernation delay as a ToolTimeHibernation value, with its own enable flag pair below.
        /// </summary>
        public ToolTimeHibernation GetPortToolHibernationDelay(string stationUUID, Port port, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolHibernationDelay(port, tool);
            }
        }

        public void SetPortToolHibernationDelay(string stationUUID, Port port, CStationTools.GenericStationTools tool, ToolTimeHibernation delay)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortToolHibernationDelay(port, tool, delay);
            }
        }
        public OnOff GetPortToolHibernationDelayEnabled(string stationUUID, Port port, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolHibernationDelayEnabled(port, tool);
            }
        }

        public void SetPortToolHibernationDelayEnabled(string stationUUID, Port port, CStationTools.GenericStationTools tool, OnOff onoff)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortToolHibernationDelayEnabled(port, tool, onoff);
            }
        }

        /// <summary>
        /// Adjust temperature per tool, read and written as a CTemperature.
        /// </summary>
        public CTemperature GetPortToolAdjustTemp(string stationUUID, Port port, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolAdjustTemp(port, tool);
            }
        }

        public void SetPortToolAdjustTemp(string stationUUID, Port port, CStationTools.GenericStationTools tool, CTemperature newTemp)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortToolAdjustTemp(port, tool, newTemp);
            }
        }
        /// <summary>
        /// Port-level time to stop; the getter returns int, while the setter below takes UInt16, so
        /// values above 65535 cannot be passed to it.
        /// </summary>
        public int GetPortTimeToStop(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortTimeToStop(port);
            }
        }

        public void SetPortTimeToStop(string stationUUID, Port port, UInt16 newValue)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                // The null-conditional call gives the same no-op on an unknown UUID as the
                // if-return pattern used elsewhere.
                station?.SetPortTimeToStop(port, newValue);
            }
        }

        /// <summary>
        /// Per-tool time to stop, an int in both getter and setter.
        /// </summary>
        public int GetPortToolTimeToStop(string stationUUID, Port port, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolTimeToStop(port, tool);
            }
        }

        public void SetPortToolTimeToStop(string stationUUID, Port port, CStationTools.GenericStationTools tool, int newValue)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                // Same null-conditional no-op as SetPortTimeToStop.
                station?.SetPortToolTimeToStop(port, tool, newValue);
            }
        }

        /// <summary>
        /// Start mode per tool as a CToolStartMode object.
        /// </summary>
        public CToolStartMode GetPortToolStartMode(string stationUUID, Port port, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetPortToolStartMode(port, tool);
            }
        }

        public void SetPortToolStartMode(string stationUUID, Port port, CStationTools.GenericStationTools tool, CToolStartMode mode)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetPortToolStartMode(port, tool, mode);
            }
        }

        /// <summary>
        /// Restores the tool's settings on the port through the Station; no value is passed.
        /// </summary>
        public void ResetPortToolSettings(string stationUUID, Port port, CStationTools.GenericStationTools tool)
        {
            lock (_lock)
            {
                GetStation(stationUUID).ResetPortToolSettings(port, tool);
            }
        }

        /// <returns>The control panel station configuration mode</returns>
        public ControlModeConnection GetControlMode(string stationUUID)
        {
            // ROBOT is derived here rather than read: when the features report Robot and the robot
            // status is _ON, ROBOT is returned whatever the station's stored mode is. Example:
            // Robot true with status _OFF falls through to the stored mode.
            lock (_lock)
            {
                if ((GetStation(stationUUID).GetStationFeatures().Robot) &&
                    (GetStation(stationUUID)?.GetRobotStatus() == OnOff._ON)) return ControlModeConnection.ROBOT;

                // Reached when the robot test fails; returns the control mode stored by the
                // Station.
                return GetStation(stationUUID).GetControlMode();
            }
        }

        public void SetControlMode(string stationUUID, ControlModeConnection mode)
        {
            lock (_lock)
            {
                // Writes are refused while a robot-capable station has any robot status other than
                // _OFF. Example: Robot true and status _ON returns here. For an unknown UUID the
                // ?. yields null, null == true is false, and the null check below returns instead.
                if ((GetStation(stationUUID)?.GetStationFeatures().Robot == true) &&
                    (GetStation(stationUUID)?.GetRobotStatus() != OnOff._OFF)) return;

                Station station = GetStation(stationUUID);
                if (station == null) return;

                // Reached only for a known station that is not robot-capable or whose robot status
                // is _OFF.
                station.SetControlMode(mode);
            }
        }

        /// <summary>
        /// Remote mode flag, separate from the ControlModeConnection value above.
        /// </summary>
        public OnOff GetRemoteMode(string stationUUID)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetRemoteMode();
            }
        }

        public void SetRemoteMode(string stationUUID, OnOff onOff)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetRemoteMode(onOff);
            }
        }

        /// <summary>
        /// Returns a queue ID; pass it to GetContinuousModeDataCount, GetContinuousModeNextData and
        /// StopContinuousMode for the same station.
        /// </summary>
        public UInt32 StartContinuousMode(string stationUUID, CContinuousModeStatus continuousModeStatus)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).StartContinuousMode(continuousModeStatus);
            }
        }

        /// <summary>
        /// Stops the queue named by queueID on that station; unknown UUID is a no-op.
        /// </summary>
        public void StopContinuousMode(string stationUUID, UInt32 queueID)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.StopContinuousMode(queueID);
            }
        }

        /// <summary>
        /// Current continuous mode status, the same type StartContinuousMode takes.
        /// </summary>
        public CContinuousModeStatus GetContinuousMode(string stationUUID)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetContinuousMode();
            }
        }

        /// <summary>
        /// Count for one queue; the lock is released after this call, so the count may differ by
        /// the time GetContinuousModeNextData is called.
        /// </summary>
        public int GetContinuousModeDataCount(string stationUUID, UInt32 queueID)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetContinuousModeDataCount(queueID);
            }
        }

        /// <summary>
        /// Returns the next data item for the queue from the Station; each call takes the lock on
        /// its own.
        /// </summary>
        public ContinuousModeData GetContinuousModeNextData(string stationUUID, UInt32 queueID)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetContinuousModeNextData(queueID);
            }
        }

        /// <summary>
        /// Membership in the program regardless of connection state; unlike GetStationList, no
        /// StationState check is made.
        /// </summary>
        public bool StationExists(string stationUUID)
        {
            lock (_lock)
            {
                bool exists = _program.ContainsStation(stationUUID);
                return exists;
            }
        }

        /// <summary>
        /// Internal access that returns the Station typed as object; the caller keeps the reference
        /// after the lock is released.
        /// </summary>
        internal object Station(String stationUUID)
        {
            lock (_lock)
            {
                return GetStation(stationUUID);
            }
        }

        /// <summary>
        /// Only the membership check runs under the lock; OnStationDisconnected is called after the
        /// lock is released, so other API calls are not held up while it runs.
        /// </summary>
        public bool ResetStation(string stationUUID)
        {
            bool exists = false;
            lock (_lock)
            {
                if (_program.ContainsStation(stationUUID)) exists = true;
            }
            if (exists)
            {
                // After removal, the disconnection event this produces still passes the OnNext
                // filter, so subscribers hear of it.
                _program.OnStationDisconnected(stationUUID);
                return true;
            }

            // False means the UUID was not held by the program at the time of the check.
            return false;
        }

        /// <summary>
        /// The station-level getters below take only the UUID and return the Station's value
        /// unchanged, each inside a single-statement lock.
        /// </summary>
        public eStationType GetStationType(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationType(); }
        }

        public string GetStationProtocol(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationProtocol(); }
        }

        public string GetStationModel(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationModel(); }
        }

        public string GetStationModelType(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationModelType(); }
        }

        public int GetStationModelVersion(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationModelVersion(); }
        }

        public string GetStationHWversion(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationHWversion(); }
        }

        public string GetStationSWversion(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationSWversion(); }
        }

        /// <summary>
        /// Reads the Station's NumPorts property rather than a method; valid Port arguments for the
        /// port methods depend on the station.
        /// </summary>
        public int GetPortCount(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).NumPorts; }
        }

        /// <summary>
        /// Reads NumExtTc, the count behind the iTc and TCchannel arguments used by the
        /// thermocouple methods.
        /// </summary>
        public int GetExtTcCount(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).NumExtTc; }
        }

        public StationError GetStationError(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationError(); }
        }

        /// <summary>
        /// Station-wide MOS error temperature, not a per-port reading like GetPortMOStemp.
        /// </summary>
        public CTemperature GetStationMOSerrorTemp(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationMOSerrorTemp(); }
        }

        public CTemperature GetStationTransformerErrorTemp(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationTransformerErrorTemp(); }
        }

        public CTemperature GetStationTransformerTemp(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationTransformerTemp(); }
        }

        /// <summary>
        /// Internal log access, returning the Station's log text.
        /// </summary>
        internal string GetStationLog(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationLog(); }
        }

        /// <summary>
        /// Internal access to the error log, separate from GetStationLog.
        /// </summary>
        internal string GetStationErrorLog(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationErrorLog(); }
        }

        /// <summary>
        /// Returns an array of the tools the station supports.
        /// </summary>
        public CStationTools.GenericStationTools[] GetStationTools(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationTools(); }
        }

        public string GetStationName(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationName(); }
        }
        /// <summary>
        /// Name is forwarded unchanged; no length or character check is made here.
        /// </summary>
        public void SetStationName(string stationUUID, string newName)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationName(newName);
            }
        }

        /// <summary>
        /// PIN text and its enable flag are separate settings; setting one does not change the
        /// other in this class.
        /// </summary>
        public string GetStationPIN(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationPIN(); }
        }

        public void SetStationPIN(string stationUUID, string newPIN)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationPIN(newPIN);
            }
        }

        public OnOff GetStationPINEnabled(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationPINEnabled(); }
        }

        public void SetStationPINEnabled(string stationUUID, OnOff onoff)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationPINEnabled(onoff);
            }
        }

        public CTemperature GetStationMaxTemp(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationMaxTemp(); }
        }
        /// <summary>
        /// Maximum and minimum temperatures are written independently; no ordering check between
        /// them happens in this class.
        /// </summary>
        public void SetStationMaxTemp(string stationUUID, CTemperature newTemp)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationMaxTemp(newTemp);
            }
        }

        public CTemperature GetStationMinTemp(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationMinTemp(); }
        }

        public void SetStationMinTemp(string stationUUID, CTemperature newTemp)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationMinTemp(newTemp);
            }
        }

        /// <summary>
        /// The external limits forward to the Station's MaxExtTemp and MinExtTemp methods.
        /// </summary>
        public CTemperature GetStationMaxExternalTemp(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationMaxExtTemp(); }
        }
        public void SetStationMaxExternalTemp(string stationUUID, CTemperature newTemp)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationMaxExtTemp(newTemp);
            }
        }

        public CTemperature GetStationMinExternalTemp(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationMinExtTemp(); }
        }

        public void SetStationMinExternalTemp(string stationUUID, CTemperature newTemp)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationMinExtTemp(newTemp);
            }
        }
        /// <summary>
        /// TCchannel is a byte here, while the tool-level TC methods take an int iTc.
        /// </summary>
        public ToolExternalTCMode GetStationExternalTCMode(string stationUUID, byte TCchannel)
        {
            lock (_lock) { return GetStation(stationUUID).GetExternalTCMode(TCchannel); }
        }

        public void SetStationExternalTCMode(string stationUUID, ToolExternalTCMode mode, byte TCchannel)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetExternalTCMode(mode, TCchannel);
            }
        }
        /// <summary>
        /// Selected temperature for one external TC channel.
        /// </summary>
        public CTemperature GetStationExternalTCSelectedTemp(string stationUUID, byte TCchannel)
        {
            lock (_lock) { return GetStation(stationUUID).GetExternalTCSelectedTemp(TCchannel); }
        }

        public void SetStationExternalTCSelectedTemp(string stationUUID, byte TCchannel, CTemperature newTemp)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetExternalTCSelectedTemp(TCchannel, newTemp);
            }
        }
        /// <summary>
        /// Warning state of the channel as a TC_Warning value.
        /// </summary>
        public TC_Warning GetStationExternalTCWarning(string stationUUID, byte TCchannel)
        {
            lock (_lock) { return GetStation(stationUUID).GetExternalTCWarning(TCchannel); }
        }
        /// <summary>
        /// Measured temperature on the channel.
        /// </summary>
        public CTemperature GetStationActualExternalTCTemp(string stationUUID, byte TCchannel)
        {
            lock (_lock) { return GetStation(stationUUID).GetActualExternalTCTemp(TCchannel); }
        }
        /// <summary>
        /// Flow limits are ints, written independently like the temperature limits.
        /// </summary>
        public int GetStationMaxFlow(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationMaxFlow(); }
        }

        public void SetStationMaxFlow(string stationUUID, int newFlow)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationMaxFlow(newFlow);
            }
        }
        public int GetStationMinFlow(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationMinFlow(); }
        }

        public void SetStationMinFlow(string stationUUID, int newFlow)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationMinFlow(newFlow);
            }
        }

        /// <summary>
        /// Temperature unit for the station, the CTemperature.TemperatureUnit enumeration.
        /// </summary>
        public CTemperature.TemperatureUnit GetStationTempUnits(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationTempUnits(); }
        }

        public void SetStationTempUnits(string stationUUID, CTemperature.TemperatureUnit newUnits)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationTempUnits(newUnits);
            }
        }

        /// <summary>
        /// Length unit for the station, used alongside the CLength values returned by port methods.
        /// </summary>
        public CLength.LengthUnit GetStationLengthUnits(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationLengthUnits(); }
        }

        public void SetStationLengthUnits(string stationUUID, CLength.LengthUnit newUnits)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationLengthUnits(newUnits);
            }
        }
        /// <summary>
        /// N2 mode flag for the station.
        /// </summary>
        public OnOff GetStationN2Mode(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationN2Mode(); }
        }

        public void SetStationN2Mode(string stationUUID, OnOff newMode)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationN2Mode(newMode);
            }
        }
        /// <summary>
        /// Help text flag as an OnOff value.
        /// </summary>
        public OnOff GetStationHelpText(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationHelpText(); }
        }
        public void SetStationHelpText(string stationUUID, OnOff newHelp)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationHelpText(newHelp);
            }
        }

        /// <summary>
        /// Power limits as ints, set independently of the per-port selected power.
        /// </summary>
        public int GetStationMaxPower(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationMaxPower(); }
        }

        public void SetStationMaxPower(string stationUUID, int powerLimit)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationMaxPower(powerLimit);
            }
        }

        public int GetStationMinPower(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationMinPower(); }
        }

        public void SetStationMinPower(string stationUUID, int powerLimit)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationMinPower(powerLimit);
            }
        }

        /// <summary>
        /// Beep flag for the station.
        /// </summary>
        public OnOff GetStationBeep(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationBeep(); }
        }

        public void SetStationBeep(string stationUUID, OnOff beep)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationBeep(beep);
            }
        }

        /// <summary>
        /// Selected program number as a byte, the same type used for nbrProgram elsewhere.
        /// </summary>
        public byte GetStationSelectedProgram(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationSelectedProgram(); }
        }

        /// <summary>
        /// Program list returned as a byte array.
        /// </summary>
        public byte[] GetStationConcatenateProgramList(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationConcatenateProgramList(); }
        }

        /// <summary>
        /// Writes the whole byte array in one call; unknown UUID is a no-op.
        /// </summary>
        public void SetStationConcatenateProgramList(string stationUUID, byte[] programList)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationConcatenateProgramList(programList);
            }
        }

        /// <summary>
        /// Reads one dispenser program by number as a CProgramDispenserData.
        /// </summary>
        public CProgramDispenserData GetStationProgram(string stationUUID, byte nbrProgram)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationProgram(nbrProgram); }
        }

        /// <summary>
        /// Stores the program under nbrProgram.
        /// </summary>
        public void SetStationProgram(string stationUUID, byte nbrProgram, CProgramDispenserData program)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetStationProgram(nbrProgram, program);
            }
        }

        /// <summary>
        /// Removes the program numbered nbrProgram from the station.
        /// </summary>
        public void DeleteStationProgram(string stationUUID, byte nbrProgram)
        {
            lock (_lock)
            {
                GetStation(stationUUID).DeleteStationProgram(nbrProgram);
            }
        }

        /// <summary>
        /// Forwards to the Station's SetDefaultStationParams; unknown UUID is a no-op.
        /// </summary>
        public void DefaultStationParameters(string stationUUID)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetDefaultStationParams();
            }
        }

        /// <summary>
        /// Continuous suction flag for the station.
        /// </summary>
        public OnOff GetStationContinuousSuction(string stationUUID)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetContinuousSuction();
            }
        }

        // OnOff value
        public void SetStationContinuousSuction(string stationUUID, OnOff suction)
        {
            // Writes continuous suction as an OnOff value; unknown UUID is a no-op.
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetContinuousSuction(suction);
            }
        }

        /// <summary>
        /// Station-wide, with no Port argument, and forwarded to the Station's SetPortWorkIntakes;
        /// SetPortStandIntakes above is the per-port counterpart.
        /// </summary>
        public void SetStationPortWorkIntakes(string stationUUID, int intakes)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetPortWorkIntakes(intakes);
            }
        }

        /// <summary>
        /// QST activation is read-only here, while QST status below has a setter.
        /// </summary>
        public OnOff GetStationQSTActivate(string stationUUID)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetQSTActivate();
            }
        }

        public OnOff GetStationQSTStatus(string stationUUID)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetQSTStatus();
            }
        }

        /// <summary>
        /// Writes the QST status, not the activation read above.
        /// </summary>
        public void SetStationQSTStatus(string stationUUID, OnOff onoff)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetQSTStatus(onoff);
            }
        }

        /// <summary>
        /// Counter reads pick the lifetime value for GLOBAL_COUNTER. Every other CounterTypes value
        /// reads the partial counter.
        /// </summary>
        public int GetPortToolPluggedMinutes(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolPluggedMinutes(port);
                return GetStation(stationUUID).GetPortToolPluggedMinutesPartial(port);
            }
        }

        /// <summary>
        /// Same GLOBAL_COUNTER split as GetPortToolPluggedMinutes; each counter from here to
        /// GetPortDoorOpenCycles pairs a Station method with its Partial twin.
        /// </summary>
        public int GetPortToolWorkMinutes(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolWorkMinutes(port);
                return GetStation(stationUUID).GetPortToolWorkMinutesPartial(port);
            }
        }

        public int GetPortToolWorkIntakeMinutes(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolWorkIntakeMinutes(port);
                return GetStation(stationUUID).GetPortToolWorkIntakeMinutesPartial(port);
            }
        }

        public int GetPortToolStandIntakeMinutes(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolStandIntakeMinutes(port);
                return GetStation(stationUUID).GetPortToolStandIntakeMinutesPartial(port);
            }
        }

        public int GetPortToolWorkPowerMinutes(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolWorkPowerMinutes(port);
                return GetStation(stationUUID).GetPortToolWorkPowerMinutesPartial(port);
            }
        }

        public int GetPortToolWorkTemperatureMinutes(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolWorkTemperatureMinutes(port);
                return GetStation(stationUUID).GetPortToolWorkTemperatureMinutesPartial(port);
            }
        }

        public int GetPortToolWorkProfileMinutes(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolWorkProfileMinutes(port);
                return GetStation(stationUUID).GetPortToolWorkProfileMinutesPartial(port);
            }
        }

        public int GetPortToolSleepMinutes(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolSleepMinutes(port);
                return GetStation(stationUUID).GetPortToolSleepMinutesPartial(port);
            }
        }

        public int GetPortToolHibernationMinutes(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolHibernationMinutes(port);
                return GetStation(stationUUID).GetPortToolHibernationMinutesPartial(port);
            }
        }

        public int GetPortToolIdleMinutes(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolIdleMinutes(port);
                return GetStation(stationUUID).GetPortToolIdleMinutesPartial(port);
            }
        }

        /// <summary>
        /// Cycle counters follow the same split as the minute counters above.
        /// </summary>
        public int GetPortToolSleepCycles(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolSleepCycles(port);
                return GetStation(stationUUID).GetPortToolSleepCyclesPartial(port);
            }
        }

        public int GetPortToolDesolderCycles(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolDesolderCycles(port);
                return GetStation(stationUUID).GetPortToolDesolderCyclesPartial(port);
            }
        }

        public int GetPortToolWorkCycles(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolWorkCycles(port);
                return GetStation(stationUUID).GetPortToolWorkCyclesPartial(port);
            }
        }

        public int GetPortToolWorkPowerCycles(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolWorkPowerCycles(port);
                return GetStation(stationUUID).GetPortToolWorkPowerCyclesPartial(port);
            }
        }

        public int GetPortToolWorkTemperatureCycles(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolWorkTemperatureCycles(port);
                return GetStation(stationUUID).GetPortToolWorkTemperatureCyclesPartial(port);
            }
        }

        public int GetPortToolWorkProfileCycles(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolWorkProfileCycles(port);
                return GetStation(stationUUID).GetPortToolWorkProfileCyclesPartial(port);
            }
        }

        public int GetPortToolSuctionCycles(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolSuctionCycles(port);
                return GetStation(stationUUID).GetPortToolSuctionCyclesPartial(port);
            }
        }

        /// <summary>
        /// Tin length is the only counter here returned as long; the rest are int.
        /// </summary>
        public long GetPortToolTinLength(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolTinLength(port);
                return GetStation(stationUUID).GetPortToolTinLengthPartial(port);
            }
        }

        public int GetPortToolCleaningContinuousModeMinutes(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolCleaningContinuousModeMinutes(port);
                return GetStation(stationUUID).GetPortToolCleaningContinuousModeMinutesPartial(port);
            }
        }

        public int GetPortToolCleaningDetectionModeMinutes(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortToolCleaningDetectionModeMinutes(port);
                return GetStation(stationUUID).GetPortToolCleaningDetectionModeMinutesPartial(port);
            }
        }

        /// <summary>
        /// Door open cycles use the same global or partial split.
        /// </summary>
        public int GetPortDoorOpenCycles(string stationUUID, Port port, CountersData.CounterTypes counterType)
        {
            lock (_lock)
            {
                if (counterType == CountersData.CounterTypes.GLOBAL_COUNTER)
                    return GetStation(stationUUID).GetPortDoorOpenCycles(port);
                return GetStation(stationUUID).GetPortDoorOpenCyclesPartial(port);
            }
        }

        /// <summary>
        /// Partial counters are reset only when the station's features report PartialCounters;
        /// otherwise the call does nothing, and the caller cannot tell the two outcomes apart.
        /// </summary>
        public void ResetPortToolStationPartialCounters(string stationUUID, Port port)
        {
            lock (_lock)

            {
                if (GetStation(stationUUID).GetStationFeatures().PartialCounters)
                {
                    GetStation(stationUUID).ResetStationCountersPartial(port);
                }
            }
        }

        /// <summary>
        /// Ethernet configuration as a CEthernet object, written back with
        /// SetEthernetConfiguration.
        /// </summary>
        public CEthernet GetEthernetConfiguration(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetEthernetConfiguration(); }
        }

        public void SetEthernetConfiguration(string stationUUID, CEthernet ethernetData)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetEthernetConfiguration(ethernetData);
            }
        }

        /// <summary>
        /// Robot configuration as CRobotData; GetControlMode reads robot status separately.
        /// </summary>
        public CRobotData GetRobotConfiguration(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetRobotConfiguration(); }
        }

        public void SetRobotConfiguration(string stationUUID, CRobotData robotData)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetRobotConfiguration(robotData);
            }
        }

        /// <summary>
        /// List of peripherals as CPeripheralData entries.
        /// </summary>
        public List<CPeripheralData> GetPeripheralList(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetPeripheralList(); }
        }

        public void SetPeripheralInfo(string stationUUID, CPeripheralData peripheralData)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                // The peripheral's own ID is passed as the key, so the Station learns from the
                // data object which peripheral to configure.
                station.SetPeripheralConfiguration(peripheralData.ID, peripheralData);
            }
        }

        /// <summary>
        /// Assistant status per port, with the setter below.
        /// </summary>
        public OnOff GetAssistantStatus(string stationUUID, Port port)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetAssistantStatus(port);
            }
        }

        public void SetAssistantStatus(string stationUUID, Port port, OnOff onoff)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;

                station.SetAssistantStatus(port, onoff);
            }
        }

        /// <summary>
        /// Warning and error thresholds are separate int settings per port.
        /// </summary>
        public int GetAssistantWarningThreshold(string stationUUID, Port port)
        {
            lock (_lock) { return GetStation(stationUUID).GetAssistantWarningThreshold(port); }
        }

        public void SetAssistantWarningThreshold(string stationUUID, Port port, int threshold)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetAssistantWarningThreshold(port, threshold);
            }
        }

        public int GetAssistantErrorThreshold(string stationUUID, Port port)
        {
            lock (_lock) { return GetStation(stationUUID).GetAssistantErrorThreshold(port); }
        }

        public void SetAssistantErrorThreshold(string stationUUID, Port port, int threshold)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetAssistantErrorThreshold(port, threshold);
            }
        }

        /// <summary>
        /// Stored reference soldering entries as a list of ReferenceSolderingData.
        /// </summary>
        public List<ReferenceSolderingData> GetReferenceSolderingList(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetReferenceSolderingList(); }
        }

        /// <summary>
        /// Selected reference for the port, identified by its name string.
        /// </summary>
        public string GetSelectedReferenceSoldering(string stationUUID, Port port)
        {
            lock (_lock) { return GetStation(stationUUID).GetSelectedReferenceSoldering(port); }
        }

        /// <summary>
        /// Selects the reference for the port by name.
        /// </summary>
        public void SetSelectedReferenceSoldering(string stationUUID, Port port, string name)
        {
            lock (_lock) { GetStation(stationUUID).SetSelectedReferenceSoldering(port, name); }
        }

        /// <summary>
        /// Returns the Station's bool result for storing the data unchanged.
        /// </summary>
        public bool SetReferenceSoldering(string stationUUID, ReferenceSolderingData data)
        {
            lock (_lock) { return GetStation(stationUUID).SetReferenceSoldering(data); }
        }

        /// <summary>
        /// Removes the reference with that name from the station.
        /// </summary>
        public void DeleteReferenceSoldering(string stationUUID, string name)
        {
            lock (_lock) { GetStation(stationUUID).DeleteReferenceSoldering(name); }
        }

        /// <summary>
        /// Soldering result for the port.
        /// </summary>
        public SolderingResult GetSolderingResult(string stationUUID, Port port)
        {
            lock (_lock) { return GetStation(stationUUID).GetSolderingResult(port); }
        }

        /// <summary>
        /// Profile list as CProfileData entries.
        /// </summary>
        public List<CProfileData> GetProfileList(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetProfileList(); }
        }

        public string GetSelectedProfile(string stationUUID, Port port)
        {
            lock (_lock) { return GetStation(stationUUID).GetSelectedProfile(port); }
        }

        /// <summary>
        /// The argument order is swapped for the Station call, which takes profileName before port.
        /// </summary>
        public void SetSelectedProfile(string stationUUID, Port port, string profileName)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SetSelectedProfile(profileName, port);
            }
        }

        /// <summary>
        /// Passes the Station's bool result for storing the profile back to the caller.
        /// </summary>
        public bool SetProfile(string stationUUID, CProfileData profile)
        {
            lock (_lock) { return GetStation(stationUUID).SetProfile(profile); }
        }

        public void DeleteProfile(string stationUUID, string profileName)
        {
            lock (_lock) { GetStation(stationUUID).DeleteProfile(profileName); }
        }

        /// <summary>
        /// Starts a profile sync; SyncFinishedProfiles is the only sync result this class exposes.
        /// </summary>
        public void SyncProfiles(string stationUUID)
        {
            lock (_lock)
            {
                Station station = GetStation(stationUUID);
                if (station == null) return;
                station.SyncProfiles();
            }
        }

        /// <summary>
        /// Bool from the Station's SyncFinishedProfiles, read under the lock on each call.
        /// </summary>
        public bool SyncFinishedProfiles(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).SyncFinishedProfiles(); }
        }

        /// <summary>
        /// Returns the CFeatures object; this class itself reads its Robot and PartialCounters
        /// fields.
        /// </summary>
        public CFeatures GetStationFeatures(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationFeatures(); }
        }

        /// <returns>Transaction ID to be queried.</returns>
        public UInt32 SetTransaction(string stationUUID)
        {
            // Transactions are queued with StationFrame.Priority.Hight; callers cannot choose
            // another priority.
            lock (_lock) { return GetStation(stationUUID).SetTransaction(StationFrame.Priority.Hight); }
        }

        /// <summary>
        /// Pass the ID returned by SetTransaction; the result is the Station's
        /// QueryEndedTransaction answer for it.
        /// </summary>
        public bool QueryTransaction(string stationUUID, UInt32 transactionID)
        {
            lock (_lock) { return GetStation(stationUUID).QueryEndedTransaction(transactionID); }
        }

        /// <summary>
        /// Search for new stations in serial ports and Ethernet/WIFI networks 
        /// </summary>
        /// <param name="searchMode">Search mode: serial ports, network or both</param>
        /// <param name="searchBootMode">true to enable stations in boot mode to be found</param>
        public void StartSearch(SearchMode searchMode = SearchMode.ALL, bool searchBootMode = false)
        {
            // Search calls run without _lock, so they proceed even while another thread holds it
            // for station calls.
            _program.StartSearch(searchMode, searchBootMode);
        }

        /// <summary>
        /// Stop searching for new stations 
        /// </summary>
        public void StopSearch(SearchMode searchMode)
        {
            // Stops the search for the given mode.
            _program.StopSearch(searchMode);
        }

        public bool IsSearching(SearchMode searchMode)
        {
            // Reports whether the program is searching in the given mode, also without the lock.
            return _program.IsSearching(searchMode);
        }

        /// <summary>
        /// Connection type as a string.
        /// </summary>
        public string GetStationConnectionType(string stationUUID)
        {
            lock (_lock) { return GetStation(stationUUID).GetStationConnectionType(); }
        }

        /// <summary>
        /// Walks the list in order under one lock; entries whose UUID the program does not hold, or
        /// whose station already reports IsUpdating, are skipped without notice. Example: one
        /// unknown and one idle station start only the idle station's update.
        /// </summary>
        public void UpdateStations(List<UpdateStationData> stationsToUpdate)
        {
            lock (_lock)
            {
                foreach (UpdateStationData station in stationsToUpdate)
                {
                    if (_program.ContainsStation(station.StationUUID))
                    {
                        if (!GetStation(station.StationUUID).IsUpdating())
                            GetStation(station.StationUUID).UpdateMicrosFirmware(station.SoftwareVersion, station.Model, station.Firmware);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for an unknown UUID instead of looking the station up; the return after
        /// the lock covers that case.
        /// </summary>
        public bool IsUpdating(string stationUUID)
        {
            lock (_lock)
            {
                if (_program.ContainsStation(stationUUID))
                    return GetStation(stationUUID).IsUpdating();
            }

            return false;
        }

        /// <summary>
        /// Progress value as an int from the Station.
        /// </summary>
        public int GetUpdaterPogress(string stationUUID)
        {
            lock (_lock)
            {
                return GetStation(stationUUID).GetUpdaterPogress();
            }
        }

        /// <summary>
        /// The FEAuto configuration calls go to the program rather than a Station and take no lock.
        /// </summary>
        public List<FEAutoWorkingConfiguration> GetFEAutoWorkingConfigurationList(string i)
        {
            return _program.GetFEAutoWorkingConfigurationList();
        }

        /// <summary>
        /// Stores the configuration through the program.
        /// </summary>
        public void SetFEAutoWorkingConfiguration(string i, FEAutoWorkingConfiguration configuration)
        {
            _program.SetFEAutoWorkingConfiguration(configuration);
        }

        /// <summary>
        /// Removes the given configuration through the program.
        /// </summary>
        public void DeleteFEAutoWorkingConfiguration(string i, FEAutoWorkingConfiguration configuration)
        {
            _program.DeleteFEAutoWorkingConfiguration(configuration);
        }

        /// <summary>
        /// Private lookup with no lock of its own; each caller in this class holds _lock while
        /// using it, and the setters treat a null result as an unknown UUID.
        /// </summary>
        private Station GetStation(String stationUUID)
        {
            return _program.GetStation(stationUUID);
        }

        /// <summary>
        /// Observers added here receive only the events that pass OnNext's filter; the returned
        /// IDisposable removes them.
        /// </summary>
        public IDisposable Subscribe(IObserver<StationEvent> observer)
        {
            return _stationEventObservable.Subscribe(observer);
        }

        /// <summary>
        /// Ends the monitor subscription; after it, OnNext gets no more events, so this class's own
        /// subscribers stop receiving any, though they stay registered.
        /// </summary>
        public virtual void Unsubscribe()
        {
            _unsubscriber.Dispose();
        }

        /// <summary>
        /// Completion from the monitor is ignored and not passed on to this class's subscribers.
        /// </summary>
        public virtual void OnCompleted()
        {
        }

        /// <summary>
        /// Errors from the monitor are ignored and not passed on either.
        /// </summary>
        public virtual void OnError(Exception error)
        {
        }

        /// <summary>
        /// Called from the monitor, possibly on another thread, without the lock. Events for
        /// stations the program does not hold are dropped here, except the "disconnection" that
        /// the program sends once it has removed the station.
        /// </summary>
        public virtual void OnNext(StationEvent stationEvent)
        {
            // A topic match on any one item in Events is enough, and the whole StationEvent, with
            // all its items, is then sent. ContainsStation is called here without taking _lock.
            if (_program.ContainsStation(stationEvent.StationId) || stationEvent.Events.Exists(m => m.topic == "disconnection"))
            {
                // Forwards the event unchanged to every observer registered through Subscribe.
                _stationEventObservable.Send(stationEvent);
            }
        }
    }
}
