// Stand-in for the soldering stations (a device): one station per process, speaking the station
// wire protocol for real (frames built with the library's own EncodeFrame) on a pty or on TCP.
//
// Usage:
//   StationSimulator --serial <pty path> | --tcp <port> [--bind <ip>] [--udp <port, default 64667>]
//                    [--type SOLD|HA|PH|FE|SF|CL|BOOT] [--protocol 01|02] [--model <model string>]
//                    [--uuid <32 chars>] [--sw <7+ chars>] [--hw <7+ chars>] [--secondary <model>]
//                    [--script "<t>:<command>;<t>:<command>..." | --script @<file>] [--verbose]
//   --model is checked with the library's own PortsToolsInitializer; --type defaults to the type the
//   model names (SOLD DDE_CAP26_7 k26, DDE_CAP_3 k20, DD_X_2 protocol 01, JTSE_X_1 HA, PHSE_X_1 PH,
//   F2_DIS_2 FE, CLM_X_1 CL, SF_X_1 SF). No --uuid: the station has no UID yet and the library
//   writes one. BOOT is a protocol-01 soldering station (model DD_X_2 unless given) that starts in
//   its boot loader. --secondary IMX_X_2 adds a secondary micro answering 0x21 at address 0.
//
// Control, one command per line on stdin, or timed by --script (t = seconds after start):
//   stand on|off [port]        tool into / out of its stand (sleep and hibernation follow the delays)
//   solder <seconds> [port]    take the tool out and solder: power rises, temperature dips
//   tool <code>|none [port]    plug a tool (internal code, 2 = T245, HA 1 = JT) or unplug it
//   extractor on|off [port]    SOLD: the tool's extractor (fume suction of the iron) on / off
//   door open|closed           CL: the cleaner's door opened / closed at the station
//   set <cmd> <hex>            change a value at the station, as the PC's write <cmd> <hex> would
//                              (e.g. "set 51 4E0C00" = 350 °C on port 0); flags the change bits
//   speedup <factor>           run sleep/hibernation delays and counters <factor> times faster
//   mute | unmute              stop / resume answering (the PC's requests time out)
//   unplug | plug              cable out / in: no bytes at all, TCP connections refused
//   reboot                     drop the link, be silent 0.5 s, then announce again
//   boot                       enter the boot loader (protocol 01)
//   status                     print the link and ports;  quit
// Output: one line per event ("linked", "unlinked: ...", firmware and file events) with the time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using LannoTia.Stations.Application.Features;
using LannoTia.Stations.Application.Stations;
using LannoTia.Stations.Domain.Station;

namespace StationSimulator
{
    internal static class Program
    {
        private static readonly Dictionary<string, string> DefaultModel = new()
        {
            ["SOLD"] = "DDE_CAP26_7", ["SOLD01"] = "DD_X_2", ["HA"] = "JTSE_X_1", ["PH"] = "PHSE_X_1",
            ["FE"] = "F2_DIS_2", ["CL"] = "CLM_X_1", ["SF"] = "SF_X_1", ["BOOT"] = "DD_X_2",
        };

        private static int Main(string[] args)
        {
            var a = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (!args[i].StartsWith("--")) return Usage("unexpected " + args[i]);
                string key = args[i][2..];
                a[key] = key == "verbose" ? "1" : i + 1 < args.Length ? args[++i] : "";
            }
            if (!a.ContainsKey("serial") && !a.ContainsKey("tcp")) return Usage("--serial or --tcp is needed");

            string type = a.GetValueOrDefault("type", "")?.ToUpperInvariant();
            bool boot = type == "BOOT";
            string proto = a.GetValueOrDefault("protocol", boot ? "01" : "02");
            string model = a.GetValueOrDefault("model") ?? DefaultModel[boot ? "BOOT" : type == "" ? "SOLD" : type == "SOLD" && proto == "01" ? "SOLD01" : type];
            var tools = new PortsToolsInitializer(new ModelParser(model).Model);
            if (tools.StationType == eStationType.UNKNOWN || tools.Ports == 0) return Usage($"model '{model}' is not one the library's PortsToolsInitializer accepts");
            string modelType = tools.StationType.ToString();
            if (boot) type = "SOLD";
            if (type == "") type = modelType;
            if (type != modelType) return Usage($"model '{model}' is a {modelType} station, not {type}");
            if (boot && proto != "01") return Usage("a BOOT station is protocol 01");

            var sim = new Sim(type, proto == "01" ? Station.Protocol.Protocol_01 : Station.Protocol.Protocol_02, model,
                a.GetValueOrDefault("sw", "1000001"), a.GetValueOrDefault("hw", "0000001"), a.GetValueOrDefault("uuid"), tools.Ports, tools.ExtTc)
            {
                Verbose = a.ContainsKey("verbose"),
                Secondary = a.GetValueOrDefault("secondary"),
            };
            Console.WriteLine($"StationSimulator: stand-in for a {(boot ? "BOOT (boot loader of a " + model + ")" : type)} soldering-range station, " +
                              $"protocol {proto}, model {model}, {tools.Ports} port(s), SW {sim.Sw}, HW {sim.Hw}, UID {(a.ContainsKey("uuid") ? a["uuid"] : "(none yet)")}");

