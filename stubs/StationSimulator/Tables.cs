// Stand-in for the soldering stations (a device): the per-type command tables, kept as data.
//
// Row       one register pair. A read request carries the key (Key bytes: [] / [port] / [port, tool]
//           / [channel]); a protocol-02 write is value ++ key (key at the end) and the read reply is
//           the last write payload; a protocol-01 write is key ++ value and the reply is the value.
//           Reply is the exact reply length the library's parser accepts (-1: any length, text).
//           Seed gives the reply before any write. Store lets a second code share the same entry.
//           KeyFirst: a protocol-02 write that starts with its key (SF program list).
// CRow      a usage counter reply, built from the live counters (see Sim.Counters).
// Where each layout comes from: the library's ReceiveFrame02_X / ReceiveFrame01_SOLD parser (reply
// length and offsets) and SendFrame02_X / SendFrame01_SOLD (request and write layout).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace StationSimulator
{
    internal delegate byte[] Seed(Sim s, byte[] key);

    internal sealed record Row(byte Read, byte Write, int Key, int Reply, Seed Seed, byte Store, bool KeyFirst = false);

    /// <summary>Names: the counters the reply carries, in order. PerPort: the request is [port] and
    /// the reply covers that port (else every port, names outer, ports inner). TrailingPort: the
    /// reply ends with the port. Pad: the reply holds this many int32 (rest zero). Scale: the reply
    /// carries minutes × Scale (CL counts seconds; its cycle counts stay counts).</summary>
    internal sealed record CRow(byte Read, byte Write, bool Partial, string[] Names, bool PerPort, bool TrailingPort, int Pad = 0, int Scale = 1);

    internal sealed class Spec
    {
        public Row[] Rows;
        public CRow[] Counters = new CRow[0];
        public string[] CounterNames = new string[0];
        public byte StreamCmd;          // unsolicited continuous-mode sample command, 0 = none
        public int StreamBlock;         // bytes per enabled port in a sample
        public byte ContRead = 0x80;    // the register holding [speed, ports mask]
        public byte UidRead = 0x1E;     // UID read; the write is UidRead + 1
        public byte ResetParams;        // "reset parameters" command: forget every write
        public byte NameRead;           // station name register (for the Ethernet discovery reply)
        public bool Files;              // file commands 0x90-0x98, 0x9A/0x9B (SOLD 02, HA)
    }

    internal static class W
    {
        public static byte[] B(params int[] v) => v.Select(x => (byte)x).ToArray();
        public static byte[] U16(int v) => new[] { (byte)v, (byte)(v >> 8) };
        public static byte[] I32(int v) => BitConverter.GetBytes(v);
        public static byte[] Txt(string s) => Encoding.ASCII.GetBytes(s);
        public static byte[] Cat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();
        public static int U16At(byte[] d, int i) => d.Length >= i + 2 ? d[i] | d[i + 1] << 8 : 0;
        public static int I16At(byte[] d, int i) => (short)U16At(d, i);

        /// <summary>Cut or zero-pad to the length the parser insists on (-1 keeps any length).</summary>
        public static byte[] Fit(byte[] d, int len)
        {
            if (len < 0 || d.Length == len) return d;
            byte[] r = new byte[len];
            Array.Copy(d, r, Math.Min(len, d.Length));
            return r;
        }
    }

    internal static class Tables
    {
        internal static Row R(int read, int write, int key, int reply, Seed seed, int store = 0, bool keyFirst = false)
            => new Row((byte)read, (byte)write, key, reply, seed, (byte)(store != 0 ? store : read), keyFirst);

        // Temperatures in UTI (°C × 9): 3150 = 350 °C, 4050 = 450 °C, 810 = 90 °C, 1800 = 200 °C.
        internal const int SEL = 3150, MAX = 4050, MIN = 810, SLEEP = 1800;

        // Rows every protocol-02 type shares: UID, control mode, robot (SendFrame02_SOLD/PH/FE/CL,
        // ReceiveFrame02_*: 0xE0 text ":C"/":M", 0xF0 7 bytes, 0xF2 1 byte 'C'/'N').
        internal static IEnumerable<Row> Common02(int nameRead, int nameLen = -1) => new[]
        {
            R(0x1E, 0x1F, 0, -1, (s, k) => s.UidSeed()),
            R(0xE0, 0xE1, 0, -1, (s, k) => W.Txt(":M")),
            R(0xF0, 0xF1, 0, 7, (s, k) => W.B(0, '8', 'N', 1, 0, '0', '1')),
            R(0xF2, 0xF3, 0, 1, (s, k) => W.B('N')),
            R(nameRead, nameRead + 1, 0, nameLen, (s, k) => W.Txt("SIM-" + s.Type)),
        };

        /// <summary>SOLD protocol 02, k20 and k26 (SendFrame02_SOLD, ReceiveFrame02_SOLD, _k20, _k26).</summary>
        public static Spec Sold02(bool k26)
        {
            var rows = new List<Row>(Common02(0xB1))
            {
                // levels: on, selected level, then 3 × (on, u16 temp), port, tool (13 bytes)
                R(0x33, 0x34, 2, 13, (s, k) => W.Cat(W.B(1, 0, 1), W.U16(SEL - 450), W.B(1), W.U16(SEL), W.B(1), W.U16(SEL + 450), k)),
                R(0x35, 0x36, 2, 3, (s, k) => W.Cat(W.B(0), k)),                 // profile mode off
                R(0x40, 0x41, 2, 4, (s, k) => W.Cat(W.B(5, 1), k)),              // sleep after 5 min, on
                R(0x42, 0x43, 2, 4, (s, k) => W.Cat(W.U16(SLEEP), k)),           // sleep temperature
                R(0x44, 0x45, 2, 4, (s, k) => W.Cat(W.B(30, 1), k)),             // hibernation after 30 min, on
                R(0x46, 0x47, 2, 4, (s, k) => W.Cat(W.U16(0), k)),               // adjust temperature (i16)
                R(0x50, 0x51, 1, 3, (s, k) => W.Cat(W.U16(SEL), k)),             // selected temperature
                R(0x50, 0x58, 1, 3, null),                                       // volatile selected temperature
                R(0x60, 0x61, 0, 1, (s, k) => W.B(0)),                           // remote mode (0x61 reply: Sim)
                R(0x80, 0x81, 0, 2, (s, k) => W.B(0, s.AllPortsMask)),           // continuous mode [speed, mask]
                R(0x88, 0x89, 1, 2, (s, k) => W.Cat(W.B(0), k)),                 // port lock, 0 = enabled
                R(0x8A, 0x8B, 2, 7, (s, k) => W.Cat(W.B('1'), W.U16(80), W.U16(60), k)), // assistant on, warn 80, error 60
                R(0x9C, 0x9D, 0, 1, (s, k) => W.B(0)),                           // QST activate
                R(0x9E, 0x9F, 0, 1, (s, k) => W.B(0)),                           // QST status
                R(0xA2, 0xA3, 0, 2, (s, k) => W.U16(MAX)),
                R(0xA4, 0xA5, 0, 2, (s, k) => W.U16(MIN)),
                R(0xA8, 0xA9, 0, 1, (s, k) => W.B(0)),                           // PIN enabled
                R(0xAA, 0xAB, 0, 2, (s, k) => W.U16(150)),                       // power limit (W)
                R(0xAC, 0xAD, 0, 4, (s, k) => W.Txt("0000")),                    // PIN
                R(0xAE, 0x00, 0, 1, (s, k) => W.B(0)),                           // station error
                R(0xBA, 0xB9, 0, 1, (s, k) => W.B(0)),                           // type of ground (write < read)
                R(0xE9, 0xEA, 0, -1, null, 0xE0),                                // control mode over Ethernet
                R(0xE7, 0xE8, 0, 23, (s, k) => s.EthernetSeed()),
                R(0xF9, 0x00, 0, 1, (s, k) => W.B(1)),                           // peripheral count: one pedal
                R(0xFA, 0xFB, 1, 31, (s, k) => W.Cat(W.Txt("01SIM1" + "20260101000000" + "PD00SLPS00"), k)),
                R(0xFC, 0x00, 1, 3, (s, k) => W.Cat(W.B(0, 'C'), k)),
            };
            var names = new[] { "plug", "work", "sleep", "hib", "idle", "sleepCyc", "desoldCyc" };
            var counters = k26
                ? new[] { new CRow(0xC0, 0xC1, false, names, true, true, 12), new CRow(0xC2, 0xC3, true, names, true, true, 12) }
                : names.SelectMany((n, i) => new[]
                    {
                        new CRow((byte)(0xC0 + 2 * i), (byte)(0xC1 + 2 * i), false, new[] { n }, true, true),
                        new CRow((byte)(0xD0 + 2 * i), (byte)(0xD1 + 2 * i), true, new[] { n }, true, true),
                    }).ToArray();
            return new Spec { Rows = rows.ToArray(), Counters = counters, CounterNames = names, StreamCmd = 0x82, StreamBlock = 10, ResetParams = 0xB0, NameRead = 0xB1, Files = true };
        }

        /// <summary>SOLD protocol 01 (SendFrame01_SOLD, ReceiveFrame01_SOLD): key first, reply = value.
        /// Counters follow the receiver: 0xC0.. global, 0xF0.. partial (the sender has them the other
        /// way round), int32 per port; 0xFE [port] zeroes the partial ones.</summary>
        public static Spec Sold01()
        {
            var rows = new[]
            {
                R(0x1E, 0x1F, 0, 1, (s, k) => W.B('M')),                         // control mode 'C'/'M'
                R(0x31, 0x32, 2, 2, (s, k) => W.U16(0xFFFF)),                    // fixed temperature off
                R(0x33, 0x34, 2, 1, (s, k) => W.B(0)),                           // selected level
                R(0x35, 0x36, 2, 2, (s, k) => W.U16(SEL - 450)),                 // level 1..3 (0xFFFF off)
                R(0x37, 0x38, 2, 2, (s, k) => W.U16(SEL)),
                R(0x39, 0x3A, 2, 2, (s, k) => W.U16(SEL + 450)),
                R(0x3B, 0x3C, 2, 2, (s, k) => W.U16(0)),                         // thermocouple offset
                R(0x40, 0x41, 2, 2, (s, k) => W.B(5, 0)),                        // sleep delay (0xFF off)
                R(0x42, 0x43, 2, 2, (s, k) => W.U16(SLEEP)),
                R(0x44, 0x45, 2, 2, (s, k) => W.B(30, 0)),
                R(0x46, 0x47, 2, 2, (s, k) => W.U16(0)),
                R(0x50, 0x51, 1, 2, (s, k) => W.U16(SEL)),
                R(0x60, 0x61, 0, 1, (s, k) => W.B(0)),
                R(0x80, 0x81, 0, 2, (s, k) => W.B(0, s.AllPortsMask)),
                R(0xA0, 0xA1, 0, 1, (s, k) => W.B(0)),                           // Celsius
                R(0xA2, 0xA3, 0, 2, (s, k) => W.U16(MAX)),
                R(0xA4, 0xA5, 0, 2, (s, k) => W.U16(MIN)),
                R(0xA6, 0xA7, 0, 1, (s, k) => W.B(0)),                           // N2
                R(0xA8, 0xA9, 0, 1, (s, k) => W.B(1)),                           // help text
                R(0xAA, 0xAB, 0, 2, (s, k) => W.U16(150)),
                R(0xAC, 0xAD, 0, 4, (s, k) => W.Txt("0000")),
                R(0xAE, 0x00, 0, 1, (s, k) => W.B(0)),
                R(0xB1, 0xB2, 0, -1, (s, k) => W.Txt("SIM-SOLD")),
                R(0xB3, 0xB4, 0, 1, (s, k) => W.B(1)),
                R(0xB7, 0x00, 0, 2, (s, k) => W.U16(1170)),                      // trafo error temperature
                R(0xB8, 0x00, 0, 2, (s, k) => W.U16(1350)),                      // MOS error temperature
                R(0xB9, 0xBA, 0, -1, (s, k) => s.UidSeed()),
                R(0xBD, 0xBE, 0, 1, (s, k) => W.B(0)),                           // PIN enabled
                R(0xD0, 0xD1, 0, 1, (s, k) => W.B(0)),                           // QST activate
                R(0xD2, 0xD3, 0, 1, (s, k) => W.B(0)),                           // QST status
                R(0xD4, 0xD5, 1, 2, (s, k) => W.B(0, 0)),                        // port lock
            };
            var names = new[] { "plug", "work", "sleep", "hib", "idle", "sleepCyc", "desoldCyc" };
            var counters = names.SelectMany((n, i) => new[]
            {
                new CRow((byte)(0xC0 + 2 * i), (byte)(0xC1 + 2 * i), false, new[] { n }, false, false),
                new CRow((byte)(0xF0 + 2 * i), (byte)(0xF1 + 2 * i), true, new[] { n }, false, false),
            }).ToArray();
            return new Spec { Rows = rows, Counters = counters, CounterNames = names, StreamCmd = 0x82, StreamBlock = 9, UidRead = 0xB9, ResetParams = 0xB0, NameRead = 0xB1 };
        }

        /// <summary>PH (ECommandCode, SendFrame02_PH, ReceiveFrame02_PH). Channel requests [ch].</summary>
        public static Spec Ph()
        {
            var rows = new List<Row>(Common02(0xB1))
            {
                R(0x33, 0x34, 1, 2, (s, k) => W.Cat(W.B(1), k)),                 // work mode: manual temperature
                R(0x35, 0x36, 1, 2, (s, k) => W.Cat(W.B(0), k)),                 // heater off
                R(0x39, 0x3A, 1, 2, (s, k) => W.Cat(W.B(k[0] == 0 ? 0 : 3), k)), // ext TC: regulation / information
                R(0x44, 0x45, 1, 5, (s, k) => W.Cat(W.I32(600), k)),             // time to stop (s)
                R(0x50, 0x51, 1, 3, (s, k) => W.Cat(W.U16(1350), k)),            // selected TC temperature (150 °C)
                R(0x52, 0x53, 1, 3, (s, k) => W.Cat(W.U16(500), k)),             // selected power ‰
                R(0x58, 0x00, 1, 1, (s, k) => W.B(0)),                           // TC warning
                R(0x5B, 0x5C, 1, 2, (s, k) => W.Cat(W.B(2), k)),                 // zones: both
                R(0x60, 0x61, 0, 1, (s, k) => W.B(0)),
                R(0x80, 0x81, 0, 2, (s, k) => W.B(0, s.AllPortsMask)),
                // profile: n, then n × (i16 time, i16 value); settings [n, consignment, tc]; teach
                R(0x90, 0x91, 0, -1, (s, k) => W.Cat(W.B(3), W.U16(0), W.U16(900), W.U16(60), W.U16(1350), W.U16(180), W.U16(1350))),
                R(0x92, 0x93, 0, 3, (s, k) => W.B(3, 0, 0)),
                R(0x94, 0x95, 0, -1, (s, k) => W.Cat(W.U16(1), W.U16(0))),
                R(0xA2, 0xA3, 0, 4, (s, k) => W.Cat(W.U16(1000), W.U16(100))),   // max / min power ‰
                R(0xA6, 0xA7, 0, 4, (s, k) => W.Cat(W.U16(MAX), W.U16(450))),    // max / min temperature
                R(0xA8, 0xA9, 0, 1, (s, k) => W.B(0)),
                R(0xAC, 0xAD, 0, 4, (s, k) => W.Txt("0000")),
                R(0xAE, 0x00, 0, 1, (s, k) => W.B(0)),
                R(0xB3, 0xB4, 0, 1, (s, k) => W.B(1)),
            };
            var names = new[] { "plug", "workPower", "workTemp", "workProfile", "cycPower", "cycTemp", "cycProfile" };
            CRow[] Set(bool partial, int b) => new[]
            {
                new CRow((byte)(b + 0), (byte)(b + 1), partial, new[] { "plug" }, true, false),
                new CRow((byte)(b + 2), (byte)(b + 3), partial, new[] { "workPower", "workTemp", "workProfile" }, true, false),
                new CRow((byte)(b + 7), (byte)(b + 8), partial, new[] { "cycPower", "cycTemp", "cycProfile" }, true, false),
            };
            return new Spec { Rows = rows.ToArray(), Counters = Set(false, 0xC0).Concat(Set(true, 0xD0)).ToArray(), CounterNames = names, StreamCmd = 0x82, StreamBlock = 15, ResetParams = 0xB0, NameRead = 0xB1 };
        }

        /// <summary>FE (FE_Messages, SendFrame02_FE, ReceiveFrame02_FE). Requests [p] or [p, intake]
        /// (intake 0 = work, 1 = stand); writes value ++ key; write code = read + 1.</summary>
        public static Spec Fe()
        {
            var rows = new List<Row>(Common02(0x5B))
            {
                R(0x30, 0x31, 0, 1, (s, k) => W.B(1)),                           // suction level MEDIUM
                R(0x34, 0x35, 0, 2, (s, k) => W.U16(515)),                       // selected flow (raw 450..580)
                R(0x36, 0x37, 1, 2, (s, k) => W.Cat(W.B(0), k)),                 // stand intakes
                R(0x38, 0x39, 2, 3, (s, k) => W.Cat(W.B(0), k)),                 // intake activation
                R(0x3A, 0x3B, 2, 4, (s, k) => W.Cat(W.U16(k.Length > 1 && k[1] == 1 ? 30 : 5), k)), // suction delay (s)
                R(0x3D, 0x3E, 1, 2, (s, k) => W.Cat(W.B(0), k)),                 // pedal activation (hold)
                R(0x3F, 0x40, 1, 2, (s, k) => W.Cat(W.B(0), k)),                 // pedal mode
                R(0x44, 0x00, 1, 2, (s, k) => W.Cat(W.B(0), k)),                 // pedal connected
                R(0x51, 0x52, 0, 4, (s, k) => W.Txt("0000")),
                R(0x55, 0x56, 0, 1, (s, k) => W.B(1)),
                R(0x57, 0x58, 0, 1, (s, k) => W.B(0)),                           // continuous suction
                R(0x59, 0x00, 0, 2, (s, k) => W.U16(0)),                         // station error (i16)
                R(0x00, 0x45, 0, 0, null),                                       // work intakes (write only)
            };
            var names = new[] { "plug", "idle", "workIntake", "standIntake", "workCyc" };
            return new Spec
            {
                Rows = rows.ToArray(), CounterNames = names, ResetParams = 0x50, NameRead = 0x5B,
                Counters = new[] { new CRow(0xC0, 0xC1, false, names, false, false), new CRow(0xC2, 0xC3, true, names, false, false) },
            };
        }

        /// <summary>CL (ProtocolCL1_2, SendFrame02_CL, ReceiveFrame02_CL). Counters in seconds.</summary>
        public static Spec Cl()
        {
            var rows = new List<Row>(Common02(0x54))
            {
                R(0x30, 0x31, 0, 1, (s, k) => W.B(1)),                           // cleaner mode DETECTION
                R(0x32, 0x33, 0, 1, (s, k) => W.B(0)),                           // motors
                R(0x38, 0x00, 0, 1, (s, k) => W.B(0)),                           // door (closed)
                R(0x00, 0x51, 0, 0, null),                                       // calibration mode (write only)
            };
            var names = new[] { "plug", "cleanCont", "cleanDetect", "workCyc", "doorCyc" };
            return new Spec
            {
                Rows = rows.ToArray(), CounterNames = names, ResetParams = 0x50, NameRead = 0x54,
                Counters = new[] { new CRow(0xC0, 0xC1, false, names, false, false, 0, 60), new CRow(0xC2, 0xC3, true, names, false, false, 0, 60) },
            };
        }

        /// <summary>Counter values of a station that has been in use for a while (minutes / cycles).</summary>
        public static double SeedCounter(string name, int port, bool partial)
        {
            double plug = 14400 + 1375 * port;   // 30 days of 8 hours, a little more per port
            double f = name switch
            {
                "plug" => 1, "tin" => 50, "work" or "workIntake" or "workPower" or "cleanCont" => 0.45, "sleep" or "standIntake" or "workTemp" or "cleanDetect" => 0.2,
                "hib" or "workProfile" => 0.1, "idle" => 0.25, "sleepCyc" or "workCyc" or "cycPower" or "cycTemp" => 0.04,
                _ => 0.01,
            };
            return Math.Round(plug * f * (partial ? 0.1 : 1));
        }
    }
}
