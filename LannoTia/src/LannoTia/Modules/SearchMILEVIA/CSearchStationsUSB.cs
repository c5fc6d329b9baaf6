/*
 * Repeatedly scans serial ports for stations, either every port the system reports or one given
 * port, and passes each connection found to NewConnection listeners. Each pass starts one
 * CSearchStationsUSBWorker per port in parallel and waits for all of them. It then pauses 100 ms
 * before it lists the ports again, so a pass lasts as long as its slowest worker.
 */
using LannoTia.Helpers.IO;
using LannoTia.Modules.SearchMILEVIA;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LannoTia.Modules.SearchMILEVIA
{
    internal class CSearchStationsUSB
    {
        #region "SearchMode"
        private const int TIME_WAIT_SEARCH = 100;

        /// <summary>
        /// The boot-mode constructor leaves this unset, which makes each pass scan every port the
        /// system reports.
        /// </summary>
        private readonly string m_PortSearch = "";
        private readonly SerialPortConfig m_PortConfig;
        private readonly bool m_StartHandshake;
        protected bool m_searchBootMode;

        internal delegate void NewConnectionEventHandler(CConnectionData connectionData);
        internal event NewConnectionEventHandler NewConnection
        {
            add { NewConnectionEvent += value; }
            remove { NewConnectionEvent -= value; }
        }
        private NewConnectionEventHandler NewConnectionEvent;
        #endregion

        private bool m_ThreadSearchStationsAlive = true;

        /// <summary>
        /// Scans all ports, with the port settings left null and the handshake flag false.
        /// </summary>
        public CSearchStationsUSB(bool searchBootMode)
        {
            m_searchBootMode = searchBootMode;
            Initialize();
        }

        /// <summary>
        /// Scans only the given port, with boot-mode search off.
        /// </summary>
        public CSearchStationsUSB(string Port, SerialPortConfig serialPortConfig, bool bStartHandshake)
        {
            m_PortSearch = Port;
            m_PortConfig = serialPortConfig;
            m_StartHandshake = bStartHandshake;
            Initialize();
        }

        private void Initialize()
        {
            Task.Run(() => SearchProcess());
        }

        public void Dispose()
        {
            // The loop checks the flag only between passes, so it stops after the running workers
            // finish and the pause ends.
            m_ThreadSearchStationsAlive = false;
        }

        private void SearchProcess()
        {
            while (m_ThreadSearchStationsAlive)
            {
                List<string> PortsInSystem = new List<string>();

                if (m_PortSearch == "")
                {
                    PortsInSystem.AddRange(IO.Ports.SerialPort.GetPortNames());
                }
                else
                {
                    PortsInSystem.Add(m_PortSearch);
                }

                List<Task> tasks = new List<Task>();

                foreach (var port in PortsInSystem)
                {
                    // Each port gets a fresh worker on each pass, and the worker's NewConnection
                    // is forwarded unchanged to this class's listeners.
                    CSearchStationsUSBWorker searchWorker = new CSearchStationsUSBWorker();
                    searchWorker.NewConnection += StationSearcherUSB_NewConnection;
                    tasks.Add(Task.Factory.StartNew(() => searchWorker.Initialize(port, m_PortConfig, m_StartHandshake, m_searchBootMode)));
                }

                foreach (var task in tasks)
                {
                    try
                    {
                        // Waiting on every task keeps passes from overlapping on the same ports. A
                        // worker's exception is written to the console and does not stop the loop.
                        task.Wait();
                    }
                    catch (AggregateException e)
                    {
                        foreach (var v in e.InnerExceptions)
                            Console.WriteLine(v.Message);
                    }
                }

                Thread.Sleep(TIME_WAIT_SEARCH);
            }
        }

        private void StationSearcherUSB_NewConnection(CConnectionData connectionData)
        {
            if (NewConnectionEvent != null) { NewConnectionEvent(connectionData); }
        }
    }
}
