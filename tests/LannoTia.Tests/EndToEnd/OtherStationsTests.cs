/*
 * End-to-end tests drive simulated stations through the API and check what each station reports
 * back. A shared fixture starts six simulated stations of different types, opens one API session
 * and waits for each to connect; the tests then reuse that session. Most tests write a value and
 * read it back, wait with Eventually for values the simulator updates over time, pass an expected
 * message and a call to Refused for out-of-range cases, and send station-side events through the
 * simulator's Control commands. The last class starts its own pair of stations and its own
 * session.
 */
using System;
using System.Linq;
using System.Threading;
using LannoTia.Shared.App.Domain;
using LannoTia.ColabStations.FumeExtractorAuto.Domain;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.TinDispenser;
using Xunit;
using static LannoTia.Stations.Domain.Ports.CStationTools;
using static LannoTia.Stations.Domain.Peripherals.CPeripheralData;
using static LannoTia.Tests.Expect;

namespace LannoTia.Tests.EndToEnd
{
    /// <summary>One API session with a connected station of each type HA, PH, FE, SF, CL and a SOLD.</summary>
    public sealed class OtherStationsFixture : IDisposable
    {
        /// <summary>
        /// Each constant is one station's UUID. The fixture starts and waits on the station by it,
        /// and every API call in the tests addresses that station by it, so each must be unique in
        /// the session.
        /// </summary>
        public const string HA = "4A00000000000000000000000000001A", PH = "4A00000000000000000000000000001B",
            FE = "4A00000000000000000000000000001C", SF = "4A00000000000000000000000000001D",
            CL = "4A00000000000000000000000000001E", SOLD = "4A00000000000000000000000000001F";

        /// <summary>
        /// Holds all six simulated stations so Dispose can stop each one; Sold, Feeder and Cleaner
        /// are the same objects, exposed because tests send Control commands to them.
        /// </summary>
        private readonly SimulatedStation[] _stations;
        internal SimulatedStation Sold { get; }
        internal SimulatedStation Feeder { get; }
        internal SimulatedStation Cleaner { get; }
        internal ApiSession Session { get; }

        /// <summary>
        /// Every station is started before the session is opened, and the constructor then waits
        /// for all six to connect, so no test runs against a station still being discovered.
        /// </summary>
        public OtherStationsFixture()
        {
            // The assignments inside the array initializer store the same SimulatedStation objects
            // in both the array and the Feeder, Cleaner and Sold properties.
            _stations = new[]
            {
                new SimulatedStation($"--type HA --uuid {HA}"), new SimulatedStation($"--type PH --uuid {PH}"),
                new SimulatedStation($"--type FE --uuid {FE}"), Feeder = new SimulatedStation($"--type SF --uuid {SF}"),
                Cleaner = new SimulatedStation($"--type CL --uuid {CL}"), Sold = new SimulatedStation($"--type SOLD --model DDE_CAP_3 --uuid {SOLD}"),
            };
            Session = new ApiSession();
            // WaitConnected is called once per UUID, in order, each with a 60000 limit.
            foreach (string uuid in new[] { HA, PH, FE, SF, CL, SOLD })
                Session.WaitConnected(uuid, 60000);
        }

        /// <summary>
        /// The session is disposed before the simulated stations that it is connected to.
        /// </summary>
        public void Dispose()
        {
            Session.Dispose();
            foreach (var s in _stations) s.Dispose();
        }
    }

    /// <summary>
    /// Both test classes share the "Simulator" xUnit collection, so their tests do not run in
    /// parallel with each other. Through IClassFixture, one fixture instance serves every test in
    /// this class, so settings that one test writes to a station are still there in the next test,
    /// and xUnit does not fix the order of the tests.
    /// </summary>
    [Collection("Simulator")]
    public class OtherStationsTests : IClassFixture<OtherStationsFixture>
    {
        private const string HA = OtherStationsFixture.HA, PH = OtherStationsFixture.PH, FE = OtherStationsFixture.FE,
            SF = OtherStationsFixture.SF, CL = OtherStationsFixture.CL, SOLD = OtherStationsFixture.SOLD;
        private readonly OtherStationsFixture _f;
        /// <summary>
        /// Read through the fixture's session on every use, so all tests share the same API object.
        /// </summary>
        private MILEVIA_API Api => _f.Session.Api;

        public OtherStationsTests(OtherStationsFixture f) { _f = f; }

        /// <summary>
        /// Builds a CTemperature from degrees Celsius; the asserts compare the raw UTI values, not
        /// the temperature objects.
        /// </summary>
        private static CTemperature C(double celsius)
        {
            var t = new CTemperature();
            t.InCelsius(celsius);
            return t;
        }

