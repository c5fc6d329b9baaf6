/*
 * Builds the byte payloads for commands sent to a station and hands each one, with a one-byte
 * command code and a priority, to the inherited SendMessage. The class keeps no state of its own,
 * so every payload is rebuilt on each call. Tool codes are translated using the station type and
 * model in the base's _stationData, and the connection commands read the mode from _station_Com.
 * Values wider than a byte go through BitConverter, so they follow the machine's byte order.
 * Callers drive multi-step exchanges such as flash programming or file transfer (start, numbered
 * blocks, end); nothing here checks their order.
 */
using System;
using System.Collections.Generic;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Search.Domain;
using LannoTia.Shared.App;
using LannoTia.Shared.App.Domain;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Stations.Domain.Peripherals;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.RemoteMode;
using LannoTia.Stations.Domain.Station;

namespace LannoTia.Stations.Application.Frames.Send
{
    /// <summary>
    /// Declares no fields, so two calls with the same arguments build the same payload. Most
    /// commands come in read/write pairs whose write code is one above the read code. The write
    /// methods that send a value return the uint from SendMessage, and the reads return nothing.
    /// </summary>
    internal abstract class SendFrame02_SOLD :SendFrame
    {
        #region CONSTRUCTOR
        /// <summary>
        /// Passes every argument to SendFrame unchanged and stores nothing here; the _stationData
        /// and _station_Com used below come from the base.
        /// </summary>
        internal SendFrame02_SOLD(StationData stationData,
                                  PortData[] portData,
                                  StationCom station_Com,
                                  byte stationNumDevice) :
                                                                    base(stationData,
                                                                         portData,
                                                                         station_Com,
                                                                         stationNumDevice)
        {
        }
        #endregion

        #region DEVICE
        /// <summary>
        /// Sends an empty payload, so command 30 alone asks for the identifier that WriteDeviceUID
        /// (31) sets.
        /// </summary>
        internal void ReadDeviceUID(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0]; ;
            byte command = 30;
            SendMessage(data, command, false, true, priority);
        }

        public void WriteDeviceUID(byte[] Value, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Caps the payload at 32 bytes: a 40-byte Value sends only its first 32, while a
            // shorter one is sent at its own length with no padding. A null Value throws here on
            // .Length.
            int Longitud = Value.Length;
            if (Longitud > 32) { Longitud = 32; }
            byte[] datosEnviar = null;
            datosEnviar = new byte[Longitud];
            Array.Copy(Value, datosEnviar, Longitud);

            byte comando = (byte)31;
            SendMessage(datosEnviar, comando, false, true, priority);
        }

