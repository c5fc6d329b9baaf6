/*
 * Containers for one continuous-mode sample. ContinuousModeData pairs a sequence number with an
 * array of per-port entries typed by IContinuousModePortData. The _HA, _PH and _SOLD classes are
 * the concrete entry types, each with its own set of readings for one port.
 */
namespace LannoTia.Stations.Domain.ContinuousMode
{
    public class ContinuousModeData
    {
        #region Vars ...
        #region Vars:Public ...
        /// <summary>
        /// One entry per reported port. Entries may be of any concrete type, so readers must cast
        /// to the type that matches the station.
        /// </summary>
        public IContinuousModePortData[] data;

        /// <summary>
        /// Sequence number of this sample.
        /// </summary>
        public ulong sequence;
        #endregion
        #endregion
    }

    public class ContinuousModePortData_HA : IContinuousModePortData
    {
        #region Vars ...
        #region Vars:Public ...
        /// <summary>
        /// The port these readings belong to.
        /// </summary>
        public LannoTia.Stations.Domain.Ports.Port port;
        public LannoTia.Shared.App.Domain.CTemperature temperature;
        public int flow;
        public int power;
        public LannoTia.Shared.App.Domain.CTemperature externalTcTemp;
        public int timeToStop;
        /// <summary>
        /// Tool status, using the type specific to _HA stations.
        /// </summary>
        public LannoTia.Stations.Domain.Ports.ToolStatus_HA status;
        #endregion
        #endregion
    }

    public class ContinuousModePortData_PH : IContinuousModePortData
    {
        #region Vars ...
        #region Vars:Public ...
        public LannoTia.Stations.Domain.Ports.Port port;
        public int power;
        /// <summary>
        /// Four external temperature readings, numbered 1 to 4, held in the shared CTemperature
        /// type.
        /// </summary>
        public LannoTia.Shared.App.Domain.CTemperature externalTC1_Temp;
        public LannoTia.Shared.App.Domain.CTemperature externalTC2_Temp;
        public LannoTia.Shared.App.Domain.CTemperature externalTC3_Temp;
        public LannoTia.Shared.App.Domain.CTemperature externalTC4_Temp;
        public int timeToStop;
        /// <summary>
        /// Pedal, fan, zone and heater states use the shared OnOff type rather than bool.
        /// </summary>
        public LannoTia.Shared.App.Domain.OnOff PedalStatus_OnOff;
        public LannoTia.Shared.App.Domain.OnOff PedalConnected_OnOff;
        public LannoTia.Shared.App.Domain.OnOff InternalFan_OnOff;
        public LannoTia.Shared.App.Domain.OnOff ZoneA_OnOff;
        public LannoTia.Shared.App.Domain.OnOff ZoneB_OnOff;
        public LannoTia.Shared.App.Domain.OnOff HeaterStatus_OnOff;
        #endregion
        #endregion
    }

    public class ContinuousModePortData_SOLD : IContinuousModePortData
    {
        #region Vars ...
        #region Vars:Public ...
        public LannoTia.Stations.Domain.Ports.Port port;
        public LannoTia.Shared.App.Domain.CTemperature temperature;
        public int power;
        /// <summary>
        /// Tool status, using the type specific to _SOLD stations. The OnOff fields below carry the
        /// port's enable and mode flags.
        /// </summary>
        public LannoTia.Stations.Domain.Ports.ToolStatus_SOLD status;
        public LannoTia.Shared.App.Domain.OnOff portEnabled;
        public LannoTia.Shared.App.Domain.OnOff desoldering;
        public LannoTia.Shared.App.Domain.OnOff soldering;
        public LannoTia.Shared.App.Domain.OnOff calibrating;
        /// <summary>
        /// Soldering time in tenths of a second, so 25 means 2.5 s.
        /// </summary>
        public int tenthsOfSecondSoldering;
        #endregion
        #endregion
    }
}
