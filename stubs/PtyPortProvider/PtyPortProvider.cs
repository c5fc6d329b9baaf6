// Stand-in for the operating system's list of USB serial ports: the pseudo-terminals a simulated
// station listens on (System.IO.Ports does not list ptys), named in LANNOTIA_SIM_PORTS.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LannoTia.IO.Ports;
using SerialPortProviders;

namespace PtyPortProvider
{
    /// <summary>
    /// Lists the pty paths in the environment variable LANNOTIA_SIM_PORTS (separated by ':', read
    /// again on every call; paths that do not exist are left out) and hands out 003's UsbSerialPort
    /// for each, so every byte still goes through the project's own port classes. Register it with
    /// PortGateway.AddProvider(new PtyPortProvider.PtyPortProvider()).
    /// </summary>
    public class PtyPortProvider : IPortProvider
    {
        public const string VARIABLE = "LANNOTIA_SIM_PORTS";

        public IPort[] GetPorts()
        {
            string list = Environment.GetEnvironmentVariable(VARIABLE) ?? "";
            return list.Split(':', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Where(File.Exists)
                .Select(path => (IPort)new PtyPort { PortName = path })
                .ToArray();
        }
    }

    /// <summary>
    /// UsbSerialPort with a mended Open. A pty opened and closed by System.IO.Ports can refuse a later
    /// open with even parity (ArgumentException from the termios reset) unless CLOCAL is clear on the
    /// tty. Open therefore clears CLOCAL first ("stty -F path -clocal"), and if the open still throws
    /// ArgumentException it opens without parity, which a pty does not carry anyway.
    /// </summary>
    public class PtyPort : UsbSerialPort, IPort
    {
        public new void Open()
        {
            ClearClocal(PortName);
            try
            {
                base.Open();
            }
            catch (ArgumentException)
            {
                Parity = LannoTia.IO.Ports.Parity.None;
                base.Open();
            }
        }

        private static void ClearClocal(string path)
        {
            try
            {
                var info = new ProcessStartInfo("stty") { RedirectStandardError = true, RedirectStandardOutput = true, UseShellExecute = false };
                info.ArgumentList.Add("-F");
                info.ArgumentList.Add(path);
                info.ArgumentList.Add("-clocal");
                using Process p = Process.Start(info);
                if (!p.WaitForExit(2000)) p.Kill();
            }
            catch (Exception e) when (e is System.ComponentModel.Win32Exception || e is InvalidOperationException)
            {
                // No stty: the ArgumentException fallback still applies.
            }
        }
    }
}
