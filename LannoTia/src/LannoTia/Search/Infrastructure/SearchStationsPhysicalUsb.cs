/*
 * Repeatedly scans the machine's serial ports for stations. Each pass lists the port names, starts
 * one SearchStationsPhysicalUsbDiscovery per port in parallel, waits for all of them, then pauses
 * 500 ms. Workers report stations through NewConnection, which is forwarded unchanged to this
 * class's subscriber. Dispose only clears the loop flag, so the current pass, including its
 * running workers, finishes first.
 */
using System;
using System.Collections.Generic;
using LannoTia.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LannoTia.Search.Domain;
using LannoTia.Shared.SerialPorts.Domain;
using LannoTia.Shared.SerialPorts.Infrastructure.Repositories;

namespace LannoTia.Search.Infrastructure
{
    internal class SearchStationsPhysicalUsb
    {
        internal delegate void NewConnectionEventHandler(ConnectionConfiguration connectionData);
        internal event NewConnectionEventHandler NewConnection;

        private const int TIME_WAIT_SEARCH = 500;

        /// <summary>
        /// A single default configuration is shared by every worker in every pass.
        /// </summary>
        private readonly SerialPortConfig _portConfig;
        protected bool _searchBootMode;

        private bool _threadSearchStationsAlive = true;

        public SearchStationsPhysicalUsb(bool searchBootMode)
        {
            //Configuración de puerto USB
            _portConfig = new SerialPortConfig();

            _searchBootMode = searchBootMode;

            Initialize();
        }

        private void Initialize()
        {
            //Buscamos todas las estaciones físicas o puertos COM enumerados del equipo con su gancho serie
            Task.Run(() => SearchProcess());
        }

        public void Dispose()
        {
            _threadSearchStationsAlive = false;
        }

        private void SearchProcess()
        {
            while (_threadSearchStationsAlive)
            {
                var _portNames = GetPortNames();

                List<Task> _alltasks = new List<Task>();

                // A new worker is created for each port on each pass; a port already registered as
                // open makes the worker stop at once, so it is not probed again.
                foreach (var _port in _portNames)
                {
                    var _searchWorker = new SearchStationsPhysicalUsbDiscovery();
                    _searchWorker.NewConnection += StationSearcherUSB_NewConnection;
                    //Procesamiento en paralelo
                    _alltasks.Add(Task.Factory.StartNew(() => _searchWorker.Initialize(_port, _portConfig, _searchBootMode)));
                }

                foreach (var _task in _alltasks)
                {
                    try
                    {
                        // Waiting on every task makes a pass last as long as the slowest port's
                        // handshake and retries; a worker's exception is caught and ignored, so
                        // the other ports and later passes go on.
                        _task.Wait();
                    }
                    catch (AggregateException ae)
                    {
                        foreach (var _innerEx in ae.InnerExceptions)
                        {
                        }
                    }
                }

                System.Threading.Thread.Sleep(TIME_WAIT_SEARCH);
            }
        }

        private string[] GetPortNames()
        {
            //Collect all the valid ports on the PC
            List<string> _portnames = new List<string>();

            _portnames.AddRange(SerialPort.GetPortNames().Select(x =>
            {
                // Keeps only the COM prefix and the digits right after it and drops any trailing
                // characters, so "COM3xyz" becomes "COM3"; names that do not start with COM pass
                // through unchanged.
                var match = Regex.Match(x, @"^COM([0-9]*)");
                if (!match.Success)
                    return x;

                return match.Value;
            }));

            return _portnames.ToArray();
        }

        private void StationSearcherUSB_NewConnection(ConnectionConfiguration connectionData)
        {
            // Runs synchronously on the worker's task.
            NewConnection?.Invoke(connectionData);
        }

    }
}
