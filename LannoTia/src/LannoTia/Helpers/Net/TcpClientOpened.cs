/*
 * Keeps a process-wide registry of endpoints keyed by an address string, reached through the
 * single Instance. Add throws on a key already present, as Hashtable.Add does, and Remove of an
 * absent key does nothing.
 */
using System.Net;
using System.Collections;

namespace LannoTia.Helpers.Net
{
    internal class TcpClientOpened
    {
        public static TcpClientOpened Instance { get; } = new TcpClientOpened();

        readonly Hashtable _openPorts = new Hashtable();
        private TcpClientOpened()
        {

        }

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
            return _openPorts.Contains(ipAddress);
        }
    }
}
