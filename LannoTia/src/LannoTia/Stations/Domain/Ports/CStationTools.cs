/*
 * Maps tool codes between the byte a station reports and a shared GenericStationTools value,
 * picking the rule by station type and, for soldering stations, by model.
 * GetGenericToolFromInternal turns a station's byte into the shared enum, and
 * GetInternalToolFromGeneric turns a shared value back into the byte to send; nothing is kept
 * between calls.
 */
using System;

using LannoTia.Stations.Domain.Station;

namespace LannoTia.Stations.Domain.Ports
{
    public class CStationTools
    {
        /// <summary>
        /// Values without an initializer count up from the one before: PA is 3 through T470 at 9,
        /// and TE through PHB are 32 to 34.
        /// </summary>
        public enum GenericStationTools : byte
        {
            NO_TOOL = 0,

            //SOLDERING IRON TOOLS
            T210 = 0x01,
            T245 = 0x02,
            PA,
            HT,
            DS,
            DR,

            NT105,
            NP105,

            //SOLDERING STATION TOOLS
            T470,

            //SOLDERING ASSISTANT TOOLS
            JT = 0x1F,
            TE,
            PHS,
            PHB,
        }

        /// <summary>
        /// Codes as NA/NAE stations use them; 1 and 3 differ from the generic NT105 (7) and NP105
        /// (8).
        /// </summary>
        private enum Tools_NanoStation : byte
        {
            NOTOOL = 0x00,
            NT105 = 0x01,
            NP105 = 0x03
        }

        public static GenericStationTools GetGenericToolFromInternal(byte Dato, eStationType stationType, string stationModel)
        {
            switch (stationType)
            {
                case eStationType.SOLD:
                    switch (stationModel)
                    {
                        // Any nonzero byte from an HD/HDE means T470; zero falls through to the
                        // final cast and gives NO_TOOL.
                        case "HD":
                        case "HDE":
                            if (Dato > 0)
                                return GenericStationTools.T470;
                            break;
                        // NA/NAE bytes other than 0, 1 or 3 break out and are cast unchanged, so 2
                        // becomes T245.
                        case "NA":
                        case "NAE":
                            if (Dato == (byte)Tools_NanoStation.NOTOOL)
                                return GenericStationTools.NO_TOOL;
                            else if (Dato == (byte)Tools_NanoStation.NT105)
                                return GenericStationTools.NT105;
                            else if (Dato == (byte)Tools_NanoStation.NP105)
                                return GenericStationTools.NP105;
                            break;
                    }
                    break;

                case eStationType.HA:
                    // HA bytes are shifted up by 30, so 1 becomes JT (31).
                    if (Dato > 0)
                        return (GenericStationTools)(Dato + 30);
                    break;
            }
            // Any other station type or model uses the byte as the enum value directly.
            return (GenericStationTools)Dato;
        }

        public static byte GetInternalToolFromGeneric(GenericStationTools Tool, eStationType stationType, string stationModel)
        {
            switch (stationType)
            {
                case eStationType.SOLD:
                    // If it is a HD/HDE station, it is converted to T245 (the only soldering iron compatible)
                    if ((byte)Tool != (byte)GenericStationTools.NO_TOOL)
                    {
                        // HD/HDE sends any tool as T245's byte 2, so T470 read back from the
                        // station is sent as 2, not 9.
                        if (stationModel == "HD" || stationModel == "HDE")
                        {
                            Tool = GenericStationTools.T245;
                        }
                        else if ((stationModel == "NA" || stationModel == "NAE") && Tool == GenericStationTools.NT105)
                        {
                            return (byte)Tools_NanoStation.NT105;
                        }
                        else if ((stationModel == "NA" || stationModel == "NAE") && Tool == GenericStationTools.NP105)
                        {
                            return (byte)Tools_NanoStation.NP105;
                        }
                    }

                    return Convert.ToByte(Tool);

                case eStationType.HA:
                    // Subtracts the 30 added when reading, so PHB (34) is sent as 4.
                    if ((byte)Tool != (byte)GenericStationTools.NO_TOOL)
                    {
                        return Convert.ToByte((GenericStationTools)((byte)Tool - 30));
                    }
                    break;
            }

            // Other station types, and HA with NO_TOOL, send the enum's own byte value.
            return Convert.ToByte(Tool);
        }
    }
}
