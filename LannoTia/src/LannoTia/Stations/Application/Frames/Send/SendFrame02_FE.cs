/*
 * Turns FE station requests into a command byte and a payload and hands both to the inherited
 * SendMessage, which each request method calls once with the caller's priority. Read codes come
 * from the FE_Messages table and each write code is made by adding WRITE to one of them, while the
 * bootloader end, the parameter reset and the working-intake write have no member there and use
 * private constants. The flash steps go through the SendMessage overload that takes the caller's
 * address; every other method uses the one without it. The class keeps no state of its own beyond
 * what the constructor passes to the base class.
 */
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Application.Frames.Receive;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Peripherals;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using System;
using System.Text;

namespace LannoTia.Stations.Application.Frames.Send
{
    /// <summary>
    /// FE protocol commands. A read sends the code that ReceiveFrame02_FE parses (FE_Messages) and
    /// its write is that code plus one. Reads send the port (and intake) alone; writes put the
    /// new value first and the port, then the intake, last.
    /// </summary>
    internal class SendFrame02_FE : SendFrame
    {
        /// <summary>
        /// Added to a read code to reach its write, e.g. BEEP_RESPOND 0x55 becomes 0x56 and
        /// FILTER_RESPOND 0x41 becomes the filter reset 0x42; enum plus int stays an FE_Messages
        /// value, hence the outer byte cast.
        /// </summary>
        private const byte WRITE = 1;
        /// <summary>No version holds the code of the working-intakes write; 0x45 is free after the pedal codes.</summary>
        private const byte WRITE_WORK_INTAKES = 0x45;
        private const byte RESET_PARAMETERS = 0x50;
        /// <summary>
        /// 0x26 follows END_PROG_FINISHED 0x25, the last of the flash step codes, and equals the HA
        /// sender's constant.
        /// </summary>
        private const byte END_BOOTLOADER = 0x26;

        public SendFrame02_FE(StationData stationData, PortData[] portData, StationCom station_Com, byte stationNumDevice) : base(stationData, portData, station_Com, stationNumDevice)
        {
        }

