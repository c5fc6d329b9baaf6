/*
 * Collects ports from the registered providers, and a provider that returns null counts as
 * offering none. GetCurrent returns the first port with the exact name, in provider registration
 * order, and throws InvalidOperationException when none matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace LannoTia.IO.Ports
{
    public static class PortGateway
    {
        public static string[] GetPortNames()
        {
            return GetAllPorts().Select(p => p.PortName).ToArray();
        }

        static List<IPortProvider> providers = new List<IPortProvider>();
        public static void AddProvider(IPortProvider provider)
        {
            providers.Add(provider);
        }

        static IEnumerable<IPort> GetAllPorts()
        {
            return providers.SelectMany(p => p.GetPorts() ?? Enumerable.Empty<IPort>());
        }

        public static IPort GetCurrent(string name)
        {
            return GetAllPorts().First(p => p.PortName == name);
        }
    }
}
