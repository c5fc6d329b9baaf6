/*
 * End-to-end tests that drive one MILEVIA_API session against simulated soldering stations and
 * check each station job through the API's getters, setters and events. The SolderingStations
 * fixture starts the simulators, connects them one at a time, and is shared by every test in
 * SolderingStationTests, so a setting one test leaves behind is what the next test finds. A
 * typical test subscribes with Watch, calls a setter, reads the value back, waits for the matching
 * event with WaitValue, and then checks that bad input is refused with a given message. Values
 * that change on the station side reach the API only on a later poll, so those reads are retried
 * with Eventually. SolderingStationEventTests runs its own simulator and session, because it ends
 * that API's subscription and resets its link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Errors;
using LannoTia.Stations.Domain.Peripherals;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Profiles;
using LannoTia.Stations.Domain.Station;
using Xunit;
using static LannoTia.Stations.Domain.Ports.CStationTools;
using static LannoTia.Stations.Domain.Ports.CountersData;
using static LannoTia.Tests.Expect;

namespace LannoTia.Tests.EndToEnd
{
    /// <summary>
    /// The soldering stations the tests share, all connected through one MILEVIA_API: a k26
    /// (DDE_CAP26_7) and a k20 (DDE_CAP_3) protocol-02 station, a protocol-01 DD_X_2, and a
    /// DME_TCH_4 (k20, the model with Ethernet).
    /// </summary>
    public sealed class SolderingStations : IDisposable
    {
        /// <summary>
        /// Each uuid is both the simulator's --uuid argument and the key that tests use to pick a
        /// station and its simulator. The protocol-01 station uses a differently formatted id from
        /// the three protocol-02 stations.
        /// </summary>
        public const string K26 = "50D00000000000000000000000000026", K20 = "50D00000000000000000000000000020",
            P01 = "02-D0-00-00-00-01", ETH = "50D000000000000000000000000000E4";

        /// <summary>
        /// Keyed by uuid, so a test can send control commands to one simulator through Control.
        /// </summary>
        internal readonly Dictionary<string, SimulatedStation> Sim = new();
        /// <summary>
        /// Assigned only in the constructor; it stays null if creating the ApiSession throws, which
        /// is why Dispose reads it with ?.
        /// </summary>
        internal readonly ApiSession Session;

        /// <summary>
        /// The session is created before any simulator starts. Each Connect waits for its station
        /// before the next simulator is started.
        /// </summary>
        public SolderingStations()
        {
            try
            {
                // One station after the other: stations that connect together keep the library's
                // threads busy long enough for a linked station to miss its polls.
                Session = new ApiSession();
                // The model, software and hardware versions passed here are the values
                // IdentityAndCapabilities expects back from the API. For example, DDE_CAP26_7 is
                // read back as model DDE, type CAP26 and version 7.
                Connect(K26, $"--type SOLD --model DDE_CAP26_7 --uuid {K26} --sw 1000026 --hw 0000026");
                Connect(K20, $"--type SOLD --model DDE_CAP_3 --uuid {K20} --sw 1000020 --hw 0000020");
                // The Ethernet station is given no --sw or --hw, and no test checks its versions.
                Connect(ETH, $"--type SOLD --model DME_TCH_4 --uuid {ETH}");
                // The only protocol-01 station. Its model is read back as DD rather than DDE.
                Connect(P01, $"--type SOLD --protocol 01 --model DD_X_2 --uuid {P01} --sw 1000001 --hw 0000001");
            }
            catch
            {
                // An object whose constructor throws is never handed to anyone, so nothing else
                // could dispose it. This call releases the session and any simulators already
                // started, and the bare throw rethrows the original exception with its stack.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// The simulator is stored before the wait, so if WaitConnected fails, Dispose can still
        /// stop it.
        /// </summary>
        private void Connect(string uuid, string arguments)
        {
            Sim[uuid] = new SimulatedStation(arguments);
            // Allows up to 30000 ms for the session to find and connect this station.
            Session.WaitConnected(uuid, 30000);
        }

        /// <summary>
        /// Disposes the session first, then every simulator in Sim, which may hold fewer than four
        /// entries after a failed constructor.
        /// </summary>
        public void Dispose()
        {
            Session?.Dispose();
            foreach (var s in Sim.Values) s.Dispose();
        }
    }

    /// <summary>
    /// The soldering station's jobs through MILEVIA_API against simulated stations, one test per
    /// job; a theory runs its job on each model that supports it.
    /// </summary>
    [Collection("Simulator")]
    public class SolderingStationTests : IClassFixture<SolderingStations>
    {
        /// <summary>
        /// Local constant aliases of the fixture's uuids. Attribute arguments such as InlineData
        /// must be compile-time constants, and these are.
        /// </summary>
        private const string K26 = SolderingStations.K26, K20 = SolderingStations.K20, P01 = SolderingStations.P01, ETH = SolderingStations.ETH;
        /// <summary>
        /// Default event timeout in milliseconds for WaitValue.
        /// </summary>
        private const int WAIT = 8000;
        private readonly SolderingStations _s;
        /// <summary>
        /// Goes through the shared session on every use, so all tests talk to the same API object.
        /// </summary>
        private MILEVIA_API Api => _s.Session.Api;

        /// <summary>
        /// xUnit passes in the single fixture instance shared by this class, so stations keep their
        /// state from one test to the next.
        /// </summary>
        public SolderingStationTests(SolderingStations stations) { _s = stations; }

        /// <summary>A caller's own subscription, for the events of one station.</summary>
        private (StationEvents events, IDisposable subscription) Watch(string uuid)
        {
            // The caller owns the returned subscription and must dispose it; each test does so
            // with a using block.
            var events = new StationEvents(uuid);
            return (events, Api.Subscribe(events));
        }

        /// <summary>Waits for the topic with this value (events with other values are skipped).</summary>
        private static StationEvent_ WaitValue(StationEvents events, string topic, object value, int timeoutMs = WAIT)
        {
            // The deadline is fixed once, so skipped events do not extend the total wait. With a
            // timeout of 8000 ms, if a non-matching event arrives after 3000 ms, the next WaitFor
            // gets only the remaining 5000 ms.
            var until = DateTime.Now.AddMilliseconds(timeoutMs);
            while (true)
            {
                int left = (int)(until - DateTime.Now).TotalMilliseconds;
                // After the deadline has passed, left is negative, and Math.Max turns it into 0
                // instead of passing a negative timeout.
                var e = events.WaitFor(topic, Math.Max(0, left));
                // A null result means no event with this topic arrived in time, and the assertion
                // message names the topic and the awaited value.
                Assert.True(e != null, $"no '{topic}' = {value}");
                // Equals on two objects compares boxed values by type as well as value: a boxed
                // int 3600 matches 3600 but not the bool true. Only the matching event's port and
                // tool are returned to the caller.
                if (Equals(e.Value.value, value)) return new StationEvent_(e.Value.e.StationPort, e.Value.e.StationTool);
            }
        }

        /// <summary>
        /// Carries just the event's zero-based port and tool number, which tests assert on.
        /// </summary>
        private readonly record struct StationEvent_(int Port, int Tool);

        /// <summary>
        /// Refusal messages shared by many tests, so every check of one kind of refusal expects the
        /// same text.
        /// </summary>
        private const string PORT_RANGE = "Port not int range", NOT_SUPPORTED = "Function not supported by this station model",
            TEMP_RANGE = "Temperature out of range", TOOL_NOT_SUPPORTED = "Tool not supported by this station model";

        /// <summary>
        /// Wraps a raw UTI value into a CTemperature, so tests can write temperatures such as 3600
        /// directly.
        /// </summary>
        private static CTemperature T(int uti) => new CTemperature(uti);

        [Theory]
        [InlineData(K26, "02", "CAP26", 7, "1000026", "0000026")]
        [InlineData(K20, "02", "CAP", 3, "1000020", "0000020")]
        [InlineData(P01, "01", "X", 2, "1000001", "0000001")]
        public void IdentityAndCapabilities(string u, string protocol, string modelType, int version, string sw, string hw)
        {
            Assert.Equal(eStationType.SOLD, Api.GetStationType(u));
            // P01 is the only station whose model reads back as DD. The tuple compares protocol,
            // model, type and version in a single assertion.
            Assert.Equal((protocol, u == P01 ? "DD" : "DDE", modelType, version), (Api.GetStationProtocol(u), Api.GetStationModel(u), Api.GetStationModelType(u), Api.GetStationModelVersion(u)));
            Assert.Equal((sw, hw), (Api.GetStationSWversion(u), Api.GetStationHWversion(u)));
            // Every simulated model reports two ports, which is why Port.NUM_3 and Port.NUM_4 are
            // refused further down.
            Assert.Equal(2, Api.GetPortCount(u));
            Assert.Equal(new[] { GenericStationTools.T210, GenericStationTools.T245, GenericStationTools.PA, GenericStationTools.HT, GenericStationTools.DS, GenericStationTools.DR }, Api.GetStationTools(u));
            var f = Api.GetStationFeatures(u);
            // Only K26 offers profiles and the assistant, only P01 has display settings, and every
            // station except P01 has a robot interface.
            Assert.Equal((u == K26, u == K26, u != P01, u == P01), (f.Profiles, f.Assistant, f.Robot, f.DisplaySettings));

            Assert.Equal(GenericStationTools.T245, Api.GetPortToolID(u, Port.NUM_1));
            // The simulator change is seen by the API only after a later poll, so the read on port
            // 2 is retried.
            _s.Sim[u].Control("tool 1 1");
            Assert.True(Eventually(() => Api.GetPortToolID(u, Port.NUM_2) == GenericStationTools.T210), "timed out waiting for T210 on port 2");
            // Empties port 2 again; HealthAndLivePortStatus expects port 2 to be without a tool.
            _s.Sim[u].Control("tool none 1");
            Assert.True(Eventually(() => Api.GetPortToolID(u, Port.NUM_2) == GenericStationTools.NO_TOOL), "timed out waiting for port 2 empty");

            // The station has two ports, so Port.NUM_3 is out of range.
            Refused(PORT_RANGE, () => Api.GetPortToolID(u, Port.NUM_3));
        }

        [Theory]
        [InlineData(K26)]
        [InlineData(K20)]
        [InlineData(P01)]
        public void HealthAndLivePortStatus(string u)
        {
            var sim = _s.Sim[u];
            Assert.Equal(StationError.NO_ERROR, Api.GetStationError(u));
            // 225 is the reading of the empty, cold port 2 below, so a transformer temperature
            // above 225 shows the station is running.
            Assert.True(Eventually(() => Api.GetStationTransformerTemp(u).UTI > 225), "timed out waiting for transformer temperature");
            if (u == P01)
                Assert.Equal((1170, 1350), (Api.GetStationTransformerErrorTemp(u).UTI, Api.GetStationMOSerrorTemp(u).UTI));
            // Port 1 holds a tool that heats, so its temperature, power and MOS temperature all
            // have to rise.
            Assert.True(Eventually(() => Api.GetPortActualTemp(u, Port.NUM_1).UTI > 900 && Api.GetPortActualPower(u, Port.NUM_1) > 0 && Api.GetPortMOStemp(u, Port.NUM_1).UTI > 225), "timed out waiting for a hot tool on port 1");
            Assert.True(Eventually(() => Api.GetPortActualTemp(u, Port.NUM_2).UTI == 225 && Api.GetPortActualPower(u, Port.NUM_2) == 0), "timed out waiting for port 2 cold, without a tool");
            // Waits until the port 1 tool is in its stand, because the steps below lift it and put
            // it back.
            Assert.True(Eventually(() => Api.GetPortStandStatus(u, Port.NUM_1) == OnOff._ON), "timed out waiting for the tool in its stand");

            var (events, subscription) = Watch(u);
            using (subscription)
            {
                sim.Control("stand off");
                // The stand event is awaited before the getter is read, so the getter sees the
                // state that raised the event.
                WaitValue(events, "stand", false);
                Assert.Equal(OnOff._OFF, Api.GetPortStandStatus(u, Port.NUM_1));
                sim.Control("extractor on");
                WaitValue(events, "extractor", true);
                Assert.Equal(OnOff._ON, Api.GetPortExtractorStatus(u, Port.NUM_1));
                sim.Control("extractor off");
                WaitValue(events, "extractor", false);

                sim.Control("stand on");
                WaitValue(events, "stand", true);
                // Speeds up the simulator's clock 600 times, so the sleep and then the hibernation
                // delays pass quickly. The expected order is: sleep on, hibernation on, then sleep
                // off.
                sim.Control("speedup 600");
                WaitValue(events, "sleep", true);
                Assert.Equal(OnOff._ON, Api.GetPortSleepStatus(u, Port.NUM_1));
                WaitValue(events, "hibernation", true);
                WaitValue(events, "sleep", false);
                Assert.Equal((OnOff._ON, OnOff._OFF), (Api.GetPortHibernationStatus(u, Port.NUM_1), Api.GetPortSleepStatus(u, Port.NUM_1)));
                // Restores normal speed before lifting the tool, so the timers run at normal pace
                // again.
                sim.Control("speedup 1");
                // Lifting the tool from the stand ends hibernation. It is then put back so port 1
                // ends in its stand, as at the start.
                sim.Control("stand off");
                WaitValue(events, "hibernation", false);
                sim.Control("stand on");
                WaitValue(events, "stand", true);
            }
            // Port.NUM_4 is beyond the two ports.
            Refused(PORT_RANGE, () => Api.GetPortActualTemp(u, Port.NUM_4));
        }

        [Theory]
        [InlineData(K26)]
        [InlineData(K20)]
        [InlineData(P01)]
        public void StationSettings(string u)
        {
            var (events, subscription) = Watch(u);
            using (subscription)
            {
                // Each loop writes two values in turn and reads each one back. The last value
                // written is what the station keeps afterwards.
                foreach (string name in new[] { "BENCH-1", "BENCH 2" })
                {
                    Api.SetStationName(u, name);
                    Assert.Equal(name, Api.GetStationName(u));
                    // The name event carries the new name as its value.
                    WaitValue(events, "name", name);
                }
                foreach (string pin in new[] { "1234", "9876" })
                {
                    Api.SetStationPIN(u, pin);
                    Assert.Equal(pin, Api.GetStationPIN(u));
                }
                foreach (OnOff on in new[] { OnOff._ON, OnOff._OFF })
                {
                    Api.SetStationPINEnabled(u, on);
                    Assert.Equal(on, Api.GetStationPINEnabled(u));
                }
                foreach (int max in new[] { 3600, 4050 })
                {
                    Api.SetStationMaxTemp(u, T(max));
                    Assert.Equal(max, Api.GetStationMaxTemp(u).UTI);
                    // Only max_temp among the temperature limits is also checked as an event.
                    WaitValue(events, "max_temp", max);
                }
                foreach (int min in new[] { 1350, 810 })
                {
                    Api.SetStationMinTemp(u, T(min));
                    Assert.Equal(min, Api.GetStationMinTemp(u).UTI);
                }
                foreach (int power in new[] { 87, 150 })
                {
                    Api.SetStationMaxPower(u, power);
                    // The station keeps power in tens: 87 reads back as 80, while 150 reads back
                    // unchanged.
                    Assert.Equal(power / 10 * 10, Api.GetStationMaxPower(u));
                }
                if (u == P01)
                {
                    // These four settings exist only on P01. The loop ends on Celsius with all
                    // three switches off.
                    foreach (var (units, on) in new[] { (CTemperature.TemperatureUnit.Fahrenheit, OnOff._ON), (CTemperature.TemperatureUnit.Celsius, OnOff._OFF) })
                    {
                        Api.SetStationTempUnits(u, units);
                        Api.SetStationN2Mode(u, on);
                        Api.SetStationHelpText(u, on);
                        Api.SetStationBeep(u, on);
                        Assert.Equal((units, on, on, on), (Api.GetStationTempUnits(u), Api.GetStationN2Mode(u), Api.GetStationHelpText(u), Api.GetStationBeep(u)));
                    }
                }
                else
                {
                    // On the protocol-02 stations, unit and beep settings are refused as not
                    // supported.
                    Refused(NOT_SUPPORTED, () => Api.SetStationTempUnits(u, CTemperature.TemperatureUnit.Fahrenheit));
                    Refused(NOT_SUPPORTED, () => Api.SetStationBeep(u, OnOff._ON));
                }
            }
            // 4500 is above every maximum used here and is refused as out of range.
            Refused(TEMP_RANGE, () => Api.SetStationMaxTemp(u, T(4500)));
            Refused("Power out of range", () => Api.SetStationMaxPower(u, 29));
            Refused(NOT_SUPPORTED, () => Api.SetStationMinPower(u, 50));
            // The '#' makes the name invalid. The name check that follows shows a refused set
            // leaves "BENCH 2" from the loop in place.
            Refused("Invalid name", () => Api.SetStationName(u, "BENCH#1"));
            Assert.Equal("BENCH 2", Api.GetStationName(u));
        }

        [Theory]
        [InlineData(K26)]
        [InlineData(K20)]
        [InlineData(P01)]
        public void ControlRemoteModePortEnabledAndQst(string u)
        {
            var (events, subscription) = Watch(u);
            using (subscription)
            {
                foreach (var mode in new[] { ControlModeConnection.CONTROL, ControlModeConnection.MONITOR })
                {
                    Api.SetControlMode(u, mode);
                    Assert.Equal(mode, Api.GetControlMode(u));
                    // The control_mode event's value is true only for CONTROL. The loop ends in
                    // MONITOR, which EthernetRobotAndPeripheralConfiguration expects after
                    // switching the robot off.
                    WaitValue(events, "control_mode", mode == ControlModeConnection.CONTROL);
                }
                // Like the other setters, a station the program does not hold is ignored.
                Api.SetControlMode("NO-SUCH-STATION", ControlModeConnection.CONTROL);
                foreach (OnOff on in new[] { OnOff._ON, OnOff._OFF })
                {
                    Api.SetRemoteMode(u, on);
                    Assert.Equal(on, Api.GetRemoteMode(u));
                    WaitValue(events, "remote_mode", on == OnOff._ON);
                }
                // Switched off first and then on, so port 2 ends enabled. Event ports are
                // zero-based, so Port.NUM_2 shows up as port 1.
                foreach (OnOff on in new[] { OnOff._OFF, OnOff._ON })
                {
                    Api.SetPortEnabled(u, Port.NUM_2, on);
                    Assert.Equal(on, Api.GetPortEnabled(u, Port.NUM_2));
                    Assert.Equal(1, WaitValue(events, "enabled", on == OnOff._ON).Port);
                }
                Assert.Equal(OnOff._ON, Api.GetPortEnabled(u, Port.NUM_1));
                // QST activation reads off on every station before the QST status is toggled.
                Assert.Equal(OnOff._OFF, Api.GetStationQSTActivate(u));
                foreach (OnOff on in new[] { OnOff._ON, OnOff._OFF })
                {
                    Api.SetStationQSTStatus(u, on);
                    Assert.Equal(on, Api.GetStationQSTStatus(u));
                    WaitValue(events, "qst_status", on == OnOff._ON);
                }
            }
            Refused(PORT_RANGE, () => Api.SetPortEnabled(u, Port.NUM_3, OnOff._OFF));
        }

        [Theory]
        [InlineData(K26)]
        [InlineData(K20)]
        [InlineData(P01)]
        public void ToolSetpoints(string u)
        {
            const GenericStationTools tool = GenericStationTools.T245;
            var p = Port.NUM_1;
            var (events, subscription) = Watch(u);
            using (subscription)
            {
                // Ends at 3150. The event's port 0 is Port.NUM_1.
                foreach (int t in new[] { 3600, 3150 })
                {
                    Api.SetPortSelectedTemp(u, p, T(t));
                    Assert.Equal(t, Api.GetPortSelectedTemp(u, p).UTI);
                    Assert.Equal(0, WaitValue(events, "selected_temp", t).Port);
                }
                if (u == K26)
                {
                    // Only K26 accepts a volatile setpoint, and the ordinary getter shows the new
                    // value.
                    Api.SetPortSelectedTempVolatile(u, p, T(2700));
                    Assert.Equal(2700, Api.GetPortSelectedTemp(u, p).UTI);
                }
                else
                    Refused(NOT_SUPPORTED, () => Api.SetPortSelectedTempVolatile(u, p, T(2700)));

                // Arguments after the tool: levels enabled, selected level, then each level's
                // enabled flag and temperature. Here the first level is on at 2250, the second on
                // at 2880, and the third off at 3600.
                Api.SetPortToolLevels_SOLD(u, p, tool, OnOff._ON, ToolTemperatureLevels.SECOND_LEVEL, OnOff._ON, T(2250), OnOff._ON, T(2880), OnOff._OFF, T(3600));
                Assert.Equal((OnOff._ON, ToolTemperatureLevels.SECOND_LEVEL), (Api.GetPortToolSelectedTempLevelsEnabled(u, p, tool), Api.GetPortToolSelectedTempLevels(u, p, tool)));
                Assert.Equal((2250, 2880), (Api.GetPortToolTempLevel(u, p, tool, ToolTemperatureLevels.FIRST_LEVEL).UTI, Api.GetPortToolTempLevel(u, p, tool, ToolTemperatureLevels.SECOND_LEVEL).UTI));
                Assert.Equal(OnOff._OFF, Api.GetPortToolTempLevelEnabled(u, p, tool, ToolTemperatureLevels.THIRD_LEVEL));
                Api.SetPortToolTempLevelEnabled(u, p, tool, ToolTemperatureLevels.THIRD_LEVEL, OnOff._ON);
                Api.SetPortToolTempLevel(u, p, tool, ToolTemperatureLevels.THIRD_LEVEL, T(3420));
                Api.SetPortToolSelectedTempLevels(u, p, tool, ToolTemperatureLevels.THIRD_LEVEL);
                // After switching the third level on, setting it to 3420 and selecting it, all
                // three reads agree.
                Assert.Equal((OnOff._ON, 3420, ToolTemperatureLevels.THIRD_LEVEL), (Api.GetPortToolTempLevelEnabled(u, p, tool, ToolTemperatureLevels.THIRD_LEVEL), Api.GetPortToolTempLevel(u, p, tool, ToolTemperatureLevels.THIRD_LEVEL).UTI, Api.GetPortToolSelectedTempLevels(u, p, tool)));
                // The level event reports the tool as the numeric value of the GenericStationTools
                // enum.
                Assert.Equal((int)tool, WaitValue(events, "level_temp", 3420).Tool);
                Api.SetPortToolSelectedTempLevelsEnabled(u, p, tool, OnOff._OFF);
                Assert.Equal(OnOff._OFF, Api.GetPortToolSelectedTempLevelsEnabled(u, p, tool));
                // Switching the first level off while levels are off leaves them off.
                Api.SetPortToolTempLevelEnabled(u, p, tool, ToolTemperatureLevels.FIRST_LEVEL, OnOff._OFF);
                Assert.Equal(OnOff._OFF, Api.GetPortToolSelectedTempLevelsEnabled(u, p, tool));
                // A disabled level's temperature, 65535, passes the range check.
                Api.SetPortToolLevels_SOLD(u, p, tool, OnOff._ON, ToolTemperatureLevels.SECOND_LEVEL, OnOff._OFF, T(65535), OnOff._ON, T(2880), OnOff._ON, T(3420));
                // Levels stay enabled while the first level, the one holding 65535, is off.
                Assert.Equal((OnOff._ON, OnOff._OFF), (Api.GetPortToolSelectedTempLevelsEnabled(u, p, tool), Api.GetPortToolTempLevelEnabled(u, p, tool, ToolTemperatureLevels.FIRST_LEVEL)));

                // The delays are raw enum values cast in place. The loop ends at 5 with the sleep
                // delay on.
                foreach (var (delay, on) in new[] { ((ToolTimeSleep)10, OnOff._OFF), ((ToolTimeSleep)5, OnOff._ON) })
                {
                    Api.SetPortToolSleepDelay(u, p, tool, delay);
                    Api.SetPortToolSleepDelayEnabled(u, p, tool, on);
                    Assert.Equal((delay, on), (Api.GetPortToolSleepDelay(u, p, tool), Api.GetPortToolSleepDelayEnabled(u, p, tool)));
                }
                // The hibernation delay ends at MINUTE_30 with the delay on.
                foreach (var (delay, on) in new[] { ((ToolTimeHibernation)45, OnOff._OFF), (ToolTimeHibernation.MINUTE_30, OnOff._ON) })
                {
                    Api.SetPortToolHibernationDelay(u, p, tool, delay);
                    Api.SetPortToolHibernationDelayEnabled(u, p, tool, on);
                    Assert.Equal((delay, on), (Api.GetPortToolHibernationDelay(u, p, tool), Api.GetPortToolHibernationDelayEnabled(u, p, tool)));
                }
                foreach (int t in new[] { 1620, 1800 })
                {
                    Api.SetPortToolSleepTemp(u, p, tool, T(t));
                    Assert.Equal(t, Api.GetPortToolSleepTemp(u, p, tool).UTI);
                }
                // The adjustment may be negative. It ends at 0, so later readings are not shifted.
                foreach (int t in new[] { -90, 0 })
                {
                    Api.SetPortToolAdjustTemp(u, p, tool, T(t));
                    Assert.Equal(t, Api.GetPortToolAdjustTemp(u, p, tool).UTI);
                }
                if (u == P01)
                {
                    // Only the protocol-01 station has a thermocouple offset. It is restored to 0.
                    foreach (int t in new[] { 45, 0 })
                    {
                        Api.SetPortToolOffsetThermocouple(u, p, tool, T(t));
                        Assert.Equal(t, Api.GetPortToolOffsetThermocouple(u, p, tool).UTI);
                    }
                }
                if (u == K26)
                {
                    // Profile mode per tool exists only on K26, which also offers profiles.
                    foreach (OnOff on in new[] { OnOff._ON, OnOff._OFF })
                    {
                        Api.SetPortToolProfileMode(u, p, tool, on);
                        Assert.Equal(on, Api.GetPortToolProfileMode(u, p, tool));
                    }
                }
                else
                    Refused(NOT_SUPPORTED, () => Api.SetPortToolProfileMode(u, p, tool, OnOff._ON));
            }
            Refused(TEMP_RANGE, () => Api.SetPortSelectedTemp(u, p, T(4500)));
            // JT is not a tool these stations list, so the tool itself is refused.
            Refused(TOOL_NOT_SUPPORTED, () => Api.SetPortToolSleepTemp(u, p, GenericStationTools.JT, T(1800)));
            // Time-to-stop and start mode are refused on all three models.
            Refused(NOT_SUPPORTED, () => Api.SetPortToolTimeToStop(u, p, tool, 60));
            Refused(NOT_SUPPORTED, () => Api.SetPortToolStartMode(u, p, tool, new CToolStartMode()));
        }

        [Fact]
        public void TheFixedTemperatureIsWrittenUnderProtocol01()
        {
            const GenericStationTools tool = GenericStationTools.T245;
            var p = Port.NUM_1;
            // Waits until both the station limits and the fixed temperature have been read from
            // the station. The value is saved so it can be written back at the end, because the
            // fixture is shared with other tests.
            Assert.True(Eventually(() => Api.GetStationMaxTemp(P01).UTI > 0 && Api.GetPortToolFixTemp(P01, p, tool).UTI > 0), "timed out waiting for limits and fixed temperature");
            int before = Api.GetPortToolFixTemp(P01, p, tool).UTI;
            Api.SetPortToolFixTemp(P01, p, tool, T(3150));
            Assert.Equal(3150, Api.GetPortToolFixTemp(P01, p, tool).UTI);
            Api.SetPortToolFixTemp(P01, p, tool, T(before));
        }

        [Fact]
        public void ResettingAToolsSettingsBringsBackTheStationsValues()
        {
            const GenericStationTools tool = GenericStationTools.T245;
            var p = Port.NUM_1;
            // Resets first, so the baseline is the station's own value even if an earlier test
            // changed the level.
            Api.ResetPortToolSettings(K26, p, tool);
            int station = Api.GetPortToolTempLevel(K26, p, tool, ToolTemperatureLevels.FIRST_LEVEL).UTI;
            // Raises the level by 90 UTI above the station's value. For example, 1800 becomes
            // 1890, and the reset below must bring back 1800.
            Api.SetPortToolTempLevel(K26, p, tool, ToolTemperatureLevels.FIRST_LEVEL, T(station + 90));
            Assert.Equal(station + 90, Api.GetPortToolTempLevel(K26, p, tool, ToolTemperatureLevels.FIRST_LEVEL).UTI);

            Api.ResetPortToolSettings(K26, p, tool);
            Assert.Equal(station, Api.GetPortToolTempLevel(K26, p, tool, ToolTemperatureLevels.FIRST_LEVEL).UTI);
        }

        [Theory]
        [InlineData(K26)]
        [InlineData(K20)]
        [InlineData(P01)]
        public void CountersAndPartialReset(string u)
        {
            // Method group conversions of the counter getters. Their order matters: the idle
            // counter is last, at index 6.
            var getters = new Func<string, Port, CounterTypes, int>[]
            {
                Api.GetPortToolPluggedMinutes, Api.GetPortToolWorkMinutes, Api.GetPortToolSleepMinutes, Api.GetPortToolHibernationMinutes,
                Api.GetPortToolSleepCycles, Api.GetPortToolDesolderCycles, Api.GetPortToolIdleMinutes,
            };
            // k20 has no write for its idle counter, so a reset leaves it.
            int reset = u == K20 ? 6 : 7;
            // Reads all seven counters of one port and counter type, in the order of getters.
            int[] Read(Port p, CounterTypes type) => getters.Select(g => g(u, p, type)).ToArray();

            // Waits until the first six partial counters (all but idle) are above zero.
            Assert.True(Eventually(() => Read(Port.NUM_1, CounterTypes.PARTIAL_COUNTER).Take(6).All(v => v > 0)), "timed out waiting for the partial counters");
            int[] global = Read(Port.NUM_1, CounterTypes.GLOBAL_COUNTER), partial = Read(Port.NUM_1, CounterTypes.PARTIAL_COUNTER);
            // Each global counter must be at least nine times its partial counter: a partial of 10
            // requires a global of 90 or more.
            Assert.All(global.Zip(partial), x => Assert.True(x.First >= x.Second * 9, $"global {x.First}, partial {x.Second}"));
            // Saved so the reset of port 1 can be shown to leave port 2 as it was.
            int[] otherPort = Read(Port.NUM_2, CounterTypes.PARTIAL_COUNTER);

            Api.ResetPortToolStationPartialCounters(u, Port.NUM_1);
            // On K20, only the first six counters have to return to zero.
            Assert.True(Eventually(() => Read(Port.NUM_1, CounterTypes.PARTIAL_COUNTER).Take(reset).All(v => v == 0)), "timed out waiting for the partial counters to reset");
            // The reset leaves global counters where they were or above.
            Assert.All(Read(Port.NUM_1, CounterTypes.GLOBAL_COUNTER).Zip(global), x => Assert.True(x.First >= x.Second));
            Assert.Equal(otherPort, Read(Port.NUM_2, CounterTypes.PARTIAL_COUNTER));
            Refused(PORT_RANGE, () => Api.ResetPortToolStationPartialCounters(u, Port.NUM_3));
        }

        [Theory]
        [InlineData(K26)]
        [InlineData(K20)]
        [InlineData(P01)]
        public void ContinuousMode(string u)
        {
            // Returns the id of a new queue for this caller, with samples from both ports every 50
            // ms.
            uint queue = Api.StartContinuousMode(u, new CContinuousModeStatus { speed = CContinuousModeStatus.SpeedContinuousMode.T_50mS, port1 = true, port2 = true });
            Assert.NotEqual(CContinuousModeStatus.SpeedContinuousMode.OFF, Api.GetContinuousMode(u).speed);
            Assert.True(Eventually(() => Api.GetContinuousModeDataCount(u, queue) >= 4), "timed out waiting for four samples");
            // Takes four samples from the queue in the order they are dequeued.
            var samples = Enumerable.Range(0, 4).Select(_ => Api.GetContinuousModeNextData(u, queue)).ToArray();
            // Sequence numbers must rise strictly from each sample to the next.
            Assert.All(samples.Zip(samples.Skip(1)), x => Assert.True(x.Second.sequence > x.First.sequence));
            // data[0] holds port 1, whose tool is hot and drawing power.
            var first = Assert.IsType<ContinuousModePortData_SOLD>(samples[0].data[0]);
            Assert.True(first.temperature.UTI > 900 && first.power > 0, $"{first.temperature.UTI} {first.power}");
            // data[1] holds port 2, which has no tool and draws no power.
            Assert.Equal((Port.NUM_2, 0), (((ContinuousModePortData_SOLD)samples[0].data[1]).port, ((ContinuousModePortData_SOLD)samples[0].data[1]).power));
            if (u != P01)
            {
                // A protocol-02 station that reboots announces itself again and gets its stream back.
                _s.Sim[u].Control("reboot");
                // Gives the reboot time to interrupt the stream before the baseline count is
                // taken. More than four samples must then arrive on the same queue.
                Thread.Sleep(1000);
                int count = Api.GetContinuousModeDataCount(u, queue);
                Assert.True(Eventually(() => Api.GetContinuousModeDataCount(u, queue) > count + 4), "timed out waiting for the stream after a reboot");
            }
            Api.StopContinuousMode(u, queue);
            // After stopping, the queue no longer exists, so both reading from it and stopping it
            // again are refused.
            Refused("There is no queue of continuous mode", () => Api.GetContinuousModeDataCount(u, queue));
            Refused("There is no queue of continuous mode", () => Api.StopContinuousMode(u, queue));
        }

        /// <summary>
        /// Builds a two-point soldering profile: 450 UTI below temp at time 0, then temp at time
        /// 30. For example, Profile("LOW.jpf", 2700) gives 2250 at 0 and 2700 at 30.
        /// </summary>
        private static CProfileData Profile(string name, int temp) => new CProfileData
        {
            Name = name,
            Data = Encoding.ASCII.GetBytes("{\"_Type\":\"PROFILE_SOLD\",\"_\":{\"Points\":[{\"Temp\":" + (temp - 450) + ",\"Time\":0},{\"Temp\":" + temp + ",\"Time\":30}]}}"),
        };

        [Fact]
        public void ProfilesAndFiles()
        {
            string u = K26;
            // Syncing runs in the background, so SyncFinishedProfiles is polled until it
            // completes. SIM350.jpf is already on the station.
            Api.SyncProfiles(u);
            Assert.True(Eventually(() => Api.SyncFinishedProfiles(u)), "timed out waiting for the profiles");
            Assert.Contains("SIM350.jpf", Api.GetProfileList(u).Select(p => p.Name));

            // A profile larger than the station's storage is refused, and the next one is still sent.
            var large = new CProfileData { Name = "LARGE.jpf", Data = Encoding.ASCII.GetBytes("{\"_Type\":\"PROFILE_SOLD\",\"_\":{\"Points\":[" + string.Join(",", Enumerable.Repeat("{\"Temp\":2700,\"Time\":0}", 50000)) + "]}}") };
            // An oversized profile gives a false result rather than an exception.
            Assert.False(Api.SetProfile(u, large));
            Assert.True(Api.SetProfile(u, Profile("LOW.jpf", 2700)));
            Assert.True(Api.SetProfile(u, Profile("HIGH.jpf", 3600)));
            Api.SyncProfiles(u);
            Assert.True(Eventually(() => Api.SyncFinishedProfiles(u)), "timed out waiting for the profiles");
            var list = Api.GetProfileList(u);
            // The profile read back after the sync matches the bytes that were sent.
            Assert.Equal(Profile("HIGH.jpf", 3600).Data, list.Single(p => p.Name == "HIGH.jpf").Data);
            Assert.Contains("LOW.jpf", list.Select(p => p.Name));

            Api.SetSelectedProfile(u, Port.NUM_1, "LOW.jpf");
            Api.SetSelectedProfile(u, Port.NUM_2, "HIGH.jpf");
            Assert.Equal(("LOW.jpf", "HIGH.jpf"), (Api.GetSelectedProfile(u, Port.NUM_1), Api.GetSelectedProfile(u, Port.NUM_2)));
            // A profile selected on a port cannot be deleted. Port 1 therefore switches to
            // SIM350.jpf before LOW.jpf is deleted.
            Refused("Can not delete the selected profile.", () => Api.DeleteProfile(u, "LOW.jpf"));
            Api.SetSelectedProfile(u, Port.NUM_1, "SIM350.jpf");
            Api.DeleteProfile(u, "LOW.jpf");
            Api.SyncProfiles(u);
            Assert.True(Eventually(() => Api.SyncFinishedProfiles(u)), "timed out waiting for the profiles");
            Assert.DoesNotContain("LOW.jpf", Api.GetProfileList(u).Select(p => p.Name));

            // Data without a valid profile structure is refused, unlike the oversized profile,
            // which only returned false.
            Refused("Invalid format", () => Api.SetProfile(u, new CProfileData { Name = "BAD.jpf", Data = Encoding.ASCII.GetBytes("{}") }));
            // K20 has no profiles, so even syncing is refused.
            Refused(NOT_SUPPORTED, () => Api.SyncProfiles(K20));
        }

        [Fact]
        public void SolderingAssistant()
        {
            string u = K26;
            var (events, subscription) = Watch(u);
            using (subscription)
            {
                // Each value comes back from the station on a later poll, so the reads are
                // retried. The loop leaves the assistant on, with a warning threshold of 85 and an
                // error threshold of 65.
                foreach (var (on, warning, error) in new[] { (OnOff._OFF, 70, 50), (OnOff._ON, 85, 65) })
                {
                    Api.SetAssistantStatus(u, Port.NUM_1, on);
                    Assert.True(Eventually(() => Api.GetAssistantStatus(u, Port.NUM_1) == on), "timed out waiting for the assistant status");
                    Api.SetAssistantWarningThreshold(u, Port.NUM_1, warning);
                    Assert.True(Eventually(() => Api.GetAssistantWarningThreshold(u, Port.NUM_1) == warning), "timed out waiting for the warning threshold");
                    Api.SetAssistantErrorThreshold(u, Port.NUM_1, error);
                    Assert.True(Eventually(() => Api.GetAssistantErrorThreshold(u, Port.NUM_1) == error), "timed out waiting for the error threshold");
                    WaitValue(events, "assistant_error_threshold", error);
                }

                // Simulates a soldering of 1.5 at port 1. Both the start and the end of the
                // soldering must be reported, and the end gets 10000 ms.
                _s.Sim[u].Control("solder 1.5");
                WaitValue(events, "soldering", true);
                WaitValue(events, "soldering", false, 10000);
                // Takes the raw energy event, because its value is compared with the soldering
                // result rather than awaited.
                var energy = events.WaitFor("last_soldering_energy", WAIT);
                Assert.NotNull(energy);
                var result = Api.GetSolderingResult(u, Port.NUM_1);
                Assert.Equal(energy.Value.value, result.Energy);
                // TenthsOfSecondSoldering of 10 or more means the soldering lasted at least one
                // second.
                Assert.True(result.Energy > 0 && result.TenthsOfSecondSoldering >= 10 && result.Similarity > 0, $"{result.Energy} J, {result.TenthsOfSecondSoldering}, {result.Similarity}");
                // Puts the tool back in its stand for the tests that follow.
                _s.Sim[u].Control("stand on");
            }
            Refused(NOT_SUPPORTED, () => Api.SetAssistantStatus(K20, Port.NUM_1, OnOff._ON));
        }

        [Fact]
        public void EthernetRobotAndPeripheralConfiguration()
        {
            foreach (string ip in new[] { "192.168.7.20", "10.1.2.3" })
            {
                // Only the IP address changes between the two runs. Every field, including port
                // 5000, has to read back unchanged.
                var eth = new CEthernet { DHCP = OnOff._OFF, IP = IPAddress.Parse(ip), Mask = IPAddress.Parse("255.255.255.0"), Gateway = IPAddress.Parse("10.1.2.1"), DNS1 = IPAddress.Parse("10.1.2.2"), DNS2 = IPAddress.Parse("8.8.8.8"), Port = 5000 };
                Api.SetEthernetConfiguration(ETH, eth);
                var back = Api.GetEthernetConfiguration(ETH);
                Assert.Equal((OnOff._OFF, ip, "255.255.255.0", "10.1.2.1", "10.1.2.2", "8.8.8.8", (ushort)5000), (back.DHCP, back.IP.ToString(), back.Mask.ToString(), back.Gateway.ToString(), back.DNS1.ToString(), back.DNS2.ToString(), back.Port));
            }
            // K26 has no Ethernet, so its configuration is refused.
            Refused(NOT_SUPPORTED, () => Api.SetEthernetConfiguration(K26, new CEthernet()));

            foreach (string u in new[] { K26, K20 })
            {
                foreach (var (protocol, address) in new[] { (CRobotData.RobotProtocol.RS422A, (ushort)7), (CRobotData.RobotProtocol.RS232C, (ushort)12) })
                {
                    // Written with the robot off, so the serial settings can be changed without
                    // the station entering robot control.
                    var robot = new CRobotData { Status = OnOff._OFF, Protocol = protocol, Address = address, Speed = (CRobotData.RobotSpeed)5, DataBits = 8, StopBits = CRobotData.RobotStop.Two, Parity = CRobotData.RobotParity.Even };
                    Api.SetRobotConfiguration(u, robot);
                    var back = Api.GetRobotConfiguration(u);
                    Assert.Equal((protocol, address, (CRobotData.RobotSpeed)5, (ushort)8, CRobotData.RobotStop.Two, CRobotData.RobotParity.Even), (back.Protocol, back.Address, back.Speed, back.DataBits, back.StopBits, back.Parity));
                }
                // Reuses the read-back settings and only flips Status, which switches the control
                // mode to ROBOT and then back to MONITOR.
                var on = Api.GetRobotConfiguration(u);
                Api.SetRobotConfiguration(u, new CRobotData { Status = OnOff._ON, Protocol = on.Protocol, Address = on.Address, Speed = on.Speed, DataBits = on.DataBits, StopBits = on.StopBits, Parity = on.Parity });
                Assert.Equal(ControlModeConnection.ROBOT, Api.GetControlMode(u));
                Api.SetRobotConfiguration(u, new CRobotData { Status = OnOff._OFF, Protocol = on.Protocol, Address = on.Address, Speed = on.Speed, DataBits = on.DataBits, StopBits = on.StopBits, Parity = on.Parity });
                Assert.Equal(ControlModeConnection.MONITOR, Api.GetControlMode(u));
            }
            // The protocol-01 station has no robot interface.
            Refused(NOT_SUPPORTED, () => Api.SetRobotConfiguration(P01, new CRobotData()));

            // K26 reports exactly one peripheral, a pedal of type PD.
            Assert.True(Eventually(() => Api.GetPeripheralList(K26).Count == 1 && Api.GetPeripheralList(K26)[0].Type == CPeripheralData.PeripheralType.PD), "timed out waiting for the pedal");
            foreach (var (function, delay) in new[] { (CPeripheralData.PeripheralFunction.Extractor, (short)12), (CPeripheralData.PeripheralFunction.Sleep, (short)0) })
            {
                // Read on each pass to copy the identity fields that SetPeripheralInfo has to
                // match. ID 0 is the pedal.
                var pedal = Api.GetPeripheralList(K26)[0];
                Api.SetPeripheralInfo(K26, new CPeripheralData(0)
                {
                    Version = pedal.Version, Hash_MCU_UID = pedal.Hash_MCU_UID, DateTime = pedal.DateTime, Type = pedal.Type, PortAttached = Port.NUM_2,
                    WorkFunction = function, ActivationMode = CPeripheralData.PeripheralActivation.Pulled, DelayTime = delay,
                });
                var back = Api.GetPeripheralList(K26)[0];
                Assert.Equal((Port.NUM_2, function, CPeripheralData.PeripheralActivation.Pulled, delay), (back.PortAttached, back.WorkFunction, back.ActivationMode, back.DelayTime));
            }
            // Only one peripheral exists, so ID 1 is not found.
            Refused("Peripheral ID not found", () => Api.SetPeripheralInfo(K26, new CPeripheralData(1)));
        }

        [Theory]
        [InlineData(K26)]
        [InlineData(K20)]
        [InlineData(P01)]
        public void TransactionsAndDefaultParameters(string u)
        {
            // Both transactions must be confirmed; an id 1000 past the second is unknown and
            // returns false.
            uint first = Api.SetTransaction(u), second = Api.SetTransaction(u);
            Assert.True(Eventually(() => Api.QueryTransaction(u, first) && Api.QueryTransaction(u, second)), "timed out waiting for both transactions");
            Assert.False(Api.QueryTransaction(u, second + 1000));

            Api.SetStationName(u, "CHANGED");
            Api.SetStationMaxTemp(u, T(3600));
            Api.SetStationMaxPower(u, 100);
            // Restores the station defaults: name SIM-SOLD, maximum temperature 4050 and maximum
            // power 150. The station is left with these values for the tests that follow.
            Api.DefaultStationParameters(u);
            Assert.True(Eventually(() => Api.GetStationName(u) == "SIM-SOLD" && Api.GetStationMaxTemp(u).UTI == 4050 && Api.GetStationMaxPower(u) == 150), "timed out waiting for the default parameters");
        }
    }

    /// <summary>
    /// A caller's subscription and the link reset, with a station and an API of their own: the
    /// test ends the API's subscription to the station events.
    /// </summary>
    [Collection("Simulator")]
    public class SolderingStationEventTests
    {
        /// <summary>
        /// Its own station, separate from the fixture's, so ending the API subscription here
        /// touches no other test.
        /// </summary>
        private const string U = "50D0000000000000000000000000E7E0";

        [Fact]
        public void StationEventsReachTheSubscriberUntilUnsubscribed()
        {
            // Using declarations dispose the session and then the simulator when the test method
            // ends, in reverse order of creation.
            using var sim = new SimulatedStation($"--type SOLD --model DDE_CAP_3 --uuid {U}");
            using var session = new ApiSession();
            var api = session.Api;
            session.WaitConnected(U);

            // Changes made at the station (front panel): 360 °C on port 1, 450 °C on port 2.
            var caller = new StationEvents(U);
            var subscription = api.Subscribe(caller);
            // One change per port, made at the station. The events' order is not assumed, so they
            // are keyed by port below.
            sim.Control("set 51 A80C00");
            sim.Control("set 51 D20F01");
            var first = caller.WaitFor("selected_temp", 8000);
            var second = caller.WaitFor("selected_temp", 8000);
            Assert.NotNull(first);
            Assert.NotNull(second);
            var byPort = new[] { first.Value, second.Value }.ToDictionary(e => e.e.StationPort, e => e.value);
            // The event values are boxed, so the expected int is cast to object for the
            // comparison.
            Assert.Equal((object)3240, byPort[0]);
            Assert.Equal((object)4050, byPort[1]);
            Assert.Equal((3240, 4050), (api.GetPortSelectedTemp(U, Port.NUM_1).UTI, api.GetPortSelectedTemp(U, Port.NUM_2).UTI));

            // After disposing, only the new subscriber gets the next change. The first one must
            // see nothing within 500 ms.
            subscription.Dispose();
            var other = new StationEvents(U);
            using var otherSubscription = api.Subscribe(other);
            sim.Control("set 51 8C0A00");
            Assert.Equal((object)2700, other.WaitFor("selected_temp", 8000)?.value);
            Assert.Null(caller.WaitFor("selected_temp", 500));

            // ResetStation drops the link; the running search finds the station again.
            Assert.False(api.ResetStation("NO-SUCH-STATION"));
            Assert.True(api.ResetStation(U));
            // The session's own events report the disconnection of this station.
            Assert.NotNull(session.Events.WaitFor("disconnection", 8000, U));
            Assert.False(api.StationExists(U));
            // The station reappears as the only entry in the station list, still holding 2700 set
            // before the reset.
            session.WaitConnected(U, 30000);
            Assert.Equal(new[] { U }, api.GetStationList());
            Assert.True(Eventually(() => api.GetPortSelectedTemp(U, Port.NUM_1).UTI == 2700));

            // Unsubscribe ends the API's own subscription: the station still changes, no event comes.
            var last = new StationEvents(U);
            api.Subscribe(last);
            // Called after subscribing last, so even that new subscriber receives nothing, while
            // the getter still shows the change to 3600.
            api.Unsubscribe();
            sim.Control("set 51 100E00");
            Assert.True(Eventually(() => api.GetPortSelectedTemp(U, Port.NUM_1).UTI == 3600));
            Assert.Null(last.WaitFor("selected_temp", 500));
        }
    }
}
