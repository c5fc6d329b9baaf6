using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using LannoTia.Search.Domain;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.UpdateFirmware;
using Xunit;
using static LannoTia.Tests.Expect;

namespace LannoTia.Tests.EndToEnd
{
    /// <summary>
    /// MILEVIA_API.UpdateStations, IsUpdating and GetUpdaterPogress on each update path the library
    /// has: protocol 01 through the boot loader, protocol 02 flash frames, the file-based update of
    /// a station with a secondary micro, and a station found in its boot loader.
    /// </summary>
    [Collection("Simulator")]
    public class FirmwareUpdateTests
    {
        private const string OLD_SW = "1000001";
        private const string NEW_SW = "2000002";

        /// <summary>An image of the given length; the flash path (CUpdateFirmware02) carries no
        /// version, so the simulator reads it from the "SW=" marker inside.</summary>
        private static byte[] Image(int length)
        {
            byte[] image = Enumerable.Range(0, length).Select(i => (byte)(i * 7 + 3)).ToArray();
            byte[] marker = Encoding.ASCII.GetBytes("SW=" + NEW_SW + ";");
            Array.Copy(marker, 0, image, 100, marker.Length);
            return image;
        }

        [Fact]
        public void AProtocol01SolderingStationIsUpdatedThroughItsBootLoader()
        {
            using var sim = new SimulatedStation($"--type SOLD --protocol 01 --model DD_X_2 --sw {OLD_SW}");
            using var session = new ApiSession();
            string uuid = session.WaitConnected(null);

            Update(session, uuid, "DD_X_2", Image(700));

            AssertFoundAgainWithTheNewVersion(session, uuid);
        }

        [Fact]
        public void AProtocol02SolderingStationIsUpdatedWithFlashFrames()
        {
            const string uuid = "50E0000000000000000000000000000C";
            using var sim = new SimulatedStation($"--type SOLD --model PSE_X_4 --uuid {uuid} --sw {OLD_SW}");
            using var session = new ApiSession();
            session.WaitConnected(uuid);

            Update(session, uuid, "PSE_X_4", Image(1000));

            AssertFoundAgainWithTheNewVersion(session, uuid);
        }

        [Fact]
        public void AProtocol02PreheaterIsUpdatedWithFlashFrames()
        {
            const string uuid = "5048000000000000000000000000000D";
            using var sim = new SimulatedStation($"--type PH --model PHSE_X_1 --uuid {uuid} --sw {OLD_SW}");
            using var session = new ApiSession();
            session.WaitConnected(uuid);

            Update(session, uuid, "PHSE_X_1", Image(600));

            AssertFoundAgainWithTheNewVersion(session, uuid);
        }

        [Fact]
        public void ASolderingStationWithASecondaryMicroIsUpdatedWithFiles()
        {
            const string uuid = "50F0000000000000000000000000000E";
            using var sim = new SimulatedStation($"--type SOLD --model DDE_CAP26_7 --secondary IMX_X_2 --uuid {uuid} --sw {OLD_SW}");
            using var session = new ApiSession();
            session.WaitConnected(uuid);
            // The file-based update is chosen once the secondary micro has answered 0x21.
            Assert.True(Eventually(() => session.Api.GetStationFeatures(uuid).FirmwareUpdateWithFile, 10000));

            Update(session, uuid, "DDE_CAP26_7", Image(900));

            AssertFoundAgainWithTheNewVersion(session, uuid);
        }

        [Fact]
        public void AStationFoundInItsBootLoaderIsUpdated()
        {
            using var sim = new SimulatedStation($"--type BOOT --sw {OLD_SW} --hw 0000003");
            using var session = new ApiSession(SearchMode.USB, bootMode: true);
            var found = session.Events.WaitFor("connectionboot", 30000);
            Assert.NotNull(found);
            string uuid = found.Value.e.StationId;

            // CStation_Boot sends no progress events; GetUpdaterPogress gives the progress.
            Update(session, uuid, "DD_X_2", Image(500), progressEvents: false);

            // A boot-mode search only tells a working station to leave its boot loader; the normal
            // search finds the updated station.
            session.Api.StopSearch(SearchMode.USB);
            session.Api.StartSearch(SearchMode.USB);
            string station = session.WaitConnected(null);
            Assert.Equal(NEW_SW, session.Api.GetStationSWversion(station));
        }

