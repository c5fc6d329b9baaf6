/*
 * Decodes per-port usage counters that a k20 station sends one counter per frame. Each recognised
 * command byte selects one total or partial counter. The first four bytes of a five-byte payload
 * are read as a signed 32-bit integer and stored in that port's PortData, and a StationEvent
 * naming the counter is passed to SetValueFromStation.SetValueAndNotify. The even codes 0xC0 to
 * 0xCC address the Counters totals, and 0xD0 to 0xDC address the PartialCounters set in the same
 * field order. A frame with any other command or payload length changes nothing.
 */
using LannoTia.Stations.Application.ContinuousMode;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Thermocouple;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using System;

namespace LannoTia.Stations.Application.Frames.Receive
{
    /// <summary>
    /// Specialisation of ReceiveFrame02_SOLD for the k20 variant; it declares no state of its own
    /// and supplies only the per-frame counter decoding.
    /// </summary>
    internal class ReceiveFrame02_k20_SOLD : ReceiveFrame02_SOLD
    {
        /// <summary>
        /// Forwards every argument unchanged to the base class, so the _stationData and _portData
        /// used below are the objects the base was given.
        /// </summary>
        internal ReceiveFrame02_k20_SOLD(StationData stationData,
                                         ExternalTC[] externalTcData,
                                         PortData[] portData,
                                         ContinuousModeQueues traceList,
                                         StationCom station_Com,
                                         byte stationNumDevice) : base(stationData,
                                                                          externalTcData,
                                                                          portData,
                                                                          traceList,
                                                                          station_Com,
                                                                          stationNumDevice)
        {
        }

        /// <summary>
        /// Dispatches on the command byte through a chain of ifs, each ending in return, so at most
        /// one counter is updated per call; port is used directly as an index into _portData and
        /// must be in range, or the array access throws.
        /// </summary>
        protected override void ProcessMessageProtocolSpecific(uint numstream,
                                                               byte[] datos,
                                                               byte command,
                                                               byte origen,
                                                               int port,
                                                               int tool)
        {

            #region k20 specific counters

            // Total plug-time counter; every branch below repeats the same steps: length check,
            // event creation, decode, event entry, store and notify.
            if (command == 0xC0)                                        //plug minutes counters
            {
                // Exactly five bytes are required: four for the Int32 at offset 0 plus one byte
                // this method never reads; a payload of any other length is dropped silently and
                // the stored counter keeps its old value.
                if (datos.Length != 5) { return; }

                // A fresh event for each frame, tagged with the station's UUID and the addressed
                // port, so listeners can tell which port's counter changed.
                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                // BitConverter reads in the host's byte order; on a little-endian host the bytes
                // 3C 00 00 00 give 60, and a top byte of 0x80 or more yields a negative value
                // because the counter is decoded as signed.
                int data = BitConverter.ToInt32(datos, 0);

                // The key string is what listeners receive, and it must stay in step with the
                // field passed on the next line.
                ste.Events.Add(("counters_plug_minutes", data));

                // The counter field is passed by ref so the helper can assign the port's stored
                // value directly instead of returning it.
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].Counters.ContPlugMinutes, data, ste);

                // Returning here ends processing, since no later code applies to this frame.
                return;
            }

            // Total work-time counter, with the same payload layout as 0xC0.
            if (command == 0xC2)                                          //work minutes counters
            {
                if (datos.Length != 5) { return; }

                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                int data = BitConverter.ToInt32(datos, 0);

                ste.Events.Add(("counters_work_minutes", data));

                SetValueFromStation.SetValueAndNotify(ref this._portData[port].Counters.ContWorkMinutes, data, ste);

                return;
            }

            // Total sleep-time counter.
            if (command == 0xC4)                                          //sleep minutes counters
            {
                if (datos.Length != 5) { return; }

                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                int data = BitConverter.ToInt32(datos, 0);

                ste.Events.Add(("counters_sleep_minutes", data));

                SetValueFromStation.SetValueAndNotify(ref this._portData[port].Counters.ContSleepMinutes, data, ste);

                return;
            }

            // Total hibernation-time counter.
            if (command == 0xC6)                                          //hiber minutes counters
            {
                if (datos.Length != 5) { return; }

                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                int data = BitConverter.ToInt32(datos, 0);

                ste.Events.Add(("counters_hiber_minutes", data));

                SetValueFromStation.SetValueAndNotify(ref this._portData[port].Counters.ContHiberMinutes, data, ste);

                return;
            }

