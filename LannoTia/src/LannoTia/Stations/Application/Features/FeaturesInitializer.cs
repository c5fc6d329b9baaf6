/*
 * Turns a station's model identity into capability flags and limits on a CFeatures value.
 * ModelParser splits an identity string such as "DDE_CAP26_7" into model, type and version.
 * SetModel branches first on the command protocol, applies the flags that protocol shares, then
 * adds model-specific limits and flags, many of them unlocked only from a given version upward.
 * SetModelSecondaryFirmware adds flags for a secondary firmware model. Both setters write through
 * a ref parameter and assign only the fields they name, so earlier values survive unless a branch
 * sets them to false.
 */
using LannoTia.Stations.Domain.Assistant;
using LannoTia.Stations.Domain.Features;

namespace LannoTia.Stations.Application.Features
{
    public static class FeaturesInitializer
    {
        /// <summary>
        /// The protocol string picks the branch. An unrecognised protocol leaves features
        /// untouched, and an unrecognised model keeps only the flags its protocol shares. Version
        /// gates use &gt;=, so a higher version also gets every lower-tier feature. The ref
        /// parameter makes every assignment land on the caller's own variable.
        /// </summary>
        public static void SetModel(ref CFeatures features, string sModel, string sModelType, int iModelVersion, string sCommandProtocol)
        {
            switch(sCommandProtocol)
            {
                // Protocol "01" never reads sModelType; only sModel and iModelVersion decide the
                // extras. Most models here follow one pattern: a power limit, QST from version 1
                // and PartialCounters from version 2. For example, "CP" at version 1 gets
                // MaxPowerLimit 80 and QST, but not PartialCounters.
                case "01":
                    features.ChangesStatusInformation = true;
                    features.DisplaySettings = true;
                    features.FirmwareUpdate = true;
                    features.OffsetThermocouple = true;
                    features.Regulation = RegulationType.TNA_Advance;

                    switch (sModel)
                    {
                        case "CD/CF":
                        case "CD_CF":
                            features.MaxPowerLimit = 130;
                            if (iModelVersion >= 1)
                            {
                                features.QST = true;
                            }
                            if (iModelVersion >= 2)
                            {
                                features.PartialCounters = true;
                            }
                            break;
                        case "CDN":
                            features.MaxPowerLimit = 25;
                            if (iModelVersion >= 1)
                            {
                                features.QST = true;
                            }
                            if (iModelVersion >= 2)
                            {
                                features.PartialCounters = true;
                            }
                            break;
                        case "CP":
                            features.MaxPowerLimit = 80;
                            if (iModelVersion >= 1)
                            {
                                features.QST = true;
                            }
                            if (iModelVersion >= 2)
                            {
                                features.PartialCounters = true;
                            }
                            break;
                        // CA stops at QST. PartialCounters is never set for it under this
                        // protocol, whatever the version.
                        case "CA":
                            features.MaxPowerLimit = 130;
                            if (iModelVersion >= 1)
                            {
                                features.QST = true;
                            }
                            break;
                        case "CSCV":
                            features.MaxPowerLimit = 40;
                            if (iModelVersion >= 1)
                            {
                                features.QST = true;
                            }
                            if (iModelVersion >= 2)
                            {
                                features.PartialCounters = true;
                            }
                            break;
                        case "DD":
                            features.MaxPowerLimit = 150;
                            if (iModelVersion >= 1)
                            {
                                features.QST = true;
                            }
                            if (iModelVersion >= 2)
                            {
                                features.PartialCounters = true;
                            }
                            break;
                        // The robot variants DDR and HDR get Robot but no version-gated flags, so
                        // QST and PartialCounters keep the caller's values even at high versions.
                        case "DDR":
                            features.MaxPowerLimit = 150;
                            features.Robot = true;
                            break;
                        case "DI":
                            features.MaxPowerLimit = 130;
                            if (iModelVersion >= 1)
                            {
                                features.QST = true;
                            }
                            if (iModelVersion >= 2)
                            {
                                features.PartialCounters = true;
                            }
                            break;
                        case "DM":
                            features.MaxPowerLimit = 160;                            
                            if (iModelVersion >= 1)
                            {
                                features.QST = true;
                            }
                            if (iModelVersion >= 2)
                            {
                                features.PartialCounters = true;
                            }
                            break;
                        // HD and HDR are the only models in this protocol that also set the
                        // maximum temperature, written to its UTI field.
                        case "HD":
                            features.MaxPowerLimit = 250;
                            features.MaxTemp.UTI = 4500;                            
                            if (iModelVersion >= 1)
                            {
                                features.QST = true;
                            }
                            if (iModelVersion >= 2)
                            {
                                features.PartialCounters = true;
                            }
                            break;
                        case "HDR":
                            features.MaxPowerLimit = 250;
                            features.MaxTemp.UTI = 4500;
                            features.Robot = true;
                            break;
                        case "NA":
                            features.MaxPowerLimit = 14;
                            if (iModelVersion >= 1)
                            {
                                features.QST = true;
                            }
                            if (iModelVersion >= 2)
                            {
                                features.PartialCounters = true;
                            }
                            break;
                    }
                    break;
                // Under protocol "02" every model starts with alarms, delay and temperature-level
                // status, partial counters, robot support and TNA_Excellent regulation. The model
                // cases below then add to this base or switch parts of it off again.
                case "02":
                    features.Alarms = true;
                    features.DelayWithStatus = true;
                    features.PartialCounters = true;
                    features.Regulation = RegulationType.TNA_Excellent;
                    features.Robot = true;
                    features.TempLevelsWithStatus = true;
                    features.TempLevels = true;

                    switch (sModel)
                    {
                        //CDE_SSI
                        case "CDE":
                        // CDE and CFE replace the base regulation with PID_Variable and get QST
                        // without a version check. Assistant and K26_Protocol come only from
                        // version 7.
                        case "CFE":
                            features.MaxPowerLimit = 150;
                            features.QST = true;
                            features.Regulation = RegulationType.PID_Variable;
                            features.TypeOfGround = true;
                            if (iModelVersion >= 7)
                            {
                                features.Assistant = true;
                                features.K26_Protocol = true;
                            }
                            break;
                        //CSVE
                        case "CSVE":
                            features.MaxPowerLimit = 40;
                            features.Regulation = RegulationType.PID_Variable;
                            features.TypeOfGround = true;
                            break;
                        //CPE
                        case "CPE":
                            features.MaxPowerLimit = 80;
                            features.Regulation = RegulationType.PID_Variable;
                            features.TypeOfGround = true;
                            break;
                        //CLM
                        case "CLM":
                            // CLM turns off five of the base flags. PartialCounters and
                            // TNA_Excellent regulation are not reset, so they stay on.
                            features.Alarms = false;
                            features.DelayWithStatus = false;
                            features.Robot = false;
                            features.TempLevelsWithStatus = false;
                            features.TempLevels = false;
                            features.FirmwareUpdate = true;
                            break;
                        //DDE
                        case "DDE":
                            features.MaxPowerLimit = 150;
                            // Only the types CAP and CAP26 add anything. A DDE with any other type
                            // ends with just the power limit on top of the protocol base.
                            switch (sModelType)
                            {
                                case "CAP":
                                    features.Peripherals = true;
                                    if (iModelVersion >= 3)
                                    {
                                        features.QST = true;
                                    }
                                    break;
                                // CAP26 unlocks in steps: QST from 5, Profiles from 6, Assistant
                                // and K26_Protocol from 7. For instance, "DDE_CAP26_6" ends with
                                // Peripherals, SelectedTempVolatile, QST and Profiles, but no
                                // Assistant.
                                case "CAP26":
                                    features.Peripherals = true;
                                    features.SelectedTempVolatile = true;
                                    if (iModelVersion >= 5)
                                    {
                                        features.QST = true;
                                    }
                                    if (iModelVersion >= 6)
                                    {
                                        features.Profiles = true;
                                    }
                                    if (iModelVersion >= 7)
                                    {
                                        features.Assistant = true;
                                        features.K26_Protocol = true;
                                    }
                                    break;
                            }
                            break;
                        //DME
                        case "DME":
                            features.MaxPowerLimit = 160;
                            // Only type TCH adds flags here. SelectedTempVolatile comes from
                            // version 3 and QST from version 4.
                            switch (sModelType)
                            {
                                case "TCH":
                                    features.Ethernet = true;
                                    features.Peripherals = true;
                                    if (iModelVersion >= 3)
                                    {
                                        features.SelectedTempVolatile = true;
                                    }
                                    if (iModelVersion >= 4)
                                    {
                                        features.QST = true;
                                    }
                                    break;
                            }
                            break;
                        //F1
                        //F2W
                        //F2
                        //F4W
                        case "F1":
                        case "F2W":
                        case "F2":
                        case "F4W":
                            // This family gets a flow range of 200 to 1000 and no power limit.
                            // SwitchablePorts needs both the DIS type and version 2 or higher.
                            features.FirmwareUpdate = true;
                            features.MaxFlow = 1000;
                            features.MinFlow = 200;
                            if (sModelType == "DIS")
                            {
                                if (iModelVersion >= 2)
                                {
                                    features.SwitchablePorts = true;
                                }
                            }
                            break;
                        //HDE
                        case "HDE":
                            features.MaxPowerLimit = 250;
                            features.Peripherals = true;
                            if (iModelVersion >= 3)
                            {
                                features.QST = true;
                            }
                            break;
                        //JTSE
                        case "JTSE":
                            // JTSE drops alarms and delay status from the base and sets
                            // temperature and flow ranges instead of a power limit. The CAP type
                            // from version 1 also turns TempLevels off and adds DisplaySettings
                            // and Profiles.
                            features.Alarms = false;
                            features.DelayWithStatus = false;
                            features.MaxTemp.UTI = 4050;
                            features.MinTemp.UTI = 1350;
                            features.ExtTCMaxTemp.UTI = 4050;
                            features.ExtTCMinTemp.UTI = 225;
                            features.MaxFlow = 1000;
                            features.MinFlow = 100;
                            if (sModelType == "CAP")
                            {
                                if (iModelVersion >= 1)
                                {
                                    features.TempLevels = false;
                                    features.DisplaySettings = true;
                                    features.Profiles = true;
                                }
                            }
                            break;
                        //NAE
                        case "NAE":
                            features.MaxPowerLimit = 14;
                            // Unlike HDE, NAE gets QST only when its type is CAP, and only from
                            // version 3.
                            if (sModelType == "CAP")
                            {
                                if (iModelVersion >= 3)
                                {
                                    features.QST = true;
                                }
                            }
                            break;
                        //PSE
                        case "PSE":
                            // PSE gets the same flags as DME with type TCH, without checking
                            // sModelType, and also enables FirmwareUpdate.
                            features.Ethernet = true;
                            features.FirmwareUpdate = true;
                            features.MaxPowerLimit = 160;
                            features.Peripherals = true;
                            if (iModelVersion >= 3)
                            {
                                features.SelectedTempVolatile = true;
                            }
                            if (iModelVersion >= 4)
                            {
                                features.QST = true;
                            }
                            break;
                        //SM
                        case "SM":
                            // SM keeps the whole protocol base except Robot.
                            features.Robot = false;
                            break;
                        //SF
                        case "SF":
                            features.FirmwareUpdate = true;
                            break;
                        //PH family
                        case "PHBE":
                        case "PHNE":
                        case "PHSE":
                        case "PHXL":
                            features.FirmwareUpdate = true;
                            features.Profiles = true;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Only the model "IMX" changes anything, and sModelType is not read. Log needs version 2
        /// or higher. Like SetModel, this adds to the flags already present rather than replacing
        /// them.
        /// </summary>
        public static void SetModelSecondaryFirmware(ref CFeatures features, string sModel, string sModelType, int iModelVersion)
        {
            switch (sModel)
            {
                case "IMX":
                    features.SoftwareVersionFromSecondaryMicro = true;
                    features.FirmwareUpdate = true;
                    features.FirmwareUpdateWithFile = true;
                    if (iModelVersion >= 2)
                    {
                        features.Log = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Splits an identity string of the form model_type_version into its three parts. For example,
    /// "DDE_CAP26_7" gives Model "DDE", ModelType "CAP26" and ModelVersion 7, while "HDE" alone
    /// gives "HDE", "" and 0. Parts after the third are ignored. With the defaults of "" and 0, a
    /// missing type matches none of the type checks in FeaturesInitializer, and a missing version
    /// unlocks none of the version-gated flags.
    /// </summary>
    public class ModelParser
    {
        public string Model = "";
        public string ModelType = "";
        public int ModelVersion = 0;

        public ModelParser(string sModelString)
        {
            // A null input throws here. An empty string yields one empty part, so Model becomes
            // "".
            var m = sModelString.Split('_');
            Model = m[0].Trim();

            if (m.Length > 1)
            {
                ModelType = m[1].Trim();
                // A non-numeric version leaves ModelVersion at 0. int.TryParse with its default
                // style accepts surrounding white space, so this part needs no Trim.
                if (m.Length > 2 && int.TryParse(m[2], out int model_version))
                {
                    ModelVersion = model_version;
                }
            }
        }
    }
}
