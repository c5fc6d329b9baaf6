/*
 * Fills a CFeatures object with a station's capabilities, chosen from its command protocol, model
 * name, model type and model version. SetModel first applies the settings shared by every model of
 * a protocol, then per-model settings that add to or undo them, and then version thresholds that
 * turn on more flags. SetModelSecondaryFirmware is a separate pass for a secondary micro's
 * firmware. Both methods only assign fields, so any field they do not name keeps the value the
 * caller's object already had, and the result depends on that starting state.
 */
using EvsaTix.Station;
using EvsaTix.Units;

namespace DataMILEVIA
{
    /// <summary>
    /// This class, depending on the version of the firmware and the model of the station, fills the features property of cstationData with the available 
    /// information about the station
    /// </summary>
    public static class CFeaturesDataInitializer
    {
        /// <summary>
        /// Writes through ref, so the changes reach the caller's variable. A protocol other than
        /// "01" or "02" leaves features untouched, and a model not listed under a known protocol
        /// gets only that protocol's shared settings. Each version check is a plain &gt;=
        /// comparison, so the flags stack: a higher version keeps every flag that a lower one gets.
        /// </summary>
        public static void SetModel(ref CFeatures features, string sModel, string sModelType, int iModelVersion, string sCommandProtocol)
        {

            switch (sCommandProtocol)
            {
                // These are the shared settings for every protocol "01" model. Each model below
                // then sets its power limit and its version-gated flags. QST needs version 1 and
                // PartialCounters needs version 2, so version 0 gets neither flag and version 2
                // gets both.
                case "01":
                    features.ChangesStatusInformation = true;
                    features.DisplaySettings = true;
                    features.FirmwareUpdate = true;
                    features.Regulation = RegulationType.NOT_DEFINED;
                    // The model string is matched exactly, including case.
                    switch (sModel)
                    {
                        case "CD_CF":
                            features.MaxPowerLimit = 130;
                            if (iModelVersion >= 1)
                                features.QST = true;
                            if (iModelVersion >= 2)
                            {
                                features.PartialCounters = true;
                            }
                            break;
                        // This label is spelled with a slash, but it gets exactly the same
                        // settings as "CD_CF" above.
                        case "CD/CF":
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
                        // CA sets no MaxPowerLimit, so the limit keeps its earlier value, and CA
                        // never gets PartialCounters.
                        case "CA":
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
                        // The robot variants skip the version checks. DDR and HDR never get QST or
                        // PartialCounters from this method, whatever the version.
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
                        case "HD":
                            features.MaxPowerLimit = 250;
                            // Besides its power limit, HD is the only protocol "01" model that
                            // sets MaxTemp.UTI; HDR below sets the same pair of values.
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
                // Every protocol "02" model starts with alarms, delay and temperature-level
                // status, partial counters, robot and PH_HA_CHANNELS regulation. Unlike "01",
                // FirmwareUpdate is not part of this shared set: only the models below that name
                // it get it.
                case "02":
                    features.DelayWithStatus = true;
                    features.Alarms = true;
                    features.Regulation = RegulationType.PH_HA_CHANNELS;
                    features.PartialCounters = true;
                    features.Robot = true;
                    features.TempLevelsWithStatus = true;
                    features.TempLevels = true;
                    switch (sModel)
                    {
                        // These four labels share one branch. It replaces the regulation set above
                        // with FETCH_CHANNEL and adds TypeOfGround, but sets no power limit.
                        case "CDE":
                        case "CFE":
                        case "CSVE":
                        case "CPE":
                            features.Regulation = RegulationType.FETCH_CHANNEL;
                            features.TypeOfGround = true;
                            break;
                        // CLM undoes five of the shared flags, so only PH_HA_CHANNELS regulation
                        // and PartialCounters remain, and it adds FirmwareUpdate.
                        case "CLM":
                            features.Alarms = false;
                            features.DelayWithStatus = false;
                            features.Robot = false;
                            features.TempLevelsWithStatus = false;
                            features.TempLevels = false;
                            features.FirmwareUpdate = true;
                            break;
                        case "DDE":
                            features.MaxPowerLimit = 150;
                            // The model type picks the extras. Any type other than CAP or CAP26
                            // gets only the 150 limit on top of the shared set. Example: type CAP
                            // at version 3 gets Peripherals and QST, while version 2 gets
                            // Peripherals alone.
                            switch (sModelType)
                            {
                                case "CAP":
                                    features.Peripherals = true;
                                    if (iModelVersion >= 3)
                                    {
                                        features.QST = true;
                                    }
                                    break;
                                // CAP26 gates three flags at separate versions. Version 6 gives
                                // SelectedTempVolatile, QST and Profiles, but not Assistant, which
                                // needs version 7.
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
                                    }
                                    break;
                            }
                            break;
                        case "DME":
                            features.MaxPowerLimit = 160;
                            // Only type TCH adds features here. For TCH, version 3 adds
                            // SelectedTempVolatile and version 4 adds QST as well.
                            switch (sModelType)
                            {
                                case "TCH":
                                    features.Cartridges = true;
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
                        // F1 sets flow limits but has no model-type check, so unlike F2 and F4W it
                        // never gets SwitchablePorts.
                        case "F1":
                            features.FirmwareUpdate = true;
                            features.MaxFlow = 1000;
                            features.MinFlow = 200;
                            break;
                        case "F2":
                            features.FirmwareUpdate = true;
                            features.MaxFlow = 1000;
                            features.MinFlow = 200;
                            // Only type DIS gets SwitchablePorts, and only from version 2.
                            switch (sModelType)
                            {
                                case "DIS":
                                    if (iModelVersion >= 2)
                                    {
                                        features.SwitchablePorts = true;
                                    }
                                    break;
                            }
                            break;
                        case "F4W":
                            features.FirmwareUpdate = true;
                            features.MaxFlow = 1000;
                            features.MinFlow = 200;
                            switch (sModelType)
                            {
                                case "DIS":
                                    if (iModelVersion >= 2)
                                    {
                                        features.SwitchablePorts = true;
                                    }
                                    break;
                            }
                            break;
                        // HDE gets Peripherals for every type and version; only QST waits for
                        // version 3.
                        case "HDE":
                            features.MaxPowerLimit = 250;
                            features.Peripherals = true;
                            if (iModelVersion >= 3)
                            {
                                features.QST = true;
                            }
                            break;
                        // JTSE clears Alarms and DelayWithStatus but keeps the other shared flags.
                        // It sets its own temperature and flow ranges, and its MinFlow of 100 is
                        // lower than the 200 used by the F models.
                        case "JTSE":
                            features.Alarms = false;
                            features.DelayWithStatus = false;
                            features.MaxTemp.UTI = 4050;
                            features.MinTemp.UTI = 1350;
                            features.ExtTCMaxTemp.UTI = 4050;
                            features.ExtTCMinTemp.UTI = 225;
                            features.MaxFlow = 1000;
                            features.MinFlow = 100;
                            switch (sModelType)
                            {
                                // For CAP from version 1, TempLevels is turned off while
                                // TempLevelsWithStatus stays on, and display settings and profiles
                                // are turned on.
                                case "CAP":
                                    if (iModelVersion >= 1)
                                    {
                                        features.TempLevels = false;
                                        features.DisplaySettings = true;
                                        features.Profiles = true;
                                    }
                                    break;
                            }
                            break;
                        case "NAE":
                            features.MaxPowerLimit = 14;
                            // For NAE, only type CAP can add QST, and only from version 3. Any
                            // other type gets just the 14 limit.
                            switch (sModelType)
                            {
                                case "CAP":
                                    if (iModelVersion >= 3)
                                        features.QST = true;
                                    break;
                            }
                            break;
                        // PSE uses the same version gates as DME with type TCH, but it does not
                        // check the model type, and it also turns on FirmwareUpdate.
                        case "PSE":
                            features.Cartridges = true;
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
                        // SM keeps every shared flag except Robot.
                        case "SM":
                            features.Robot = false;
                            break;
                        case "SF":
                            features.FirmwareUpdate = true;
                            break;
                        case "PHBE":
                        case "PHSE":
                            features.FirmwareUpdate = true;
                            features.Profiles = true;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Only model IMX changes anything here; every other model leaves features as they were.
        /// Because this method only sets flags to true, it never clears a flag that SetModel turned
        /// on.
        /// </summary>
        public static void SetModelSecondaryFirmware(ref CFeatures features, string sModel, string sModelType, int iModelVersion)
        {
            switch (sModel)
            {
                case "IMX":
                    features.SoftwareVersionFromSecondaryMicro = true;
                    features.FirmwareUpdate = true;
                    features.FirmwareUpdateWithFile = true;
                    // Log needs version 2; the other three IMX flags are set at any version.
                    if (iModelVersion >= 2)
                    {
                        features.Log = true;
                    }
                    break;
            }
        }
    }
}
