/*
 * Holds one peripheral's reported settings in public fields, typed by the nested enums;
 * PedalAction is also the type CToolStartMode unpacks from bits 1-2 of its byte.
 */
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.Ports;

namespace LannoTia.Stations.Domain.Peripherals
{
    /// <summary>
    /// A peripheral (pedal, module, ...) attached to a station, as the station reports it.
    /// </summary>
    public class CPeripheralData
    {
        /// <summary>
        /// Values 0 to 2 fit the two bits CToolStartMode masks with 0x03.
        /// </summary>
        public enum PedalAction : byte
        {
            NONE = 0,
            PULSE = 1,
            HOLD_DOWN = 2
        }

        public enum PedalMode : byte
        {
            Pressed = 0
        }

        public enum PeripheralType
        {
            NO_TYPE,
            PD,
            MS,
            MN,
            FS,
            MV
        }

        public enum PeripheralFunction
        {
            NO_FUNCTION,
            Sleep,
            Extractor,
            Modul
        }

        public enum PeripheralActivation
        {
            NO_FUNCTION,
            Pressed,
            Pulled
        }

        public enum PeripheralStatusPD
        {
            OK,
            CC,
            OC
        }

        public int ID;
        public short Version;
        /// <summary>
        /// Both strings start empty rather than null.
        /// </summary>
        public string Hash_MCU_UID = "";
        public string DateTime = "";
        public PeripheralType Type;
        /// <summary>
        /// NO_PORT until the peripheral is reported on a port.
        /// </summary>
        public Port PortAttached = Port.NO_PORT;
        public PeripheralFunction WorkFunction;
        public PeripheralActivation ActivationMode;
        public short DelayTime;
        public OnOff StatusActive;
        public PeripheralStatusPD StatusPD;

        /// <summary>
        /// Only ID is set, so Type, WorkFunction, ActivationMode and StatusPD start at their zero
        /// members: NO_TYPE, NO_FUNCTION, NO_FUNCTION and OK.
        /// </summary>
        public CPeripheralData(int id)
        {
            ID = id;
        }
    }
}
