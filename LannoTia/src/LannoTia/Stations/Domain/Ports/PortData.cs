using LannoTia.Stations.Domain.Peripherals;
using LannoTia.Shared.App.Domain;
using System;

namespace LannoTia.Stations.Domain.Ports
{
    /// <summary>
    /// Class for port station data.
    /// <para>Clase para los datos del puerto de una estación.</para>
    /// </summary>
    public class PortData
    {
        /// <summary>
        /// Builds one settings entry per tool, each with numLevels temperature levels. Status,
        /// counters and partial counters are separate instances per port.
        /// </summary>
        public PortData(int numTool, int numLevels)
        {
            // Zero or negative counts still give one entry, so ToolSettings[0] always exists after
            // construction.
            numTool = Math.Max(numTool, 1);
            ToolSettings = new ToolSettingsData[numTool];

            for (int i = 0; i < numTool; i++)
            {
                ToolSettings[i] = new ToolSettingsData(numLevels);
            }
        }

        /// <summary>
        /// Tool settings.
        /// <para>Configuración de la herramienta/s.</para>
        /// </summary>
        public ToolSettingsData[] ToolSettings;
        /// <summary>
        /// Tool status.
        /// <para>Estado de la herramienta.</para>
        /// </summary>
        public ToolStatusData ToolStatus = new ToolStatusData();
        /// <summary>
        /// Counters.
        /// <para>Contadores.</para>
        /// </summary>
        public CountersData Counters = new CountersData();
        /// <summary>
        /// Partial counters.
        /// <para>Contadores parciales.</para>
        /// </summary>
        public CountersData PartialCounters = new CountersData();
    }
}
