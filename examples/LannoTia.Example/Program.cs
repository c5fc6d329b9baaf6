// The caller's part: registers the serial port providers, creates MILEVIA_API, prints every
// station event, searches, and reads each station it finds.
//
//   LannoTia.Example [usb|eth|all] [seconds]     search for that long (default usb, 15 s)
//   LannoTia.Example detect <samples.csv> [tool] [regulation] [selected temperature in UTI]
//                                                soldering detection over "power,temperature" lines
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using LannoTia;
using LannoTia.IO.Ports;
using LannoTia.Search.Domain;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.Events;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using PelviTo.DetectSoldering;

internal class Example : IObserver<StationEvent>
{
    /// <summary>
    /// Auto-reset: each Set wakes one WaitOne, and several Sets that come before Main waits count
    /// as one wake, which is why Main drains the whole Found list on each wake rather than taking
    /// one id.
    /// </summary>
    private static readonly AutoResetEvent Connected = new AutoResetEvent(false);
    /// <summary>
    /// Ids of stations that reported a connection and are not shown yet; OnNext adds to it and Main
    /// empties it, both while holding a lock on the list itself.
    /// </summary>
    private static readonly List<string> Found = new List<string>();

    private static int Main(string[] args)
    {
        // Detection mode reads a file only and never registers ports or creates the API.
        if (args.Length > 0 && args[0] == "detect")
            return Detect(args);

        // Enum.Parse ignores case here, so "usb", "ETH" or "All" are all accepted; an unknown word
        // or a non-numeric seconds value throws and ends the program.
        var mode = args.Length > 0 ? Enum.Parse<SearchMode>(args[0], true) : SearchMode.USB;
        int seconds = args.Length > 1 ? int.Parse(args[1]) : 15;

        // Simulated stations sit on pseudo-terminals, which the operating system's port list lacks.
        if (Environment.GetEnvironmentVariable(PtyPortProvider.PtyPortProvider.VARIABLE) != null)
            PortGateway.AddProvider(new PtyPortProvider.PtyPortProvider());
        else
            PortGateway.AddProvider(new SerialPortProviders.WindowsSerialPortProvider());

        var api = new MILEVIA_API();
        api.Subscribe(new Example());
        api.StartSearch(mode);
        Console.WriteLine($"searching ({mode}) for {seconds} s");

        // The deadline is fixed once and each wait gets only the time left, so the time spent in
        // Show counts too: with 15 s and a station at 5 s, Show's 3 s pause leaves at most about 7
        // s of waiting.
        var until = DateTime.Now.AddSeconds(seconds);
        while (DateTime.Now < until)
        {
            // False means the deadline passed with no new connection, which ends the search.
            if (!Connected.WaitOne(until - DateTime.Now))
                break;
            string[] found;
            // Copying and clearing under the lock lets OnNext keep adding while stations are shown
            // outside it; ids added meanwhile have also Set the event, so the next WaitOne returns
            // at once and they are shown then.
            lock (Found) { found = Found.ToArray(); Found.Clear(); }
            foreach (var uuid in found)
                Show(api, uuid);
        }

        api.StopSearch(SearchMode.ALL);
        Console.WriteLine($"stations: {api.GetStationCount()}");
        api.Close();
        Thread.Sleep(500);
        return 0;
    }