        [Fact]
        public void HotAirSettingsAndLiveValues()
        {
            var p = Port.NUM_1;
            // Waiting for a nonzero maximum temperature and time-to-stop makes sure the station's
            // data has loaded before anything is written.
            Assert.True(Eventually(() => Api.GetStationMaxTemp(HA).UTI > 0 && Api.GetPortToolTimeToStop(HA, p, GenericStationTools.JT) > 0));
            // Selected values are read back directly, with no wait, and are expected to match what
            // was just written.
            Api.SetPortSelectedTemp(HA, p, C(400));
            Api.SetPortSelectedFlow(HA, p, 700);
            Api.SetPortSelectedExternalTemp(HA, p, C(180));
            Assert.Equal(C(400).UTI, Api.GetPortSelectedTemp(HA, p).UTI);
            Assert.Equal(700, Api.GetPortSelectedFlow(HA, p));
            Assert.Equal(C(180).UTI, Api.GetPortSelectedExternalTemp(HA, p).UTI);
            // The hot-air station is driven on port 1 only, so port 2 is refused.
            Refused("Port not int range", () => Api.SetPortSelectedFlow(HA, Port.NUM_2, 600));

            // The external thermocouple mode takes thermocouple index 0, not the port p used by
            // the level setters.
            Api.SetPortToolExternalTCMode(HA, 0, GenericStationTools.JT, ToolExternalTCMode.PROTECTION);
            Api.SetPortToolTempLevel(HA, p, GenericStationTools.JT, ToolTemperatureLevels.FIRST_LEVEL, C(300));
            Api.SetPortToolFlowLevel(HA, p, GenericStationTools.JT, ToolTemperatureLevels.SECOND_LEVEL, 650);
            Api.SetPortToolExternalTempLevel(HA, p, GenericStationTools.JT, ToolTemperatureLevels.THIRD_LEVEL, C(320));
            Api.SetPortToolTimeToStop(HA, p, GenericStationTools.JT, 120);
            Api.SetPortToolStartMode(HA, p, GenericStationTools.JT, new CToolStartMode { ToolButton = OnOff._OFF, Pedal = PedalAction.PULSE });
            Assert.Equal(ToolExternalTCMode.PROTECTION, Api.GetPortToolExternalTCMode(HA, 0, GenericStationTools.JT));
            Assert.Equal(C(300).UTI, Api.GetPortToolTempLevel(HA, p, GenericStationTools.JT, ToolTemperatureLevels.FIRST_LEVEL).UTI);
            Assert.Equal(650, Api.GetPortToolFlowLevel(HA, p, GenericStationTools.JT, ToolTemperatureLevels.SECOND_LEVEL));
            Assert.Equal(C(320).UTI, Api.GetPortToolExternalTempLevel(HA, p, GenericStationTools.JT, ToolTemperatureLevels.THIRD_LEVEL).UTI);
            Assert.Equal(120, Api.GetPortToolTimeToStop(HA, p, GenericStationTools.JT));
            // A disabled level's temperature, 65535, passes the range check.
            Api.SetPortToolLevels_HA(HA, p, GenericStationTools.JT, OnOff._ON, ToolTemperatureLevels.FIRST_LEVEL, OnOff._ON, C(300), 600, C(150),
                                     OnOff._ON, C(350), 650, C(200), OnOff._OFF, new CTemperature(65535), 700, C(320));
            // The combined levels call overwrote the third level that was set individually to
            // C(320) earlier in the test; a disabled level reads back with its raw UTI value,
            // 65535.
            Assert.Equal(65535, Api.GetPortToolTempLevel(HA, p, GenericStationTools.JT, ToolTemperatureLevels.THIRD_LEVEL).UTI);
            // The start mode set earlier in the test survives SetPortToolLevels_HA.
            var start = Api.GetPortToolStartMode(HA, p, GenericStationTools.JT);
            Assert.Equal((OnOff._OFF, PedalAction.PULSE), (start.ToolButton, start.Pedal));

            Api.SetStationMaxFlow(HA, 900);
            Api.SetStationMinFlow(HA, 200);
            Api.SetStationMaxExternalTemp(HA, C(400));
            Api.SetStationMinExternalTemp(HA, C(50));
            // The minimum flow of 200 is set after the maximum of 900, and both are read back
            // together as a tuple.
            Assert.Equal((900, 200), (Api.GetStationMaxFlow(HA), Api.GetStationMinFlow(HA)));
            Assert.Equal((C(400).UTI, C(50).UTI), (Api.GetStationMaxExternalTemp(HA).UTI, Api.GetStationMinExternalTemp(HA).UTI));
            // A maximum flow of 1200 is refused with a flow range message, not a port message.
            Refused("Flow out of range", () => Api.SetStationMaxFlow(HA, 1200));

            // The suction status is read back at once. The heater, actual temperature, actual flow
            // and thermocouple readings change only as the simulator runs, so they are polled.
            Api.SetPortSuctionStatus(HA, p, OnOff._ON);
            Api.SetPortHeaterStatus(HA, p, OnOff._ON);
            Assert.Equal(OnOff._ON, Api.GetPortSuctionStatus(HA, p));
            // The thresholds sit below the set points to allow for ramp-up: more than 200 °C
            // against a selected 400 °C, flow above 600 against 700, and the external thermocouple
            // above 100 °C against 180 °C.
            Assert.True(Eventually(() => Api.GetPortHeaterStatus(HA, p) == OnOff._ON && Api.GetPortHeaterRequestedStatus(HA, p) == OnOff._ON
                                         && Api.GetPortSuctionRequestedStatus(HA, p) == OnOff._ON && Api.GetPortActualTemp(HA, p).UTI > C(200).UTI
                                         && Api.GetPortActualFlow(HA, p) > 600 && Api.GetStationActualExternalTCTemp(HA, 0).UTI > C(100).UTI));
            Assert.Equal(1, Api.GetExtTcCount(HA));
            Assert.True(Api.GetExternalTcIsconnected(HA, 0));
            // Once the heater runs, the time-to-stop countdown must be above 0 and no more than
            // the 120 set for the tool.
            Assert.True(Api.GetPortTimeToStopStatus(HA, p) is > 0 and <= 120);

            Api.SetPortHeaterStatus(HA, p, OnOff._OFF);
            // When the heater is switched off, the port is expected to enter cooling.
            Assert.True(Eventually(() => Api.GetPortHeaterStatus(HA, p) == OnOff._OFF && Api.GetPortCoolingStatus(HA, p) == OnOff._ON));
        }

