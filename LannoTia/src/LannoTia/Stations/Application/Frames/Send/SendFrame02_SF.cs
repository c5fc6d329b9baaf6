using System;
using System.Text;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.TinDispenser;
using LannoTia.Stations.SoldStation.Constants;

namespace LannoTia.Stations.Application.Frames.Send
{
    /// <summary>
    /// Solder feeder (SF) commands, numbered by StationCommand.SF. A read sends the code that
    /// ReceiveFrame02_SF parses with the key only (nothing, or the program number); its write sends
    /// the value in the same layout the read returns. The station has one port and its frames carry
    /// none.
    /// </summary>
    internal class SendFrame02_SF : SendFrame
    {
        /// <summary>
        /// Bytes of a program name in a program frame.
        /// </summary>
        private const int PROGRAM_NAME_LENGTH = 8;
        /// <summary>
        /// Bytes of a counters frame: u64 tin length and three Int32.
        /// </summary>
        private const int COUNTERS_LENGTH = 20;

        public SendFrame02_SF(StationData stationData, PortData[] portData, StationCom station_Com, byte stationNumDevice) :
            base(stationData, portData, station_Com, stationNumDevice)
        {
        }

        #region UID
        internal void ReadDeviceUID(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.RequestGeneralData, false, true, priority);
        }

        public void WriteDeviceUID(byte[] Value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // At most 32 bytes, as the other stations.
            byte[] data = new byte[Math.Min(Value.Length, 32)];
            Array.Copy(Value, data, data.Length);
            SendMessage(data, StationCommand.SF.GeneralDataWrite, false, true, priority);
        }
        #endregion

        #region Memory flash
        public void ClearMemoryFlash(string firmwareName, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sent as a delayed response: clearing the flash takes longer than a normal reply.
            SendMessage(Encoding.UTF8.GetBytes(firmwareName), StationCommand.SF.ClearingFlashFinished, address, true, true, priority);
        }

        public void AddressMemoryFlash(byte[] Datos, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(Datos, StationCommand.SF.AddressMemoryFlashFinished, address, false, true, priority);
        }

        public void DataMemoryFlash(byte[] Datos, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(Datos, StationCommand.SF.DataMemoryFlashFinished, address, false, true, priority);
        }

