/*
 * Process-wide registry of serial ports in use, keyed by port name, so a caller can check IsOpen
 * before taking a port and Add or Remove it around its use. The one shared instance is created on
 * first access to Instance.
 */
using LannoTia.Shared.SerialPorts.Domain;
using System.Collections.Generic;
using LannoTia.IO.Ports;

namespace LannoTia.Shared.SerialPorts.Infrastructure.Repositories
{
    class SerialsPortsOpenedRepository
    {
        /// Key...: Port name.
        /// Value.: SerialPort class connection.
        private readonly Dictionary<string, SerialPort> _openPorts;

        #region Lock
        private static readonly object _lock = new object();
        #endregion

        #region Singleton
        private static SerialsPortsOpenedRepository _instance;
        public static SerialsPortsOpenedRepository Instance
        {
            get
            {
                // Double-checked creation: the outer test skips locking once the instance exists,
                // and the inner one stops two threads that both saw null from each creating one.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new SerialsPortsOpenedRepository();
                        }
                    }
                }

                return _instance;
            }
        }
        #endregion

        #region Constructors
        private SerialsPortsOpenedRepository()
        {
            _openPorts = new Dictionary<string, SerialPort>();
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Throws ArgumentException if the name is already registered, so the port must be removed
        /// before it is added again.
        /// </summary>
        public void Add(string portName, SerialPort serialPort)
        {
            _openPorts.Add(portName, serialPort);
        }

        public void Remove(string portName)
        {
            _openPorts.Remove(portName);
        }

        public bool IsOpen(string portName)
        {
            return _openPorts.ContainsKey(portName);
        }
        #endregion
    }
}
