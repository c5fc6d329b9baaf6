// Replacement for the maker's general library MILEVIALib (in no package registry): local IPv4 addresses and their subnets.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace MILEVIALib.Net
{
    public static class IPAddressHelper
    {
        /// <summary>The IPv4 unicast addresses of the interfaces that are up, loopback left out.</summary>
        public static IEnumerable<IPAddress> GetLocalIPAddresses()
        {
            return UnicastAddresses().Select(x => x.Address);
        }

        /// <summary>The mask of the local interface that holds this address; 255.255.255.0 when none does.</summary>
        public static IPAddress GetSubnetMask(this IPAddress address)
        {
            var found = UnicastAddresses().FirstOrDefault(x => x.Address.Equals(address));
            return found?.IPv4Mask ?? IPAddress.Parse("255.255.255.0");
        }

        public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
        {
            byte[] ip = address.GetAddressBytes();
            byte[] mask = subnetMask.GetAddressBytes();
            var broadcast = new byte[ip.Length];
            for (int i = 0; i < ip.Length; i++)
                broadcast[i] = (byte)(ip[i] | ~mask[i]);
            return new IPAddress(broadcast);
        }

        private static IEnumerable<UnicastIPAddressInformation> UnicastAddresses()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a.Address));
        }
    }
}
