/*
 * Derives a station's external thermocouple count, port count, station type and supported tools
 * from its model string. The constructor calls BuildPortsTypeTools, which finds the first enum
 * name that starts with the model followed by an underscore. It then splits that name on
 * underscores into these fields, so the results are ready as soon as the object exists.
 */
using static LannoTia.Stations.Domain.Ports.CStationTools;
using LannoTia.Stations.Domain.Station;
using System;
using System.Collections.Generic;

namespace LannoTia.Stations.Application.Features
{
    internal class PortsToolsInitializer
    {
        private readonly List<GenericStationTools> _listSupportedTools;

        /// <summary>
        /// Each name encodes model, external thermocouples, ports, station type, then tools.
        /// Example: DM_0_4_1_T210_T245_PA_HT_DS_DR gives ExtTc 0, Ports 4, station type 1, and the
        /// tools T210 through DR.
        /// </summary>
        private enum StationPortsToolsConfiguration
        {
            CA_0_1_1_T210_T245 = 0,
            CDCF_0_1_1_T210_T245=1,
            CDN_0_1_1_NT105=2,
            CP_0_1_1_PA=3,
            CSCV_0_1_1_DS=4,
            CDE_0_1_1_T210_T245=5,
            CAE_0_1_1_T210=6,
            CPE_0_1_1_PA=7,
            CSVE_0_1_1_DS=8,
            DD_0_2_1_T210_T245_PA_HT_DS_DR=9,
            DDE_0_2_1_T210_T245_PA_HT_DS_DR=10,
            DDR_0_2_1_T210_T245_PA_HT_DS_DR=11,
            DI_0_1_1_T210_T245_PA_HT_DS_DR=12,
            DM_0_4_1_T210_T245_PA_HT_DS_DR=13,
            DME_0_4_1_T210_T245_PA_HT_DS_DR=14,
            HD_0_1_1_T470=15,
            HDE_0_1_1_T470=16,
            HDR_0_1_1_T470=17,
            LC_0_1_1_T210=18,
            NA_0_2_1_NT105_NP105=19,
            NAE_0_2_1_NT105_NP105=20,
            PSE_0_4_1_T210_T245_PA_HT_DS_DR=21,
            SM_0_1_1_T210_T245=22,
            WS_0_1_1_NOTOOLS=23,
            JT_1_1_2_JT_TE=24,
            JTSE_1_1_2_JT_TE=25,
            SF_0_1_3_NOTOOLS=26,
            F1_0_1_4_NOTOOLS=27,
            F2W_0_1_4_NOTOOLS=28,
            F2_0_2_4_NOTOOLS=29,
            F4W_0_4_4_NOTOOLS=30,
            PH_1_1_5_NOTOOLS=31,
            PHBE_4_1_5_NOTOOLS=32,
            PHNE_2_1_5_NOTOOLS=33,
            PHSE_4_1_5_NOTOOLS=34,
            PHXL_8_1_5_NOTOOLS=35,
            CLM_0_1_6_NOTOOLS=36,
            UNDEFINED_0_0_=37,
        };

        public PortsToolsInitializer(string model)
        {
            _listSupportedTools = new List<GenericStationTools>();
            BuildPortsTypeTools(model);
        }

        /// <summary>
        /// Returns a new array on each read, so callers cannot change the stored list.
        /// </summary>
        public GenericStationTools[] SupportedTools => _listSupportedTools.ToArray();
        public int ExtTc { get; private set; }
        public int Ports { get; private set; }

        public eStationType StationType { get; private set; }
 
        private void BuildPortsTypeTools(string model)
        {
            // These defaults stand when no name matches: no ports, no external thermocouples,
            // UNKNOWN type and an empty tool list.
            ExtTc = 0;
            Ports = 0;
            StationType = eStationType.UNKNOWN;
            // remove "/" from the model for PH
            model = model.Replace("/", "");
            // Appending the underscore keeps prefixes apart: model DD matches DD_0_2_1... but not
            // DDE_ or DDR_. With the slash removed, PH/BE becomes PHBE. The first matching name
            // ends the search.
            foreach (string possibleConfig in Enum.GetNames(typeof(StationPortsToolsConfiguration)))
            {
                if(possibleConfig.IndexOf(model + "_")==0)
                {
                    // get configuration items
                    string[] tokens = possibleConfig.Split('_');
                    // Names with no tools field stop here and keep the defaults. For example,
                    // UNDEFINED_0_0_ splits into four tokens, the last one empty.
                    if (tokens.Length < 5)
                        break;
                    ExtTc = Convert.ToInt32(tokens[1]);
                    Ports = Convert.ToInt32(tokens[2]);
                    StationType = (eStationType)Convert.ToInt32(tokens[3]);
                    for (int i = 4; i < tokens.Length; i++)
                    {
                        // Tokens that are not names in GenericStationTools are skipped, so
                        // Enum.Parse never receives them.
                        if(Enum.IsDefined(typeof(GenericStationTools),tokens[i]))
                        {
                            _listSupportedTools.Add((GenericStationTools)Enum.Parse(typeof(GenericStationTools), tokens[i]));
                        }
                    }
                    break;
                }
            }
            return ;
        }
    }
}
