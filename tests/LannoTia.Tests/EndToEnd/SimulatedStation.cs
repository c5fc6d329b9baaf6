using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using LannoTia.IO.Ports;
using Xunit;

namespace LannoTia.Tests.EndToEnd
{
    /// <summary>The tests that drive simulated stations run one at a time: the port list is process-wide.</summary>
    [CollectionDefinition("Simulator", DisableParallelization = true)]
    public class SimulatorCollection { }

    /// <summary>
    /// A station of stubs/StationSimulator on one end of a socat pty pair; the other end is listed
    /// for the library by the pty port provider (LANNOTIA_SIM_PORTS).
    /// </summary>
    internal sealed class SimulatedStation : IDisposable
    {
        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "lannotia-tests-" + Environment.ProcessId);
        private static readonly List<string> Listed = new List<string>();
        private static int _count;

        private readonly Process _socat;
        private readonly Process _simulator;
        private readonly List<string> _output = new List<string>();
        public string LibraryPort { get; }

        static SimulatedStation()
        {
            Directory.CreateDirectory(Dir);
            PortGateway.AddProvider(new PtyPortProvider.PtyPortProvider());
        }

        /// <summary>The simulator built beside this test assembly's configuration.</summary>
        public static string SimulatorDll =>
            AppContext.BaseDirectory.Replace(Path.Combine("tests", "LannoTia.Tests"), Path.Combine("stubs", "StationSimulator")) + "StationSimulator.dll";

        public SimulatedStation(string arguments, bool listed = true)
        {
            int n = Interlocked.Increment(ref _count);
            LibraryPort = Path.Combine(Dir, $"lib{n}");
            string simPort = Path.Combine(Dir, $"sim{n}");
            _socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={LibraryPort} pty,raw,echo=0,link={simPort}") { RedirectStandardError = true });
            for (int i = 0; i < 50 && !(File.Exists(LibraryPort) && File.Exists(simPort)); i++)
                Thread.Sleep(100);
            _simulator = Start($"--serial {simPort} {arguments}");
            _simulator.OutputDataReceived += (_, e) => { lock (_output) _output.Add(e.Data); };
            if (listed)
                List();
        }

        /// <summary>Starts a simulator on its own, as with --tcp inside a network namespace.</summary>
        public static Process Start(string arguments, string prefix = null)
        {
            var info = prefix == null
                ? new ProcessStartInfo("dotnet", $"\"{SimulatorDll}\" {arguments}")
                : new ProcessStartInfo("ip", $"{prefix} dotnet \"{SimulatorDll}\" {arguments}");
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            var process = Process.Start(info);
            process.OutputDataReceived += (_, _) => { };
            process.BeginOutputReadLine();
            return process;
        }

        /// <summary>Puts this station's port in the list the library searches.</summary>
        public void List()
        {
            lock (Listed)
            {
                Listed.Add(LibraryPort);
                Environment.SetEnvironmentVariable(PtyPortProvider.PtyPortProvider.VARIABLE, string.Join(":", Listed));
            }
        }

        /// <summary>Whether the simulator has printed a line holding <paramref name="text"/>.</summary>
        public bool Printed(string text)
        {
            lock (_output) return _output.Exists(line => line != null && line.Contains(text));
        }

        /// <summary>A line of the simulator's control language (see the top of its Program.cs).</summary>
        public void Control(string command)
        {
            _simulator.StandardInput.WriteLine(command);
            _simulator.StandardInput.Flush();
        }

        public void Dispose()
        {
            lock (Listed)
            {
                Listed.Remove(LibraryPort);
                Environment.SetEnvironmentVariable(PtyPortProvider.PtyPortProvider.VARIABLE, string.Join(":", Listed));
            }
            Stop(_simulator);
            Stop(_socat);
        }

        public static void Stop(Process process)
        {
            try { process.Kill(true); process.WaitForExit(2000); } catch (Exception) { }
        }
    }
}
