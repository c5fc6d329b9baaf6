// Stand-in for the soldering stations (a device): the station engine. One Sim is one station.
// It frames with the library's own EncodeFrame, answers every request with a frame of the same
// command (response bit set, FID echoed, target = request source, source = the addressed device),
// keeps written values per (command, key) and works the live values, counters, continuous mode,
// files, firmware flash and the boot loader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using LannoTia.Shared.Communication.Application;
using LannoTia.Stations.Application.Features;
using LannoTia.Stations.Application.Stations;
using LannoTia.Stations.Domain.Features;
using LannoTia.Stations.Domain.Frames;
using MILEVIALib.Security;

namespace StationSimulator
{
    internal interface ILink
    {
        bool Connected { get; }
        void Send(byte[] data);
        void Drop();
    }

    internal sealed partial class Sim
    {
        public const byte ADDR = 0x10;                 // the station's main micro
        private const double WATCHDOG = 3.0, BEACON = 0.04;

        public readonly object Lock = new object();
        public readonly string Type;                   // SOLD HA PH FE SF CL (BOOT runs as boot loader)
        public Station.Protocol Proto;
        public string Model, Sw, Hw, Secondary;
        public string LocalIp = "0.0.0.0";
        public int TcpPort;
        public int Ports, ExtTc;
        public byte AllPortsMask => (byte)((1 << Ports) - 1);
        public bool Verbose;
        public ILink Link;

        private byte[] _uid;                           // null: no UID yet (reads 32 × 0xFF)
        private readonly Spec _spec;
        private readonly Dictionary<byte, Row> _byRead = new(), _byWrite = new();
        private readonly Dictionary<byte, CRow> _cByRead = new(), _cByWrite = new();
        private readonly Dictionary<byte, Func<byte[], byte[]>> _live = new();
        private readonly Dictionary<string, byte[]> _store = new();
        private EncodeFrame _enc, _dec10, _dec00;
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        public double Now => _clock.Elapsed.TotalSeconds;

        public bool Linked, Muted, Unplugged, InBoot;
        private double _lastRx, _beaconDue, _silentUntil, _streamDue;
        private byte _pc = 0x19, _seq;
        public double TimeFactor = 1;                  // speeds up counters and sleep delays

        public Sim(string type, Station.Protocol proto, string model, string sw, string hw, string uuid, int ports, int extTc)
        {
            Type = type; Proto = proto; Model = model; Sw = sw; Hw = hw; Ports = Math.Max(1, ports); ExtTc = extTc;
            _uid = string.IsNullOrEmpty(uuid) ? null : Encoding.ASCII.GetBytes(uuid);
            // k20 or k26 exactly as the library decides it (FeaturesInitializer.SetModel).
            var parsed = new ModelParser(model);
            var features = new CFeatures();
            FeaturesInitializer.SetModel(ref features, parsed.Model, parsed.ModelType, parsed.ModelVersion, proto == Station.Protocol.Protocol_01 ? "01" : "02");
            _spec = type switch
            {
                "SOLD" => proto == Station.Protocol.Protocol_01 ? Tables.Sold01() : Tables.Sold02(features.K26_Protocol),
                "PH" => Tables.Ph(),
                "FE" => Tables.Fe(),
                "CL" => Tables.Cl(),
                "HA" => TablesHaSf.Ha(),
                "SF" => TablesHaSf.Sf(),
                _ => throw new ArgumentException("unknown type " + type),
            };
            foreach (Row r in _spec.Rows)
            {
                if (r.Read != 0 && !_byRead.ContainsKey(r.Read)) _byRead[r.Read] = r;
                if (r.Write != 0) _byWrite[r.Write] = r;
            }
            foreach (CRow c in _spec.Counters) { _cByRead[c.Read] = c; _cByWrite[c.Write] = c; }
            for (int p = 0; p < Ports; p++)
            {
                _port.Add(new PortSim { Tool = (byte)(p == 0 ? ToolOnPort0() : 0) });
                foreach (string n in _spec.CounterNames)
                    foreach (bool partial in new[] { false, true })
                        _cnt[(p, n, partial)] = Tables.SeedCounter(n, p, partial);
            }
            BuildLive();
            SeedFiles();
            SetProtocol(proto);
        }