    private static void Show(MILEVIA_API api, string uuid)
    {
        Console.WriteLine($"station {uuid}");
        // Each value is read inside its own Print, so a call that throws prints its message and
        // the following lines still run.
        Print("  type", () => api.GetStationType(uuid));
        Print("  link", () => api.GetStationConnectionType(uuid));
        Print("  model", () => $"{api.GetStationModel(uuid)} {api.GetStationModelType(uuid)} v{api.GetStationModelVersion(uuid)} (protocol {api.GetStationProtocol(uuid)})");
        Print("  software / hardware", () => $"{api.GetStationSWversion(uuid)} / {api.GetStationHWversion(uuid)}");
        Print("  ports", () => api.GetPortCount(uuid));
        Print("  tools", () => string.Join(", ", api.GetStationTools(uuid)));
        // The first poll of the station's settings may still be on its way.
        Thread.Sleep(3000);
        Print("  name", () => api.GetStationName(uuid));
        Print("  error", () => api.GetStationError(uuid));
        // Only soldering stations go on to the port 1 temperatures; other types stop after the
        // error line.
        if (api.GetStationType(uuid) != eStationType.SOLD)
            return;

        Print("  actual temperature", () => $"{api.GetPortActualTemp(uuid, Port.NUM_1).ToCelsius():0.#} °C");
        Print("  selected temperature", () => $"{api.GetPortSelectedTemp(uuid, Port.NUM_1).ToCelsius():0.#} °C");
        // This writes to the station, then reads the value back, so the printed figure shows what
        // the station holds after the write.
        Print("  set selected temperature to 340 °C, now", () =>
        {
            var temperature = new CTemperature();
            temperature.InCelsius(340);
            api.SetPortSelectedTemp(uuid, Port.NUM_1, temperature);
            return $"{api.GetPortSelectedTemp(uuid, Port.NUM_1).ToCelsius():0.#} °C";
        });
    }

    /// <summary>
    /// Taking Func&lt;object&gt; lets ints, enums and strings share one path, and any exception in
    /// the read becomes "(message)" instead of ending the listing.
    /// </summary>
    private static void Print(string label, Func<object> value)
    {
        try { Console.WriteLine($"{label}: {value()}"); }
        catch (Exception e) { Console.WriteLine($"{label}: ({e.Message})"); }
    }

    public void OnNext(StationEvent e)
    {
        // A negative StationPort marks an event that is not tied to a port, so no port text is
        // printed.
        string where = e.StationPort >= 0 ? $" port {e.StationPort}" : "";
        foreach (var (topic, payload) in e.Events)
            Console.WriteLine($"event {e.StationId}{where}: {topic} = {payload}");
        // Only a CONNECTION topic queues the station; a station that reports it twice is queued
        // and shown twice.
        if (e.Events.Any(x => x.topic == Topic.CONNECTION))
        {
            lock (Found) Found.Add(e.StationId);
            Connected.Set();
        }
    }

    /// <summary>
    /// Completion and errors are ignored, so Main simply runs until its deadline.
    /// </summary>
    public void OnCompleted() { }
    public void OnError(Exception error) { }

    /// <summary>Feeds samples (power, temperature; 100 ms apart, tool out of its stand) to the detector.</summary>
    private static int Detect(string[] args)
    {
        var detector = new StreamingDetectSoldering
        {
            Tool = args.Length > 2 ? args[2] : "t245",
            Regulation = args.Length > 3 ? int.Parse(args[3]) : 1,
            SelectedTemperature = args.Length > 4 ? int.Parse(args[4]) : 3150
        };
        // Holds the previous sample's status, so a report is printed on the falling edge: statuses
        // Soldering, Soldering, Idle print once, at the third sample, and a run still soldering at
        // the last line is never printed.
        bool soldering = false;
        foreach (var line in File.ReadLines(args[1]))
        {
            var fields = line.Split(',');
            // Lines with fewer than two fields or a non-integer first field, such as a header, are
            // skipped; a non-integer second field throws FormatException instead.
            if (fields.Length < 2 || !int.TryParse(fields[0], out int power))
                continue;
            detector.Add(power, int.Parse(fields[1], CultureInfo.InvariantCulture), true);
            bool now = detector.Status == SolderingStatus.Soldering;
            if (soldering && !now)
            {
                var info = detector.GetSolderingInfo();
                Console.WriteLine($"soldering from sample {info.start} to {info.end}, peak power {info.power.Max()}");
            }
            soldering = now;
        }
        return 0;
    }
}
