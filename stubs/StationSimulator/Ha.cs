// Stand-in for the soldering stations (a device): hot air (HA) and solder feeder (SF).
// HA: Commands (ReceiveFrame02_HA) with SendFrame02_HA: write = read + 1, value ++ key, requests
// [port] or [port, tool] (JT = 1); continuous mode read 0x82 / write 0x83, samples 0x84.
// SF: StationCommand.SF with SendFrame02_SF and ReceiveFrame02_SF: write = read + 1, the program
// list write starts with its program number.
using System;
using System.Collections.Generic;
using System.Linq;
using static StationSimulator.Tables;

namespace StationSimulator
{
    internal static class TablesHaSf
    {
        public static Spec Ha()
        {
            byte[] Level(int on, int temp, int flow, int ext) => W.Cat(W.B(on), W.U16(temp), W.U16(flow), W.U16(ext));
            var rows = new List<Row>(Common02(0xB1))
            {
                R(0x33, 0x34, 1, 2, (s, k) => W.Cat(W.B(0), k)),                 // profile mode off
                R(0x35, 0x36, 1, 2, (s, k) => W.Cat(W.B(0), k)),                 // heater: 1 on, 0 off (2 cooling, live)
                R(0x37, 0x38, 1, 2, (s, k) => W.Cat(W.B(0), k)),                 // suction
                R(0x39, 0x3A, 2, 3, (s, k) => W.Cat(W.B(3), k)),                 // external TC: information
                // levels: on, selected, 3 × (on, u16 temp, u16 flow ‰, u16 ext temp), port, tool (25 bytes)
                R(0x40, 0x41, 2, 25, (s, k) => W.Cat(W.B(1, 0), Level(1, SEL - 450, 400, 1800), Level(1, SEL, 500, 2250), Level(1, SEL + 450, 600, 2700), k)),
                R(0x42, 0x43, 2, 4, (s, k) => W.Cat(W.U16(0), k)),               // adjust (i16)
                R(0x44, 0x45, 2, 4, (s, k) => W.Cat(W.U16(60), k)),              // time to stop (s)
                R(0x46, 0x47, 2, 3, (s, k) => W.Cat(W.B(1), k)),                 // start mode: tool button
                R(0x50, 0x51, 1, 3, (s, k) => W.Cat(W.U16(SEL), k)),
                R(0x59, 0x5A, 1, 3, (s, k) => W.Cat(W.U16(500), k)),             // selected flow ‰
                R(0x5B, 0x5C, 1, 3, (s, k) => W.Cat(W.U16(2250), k)),            // external TC set point
                R(0x60, 0x61, 0, 1, (s, k) => W.B(0)),
                R(0x82, 0x83, 0, 2, (s, k) => W.B(0, s.AllPortsMask)),           // continuous mode [speed, mask]
                R(0xA0, 0xA1, 0, 1, (s, k) => W.B(0)),
                R(0xA2, 0xA3, 0, 4, (s, k) => W.Cat(W.U16(MAX), W.U16(1350))),   // max / min temperature
                R(0xA4, 0xA5, 0, 4, (s, k) => W.Cat(W.U16(1000), W.U16(100))),   // max / min flow
                R(0xA6, 0xA7, 0, 4, (s, k) => W.Cat(W.U16(MAX), W.U16(225))),    // max / min external temperature
                R(0xA8, 0xA9, 0, 1, (s, k) => W.B(0)),
                R(0xAC, 0xAD, 0, 4, (s, k) => W.Txt("0000")),
                R(0xAE, 0x00, 0, 1, (s, k) => W.B(0)),
                R(0xB3, 0xB4, 0, 1, (s, k) => W.B(1)),
            };
            var names = new[] { "plug", "work", "heatCyc", "suctCyc" };
            var counters = names.SelectMany((n, i) => new[]
            {
                new CRow((byte)(0xC0 + 2 * i), (byte)(0xC1 + 2 * i), false, new[] { n }, true, true),
                new CRow((byte)(0xD0 + 2 * i), (byte)(0xD1 + 2 * i), true, new[] { n }, true, true),
            }).ToArray();
            return new Spec { Rows = rows.ToArray(), Counters = counters, CounterNames = names, StreamCmd = 0x84, StreamBlock = 14, ContRead = 0x82, ResetParams = 0xB0, NameRead = 0xB1, Files = true };
        }

