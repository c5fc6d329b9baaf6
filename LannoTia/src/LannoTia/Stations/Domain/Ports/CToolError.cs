namespace LannoTia.Stations.Domain.Ports
{
    public class CToolError
    {
        /// <summary>
        /// Members without an explicit value take the previous value plus one, so inserting,
        /// removing or reordering members renumbers every later code and breaks the offsets in
        /// GetToolErrorFromInternal. The base codes run from NO_ERROR = 0 to STOPOVERLOAD_MOS = 8.
        /// </summary>
        public enum ToolError : byte
        {
            /// <summary>
            /// Without errors.
            /// <para>Sin errores.</para>
            /// </summary>
            NO_ERROR = 0,
            /// <summary>
            /// Detected short circuit.
            /// <para>Cortocircuito detectado.</para>
            /// </summary>
            SHORTCIRCUIT = 1,
            /// <summary>
            /// Still short circuit detected.
            /// <para>Cortocircuito detectado aún.</para>
            /// </summary>
            SHORTCIRCUIT_NR,
            /// <summary>
            /// Open circuit detected.
            /// <para>Circuito abierto detectado.</para>
            /// </summary>
            OPENCIRCUIT,
            /// <summary>
            /// Without tool.
            /// <para>Sin herramienta.</para>
            /// </summary>
            NO_TOOL,
            /// <summary>
            /// Incompatible tool.
            /// <para>Herramienta incorrecta.</para>
            /// </summary>
            WRONGTOOL,
            /// <summary>
            /// Error of detection tool in standby.
            /// <para>Error de detección de herramienta en stand.</para>
            /// </summary>
            DETECTIONTOOL,
            /// <summary>
            /// Has reached the maximum power.
            /// <para>Se ha llegado al máximo power.</para>
            /// </summary>
            MAXPOWER,
            /// <summary>
            /// To stop the overload in the MOS.
            /// <para>Parada por sobrecarga en los MOS. (Se mostrará la temperatura de los MOS).</para>
            /// </summary>
            STOPOVERLOAD_MOS,
            /// <summary>
            /// Readjust the jumpers of the tools because there is no air pressure.
            /// <para>Reajustar los jumpers de las herramientas porque no hay presión de aire.</para>
            /// </summary>
            AIR_PUMP_ERROR = 21,
            /// <summary>
            /// Numbering continues from AIR_PUMP_ERROR = 21, so these are 22 to 27 and
            /// WRONG_HEATER, NOTOOL_HA and DETECTIONTOOL_HA are 28 to 30. This whole block is
            /// reached by the HA offset of 20, for internal codes 1 to 10.
            /// </summary>
            PROTECION_TC_HIGH,
            REGULATION_TC_HIGH,
            EXTERNAL_TC_MISSING,
            SELECTED_TEMP_NOT_REACHED,
            HIGH_HEATER_INTENSITY,
            LOW_HEATER_RESISTANCE,
            /// <summary>
            /// Incompatible heater.
            /// <para>Heater incorrecto.</para>
            /// </summary>
            WRONG_HEATER,
            /// <summary>
            /// No switchable station without tool connected.
            /// <para>Sin herramienta en estación no conmutable.</para>
            /// </summary>
            NOTOOL_HA,
            /// <summary>
            /// Tool not detected in not switcheable station.
            /// <para>No detecta herramienta en estación no conmutable.</para>
            /// </summary>
            DETECTIONTOOL_HA,
            /// <summary>
            /// Explicit 41 starts the block reached by the PH offset of 40: internal 1 gives 41 and
            /// internal 2 gives LOW_HEATER_INTENSITY = 42.
            /// </summary>
            SELECTED_TEMP_NOT_REACHED_PH = 41,
            LOW_HEATER_INTENSITY,
            /// <summary>
            /// Tool TC1 not connected.
            /// <para>TC1 desconectado.</para>
            /// </summary>
            TC1_NOT_CONNECTED,
            /// <summary>
            /// Tool TC2 not connected.
            /// <para>TC2 desconectado.</para>
            /// </summary>
            TC2_NOT_CONNECTED,
            /// <summary>
            /// Tool TC3 not connected.
            /// <para>TC3 desconectado.</para>
            /// </summary>
            TC3_NOT_CONNECTED,
            /// <summary>
            /// Tool TC4 not connected.
            /// <para>TC4 desconectado.</para>
            /// </summary>
            TC4_NOT_CONNECTED,
            /// <summary>
            /// These continue the PH block as 47 to 50, after TC1 to TC4 not connected at 43 to 46.
            /// They match internal PH codes 7 to 10.
            /// </summary>
            TC1_LIMIT_REACHED,
            TC2_LIMIT_REACHED,
            TC3_LIMIT_REACHED,
            TC4_LIMIT_REACHED
        }

        /// <summary>
        /// Maps a raw station error byte to ToolError. HA and PH stations shift every nonzero code
        /// into their own block. Other station types pass the byte through unchanged.
        /// </summary>
        public static ToolError GetToolErrorFromInternal(byte myerror, Station.eStationType stationType)
        {
            switch (stationType)
            {
                case Station.eStationType.HA:
                    // Zero is never shifted, so NO_ERROR stays 0 for every station type.
                    if (myerror > (byte)ToolError.NO_ERROR)
                    {
                        // Example: HA code 1 gives 21 (AIR_PUMP_ERROR). The sum is cast back to
                        // byte, so it wraps: 240 + 20 gives 4. Results with no named member still
                        // convert to an unnamed ToolError value.
                        return (ToolError)(byte)(myerror + 20);
                    }
                    break;
                case Station.eStationType.PH:
                    if (myerror > (byte)ToolError.NO_ERROR)
                    {
                        return (ToolError)(byte)(myerror + 40);
                    }
                    break;
                default:
                    break;
            }
            // Covers code 0 for HA and PH and every code for other types. Any byte converts, even
            // one with no named member.
            return (ToolError)myerror;
        }
    }
}
