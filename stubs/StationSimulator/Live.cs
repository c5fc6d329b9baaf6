// Stand-in for the soldering stations (a device): live values. Temperatures move toward their
// target, power follows the heat demand and rises while soldering, sleep/hibernation follow the
// stand time and the stored delays, counters grow with (scaled) time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using LannoTia.Stations.Application.Stations;

namespace StationSimulator
{
    internal sealed class PortSim
    {
        public byte Tool;                  // internal tool code, 0 = none
        public bool Stand = true;
        public bool Extractor;             // SOLD: extractor flag of the status byte
        public double Temp = 225, Power, StandTime, SolderLeft, Energy, SolderTime;
        public int State;                  // 0 work, 1 sleep, 2 hibernation
        public double[] Tc = { 225, 225, 225, 225, 225, 225, 225, 225 };
        public bool Heater, Active;        // PH heater, FE intake / CL work
        public double TimeLeft;            // PH time to stop (s)
        public int Similarity = 100, Tenths;
        public int EnergyJ;
        public double RefEnergy;
    }

    internal sealed partial class Sim
    {
        private const double AMBIENT = 225;            // 25 °C in UTI
        private readonly List<PortSim> _port = new();
        private byte _changeBits;
        public PortSim PortAt(int p) => _port[Math.Clamp(p, 0, _port.Count - 1)];
        private bool P02 => Proto == Station.Protocol.Protocol_02;

        private int ToolOnPort0() => Type switch { "SOLD" => 2, "HA" => 1, _ => 0 };   // T245 / JT

        #region Physics
        private void Physics(double dt)
        {
            double min = dt * TimeFactor / 60;
            for (int p = 0; p < _port.Count; p++)
            {
                PortSim ps = _port[p];
                switch (Type)
                {
                    case "SOLD": Iron(p, ps, dt, min); break;
                    case "HA": HotAir(p, ps, dt, min); break;
                    case "PH": Preheater(p, ps, dt, min); break;
                    case "FE": Extractor(p, ps, dt, min); break;
                    case "CL": Cleaner(p, ps, min); break;
                    case "SF": Feeder(p, ps, dt, min); break;
                }
            }
        }

        private void Iron(int p, PortSim ps, double dt, double min)
        {
            double target = AMBIENT;
            bool load = false;
            if (ps.Tool != 0)
            {
                Count(p, "plug", min);
                byte[] key = W.B(p, ps.Tool);
                ps.StandTime = ps.Stand ? ps.StandTime + dt * TimeFactor : 0;
                (bool sleepOn, int sleepMin) = Delay(Get(0x40, key));
                (bool hibOn, int hibMin) = Delay(Get(0x44, key));
                int state = !ps.Stand ? 0 : hibOn && ps.StandTime >= hibMin * 60 ? 2 : sleepOn && ps.StandTime >= sleepMin * 60 ? 1 : 0;
                if (state == 1 && ps.State != 1) Count(p, "sleepCyc", 1);
                ps.State = state;
                Count(p, !ps.Stand ? "work" : state == 1 ? "sleep" : state == 2 ? "hib" : "idle", min);
                target = state == 2 ? AMBIENT : state == 1 ? W.U16At(Get(0x42, key), 0) : SelectedTemp(p) + W.I16At(Get(0x46, key), 0);
                if (ps.SolderLeft > 0)
                {
                    load = true;
                    ps.SolderLeft -= dt;
                    ps.SolderTime += dt;
                    ps.Energy += ps.Power / 1000 * 150 * dt;   // J at 150 W full power
                    if (ps.SolderLeft <= 0) EndSoldering(p, ps);
                }
            }
            // The stub computes temperature instead of measuring it: each tick moves it toward the
            // target by the fraction min(1, dt), then subtracts 300 per second while soldering.
            // For example, with dt 0.1, Temp 225 and target 3500 it rises by 327.5 to 552.5. A
            // real station reports a sensor reading.
            ps.Temp += (target - ps.Temp) * Math.Min(1, dt / 1.0) - (load ? 300 * dt : 0);
            double demand = ps.Tool == 0 ? 0 : 40 + (ps.Temp - AMBIENT) / 30 * (ps.Stand ? 0.8 : 1) + 4 * Math.Max(0, target - ps.Temp) + (load ? 550 : 0);
            ps.Power += (Math.Clamp(demand, 0, 1000) - ps.Power) * Math.Min(1, dt / 0.2);
        }