            // Total idle-time counter.
            if (command == 0xC8)                                          //idle minutes counters
            {
                if (datos.Length != 5) { return; }

                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                int data = BitConverter.ToInt32(datos, 0);

                ste.Events.Add(("counters_idle_minutes", data));

                SetValueFromStation.SetValueAndNotify(ref this._portData[port].Counters.ContIdleMinutes, data, ste);

                return;
            }

            // Total sleep-cycle count.
            if (command == 0xCA)                                          //sleep cycles counters
            {
                if (datos.Length != 5) { return; }

                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                int data = BitConverter.ToInt32(datos, 0);

                ste.Events.Add(("counters_sleep_cycles", data));

                SetValueFromStation.SetValueAndNotify(ref this._portData[port].Counters.ContSleepCycles, data, ste);

                return;
            }

            // Last of the total counters; it counts desolder cycles.
            if (command == 0xCC)                                          //desold cycles counters
            {
                if (datos.Length != 5) { return; }

                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                int data = BitConverter.ToInt32(datos, 0);

                ste.Events.Add(("counters_desold_cycles", data));

                SetValueFromStation.SetValueAndNotify(ref this._portData[port].Counters.ContDesoldCycles, data, ste);

                return;
            }

            // From here the codes move to the 0xD0 range and write PartialCounters instead of
            // Counters, with keys carrying a partial_ prefix; the field order matches the totals,
            // so code 0xD0 + n mirrors 0xC0 + n, for example 0xD4 and 0xC4 are both sleep minutes.
            if (command == 0xD0)                                          //partial plug minutes counters
            {
                if (datos.Length != 5) { return; }

                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                int data = BitConverter.ToInt32(datos, 0);

                ste.Events.Add(("counters_partial_plug_minutes", data));

                SetValueFromStation.SetValueAndNotify(ref this._portData[port].PartialCounters.ContPlugMinutes, data, ste);

                return;
            }

            if (command == 0xD2)                                          //partial work minutes counters
            {
                if (datos.Length != 5) { return; }

                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                int data = BitConverter.ToInt32(datos, 0);

                ste.Events.Add(("counters_partial_work_minutes", data));

                SetValueFromStation.SetValueAndNotify(ref this._portData[port].PartialCounters.ContWorkMinutes, data, ste);

                return;
            }

            // Partial sleep minutes, mirroring 0xC4.
            if (command == 0xD4)                                          //partial sleep minutes counters
            {
                if (datos.Length != 5) { return; }

                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                int data = BitConverter.ToInt32(datos, 0);

                ste.Events.Add(("counters_partial_sleep_minutes", data));

                SetValueFromStation.SetValueAndNotify(ref this._portData[port].PartialCounters.ContSleepMinutes, data, ste);

                return;
            }

            if (command == 0xD6)                                          //partial hiber minutes counters
            {
                if (datos.Length != 5) { return; }

                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                int data = BitConverter.ToInt32(datos, 0);

                ste.Events.Add(("counters_partial_hiber_minutes", data));

                SetValueFromStation.SetValueAndNotify(ref this._portData[port].PartialCounters.ContHiberMinutes, data, ste);

                return;
            }

            // Partial idle minutes, mirroring 0xC8.
            if (command == 0xD8)                                          //partial idle minutes counters
            {
                if (datos.Length != 5) { return; }

                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                int data = BitConverter.ToInt32(datos, 0);

                ste.Events.Add(("counters_partial_idle_minutes", data));

                SetValueFromStation.SetValueAndNotify(ref this._portData[port].PartialCounters.ContIdleMinutes, data, ste);

                return;
            }

            if (command == 0xDA)                                          //partial sleep cycles counters
            {
                if (datos.Length != 5) { return; }

                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                int data = BitConverter.ToInt32(datos, 0);

                ste.Events.Add(("counters_partial_sleep_cycles", data));

                SetValueFromStation.SetValueAndNotify(ref this._portData[port].PartialCounters.ContSleepCycles, data, ste);

                return;
            }

            // Last recognised code; any command not matched above leaves the method without
            // touching port data or raising an event.
            if (command == 0xDC)                                          //partial desold cycles counters
            {
                if (datos.Length != 5) { return; }

                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                int data = BitConverter.ToInt32(datos, 0);

                ste.Events.Add(("counters_partial_desold_cycles", data));

                SetValueFromStation.SetValueAndNotify(ref this._portData[port].PartialCounters.ContDesoldCycles, data, ste);

                return;
            }


            #endregion
        }
    }
}