        [Fact]
        public void PreheaterPowerModesZonesHeaterAndExternalThermocouples()
        {
            var p = Port.NUM_1;
            // Waits until the preheater reports its maximum power, its time-to-stop and a selected
            // temperature for external thermocouple 1.
            Assert.True(Eventually(() => Api.GetStationMaxPower(PH) > 0 && Api.GetPortTimeToStop(PH, p) > 0 && Api.GetStationExternalTCSelectedTemp(PH, 1).UTI > 0));
            Api.SetPortSelectedPower(PH, p, 700);
            // MANUAL_POWER work mode and zone B alone are the conditions the heating check further
            // down relies on.
            Api.SetPortWorkMode(PH, p, PortWorkMode_PH.MANUAL_POWER);
            Api.SetPortActiveZones(PH, p, Zone_PH.ZONE_B);
            Api.SetPortTimeToStop(PH, p, 300);
            Assert.Equal(700, Api.GetPortSelectedPower(PH, p));
            Assert.Equal(PortWorkMode_PH.MANUAL_POWER, Api.GetPortWorkMode(PH, p));
            Assert.Equal(Zone_PH.ZONE_B, Api.GetPortActiveZones(PH, p));
            Assert.Equal(300, Api.GetPortTimeToStop(PH, p));
            Refused("Power out of range", () => Api.SetPortSelectedPower(PH, p, 1200));
            // The preheater has one port here, so a zone change on port 2 is refused.
            Refused("Port not int range", () => Api.SetPortActiveZones(PH, Port.NUM_2, Zone_PH.BOTH));

            // Unlike the thermocouple getters, this setter takes the mode before the thermocouple
            // index.
            Api.SetStationExternalTCMode(PH, ToolExternalTCMode.PROTECTION, 1);
            Api.SetStationExternalTCSelectedTemp(PH, 1, C(200));
            Assert.Equal(ToolExternalTCMode.PROTECTION, Api.GetStationExternalTCMode(PH, 1));
            Assert.Equal(C(200).UTI, Api.GetStationExternalTCSelectedTemp(PH, 1).UTI);
            Assert.Equal(LannoTia.Stations.Domain.Thermocouple.TC_Warning.OK, Api.GetStationExternalTCWarning(PH, 1));
            // Four external thermocouples are reported, so index 4 is refused and the valid
            // indexes are 0 to 3.
            Assert.Equal(4, Api.GetExtTcCount(PH));
            Refused("Port not int range", () => Api.GetStationExternalTCMode(PH, 4));

            Api.SetPortHeaterStatus(PH, p, OnOff._ON);
            // With only zone B active, zone B must be on and zone A off, actual power must exceed
            // 600 against the selected 700, and the countdown must stay within the 300 set above.
            // Thermocouple 0 is also expected to read hotter than thermocouple 1.
            Assert.True(Eventually(() => Api.GetPortHeaterStatus(PH, p) == OnOff._ON && Api.GetPortZoneBStatus(PH, p) == OnOff._ON
                                         && Api.GetPortZoneAStatus(PH, p) == OnOff._OFF && Api.GetPortActualPower(PH, p) > 600
                                         && Api.GetPortTimeToStopStatus(PH, p) is > 0 and <= 300
                                         && Api.GetStationActualExternalTCTemp(PH, 0).UTI > Api.GetStationActualExternalTCTemp(PH, 1).UTI));
            Api.SetPortHeaterStatus(PH, p, OnOff._OFF);
            // After the heater is turned off, actual power must fall below 100.
            Assert.True(Eventually(() => Api.GetPortHeaterStatus(PH, p) == OnOff._OFF && Api.GetPortActualPower(PH, p) < 100));
        }