        public void ClearMemoryFlash(string firmwareName, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends the firmware name as UTF-8 with no length cap or padding, so each non-ASCII
            // character takes two or more bytes; a null name makes GetBytes throw.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(firmwareName);
            
            byte command = 34;
            // The flash commands 34 to 37 use the overload that takes a target address byte. This
            // one passes true as its first flag, while the address, data and end calls pass false.
            SendMessage(data, command, address, true, true, priority);
        }
        /// <summary>
        /// Forwards Datos unchanged as the payload, with no length check or copy.
        /// </summary>
        public void AddressMemoryFlash(byte[] Datos, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte comando = (byte)35;
            SendMessage(Datos, comando, address, false, true, priority);
        }
        /// <summary>
        /// Same call shape as AddressMemoryFlash, differing only in command 36.
        /// </summary>
        public void DataMemoryFlash(byte[] Datos, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte comando = (byte)36;
            SendMessage(Datos, comando, address, false, true, priority);
        }
        /// <summary>
        /// Sends an empty payload to the given address to close a programming sequence.
        /// </summary>
        public void EndProgramming(byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] datosEnviar = new byte[0];
            byte comando = (byte)37;
            SendMessage(datosEnviar, comando, address, false, true, priority);
        }
        /// <summary>
        /// Takes no address, unlike the flash commands above, so it uses the plain SendMessage
        /// overload.
        /// </summary>
        public void EndBootloader(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0];
            byte command = (byte)38;
            SendMessage(data, command, false, true, priority);
        }
        #endregion

        #region Soldering
        #region Information port/tool
        internal void ReadInfoPort(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[1];
            // Casts the Port enum to a byte, so its numeric value is sent as is; values above 255
            // keep only their low 8 bits.
            data[0] = (byte)Port;
            byte command = 48;
            SendMessage(data, command, false, true, priority);
        }

        internal void ResetPortTool(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[2];
            data[0] = (byte)Port;
            // Converts the generic tool into the station's own code byte, passing in the station
            // type and model held in _stationData.
            data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            
            byte command = 49;
            SendMessage(data, command, false, true, priority);
        }
        #endregion

        #region Tempererature/ Lvl temps
        /// <summary>
        /// The per-tool reads in this class share this two-byte layout: port first, then the
        /// station-specific tool code.
        /// </summary>
        public void ReadLevelsTemps(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[2];
            data[0] = (byte)Port;
            data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            
            byte command = 51;
            SendMessage(data, command, false, true, priority);
        }
        public uint WriteLevelsTemps(Port Port, CStationTools.GenericStationTools Tool, TempLevelsData levels, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] temp = null;
            // Builds 13 bytes: 0 is the levels on/off flag and 1 the selected level. Then come
            // three groups of an on/off byte and a two-byte temperature, at 2-4, 5-7 and 8-10.
            // Port and tool sit last, at 11 and 12, the reverse of ReadLevelsTemps, which puts
            // them first.
            byte[] data = new byte[13];
            data[0] = (byte)levels.LevelsOnOff;
            data[1] = (byte)levels.LevelsTempSelect;

            data[2] = (byte)levels.LevelsTempOnOff[0];
            // Keeps only the first two bytes of the BitConverter encoding of UTI. On a
            // little-endian machine, 350 becomes 0x5E then 0x01. Both LevelsTempOnOff and
            // LevelsTemp need at least three entries, or the indexing throws.
            temp = BitConverter.GetBytes(levels.LevelsTemp[0].UTI);
            data[3] = temp[0];
            data[4] = temp[1];

            data[5] = (byte)levels.LevelsTempOnOff[1];
            temp = BitConverter.GetBytes(levels.LevelsTemp[1].UTI);
            data[6] = temp[0];
            data[7] = temp[1];

            data[8] = (byte)levels.LevelsTempOnOff[2];
            temp = BitConverter.GetBytes(levels.LevelsTemp[2].UTI);
            data[9] = temp[0];
            data[10] = temp[1];

            data[11] = (byte)Port;
            data[12] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            
            byte command = 52;
            // Returns SendMessage's result to the caller, as the other value writes do.
            return SendMessage(data, command, false, true, priority);
        }
        

        #endregion

        #region Modes

        internal void ReadProfileMode(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[2];
            data[0] = (byte)Port;
            data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte command = 53;
            SendMessage(data, command, false, true, priority);
        }

        public void WriteProfileMode(Port Port, CStationTools.GenericStationTools Tool, OnOff onoff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[3];
            // Only _ON maps to 1; every other OnOff value, whatever its number, sends 0.
            // WriteSleepDelay instead casts the enum directly.
            if (onoff == OnOff._ON) { data[0] = 1; }
            else { data[0] = 0; }
            data[1] = (byte)Port;
            data[2] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte comando = 54;
            SendMessage(data, comando, false, true, priority);
        }

        #region SLEEP_MODE
        public void ReadSleepDelay(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[2];
            data[0] = (byte)Port;
            data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte comando = 64;
            SendMessage(data, comando, false, true, priority);
        }
        public void WriteSleepDelay(Port Port, CStationTools.GenericStationTools Tool, ToolTimeSleep value, OnOff onoff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[4];
            // Sends the delay enum and the on/off enum as their raw numeric values, followed by
            // port and tool, for four bytes in all.
            data[0] = (byte)value;
            data[1] = (byte)onoff;
            data[2] = (byte)Port;
            data[3] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte comando = 65;
            SendMessage(data, comando, false, true, priority);
        }

        public void ReadSleepTemp(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[2];
            data[0] = (byte)Port;
            data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte comando = 66;
            SendMessage(data, comando, false, true, priority);
        }

        public uint WriteSleepTemp(Port Port, CStationTools.GenericStationTools Tool, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[4];
            // Builds a four-byte layout: the first two bytes of the temperature's UTI encoding,
            // then port, then tool code. WriteAjustTemp uses the same layout.
            byte[] Array = BitConverter.GetBytes(temperature.UTI);
            data[0] = (byte)Array[0];
            data[1] = (byte)Array[1];
            data[2] = (byte)Port;
            data[3] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte comando = 67;
            return SendMessage(data, comando, false, true, priority);
        }
        #endregion

        #region HIBERNATION

        public void ReadHiberDelay(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[2];
            data[0] = (byte)Port;
            data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte comando = 68;
            SendMessage(data, comando, false, true, priority);
        }

        public void WriteHiberDelay(Port Port, CStationTools.GenericStationTools Tool, ToolTimeHibernation value, OnOff onoff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[4];
            // Same four-byte layout as WriteSleepDelay, with the hibernation delay enum in byte 0
            // and command 69.
            data[0] = (byte)value;
            data[1] = (byte)onoff;
            data[2] = (byte)Port;
            data[3] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte comando = 69;
            SendMessage(data, comando, false, true, priority);
        }
        #endregion

        #region ADJUST_TEMP
        public void ReadAjustTemp(Port Port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[2];
            data[0] = (byte)Port;
            data[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte comando = 70;
            SendMessage(data, comando, false, true, priority);
        }

        public uint WriteAjustTemp(Port Port, CStationTools.GenericStationTools Tool, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[4];
            // Packs the bytes exactly as WriteSleepTemp does; only command 71 differs.
            byte[] Array = BitConverter.GetBytes(temperature.UTI);
            data[0] = (byte)Array[0];
            data[1] = (byte)Array[1];
            data[2] = (byte)Port;
            data[3] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            
            byte comando = 71;
            return SendMessage(data, comando, false, true, priority);
        }
        #endregion

        #region Temp_select

        public void ReadSelectTemp(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Takes the port only, with no tool byte, unlike the per-tool reads above.
            byte[] data = new byte[1];
            data[0] = (byte)Port;
            byte command = 80;
            SendMessage(data, command, false, true, priority);
        }

        public uint WriteSelectTemp(Port Port, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Builds three bytes: the temperature's first two encoded bytes, then the port, with
            // no tool code.
            byte[] data = new byte[3];
            byte[] Array = BitConverter.GetBytes(temperature.UTI);
            data[0] = (byte)Array[0];
            data[1] = (byte)Array[1];
            data[2] = (byte)Port;
            byte command = 81;
            return SendMessage(data, command, false, true, priority);
        }

        /// <summary>
        /// Builds the same payload as WriteSelectTemp; only the command differs, 88 instead of 81.
        /// </summary>
        public uint WriteSelectTempVolatile(Port Port, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[3];
            byte[] Array = BitConverter.GetBytes(temperature.UTI);
            data[0] = (byte)Array[0];
            data[1] = (byte)Array[1];
            data[2] = (byte)Port;
            byte command = 88;
            return SendMessage(data, command, false, true, priority);
        }

        public void ReadMOSTemp(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends the port alone as a single byte.
            byte[] data = new byte[1];
            data[0] = (byte)Port;
            byte command = 89;
            SendMessage(data, command, false, true, priority);
        }
        #endregion

        internal void ReadDelayTime(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Takes the port alone, like ReadSelectTemp, with no tool code.
            byte[] data = new byte[1];
            data[0] = (byte)Port;
            byte comando = 90;
            SendMessage(data, comando, false, true, priority);
        }

        #endregion

        public void ReadRemoteMode(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload; the command code alone selects the query.
            byte[] datosEnviar = new byte[0];

            byte comando = (byte)96;
            SendMessage(datosEnviar, comando, false, true, priority);
        }

        public void WriteRemoteMode(LannoTia.Stations.Domain.RemoteMode.RemoteMode mode, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] datosEnviar;
            byte comando = (byte)97;
            // The two update modes get a second, zero byte and go through the address overload
            // with address 0. Every other mode sends a single byte through the plain overload.
            if (mode == LannoTia.Stations.Domain.RemoteMode.RemoteMode.UPDATE_MANUAL || mode == LannoTia.Stations.Domain.RemoteMode.RemoteMode.UPDATE_AUTOMATIC)
            {
                datosEnviar = new byte[2];
                // Convert.ToByte on an enum uses its underlying value and throws OverflowException
                // if that value lies outside 0 to 255.
                datosEnviar[0] = Convert.ToByte(mode);
                datosEnviar[1] = 0;
                SendMessage(datosEnviar, comando, 0, false, true, priority);
            }
            else
            {
                datosEnviar = new byte[1];
                datosEnviar[0] = Convert.ToByte(mode);
                SendMessage(datosEnviar, comando, false, true, priority);
            }
        }

        public void ReadContiMode(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 128.
            byte[] data = new byte[0];
            byte command = (byte)128;
            SendMessage(data, command, false, true, priority);
        }

        public void WriteContiMode(byte startContModePorts, CContinuousModeStatus.SpeedContinuousMode startContModeSpeed, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[2];
            // Puts the speed enum's value first and copies startContModePorts unchanged into the
            // second byte.
            data[0] = Convert.ToByte(startContModeSpeed);
            data[1] = startContModePorts;
            byte command = (byte)129;
            SendMessage(data, command, false, true, priority);
        }

        public void ReadLockPort(Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[1];
            // Sends the port byte alone with command 136.
            data[0] = (byte)Port;
            
            byte comando = (byte)136;
            SendMessage(data, comando, false, true, priority);
        }

        public void WriteLockPort(Port Port, OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[2];
            // Puts the on/off value before the port, the reverse of the order used by the per-port
            // reads.
            data[0] = Convert.ToByte(onOff);
            data[1] = (byte)Port;
            
            byte comando = (byte)137;
            SendMessage(data, comando, false, true, priority);
        }

        #region ASSISTENT

        public void ReadAssistantStatus(Port port, CStationTools.GenericStationTools Tool, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] datosEnviar = new byte[2];

            datosEnviar[0] = (byte)port;
            // Uses the two-byte [port, tool] layout shared with the other per-tool reads.
            datosEnviar[1] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            byte comando = (byte)138;
            SendMessage(datosEnviar, comando, false, true, priority);
        }
        public uint WriteAssistantStatus(Port port, CStationTools.GenericStationTools tool, OnOff onOff, int warningThreshold, int errorThreshold, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] datosEnviar = new byte[7];
            // Adds 48 to the numeric value, turning 0 into the character '0' (48) and 1 into '1'
            // (49). This differs from the plain Convert.ToByte(onOff) used by WriteLockPort.
            datosEnviar[0] = Convert.ToByte((OnOff)((byte)onOff + 48));
            //Umbral de warnings
            byte[] vUsetEnteroStr = BitConverter.GetBytes(warningThreshold);
            // Keeps only two of the int's four bytes. On little-endian, 300 gives 0x2C, 0x01, and
            // -1 gives 0xFF, 0xFF; anything above 65535 loses its upper bytes. The error threshold
            // below is cut the same way.
            datosEnviar[1] = vUsetEnteroStr[0];
            datosEnviar[2] = vUsetEnteroStr[1];
            //Umbral de error
            vUsetEnteroStr = BitConverter.GetBytes(errorThreshold);
            datosEnviar[3] = vUsetEnteroStr[0];
            datosEnviar[4] = vUsetEnteroStr[1];
            //PORT Y CODIGO TOOL
            datosEnviar[5] = (byte)port;
            // Finishes the seven-byte layout: [on/off char, warning lo, warning hi, error lo,
            // error hi, port, tool].
            datosEnviar[6] = CStationTools.GetInternalToolFromGeneric(tool, _stationData.Info.StationType, _stationData.Info.Model);

            byte comando = (byte)139;
            return SendMessage(datosEnviar, comando, false, true, priority);
        }
        #endregion

        public override void ReadSolderingResult(Port port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] datosEnviar = new byte[1];

            // Sends the port byte alone; this method overrides a base SendFrame member.
            datosEnviar[0] = (byte)port;
            byte comando = (byte)140;
            SendMessage(datosEnviar, comando, false, true, priority);
        }

        public override void ReadFile_Start(string fileName, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            int size = 12;
            // Cuts the name to at most 12 characters, so a 15-character name keeps its first 12. A
            // null name throws here on .Length.
            size = fileName.Length < size ? fileName.Length : size;

            fileName = fileName.Substring(0, size);

            List<byte> dataSend = new List<byte>();
            // Encoding.ASCII replaces every character outside 0 to 127 with '?', one byte per
            // character.
            dataSend.AddRange(System.Text.Encoding.ASCII.GetBytes(fileName));
            for (int i = 1; i <= size - dataSend.Count; i++)
            {
                dataSend.Add((byte)0);
            }
            byte comando = (byte)144;
            // The file-transfer commands 144 to 151 all use the address overload with address 0.
            SendMessage(dataSend.ToArray(), comando, 0, false, true, priority);
        }
        public override void ReadFile_Block(int sequence, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] datosEnviar = new byte[4];
            // Sends the sequence number as the four BitConverter bytes; on little-endian, block 1
            // is 01 00 00 00.
            datosEnviar = BitConverter.GetBytes(sequence);
            byte comando = (byte)145;
            SendMessage(datosEnviar, comando, 0, false, true, priority);
        }
        public override void ReadFile_End(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 146.
            byte[] datosEnviar = new byte[0];
            byte comando = (byte)146;
            SendMessage(datosEnviar, comando, 0, false, true, priority);
        }
        public override void WriteFile_Start(string fileName, int length, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            int size = 12;
            size = fileName.Length < size ? fileName.Length : size;

            fileName = fileName.Substring(0, size);

            List<byte> dataSend = new List<byte>();
            dataSend.AddRange(System.Text.Encoding.ASCII.GetBytes(fileName));
            for (int i = 1; i <= size - dataSend.Count; i++)
            {
                dataSend.Add((byte)0);
            }
            // Appends the total length as four bytes after the name bytes. A five-character name
            // with length 1000 gives nine bytes: the name, then E8 03 00 00 on little-endian.
            dataSend.AddRange(BitConverter.GetBytes(length));
            byte comando = (byte)147;
            // Passes true as the first flag, while the read-file calls and the write block and end
            // calls pass false.
            SendMessage(dataSend.ToArray(), comando, 0, true, true, priority);
        }

        public override void WriteFile_Block(int sequence, byte[] blockData, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            List<byte> dataTemp = new List<byte>();
            dataTemp.AddRange(blockData);
            // Cuts a block to 128 bytes: 200 bytes of input keep their first 128, and shorter
            // blocks go through whole. A null blockData makes AddRange throw.
            if (dataTemp.Count > 128)
                dataTemp.RemoveRange(128, dataTemp.Count - 128);
            List<byte> dataSend = new List<byte>();
            // Places the four sequence bytes before the data, so the payload is at most 132 bytes.
            // An empty block sends just the sequence.
            dataSend.AddRange(BitConverter.GetBytes(sequence));
            dataSend.AddRange(dataTemp.ToArray());
            byte comando = (byte)148;
            SendMessage(dataSend.ToArray(), comando, 0, false, true, priority);
        }

        /// <summary>
        /// This method has no default priority. With sendCRC false the payload is empty; with it
        /// true, the two crc bytes are sent even when crc is 0.
        /// </summary>
        public override void WriteFile_End(StationFrame.Priority priority, bool sendCRC = false, ushort crc = 0)
        {
            byte[] datosEnviar = new byte[0];
            if (sendCRC)
            {
                datosEnviar = BitConverter.GetBytes(crc);
            }
            byte comando = (byte)149;
            SendMessage(datosEnviar, comando, 0, false, true, priority);
        }
        public override void ReadFileCount(string fileExtension, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            int size = 3;
            // Cuts the extension to three characters, so "json" is sent as "jso". A shorter one
            // such as "js" sends two bytes with no padding.
            size = fileExtension.Length < size ? fileExtension.Length : size;

            fileExtension = fileExtension.Substring(0, size);

            List<byte> dataSend = new List<byte>();
            dataSend.AddRange(System.Text.Encoding.ASCII.GetBytes(fileExtension));

            byte comando = (byte)150;
            SendMessage(dataSend.ToArray(), comando, 0, false, true, priority);
        }

        public override void ReadFileName(int fileNumber, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            List<byte> dataSend = new List<byte>();
            // Sends fileNumber as its four BitConverter bytes.
            dataSend.AddRange(BitConverter.GetBytes(fileNumber));

            byte comando = (byte)151;
            SendMessage(dataSend.ToArray(), comando, 0, false, true, priority);
        }

        public void DeleteFile(string fileName, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Handles the name as ReadFile_Start does, but sends through the plain overload
            // without the address byte.
            int size = 12;
            size = fileName.Length < size ? fileName.Length : size;

            fileName = fileName.Substring(0, size);

            List<byte> dataSend = new List<byte>();
            dataSend.AddRange(System.Text.Encoding.ASCII.GetBytes(fileName));
            for (int i = 1; i <= size - dataSend.Count; i++)
            {
                dataSend.Add((byte)0);
            }

            byte comando = (byte)152;
            SendMessage(dataSend.ToArray(), comando, false, true, priority);
        }

        public void ReadSelectedFile(Port port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Casting the enum to char uses its numeric value as a character code. The payload is
            // 'j', 'p', 'f' followed by that character, and ASCII encoding turns codes above 127
            // into '?'.
            char portName = (char)port;
            string command = $"jpf{portName}";
            byte[] dataSend = System.Text.Encoding.ASCII.GetBytes(command);

            byte comando = (byte)154;
            SendMessage(dataSend, comando, false, true, priority);
        }

        public void WriteSelectedFile(string fileName, Port port, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            int size = 12;
            size = fileName.Length < size ? fileName.Length : size;

            fileName = fileName.Substring(0, size);

            List<byte> dataSend = new List<byte>();
            dataSend.AddRange(System.Text.Encoding.ASCII.GetBytes(fileName));
            for (int i = 1; i <= size - dataSend.Count; i++)
            {
                dataSend.Add((byte)0);
            }
            char portName = (char)port;
            // Appends the port after the name as one byte, keeping the low 8 bits of its value.
            dataSend.Add((byte)portName);

            byte comando = (byte)155;
            SendMessage(dataSend.ToArray(), comando, false, true, priority);
        }

        #region QST
        public void ReadQSTActivate(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 156.
            byte[] datosEnviar = new byte[0];

            byte comando = (byte)156;
            SendMessage(datosEnviar, comando, false, true, priority);
        }

        public void WriteQSTActivate(OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[1];
            // Sends the OnOff enum's numeric value directly; WriteRobotStatus instead maps it to
            // fixed codes.
            data[0] = Convert.ToByte(onOff);

            byte comando = (byte)157;
            SendMessage(data, comando, false, true, priority);
        }

        public void ReadQSTStatus(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 158.
            byte[] datosEnviar = new byte[0];

            byte comando = (byte)158;
            SendMessage(datosEnviar, comando, false, true, priority);
        }
        public void WriteQSTStatus(OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[1];
            // Packs the byte the same way as WriteQSTActivate; only command 159 differs.
            data[0] = Convert.ToByte(onOff);

            byte comando = (byte)159;
            SendMessage(data, comando, false, true, priority);
        }
        #endregion
        #region MAX TEMP
        public void ReadMaxTemp(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 162.
            byte[] data = new byte[0];

            byte comando = (byte)162;
            SendMessage(data, comando, false, true, priority);
        }

        public uint WriteMaxTemp(CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = null;

            data = BitConverter.GetBytes(temperature.UTI);
            // Array.Resize keeps the first two bytes of the UTI encoding, low byte first on
            // little-endian, and drops the rest.
            Array.Resize(ref data, 2);

            byte comando = (byte)163;
            return SendMessage(data, comando, false, true, priority);
        }
        #endregion
        #region MIN TEMP
        public void ReadMinTemp(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0];

            byte comando = (byte)164;
            SendMessage(data, comando, false, true, priority);
        }

        public uint WriteMinTemp(CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = null;

            data = BitConverter.GetBytes(temperature.UTI);
            // Cut to two bytes exactly as in WriteMaxTemp; only command 165 differs.
            Array.Resize(ref data, 2);

            byte comando = (byte)165;
            return SendMessage(data, comando, false, true, priority);
        }
        #endregion

        #region PIN
        public void ReadPINEnabled(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 168.
            byte[] data = new byte[0];

            byte comando = (byte)168;
            SendMessage(data, comando, false, true, priority);
        }

        public void WritePINEnabled(OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[1];
            // Sends the OnOff enum's numeric value directly as the single payload byte.
            data[0] = Convert.ToByte(onOff);

            byte comando = (byte)169;
            SendMessage(data, comando, false, true, priority);
        }

        public void ReadPowerLimit(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 170.
            byte[] data = new byte[0];

            byte comando = (byte)170;
            SendMessage(data, comando, false, true, priority);
        }

        public uint WritePowerLimit(int powerLimit, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = null;

            data = BitConverter.GetBytes(powerLimit);
            // Keeps the int's first two bytes: 1500 becomes DC 05 on little-endian, and values
            // above 65535 lose their upper bytes.
            Array.Resize(ref data, 2);

            byte comando = (byte)171;
            return SendMessage(data, comando, false, true, priority);
        }

        public void ReadDevicePIN(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 172.
            byte[] data = new byte[0];

            byte comando = (byte)172;
            SendMessage(data, comando, false, true, priority);
        }

        public uint WriteDevicePIN(string newPIN, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0];

            data = System.Text.Encoding.UTF8.GetBytes(newPIN);
            // Forces the PIN to exactly four bytes. "12" becomes '1', '2', 0, 0, while "12345"
            // keeps only "1234". A multi-byte UTF-8 character can be cut partway, and a null PIN
            // makes GetBytes throw.
            Array.Resize(ref data, 4);

            byte comando = (byte)173;
            return SendMessage(data, comando, false, true, priority);
        }
        #endregion
        #region ERROR/PINCPLY
        internal void ReadStationError(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 174.
            byte[] data = new byte[0];

            byte comando = (byte)174;
            SendMessage(data, comando, false, true, priority);
        }

        internal void ReadTrafoTemp(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 175.
            byte[] data = new byte[0];

            byte comando = (byte)175;
            SendMessage(data, comando, false, true, priority);
        }

        #endregion

        public void ReadResetParam(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Empty payload; this class has no matching write command for it.
            byte[] datosEnviar = new byte[0];

            byte comando = (byte)(176);
            SendMessage(datosEnviar, comando, false, true, priority);
        }

        #region EXTRAS
        public void ReadDeviceName(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 177.
            byte[] data = new byte[0];

            byte comando = (byte)177;
            SendMessage(data, comando, false, true, priority);
        }
        public void WriteDeviceName(string stationName, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends the name as UTF-8 with no cap, so its byte count can exceed its character
            // count; "é" alone is two bytes.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(stationName);

            byte comando = (byte)178;
            SendMessage(data, comando, false, true, priority);
        }
        public void ReadTypeOfGround(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 186.
            byte[] data = new byte[0];

            byte comando = (byte)186;
            SendMessage(data, comando, false, true, priority);
        }
        public void WriteTypeOfGround(TypeOfGround ground, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[1];
            data[0] = Convert.ToByte(ground);
            // The write code 185 is one below the read's 186, the only pair in this class ordered
            // that way.
            byte comando = (byte)185;
            SendMessage(data, comando, false, true, priority);
        }
        #endregion
        #region CONNECTION
        public void ReadConnectStatus(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[0];
            byte comando = 0;
            // Picks the command from the current connection: USB uses 224, and any other mode uses
            // 233. WriteConnectStatus switches its command the same way.
            if (_station_Com.Mode() == SearchMode.USB)
            { comando = (byte)224; }
            else
            { comando = (byte)233; }

            SendMessage(data, comando, false, true, priority);
        }

        public void WriteConnectStatus(ControlModeConnection mode, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = null;
            // Builds ":C" for CONTROL and ":M" for any other mode, always two bytes once UTF-8
            // encoded.
            string datosString = ":";

            if (mode == ControlModeConnection.CONTROL)
            {
                datosString += "C";
            }
            else
            {
                datosString += "M";
            }

            data = System.Text.Encoding.UTF8.GetBytes(datosString);

            byte comando = 0;
            // USB uses 225, and every other mode 234, each one above its read code.
            if (_station_Com.Mode() == SearchMode.USB)
            { comando = (byte)225; }
            else
            { comando = (byte)234; }

            SendMessage(data, comando, false, true, priority);
        }


        #region ETHERNET
        public void ReadEthernetConfiguration(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 231.
            byte[] datosEnviar = new byte[0];

            byte comando = (byte)231;
            SendMessage(datosEnviar, comando, false, true, priority);
        }
        public void WriteEthernetConfiguration(CEthernet ethernetData, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Builds 23 bytes: a DHCP byte at 0, then IP, mask, gateway, DNS1 and DNS2 at four
            // bytes each from offset 1, and the port in bytes 21 and 22.
            byte[] data = new byte[23];
            byte[] Ip = ethernetData.IP.GetAddressBytes();
            byte[] Mascara = ethernetData.Mask.GetAddressBytes();
            byte[] Gateway = ethernetData.Gateway.GetAddressBytes();
            byte[] DNS1 = ethernetData.DNS1.GetAddressBytes();
            byte[] DNS2 = ethernetData.DNS2.GetAddressBytes();

            Array.Reverse(Ip);
            Array.Reverse(Mascara);
            Array.Reverse(Gateway);
            Array.Reverse(DNS1);
            Array.Reverse(DNS2);


            data[0] = Convert.ToByte(ethernetData.DHCP);

            // Each copy takes exactly four bytes, so an address array shorter than four makes
            // Array.Copy throw.
            Array.Copy(Ip, 0, data, 1, 4);
            Array.Copy(Mascara, 0, data, 5, 4);
            Array.Copy(Gateway, 0, data, 9, 4);
            Array.Copy(DNS1, 0, data, 13, 4);
            Array.Copy(DNS2, 0, data, 17, 4);
            // Only the port's first two bytes are copied: 502 becomes F6 01 on little-endian.
            Array.Copy(BitConverter.GetBytes(ethernetData.Port), 0, data, 21, 2);

            byte comando = (byte)232;
            SendMessage(data, comando, false, true, priority);
        }
        #endregion

        #region ROBOT
        public void ReadRobotConfiguration(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 240.
            byte[] data = new byte[0];

            byte comando = (byte)240;
            SendMessage(data, comando, false, true, priority);
        }

        public uint WriteRobotConfiguration(CRobotData robotData, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[7];
            data[0] = Convert.ToByte(robotData.Speed);
            // Adding 48 turns a single digit into its ASCII character, so 8 data bits are sent as
            // 56 ('8').
            data[1] = (byte)(robotData.DataBits + 48);
            // Odd sends 79 and Even sends 69; every other parity value, whatever it is, sends 78.
            if (robotData.Parity == CRobotData.RobotParity.Odd)
            { data[2] = 79; }
            else if (robotData.Parity == CRobotData.RobotParity.Even)
            { data[2] = 69; }
            else
            { data[2] = 78; }
            data[3] = Convert.ToByte(robotData.StopBits);
            data[4] = Convert.ToByte(robotData.Protocol);
            // Splits the address into two ASCII digits, so 27 becomes '2', '7'. Only 0 to 99 fits
            // two digits, and for higher values the first byte is no longer a digit.
            data[5] = Convert.ToByte((robotData.Address / 10) + 48);
            data[6] = Convert.ToByte((robotData.Address % 10) + 48);

            byte comando = (byte)241;
            return SendMessage(data, comando, false, true, priority);
        }

        public void ReadRobotStatus(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 242.
            byte[] data = new byte[0];

            byte command = (byte)242;

            SendMessage(data, command, false, true, priority);
        }

        public void WriteRobotStatus(OnOff status, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] data = new byte[1];

            // _ON sends 0x43, and every other OnOff value sends 0x4E.
            if (status == OnOff._ON)
                data[0] = 0x43;
            else
                data[0] = 0x4E;

            byte command = (byte)243;

            SendMessage(data, command, false, true, priority);
        }
        #endregion
        #endregion
        #endregion
        #region Peripherals
        internal void ReadPeripheralCount(StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Sends an empty payload with command 249.
            byte[] datosEnviar = new byte[0];

            byte comando = (byte)249;
            SendMessage(datosEnviar, comando, false, true, priority);
        }
        public void ReadPeripheralConfiguration(int id, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] datosEnviar = BitConverter.GetBytes(id);
            // Resizing to one keeps the id's first BitConverter byte, its low byte on
            // little-endian, so 3 gives 0x03 and 258 gives 0x02.
            Array.Resize(ref datosEnviar, 1);

            byte comando = (byte)250;
            SendMessage(datosEnviar, comando, false, true, priority);
        }
        public void WritePeripheralConfiguration(int id, CPeripheralData peripheralData, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            // Returns without sending anything when the hash is under 4 UTF-8 bytes or the
            // date-time under 14, so the fixed copies below cannot run short. A null string makes
            // GetBytes throw.
            if (System.Text.Encoding.UTF8.GetBytes(peripheralData.Hash_MCU_UID).Length < 4 ||
                System.Text.Encoding.UTF8.GetBytes(peripheralData.DateTime).Length < 14) { return; }

            // Builds 31 bytes: version digits 0-1, hash 2-5, date-time 6-19, then two-character
            // codes for type (20-21), port (22-23), function (24-25) and activation (26-27). Delay
            // digits fill 28-29 and the id sits at 30.
            byte[] data = new byte[31];
            // Writes the version as two ASCII digits, so 7 becomes '0', '7', which holds only for
            // 0 to 99.
            data[0] = Convert.ToByte((peripheralData.Version / 10) + 48);
            data[1] = Convert.ToByte((peripheralData.Version % 10) + 48);
            // Copies only the first 4 hash bytes and, below, the first 14 date-time bytes; any
            // longer input is dropped.
            Array.Copy(System.Text.Encoding.UTF8.GetBytes(peripheralData.Hash_MCU_UID), 0, data, 2, 4);
            Array.Copy(System.Text.Encoding.UTF8.GetBytes(peripheralData.DateTime), 0, data, 6, 14);
            // Any type other than FS, MS, MN or MV is sent as "PD".
            if (peripheralData.Type == CPeripheralData.PeripheralType.FS)
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("FS"), 0, data, 20, 2);
            }
            else if (peripheralData.Type == CPeripheralData.PeripheralType.MS)
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("MS"), 0, data, 20, 2);
            }
            else if (peripheralData.Type == CPeripheralData.PeripheralType.MN)
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("MN"), 0, data, 20, 2);
            }
            else if (peripheralData.Type == CPeripheralData.PeripheralType.MV)
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("MV"), 0, data, 20, 2);
            }
            else
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("PD"), 0, data, 20, 2);
            }
            // NUM_1 to NUM_4 map to "00" to "03", as the station reports them. Every other port
            // value, whatever it is, is sent as "05".
            if (peripheralData.PortAttached == Port.NUM_1)
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("00"), 0, data, 22, 2);
            }
            else if (peripheralData.PortAttached == Port.NUM_2)
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("01"), 0, data, 22, 2);
            }
            else if (peripheralData.PortAttached == Port.NUM_3)
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("02"), 0, data, 22, 2);
            }
            else if (peripheralData.PortAttached == Port.NUM_4)
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("03"), 0, data, 22, 2);
            }
            else
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("05"), 0, data, 22, 2);
            }

            // Extractor maps to "EX" and Modul to "MO"; any other function is sent as "SL".
            if (peripheralData.WorkFunction == CPeripheralData.PeripheralFunction.Extractor)
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("EX"), 0, data, 24, 2);
            }
            else if (peripheralData.WorkFunction == CPeripheralData.PeripheralFunction.Modul)
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("MO"), 0, data, 24, 2);
            }
            else
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("SL"), 0, data, 24, 2);
            }

            // Pulled maps to "PL", and any other activation mode is sent as "PS".
            if (peripheralData.ActivationMode == CPeripheralData.PeripheralActivation.Pulled)
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("PL"), 0, data, 26, 2);
            }
            else
            {
                Array.Copy(System.Text.Encoding.UTF8.GetBytes("PS"), 0, data, 26, 2);
            }


            // Writes the delay as two ASCII digits: 5 becomes '0', '5' and 42 becomes '4', '2'.
            data[28] = Convert.ToByte((peripheralData.DelayTime / 10) + 48);
            data[29] = Convert.ToByte((peripheralData.DelayTime % 10) + 48);

            // In C#'s default unchecked context the cast keeps the id's low 8 bits, so 300 is sent
            // as 44.
            data[30] = (byte)id;

            byte comando = (byte)251;
            SendMessage(data, comando, false, true, priority);
        }

        internal void ReadPeripheralStatus(int id, StationFrame.Priority priority = StationFrame.Priority.Hight)
        {
            byte[] datosEnviar = BitConverter.GetBytes(id);
            // Sends the id's single low byte, as ReadPeripheralConfiguration does, with command
            // 252.
            Array.Resize(ref datosEnviar, 1);

            byte comando = (byte)252;
            SendMessage(datosEnviar, comando, false, true, priority);
        }
        #endregion

    }
}