        public static Spec Sf()
        {
            // Programs 1..3 seeded (length, speed in 0.1 mm and 0.1 mm/s), the rest empty.
            byte[] Program(byte[] k)
            {
                int n = k[0];
                int[] steps = n >= 1 && n <= 3 ? new[] { 50 * n, 100, 30 * n, 150, 20 * n, 200 } : new int[6];
                string name = n >= 1 && n <= 3 ? ("PROG" + n).PadRight(8) : new string(' ', 8);
                return W.Cat(W.B(n), W.Txt(name), steps.SelectMany(W.U16).ToArray());
            }
            var rows = new List<Row>(Common02(0xB1))
            {
                R(0x30, 0x31, 0, 2, (s, k) => W.B(1, 1)),                        // dispenser mode CONTINUOUS, program 1
                R(0x32, 0x33, 0, 2, (s, k) => W.U16(150)),                       // speed 15.0 mm/s
                R(0x34, 0x35, 0, 2, (s, k) => W.U16(100)),                       // length 10.0 mm
                R(0x38, 0x39, 1, 21, (s, k) => Program(k), 0, true),             // program [n, name(8), L1 S1 L2 S2 L3 S3]
                R(0x3A, 0x3B, 0, 35, (s, k) => W.B(1, 2, 3)),                    // concatenated programs
                R(0x3C, 0x3D, 0, 1, (s, k) => W.B(1)),                           // port enabled
                R(0x80, 0x81, 0, 2, (s, k) => W.B(0, 1)),
                R(0xA0, 0xA1, 0, 1, (s, k) => W.B(0)),                           // length unit mm
                R(0xA8, 0xA9, 0, 1, (s, k) => W.B(0)),
                R(0xAC, 0xAD, 0, 4, (s, k) => W.Txt("0000")),
                R(0xAE, 0x00, 0, 1, (s, k) => W.B(0)),
                R(0xB3, 0xB4, 0, 1, (s, k) => W.B(1)),
            };
            return new Spec { Rows = rows.ToArray(), CounterNames = new[] { "tin", "plug", "work", "workCyc" }, ResetParams = 0xB0, NameRead = 0xB1 };
        }
    }

    internal sealed partial class Sim
    {
        private byte HaStatus(PortSim ps) => (byte)((ps.Heater ? 3 : 0) | (!ps.Heater && ps.Temp > 900 ? 4 : 0)
            | (Get(0x37, W.B(0))[0] == 1 ? 0x18 : 0) | (ps.Stand ? 0x80 : 0));

        private int HaFlow(PortSim ps) => (int)Math.Round(ps.Tc[1]);
        private int HaExt(PortSim ps) => ExtTc > 0 ? (int)Math.Round(AMBIENT + (ps.Temp - AMBIENT) * 0.6) : 0xFFFF;

        /// <summary>Hot air: the heater (0x35/0x36, or "solder") heats toward the selected temperature
        /// with the selected flow; after it stops the air keeps flowing while the tool cools.</summary>
        private void HotAir(int p, PortSim ps, double dt, double min)
        {
            if (ps.Tool == 0) return;
            Count(p, "plug", min);
            byte[] k = W.B(p), key = W.B(p, ps.Tool);
            if (ps.SolderLeft > 0 && (ps.SolderLeft -= dt) <= 0)
            {
                ps.SolderLeft = 0;
                Put(0x35, k, W.B(0, p));
                ps.Stand = true;
                Log($"port {p}: hot air work done, tool back in the stand");
            }
            bool heater = Get(0x35, k)[0] == 1;
            if (heater && !ps.Heater) { Count(p, "heatCyc", 1); ps.TimeLeft = W.I16At(Get(0x44, key), 0); }
            if (heater && ps.TimeLeft > 0 && (ps.TimeLeft -= dt * TimeFactor) <= 0) { heater = false; Put(0x35, k, W.B(0, p)); Log("hot air stopped: time to stop reached"); }
            ps.Heater = heater;
            if (heater) Count(p, "work", min);
            double target = heater ? SelectedTemp(p) + W.I16At(Get(0x42, key), 0) : AMBIENT;
            double flow = heater ? W.U16At(Get(0x59, k), 0) : ps.Temp > 900 ? 300 : 0;
            ps.Temp += (target - ps.Temp) * Math.Min(1, dt / 2.0);
            ps.Tc[1] += (flow - ps.Tc[1]) * Math.Min(1, dt / 0.3);
            double demand = heater ? 150 + 3 * Math.Max(0, target - ps.Temp) + flow / 4 : 0;
            ps.Power += (Math.Clamp(demand, 0, 1000) - ps.Power) * Math.Min(1, dt / 0.2);
        }