        [Fact]
        public void PreheaterProfileIsReadAndWritten()
        {
            // Polls until the first profile has data and its body holds three points, because the
            // profile arrives after connection.
            Assert.True(Eventually(() => Api.GetProfileList(PH)[0].Data.Length > 0 && Profile(PH)["Points"].Count() == 3));
            var json = Profile(PH);
            Assert.Equal(60, (int)json["Points"][1]["Time"]);

            // The profile document has a _Type, a _V and a body under "_"; the body gives two
            // points, a TCRegulation value and teach data.
            var profile = Newtonsoft.Json.Linq.JObject.Parse(@"{ ""_Type"": ""PROFILE_PH"", ""_V"": ""1"", ""_"": { ""Consign"": 1, ""TCRegulation"": 1,
                ""Points"": [ { ""Time"": 0, ""ETemp2"": 1000 }, { ""Time"": 90, ""ETemp2"": 1800 } ], ""Interval_Teach"": 2, ""Points_Teach"": [ { ""Power"": 300 } ] } }");
            // The profile is sent as ASCII-encoded JSON with an empty name, and SetProfile reports
            // acceptance as a bool.
            Assert.True(Api.SetProfile(PH, new LannoTia.Stations.Domain.Profiles.CProfileData { Name = "", Data = System.Text.Encoding.ASCII.GetBytes(profile.ToString()) }));
            // The new profile is seen only when the station reports it back, so the test polls
            // until the body holds two points.
            Assert.True(Eventually(() => Profile(PH)["Points"].Count() == 2));
            json = Profile(PH);
            Assert.Equal((1, 90, 1800), ((int)json["TCRegulation"], (int)json["Points"][1]["Time"], (int)json["Points"][1]["ETemp2"]));
            Assert.Equal((2, 300), ((int)json["Interval_Teach"], (int)json["Points_Teach"][0]["Power"]));
            // A profile whose _Type is PROFILE_SOLD is not accepted by the preheater, and
            // SetProfile returns false.
            Assert.False(Api.SetProfile(PH, new LannoTia.Stations.Domain.Profiles.CProfileData { Name = "", Data = System.Text.Encoding.ASCII.GetBytes(@"{ ""_Type"": ""PROFILE_SOLD"", ""_"": {} }") }));
        }

        [Fact]
        public void APreheaterWithOneThermocoupleStaysConnectedAndReportsIt()
        {
            // This extra preheater has its own UUID and joins the shared session. The using
            // declaration stops it at the end of the test.
            const string PH1 = "4A000000000000000000000000000020";
            using var station = new SimulatedStation($"--type PH --model PH_X_1 --uuid {PH1}");
            _f.Session.WaitConnected(PH1);

            // The one-thermocouple model is expected to report an ETemp1 field in its profile
            // body.
            Assert.True(Eventually(() => Api.GetStationActualExternalTCTemp(PH1, 0).UTI > 0 && Profile(PH1)["ETemp1"] != null));
            Assert.Equal(1, Api.GetExtTcCount(PH1));
            // With one thermocouple, index 1 is already refused.
            Refused("Port not int range", () => Api.GetStationActualExternalTCTemp(PH1, 1));
            // WaitFor returns null when no disconnection event arrives for PH1 within 2000, which
            // is how the test shows the station stayed connected.
            Assert.Null(_f.Session.Events.WaitFor("disconnection", 2000, PH1));
        }

        /// <summary>
        /// Parses the first profile's ASCII data as JSON and returns its "_" body; it reads index 0
        /// of the profile list, so the station must already report at least one profile.
        /// </summary>
        private Newtonsoft.Json.Linq.JToken Profile(string uuid) =>
            Newtonsoft.Json.Linq.JObject.Parse(System.Text.Encoding.ASCII.GetString(Api.GetProfileList(uuid)[0].Data))["_"];

