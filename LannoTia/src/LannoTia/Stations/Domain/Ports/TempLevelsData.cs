using LannoTia.Shared.App.Domain;

namespace LannoTia.Stations.Domain.Ports
{
    /// <summary>
    /// The temperature levels of a tool: whether levels are used, which one is selected, and per
    /// level its on/off, temperature and, for hot air, flow and external temperature.
    /// </summary>
    public class TempLevelsData
    {
        public OnOff LevelsOnOff;
        public ToolTemperatureLevels LevelsTempSelect;
        public OnOff[] LevelsTempOnOff;
        public CTemperature[] LevelsTemp;
        public int[] LevelsFlow;
        public CTemperature[] LevelsExtTemp;

        public TempLevelsData(int numLevels)
        {
            LevelsTempOnOff = new OnOff[numLevels];
            LevelsTemp = new CTemperature[numLevels];
            LevelsFlow = new int[numLevels];
            LevelsExtTemp = new CTemperature[numLevels];
            for (int i = 0; i < numLevels; i++)
            {
                LevelsTemp[i] = new CTemperature();
                LevelsExtTemp[i] = new CTemperature();
            }
        }
    }
}