            if (a.TryGetValue("serial", out string path))
            {
                var link = new SerialLink(path);
                sim.Link = link;
                Console.WriteLine("StationSimulator: serial on " + path);
                new Thread(() => link.Run(sim)) { IsBackground = true }.Start();
            }
            else
            {
                IPAddress bind = IPAddress.Parse(a.GetValueOrDefault("bind", "0.0.0.0"));
                int port = int.Parse(a["tcp"]);
                int udp = int.Parse(a.GetValueOrDefault("udp", "64667"));
                sim.TcpPort = port;
                sim.LocalIp = bind.Equals(IPAddress.Any) ? FirstLocalIPv4() : bind.ToString();
                var link = new TcpLink(bind, port) { Refuse = () => sim.Unplugged };
                sim.Link = link;
                var udpResponder = new UdpResponder(bind, udp, port);
                Console.WriteLine($"StationSimulator: TCP {bind}:{port}, discovery UDP {udp}");
                new Thread(() => link.Run(sim)) { IsBackground = true }.Start();
                new Thread(() => udpResponder.Run(sim, sim.DiscoveryAnswer)) { IsBackground = true }.Start();
            }
            if (boot) sim.EnterBoot(false);

            var script = new List<(double t, string cmd)>();
            if (a.TryGetValue("script", out string s))
            {
                IEnumerable<string> items = s.StartsWith("@") ? File.ReadAllLines(s[1..]) : s.Split(';');
                foreach (string item in items.Select(x => x.Trim()).Where(x => x != "" && !x.StartsWith("#")))
                {
                    int sep = item.IndexOfAny(new[] { ':', ' ' });
                    if (sep < 0) return Usage("script item without time: " + item);
                    script.Add((double.Parse(item[..sep], CultureInfo.InvariantCulture), item[(sep + 1)..].Trim()));
                }
                script.Sort((x, y) => x.t.CompareTo(y.t));
            }

            bool quit = false;
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    if (!Control(sim, line)) { quit = true; break; }
            }) { IsBackground = true }.Start();

            double last = sim.Now;
            int next = 0;
            while (!quit)
            {
                Thread.Sleep(2);
                double now = sim.Now;
                while (next < script.Count && script[next].t <= now) quit |= !Control(sim, script[next++].cmd);
                sim.Tick(now - last);
                last = now;
            }
            return 0;
        }

        private static int Usage(string error)
        {
            Console.Error.WriteLine("StationSimulator: " + error);
            Console.Error.WriteLine("usage: StationSimulator --serial <pty> | --tcp <port> [--type T] [--protocol 01|02] [--model M] [--uuid U] [--sw S] [--hw H] [--script ...] (see Program.cs)");
            return 2;
        }

        private static string FirstLocalIPv4() =>
            NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(u => u.Address)
                .FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip))?.ToString() ?? "127.0.0.1";

        /// <summary>One control line; false to quit.</summary>
        private static bool Control(Sim sim, string line)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return true;
            int Port(int i) => w.Length > i && int.TryParse(w[i], out int p) ? p : 0;
            try
            {
                lock (sim.Lock)
                {
                    switch (w[0].ToLowerInvariant())
                    {
                        case "quit": case "exit": return false;
                        case "stand": sim.PortAt(Port(2)).Stand = w.Length > 1 && w[1] == "on"; sim.Log($"port {Port(2)}: tool {(sim.PortAt(Port(2)).Stand ? "in" : "out of")} the stand"); break;
                        case "solder": sim.StartSoldering(Port(2), double.Parse(w[1], CultureInfo.InvariantCulture)); break;
                        case "extractor": sim.PortAt(Port(2)).Extractor = w.Length > 1 && w[1] == "on"; sim.Log($"port {Port(2)}: extractor {w[1]}"); break;
                        case "tool": sim.PortAt(Port(2)).Tool = w[1] == "none" ? (byte)0 : byte.Parse(w[1]); sim.Log($"port {Port(2)}: tool {w[1]}"); break;
                        case "door": sim.Door(w.Length > 1 && w[1] == "open"); break;
                        case "set":
                            if (!sim.FrontPanelWrite(Convert.ToByte(w[1], 16), Convert.FromHexString(w.Length > 2 ? w[2] : "")))
                                sim.Log($"set: {w[1]} is no write command of this station");
                            break;
                        case "speedup": sim.TimeFactor = double.Parse(w[1], CultureInfo.InvariantCulture); break;
                        case "mute": sim.Muted = true; sim.Log("muted"); break;
                        case "unmute": sim.Muted = false; sim.Log("answering again"); break;
                        case "unplug": sim.Unplugged = true; sim.Link?.Drop(); sim.Unlink("unplugged"); break;
                        case "plug": sim.Unplugged = false; sim.Log("plugged in"); break;
                        case "reboot": sim.Unlink("reboot", 0.5); break;
                        case "boot": sim.EnterBoot(false); break;
                        case "status": Console.WriteLine(sim.Status()); break;
                        default: sim.Log("unknown command: " + line); break;
                    }
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
            {
                sim.Log($"bad command '{line}': {e.Message}");
            }
            return true;
        }
    }
}