        private void SetProtocol(Station.Protocol proto)
        {
            Proto = proto;
            _enc = new EncodeFrame(proto);
            _dec10 = new EncodeFrame(proto);
            _dec00 = new EncodeFrame(proto);
        }

        public byte[] UidSeed() => _uid ?? Enumerable.Repeat((byte)0xFF, Proto == Station.Protocol.Protocol_01 ? 20 : 32).ToArray();

        public string VersionString(string model) => $"{(Proto == Station.Protocol.Protocol_01 ? "01" : "02")}:{model}:{Sw}:{Hw}";

        /// <summary>The discovery reply after the search word, or null while unplugged.</summary>
        public string DiscoveryAnswer()
        {
            lock (Lock)
            {
                if (Unplugged) return null;
                string name = Encoding.ASCII.GetString(Get(_spec.NameRead, new byte[0])).Replace(":", "");
                string uid = Encoding.ASCII.GetString(Get(_spec.UidRead, new byte[0]).Where(b => b > 0x20 && b < 0x7F && b != ':').ToArray());
                return $"{Model}:{name}:{uid}:{LocalIp}:{TcpPort}:{Sw}:{Hw}";
            }
        }

        public string Status()
        {
            var lines = new List<string> { $"{(InBoot ? "boot loader" : Linked ? "linked" : "unlinked")}{(Muted ? ", muted" : "")}{(Unplugged ? ", unplugged" : "")}, SW {Sw}" };
            for (int p = 0; p < _port.Count; p++)
            {
                PortSim ps = _port[p];
                lines.Add($"  port {p}: tool {ps.Tool} {(ps.Stand ? "in stand" : "out")} state {ps.State} temp {ps.Temp / 9:F1} °C power {ps.Power:F0} ‰{(ps.SolderLeft > 0 ? " soldering" : "")}");
            }
            return string.Join(Environment.NewLine, lines);
        }

        public void Log(string text) => Console.WriteLine($"[{Now,8:F3}] {text}");

        #region Store
        private static string K(byte code, byte[] key) => code.ToString("X2") + ":" + Convert.ToHexString(key);

        /// <summary>What a read of this register returns now: the last write, else the seed.</summary>
        public byte[] Get(byte read, byte[] key)
        {
            if (!_byRead.TryGetValue(read, out Row row)) return new byte[0];
            key = W.Fit(key, row.Key);
            if (_store.TryGetValue(K(row.Store, key), out byte[] v)) return W.Fit(v, row.Reply);
            Seed seed = row.Seed ?? _byRead[row.Store].Seed;
            return W.Fit(seed(this, key), row.Reply);
        }

        public void Put(byte read, byte[] key, byte[] value) => _store[K(_byRead[read].Store, W.Fit(key, _byRead[read].Key))] = value;

        /// <summary>A write as the PC sends it: P02 value ++ key (KeyFirst rows: key first) and the
        /// whole payload is what the read returns; P01 key ++ value and the read returns the value.</summary>
        private void Write(Row row, byte[] data)
        {
            if (row.Read == 0) return;
            bool p02 = Proto == Station.Protocol.Protocol_02;
            byte[] key = !p02 || row.KeyFirst ? data.Take(row.Key).ToArray() : data.Skip(Math.Max(0, data.Length - row.Key)).ToArray();
            _store[K(row.Store, W.Fit(key, row.Key))] = p02 ? data : data.Skip(row.Key).ToArray();
        }
        #endregion

        #region Link
        /// <summary>Bytes from the PC, in any chunking.</summary>
        public void OnBytes(byte[] data)
        {
            lock (Lock)
            {
                if (Unplugged || Now < _silentUntil) return;
                if (InBoot) { BootBytes(data); return; }
                if (Muted) return;
                Queue q10 = new Queue(), q00 = new Queue();
                _dec10.Decode(data, ADDR, ref q10);
                _dec00.Decode(data, 0x00, ref q00);
                foreach (StationFrame f in q10) Handle(f);
                foreach (StationFrame f in q00) if (f.TargetDevice == 0x00) Handle(f);
            }
        }

