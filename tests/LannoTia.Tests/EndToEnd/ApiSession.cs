using System;
using LannoTia.Search.Domain;
using Xunit;

namespace LannoTia.Tests.EndToEnd
{
    /// <summary>A caller of MILEVIA_API: the API and every event it hands on.</summary>
    internal sealed class ApiSession : IDisposable
    {
        public MILEVIA_API Api { get; } = new MILEVIA_API();
        public StationEvents Events { get; } = new StationEvents();

        public ApiSession(SearchMode? search = SearchMode.USB, bool bootMode = false)
        {
            Api.Subscribe(Events);
            if (search != null)
                Api.StartSearch(search.Value, bootMode);
        }

        /// <summary>Waits for a station's "connection" event and returns its UUID.</summary>
        public string WaitConnected(string uuid, int timeoutMs = 30000)
        {
            var e = Events.WaitFor("connection", timeoutMs, uuid);
            Assert.True(e != null, $"station {uuid} not connected");
            return e.Value.e.StationId;
        }

        public void Dispose()
        {
            Api.Close();
            Api.Unsubscribe();
        }
    }
}
