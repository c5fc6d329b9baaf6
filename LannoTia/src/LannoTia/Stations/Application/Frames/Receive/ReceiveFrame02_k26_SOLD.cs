/*
 * Decodes bulk counter frames from a k26 station, where one 49-byte payload carries a whole block
 * of port counters instead of one value per frame. Command 0xC0 fills the port's Counters totals
 * and 0xC2 fills its PartialCounters. Each block reads signed 32-bit integers at offsets 0, 4, 8
 * through 24 into seven fields in a fixed order and hands each one to
 * SetValueFromStation.SetValueAndNotify. One StationEvent per frame is reused and cleared before
 * every counter, so each call sees only its own entry.
 */
using LannoTia.Stations.Application.ContinuousMode;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Thermocouple;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using System;
using LannoTia.Stations.Domain.Events;

namespace LannoTia.Stations.Application.Frames.Receive
{
    /// <summary>
    /// k26 counterpart of ReceiveFrame02_k20_SOLD, with the same base class and constructor
    /// arguments but with counters decoded in blocks.
    /// </summary>
    internal class ReceiveFrame02_k26_SOLD : ReceiveFrame02_SOLD
    {
        /// <summary>
        /// Passes every argument straight to ReceiveFrame02_SOLD; no extra state is kept here.
        /// </summary>
        internal ReceiveFrame02_k26_SOLD(StationData stationData,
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
        /// Reacts only to command bytes 0xC0 and 0xC2; for any other command neither test matches
        /// and the method returns with no effect. port indexes _portData directly and must be in
        /// range.
        /// </summary>
        protected override void ProcessMessageProtocolSpecific(uint numstream,
                                                               byte[] datos,
                                                               byte command,
                                                               byte origen,
                                                               int port,
                                                               int tool)
        {
            #region k26 specific counters

            // Block of total counters.
            if (command == 0xC0)                                        //all main counters
            {
                // The 49 bytes hold twelve 4-byte slots (48 bytes) plus one trailing byte that is
                // never read, and only seven slots are mapped to counters; any other length drops
                // the frame before any counter is touched.
                if (datos.Length != 49) { return; }

                // Created once for the whole block and reused for all seven counters, so every
                // notification carries the same station and port.
                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                // The slot offset is four times the slot index; for example, ContIdleMinutes is
                // slot 4, so it is read from offset 16, and BitConverter uses the host's byte
                // order.
                int data = BitConverter.ToInt32(datos, 0);                    // ContPlugMinutes
                ste.Events.Add(("counters_plug_minutes", data));
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].Counters.ContPlugMinutes, data, ste);

                data = BitConverter.ToInt32(datos, 4);                        // ContWorkMinutes
                // Clearing first means the event passed on the next call holds only this counter
                // and none already sent.
                ste.Events.Clear();
                ste.Events.Add(("counters_work_minutes", data));
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].Counters.ContWorkMinutes, data, ste);

                data = BitConverter.ToInt32(datos, 8);                        // ContSleepMinutes
                ste.Events.Clear();
                ste.Events.Add(("counters_sleep_minutes", data));
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].Counters.ContSleepMinutes, data, ste);

                data = BitConverter.ToInt32(datos, 12);                       // ContHiberMinutes
                ste.Events.Clear();
                ste.Events.Add(("counters_hiber_minutes", data));
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].Counters.ContHiberMinutes, data, ste);

                data = BitConverter.ToInt32(datos, 16);                       // ContIdleMinutes
                ste.Events.Clear();
                ste.Events.Add(("counters_idle_minutes", data));
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].Counters.ContIdleMinutes, data, ste); ;

                data = BitConverter.ToInt32(datos, 20);                       // ContSleepCycles
                ste.Events.Clear();
                ste.Events.Add(("counters_sleep_cycles", data));
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].Counters.ContSleepCycles, data, ste); ;

                data = BitConverter.ToInt32(datos, 24);                       // ContDesoldCycles
                ste.Events.Clear();
                ste.Events.Add(("counters_desold_cycles", data));
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].Counters.ContDesoldCycles, data, ste); ;

                data = BitConverter.ToInt32(datos, 28);                       // (reserved)
                data = BitConverter.ToInt32(datos, 32);                       // (reserved)
                data = BitConverter.ToInt32(datos, 36);                       // (reserved)
                data = BitConverter.ToInt32(datos, 40);                       // (reserved)
                data = BitConverter.ToInt32(datos, 44);                       // (reserved)

            }

            // After the 0xC0 block finishes, control also reaches this test, but a command of 0xC0
            // cannot equal 0xC2, so nothing more runs.
            if (command == 0xC2)                                              //all partial counters
            {
                // Same 49-byte rule as the block of totals.
                if (datos.Length != 49) { return; }

                StationEvent ste = new StationEvent() { StationId = _stationData.Info.UUID, StationPort = port };

                // Same offsets and field order as 0xC0, but values go to PartialCounters under
                // partial_ keys; for example, offset 24 is ContDesoldCycles in both blocks.
                int data = BitConverter.ToInt32(datos, 0);                    // ContPlugMinutes
                ste.Events.Add(("counters_partial_plug_minutes", data));
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].PartialCounters.ContPlugMinutes, data, ste);

                data = BitConverter.ToInt32(datos, 4);                        // ContWorkMinutes
                // As in the totals block, the shared event is emptied so each notification lists a
                // single counter.
                ste.Events.Clear();
                ste.Events.Add(("counters_partial_work_minutes", data));
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].PartialCounters.ContWorkMinutes, data, ste);

                data = BitConverter.ToInt32(datos, 8);                        // ContSleepMinutes
                ste.Events.Clear();
                ste.Events.Add(("counters_partial_sleep_minutes", data));
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].PartialCounters.ContSleepMinutes, data, ste);

                data = BitConverter.ToInt32(datos, 12);                       // ContHiberMinutes
                ste.Events.Clear();
                ste.Events.Add(("counters_partial_hiber_minutes", data));
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].PartialCounters.ContHiberMinutes, data, ste);

                data = BitConverter.ToInt32(datos, 16);                       // ContIdleMinutes
                ste.Events.Clear();
                ste.Events.Add(("counters_partial_idle_minutes", data));
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].PartialCounters.ContIdleMinutes, data, ste);

                data = BitConverter.ToInt32(datos, 20);                       // ContSleepCycles
                ste.Events.Clear();
                ste.Events.Add(("counters_partial_sleep_cycles", data));
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].PartialCounters.ContSleepCycles, data, ste);

                // Seventh and last mapped slot.
                data = BitConverter.ToInt32(datos, 24);                       // ContDesoldCycles
                ste.Events.Clear();
                ste.Events.Add(("counters_partial_desold_cycles", data));
                SetValueFromStation.SetValueAndNotify(ref this._portData[port].PartialCounters.ContDesoldCycles, data, ste);

                data = BitConverter.ToInt32(datos, 28);                       // (reserved)
                data = BitConverter.ToInt32(datos, 32);                       // (reserved)
                data = BitConverter.ToInt32(datos, 36);                       // (reserved)
                data = BitConverter.ToInt32(datos, 40);                       // (reserved)
                data = BitConverter.ToInt32(datos, 44);                       // (reserved)
                return;
            }


            #endregion

        }
    }
}
