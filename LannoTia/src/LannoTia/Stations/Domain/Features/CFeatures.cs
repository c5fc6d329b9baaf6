/*
 * Records which optional capabilities a station supports and its numeric limits, as public mutable
 * fields that callers read and set directly with no checks. Flags left unset start false and ints
 * start at 0; only TempLevels starts true.
 */
using LannoTia.Stations.Domain.Assistant;
using LannoTia.Shared.App.Domain;

namespace LannoTia.Stations.Domain.Features
{
    public class CFeatures
    {
        public bool Ethernet;
        public bool TempLevels = true;
        public bool FirmwareUpdate;
        public bool FirmwareUpdateWithFile;
        public bool Profiles;
        public bool SwitchablePorts;
        /// <summary>
        /// The main temperature limits are built from the raw values 4050 and 810, whereas the
        /// external thermocouple limits below use the parameterless constructor; each instance gets
        /// its own CTemperature objects.
        /// </summary>
        public CTemperature MaxTemp = new CTemperature(4050);
        public CTemperature MinTemp = new CTemperature(810);
        public CTemperature ExtTCMaxTemp = new CTemperature();
        public CTemperature ExtTCMinTemp = new CTemperature();
        public int MaxFlow;
        public int MinFlow;
        public int MaxPowerLimit;
        public bool Log;
        public bool Assistant;
        public bool K26_Protocol;
        public bool TypeOfGround;
        public RegulationType Regulation;
        public bool Alarms;
        public bool QST;
        public bool ChangesStatusInformation;
        public bool DisplaySettings;
        public bool Peripherals;
        public bool Robot;
        public bool DelayWithStatus;
        public bool OffsetThermocouple;
        public bool TempLevelsWithStatus;
        public bool SelectedTempVolatile;
        public bool SoftwareVersionFromSecondaryMicro;
        public bool PartialCounters;
    }
}
