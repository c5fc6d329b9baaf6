/*
 * Holds the on/off state of sleep, extractor and desolder together for remote mode.
 */
using LannoTia.Shared.App.Domain;

namespace LannoTia.Stations.Domain.Ports
{
    public struct StatusRemoteMode
    {
        public OnOff Sleep_OnOff;
        public OnOff Extractor_OnOff;
        public OnOff Desold_OnOff;
    }
}