        private (bool on, int minutes) Delay(byte[] v) =>
            P02 ? (v.Length > 1 && v[1] == 1 && v[0] != 0xFF, v[0]) : (v.Length > 0 && v[0] != 0xFF, v.Length > 0 ? v[0] : 0);

        public int SelectedTemp(int p) => W.U16At(Get(0x50, W.B(p)), 0);

        /// <summary>SOLD: tool out, soldering load. HA: tool out, heater on for the time. SF: feed.</summary>
        public void StartSoldering(int p, double seconds)
        {
            PortSim ps = PortAt(p);
            if (Type == "SF") { ps.SolderLeft = seconds; ps.Energy = 0; ps.SolderTime = 0; return; }
            if (ps.Tool == 0) { Log($"port {p}: no tool, cannot solder"); return; }
            if (Type == "HA") Put(0x35, W.B(p), W.B(1, p));
            ps.Stand = false;
            ps.SolderLeft = seconds;
            ps.SolderTime = 0;
            ps.Energy = 0;
            Log($"port {p}: soldering for {seconds} s");
        }

        private void EndSoldering(int p, PortSim ps)
        {
            ps.SolderLeft = 0;
            ps.Tenths = (int)Math.Round(ps.SolderTime * 10);
            ps.EnergyJ = (int)Math.Round(ps.Energy);
            if (ps.RefEnergy <= 0) ps.RefEnergy = ps.Energy;
            ps.Similarity = (int)Math.Round(100 - Math.Min(100, Math.Abs(ps.Energy - ps.RefEnergy) / ps.RefEnergy * 100));
            Count(p, "desoldCyc", ps.Tool == 5 || ps.Tool == 6 ? 1 : 0);
            Log($"port {p}: soldering ended, {ps.Tenths / 10.0:F1} s, {ps.EnergyJ} J, similarity {ps.Similarity}");
        }

        private void Preheater(int p, PortSim ps, double dt, double min)
        {
            Count(p, "plug", min);
            byte[] k = W.B(p);
            bool heater = Get(0x35, k)[0] == 1;
            int mode = Get(0x33, k)[0];
            if (heater && !ps.Heater)
            {
                ps.TimeLeft = BitConverter.ToInt32(Get(0x44, k), 0);
                Count(p, mode == 0 ? "cycPower" : mode == 1 ? "cycTemp" : "cycProfile", 1);
            }
            if (heater && ps.TimeLeft > 0 && (ps.TimeLeft -= dt * TimeFactor) <= 0)
            {
                heater = false;
                Put(0x35, k, W.B(0, p));
                Log("heater stopped: time to stop reached");
            }
            ps.Heater = heater;
            if (heater) Count(p, mode == 0 ? "workPower" : mode == 1 ? "workTemp" : "workProfile", min);
            double selPower = W.U16At(Get(0x52, k), 0);
            double target = !heater ? AMBIENT : mode == 0 ? AMBIENT + selPower * 3 : W.U16At(Get(0x50, W.B(0)), 0);
            double demand = !heater ? 0 : mode == 0 ? selPower : Math.Clamp(60 + 3 * (target - ps.Tc[0]), 0, 1000);
            ps.Power += (demand - ps.Power) * Math.Min(1, dt / 0.5);
            ps.Tc[0] += (target - ps.Tc[0]) * Math.Min(1, dt / 8);
            for (int c = 1; c < ps.Tc.Length; c++) ps.Tc[c] = AMBIENT + (ps.Tc[0] - AMBIENT) * (1 - 0.15 * c);
        }

        private void Extractor(int p, PortSim ps, double dt, double min)
        {
            Count(p, "plug", min);
            bool active = Get(0x38, W.B(p, 0))[0] == 1 || Get(0x57, new byte[0])[0] == 1;
            if (active && !ps.Active) Count(p, "workCyc", 1);
            ps.Active = active;
            Count(p, active ? "workIntake" : "idle", min);
            double target = active ? Math.Clamp((W.U16At(Get(0x34, new byte[0]), 0) - 450) * 1000 / 130.0, 0, 1000) : 0;
            ps.Power += (target - ps.Power) * Math.Min(1, dt / 0.5);   // flow ‰
        }

        /// <summary>CL: the door (read 0x38) opened or closed at the station; each opening counts.</summary>
        public void Door(bool open)
        {
            if (Type != "CL") { Log("door: this station has none"); return; }
            if (open && Get(0x38, new byte[0])[0] == 0) Count(0, "doorCyc", 1);
            Put(0x38, new byte[0], W.B(open ? 1 : 0));
            Log("door " + (open ? "open" : "closed"));
        }