        [Fact]
        public void FumeExtractorSuctionIntakesPedalAndFilter()
        {
            Port p1 = Port.NUM_1, p2 = Port.NUM_2;
            // Waits for the extractor's start values: medium suction on port 1, a stand delay of
            // 30 on port 2, a filter status above 0 and hold-down pedal action on port 2.
            Assert.True(Eventually(() => Api.GetPortSuctionLevel(FE, p1) == SuctionLevel.MEDIUM && Api.GetPortSuctionDelay(FE, p2, ToolStatus_FE.STAND) == 30
                                         && Api.GetPortFilterStatus(FE, p1) > 0 && Api.GetPortActivationPedal(FE, p2) == PedalAction.HOLD_DOWN));
            Assert.Equal(600, Api.GetPortSelectedFlow(FE, p1));
            // Flow and suction level written to port 1 are read back on port 2 as well, so these
            // settings act on the whole station. Delays, stand intakes and pedal action stay per
            // port.
            Api.SetPortSelectedFlow(FE, p1, 800);
            Api.SetPortSuctionLevel(FE, p1, SuctionLevel.LOW);
            Api.SetPortSuctionDelay(FE, p2, ToolStatus_FE.STAND, 45);
            Api.SetPortSuctionDelay(FE, p2, ToolStatus_FE.WORK, 10);
            Api.SetPortStandIntakes(FE, p2, 2);
            Api.SetPortActivationPedal(FE, p2, PedalAction.PULSE);
            Api.SetPortPedalMode(FE, p2, (PedalMode)1);                // the enum names only mode 0
            Assert.Equal((800, 800), (Api.GetPortSelectedFlow(FE, p1), Api.GetPortSelectedFlow(FE, p2)));
            Assert.Equal(SuctionLevel.LOW, Api.GetPortSuctionLevel(FE, p2));
            // Port 1 keeps its own work delay of 5 while port 2 changes.
            Assert.Equal((45, 10, 5), (Api.GetPortSuctionDelay(FE, p2, ToolStatus_FE.STAND), Api.GetPortSuctionDelay(FE, p2, ToolStatus_FE.WORK), Api.GetPortSuctionDelay(FE, p1, ToolStatus_FE.WORK)));
            Assert.Equal((2, 0), (Api.GetPortStandIntakes(FE, p2), Api.GetPortStandIntakes(FE, p1)));
            Assert.Equal((PedalAction.PULSE, PedalAction.HOLD_DOWN), (Api.GetPortActivationPedal(FE, p2), Api.GetPortActivationPedal(FE, p1)));
            Assert.Equal(((PedalMode)1, PedalMode.Pressed), (Api.GetPortPedalMode(FE, p2), Api.GetPortPedalMode(FE, p1)));
            // Port 1 reports no pedal connected.
            Assert.Equal(OnOff._OFF, Api.GetPortPedalConnectedStatus(FE, p1));
            // The extractor has two ports, so port 3 is refused.
            Refused("Port not int range", () => Api.SetPortSuctionLevel(FE, Port.NUM_3, SuctionLevel.HIGH));

            Api.SetPortWorkIntakeActivation(FE, p2, OnOff._ON);
            Api.SetStationContinuousSuction(FE, OnOff._ON);
            // Work intake activation was set for port 2 only, so port 1 still reads off.
            Assert.Equal((OnOff._ON, OnOff._OFF), (Api.GetPortIntakeActivation(FE, p2, ToolStatus_FE.WORK), Api.GetPortIntakeActivation(FE, p1, ToolStatus_FE.WORK)));
            Assert.Equal(OnOff._ON, Api.GetStationContinuousSuction(FE));
            Api.SetPortWorkIntakeActivation(FE, p2, OnOff._OFF);
            Api.SetStationContinuousSuction(FE, OnOff._OFF);
            Assert.Equal((OnOff._OFF, OnOff._OFF), (Api.GetPortIntakeActivation(FE, p2, ToolStatus_FE.WORK), Api.GetStationContinuousSuction(FE)));

            Api.ResetPortFilter(FE, p1);
            // The filter is reset through port 1 but checked through port 2, so the filter status
            // is shared by both ports.
            Assert.Equal(0, Api.GetPortFilterStatus(FE, p2));

            // A new count of work intakes restarts the extractor: it is dropped and found again.
            Refused("Port not int range", () => Api.SetStationPortWorkIntakes(FE, 3));
            // The extractor is expected to disconnect within 5000 and reconnect within 60000. The
            // LOW suction level set earlier in the test must survive the restart.
            Api.SetStationPortWorkIntakes(FE, 2);
            Assert.NotNull(_f.Session.Events.WaitFor("disconnection", 5000, FE));
            _f.Session.WaitConnected(FE, 60000);
            Assert.True(Eventually(() => Api.GetPortSuctionLevel(FE, p1) == SuctionLevel.LOW));
        }

