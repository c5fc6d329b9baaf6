/*
 * Holds the live state of one port and its tool as public mutable fields, grouped under the
 * comment headings. PortData keeps one instance per port as ToolStatus. Nothing here validates or
 * links fields, so each must be updated on its own.
 */
using LannoTia.Stations.Domain.Assistant;
using LannoTia.Stations.Domain.Peripherals;
using static LannoTia.Stations.Domain.Ports.CStationTools;
using LannoTia.Shared.App.Domain;

namespace LannoTia.Stations.Domain.Ports
{
    public class ToolStatusData
    {
        public GenericStationTools ConnectedTool;
        public CToolError.ToolError ToolError;
        public OnOff Stand_OnOff;
        //o Status
        public int Flow_x_Mil;
        public int SelectedFlow_x_Mil;
        public int Power_x_Mil;
        //o Times
        public int TimeToStop;

        /// <summary>
        /// ActualTemp, SelectedTemp and the other class-typed fields, such as Temp_MOS,
        /// SolderingResult, Speed and both lengths, are allocated per instance, so no two statuses
        /// share these objects.
        /// </summary>
        public CTemperature ActualTemp = new CTemperature();
        public CTemperature SelectedTemp = new CTemperature();
        /// <summary>
        /// A new port starts enabled, while the other OnOff fields keep their enum default.
        /// </summary>
        public OnOff EnabledPort = OnOff._ON;
        public OnOff HeaterStatus_OnOff;
        /// <summary>
        /// Both names start empty rather than null, so readers can compare or display them without
        /// a null check.
        /// </summary>
        public string SelectedProfile = "";
        public string SelectedReferenceSoldering = "";
        public OnOff CoolingStatus_OnOff;

        // Pedal status
        public OnOff PedalStatus_OnOff;
        /// <summary>
        /// PedalConnected_OnOff here and PedalConnected further down are separate fields; writing
        /// one leaves the other unchanged.
        /// </summary>
        public OnOff PedalConnected_OnOff;
        public OnOff Desold_OnOff;
        public OnOff Extractor_OnOff;
        public OnOff Hiber_OnOff;
        public OnOff Sleep_OnOff;
        public StatusRemoteMode RemoteMode_Status;
        public int TimeToSleepHibern;
        public ToolFutureMode FutureMode_Tool;

        // Intake status
        public OnOff AssistantStatus;
        public OnOff SuctionRequestedStatus_OnOff;
        public OnOff SuctionStatus_OnOff;
        public OnOff HeaterRequestedStatus_OnOff;
        public DispenserMode DispenserMode;
        public OnOff FeedingState;
        public ushort FeedingPercent;
        public byte CurrentProgramStep;
        public SuctionLevel SuctionLevel;
        public int Speed_RPM;
        public OnOff IntakeActivationWork;
        public OnOff IntakeActivationStand;
        public int StandIntakes;
        public CTemperature Temp_MOS = new CTemperature();
        public int SuctionDelayWork;
        public int SuctionDelayStand;
        public int TimeToStopSuctionWork;
        public int TimeToStopSuctionStand;

        // Assistant
        public int AssistantWarningThreshold = 700;
        /// <summary>
        /// The warning threshold defaults to 700 and the error threshold to 400, so the warning
        /// value starts above the error value.
        /// </summary>
        public int AssistantErrorThreshold = 400;
        public SolderingResult SolderingResult = new SolderingResult();

        public OnOff PedalConnected;
        public CPeripheralData.PedalAction PedalActivation;
        public CPeripheralData.PedalMode PedalMode;

        // MetalFumeSuction 4
        public int FilterStatus;

        // Pci Suction
        public OnOff InternalFan_OnOff;
        public OnOff ZoneA_OnOff;
        public OnOff ZoneB_OnOff;

        public PortWorkMode_PH WorkMode;
        public int SelectedPower_x_mil;
        public Zone_PH SelectedActiveZone;

        // Robot data
        public CSpeed Speed = new CSpeed();
        public CLength Length = new CLength();
        public CLength FeedingLength = new CLength();

        public OnOff MotorsOn;
        public OnOff DoorOpen;
        public OnOff Calibration;
    }
}