        private void Cleaner(int p, PortSim ps, double min)
        {
            Count(p, "plug", min);
            int mode = Get(0x30, new byte[0])[0];
            bool motors = Get(0x32, new byte[0])[0] == 1;
            if (motors && !ps.Active) Count(p, "workCyc", 1);
            ps.Active = motors;
            if (motors) Count(p, mode == 2 ? "cleanCont" : "cleanDetect", min);
        }
        #endregion

        #region Live replies
        private byte IronFlags01(PortSim ps) => (byte)((ps.State == 1 ? 1 : 0) | (ps.State == 2 ? 2 : 0) | (ps.Extractor ? 4 : 0));

        private byte IronFlags02(int p, PortSim ps, bool stream) =>
            (byte)((ps.Stand ? 1 : 0) | (ps.State == 1 ? 2 : 0) | (ps.State == 2 ? 4 : 0) | (ps.Extractor ? 8 : 0)
                   | (stream ? (ps.SolderLeft > 0 ? 0x40 : 0) : (Get(0x88, W.B(p))[0] != 0 ? 0x20 : 0)));

        private (int seconds, char mode) Future(int p, PortSim ps)
        {
            byte[] key = W.B(p, ps.Tool);
            (bool sleepOn, int sleepMin) = Delay(Get(0x40, key));
            (bool hibOn, int hibMin) = Delay(Get(0x44, key));
            if (ps.Tool == 0 || !ps.Stand) return (0xFFFF, 'N');
            if (ps.State == 0 && sleepOn) return ((int)Math.Max(0, (sleepMin * 60 - ps.StandTime) / TimeFactor), 'S');
            if (ps.State < 2 && hibOn) return ((int)Math.Max(0, (hibMin * 60 - ps.StandTime) / TimeFactor), 'H');
            return (0xFFFF, 'N');
        }

        private int T(int p) => (int)Math.Round(PortAt(p).Temp);
        private int Pw(int p) => (int)Math.Round(PortAt(p).Power);
        private int Mos(int p) => 270 + Pw(p) / 4;
        private int Trafo() => 405 + _port.Sum(x => (int)x.Power) / 8;

        private byte[] StreamBlock(int p)
        {
            PortSim ps = PortAt(p);
            switch (Type)
            {
                case "SOLD" when P02:
                    return W.Cat(W.U16(T(p)), W.U16(T(p)), W.U16(Pw(p)), W.U16(Pw(p)), W.B(IronFlags02(p, ps, true), 0));
                case "SOLD":
                    return W.Cat(W.U16(T(p)), W.U16(T(p)), W.U16(Pw(p)), W.U16(Pw(p)), W.B(IronFlags01(ps)));
                case "PH":
                    return W.Cat(Tcs(ps, 4), W.U16(Pw(p)), W.I32((int)ps.TimeLeft), W.B(PhBits(p, ps)));
                case "HA":
                    return HaBlock(p, ps);
            }
            return new byte[0];
        }

        private byte[] Tcs(PortSim ps, int n) => Enumerable.Range(0, n).SelectMany(c => W.U16(c < ExtTc ? (int)Math.Round(ps.Tc[c]) : 0xFFFF)).ToArray();

        private byte PhBits(int p, PortSim ps)
        {
            int zones = Get(0x5B, W.B(p))[0];
            return (byte)((ps.Heater ? 1 | (zones != 0 ? 2 : 0) | (zones != 1 ? 4 : 0) : 0) | (ps.Tc[0] > 540 ? 8 : 0));
        }