        /// <summary>A new transport connection (TCP accept, serial open): start over, unlinked.</summary>
        public void OnConnected()
        {
            lock (Lock)
            {
                _dec10.Reset(); _dec00.Reset();
                if (Linked) Unlink("connection changed");
            }
        }

        private void SendFrame(StationFrame f, byte source)
        {
            if (Link == null || !Link.Connected || Unplugged) return;
            _enc.Reset();
            if (!_enc.Encode(f, source)) return;
            if (Verbose) Log($"tx {f.Command:X2} [{Convert.ToHexString(f.Data ?? new byte[0])}]");
            Link.Send(_enc.GetStuffedFrame());
        }

        private void Reply(StationFrame req, byte[] data, byte? cmd = null)
        {
            SendFrame(new StationFrame
            {
                FID = req.FID, Command = cmd ?? req.Command, TargetDevice = req.SourceDevice, IsResponse = true, Data = data ?? new byte[0],
            }, req.TargetDevice == 0x00 ? (byte)0x00 : ADDR);
        }

        private void Nack(StationFrame req, byte cmd) => Reply(req, W.B(0x02, cmd, 0, 0, 0), 0x15);

        private bool _requested;   // a request has followed the handshake

        private void SetLinked(bool request = true)
        {
            if (!Linked) { Log("linked"); _requested = false; }
            Linked = true;
            _requested |= request;
        }

        public void Unlink(string why, double silence = 0)
        {
            if (Linked) Log("unlinked: " + why);
            Linked = false;
            _store.Remove(K(_spec.ContRead, new byte[0]));   // continuous mode off
            _silentUntil = Now + silence;
            _dec10.Reset(); _dec00.Reset();
        }

        /// <summary>Every ~10 ms: physics, beacons, watchdog, continuous-mode samples.</summary>
        public void Tick(double dt)
        {
            lock (Lock)
            {
                Physics(dt);
                if (Unplugged || Now < _silentUntil || Link == null || !Link.Connected) return;
                if (InBoot) { BootTick(); return; }
                if (Linked && Now - _lastRx > (_requested ? WATCHDOG : 1.0)) Unlink(_requested ? "no PC traffic for 3 s" : "handshake not followed by a request");
                if (!Linked && !Muted && Now >= _beaconDue)
                {
                    _beaconDue = Now + BEACON;
                    if (Proto == Station.Protocol.Protocol_02)
                        SendFrame(new StationFrame { Command = 0x00, FID = 0xFD, TargetDevice = 0x0F, Data = W.B(ADDR) }, ADDR);
                    else
                        SendFrame(new StationFrame { Command = 0x15, TargetDevice = 0x0F, Data = new byte[0] }, ADDR);
                }
                if (Linked && !Muted) Stream();
            }
        }
        #endregion

