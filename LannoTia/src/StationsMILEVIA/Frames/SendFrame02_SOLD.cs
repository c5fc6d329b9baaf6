/*
 * Builds the byte payload and one-byte command code for each request sent to a station device, and
 * passes both to the inherited SendMessage. Each method writes its arguments into a small byte
 * array in a fixed field order. Generic tool values are turned into the station's own tool byte by
 * CStationTools.GetInternalToolFromGeneric, using the station type and model held in _stationData.
 * Methods that return uint pass back SendMessage's result, and the others discard it. No state is
 * kept between calls, so nothing here enforces the order of multi-step sequences such as the flash
 * and file-transfer commands.
 */
namespace StationsMILEVIA.Frames
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
	using EvsaTix;
	using EvsaTix.General;
	using EvsaTix.Station;
	using EvsaTix.Units;

	/// <summary>
	/// Multi-byte numbers come from BitConverter, which follows the host's byte order. The examples
	/// below assume a little-endian host, where the low byte comes first.
	/// </summary>
	internal class SendFrame02_SOLD : SendFrame
	{
		/// <summary>
		/// Stores nothing of its own. The station data, port data, communication object and device
		/// number all go to SendFrame, which provides _stationData, _station_Com and SendMessage.
		/// </summary>
		internal SendFrame02_SOLD(StationData stationData, PortData[] portData, Station_Com station_Com, byte stationNumDevice) 
			: base(stationData, portData, station_Com, stationNumDevice)
		{
		}

		/// <summary>
		/// Sends an empty payload; the request is carried by the command code alone.
		/// </summary>
		internal void ReadDeviceUID()
		{														
			byte[] buffer = new byte[0];
			byte commandCode = 0x1E;		// 30

			SendMessage(buffer, commandCode, false);
		}

		public void WriteDeviceUID(byte[] Value)
		{
			// The payload is capped at 32 bytes. A 40-byte UID sends only its first 32 bytes,
			// while shorter arrays are sent whole. A null Value throws on the Length access before
			// anything is sent.
			int lenght = Value.Length;
			if (lenght > 32)
			{
				lenght = 32;
			}
			byte[] buffer = null;
			buffer = new byte[lenght];
			Array.Copy(Value, buffer, lenght);

			byte commandCode = 0x1F;        // 31

			SendMessage(buffer, commandCode, false);
		}

		public void ClearMemoryFlash(string firmwareName, byte address)
		{
			// The firmware name goes out as raw UTF-8 with no terminator or padding, so the
			// payload length equals the name's byte count.
			byte[] buffer = Encoding.UTF8.GetBytes(firmwareName);
			byte commandCode = 0x22;        // 34
			bool getRespondese = true;

			// This is the only command in this class that calls the address overload with true as
			// the final argument. The other address-targeted flash commands pass false.
			SendMessage(buffer, commandCode, address, getRespondese);
		}

		public void AddressMemoryFlash(byte[] Datos, byte address)
		{
			// Datos is forwarded unchanged, with no length check or copy.
			byte commandCode = 0x23;        // 35

			SendMessage(Datos, commandCode, address, false);
		}

		public void DataMemoryFlash(byte[] Datos, byte address)
		{
			byte commandCode = 0x24;        // 36

			SendMessage(Datos, commandCode, address, false);
		}

		public void EndProgramming(byte address)
		{
			// Only the command code and the target address are sent.
			byte[] buffer = new byte[0];
			byte commandCode = 0x25;        // 37

			SendMessage(buffer, commandCode, address, false);
        }

		public void EndBootloader()
		{														
			// Unlike the other flash commands, this one uses the overload without an address.
			byte[] buffer = new byte[0];
			byte commandCode = 0x26;		// 38

			SendMessage(buffer, commandCode, false);
		}

		internal void ReadInfoPort(Port Port)
		{
			byte[] buffer = new byte[1];

			// Port is sent as its numeric value. An explicit enum-to-byte cast keeps only the low
			// 8 bits in the default unchecked context.
			buffer[0] = (byte) Port;

			byte commandCode = 0x30;        //48

			SendMessage(buffer, commandCode, false);
        }

		/// <summary>
		/// Per-tool requests put the port first and the translated tool byte second. Several read
		/// commands below share this layout.
		/// </summary>
		internal void ResetPortTool(Port Port, CStationTools.GenericStationTools Tool)
		{
			byte[] buffer = new byte[2];
			// The same generic tool can map to a different byte on another station type or model,
			// so _stationData.Info must describe the connected station before this call.
			byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            buffer[0] = (byte)Port;
            buffer[1] = adicioanlToolByte;

            byte commandCode = 0x31;		//49

			SendMessage(buffer, commandCode, false);
        }

		public void ReadLevelsTemps(Port Port, CStationTools.GenericStationTools Tool)
		{
			byte[] buffer = new byte[2];
			byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            buffer[0] = (byte)Port;
            buffer[1] = adicioanlToolByte;

            byte commandCode = 0x33;      //51

			SendMessage(buffer, commandCode, false);
		}

		/// <summary>
		/// Builds a 13-byte payload. Byte 0 is the levels switch and byte 1 is the selected level.
		/// Bytes 2 to 10 hold three groups of an on/off byte followed by two temperature bytes. The
		/// port sits at byte 11 and the tool byte at byte 12. LevelsTempOnOff and LevelsTemp must
		/// each have at least three entries, or indexing throws before anything is sent.
		/// </summary>
		public uint WriteLevelsTemps(Port Port, CStationTools.GenericStationTools Tool, TempLevelsData levels)
		{
			byte[] buffer = null;
			byte[] buffer2 = new byte[13]; 
			buffer2[0] = (byte) levels.LevelsOnOff;
			buffer2[1] = (byte) levels.LevelsTempSelect;
			buffer2[2] = (byte)levels.LevelsTempOnOff[0];
			// Only the first two bytes of each converted UTI are copied. On a little-endian host
			// this keeps the low 16 bits, so 350 is sent as 0x5E, 0x01.
			buffer = BitConverter.GetBytes(levels.LevelsTemp[0].UTI);
			buffer2[3] = buffer[0];
			buffer2[4] = buffer[1];
			buffer2[5] = (byte)levels.LevelsTempOnOff[1];
			buffer = BitConverter.GetBytes(levels.LevelsTemp[1].UTI);
			buffer2[6] = buffer[0];
			buffer2[7] = buffer[1];
			buffer2[8] = (byte)levels.LevelsTempOnOff[2];
			buffer = BitConverter.GetBytes(levels.LevelsTemp[2].UTI);
			buffer2[9] = buffer[0];
			buffer2[10] = buffer[1];
			// In write commands the port and tool come last, after the values. Read commands put
			// them first.
			buffer2[11] = (byte)Port;
			buffer2[12] = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
            
            byte commandCode = 0x34;      //52

			return SendMessage(buffer2, commandCode, false);
		}

		internal void ReadProfileMode(Port Port, CStationTools.GenericStationTools Tool)
		{
			byte[] buffer = new byte[2];
			byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

            buffer[0] = (byte)Port;
            buffer[1] = adicioanlToolByte;

            byte commandCode = 0x35;      //53

			SendMessage(buffer, commandCode, false);
        }

		public void WriteProfileMode(Port Port, CStationTools.GenericStationTools Tool, OnOff onoff)
		{
			byte[] buffer = new byte[3];
			byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);
			// Only OnOff.On sends 1. Every other value sends 0, so the enum's numeric value is not
			// used here.
			if (onoff == OnOff.On)
			{
				buffer[0] = 1;
			}
			else
			{
				buffer[0] = 0;
			}

			buffer[1] = (byte)Port;
			buffer[2] = adicioanlToolByte;

			byte commandCode = 0x36;      //54

			SendMessage(buffer, commandCode, false);
		}

		public void ReadSleepDelay(Port Port, CStationTools.GenericStationTools Tool)
		{
			byte[] buffer = new byte[2];
			byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

			buffer[0] = (byte)Port;
			buffer[1] = adicioanlToolByte;

			byte commandCode = 0x40;

			SendMessage(buffer, commandCode, false);
		}

		/// <summary>
		/// The four-byte layout is delay, on/off, port, tool. Unlike WriteProfileMode, onoff is
		/// sent as its raw numeric value.
		/// </summary>
		public void WriteSleepDelay(Port Port, CStationTools.GenericStationTools Tool, ToolTimeSleep value, OnOff onoff)
		{
			byte[] buffer = new byte[4];
			byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

			// The explicit cast keeps only the low byte of the enum's value, so the ToolTimeSleep
			// values must fit in 0 to 255 to arrive intact.
			buffer[0] = (byte)value;
			buffer[1] = (byte)onoff;
			buffer[2] = (byte)Port;
			buffer[3] = adicioanlToolByte;

            byte commandCode = 0x41;

			SendMessage(buffer, commandCode, false);
		}

		public void ReadSleepTemp(Port Port, CStationTools.GenericStationTools Tool)
		{
			byte[] buffer = new byte[2];
			byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

			buffer[0] = (byte)Port;
			buffer[1] = adicioanlToolByte;

			byte commandCode = 0x42;

			SendMessage(buffer, commandCode, false);
		}

		/// <summary>
		/// Sends two temperature bytes, then port and tool. SendMessage's result is returned to the
		/// caller.
		/// </summary>
		public uint WriteSleepTemp(Port Port, CStationTools.GenericStationTools Tool, CTemperature temperature)
		{
			byte[] buffer = new byte[4];
			byte[] temp16 = BitConverter.GetBytes(temperature.UTI);
			byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

			buffer[0] = temp16[0];
			buffer[1] = temp16[1];
			buffer[2] = (byte)Port;
			buffer[3] = adicioanlToolByte;

			byte commandCode = 0x43;

			return SendMessage(buffer, commandCode, false);
		}

		public void ReadHiberDelay(Port Port, CStationTools.GenericStationTools Tool)
		{
			byte[] buffer = new byte[2];
			byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

			buffer[0] = (byte)Port;
			buffer[1] = adicioanlToolByte;

			byte commandCode = 0x44;

			SendMessage(buffer, commandCode, false);
		}

		/// <summary>
		/// Uses the same layout as WriteSleepDelay: value, on/off, port, tool.
		/// </summary>
		public void WriteHiberDelay(Port Port, CStationTools.GenericStationTools Tool, ToolTimeHibernation value, OnOff onoff)
		{
			byte[] buffer = new byte[4];
			byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

			buffer[0] = (byte)value;
			buffer[1] = (byte)onoff;
			buffer[2] = (byte)Port;
			buffer[3] = adicioanlToolByte;

			byte commandCode = 0x45;

			SendMessage(buffer, commandCode, false);
		}

		public void ReadAjustTemp(Port Port, CStationTools.GenericStationTools Tool)
		{
			byte[] buffer = new byte[2];
			byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

			buffer[0] = (byte)Port;
			buffer[1] = adicioanlToolByte;

			byte commandCode = 0x46;

			SendMessage(buffer, commandCode, false);
		}

		/// <summary>
		/// Uses the same layout as WriteSleepTemp under command 0x47.
		/// </summary>
		public uint WriteAjustTemp(Port Port, CStationTools.GenericStationTools Tool, CTemperature temperature)
		{
			byte[] buffer = new byte[4];
			byte[] temp16 = BitConverter.GetBytes(temperature.UTI);
			byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

			buffer[0] = temp16[0];
			buffer[1] = temp16[1];
			buffer[2] = (byte)Port;
			buffer[3] = adicioanlToolByte;
			
			byte commandCode = 0x47;

			return SendMessage(buffer, commandCode, false);
		}		

		public void ReadCartridge(Port Port, CStationTools.GenericStationTools Tool)
		{
			byte[] buffer = new byte[2];
			byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

			buffer[0] = (byte)Port;
			buffer[1] = adicioanlToolByte;

			byte commandCode = 0x48;

			SendMessage(buffer, commandCode, false);
		}

		/// <summary>
		/// Builds an 11-byte payload. Byte 0 is the on/off flag. Bytes 1 to 6 hold three two-byte
		/// fields: number, adjustment 300 and adjustment 400. Bytes 7 and 8 are group and family,
		/// then port and tool. Each 16-bit field keeps only the first two bytes of BitConverter's
		/// output.
		/// </summary>
		public void WriteCartridge(Port Port, CStationTools.GenericStationTools Tool, CCartridgeData cartridge)
		{
			byte[] buffer = new byte[11];
			byte[] temp16 = null;
			byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(Tool, _stationData.Info.StationType, _stationData.Info.Model);

			// Convert.ToByte throws an OverflowException if the value is outside 0 to 255, instead
			// of truncating it.
			buffer[0] = Convert.ToByte(cartridge.CartridgeOnOff);
			temp16 = BitConverter.GetBytes(cartridge.CartridgeNbr);
			buffer[1] = temp16[0];
			buffer[2] = temp16[1];
			temp16 = BitConverter.GetBytes(cartridge.CartridgeAdj300);
			buffer[3] = temp16[0];
			buffer[4] = temp16[1];
			temp16 = BitConverter.GetBytes(cartridge.CartridgeAdj400);
			buffer[5] = temp16[0];
			buffer[6] = temp16[1];
			buffer[7] = cartridge.CartridgeGroup;
			buffer[8] = cartridge.CartridgeFamily;
			buffer[9] = (byte)Port;
            buffer[10] = adicioanlToolByte;

            byte commandCode = 0x49;

			SendMessage(buffer, commandCode, false);
		}

		/// <summary>
		/// Selected-temperature commands take no tool byte, only the port.
		/// </summary>
		public void ReadSelectTemp(Port Port)
		{
			byte[] buffer = new byte[1];

            buffer[0] = (byte)Port;

            byte commandCode = 0x50;

			SendMessage(buffer, commandCode, false);
        }

		/// <summary>
		/// Sends two temperature bytes followed by the port.
		/// </summary>
		public uint WriteSelectTemp(Port Port, CTemperature temperature)
		{
			byte[] buffer = new byte[3];
			byte[] temp16 = BitConverter.GetBytes(temperature.UTI);


			buffer[0] = temp16[0];
			buffer[1] = temp16[1];
			buffer[2] = (byte)Port;

			byte commandCode = 0x51;

			return SendMessage(buffer, commandCode, false);
		}

		/// <summary>
		/// Identical to WriteSelectTemp in layout. Only the command code differs, 0x58 instead of
		/// 0x51.
		/// </summary>
		public uint WriteSelectTempVolatile(Port Port, CTemperature temperature)
		{
			byte[] buffer = new byte[3];
			byte[] temp16 = BitConverter.GetBytes(temperature.UTI);


			buffer[0] = temp16[0];
			buffer[1] = temp16[1];
			buffer[2] = (byte)Port;

			byte commandCode = 0x58;

			return SendMessage(buffer, commandCode, false);
		}

		public void ReadMOSTemp(Port Port)
		{
			byte[] buffer = new byte[1];

            buffer[0] = (byte)Port;

            byte commandCode = 0x59;

			SendMessage(buffer, commandCode, false);
        }        

		internal void ReadDelayTime(Port Port)
		{
			byte[] buffer = new byte[1];

			buffer[0] = (byte)Port;

			byte commandCode = 0x5A;		//90

			SendMessage(buffer, commandCode, false);
		}        

		public void ReadRemoteMode()
        {
            byte[] buffer = new byte[0];
            byte commandCode = 0x60;		//96

            SendMessage(buffer, commandCode, false);
        }

        public void WriteRemoteMode(DataMILEVIA.RemoteMode mode)
        {
            byte commandCode = 0x61;		//97
            
            // The two update modes send an extra zero byte and go through the address overload
            // with address 0. Every other mode sends a single byte through the overload without an
            // address.
            if (mode == DataMILEVIA.RemoteMode.UPDATE_MANUAL || mode == DataMILEVIA.RemoteMode.UPDATE_AUTOMATIC)
            {
                byte[] buffer = new byte[2];
                buffer[0] = Convert.ToByte(mode);
                buffer[1] = 0;

                SendMessage(buffer, commandCode, 0, false);
            }
            else
            {
                byte[] buffer = new byte[1];
                buffer[0] = Convert.ToByte(mode);

                SendMessage(buffer, commandCode, false);
            }
        }


        public void ReadContiMode()
        {
            byte[] buffer = new byte[0];
            byte commandCode = 0x80;		//128

            SendMessage(buffer, commandCode, false);
        }

        /// <summary>
        /// The speed byte comes before the ports byte, which is the reverse of the parameter order.
        /// </summary>
        public void WriteContiMode(byte startContModePorts, CContinuousModeStatus.SpeedContinuousMode startContModeSpeed)
        {
            byte[] buffer = new byte[2];
            buffer[0] = Convert.ToByte(startContModeSpeed);
            buffer[1] = Convert.ToByte(startContModePorts);

            byte commandCode = 0x81;		//129

            SendMessage(buffer, commandCode, false);
        }

        public void ReadLockPort(Port Port)
        {
            byte[] buffer = new byte[1];
            buffer[0] = Convert.ToByte(Port);

            byte commandCode = 0x88;		//136

            SendMessage(buffer, commandCode, false);
        }

        /// <summary>
        /// The on/off byte comes first and the port second, the reverse of ReadLockPort's single
        /// port byte.
        /// </summary>
        public void WriteLockPort(Port Port, OnOff onOff)
        {
            byte[] buffer = new byte[2];
            buffer[0] = Convert.ToByte(onOff);
            buffer[1] = Convert.ToByte(Port);

            byte commandCode = 0x89;		//137

            SendMessage(buffer, commandCode, false);
        }

        public void ReadAssistantStatus(Port port, CStationTools.GenericStationTools tool)
        {
            byte[] buffer = new byte[2];
            byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(tool, _stationData.Info.StationType, _stationData.Info.Model);

            buffer[0] = (byte)port;
            buffer[1] = adicioanlToolByte;

            // From here on the codes are written in decimal; 138 is 0x8A.
            byte commandCode = 138;

            SendMessage(buffer, commandCode, false);
        }

        public uint WriteAssistantStatus(Port port, CStationTools.GenericStationTools tool, OnOff onOff, int warningThreshold, int errorThreshold)
        {
            // The size works out to 3 + 2 * 2 = 7 bytes: mode, two bytes per threshold, port,
            // tool.
            byte[] buffer = new byte[3 * sizeof(byte) + 2 * sizeof(short)];
            byte adicioanlToolByte = CStationTools.GetInternalToolFromGeneric(tool, _stationData.Info.StationType, _stationData.Info.Model);
            // Adding '0' turns the OnOff numeric value into an ASCII digit character, so a value
            // of 1 is sent as 49 ('1'). The result is cast back to OnOff only so Convert.ToByte
            // can take it.
            OnOff enhancedMode = (OnOff)((byte)onOff + '0');
            // Each int threshold keeps only its first two bytes. A warning threshold of 300
            // becomes 0x2C, 0x01, and values outside the 16-bit range lose their upper bits.
            var arr = BitConverter.GetBytes(warningThreshold);

            buffer[0] = Convert.ToByte(enhancedMode);
            buffer[1] = arr[0];
            buffer[2] = arr[1];
            arr = BitConverter.GetBytes(errorThreshold);
            buffer[3] = arr[0];
            buffer[4] = arr[1];
            buffer[5] = (byte)port;
            buffer[6] = adicioanlToolByte;

            byte commandCode = 139;

            return SendMessage(buffer, commandCode, false);
        }

        public override void ReadSolderingResult(Port port)
        {
            byte[] buffer = new byte[1];
            buffer[0] = (byte)port;

            byte commandCode = 140;

            SendMessage(buffer, commandCode, false);
        }

        /// <summary>
        /// Names longer than 12 characters are cut to their first 12. ASCII encoding then gives one
        /// byte per character, with non-ASCII characters sent as '?'. A null fileName throws at the
        /// Length access.
        /// </summary>
        public override void ReadFile_Start(string fileName)
        {
            int Size = 12;

            Size = fileName.Length < Size ? fileName.Length : Size;

            fileName = fileName.Substring(0, Size);

            List<byte> stream = new List<byte>();
            stream.AddRange(Encoding.ASCII.GetBytes(fileName));

            // The bound is re-evaluated on every pass from Size and the current stream.Count.
            for (int i = 1; i <= (Size - stream.Count); i++)
            {
                stream.Add(0);
            }

            byte commandCode = 144;

            // The file commands use the two-argument SendMessage overload and rely on its
            // defaults.
            SendMessage(stream.ToArray(), commandCode);
        }

        public override void ReadFile_Block(int sequence)
        {
            byte[] buffer = new byte[4];
            // The pre-sized array is replaced by GetBytes, which returns a four-byte array for an
            // int either way. Sequence 5 is sent as 05 00 00 00.
            buffer = BitConverter.GetBytes(sequence);

            byte commandCode = 145;

            SendMessage(buffer, commandCode);
        }

        public override void ReadFile_End()
        {
            // Only the command code is sent.
            byte[] buffer = new byte[0];

            byte commandCode = 146;

            SendMessage(buffer, commandCode);
        }

        public override void WriteFile_Start(string fileName, int length)
        {
            int Size = 12;

            Size = fileName.Length < Size ? fileName.Length : Size;

            fileName = fileName.Substring(0, Size);

            List<byte> stream = new List<byte>();
            stream.AddRange(Encoding.ASCII.GetBytes(fileName));

            for (int i = 1; i <= (Size - stream.Count); i++)
            {
                stream.Add(0);
            }

            // The four length bytes follow the name bytes directly, so they start at an offset
            // equal to the name's encoded length. For "fw.bin" and length 1000, bytes 6 to 9 are
            // E8 03 00 00.
            stream.AddRange(BitConverter.GetBytes(length));

            byte commandCode = 147;

            // Unlike the other file commands, the start of a write uses the address overload with
            // address 0 and true as the final argument.
            SendMessage(stream.ToArray(), commandCode, 0, true);
        }

        public override void WriteFile_Block(int sequence, byte[] blockData)
        {
            List<byte> data = new List<byte>();
            data.AddRange(blockData);

            // Blocks are capped at 128 data bytes and any excess is dropped. A 200-byte block
            // sends bytes 0 to 127, making a 132-byte payload with the sequence number.
            if (data.Count > 128)
                data.RemoveRange(128, data.Count - 128);

            List<byte> stream = new List<byte>();
            // The four-byte sequence number comes before the data.
            stream.AddRange(BitConverter.GetBytes(sequence));
            stream.AddRange(data.ToArray());

            byte commandCode = 148;

            SendMessage(stream.ToArray(), commandCode);
        }

        public override void WriteFile_End(bool sendCRC = false, ushort crc = 0)
        {
            byte[] buffer = new byte[0];
            // Without sendCRC the payload is empty and crc is ignored. With it, the payload is
            // crc's two bytes in host order.
            if (sendCRC)
                buffer = BitConverter.GetBytes(crc);

            byte commandCode = 149;

            SendMessage(buffer, commandCode);
        }       

        public override void ReadFileCount(string fileExtension)
        {
            // The extension is cut to at most 3 ASCII characters and sent without padding, so
            // "json" goes out as "jso".
            int Size = 3;

            Size = fileExtension.Length < Size ? fileExtension.Length : Size;

            fileExtension = fileExtension.Substring(0, Size);

            List<byte> stream = new List<byte>();
            stream.AddRange(Encoding.ASCII.GetBytes(fileExtension));


            byte commandCode = 150;

            SendMessage(stream.ToArray(), commandCode);
        }

        public override void ReadFileName(int fileNumber)
        {

            List<byte> stream = new List<byte>();
            // fileNumber is sent as four bytes in host order.
            stream.AddRange(BitConverter.GetBytes(fileNumber));

            byte commandCode = 151;

            SendMessage(stream.ToArray(), commandCode);
        }

        /// <summary>
        /// The name is encoded the same way as ReadFile_Start, then sent under command 152 through
        /// the three-argument overload.
        /// </summary>
        public void DeleteFile(string fileName)
        {
            int Size = 12;

            Size = fileName.Length < Size ? fileName.Length : Size;

            fileName = fileName.Substring(0, Size);

            List<byte> stream = new List<byte>();
            stream.AddRange(Encoding.ASCII.GetBytes(fileName));

            for (int i = 1; i <= (Size - stream.Count); i++)
            {
                stream.Add(0);
            }

            byte commandCode = 152;

            SendMessage(stream.ToArray(), commandCode, false);
        }

        public void ReadSelectedFile(Port port)
        {
            // The port's numeric value is appended as a single character. Encoding.ASCII sends
            // values above 127 as '?', so the payload is always four bytes: 'j', 'p', 'f' and the
            // port character.
            string fileName = "jpf" + (char)port;

            byte[] buffer = Encoding.ASCII.GetBytes(fileName);
            byte commandCode = 154;

            SendMessage(buffer, commandCode, false);
        }

        public void WriteSelectedFile(string fileName, Port port)
        {
            int Size = 12;

            Size = fileName.Length < Size ? fileName.Length : Size;

            fileName = fileName.Substring(0, Size);

            List<byte> stream = new List<byte>();
            stream.AddRange(Encoding.ASCII.GetBytes(fileName));

            for (int i = 1; i <= (Size - stream.Count); i++)
            {
                stream.Add(0);
            }

            // The port is converted through char before byte. For values up to 255 this sends the
            // same byte as a direct cast.
            char p = (char)port;
            stream.Add((byte)p);

            byte commandCode = 155;

            SendMessage(stream.ToArray(), commandCode, false);
        }


        public void ReadMaxTemp()
		{
			byte[] buffer = new byte[0];

			byte commandCode = 0xA2;      //162

			SendMessage(buffer, commandCode, false);
		}

		public uint WriteMaxTemp(CTemperature temperature)
		{
			byte[] buffer = null;

			// Array.Resize keeps the first two bytes of UTI's encoding and drops the rest, so the
			// payload is always exactly 2 bytes.
			buffer = BitConverter.GetBytes(temperature.UTI);
			Array.Resize(ref buffer, sizeof(short));

			byte commandCode = 0xA3;      //163

			return SendMessage(buffer, commandCode, false);
		}

		public void ReadMinTemp()
		{
			byte[] buffer = new byte[0];

			byte commandCode = 0xA4;      //164

			SendMessage(buffer, commandCode, false);
		}

		public uint WriteMinTemp(CTemperature temperature)
		{
			byte[] buffer = null;

			buffer = BitConverter.GetBytes(temperature.UTI);
			Array.Resize(ref buffer, sizeof(short));

			byte commandCode = 0xA5;      //165

			return SendMessage(buffer, commandCode, false);
		}

		public void ReadPowerLimit()
		{
			byte[] buffer = new byte[0];

			byte commandCode = 0xAA;      //170

			SendMessage(buffer, commandCode, false);
		}

		public uint WritePowerLimit(int powerLimit)
		{
			byte[] buffer = null;

			// The int limit is cut to its first two bytes: 150 becomes 0x96, 0x00, and values
			// above 65535 lose their upper bits.
			buffer = BitConverter.GetBytes(powerLimit);
			Array.Resize(ref buffer, sizeof(short));

			byte commandCode = 0xAB;      //171

			return SendMessage(buffer, commandCode, false);
		}

		public void ReadDevicePIN()
		{
			byte[] buffer = new byte[0];

			byte commandCode = 0xAC;      //172

			SendMessage(buffer, commandCode, false);
		}

		public uint WriteDevicePIN(string newPIN)
		{
			byte[] buffer = null;

			// The PIN is forced to exactly 4 bytes. "12" is sent as '1', '2', 0, 0, and "123456"
			// is cut to "1234". A multi-byte UTF-8 character can be split at the cut.
			buffer = Encoding.UTF8.GetBytes(newPIN);
			Array.Resize(ref buffer, 4);

			byte commandCode = 0xAD;      //173

			return SendMessage(buffer, commandCode, false);
		}

		internal void ReadStationError()
		{
			byte[] buffer = new byte[0];

			byte commandCode = 0xAE;      //174

			SendMessage(buffer, commandCode, false);
        }

		internal void ReadTrafoTemp()
		{
            byte[] buffer = new byte[0];

            byte commandCode = 0xAF;		//175

			SendMessage(buffer, commandCode, false);
        }

		public void ReadResetParam()
		{
			byte[] buffer = new byte[0];

			byte commandCode = 0xB0;      //176

			SendMessage(buffer, commandCode, false);
		}

		public void ReadDeviceName()
		{														
			byte[] buffer = new byte[0];
			byte commandCode = 0xB1;		//177

			SendMessage(buffer, commandCode, false);
		}

		public void WriteDeviceName(string stationName)
		{
			byte[] buffer = null;
			// The name goes out as raw UTF-8 with no length limit in this method.
			buffer = Encoding.UTF8.GetBytes(stationName);
			byte commandCode = 0xB2;		//178

			SendMessage(buffer, commandCode, false);
		}

		public void ReadTypeOfGround()
		{
			byte[] buffer = new byte[0];
			// This read code, 0xBA, is one above its write code, 0xB9. In the other read/write
			// pairs the write code is the higher one.
			byte commandCode = 0xBA;        // 186

			SendMessage(buffer, commandCode, false);
		}

		public void WriteTypeOfGround(TypeOfGround ground)
		{
			byte[] buffer = new byte[1];

			buffer[0] = Convert.ToByte(ground);
			byte commandCode = 0xB9;        // 185

			SendMessage(buffer, commandCode, false);
		}

		public void ReadPlugTime(Port Port, CountersData.CounterTypes eType)
		{
			byte[] buffer = new byte[1];

			buffer[0] = (byte)Port;
			// The initial 0x00 is always overwritten. CounterType_Continuos selects the 0xC_ code,
			// and any other counter type selects the matching 0xD_ code 16 higher.
			byte commandCode = 0x00;

			if (eType == CountersData.CounterTypes.CounterType_Continuos)
				commandCode = 0xC0;		//192
			else
				commandCode = 0xD0;     //208

			SendMessage(buffer, commandCode, false);
		}

		public void WritePlugTime(Port Port, CountersData.CounterTypes eType, int value)
		{
			// Counter writes send the int value's four bytes in host order, then the port at byte
			// 4. A value of 3600 becomes 10 0E 00 00 followed by the port.
			byte[] buffer = new byte[5];

			Array.Copy(BitConverter.GetBytes(value), 0, buffer, 0, 4);
			buffer[4] = (byte)Port;
			byte commandCode = 0x00;

			if (eType == CountersData.CounterTypes.CounterType_Continuos)
				commandCode = 0xC1;     // 193
			else
				commandCode = 0xD1;     // 209

			SendMessage(buffer, commandCode, false);
		}

		public void ReadWorkTime(Port Port, CountersData.CounterTypes eType)
		{
			byte[] buffer = new byte[1];

			buffer[0] = (byte)Port;
			byte commandCode = 0x00;

			if (eType == CountersData.CounterTypes.CounterType_Continuos)
				commandCode = 0xC2;     // 194
			else
				commandCode = 0xD2;     // 210

			SendMessage(buffer, commandCode, false);
		}

		public void WriteWorkTime(Port Port, CountersData.CounterTypes eType, int value)
		{
			byte[] buffer = new byte[5];

			Array.Copy(BitConverter.GetBytes(value), 0, buffer, 0, 4);
			buffer[4] = (byte)Port;
			byte commandCode = 0x00;

			if (eType == CountersData.CounterTypes.CounterType_Continuos)
				commandCode = 0xC3;     // 195
			else
				commandCode = 0xD3;     // 211

			SendMessage(buffer, commandCode, false);
		}

		public void ReadSleepTime(Port Port, CountersData.CounterTypes eType)
		{
			byte[] buffer = new byte[1];

			buffer[0] = (byte)Port;
			byte commandCode = 0x00;

			if (eType == CountersData.CounterTypes.CounterType_Continuos)
				commandCode = 0xC4;     // 196
			else
				commandCode = 0xD4;     // 212

			SendMessage(buffer, commandCode, false);
		}

		public void WriteSleepTime(Port Port, CountersData.CounterTypes eType, int value)
		{
			byte[] buffer = new byte[5];

			Array.Copy(BitConverter.GetBytes(value), 0, buffer, 0, 4);
			buffer[4] = (byte)Port;
			byte commandCode = 0x00;

			if (eType == CountersData.CounterTypes.CounterType_Continuos)
				commandCode = 0xC5;     // 197
			else
				commandCode = 0xD5;     // 213

			SendMessage(buffer, commandCode, false);
		}

		public void ReadHiberTime(Port Port, CountersData.CounterTypes eType)
		{
			byte[] buffer = new byte[1];

			buffer[0] = (byte)Port;
			byte commandCode = 0x00;

			if (eType == CountersData.CounterTypes.CounterType_Continuos)
				commandCode = 0xC6;     //198
			else
				commandCode = 0xD6;     // 214

			SendMessage(buffer, commandCode, false);
		}

		public void WriteHiberTime(Port Port, CountersData.CounterTypes eType, int value)
		{
			byte[] buffer = new byte[5];

			Array.Copy(BitConverter.GetBytes(value), 0, buffer, 0, 4);
			buffer[4] = (byte)Port;
			byte commandCode = 0x00;

			if (eType == CountersData.CounterTypes.CounterType_Continuos)
				commandCode = 0xC7;     // 199
			else
				commandCode = 0xD7;     // 215

			SendMessage(buffer, commandCode, false);
		}

		/// <summary>
		/// Uses the same continuous/other split as the other counters, with codes 0xC8 and 0xD8.
		/// </summary>
		public void ReadIdleTime(Port Port, CountersData.CounterTypes eType)
		{
			byte[] buffer = new byte[1];

			buffer[0] = (byte)Port;
			byte commandCode = 0x00;

			if (eType == CountersData.CounterTypes.CounterType_Continuos)
				commandCode = 0xC8;     // 200
			else
				commandCode = 0xD8;     // 216

			SendMessage(buffer, commandCode, false);
		}

		public void ReadSleepCycles(Port Port, CountersData.CounterTypes eType)
		{
			byte[] buffer = new byte[1];

			buffer[0] = (byte)Port;
			byte commandCode = 0x00;

			if (eType == CountersData.CounterTypes.CounterType_Continuos)
				commandCode = 0xCA;     //202
			else
				commandCode = 0xDA;     // 218

			SendMessage(buffer, commandCode, false);
		}

		public void WriteSleepCycles(Port Port, CountersData.CounterTypes eType, int value)
		{
			byte[] buffer = new byte[5];

			Array.Copy(BitConverter.GetBytes(value), 0, buffer, 0, 4);
			buffer[4] = (byte)Port;
			byte commandCode = 0x00;

			if (eType == CountersData.CounterTypes.CounterType_Continuos)
				commandCode = 0xCB;     // 203
			else
				commandCode = 0xDB;     // 219

			SendMessage(buffer, commandCode, false);
		}

		public void ReadDesoldCycles(Port Port, CountersData.CounterTypes eType)
		{
			byte[] buffer = new byte[1];

			buffer[0] = (byte)Port;
			byte commandCode = 0x00;

			if (eType == CountersData.CounterTypes.CounterType_Continuos)
				commandCode = 0xCC;     // 204
			else
				commandCode = 0xDC;     // 220

			SendMessage(buffer, commandCode, false);
		}

		public void WriteDesoldCycles(Port Port, CountersData.CounterTypes eType, int value)
		{
			byte[] buffer = new byte[5];

			Array.Copy(BitConverter.GetBytes(value), 0, buffer, 0, 4);
			buffer[4] = (byte)Port;
			byte commandCode = 0x00;

			if (eType == CountersData.CounterTypes.CounterType_Continuos)
				commandCode = 0xCD;     // 205
			else
				commandCode = 0xDD;     // 221

			SendMessage(buffer, commandCode, false);
		}

		/// <summary>
		/// Sends only the port, using 0xCE for the continuous counters and 0xDE for the other type.
		/// </summary>
		public void WriteResetCounters(Port Port, CountersData.CounterTypes eType)
		{
			byte[] buffer = new byte[1];

			buffer[0] = (byte)Port;
			byte commandCode = 0x00;

			if (eType == CountersData.CounterTypes.CounterType_Continuos)
				commandCode = 0xCE;     // 206
			else
				commandCode = 0xDE;     // 222

			SendMessage(buffer, commandCode, false);
		}

		public void ReadQSTActivate()
        {
            byte[] buffer = new byte[0];

            byte commandCode = 0x9C;        //156

            SendMessage(buffer, commandCode, false);
        }

        public void WriteQSTActivate(OnOff onOff)
        {
            byte[] buffer = new byte[1];
            // Convert.ToByte throws if the enum's value exceeds 255, instead of truncating it.
            buffer[0] = Convert.ToByte(onOff);

            byte commandCode = 0x9D;        //157

            SendMessage(buffer, commandCode, false);
        }

        public void ReadQSTStatus()
        {
            byte[] buffer = new byte[0];

            byte commandCode = 0x9E;        //158

            SendMessage(buffer, commandCode, false);
        }

        public void WriteQSTStatus(OnOff onOff)
        {
            byte[] buffer = new byte[1];
            buffer[0] = Convert.ToByte(onOff);

            byte commandCode = 0x9F;        //159

            SendMessage(buffer, commandCode, false);

        }

        public void ReadConnectStatus()
        {
            byte[] buffer = new byte[0];
            byte commandCode = 0x00;

            // The code depends on the communication object's current search mode. BroadCast uses
            // 0xE0 and 0xE1; any other mode uses 0xE9 and 0xEA. The mode must be set before the
            // call.
            if (_station_Com.Mode() == SearchMode.BroadCast)
                commandCode = 0xE0;     // 224
            else
                commandCode = 0xE9;     // 233

            SendMessage(buffer, commandCode, false);
        }

        public void WriteConnectStatus(ControlModeConnection mode)
        {
            byte[] buffer = null;
            // The payload is always two ASCII bytes: ":C" for Connect and ":M" for every other
            // mode.
            string tmp = ":";
            if (mode == ControlModeConnection.Connect)
                tmp += "C";
            else
                tmp += "M";

            buffer = Encoding.UTF8.GetBytes(tmp);
            byte commandCode = 0x00;

            if (_station_Com.Mode() == SearchMode.BroadCast)
                commandCode = 0xE1;     // 225
            else
                commandCode = 0xEA;     // 234

            SendMessage(buffer, commandCode, false);
        }

        public void ReadEthernetConfiguration()
        {
            byte[] buffer = new byte[0];
            byte commandCode = 0xE7;        //231

            SendMessage(buffer, commandCode, false);
        }

        public void WriteEthernetConfiguration(CEthernet ethernetData)
        {
            // Builds a 23-byte payload. Byte 0 is the DHCP flag. Five 4-byte addresses follow at
            // offsets 1, 5, 9, 13 and 17: IP, mask, gateway, DNS1 and DNS2. The port occupies
            // bytes 21 and 22.
            byte[] buffer = new byte[23];
            byte[] temp_IP = ethernetData.IP.GetAddressBytes();
            byte[] temp_Mask = ethernetData.Mask.GetAddressBytes();
            byte[] temp_Gateway = ethernetData.Gateway.GetAddressBytes();
            byte[] temp_DNS1 = ethernetData.DNS1.GetAddressBytes();
            byte[] temp_DNS2 = ethernetData.DNS2.GetAddressBytes();
            
            Array.Reverse(temp_IP);
            Array.Reverse(temp_Mask);
            Array.Reverse(temp_Gateway);
            Array.Reverse(temp_DNS1);
            Array.Reverse(temp_DNS2);

            buffer[0] = Convert.ToByte(ethernetData.DHCP);

            // Only four bytes of each reversed array are copied, so the layout fits IPv4
            // addresses.
            Array.Copy(temp_IP, 0, buffer, 1, 4);
            Array.Copy(temp_Mask, 0, buffer, 5, 4);
            Array.Copy(temp_Gateway, 0, buffer, 9, 4);
            Array.Copy(temp_DNS1, 0, buffer, 13, 4);
            Array.Copy(temp_DNS2, 0, buffer, 17, 4);
            // Keeps the first two bytes of the converted port. Port 8080 is sent as 0x90, 0x1F.
            Array.Copy(BitConverter.GetBytes(ethernetData.Port), 0, buffer, 21, 2);

            byte commandCode = 0xE8;        //232

            SendMessage(buffer, commandCode, false);
        }

        public void ReadRobotConfiguration()
        {
            byte[] buffer = new byte[0];
            byte commandCode = 0xF0;        //240

            SendMessage(buffer, commandCode, false);
        }

        public uint WriteRobotConfiguration(CRobotData robotData)
        {
            // Builds a 7-byte payload: speed, data-bits digit, parity letter, stop bits, protocol,
            // then two address digits.
            byte[] buffer = new byte[7];

            buffer[0] = Convert.ToByte(robotData.Speed);
            // Adding '0' turns a single-digit count into its ASCII digit, so 8 data bits becomes
            // '8' (56).
            buffer[1] = (byte)(robotData.DataBits + '0');

            // Any parity other than ODD or EVEN falls through to 'N'.
            if (robotData.Parity == CRobotData.RobotParity.ODD)
                buffer[2] = 79;		                                // "O" (ASCII CHAR)
            else if (robotData.Parity == CRobotData.RobotParity.EVEN)
                buffer[2] = 69;		                                // "E" (ASCII CHAR)
            else
                buffer[2] = 78;		                                // "N" (ASCII CHAR)

            buffer[3] = Convert.ToByte(robotData.StopBits);
            buffer[4] = Convert.ToByte(robotData.Protocol);
            // The address is written as two ASCII decimal digits, tens then units. Address 42
            // becomes '4', '2' and 7 becomes '0', '7', which covers 0 to 99.
            buffer[5] = Convert.ToByte((byte)(robotData.Address / 10) + '0');
            buffer[6] = Convert.ToByte((byte)(robotData.Address % 10) + '0');

            byte commandCode = 0xF1;        //241

            return SendMessage(buffer, commandCode, false);
        }

        public void ReadRobotStatus()
        {
            byte[] buffer = new byte[0];
            byte commandCode = 0xF2;        //242

            SendMessage(buffer, commandCode, false);
        }

        public void WriteRobotStatus(OnOff status)
        {
            byte[] buffer = new byte[1];
            // Only OnOff.On sends 'C'; every other value sends 'N'.
            if (status == OnOff.On)
                buffer[0] = (byte)'C';		// 67
            else
                buffer[0] = (byte)'N';		// 78

            byte commandCode = 0xF3;        //243

            SendMessage(buffer, commandCode, false);
        }

        internal void ReadPeripheralCount()
        {
            byte[] buffer = new byte[0];
			byte commandCode = 0xF9;		// 249

			SendMessage(buffer, commandCode, false);
		}

		public void ReadPeripheralConfiguration(int id)
        {
            // Resizing to one byte keeps the first byte of the int. On a little-endian host that
            // is the low 8 bits, so id 3 sends 3 and id 300 sends 44.
            byte[] buffer = BitConverter.GetBytes(id);
            Array.Resize(ref buffer, 1);
            byte commandCode = 0xFA;        //250

            SendMessage(buffer, commandCode, false);
        }

        public void WritePeripheralConfiguration(int id, CPeripheralData peripheralData)
        {
            // If the UTF-8 hash is under 4 bytes or the date-time text is under 14 bytes, the
            // method returns silently and nothing is sent. Longer values are cut to their first 4
            // and 14 bytes.
            if(Encoding.UTF8.GetBytes(peripheralData.Hash_MCU_UID).Length < 4 || Encoding.UTF8.GetBytes(peripheralData.DateTime).Length < 14)
            {
                return;
            }

            // Builds a 31-byte payload of mostly ASCII fields. Bytes 0-1 hold the version digits,
            // 2-5 the hash, 6-19 the date-time and 20-21 the type code. Bytes 22-23 hold the port
            // code, 24-25 the function code, 26-27 the activation code and 28-29 the delay digits.
            // Byte 30 is the id.
            byte[] buffer = new byte[31];

            // The version is sent as two decimal digits the same way as the robot address, so
            // version 5 becomes '0', '5'.
            buffer[0] = Convert.ToByte((byte)(peripheralData.Version / 10) + '0');
            buffer[1] = Convert.ToByte((byte)(peripheralData.Version % 10) + '0');
            Array.Copy(Encoding.UTF8.GetBytes(peripheralData.Hash_MCU_UID), 0, buffer, 2, 4);
            Array.Copy(Encoding.UTF8.GetBytes(peripheralData.DateTime), 0, buffer, 6, 14);

            switch (peripheralData.Type)
            {
                case CPeripheralData.PeripheralType.Foot_SW:
                    Array.Copy(Encoding.UTF8.GetBytes("FS"), 0, buffer, 20, 2);
                    break;

                case CPeripheralData.PeripheralType.Micro_SW:
                    Array.Copy(Encoding.UTF8.GetBytes("MS"), 0, buffer, 20, 2);
                    break;

                case CPeripheralData.PeripheralType.Micro_Fibre:
                    Array.Copy(Encoding.UTF8.GetBytes("MN"), 0, buffer, 20, 2);
                    break;

                case CPeripheralData.PeripheralType.C210_Adaptor:
                    Array.Copy(Encoding.UTF8.GetBytes("MV"), 0, buffer, 20, 2);
                    break;

                // Any type without its own case is sent as "PD".
                default:
                    Array.Copy(Encoding.UTF8.GetBytes("PD"), 0, buffer, 20, 2);
                    break;
            }

            // Port 0 sends "00" and ports A, B and C send "01" to "03". Any other port value sends
            // "05".
            if (peripheralData.PortAttached == 0)
            {
                Array.Copy(Encoding.UTF8.GetBytes("00"), 0, buffer, 22, 2);
            }
            else if (peripheralData.PortAttached == Station.Port.A)
            {
                Array.Copy(Encoding.UTF8.GetBytes("01"), 0, buffer, 22, 2);
            }
            else if (peripheralData.PortAttached == Station.Port.B)
            {
                Array.Copy(Encoding.UTF8.GetBytes("02"), 0, buffer, 22, 2);
            }
            else if (peripheralData.PortAttached == Station.Port.C)
            {
                Array.Copy(Encoding.UTF8.GetBytes("03"), 0, buffer, 22, 2);
            }
            else
            {
                Array.Copy(Encoding.UTF8.GetBytes("05"), 0, buffer, 22, 2);
            }

            switch (peripheralData.WorkFunction)
            {
                case CPeripheralData.PeripheralFunction.Extractor_Fan:
                    Array.Copy(Encoding.UTF8.GetBytes("EX"), 0, buffer, 24, 2);
                    break;

                case CPeripheralData.PeripheralFunction.Motion_Sensor:
                    Array.Copy(Encoding.UTF8.GetBytes("MO"), 0, buffer, 24, 2);
                    break;

                // Any function other than the two listed is sent as "SL".
                default:
                    Array.Copy(Encoding.UTF8.GetBytes("SL"), 0, buffer, 24, 2);
                    break;
            }

            // Only Pedal_Pressed sends "PL"; every other activation mode sends "PS".
            if (peripheralData.ActivationMode == CPeripheralData.PeripheralActivation.Pedal_Pressed)
            {
                Array.Copy(Encoding.UTF8.GetBytes("PL"), 0, buffer, 26, 2);
            }
            else
            {
                Array.Copy(Encoding.UTF8.GetBytes("PS"), 0, buffer, 26, 2);
            }

        // The delay uses the same two-digit ASCII form, so 15 becomes '1', '5'.
        buffer[28] = Convert.ToByte((byte)(peripheralData.DelayTime / 10) + '0');
        buffer[29] = Convert.ToByte((byte)(peripheralData.DelayTime % 10) + '0');

        // The explicit cast keeps only the low 8 bits of id in the default unchecked context.
        buffer[30] = (byte)id;

        byte commandCode = 0xFB;        //251

            SendMessage(buffer, commandCode, false);
        }

        internal void ReadPeripheralStatus(int id)
        {
            // Uses the same one-byte id encoding as ReadPeripheralConfiguration, sent under
            // command 0xFC.
            byte[] buffer = BitConverter.GetBytes(id);
            Array.Resize(ref buffer, 1);
            byte commandCode = 0xFC;        //252

            SendMessage(buffer, commandCode, false);
        }


	}
}