        private void BuildLive()
        {
            Func<byte[], int> P = d => Math.Clamp(d.Length > 0 ? d[0] : 0, 0, Ports - 1);
            switch (Type)
            {
                case "SOLD" when P02:
                    _live[0x30] = d =>
                    {
                        int p = P(d); PortSim ps = PortAt(p);
                        byte bits = _changeBits; _changeBits = 0;
                        return W.Cat(W.B(ps.Tool, 0), W.U16(T(p)), W.U16(T(p)), W.U16(Pw(p)), W.U16(Pw(p)), W.B(IronFlags02(p, ps, false), bits, 0, 0));
                    };
                    _live[0x31] = d => { _store.Keys.Where(k => k.EndsWith(":" + Convert.ToHexString(d))).ToList().ForEach(k => _store.Remove(k)); return new byte[0]; };
                    _live[0x59] = d => W.Cat(W.U16(Mos(P(d))), W.B(P(d)));
                    _live[0x5A] = d => { var (s, m) = Future(P(d), PortAt(P(d))); return W.Cat(W.U16(s), W.B(m, P(d))); };
                    _live[0x61] = RemoteMode;
                    _live[0x8C] = d => { PortSim ps = PortAt(P(d)); return W.Cat(W.U16(ps.Similarity), W.U16(ps.Tenths), W.U16(ps.EnergyJ), W.B(P(d))); };
                    _live[0xAF] = d => W.U16(Trafo());
                    break;
                case "SOLD":
                    _live[0x30] = d =>
                    {
                        int p = P(d); PortSim ps = PortAt(p); var (s, m) = Future(p, ps);
                        byte bits = _changeBits; _changeBits = 0;
                        return W.Cat(W.B(ps.Tool, 0), W.U16(T(p)), W.U16(Pw(p)), W.U16((int)ps.Energy), W.B(0, 0), W.B(IronFlags01(ps), bits), W.U16(s), W.B(m));
                    };
                    _live[0x52] = d => W.Cat(W.U16(T(P(d))), W.U16(T(P(d))));
                    _live[0x53] = d => new byte[0];
                    _live[0x54] = d => W.Cat(W.U16(Pw(P(d))), W.U16(Pw(P(d))));
                    _live[0x55] = d => W.B(PortAt(P(d)).Tool);
                    _live[0x56] = d => W.B(0);
                    _live[0x57] = d => W.B(IronFlags01(PortAt(P(d))));
                    _live[0x58] = d => W.U16(Mos(P(d)));
                    _live[0x59] = d => { var (s, m) = Future(P(d), PortAt(P(d))); return W.Cat(W.U16(s), W.B(m)); };
                    _live[0x62] = d => W.B(IronFlags01(PortAt(P(d))) & 1);
                    _live[0xAF] = d => W.U16(Trafo());
                    _live[0xFE] = ResetPartial;
                    break;
                case "PH":
                    _live[0x30] = d => { int p = P(d); PortSim ps = PortAt(p); return W.Cat(W.B(0), Tcs(ps, 4), W.U16(Pw(p)), W.I32((int)ps.TimeLeft), W.B(PhBits(p, ps), 0)); };
                    _live[0x5F] = d => { int c = d.Length > 0 ? d[0] : 0; return W.U16(c < ExtTc ? (int)Math.Round(PortAt(0).Tc[Math.Min(c, 7)]) : 0xFFFF); };
                    break;
                case "FE":
                    _live[0x32] = d => W.U16(Pw(0));
                    _live[0x33] = d => W.U16(Pw(0) * 6);
                    _live[0x3C] = d => W.Cat(W.U16(PortAt(P(d)).Active ? 0 : W.U16At(Get(0x3A, d), 0)), W.Fit(d, 2));
                    _live[0x41] = d => W.U16((int)(_cnt[(0, "workIntake", false)] / 60) % 1000);
                    _live[0x42] = d => { _cnt[(0, "workIntake", false)] = 0; return new byte[0]; };
                    break;
                case "HA":
                    BuildLiveHa(P);
                    break;
                case "SF":
                    BuildLiveSf();
                    break;
            }
        }

        /// <summary>0x61 [mode] (or [0x20/0x21, 0] to address 0): reply [mode, RemoteModeStatus].
        /// An update request checks the "&lt;sw&gt;.j00" descriptor and its packs (CUpdateFirmwareFile).</summary>
        private byte[] RemoteMode(byte[] d)
        {
            int mode = d.Length > 0 ? d[0] : 0;
            if (mode != 0x20 && mode != 0x21) { Put(0x60, new byte[0], W.B(mode)); return W.B(mode, 0x10); }
            return W.B(mode, FileUpdateStatus());
        }

        public byte[] EthernetSeed()
        {
            byte[] ip = IPAddress.TryParse(LocalIp, out IPAddress a) ? a.GetAddressBytes() : new byte[4];
            byte[] gw = new byte[] { ip[0], ip[1], ip[2], 1 };
            byte[] R(byte[] x) => x.Reverse().ToArray();
            return W.Cat(W.B(1), R(ip), R(W.B(255, 255, 255, 0)), R(gw), R(gw), R(new byte[4]), W.U16(TcpPort));
        }
        #endregion
    }
}