        #region Requests
        private void Handle(StationFrame f)
        {
            _lastRx = Now;
            _pc = f.SourceDevice;
            byte[] d = f.Data ?? new byte[0];
            if (Verbose) Log($"rx {f.Command:X2} fid {f.FID:X2} to {f.TargetDevice:X2} [{Convert.ToHexString(d)}]");
            switch (f.Command)
            {
                case 0x00:
                    // P02: the PC answers our HS with 00 [06]. P01: the PC sends its HS, we ACK.
                    if (!f.IsResponse && Proto == Station.Protocol.Protocol_01) Reply(f, new byte[0], 0x06);
                    SetLinked(false);
                    return;
                case 0x15: return;
                case 0x06: SetLinked(); Reply(f, new byte[0]); return;
                case 0x20:
                    Log("reset requested");
                    if (Proto == Station.Protocol.Protocol_01) { EnterBoot(afterReset: true); return; }
                    Reply(f, new byte[0]);
                    Unlink("reset", 0.5);
                    return;
                case 0x21:
                    SetLinked();
                    if (f.TargetDevice == 0x00)
                    {
                        if (Secondary != null) Reply(f, Encoding.ASCII.GetBytes($"02:{Secondary}:{Sw}:{Hw}"));
                        return;
                    }
                    Reply(f, Encoding.ASCII.GetBytes(VersionString(Model)));
                    return;
            }
            SetLinked();
            if (Proto == Station.Protocol.Protocol_02 && HandleFlash(f, d)) return;
            if (_spec.Files && HandleFile(f, d)) return;
            if (f.Command == _spec.ResetParams && _spec.ResetParams != 0)
            {
                // The UID and the continuous-mode setting (a link state, not a parameter) stay.
                _store.Keys.Where(k => !k.StartsWith(_spec.UidRead.ToString("X2")) && !k.StartsWith(_spec.ContRead.ToString("X2"))).ToList().ForEach(k => _store.Remove(k));
                Reply(f, new byte[0]);
                return;
            }
            if (_live.TryGetValue(f.Command, out var live)) { Reply(f, live(d)); return; }
            if (_cByRead.TryGetValue(f.Command, out CRow cr)) { Reply(f, CounterReply(cr, d)); return; }
            if (_cByWrite.TryGetValue(f.Command, out cr)) { CounterWrite(cr, d); Reply(f, new byte[0]); return; }
            if (_byRead.TryGetValue(f.Command, out Row row) && row.Read == f.Command)
            {
                Reply(f, Get(row.Read, d.Take(row.Key).ToArray()));
                return;
            }
            if (_byWrite.TryGetValue(f.Command, out row))
            {
                Write(row, d);
                Reply(f, new byte[0]);
                return;
            }
            Reply(f, new byte[0]);   // unknown: echo with no data (the parser drops it, the queue moves on)
        }

        /// <summary>A change made at the station itself (stdin "set"): handled as the PC's write,
        /// then flagged in the status change bits.</summary>
        public bool FrontPanelWrite(byte code, byte[] data)
        {
            lock (Lock)
            {
                if (_cByWrite.TryGetValue(code, out CRow cr)) { CounterWrite(cr, data); _changeBits |= 0x80; return true; }
                if (!_byWrite.TryGetValue(code, out Row row)) return false;
                Write(row, data);
                int port = row.Key == 0 ? 0 : Proto == Station.Protocol.Protocol_02 && !row.KeyFirst ? data[^row.Key] : data[0];
                _changeBits |= (byte)(row.Key == 0 ? 0x02 : row.Store == 0x50 ? 0x01 : 0x04 << Math.Min(3, port));
                return true;
            }
        }
        #endregion

        #region Continuous mode
        private void Stream()
        {
            if (_spec.StreamCmd == 0) return;
            byte[] cm = Get(_spec.ContRead, new byte[0]);
            int speed = cm.Length > 0 ? cm[0] : 0;
            if (speed == 0) return;
            double period = speed switch { 1 => 0.01, 2 => 0.02, 3 => 0.05, 4 => 0.1, 5 => 0.2, 6 => 0.5, _ => 1.0 };
            if (Now < _streamDue) return;
            _streamDue = Math.Max(_streamDue + period, Now - period);
            var data = new List<byte> { _seq++ };
            int mask = cm.Length > 1 ? cm[1] : 0;
            for (int p = 0; p < 4; p++)
                if ((mask & 1 << p) != 0)
                    data.AddRange(W.Fit(p < Ports ? StreamBlock(p) : new byte[0], _spec.StreamBlock));
            SendFrame(new StationFrame { Command = _spec.StreamCmd, FID = 0, TargetDevice = _pc, Data = data.ToArray() }, ADDR);
        }
        #endregion

        #region Counters
        private readonly Dictionary<(int, string, bool), double> _cnt = new();

