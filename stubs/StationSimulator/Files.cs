// Stand-in for the soldering stations (a device): the file system (0x90-0x98, 0x9A/0x9B, as the
// library's FileSender and SendFrame02_SOLD use it), the file-based update of a secondary micro
// (CUpdateFirmwareFile) and the boot loader (StationBootCom, CUpdateFirmwareBoot).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using LannoTia.Stations.Domain.Frames;
using MILEVIALib.Security;

namespace StationSimulator
{
    internal sealed partial class Sim
    {
        private const int FILE_BLOCK = 128;
        private const int FILE_ROOM = 0x100000;   // the largest file the station's storage takes
        private readonly Dictionary<string, byte[]> _files = new(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<int, string> _selected = new();
        private byte[] _readData;
        private string _writeName;
        private int _writeLength;
        private readonly SortedDictionary<int, byte[]> _writeBlocks = new();
        private List<string> _listing = new();
        private string _pendingSw;

        private void SeedFiles()
        {
            if (Type != "SOLD") return;
            int t = 3150;   // the seeded selected temperature (UTI)
            _files["SIM" + t / 9 + ".jpf"] = Encoding.ASCII.GetBytes(
                "{\"_Type\":\"PROFILE_SOLD\",\"_\":{\"Points\":[{\"Temp\":" + (t - 450) + ",\"Time\":0},{\"Temp\":" + t + ",\"Time\":20},{\"Temp\":" + (t + 450) + ",\"Time\":40}]}}");
        }

        private static string Name(byte[] d) => Encoding.ASCII.GetString(d.Where(b => b != 0).ToArray()).Trim();

        private bool HandleFile(StationFrame f, byte[] d)
        {
            switch (f.Command)
            {
                case 0x90:
                    if (!_files.TryGetValue(Name(d), out _readData)) { Nack(f, 0x90); return true; }
                    Reply(f, W.Cat(W.B(0), W.I32(_readData.Length)));
                    return true;
                case 0x91:
                    int seq = d.Length >= 4 ? BitConverter.ToInt32(d, 0) : 0;
                    byte[] all = _readData ?? new byte[0];
                    Reply(f, W.Cat(W.I32(seq), all.Skip(seq * FILE_BLOCK).Take(FILE_BLOCK).ToArray()));
                    return true;
                case 0x93:
                    if (d.Length < 5 || BitConverter.ToInt32(d, d.Length - 4) > FILE_ROOM) { Nack(f, 0x93); return true; }
                    _writeName = Name(d.Take(d.Length - 4).ToArray());
                    _writeLength = BitConverter.ToInt32(d, d.Length - 4);
                    _writeBlocks.Clear();
                    break;
                case 0x94:
                    if (d.Length < 4 || _writeName == null) { Nack(f, 0x94); return true; }
                    _writeBlocks[BitConverter.ToInt32(d, 0)] = d.Skip(4).ToArray();
                    Reply(f, d.Take(4).ToArray());
                    return true;
                case 0x95:
                    byte[] file = _writeBlocks.Values.SelectMany(b => b).ToArray();
                    bool crcOk = d.Length < 2 || BitConverter.ToUInt16(d, 0) == CRC16_CCITT_XModem.ComputeChecksum(file);
                    if (_writeName == null || file.Length != _writeLength || !crcOk)
                    {
                        Log($"file '{_writeName}' refused ({file.Length}/{_writeLength} bytes, CRC {(crcOk ? "ok" : "bad")})");
                        _writeName = null;
                        Nack(f, 0x95);
                        return true;
                    }
                    _files[_writeName] = file;
                    Log($"file '{_writeName}' stored, {file.Length} bytes");
                    _writeName = null;
                    break;
                case 0x96:
                    string ext = Name(d);
                    _listing = _files.Keys.Where(n => Path.GetExtension(n).TrimStart('.').StartsWith(ext, StringComparison.OrdinalIgnoreCase)).OrderBy(n => n).ToList();
                    Reply(f, W.I32(_listing.Count));
                    return true;
                case 0x97:
                    int i = d.Length >= 4 ? BitConverter.ToInt32(d, 0) : 0;
                    Reply(f, i >= 0 && i < _listing.Count ? W.Txt(_listing[i]) : new byte[0]);
                    return true;
                case 0x98:
                    if (!_files.Remove(Name(d))) { Nack(f, 0x98); return true; }
                    Log($"file '{Name(d)}' deleted");
                    break;
                case 0x9A:
                    int port = d.Length >= 4 ? d[3] : 0;
                    Reply(f, W.Cat(W.Txt(_selected.GetValueOrDefault(port, "")), W.B(port)));
                    return true;
                case 0x9B:
                    if (d.Length < 1) return false;
                    _selected[d[^1]] = Name(d.Take(d.Length - 1).ToArray());
                    break;
                case 0x92:
                    break;
                default:
                    return false;
            }
            Reply(f, new byte[0]);
            return true;
        }

        /// <summary>The "&lt;sw&gt;.j00" descriptor names the pack count and the CRC of the whole image;
        /// the packs are "&lt;sw&gt;.j01"... A good set answers OK_UPDATING (0x20); the next update
        /// request then reboots the station with that software version.</summary>
        private byte FileUpdateStatus()
        {
            if (_pendingSw != null)
            {
                Sw = _pendingSw;
                _pendingSw = null;
                Log("new firmware from files, software " + Sw);
                Unlink("reboot after file update", 0.7);
                return 0x20;
            }
            string j00 = _files.Keys.LastOrDefault(n => n.EndsWith(".j00", StringComparison.OrdinalIgnoreCase));
            if (j00 == null) return 0x22;                                   // INCORRECT_UPDATE_FILE
            string json = Encoding.ASCII.GetString(_files[j00]);
            Match num = Regex.Match(json, "\"num\"\\s*:\\s*(\\d+)"), crc = Regex.Match(json, "\"crc\"\\s*:\\s*(\\d+)");
            string stem = j00[..^4];
            if (!num.Success || !crc.Success) return 0x22;
            var image = new List<byte>();
            for (int k = 1; k <= int.Parse(num.Groups[1].Value); k++)
            {
                if (!_files.TryGetValue($"{stem}.j{k:00}", out byte[] pack)) return 0x22;
                image.AddRange(pack);
            }
            if (CRC16_CCITT_XModem.ComputeChecksum(image.ToArray()) != int.Parse(crc.Groups[1].Value)) return 0x23;   // INCORRECT_CRC
            _pendingSw = stem;
            return 0x20;                                                    // OK_UPDATING
        }

        #region Boot loader
        private enum BootState { Beacon, WaitW, WaitV, Idle }
        private BootState _boot;
        private readonly List<byte> _line = new();
        private double _bootDue, _bootRx, _bootExit;
        private byte[] _image;
        private bool[] _have;
        private string _newSw;

        private static byte Chk(string s) => (byte)((s.Sum(c => (byte)c) & 0xFF) | 0x20);
        private static string Eight(string v) => (v ?? "").PadRight(8, '0')[..8];

        /// <summary>Boot-loader behaviour on the same link: W/V version blocks until the PC
        /// acknowledges each with 'S', then one 'S' per good line "text + chk + NUL".</summary>
        public void EnterBoot(bool afterReset)
        {
            InBoot = true;
            Linked = false;
            _boot = BootState.Beacon;
            _line.Clear();
            _bootRx = Now;
            _image = null;
            _silentUntil = Now + (afterReset ? 0.15 : 0);
            Log("boot loader running");
        }

        private void BootSend(char header, string version)
        {
            string s = header + Eight(version);
            Link?.Send(W.Cat(W.Txt(s), W.B(Chk(s))));
        }

        private void BootBytes(byte[] data)
        {
            _bootRx = Now;
            foreach (byte b in data)
            {
                if (_line.Count == 0 && b == 'S')
                {
                    if (_boot == BootState.Beacon || _boot == BootState.WaitW) { BootSend('V', Sw); _boot = BootState.WaitV; }
                    else if (_boot == BootState.WaitV) _boot = BootState.Idle;
                    continue;
                }
                if (_line.Count == 0 && (b == 0 || b == ' ')) continue;
                _line.Add(b);
                if (b == 0) { BootLine(_line.Take(_line.Count - 1).ToArray()); _line.Clear(); }
                else if (_line.Count > 400) _line.Clear();
            }
        }

        private void BootLine(byte[] raw)
        {
            if (raw.Length < 2) return;
            string text = Encoding.ASCII.GetString(raw, 0, raw.Length - 1);
            if (raw[^1] != Chk(text)) { Log("boot: bad checksum, line ignored"); return; }
            try
            {
                switch (text[0])
                {
                    case 'O':
                        BootSend('W', Hw);
                        _boot = BootState.WaitW;
                        return;
                    case 'F':
                        string[] p = text[1..].Split(':');
                        _newSw = p[0];
                        _image = new byte[Convert.ToInt32(p[2], 16)];
                        _have = new bool[_image.Length];
                        Log($"boot: image of {_image.Length} bytes for software {_newSw}");
                        break;
                    case 'D':
                        int off = Convert.ToInt32(text.Substring(1, 8), 16);
                        byte[] bytes = Convert.FromHexString(text[10..]);
                        Array.Copy(bytes, 0, _image, off, bytes.Length);
                        for (int i = 0; i < bytes.Length; i++) _have[off + i] = true;
                        break;
                    case 'E':
                        int crc = Convert.ToInt32(text[1..], 16);
                        if (_image == null || _have.Any(h => !h) || CRC16_CCITT_XModem.ComputeChecksum(_image) != crc)
                        {
                            Log("boot: image incomplete or CRC mismatch, not acknowledged");
                            return;
                        }
                        Log($"boot: image checked (CRC {crc:X4}), starting software {_newSw}");
                        _bootExit = Now + 0.2;
                        break;
                    default:
                        return;
                }
                Link?.Send(W.Txt("S"));
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is NullReferenceException)
            {
                Log("boot: malformed line ignored");
            }
        }

        private void BootTick()
        {
            if (_bootExit > 0 && Now >= _bootExit)
            {
                _bootExit = 0;
                InBoot = false;
                if (_newSw != null) Sw = _newSw;
                SetProtocol(Proto);
                Unlink("new firmware running", 0.3);
                Log("normal firmware running, software " + Sw);
                return;
            }
            if (_boot == BootState.Beacon && Now >= _bootDue) { _bootDue = Now + 0.04; BootSend('W', Hw); }
            // No 'S' for a version block within 1 s, or no line for 3 s: announce again.
            if (_boot != BootState.Beacon && Now - _bootRx > (_boot == BootState.Idle ? 3 : 1)) { _boot = BootState.Beacon; Log("boot: PC silent, announcing again"); }
        }
        #endregion
    }
}
