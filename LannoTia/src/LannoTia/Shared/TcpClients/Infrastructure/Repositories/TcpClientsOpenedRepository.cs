/*
 * Process-wide registry of TCP endpoints in use, keyed by IP address string, so a caller can check
 * Contains before connecting and Add or Remove around its use.
 */
using LannoTia.Shared.Communication.Domain;
using System.Collections.Generic;
using System.Net;

namespace LannoTia.Shared.TcpClients.Infrastructure.Repositories
{
    class TcpClientsOpenedRepository
    {
        /// Key...: IP Address.
        /// Value.: IPEndPoint Address.
        private readonly Dictionary<string, IPEndPoint> _openPorts;

        #region Singleton
        /// <summary>
        /// Created once by the static initializer when the type is first used, so creation needs no
        /// lock.
        /// </summary>
        public static TcpClientsOpenedRepository Instance { get; } = new TcpClientsOpenedRepository();
        #endregion

        #region Constructors
        private TcpClientsOpenedRepository()
        {
            _openPorts = new Dictionary<string, IPEndPoint>();
        }
        #endregion

        #region Public functions
        /// <summary>
        /// A second Add with the same address throws ArgumentException.
        /// </summary>
        public void Add(string ipAddress, IPEndPoint ip)
        {
            _openPorts.Add(ipAddress, ip);
        }

        public void Remove(string ipAddress)
        {
            _openPorts.Remove(ipAddress);
        }

        public bool Contains(string ipAddress)
        {
            return _openPorts.ContainsKey(ipAddress);
        }
        #endregion
    }
}