        [Fact]
        public void SolderFeederModesFeedingProgramsAndTinCounter()
        {
            var p = Port.NUM_1;
            // Waits for the feeder's programs, its speed, the concatenated program list and the
            // global tin counter before any change is made.
            Assert.True(Eventually(() => Api.GetStationProgram(SF, 3).Name == "PROG3" && Api.GetPortSpeed(SF, p).ToMillimetersPerSecond() > 0
                                         && Api.GetStationConcatenateProgramList(SF)[0] == 1 && Api.GetPortToolTinLength(SF, p, CountersData.CounterTypes.GLOBAL_COUNTER) > 0));
            Assert.Equal(DispenserMode.CONTINUOUS, Api.GetPortDispenserMode(SF, p));
            var speed = new CSpeed();
            speed.InMillimetersPerSecond(20);
            var length = new CLength();
            length.InMillimeters(25.5);
            Api.SetPortSpeed(SF, p, speed);
            Api.SetPortLength(SF, p, length);
            // Switching the length units to inches leaves the millimetre conversions unchanged, so
            // the reads below still compare in millimetres.
            Api.SetStationLengthUnits(SF, CLength.LengthUnit.Inches);
            // The third argument checks the doubles to 3 decimal places, which absorbs rounding
            // from unit conversion.
            Assert.Equal(20, Api.GetPortSpeed(SF, p).ToMillimetersPerSecond(), 3);
            Assert.Equal(25.5, Api.GetPortLength(SF, p).ToMillimeters(), 3);
            Assert.Equal(CLength.LengthUnit.Inches, Api.GetStationLengthUnits(SF));

            Api.SetStationProgram(SF, 5, new CProgramDispenserData { Name = "MINE", Length_1 = 120, Speed_1 = 80, Length_2 = 40, Speed_2 = 60 });
            Api.DeleteStationProgram(SF, 2);
            Api.SetStationConcatenateProgramList(SF, new byte[] { 5, 1, 3 });
            var mine = Api.GetStationProgram(SF, 5);
            // A program that is written back is enabled, and the third segment that was never
            // given reads 0.
            Assert.Equal(("MINE", OnOff._ON, 120, 80, 40, 60, 0), (mine.Name, mine.Enabled, (int)mine.Length_1, (int)mine.Speed_1, (int)mine.Length_2, (int)mine.Speed_2, (int)mine.Length_3));
            // A deleted program is kept with Enabled off rather than removed.
            Assert.Equal(OnOff._OFF, Api.GetStationProgram(SF, 2).Enabled);
            // The three programs written come back followed by 0, so only the first four entries
            // are compared.
            Assert.Equal(new byte[] { 5, 1, 3, 0 }, Api.GetStationConcatenateProgramList(SF).Take(4));
            // Program 36 is out of range.
            Refused("Program not in range", () => Api.GetStationProgram(SF, 36));
            // A name of nine characters is refused, while the four-character "MINE" was accepted.
            Refused("Invalid name", () => Api.SetStationProgram(SF, 6, new CProgramDispenserData { Name = "NINE CHAR" }));

            // Entering PROGRAM mode with program 5 also makes 5 the station's selected program.
            Api.SetPortDispenserMode(SF, p, DispenserMode.PROGRAM, 5);
            Assert.Equal((DispenserMode.PROGRAM, (byte)5), (Api.GetPortDispenserMode(SF, p), Api.GetStationSelectedProgram(SF)));
            Api.SetPortDispenserMode(SF, p, DispenserMode.CONTINUOUS);
            Assert.Equal(DispenserMode.CONTINUOUS, Api.GetPortDispenserMode(SF, p));

            long tin = Api.GetPortToolTinLength(SF, p, CountersData.CounterTypes.GLOBAL_COUNTER);
            // Thanks to the fixture's usage history, the partial counter starts below the global
            // one.
            Assert.True(Api.GetPortToolTinLength(SF, p, CountersData.CounterTypes.PARTIAL_COUNTER) < tin);
            _f.Feeder.Control("solder 1.5");
            Assert.True(Eventually(() => Api.GetPortFeedingState(SF, p) == OnOff._ON && Api.GetPortFeedingLength(SF, p).ToMillimeters() > 0));
            // Feeding in continuous mode must first start, then stop with a fed length between 28
            // and 31 mm.
            Assert.True(Eventually(() => Api.GetPortFeedingState(SF, p) == OnOff._OFF && Api.GetPortFeedingLength(SF, p).ToMillimeters() is >= 28 and <= 31));
            Api.SetPortDispenserMode(SF, p, DispenserMode.DISCONTINUOUS);
            _f.Feeder.Control("solder 0.5");
            Assert.True(Eventually(() => Api.GetPortFeedingState(SF, p) == OnOff._ON));
            // In discontinuous mode the finished feed is checked as a percentage, between 35 and
            // 42.
            Assert.True(Eventually(() => Api.GetPortFeedingState(SF, p) == OnOff._OFF && Api.GetPortFeedingPercent(SF, p) is >= 35 and <= 42));

            // The partial reset must bring the partial counter to 0 and leave the global tin
            // length exactly as before.
            Api.ResetPortToolStationPartialCounters(SF, p);
            Assert.True(Eventually(() => Api.GetPortToolTinLength(SF, p, CountersData.CounterTypes.PARTIAL_COUNTER) == 0));
            Assert.Equal(tin, Api.GetPortToolTinLength(SF, p, CountersData.CounterTypes.GLOBAL_COUNTER));
        }

        [Fact]
        public void CleanerModeMotorsAndDoor()
        {
            var p = Port.NUM_1;
            // The cleaner starts in DETECTION mode, and the test returns it to that mode and the
            // motors to off.
            Assert.True(Eventually(() => Api.GetPortCleanerMode(CL, p) == CleanerMode.DETECTION));
            Api.SetPortCleanerMode(CL, p, CleanerMode.CONTINUOUS);
            Api.SetPortMotorsState(CL, p, OnOff._ON);
            Assert.Equal((CleanerMode.CONTINUOUS, OnOff._ON), (Api.GetPortCleanerMode(CL, p), Api.GetPortMotorsState(CL, p)));
            Api.SetPortCleanerMode(CL, p, CleanerMode.DETECTION);
            Api.SetPortMotorsState(CL, p, OnOff._OFF);
            Assert.Equal((CleanerMode.DETECTION, OnOff._OFF), (Api.GetPortCleanerMode(CL, p), Api.GetPortMotorsState(CL, p)));
            Refused("Port not int range", () => Api.SetPortMotorsState(CL, Port.NUM_2, OnOff._ON));

            // The door reads off while closed; the open and closed Control commands drive it on
            // and back off.
            Assert.Equal(OnOff._OFF, Api.GetPortDoorsState(CL, p));
            _f.Cleaner.Control("door open");
            Assert.True(Eventually(() => Api.GetPortDoorsState(CL, p) == OnOff._ON));
            _f.Cleaner.Control("door closed");
            Assert.True(Eventually(() => Api.GetPortDoorsState(CL, p) == OnOff._OFF));
        }

