using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.Peripherals;

namespace LannoTia.Stations.Domain.Ports
{
    /// <summary>
    /// How a tool starts. The station packs it in one byte: bit 0 is the tool button, bits 1-2 the
    /// pedal action (0 none, 1 pulse, 2 hold down).
    /// </summary>
    public class CToolStartMode
    {
        public OnOff ToolButton;
        public CPeripheralData.PedalAction Pedal;

        public CToolStartMode() { }

        public CToolStartMode(byte value)
        {
            ToolButton = (value & 0x01) != 0 ? OnOff._ON : OnOff._OFF;
            Pedal = (CPeripheralData.PedalAction)((value >> 1) & 0x03);
        }

        public byte ToByte() => (byte)((byte)ToolButton | ((byte)Pedal << 1));
    }
}