        private byte[] CounterReply(CRow c, byte[] req)
        {
            int[] ports = c.PerPort ? new[] { req.Length > 0 ? req[0] : 0 } : Enumerable.Range(0, Ports).ToArray();
            var r = new List<byte>();
            foreach (string n in c.Names)
                foreach (int p in ports)
                    r.AddRange(W.I32(p < Ports ? (int)Math.Floor(_cnt[(p, n, c.Partial)] * (n.EndsWith("Cyc") ? 1 : c.Scale)) : 0));
            while (r.Count < c.Pad * 4) r.Add(0);
            if (c.TrailingPort) r.Add((byte)ports[0]);
            return r.ToArray();
        }

        /// <summary>P02 per-port writes are value(s) ++ port; the others value per port. A write too
        /// short to carry the values (e.g. FE/CL 0xC1 with no data) zeroes them: a reset.</summary>
        private void CounterWrite(CRow c, byte[] d)
        {
            bool perPort = c.PerPort && Proto == Station.Protocol.Protocol_02;
            int[] ports = perPort ? new[] { d.Length > 0 ? d[^1] : 0 } : Enumerable.Range(0, Ports).ToArray();
            int i = 0;
            foreach (string n in c.Names)
                foreach (int p in ports)
                {
                    int v = d.Length >= (i + 1) * 4 + (perPort ? 1 : 0) ? BitConverter.ToInt32(d, i * 4) : 0;
                    if (p < Ports) _cnt[(p, n, c.Partial)] = v / (double)(n.EndsWith("Cyc") ? 1 : c.Scale);
                    i++;
                }
            Log($"counters {(c.Partial ? "partial" : "global")} {string.Join(",", c.Names)} set");
        }

        private void Count(int p, string name, double minutes)
        {
            if (!_cnt.ContainsKey((p, name, false))) return;
            _cnt[(p, name, false)] += minutes;
            _cnt[(p, name, true)] += minutes;
        }

        /// <summary>P01 0xFE [port]: zero every partial counter of the port.</summary>
        private byte[] ResetPartial(byte[] d)
        {
            int p = d.Length > 0 ? d[0] : 0;
            foreach (string n in _spec.CounterNames) if (p < Ports) _cnt[(p, n, true)] = 0;
            Log($"partial counters of port {p} reset");
            return new byte[0];
        }
        #endregion

        #region Firmware flash (protocol 02, CUpdateFirmware02)
        private readonly SortedDictionary<int, byte[]> _flash = new();
        private int _flashAddr;
        private byte[] _flashImage;

        private bool HandleFlash(StationFrame f, byte[] d)
        {
            switch (f.Command)
            {
                case 0x22: _flash.Clear(); _flashImage = null; Log($"flash cleared for '{Encoding.UTF8.GetString(d)}'"); break;
                case 0x23: _flashAddr = d.Length >= 4 ? BitConverter.ToInt32(d, 0) : 0; break;
                case 0x24: _flash[_flashAddr] = d; break;
                case 0x25:
                    // The image must be contiguous from offset 0; otherwise no answer (the updater times out).
                    int next = 0;
                    foreach (var kv in _flash) { if (kv.Key != next) { Log("flash image has a gap at " + next); return true; } next += kv.Value.Length; }
                    if (next == 0) return true;
                    _flashImage = _flash.Values.SelectMany(b => b).ToArray();
                    Log($"flash image {next} bytes, CRC {CRC16_CCITT_XModem.ComputeChecksum(_flashImage):X4}");
                    break;
                case 0x26:
                    Reply(f, new byte[0]);
                    if (_flashImage != null)
                    {
                        Sw = VersionOf(_flashImage);
                        _flashImage = null;
                        Log("new firmware, software " + Sw);
                        Unlink("reboot after firmware update", 0.7);
                    }
                    return true;
                default: return false;
            }
            Reply(f, new byte[0]);
            return true;
        }

        /// <summary>The flash frames carry no version: it is the "SW=" marker inside the image (7+
        /// characters), else the image's CRC-16 as 7 digits.</summary>
        public static string VersionOf(byte[] image)
        {
            Match m = Regex.Match(Encoding.ASCII.GetString(image), "SW=([0-9A-Za-z.]{7,})");
            return m.Success ? m.Groups[1].Value : CRC16_CCITT_XModem.ComputeChecksum(image).ToString("D7");
        }
        #endregion
    }
}