        /// <summary>The stations have been in use for a while: 14400 minutes plugged on port 1 (more on
        /// port 2), 10 % of every counter since the last partial reset.</summary>
        [Fact]
        public void CountersOfPreheaterFumeExtractorAndCleanerAndTheirPartialReset()
        {
            var g = CountersData.CounterTypes.GLOBAL_COUNTER;
            var part = CountersData.CounterTypes.PARTIAL_COUNTER;
            Port p1 = Port.NUM_1, p2 = Port.NUM_2;
            // Waits until the counters of all three stations are loaded.
            Assert.True(Eventually(() => Api.GetPortToolPluggedMinutes(PH, p1, g) > 0 && Api.GetPortToolPluggedMinutes(FE, p2, g) > 0
                                         && Api.GetPortToolPluggedMinutes(CL, p1, g) > 0 && Api.GetPortDoorOpenCycles(CL, p1, part) > 0));
            // Each window allows a few minutes of counting while the simulator runs: 14400 plugged
            // minutes, 1440 partial (10 %), and 2880 work-temperature minutes (20 %).
            Assert.InRange(Api.GetPortToolPluggedMinutes(PH, p1, g), 14400, 14405);
            Assert.InRange(Api.GetPortToolPluggedMinutes(PH, p1, part), 1440, 1445);
            Assert.InRange(Api.GetPortToolWorkTemperatureMinutes(PH, p1, g), 2880, 2885);
            Assert.InRange(Api.GetPortToolWorkPowerCycles(PH, p1, g), 576, 578);
            // Idle minutes must equal plugged minutes minus work-power, work-temperature and
            // work-profile minutes.
            Assert.Equal(Api.GetPortToolPluggedMinutes(PH, p1, g) - Api.GetPortToolWorkPowerMinutes(PH, p1, g) - Api.GetPortToolWorkTemperatureMinutes(PH, p1, g)
                         - Api.GetPortToolWorkProfileMinutes(PH, p1, g), Api.GetPortToolIdleMinutes(PH, p1, g));

            // Port 2 of the extractor has 1375 plugged minutes more than port 1.
            Assert.InRange(Api.GetPortToolPluggedMinutes(FE, p2, g), 14400 + 1375, 14405 + 1375);
            Assert.InRange(Api.GetPortToolStandIntakeMinutes(FE, p1, g), 2880, 2885);
            Assert.InRange(Api.GetPortToolWorkCycles(FE, p1, part), 58, 60);

            // The cleaner's 6480 continuous-mode minutes are 45 % of 14400, and its 288 partial
            // detection-mode minutes are 10 % of 2880.
            Assert.InRange(Api.GetPortToolCleaningContinuousModeMinutes(CL, p1, g), 6480, 6485);
            Assert.InRange(Api.GetPortToolCleaningDetectionModeMinutes(CL, p1, part), 288, 290);
            Assert.InRange(Api.GetPortToolWorkCycles(CL, p1, g), 576, 580);
            Assert.InRange(Api.GetPortDoorOpenCycles(CL, p1, g), 144, 146);
            // The cleaner has one port, so port 2 is refused.
            Refused("Port not int range", () => Api.GetPortToolPluggedMinutes(CL, p2, g));

            // Reset is called for port 1 only, yet the extractor's port 2 partial counter is also
            // expected to read 0.
            foreach (string uuid in new[] { PH, FE, CL })
                Api.ResetPortToolStationPartialCounters(uuid, p1);
            Assert.True(Eventually(() => Api.GetPortToolPluggedMinutes(PH, p1, part) == 0 && Api.GetPortToolWorkPowerCycles(PH, p1, part) == 0
                                         && Api.GetPortToolPluggedMinutes(FE, p2, part) == 0 && Api.GetPortToolWorkCycles(FE, p1, part) == 0
                                         && Api.GetPortToolPluggedMinutes(CL, p1, part) == 0 && Api.GetPortDoorOpenCycles(CL, p1, part) == 0));
            // Partial resets leave the global counters in their window.
            Assert.InRange(Api.GetPortToolPluggedMinutes(PH, p1, g), 14400, 14405);
        }