        private byte[] HaBlock(int p, PortSim ps) =>
            W.Cat(W.U16(T(p)), W.U16(HaFlow(ps)), W.U16(Pw(p)), W.U16(HaExt(ps)), W.U16(0), W.U16((int)ps.TimeLeft), W.B(HaStatus(ps), 0));

        private void BuildLiveHa(Func<byte[], int> P)
        {
            _live[0x30] = d =>
            {
                int p = P(d); PortSim ps = PortAt(p);
                byte bits = _changeBits; _changeBits = 0;
                return W.Cat(W.B(ps.Tool, 0), W.U16(T(p)), W.U16(T(p)), W.U16(Pw(p)), W.U16(HaFlow(ps)), W.U16((int)ps.TimeLeft), W.B(HaStatus(ps), 0, 0, bits));
            };
            _live[0x31] = d => { _store.Keys.Where(k => k.EndsWith(":" + Convert.ToHexString(d))).ToList().ForEach(k => _store.Remove(k)); return new byte[0]; };
            _live[0x52] = d => W.Cat(W.U16(T(P(d))), W.B(P(d)));
            _live[0x54] = d => W.Cat(W.U16(Pw(P(d))), W.B(P(d)));
            _live[0x55] = d => W.B(PortAt(P(d)).Tool, P(d));
            _live[0x56] = d => W.B(0, P(d));
            _live[0x57] = d => W.B(HaStatus(PortAt(P(d))), P(d));
            _live[0x5D] = d => W.Cat(W.U16(HaFlow(PortAt(P(d)))), W.B(P(d)));
            _live[0x5F] = d => W.Cat(W.U16(HaExt(PortAt(P(d)))), W.B(P(d)));
        }

        #region Solder feeder
        /// <summary>Feeding (the "solder" control): wire at the selected speed; announced with the
        /// unsolicited 0x37 [0, feeding, 0] when it starts and stops.</summary>
        private void Feeder(int p, PortSim ps, double dt, double min)
        {
            Count(p, "plug", min);
            bool feeding = ps.SolderLeft > 0;
            if (feeding != ps.Active)
            {
                if (feeding) Count(p, "workCyc", 1);
                SendFrame(new LannoTia.Stations.Domain.Frames.StationFrame { Command = 0x37, TargetDevice = _pc, Data = W.B(0, feeding ? 1 : 0, 0) }, ADDR);
                Log(feeding ? "feeding" : "feeding stopped");
            }
            ps.Active = feeding;
            if (!feeding) return;
            double mm = W.U16At(Get(0x32, new byte[0]), 0) / 10.0 * dt;
            Count(p, "work", min);
            _cnt[(p, "tin", false)] += mm;
            _cnt[(p, "tin", true)] += mm;
            ps.Energy += mm;                  // fed in this run
            ps.SolderTime += dt;
            if ((ps.SolderLeft -= dt) <= 0) ps.SolderLeft = 0;
        }

        private byte[] SfCounters(bool partial) =>
            W.Cat(BitConverter.GetBytes((ulong)_cnt[(0, "tin", partial)]), W.I32((int)(_cnt[(0, "plug", partial)] / 60)),
                  W.I32((int)(_cnt[(0, "work", partial)] / 60)), W.I32((int)_cnt[(0, "workCyc", partial)]));

        private void BuildLiveSf()
        {
            _live[0x36] = d =>
            {
                PortSim ps = PortAt(0);
                byte[] mode = Get(0x30, new byte[0]);
                double total = W.U16At(Get(0x34, new byte[0]), 0) / 10.0;
                int value = mode[0] == 1 ? (int)ps.Energy : (int)Math.Min(100, total > 0 ? ps.Energy / total * 100 : 0);
                return W.Cat(W.B(ps.Active ? 1 : 0), W.U16(value), W.B(mode.Length > 1 ? mode[1] : 0, 0));
            };
            _live[0xC0] = d => SfCounters(false);
            _live[0xC2] = d => SfCounters(true);
            _live[0xC3] = d => { foreach (string n in _spec.CounterNames) _cnt[(0, n, true)] = 0; Log("partial counters reset"); return new byte[0]; };
        }
        #endregion
    }
}