        [Fact]
        public void AnUpdateForAStationThatIsNotConnectedIsSkipped()
        {
            using var session = new ApiSession(search: null);
            const string unknown = "00000000000000000000000000000000";

            session.Api.UpdateStations(new List<UpdateStationData>
            {
                new UpdateStationData { StationUUID = unknown, Model = "DDE_CAP26_7", SoftwareVersion = NEW_SW, Firmware = Image(300) },
            });

            Assert.False(session.Api.IsUpdating(unknown));
            Assert.Null(session.Events.WaitFor("update_in_progress", 1000));
        }

        /// <summary>
        /// Starts the update and follows it to its end: IsUpdating is true at once and false when
        /// "update_in_progress" false comes; every progress value, polled or sent as an event, lies
        /// in 0..100 and never falls, and it is 100 at the end; the station is dropped.
        /// </summary>
        private static void Update(ApiSession session, string uuid, string model, byte[] image, bool progressEvents = true)
        {
            var api = session.Api;
            var atEnd = new ProgressAtEnd(api);
            api.Subscribe(atEnd);
            api.UpdateStations(new List<UpdateStationData>
            {
                new UpdateStationData { StationUUID = uuid, Model = model, SoftwareVersion = NEW_SW, Firmware = image },
            });
            Assert.True(api.IsUpdating(uuid), "IsUpdating right after UpdateStations");

            var started = session.Events.WaitFor("update_in_progress", 3000, uuid);
            Assert.Equal(true, started?.value);

            var polled = new List<int>();
            var until = DateTime.Now.AddSeconds(30);
            while (DateTime.Now < until && api.IsUpdating(uuid))
            {
                if (Progress(api, uuid) is int p)
                    polled.Add(p);
                Thread.Sleep(10);
            }

            var ended = session.Events.WaitFor("update_in_progress", 10000, uuid);
            Assert.Equal(false, ended?.value);
            Assert.False(api.IsUpdating(uuid));
            Assert.NotNull(session.Events.WaitFor("disconnection", 5000, uuid));
            Assert.True(Eventually(() => !api.StationExists(uuid), 2000));

            var sent = new List<int>();
            while (session.Events.WaitFor("update_in_progress_value", 0, uuid) is { } e)
                sent.Add((int)e.value);
            string seen = $"polled [{string.Join(",", polled)}], sent [{string.Join(",", sent)}], at the end {atEnd.Value}";
            Assert.True(polled.Count > 0 && polled.Concat(sent).All(p => p >= 0 && p <= 100), seen);
            Assert.True(polled.SequenceEqual(polled.OrderBy(p => p)) && sent.SequenceEqual(sent.OrderBy(p => p)), seen);
            Assert.True(atEnd.Value == 100, seen);
            if (progressEvents)
                Assert.Equal(100, sent.LastOrDefault());
            else
                Assert.Empty(sent);
        }

        /// <summary>Reads GetUpdaterPogress as "update_in_progress" false is sent, while the
        /// station is still held (events reach observers on the sender's thread).</summary>
        private sealed class ProgressAtEnd : IObserver<StationEvent>
        {
            private readonly MILEVIA_API _api;
            public int? Value;
            public ProgressAtEnd(MILEVIA_API api) { _api = api; }
            public void OnNext(StationEvent e)
            {
                if (e.Events.Any(x => x.Item1 == "update_in_progress" && x.Item2 is false))
                    Value = _api.GetUpdaterPogress(e.StationId);
            }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        /// <summary>GetUpdaterPogress of a station that the end of its update has just removed
        /// throws (MILEVIA_API uses the station without a null check); that sample is skipped.</summary>
        private static int? Progress(MILEVIA_API api, string uuid)
        {
            try { return api.GetUpdaterPogress(uuid); }
            catch (NullReferenceException) { return null; }
        }

        private static void AssertFoundAgainWithTheNewVersion(ApiSession session, string uuid)
        {
            session.WaitConnected(uuid);
            Assert.True(Eventually(() => session.Api.GetStationSWversion(uuid) == NEW_SW, 5000),
                $"software version {session.Api.GetStationSWversion(uuid)}");
            Assert.False(session.Api.IsUpdating(uuid));
        }
    }
}
