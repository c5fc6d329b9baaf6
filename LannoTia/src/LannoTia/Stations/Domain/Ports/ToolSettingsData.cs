/*
 * Holds one tool's configurable settings as public fields; PortData creates one instance per tool,
 * each with its own set of temperature levels.
 */
using LannoTia.Stations.Domain.Peripherals;
using static LannoTia.Stations.Domain.Ports.CStationTools;
using LannoTia.Shared.App.Domain;

namespace LannoTia.Stations.Domain.Ports
{
    public class ToolSettingsData
    {
        public CTemperature AdjustTemp = new CTemperature();
        public OnOff FixedTemp_OnOff;
        public CTemperature FixedTemp = new CTemperature();
        public GenericStationTools Tool;
        public OnOff ProfileMode;
        public TempLevelsData Levels;
        public ToolTimeSleep SleepTime;
        public OnOff SleepTimeOnOff;
        public ToolTimeHibernation HiberTime;
        public OnOff HiberTimeOnOff;
        public CleanerMode CleanerMode;
        public CTemperature OffsetThermocouple = new CTemperature();
        public int TimeToStop;

        public CToolStartMode StartMode = new CToolStartMode();
        public CTemperature SleepTemp = new CTemperature();

        /// <summary>
        /// numLevels is passed straight to TempLevelsData and is 0 when omitted. Levels is the only
        /// field set here, so the value-typed fields keep their defaults.
        /// </summary>
        public ToolSettingsData(int numLevels = 0)
        {
            Levels = new TempLevelsData(numLevels);
        }

        /// <summary>
        /// These two properties store nothing; they read and write through StartMode, so they
        /// reflect whatever object StartMode holds, and assigning a new CToolStartMode changes what
        /// they return.
        /// </summary>
        public OnOff StartMode_ToolButton
        {
            get => StartMode.ToolButton;
            set => StartMode.ToolButton = value;
        }
        public CPeripheralData.PedalAction StartMode_Pedal
        {
            get => StartMode.Pedal;
            set => StartMode.Pedal = value;
        }
    }
}