        public void EndProgramming(byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.EndProgFinished, address, false, true, priority);
        }

        public void EndBootloader(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.EndBootloader, false, true, priority);
        }
        #endregion

        #region Feeding
        internal void ReadFeeding(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.FeedingStatus, false, true, priority);
        }

        internal void ReadDispenserMode(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.DispenserMode, false, true, priority);
        }

        /// <summary>
        /// Mode in byte 0 and program number in byte 1, the layout of the read reply.
        /// </summary>
        public void WriteDispenserMode(DispenserMode mode, byte nbrProgram, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)mode, nbrProgram }, StationCommand.SF.DispenserModeWrite, false, true, priority);
        }

        internal void ReadSpeed(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.SpeedPackage, false, true, priority);
        }

        /// <summary>
        /// Two little-endian bytes in tenths of mm/s; 125 is 12.5 mm/s.
        /// </summary>
        public void WriteSpeed(ushort tenthsMillimetersPerSecond, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(BitConverter.GetBytes(tenthsMillimetersPerSecond), StationCommand.SF.SpeedPackageWrite, false, true, priority);
        }

        internal void ReadLength(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.LengthPackage, false, true, priority);
        }

        /// <summary>
        /// Two little-endian bytes in tenths of mm; 305 is 30.5 mm.
        /// </summary>
        public void WriteLength(ushort tenthsMillimeters, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(BitConverter.GetBytes(tenthsMillimeters), StationCommand.SF.LengthPackageWrite, false, true, priority);
        }

        internal void ReadToolEnabled(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.PowerOffPort, false, true, priority);
        }

        public void WriteToolEnabled(OnOff enabled, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)enabled }, StationCommand.SF.PowerOffPortWrite, false, true, priority);
        }
        #endregion

        #region Programs
        /// <summary>
        /// The program number (1 to 35) is the key; the reply starts with it.
        /// </summary>
        internal void ReadProgram(byte nbrProgram, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { nbrProgram }, StationCommand.SF.ProgramList, false, true, priority);
        }

        /// <summary>
        /// 21 bytes, the layout of the read reply: program number, the name in 8 ASCII bytes
        /// (padded with spaces, cut after 8), then length and speed of steps 1 to 3 as
        /// little-endian UInt16.
        /// </summary>
        public void WriteProgram(byte nbrProgram, CProgramDispenserData program, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[1 + PROGRAM_NAME_LENGTH + 6 * 2];
            data[0] = nbrProgram;
            string name = (program.Name ?? "").PadRight(PROGRAM_NAME_LENGTH).Substring(0, PROGRAM_NAME_LENGTH);
            Encoding.ASCII.GetBytes(name, 0, PROGRAM_NAME_LENGTH, data, 1);
            ushort[] steps = { program.Length_1, program.Speed_1, program.Length_2, program.Speed_2, program.Length_3, program.Speed_3 };
            for (int i = 0; i < steps.Length; i++)
            {
                Array.Copy(BitConverter.GetBytes(steps[i]), 0, data, 1 + PROGRAM_NAME_LENGTH + i * 2, 2);
            }
            SendMessage(data, StationCommand.SF.ProgramListWrite, false, true, priority);
        }

        /// <summary>
        /// Reads the concatenated program list.
        /// </summary>
        internal void ReadProgramList(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.ConcatenateProgram, false, true, priority);
        }

        /// <summary>
        /// Always 35 bytes: a shorter list is padded with zeros.
        /// </summary>
        public void WriteProgramList(byte[] programs, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[_stationData.Settings.ConcatenateProgramList.Length];
            Array.Copy(programs, data, Math.Min(programs.Length, data.Length));
            SendMessage(data, StationCommand.SF.ConcatenateProgramWrite, false, true, priority);
        }
        #endregion

        #region Station settings
        public void ReadLengthUnit(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.LengthUnitsCommand, false, true, priority);
        }

        public void WriteLengthUnit(CLength.LengthUnit unit, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)unit }, StationCommand.SF.LengthUnitsCommandWrite, false, true, priority);
        }

        public void ReadPINEnabled(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.PinNumberEnabled, false, true, priority);
        }

        public void WritePINEnabled(OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)onOff }, StationCommand.SF.PinNumberEnabledWrite, false, true, priority);
        }

        public void ReadDevicePIN(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.PinNumberRead, false, true, priority);
        }

        /// <summary>
        /// Always 4 bytes, as the read reply: a shorter PIN is padded with zeros, a longer one cut.
        /// </summary>
        public void WriteDevicePIN(string newPIN, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = Encoding.UTF8.GetBytes(newPIN);
            Array.Resize(ref data, 4);
            SendMessage(data, StationCommand.SF.PinNumberWrite, false, true, priority);
        }

        internal void ReadStationError(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.ErroStation, false, true, priority);
        }

        public void ReadResetParam(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.ResetParameters, false, true, priority);
        }

        public void ReadDeviceName(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.StationNameRead, false, true, priority);
        }

        public void WriteDeviceName(string stationName, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(Encoding.UTF8.GetBytes(stationName), StationCommand.SF.StationNameWrite, false, true, priority);
        }

        public void ReadBeep(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.StationBeep, false, true, priority);
        }

        public void WriteBeep(OnOff beep, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)beep }, StationCommand.SF.StationBeepWrite, false, true, priority);
        }
        #endregion

        #region Counters
        public void ReadCounters(CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte command = (eType == CountersData.CounterTypes.PARTIAL_COUNTER) ? StationCommand.SF.PartialTinLenghtCounter : StationCommand.SF.TinLenghtCounter;
            SendMessage(new byte[0], command, false, true, priority);
        }

        /// <summary>
        /// Writes zeros in the layout of the partial counters reply, so that the next read of the
        /// partial counters returns zeros.
        /// </summary>
        public void ResetPartialCounters(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[COUNTERS_LENGTH], StationCommand.SF.ResetCounters, false, true, priority);
        }
        #endregion

        #region Control mode and robot
        public void ReadConnectStatus(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.ControlModeRead, false, true, priority);
        }

        /// <summary>
        /// ':' then 'C' for CONTROL and 'M' for any other mode, as the other stations.
        /// </summary>
        public void WriteConnectStatus(ControlModeConnection mode, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = Encoding.UTF8.GetBytes(mode == ControlModeConnection.CONTROL ? ":C" : ":M");
            SendMessage(data, StationCommand.SF.ControlModeWrite, false, true, priority);
        }

        public void ReadRobotConfiguration(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.RobotConfigurationAuxRead, false, true, priority);
        }

        /// <summary>
        /// Same seven bytes as the other stations: speed, data bits as an ASCII digit, parity
        /// letter, stop bits, protocol, and the address as two ASCII digits.
        /// </summary>
        public void WriteRobotConfiguration(CRobotData robotData, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[7];
            data[0] = Convert.ToByte(robotData.Speed);
            data[1] = (byte)(robotData.DataBits + 48);
            if (robotData.Parity == CRobotData.RobotParity.Odd)
                data[2] = (byte)'O';
            else if (robotData.Parity == CRobotData.RobotParity.Even)
                data[2] = (byte)'E';
            else
                data[2] = (byte)'N';
            data[3] = Convert.ToByte(robotData.StopBits);
            data[4] = Convert.ToByte(robotData.Protocol);
            data[5] = Convert.ToByte((robotData.Address / 10) + 48);
            data[6] = Convert.ToByte((robotData.Address % 10) + 48);
            SendMessage(data, StationCommand.SF.RobotConfigurationWrite, false, true, priority);
        }

        public void ReadRobotStatus(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[0], StationCommand.SF.RobotStatusRead, false, true, priority);
        }

        /// <summary>
        /// 'C' for ON and 'N' otherwise.
        /// </summary>
        public void WriteRobotStatus(OnOff status, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            SendMessage(new byte[] { (byte)(status == OnOff._ON ? 'C' : 'N') }, StationCommand.SF.RobotStatusWrite, false, true, priority);
        }
        #endregion
    }
}
