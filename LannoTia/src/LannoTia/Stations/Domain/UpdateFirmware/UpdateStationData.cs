/*
 * Carries a station's UUID, model, software version and firmware bytes for an update.
 */
namespace LannoTia.Stations.Domain.UpdateFirmware
{
    public class UpdateStationData
    {
        public string StationUUID;
        public string Model;
        public string SoftwareVersion;
        public byte[] Firmware;
    }
}
