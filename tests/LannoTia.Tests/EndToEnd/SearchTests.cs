/*
 * Starts simulated stations and checks what the MILEVIA_API search reports about them: the
 * identity of found soldering and hot-air stations, how a boot-mode search treats stations in and
 * out of their boot loader, dropping a silent station, stopping the search, and the Ethernet
 * search. Most tests list pty-backed simulators that an ApiSession then finds over USB. The
 * Ethernet test instead runs a TCP simulator in another network namespace. Where a simulator
 * starts relative to the session decides what the search can find, as StopSearchStopsFinding
 * shows.
 */
using System;
using LannoTia.Search.Domain;
using LannoTia.Stations.Domain.Station;
using Xunit;
using static LannoTia.Tests.Expect;

namespace LannoTia.Tests.EndToEnd
{
    /// <summary>
    /// Runs one test at a time with the other simulator tests, because the listed-port variable is
    /// shared by the whole process.
    /// </summary>
    [Collection("Simulator")]
    public class SearchTests
    {
        /// <summary>
        /// Station UUIDs handed to the simulators with --uuid; the tests look stations up by them.
        /// </summary>
        private const string SOLD = "50D0000000000000000000000000000A";
        private const string HA = "4A00000000000000000000000000000B";

        [Fact]
        public void SolderingAndHotAirStationsAreFoundOverUsbWithTheirIdentity()
        {
            using var sold = new SimulatedStation($"--type SOLD --model DDE_CAP26_7 --uuid {SOLD}");
            using var ha = new SimulatedStation($"--type HA --model JTSE_X_1 --uuid {HA}");
            using var session = new ApiSession();
            var api = session.Api;

            // Each wait takes only that station's own connection event, so the order in which the
            // two stations connect does not matter.
            session.WaitConnected(SOLD);
            session.WaitConnected(HA);

            Assert.Equal(eStationType.SOLD, api.GetStationType(SOLD));
            // The model DDE_CAP26_7 is expected to split into model DDE, type CAP26 and version 7,
            // on protocol 02.
            Assert.Equal(("02", "DDE", "CAP26", 7), (api.GetStationProtocol(SOLD), api.GetStationModel(SOLD), api.GetStationModelType(SOLD), api.GetStationModelVersion(SOLD)));
            Assert.Equal(2, api.GetPortCount(SOLD));
            Assert.Equal("U", api.GetStationConnectionType(SOLD));
            Assert.Equal(eStationType.HA, api.GetStationType(HA));
            Assert.Equal("JTSE", api.GetStationModel(HA));
            Assert.Equal(1, api.GetPortCount(HA));
            Assert.Equal(2, api.GetStationCount());
            // The list is sorted ordinally first so the check does not depend on the order the API
            // returns; "4A…" sorts before "50D…".
            Assert.Equal(new[] { HA, SOLD }, Sorted(api.GetStationList()));
        }

        /// <summary>
        /// Sorts the given array in place and returns that same array.
        /// </summary>
        private static string[] Sorted(string[] list)
        {
            Array.Sort(list, StringComparer.Ordinal);
            return list;
        }

        [Fact]
        public void ABootModeSearchFindsAStationInItsBootLoader()
        {
            using var boot = new SimulatedStation("--type BOOT --sw 2000001 --hw 0000003");
            using var session = new ApiSession(SearchMode.USB, bootMode: true);

            var e = session.Events.WaitFor("connectionboot", 30000);

            Assert.NotNull(e);
            string uuid = e.Value.e.StationId;
            // The expected id joins the library-side port path, the software version and the
            // hardware version with underscores.
            Assert.Equal($"{boot.LibraryPort}_2000001_0000003", uuid);
            Assert.Equal(eStationType.BOOT, session.Api.GetStationType(uuid));
            Assert.True(session.Api.StationExists(uuid));
            // The boot-loader station is known to StationExists yet left out of GetStationList.
            Assert.Empty(session.Api.GetStationList());
        }

        [Fact]
        public void ABootModeSearchSendsANormalStationOutOfItsBootLoader()
        {
            // --verbose makes the simulator print lines that Printed can search below.
            using var sold = new SimulatedStation($"--type SOLD --model DDE_CAP_3 --uuid {SOLD} --verbose");
            using var session = new ApiSession(SearchMode.USB, bootMode: true);

            // Once the awaited line is printed, one more second without a connection event and an
            // empty list show that the normal station was not reported.
            Assert.True(Eventually(() => sold.Printed("rx 26"), 30000));
            Assert.Null(session.Events.WaitFor("connection", 1000));
            Assert.Empty(session.Api.GetStationList());
        }

        [Fact]
        public void AStationThatStopsAnsweringIsDropped()
        {
            using var sold = new SimulatedStation($"--type SOLD --model DDE_CAP_3 --uuid {SOLD}");
            using var session = new ApiSession();
            session.WaitConnected(SOLD);

            // After "mute", the station must be dropped within 20 s, with a disconnection event
            // carrying its UUID.
            sold.Control("mute");

            var e = session.Events.WaitFor("disconnection", 20000);
            Assert.NotNull(e);
            Assert.Equal(SOLD, e.Value.e.StationId);
            Assert.False(session.Api.StationExists(SOLD));
        }

        [Fact]
        public void StopSearchStopsFinding()
        {
            using var session = new ApiSession();
            // ApiSession starts a USB search by default, so searching is already on here.
            Assert.True(session.Api.IsSearching(SearchMode.USB));

            session.Api.StopSearch(SearchMode.USB);
            // The simulator is started and listed only after the search has stopped, so any find
            // could only come from a search still running.
            using var sold = new SimulatedStation($"--type SOLD --model DDE_CAP_3 --uuid {SOLD}");

            Assert.False(session.Api.IsSearching(SearchMode.USB));
            // Six seconds with no connection event and a zero station count show that nothing was
            // found.
            Assert.Null(session.Events.WaitFor("connection", 6000));
            Assert.Equal(0, session.Api.GetStationCount());
        }

        /// <summary>
        /// The Ethernet search broadcasts on every local subnet, so it runs only inside the network
        /// namespaces that .ci/run makes: this process in one, the simulator (started through
        /// "ip netns exec" in LANNOTIA_TEST_SIM_NETNS) in the other. Elsewhere it does nothing.
        /// </summary>
        [Fact]
        public void TheEthernetSearchFindsAStationInsideNamespaces()
        {
            // An unset or empty variable ends the test at once, and it passes.
            string simNamespace = Environment.GetEnvironmentVariable("LANNOTIA_TEST_SIM_NETNS");
            if (string.IsNullOrEmpty(simNamespace))
                return;

            // This simulator serves TCP and is started through "ip netns exec" in the other
            // namespace, not on a pty pair, so it is never listed.
            var simulator = SimulatedStation.Start($"--tcp 64667 --type SOLD --model DDE_CAP_3 --uuid {SOLD}", $"netns exec {simNamespace}");
            try
            {
                using var session = new ApiSession(SearchMode.ETH);
                session.WaitConnected(SOLD, 40000);
                // Over Ethernet the connection type is expected to be "E", against "U" in the USB
                // test.
                Assert.Equal("E", session.Api.GetStationConnectionType(SOLD));
                Assert.Equal(eStationType.SOLD, session.Api.GetStationType(SOLD));
            }
            finally
            {
                // Stop kills the whole process tree and swallows errors; the finally block runs it
                // even when an assertion fails.
                SimulatedStation.Stop(simulator);
            }
        }
    }
}
