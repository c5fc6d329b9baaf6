using System.Net;

using LannoTia.Shared.App.Domain;

namespace LannoTia.Stations.Domain.Station
{
    public class CEthernet
    {
        #region PUBLIC_ATTRIBUTES
        public OnOff DHCP = OnOff._OFF;
        public ushort Port = 0;
        public IPAddress IP = new IPAddress(0);
        public IPAddress Mask = new IPAddress(0);
        public IPAddress Gateway = new IPAddress(0);
        public IPAddress DNS1 = new IPAddress(0);
        public IPAddress DNS2 = new IPAddress(0);
        #endregion
    }
}