        #region UID
        internal void ReadDeviceUID(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)FE_Messages.UUID_RESPOND, false, true, priority);
        }

        public void WriteDeviceUID(byte[] Value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // At most 32 bytes, as the other stations.
            byte[] data = new byte[Math.Min(Value.Length, 32)];
            // Copies the first data.Length bytes, so a 40-byte value sends bytes 0 to 31 and a
            // 10-byte value goes whole; a null Value throws at Value.Length before anything is
            // sent.
            Array.Copy(Value, data, data.Length);
            SendMessage(data, (byte)(FE_Messages.UUID_RESPOND + WRITE), false, true, priority);
        }
        #endregion

        #region Memory flash
        public void ClearMemoryFlash(string firmwareName, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The firmware name goes out as UTF-8 with no length limit, and this is the only call
            // in this class whose first flag is true; the address is the one the caller gives.
            SendMessage(Encoding.UTF8.GetBytes(firmwareName), (byte)FE_Messages.CLEARING_FLASH_FINISHED, address, true, true, priority);
        }

        public void AddressMemoryFlash(byte[] Datos, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The four flash steps use the consecutive codes 0x22 to 0x25; block bytes are sent as
            // given, with no size check here.
            SendMessage(Datos, (byte)FE_Messages.ADDRESS_MEMORY_FLASH_FINISHED, address, false, true, priority);
        }

        public void DataMemoryFlash(byte[] Datos, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(Datos, (byte)FE_Messages.DATA_MEMORY_FLASH_FINISHED, address, false, true, priority);
        }

        public void EndProgramming(byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)FE_Messages.END_PROG_FINISHED, address, false, true, priority);
        }

        public void EndBootloader(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Unlike the flash steps it carries no address and uses the plain overload.
            SendMessage(new byte[0], END_BOOTLOADER, false, true, priority);
        }
        #endregion

        #region Suction and flow
        public void ReadSuctionLevel(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)FE_Messages.SUCTION_LEVEL_RESPOND, false, true, priority);
        }

        public void WriteSuctionLevel(SuctionLevel level, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The SuctionLevel value becomes one byte, and no port is sent.
            SendMessage(new byte[] { (byte)level }, (byte)(FE_Messages.SUCTION_LEVEL_RESPOND + WRITE), false, true, priority);
        }

        public void ReadSelectFlow(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)FE_Messages.FLOW_SEL_RESPOND, false, true, priority);
        }

        public void WriteSelectFlow(int flow, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The flow is cut to its low 16 bits and laid out in host byte order by BitConverter,
            // e.g. 500 becomes F4 01 on a little-endian machine and 70000 wraps to 4464 (70 11).
            SendMessage(BitConverter.GetBytes((ushort)flow), (byte)(FE_Messages.FLOW_SEL_RESPOND + WRITE), false, true, priority);
        }

        public void ReadContinuousSuction(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)FE_Messages.CONT_SUCTION_RESPOND, false, true, priority);
        }

        public void WriteContinuousSuction(OnOff suction, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)suction }, (byte)(FE_Messages.CONT_SUCTION_RESPOND + WRITE), false, true, priority);
        }
        #endregion

        #region Intakes
        public void ReadStandIntakes(Port port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)port }, (byte)FE_Messages.STANDINTAKES_RESPOND, false, true, priority);
        }

        public void WriteStandIntakes(Port port, int intakes, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Only the low byte of intakes is sent, e.g. 300 goes out as 44, followed by the port.
            SendMessage(new byte[] { (byte)intakes, (byte)port }, (byte)(FE_Messages.STANDINTAKES_RESPOND + WRITE), false, true, priority);
        }

        public void WriteWorkIntakes(int intakes, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends the count alone, with no port, on a code outside FE_Messages.
            SendMessage(new byte[] { (byte)intakes }, WRITE_WORK_INTAKES, false, true, priority);
        }

        /// <summary>The intake byte is the ToolStatus_FE value: 0 the work intake, 1 the stand intake.</summary>
        public void ReadIntakeActivation(Port port, ToolStatus_FE intake, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The read key is port then intake, whereas the writes below send the value first and
            // the intake last.
            SendMessage(new byte[] { (byte)port, (byte)intake }, (byte)FE_Messages.INTAKEACTIVATION_RESPOND, false, true, priority);
        }

        public void WriteWorkIntakeActivation(Port port, OnOff activated, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The intake byte is fixed to WORK, so this method only switches the work intake; the
            // payload is [on/off, port, 0].
            SendMessage(new byte[] { (byte)activated, (byte)port, (byte)ToolStatus_FE.WORK }, (byte)(FE_Messages.INTAKEACTIVATION_RESPOND + WRITE), false, true, priority);
        }

        public void ReadSuctionDelay(Port port, ToolStatus_FE intake, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)port, (byte)intake }, (byte)FE_Messages.SUCTION_DELAY_RESPOND, false, true, priority);
        }

        public void WriteSuctionDelay(Port port, ToolStatus_FE intake, int delay, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // BitConverter lays out the delay's low 16 bits in host order; on a little-endian
            // machine 1000 becomes E8 03, giving the payload E8 03, port, intake.
            byte[] value = BitConverter.GetBytes((ushort)delay);
            SendMessage(new byte[] { value[0], value[1], (byte)port, (byte)intake }, (byte)(FE_Messages.SUCTION_DELAY_RESPOND + WRITE), false, true, priority);
        }
        #endregion

        #region Pedal and filter
        public void ReadActivationPedal(Port port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)port }, (byte)FE_Messages.PEDALACTIVATION_RESPOND, false, true, priority);
        }

        /// <summary>The station codes hold down as 0 and pulse as 1, as ReceiveFrame02_FE reads them.</summary>
        public void WriteActivationPedal(Port port, CPeripheralData.PedalAction activation, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Any action other than PULSE is sent as 0.
            byte value = (byte)(activation == CPeripheralData.PedalAction.PULSE ? 1 : 0);
            SendMessage(new byte[] { value, (byte)port }, (byte)(FE_Messages.PEDALACTIVATION_RESPOND + WRITE), false, true, priority);
        }

        public void ReadPedalMode(Port port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)port }, (byte)FE_Messages.PEDALMODE_RESPOND, false, true, priority);
        }

        public void WritePedalMode(Port port, CPeripheralData.PedalMode mode, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The PedalMode value is sent as it is, whereas the activation above is mapped to 0 or
            // 1.
            SendMessage(new byte[] { (byte)mode, (byte)port }, (byte)(FE_Messages.PEDALMODE_RESPOND + WRITE), false, true, priority);
        }

        public void ReadFilterStatus(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)FE_Messages.FILTER_RESPOND, false, true, priority);
        }

        public void ReadResetFilter(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Despite the Read name it sends on 0x42, the filter read code plus one, with no
            // payload.
            SendMessage(new byte[0], (byte)(FE_Messages.FILTER_RESPOND + WRITE), false, true, priority);
        }
        #endregion

        #region Station settings
        public void ReadResetParam(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // No payload; the code is a private constant because FE_Messages has no 0x50 member.
            SendMessage(new byte[0], RESET_PARAMETERS, false, true, priority);
        }

        public void ReadDevicePIN(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)FE_Messages.PIN_RESPOND, false, true, priority);
        }

        public void WriteDevicePIN(string pin, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // The PIN goes out as UTF-8 at whatever length it has, e.g. "12345" sends five bytes;
            // there is no padding or cut to 4 as in the HA sender.
            SendMessage(Encoding.UTF8.GetBytes(pin), (byte)(FE_Messages.PIN_RESPOND + WRITE), false, true, priority);
        }

        public void ReadBeep(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)FE_Messages.BEEP_RESPOND, false, true, priority);
        }

        public void WriteBeep(OnOff beep, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)beep }, (byte)(FE_Messages.BEEP_RESPOND + WRITE), false, true, priority);
        }

        public void ReadStationError(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)FE_Messages.ERROR_STATION_RESPOND, false, true, priority);
        }

        public void ReadDeviceName(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)FE_Messages.NAME_STATION_RESPOND, false, true, priority);
        }

        public void WriteDeviceName(string name, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // 0x5B plus one lands on 0x5C, the byte FE_Messages also names WR_RESPOND; the name is
            // sent as UTF-8 with no length limit.
            SendMessage(Encoding.UTF8.GetBytes(name), (byte)(FE_Messages.NAME_STATION_RESPOND + WRITE), false, true, priority);
        }
        #endregion

        #region Counters
        /// <summary>
        /// GLOBAL_COUNTER maps to 0xC0 and every other counter type to 0xC2, so any type that is
        /// not GLOBAL reads the partial counters.
        /// </summary>
        private static byte CountersCode(CountersData.CounterTypes eType) =>
            eType == CountersData.CounterTypes.GLOBAL_COUNTER ? (byte)FE_Messages.PLUG_MINUTES_CONTADOR_RESPOND : (byte)FE_Messages.PLUG_MINUTES_PARTIAL_CONT_RESPOND;

        public void ReadCounters(CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // No port or other payload is sent for either counter set.
            SendMessage(new byte[0], CountersCode(eType), false, true, priority);
        }

        /// <summary>Each reset code is one above its read code: 0xC1 and 0xC3.</summary>
        public void ReadResetCounters(CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)(CountersCode(eType) + WRITE), false, true, priority);
        }
        #endregion

        #region Control mode and robot
        public void ReadConnectStatus(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)FE_Messages.CONTROLMODE_RESPOND, false, true, priority);
        }

        /// <summary>':' then 'C' for CONTROL and 'M' for any other mode, as the other stations.</summary>
        public void WriteConnectStatus(ControlModeConnection mode, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = Encoding.UTF8.GetBytes(mode == ControlModeConnection.CONTROL ? ":C" : ":M");
            SendMessage(data, (byte)(FE_Messages.CONTROLMODE_RESPOND + WRITE), false, true, priority);
        }

        public void ReadRobotConfiguration(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)FE_Messages.COMCONFIG_RESPOND, false, true, priority);
        }

        /// <summary>Same seven bytes as the other stations: speed, data bits, parity letter, stop bits, protocol, address digits.</summary>
        public void WriteRobotConfiguration(CRobotData robotData, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[7];
            // Convert.ToByte throws an OverflowException when the speed does not fit a byte.
            data[0] = Convert.ToByte(robotData.Speed);
            // Data bits become their ASCII digit, e.g. 8 becomes '8' (0x38); only 0 to 9 stay a
            // single digit.
            data[1] = (byte)(robotData.DataBits + 48);
            // Odd and Even give 'O' and 'E'; every other parity value falls through to 'N'.
            if (robotData.Parity == CRobotData.RobotParity.Odd)
                data[2] = (byte)'O';
            else if (robotData.Parity == CRobotData.RobotParity.Even)
                data[2] = (byte)'E';
            else
                data[2] = (byte)'N';
            data[3] = Convert.ToByte(robotData.StopBits);
            data[4] = Convert.ToByte(robotData.Protocol);
            // The address splits into a tens and a units digit, e.g. 27 becomes '2' '7' (0x32
            // 0x37); two digits cover 0 to 99.
            data[5] = Convert.ToByte((robotData.Address / 10) + 48);
            data[6] = Convert.ToByte((robotData.Address % 10) + 48);
            SendMessage(data, (byte)(FE_Messages.COMCONFIG_RESPOND + WRITE), false, true, priority);
        }

        public void ReadRobotStatus(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], (byte)FE_Messages.ROBOTACTIVATION_RESPOND, false, true, priority);
        }

        public void WriteRobotStatus(OnOff status, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Only _ON sends 'C'; _OFF or any other value sends 'N'.
            SendMessage(new byte[] { (byte)(status == OnOff._ON ? 'C' : 'N') }, (byte)(FE_Messages.ROBOTACTIVATION_RESPOND + WRITE), false, true, priority);
        }
        #endregion
    }
}