        [Fact]
        public void FumeExtractorFollowsTheLinkedSolderingToolOutOfItsStand()
        {
            Port p1 = Port.NUM_1, p2 = Port.NUM_2;
            var w = ToolStatus_FE.WORK;
            // Each configuration links an extractor port to a port of the soldering station.
            var iron = new FEAutoWorkingConfiguration { FaeUUID = FE, FaePort = p1, StationUUID = SOLD, StationPort = p1 };
            var emptyPort = new FEAutoWorkingConfiguration { FaeUUID = FE, FaePort = p2, StationUUID = SOLD, StationPort = p2 };
            // The soldering station must report a tool resting in its stand on port 1 before the
            // links are made.
            Assert.True(Eventually(() => Api.GetPortStandStatus(SOLD, p1) == OnOff._ON && Api.GetPortToolID(SOLD, p1) != GenericStationTools.NO_TOOL));
            Api.SetFEAutoWorkingConfiguration(null, iron);
            Api.SetFEAutoWorkingConfiguration(null, emptyPort);
            // The third call adds a configuration equal to iron, and the list still holds two
            // entries.
            Api.SetFEAutoWorkingConfiguration(null, new FEAutoWorkingConfiguration { FaeUUID = FE, FaePort = p1, StationUUID = SOLD, StationPort = p1 });
            Assert.Equal(2, Api.GetFEAutoWorkingConfigurationList(null).Count);
            // The finally block removes the links and puts the tools back in their stands, because
            // the fixture's stations carry over to other tests.
            try
            {
                _f.Sold.Control("stand off");
                _f.Sold.Control("stand off 1");
                // Taking the tool out of its stand switches on the work intake of the linked
                // extractor port.
                Assert.True(Eventually(() => Api.GetPortIntakeActivation(FE, p1, w) == OnOff._ON));
                Assert.Equal(OnOff._OFF, Api.GetPortIntakeActivation(FE, p2, w));   // no tool on the soldering station's port 2

                _f.Sold.Control("stand on");
                // Putting the tool back switches the intake off.
                Assert.True(Eventually(() => Api.GetPortIntakeActivation(FE, p1, w) == OnOff._OFF));

                Api.DeleteFEAutoWorkingConfiguration(null, new FEAutoWorkingConfiguration { FaeUUID = FE, FaePort = p1, StationUUID = SOLD, StationPort = p1 });
                // Deleting with a new object equal in value removes iron, and the single remaining
                // entry equals emptyPort.
                Assert.Equal(emptyPort, Assert.Single(Api.GetFEAutoWorkingConfigurationList(null)));
                _f.Sold.Control("stand off");
                Assert.True(Eventually(() => Api.GetPortStandStatus(SOLD, p1) == OnOff._OFF));
                // Eventually cannot show that something never happens, so the test sleeps 1500 and
                // then checks that the unlinked port stayed off.
                Thread.Sleep(1500);
                Assert.Equal(OnOff._OFF, Api.GetPortIntakeActivation(FE, p1, w));
            }
            finally
            {
                // Deleting iron again is part of the cleanup that also runs when an assert fails
                // partway.
                Api.DeleteFEAutoWorkingConfiguration(null, iron);
                Api.DeleteFEAutoWorkingConfiguration(null, emptyPort);
                _f.Sold.Control("stand on");
                _f.Sold.Control("stand on 1");
            }
        }
    }

    [Collection("Simulator")]
    public class FumeExtractorAutoTests
    {
        /// <summary>
        /// This class has its own UUIDs and its own session, so dropping its soldering station does
        /// not touch the shared fixture.
        /// </summary>
        private const string FE = "4A000000000000000000000000000021", SOLD = "4A000000000000000000000000000022";

        [Fact]
        public void TheExtractorStopsWhenItsLinkedSolderingStationIsDropped()
        {
            // The using declarations dispose in reverse order: the session first, then both
            // stations.
            using var extractor = new SimulatedStation($"--type FE --uuid {FE}");
            using var sold = new SimulatedStation($"--type SOLD --model DDE_CAP_3 --uuid {SOLD}");
            using var session = new ApiSession();
            var api = session.Api;
            var p = Port.NUM_1;
            session.WaitConnected(FE);
            session.WaitConnected(SOLD);
            Assert.True(Eventually(() => api.GetPortToolID(SOLD, p) != GenericStationTools.NO_TOOL));
            // The null first argument is passed here just as in the shared-fixture test.
            api.SetFEAutoWorkingConfiguration(null, new FEAutoWorkingConfiguration { FaeUUID = FE, FaePort = p, StationUUID = SOLD, StationPort = p });
            sold.Control("stand off");
            Assert.True(Eventually(() => api.GetPortIntakeActivation(FE, p, ToolStatus_FE.WORK) == OnOff._ON));

            sold.Control("mute");   // so that the search does not find it again
            // ResetStation must return true, then a disconnection of the soldering station is
            // expected within 5000.
            Assert.True(api.ResetStation(SOLD));

            Assert.NotNull(session.Events.WaitFor("disconnection", 5000, SOLD));
            // Once its linked soldering station has been dropped, the extractor switches its work
            // intake off.
            Assert.True(Eventually(() => api.GetPortIntakeActivation(FE, p, ToolStatus_FE.WORK) == OnOff._OFF));
        }
    }
}
