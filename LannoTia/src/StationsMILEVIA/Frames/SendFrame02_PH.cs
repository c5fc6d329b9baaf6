using EvsaTix.Station;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using System;
using System.Collections.Generic;
using System.Text;
using EvsaTix.General;

namespace StationsMILEVIA.Frames
{
	/// <summary>
	/// Builds the request frames for the preheater station. Each method fills a payload and hands
	/// it with its function code to SendMessage; per-port setters put the value bytes first and the
	/// port byte last.
	/// </summary>
	internal class SendFrame02_PH : SendFrame
	{
		public SendFrame02_PH(StationData stationData, PortData[] portData, Station_Com station_Com, byte stationNumDevice) 
			: base(stationData, portData, station_Com, stationNumDevice)
		{
		}

		#region Datos de modo Bootloader
		/// <summary>
		/// Leer Device UID. Como el uint anterior.
		/// <code>
		/// B.2 – Device UID ([13]-430R-430D-330F-225)
		/// Solicitud: (30 byte, LEN = 0)
		/// Aceptada: (30 ACK, LEN = 0)
		/// </code>
		/// </summary>
		internal void ReadDeviceUID()
		{
			// An empty payload: the function code alone selects the request.
			byte[] Datos = new byte[] { };
			byte iFuncion = 30;
			this.SendMessage(Datos, iFuncion);
		}

		/// <summary>
		/// Escribir Device UID. Como el uint anterior.
		/// <code>
		/// B.4 – Escritura Device UID ([15]-430R-430D- 330F-225)
		/// Solicitud: (31 byte X…byte X, LEN= 32)
		/// Aceptada: (31 ACK, LEN = 0)
		/// </code>
		/// No modificable.
		/// </summary>
		/// <param name="Value">Array para el UID.</param>
		public void WriteDeviceUID(byte[] Value)
		{
			int len = Value.Length;
			// The payload is capped at 32 bytes. A longer array is cut, and a shorter one is sent
			// at its own length, not padded. A null array throws NullReferenceException on Length.
			if ((len) > 32) { len = 32; } //máximo 32 bytes escritura
			byte[] bytes = null;
			bytes = new byte[len];
			Array.Copy(Value, bytes, len);
			byte iFuncion = 31;
			this.SendMessage(bytes, iFuncion);
		}
		
		/// <summary>
		/// Borrar memoria flash. No aparece en las tablas pero si en el código. No modificable.
		/// </summary>
		/// <param name="firmwareName">Nombre del archivo del firmware (nombre de la estación).</param>
		public void ClearMemoryFlash(string firmwareName, byte address)
		{
			// The firmware name is sent as raw UTF-8 bytes with no terminator or length cap.
			byte[] Datos = Encoding.UTF8.GetBytes(firmwareName);
			byte iFuncion = 34;
			// The flash frames 34–37 pass the target address and ask for the bootloader header.
			// ReadDeviceUID, WriteDeviceUID and EndBootloader send neither.
			this.SendMessage(Datos, iFuncion, address, true, addBootloaderHeader: true);
		}

		/// <summary>
		/// Envía la dirección a la que se debe escribir los datos.
		/// <code>
		/// B.8 – Enviar información de la memoria flash a programar
		/// Solicitud: (35 byte X…byte X, len = 8)  
		/// Aceptada: (35 ack, len = 8)
		/// </code>
		/// </summary>
		public void AddressMemoryFlash(byte[] Datos, byte address)
		{
			// Trama. B.8 – Enviar información de la memoria flash a programar
			//Solicitud: ( 35 byte X…byte X , len=8)  
			//Aceptada: ( 35 ack , len=0 )
			byte iFuncion = 35;
			this.SendMessage(Datos, iFuncion, address, addBootloaderHeader: true);
		}

		/// <summary>
		/// Envía el paquete de datos a programar en la memoria flash (buffer): Programación del firmware por división de información de la memoria.
		/// <code>
		/// B.9 – Enviar información a programar.
		/// Solicitud: (36 byte X…byte X, len = 1024)  
		/// Aceptada: ( 36 ack , len=0)
		/// </code>
		/// </summary>
		public void DataMemoryFlash(byte[] Datos, byte address)
		{
			// B.9 – Enviar información a programar. Programación del firmware por división de información de la memoria.
			//Trama.Solicitud: ( 36 byte X…byte X , len=1024)  
			//Aceptada: ( 36 ack , len=0)
			byte iFuncion = 36;
			this.SendMessage(Datos, iFuncion, address, addBootloaderHeader: true);
		}

		/// <summary>
		/// Finaliza la programación de la memoria flash. No aparece en las tablas.
		/// </summary>
		public void EndProgramming(byte address)
		{
			// Trama. Finaliza la programación de la memoria flash. Trama de final de sesión.
			//		get: 37 xx 00 00 00 00 00 
			//		set: 37 xx 00 00 00 02 00
			//		answer: no modifica service mode
			byte[] Datos = new byte[] { };
			byte iFuncion = 37;
			this.SendMessage(Datos, iFuncion, address, addBootloaderHeader: true);
		}

		/// <summary>
		/// Fin Bootloader.No aparece en las tablas.
		/// </summary>
		public void EndBootloader() {
			// Fin Bootloader. NO.
			//Solicitud: ( 38 ack , len=0)
			byte[] Datos = new byte[] { };
			byte iFuncion = 38;
			this.SendMessage(Datos, iFuncion);
		}
		#endregion

		// LEER INFORMACIÓN DE PUERTO
		// Leer potencia de corte puerto 1 ó 2. Dos bytes.
		internal uint ReadInfoPort(Port Port) {
			// A.6.6 / A.7.8 / Leer Potencia mínima (desoldado). 
			// get: 48 <xx=puerto> 
			// answer: 48 <POT_MIN> <POT_MIN>
			// SET: no existe
			// answer: -
			byte[] Datos = new byte[] { (byte)Port };
			byte iFuncion = 48;
			return this.SendMessage(Datos, iFuncion);
		}

		// Leer modo de funcionamiento del puerto seleccionado(1: MANUAL || 4:PROFILE)
		internal void ReadWorkMode(Port Port) {
			// A.6.4 / A.7.7 / Leer modo funcionamiento puerto(manual y profile). 
			// get: 51 <xx=puerto> 
			// answer: 51 <MODE> <PORT>
			byte[] Datos = new byte[1] { (byte)Port };
			byte iFuncion = 51;
			this.SendMessage(Datos, iFuncion);
		}

		public void WriteWorkMode(Port Port, PortWorkMode_PH mode) {
			// A.6.5 / A.7.8 / Escribir modo puerto (manual y profile). 
			// SET: 52 <mode> <xx=puerto>
			// answer: no definido
			byte[] Datos = new byte[2] { (byte)mode, (byte)Port };
			byte iFuncion = 52;
			this.SendMessage(Datos, iFuncion);
		}

		/// <summary>
		/// Leer estado calentador. Frame: {53, XX(port), 0, 0, 0, 0, 0}.
		/// Data[1] //00 OFF // FF ON.
		/// </summary>
		internal void ReadHeaterStatus(Port Port) {
			// A.6.16 / A.7.13 / Leer estado calentador puerto 1 ó 2. 
			// get: 53 <xx=puerto> 
			// answer: 53 <STATUS> <PORT>
			byte[] Datos = new byte[1] { (byte)Port };
			byte iFuncion = 53;
			this.SendMessage(Datos, iFuncion);
		}

		//// Trama. NO PROGRAMAR. Fijar estado calentador puerto 1 ó 2.
		////get: 54 <onOff> <xx=puerto> <0x0><0x0><0x0>
		////answer: 54 <onOff> <PORT> <null><null><STATE><null>
		/// <summary>
		/// NO PROGRAMAR. Fijar estado calentador puerto 1 ó 2.
		/// </summary>
		public void WriteHeaterStatus(Port Port, OnOff onOff) {
			byte[] Datos = new byte[2];
			// State byte first, port second.
			Datos[0] = (byte)onOff;
			Datos[1] = (byte)Port;
			byte iFuncion = 54;
			this.SendMessage(Datos, iFuncion);
		}

		internal void ReadExternalTCMode(byte TCchannel) {
			// A.6.13 / Leer Modo TC externo / get: 57 <ch> <NULL> 
			// answer: 57 <ENABLE> <CH>
			byte[] Datos = new byte[1] { TCchannel };
			byte iFuncion = 57;
			this.SendMessage(Datos, iFuncion);
		}

		internal void WriteExternalTCMode(ToolExternalTCMode mode, byte TCchannel) {
			// A.6.14 / Escribir Modo TC externo / SET: 58 <MOD> <CH> 
			// answer: 58 ACK
			byte[] Datos = new byte[2];
			Datos[0] = (byte)mode;
			Datos[1] = TCchannel;
			byte iFuncion = 58;
			this.SendMessage(Datos, iFuncion);
		}

		/// <summary>
		/// A.6.19 / A.7.15 / Leer Temporizador inteligente (Time to Stop) puerto 1 ó 2 (usado para sleep), coge esos valores de flash. 
		/// get: 68 <xx=puerto>
		/// </summary>
		public void ReadTimeToStop(Port Port)
		{
			byte[] Datos = new byte[1] { (byte)Port };
			byte iFuncion = 68;
			this.SendMessage(Datos, iFuncion);
		}

		/// <summary>
		/// A.6.20 / A.7.16 / Escribir Temporizador inteligente (Time to Stop) puerto 1 ó 2.
		/// SET: 69 <MIN> <MIN> <MIN> <MIN> <xx=puerto>
		/// answer: no modifica service mode
		/// </summary>
		public uint WriteTimeToStop(Port Port, int value)
		{
			// All four bytes of the int are sent before the port. Value 30 goes as 1E 00 00 00 and
			// then the port on a little-endian host.
			byte[] Datos = new byte[5];
			byte[] val = BitConverter.GetBytes(value);
			Datos[0] = val[0];
			Datos[1] = val[1];
			Datos[2] = val[2];
			Datos[3] = val[3];
			Datos[4] = (byte)Port;
			byte iFuncion = 69;
			return this.SendMessage(Datos, iFuncion);
		}
		#region Funciones sobre las que no se está seguro que serán utilizadas o no (utilizadas en el principio)

		#region Funciones que se implementarán en una posible actualización

		//// Trama. No aparece en tablas. Trae la temperatura seleccionada dos bytes.
		////A.6.21-A / Fijar temperatura seleccionada puerto 1 ó 2 valor en grados 
		////Solicitud: ( 80 xx NULL ) LSB MSB << xx->puerto 
		////Respuesta: ( 80 Ack len=2 )
		/// <summary>
		/// Trama. No aparece en tablas. Trae la temperatura seleccionada dos bytes.
		/// </summary>
		public void ReadSelectTemp(byte TCchannel)
		{
			byte[] Datos = new byte[] { TCchannel }; //Como en los otros puertos del 0 a7
			byte iFuncion = 80;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. No aparece en tablas. Poner la temperatura seleccionada dos bytes.
		//A.6.21-B / Fijar temperatura seleccionada puerto 1 ó 2 valor en grados 
		//Solicitud: ( 81 LSB MSB xx) << xx->puerto 
		//Respuesta: ( 81 Ack  len=2 )
		/// <summary>
		/// Trama. No aparece en tablas. Poner la temperatura seleccionada dos bytes.
		/// </summary>
		/// <param name="TCchannel">xx</param>
		/// <param name="temperature">LSB MSB</param>
		public uint WriteSelectTemp(byte TCchannel, EvsaTix.Units.CTemperature temperature)
		{
			byte[] Datos = new byte[3];
			// Only the first two bytes of UTI's byte form are sent, LSB first on a little-endian
			// host, with the channel after them.
			byte[] val = BitConverter.GetBytes(temperature.UTI);
			Datos[0] = val[0];
			Datos[1] = val[1];
			Datos[2] = TCchannel;
			byte iFuncion = 81;
			return this.SendMessage(Datos, iFuncion);
		}

		/// <summary>
		/// Leer potencia seleccionada puerto 1 ó 2
		/// </summary>
		public void ReadSelectPower(Port Port)
		{
			byte[] Datos = new byte[1] { (byte)Port };
			byte iFuncion = 82;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. No aparece en tablas. Poner la potencia seleccionada del puerto 1 ó 2. Dos bytes
		//A.6.23 / Fijar potencia seleccionada puerto 1 ó 2 valor en watios 
		//Solicitud: ( 83 LSB MSB xx ) << xx->puerto
		//Respuesta: ( 83 Ack len=2 )
		public uint WriteSelectPower(Port Port, int value)
		{
			byte[] Datos = new byte[3];
			// Only the low two bytes of value are sent, so the usable range is 0–65535. 1500 goes
			// as DC 05, while 70000 would arrive as 4464.
			byte[] val = BitConverter.GetBytes(value);
			Datos[0] = val[0];
			Datos[1] = val[1];
			Datos[2] = (byte)Port;
			byte iFuncion = 83;
			return this.SendMessage(Datos, iFuncion);
		}

		/// <summary>
		/// Leer Estado de canal TC externo (¿para saber si esta conectado?).
		/// {88, XX(channel), none, none, none, none, none}.
		/// </summary>
		public uint ReadTCChannelWarning(byte TCchannel) //Tiene algo que ver con: 6.18 / A.7.14 / Leer estado de los puertos 1,2 (que aparezcan en el menu inicio)
		{
			// A.6.15-B / Leer Estado de canal TC externo 8 /CH/
			// get: 88 <XX=0-7>
			// answer: 88 <IS_CONECTED>
			byte[] Datos = new byte[1] { TCchannel };
			byte iFuncion = 88;
			return this.SendMessage(Datos, iFuncion);
		}
		#endregion

		// Leer Estado zonas activadas en los puertos, devuelve las zonas ON en un uint.
		//DATOS: {91, XX(port), 0, 0, 0, 0, 0}.
		//Zones: IJTHNKDCA (In board heater) IRHD
		public void ReadActiveZones(Port Port) {
			// A.6.15 / Leer Zonas activas puerto 1 ó 2 Devuelve el número de zonas activadas (11 zonas posibles en PSE III) 
			// get: 91 <xx=puerto> 
			// answer: 91 <zonas0-7> <zonas 8-11> <xx=puerto> (Ejemplo B1Hex => 1011 ) (por ejemplo 03 00 00 = 3 zonas, 30 00 00 = 2 zonas...)
			byte[] Datos = new byte[] { (byte)Port };
			byte iFuncion = 91;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. Vuelve a iniciar las zonas activas.Envía Un Array de los valores en uint.
		//Array: < 0 = < 0 0 0 0 0 0 0 0 > valor en binario del uint
		//xx->puerto
		//Solicitud: (91 xx Array0 >>> Array3)
		//Aceptada: (91 ack len=4)

		/// <summary>
		/// Trama. Vuelve a iniciar las zonas activas.Envía Un Array de los valores en uint.
		/// </summary>
		/// <param name="Port">xx</param>
		/// <param name="zone">Array: < 0 = < 0 0 0 0 0 0 0 0 > valor en binario del uint</param>
		public uint WriteActiveZones(Port Port, Zone_PH zone) {
			byte[] Datos = new byte[2];
			// The cast keeps only the low 8 bits of the zone value. This frame uses code 92, one
			// above the read.
			Datos[0] = (byte)zone;
			Datos[1] = (byte)Port;
			byte iFuncion = 92;
			return this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.22-B / Leer escalado temperatura externa.
		//Solicitud: ( 95 ch NULL )
		//Aceptada: ( 95 ch len=0 ) 
		//ESA trama no existe -> Escalado de temperatura externa: valor de A+Bx+Cx2+Dx3+Ex4 devuelve> 0.

		/// <summary>
		/// Trama. A.6.22-B / Leer escalado temperatura externa.
		/// </summary>
		public uint ReadExternalAirTemp(byte TCchannel)
		{
			byte[] Datos = new byte[1] { TCchannel };
			byte iFuncion = 95;
			return this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.24 / Leer modo remoto / Desde el panel no existe
		//Solicitud: ( 96 NULL )
		//Aceptada: ( 96 ON/OFF NULL )
		/// <summary>
		/// Trama. A.6.24 / Leer modo remoto / Desde el panel no existe
		/// </summary>
		public void ReadRemoteMode() {
			byte[] Datos = new byte[0];
			byte iFuncion = 96;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.25 / Fijar modo remoto / Desde el panel no existe
		//Solicitud: ( 97 ON/OFF NULL )
		//Aceptada: ( 97 ON/OFF NULL )
		/// <summary>
		/// Trama. A.6.25 / Fijar modo remoto / Desde el panel no existe
		/// </summary>
		public void WriteRemoteMode(OnOff _OnOff) {
			// Convert.ToByte sends the enum's numeric value and throws OverflowException above
			// 255.
			byte[] Datos = new byte[1] { System.Convert.ToByte(_OnOff) };
			byte iFuncion = 97;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.27 / Leer estado continuo modo
		// Solicitud: (128 NULL)
		// Aceptada: (128 ON/OFF port-ON/OFF,speed,0,0,0), aunque aparezca el plus nunca viene.
		public void ReadContiMode() {
			// Solicitud: (128 NULL)
			// Aceptada: (128 ON/OFF port-ON/OFF,speed,0,0,0), aunque aparezca el plus nunca viene.
			byte[] Datos = new byte[0];
			byte iFuncion = 128;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.26b / A.7.21 / Fijar estado continuo
		//	Solicitud: (129, port(00-11), speed(0-1))
		//	Aceptada: (129 port, status)
		//  Por favor para Robot no usar, que consumiria mucho tiempo en verificar la temperatura que habia.
		/// <summary>
		/// Trama. A.6.26b / A.7.21 / Fijar estado continuo
		/// </summary>
		/// <param name="startContModePorts">port(00-11)</param>
		/// <param name="startContModeSpeed">speed(0-1)</param>
		public void WriteContiMode(byte startContModePorts, CContinuousModeStatus.SpeedContinuousMode startContModeSpeed) {
			// Solicitud: (129, port(00-11), speed(0-1))
			// Aceptada: (129 port, status)
			byte[] Datos = new byte[2]{
				System.Convert.ToByte(startContModeSpeed),
				startContModePorts
			};
			// The speed byte goes first and the port byte second, the reverse of the parameter
			// order. Convert.ToByte throws OverflowException if the speed's numeric value exceeds
			// 255.
			byte iFuncion = 129;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.27 / A.7.23 / Leer Profile
		//	Solicitud: (144)
		//	Aceptada: (144, len=0..64)
		public void ReadProfile() {
			byte[] Datos = new byte[0];
			byte iFuncion = 144;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.28 / A.7.24 / Fijar Profile
		//	Solicitud: (145, len=1+ num points*4) 
		//  datos[0] =Número de puntos, Points: [TIMEslo TIMEmsb PWRlsb PWRmsb] corrección maximo 64 puntos segun el manual aunque parece que solo acepta 14 puntos como Máximo.
		//	Aceptada: (145, ack)
		public void WriteProfile(List<CProfileDataPoint_PH> points) {
			// The payload is a count byte plus 4 bytes per point, so 2 points give 9 bytes. More
			// than 255 points makes Convert.ToByte throw OverflowException. An empty list sends
			// just a zero count.
			byte[] Datos = new byte[points.Count * 4 + 1];
			Datos[0] = System.Convert.ToByte(points.Count);
			for (int i = 0; i < points.Count; i++) {
				// Time goes at offset 1+4i and value at 3+4i. Only the first two bytes of each
				// GetBytes result are kept, which on a little-endian host are the low 16 bits, LSB
				// first. Time 300 goes as 2C 01, and anything above 65535 loses its high bits.
				System.Array.Copy(BitConverter.GetBytes(points[i].time), 0, Datos, (i * 4) + 1, 2);
				System.Array.Copy(BitConverter.GetBytes(points[i].value), 0, Datos, i * 4 + 3, 2);
			}
			byte iFuncion = 145;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.29 / A.7.25 / Leer Profile settings (Duración y relación consignas...)
		//	Solicitud: (146) 
		//	Aceptada: (146)
		public void ReadProfileSettings() {
			byte[] Datos = new byte[0];
			byte iFuncion = 146;
			SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.30 / A.7.26 / Fijar Profile settings
		//	Solicitud: (147, Points, consigna en U.I, TC channel (0-7))
		//	Aceptada: (147,0,0,0)
		public void WriteProfileSettings(byte points, Consignment consignment, byte TCchannel) {
			byte[] Datos = new byte[3];
			Datos[0] = points;
			Datos[1] = (byte)consignment;
			Datos[2] = TCchannel;
			byte iFuncion = 147;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.31 / A.7.27 / Leer Profile teach
		//	Solicitud: (148)
		//	Aceptada: (148)
		public void ReadProfileTeach() {
			byte[] Datos = new byte[0];
			byte iFuncion = 148;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.32 / A.7.28 / Fijar Profile teach
		//	Solicitud: (149, Interval lsb, Interval msb, Sensor Count lsb, Sensor Count msb, Sensor Values lsb, Sensor Values lsb,…)
		//	Aceptada: (149, 0,0,0)
		public void WriteProfileTeach(List<CProfileDataPoint_PH> points, int aux_interval) {
			// Trama. A.6.32 / A.7.28 / Fijar Profile teach
			//Solicitud: (149, Interval lsb, Interval msb, Sensor Count lsb, Sensor Count msb, Sensor Values lsb, Sensor Values lsb,…)
			//Aceptada: (149, 0,0,0)
			byte[] Datos = new byte[points.Count * 2 + 4];
			byte[] val = new byte[2];
			val = BitConverter.GetBytes(aux_interval);
			Datos[0] = val[0];
			Datos[1] = val[1];
			// The count is split by shifts, LSB at [2] and MSB at [3], so it does not depend on
			// host byte order. The interval and values come from BitConverter and do. For example,
			// 3 points give 03 00.
			Datos[3] = (byte)(points.Count >> 8); 
			Datos[2] = (byte)points.Count;

			for (int i = 0; i < points.Count; i++)
			{
				// Only each point's value is sent; its time is not part of this frame.
				Array.Copy(BitConverter.GetBytes(points[i].value), 0, Datos, i * 2 + 4, 2);
			}
			byte iFuncion = 149;
			this.SendMessage(Datos, iFuncion);
		}
		
		// Trama. A.6.38 / Leer Datos máximos y mínimos permitidos por el usuario en software de control. 
		//	Solicitud: ( 162 )
		//	Aceptada: ( 162 Mlsb M msb ml lsb ml msb) M=Máximo, m=mínimo
		public void ReadMaxMinPower() {
			byte[] Datos = new byte[0]; //no se envían datos
			byte iFuncion = 162;//162
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.39 / Escribir Datos máximos y mínimos permitidos por el usuario en software de control. 
		//	Solicitud: ( 163 Mlsb M msb ml lsb ml msb) M=Máximo, m=mínimo
		//	Aceptada: ( 163 Mlsb M msb ml lsb ml msb )
		public uint WriteMaxMinPower(int maximumPower, int minimumPower) {
			byte[] Datos = new byte[4];
			// Maximum fills [0..1] and minimum [2..3], each as its low 16 bits; larger values lose
			// their high bits.
			byte[] val = BitConverter.GetBytes(maximumPower);
			Datos[0] = val[0];
			Datos[1] = val[1];
			val = BitConverter.GetBytes(minimumPower);
			Datos[2] = val[0];
			Datos[3] = val[1];
			byte iFuncion = 163;
			// These limit writes pass verifyAnswer as false, unlike the other setters in this
			// class.
			return this.SendMessage(Datos, iFuncion, verifyAnswer: false);
		}

		// Trama. A.6.38 / Leer Datos máximos y mínimos permitidos por el usuario en software de control. 
		//	Solicitud: ( 166 )
		//	Aceptada: ( 166 Mlsb M msb ml lsb ml msb) M=Máximo, m=mínimo
		public void ReadMaxMinTemp() {
			byte[] Datos = new byte[0];
			byte iFuncion = 166;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.39 / Escribir Datos máximos y mínimos permitidos por el usuario en software de control. 
		//	Solicitud: ( 167 Mlsb M msb ml lsb ml msb) M=Máximo, m=mínimo
		//	Aceptada: ( 167 Mlsb M msb ml lsb ml msb )
		public uint WriteMaxMinTemp(EvsaTix.Units.CTemperature maximumTemp, EvsaTix.Units.CTemperature minimumTemp) {
			byte[] Datos = new byte[4];
			// Same layout as the power limits: maximum in [0..1], minimum in [2..3], two bytes of
			// each UTI.
			byte[] val = BitConverter.GetBytes(maximumTemp.UTI);
			Datos[0] = val[0];
			Datos[1] = val[1];
			val = BitConverter.GetBytes(minimumTemp.UTI);
			Datos[2] = val[0];
			Datos[3] = val[1];
			byte iFuncion = 167;
			return this.SendMessage(Datos, iFuncion, verifyAnswer: false);
		}

		// Trama. A.6.40 / Leer uso de PIN
		public void ReadPINEnabled() {
			byte[] Datos = new byte[0];
			byte iFuncion = 168;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.41 / Activar o desactivar PIN
		public void WritePINEnabled(OnOff _onoff) {
			byte[] Datos = new byte[] { Convert.ToByte(_onoff) };
			byte iFuncion = 169;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.42 / Leer PIN (El Read y el get estan al revés)
		public void ReadDevicePIN() {
			byte[] Datos = new byte[0];
			byte iFuncion = 172;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.43 / Escribir PIN
		public uint WriteDevicePIN(string newPIN) {
			byte[] Datos = null;
			Datos = Encoding.UTF8.GetBytes(newPIN);
			// The PIN is always sent as exactly 4 bytes. A shorter string is padded with zero
			// bytes, so "12" goes as '1','2',0,0, and a longer one is cut. A character taking
			// several UTF-8 bytes can be split. A null PIN makes GetBytes throw
			// ArgumentNullException.
			Array.Resize(ref Datos, 4);
			byte iFuncion = 173;
			return this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.46 / Leer código de error puesto por el software de control.
		internal void ReadStationError() {
			byte[] Datos = new byte[0];
			byte iFuncion = 174;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.47 / Resetea toda la estación a los valores de fábrica.
		public void ReadResetParam() {
			byte[] Datos = new byte[0];
			byte iFuncion = 176;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.48 / Leer nombre de la estación
		public void ReadDeviceName() {
			byte[] Datos = new byte[0];
			byte iFuncion = 177;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.49 / Escribir nombre de la estación
		public void WriteDeviceName(string stationName) {
			// The name goes as raw UTF-8 bytes of any length with no terminator; a null name
			// throws ArgumentNullException.
			byte[] Datos = Encoding.UTF8.GetBytes(stationName);
			byte iFuncion = 178;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.50 / Leer estado del beeper.
		public void ReadBeep() {
			byte[] Datos = new byte[0];
			byte iFuncion = 179;
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. A.6.51 / Fijar estado del beeper.
		public void WriteBeep(OnOff beep) {
			byte[] Datos = new byte[1] { Convert.ToByte(beep) };
			byte iFuncion = 180;
			this.SendMessage(Datos, iFuncion);
		}

		public void ReadPlugTime(Port Port, CountersData.CounterTypes eType) {
			byte[] Datos = new byte[1] { (byte)Port };
			byte iFuncion = 0;
			// CounterType0 selects the code in the 192–200 group. Every other counter type selects
			// the code 16 higher (208–216). The same pairing holds for plug time, work time and
			// work cycles.
			if (eType == CountersData.CounterTypes.CounterType0) {
				// CONTADORES. Leer Tiempo de enchufado de la estación.
				iFuncion = 192;
			}
			else {
				// CONTADORES. Leer Tiempo de enchufado de la estación.
				iFuncion = 208;
			}
			this.SendMessage(Datos, iFuncion);
		}

		public void WritePlugTime(Port Port, CountersData.CounterTypes eType, int value) {

			// Four bytes of the counter in host byte order, then the port at [4], 5 bytes in all.
			byte[] Datos = new byte[5];
			Array.Copy(BitConverter.GetBytes(value), 0, Datos, 0, 4);
			Datos[4] = (byte)Port;

			byte iFuncion = 0;
			if (eType == CountersData.CounterTypes.CounterType0) {
				// CONTADORES. Escribir Tiempo de enchufado de la estación.
				iFuncion = 193;
			}
			else {
				// CONTADORES. Escribir Tiempo de enchufado de la estación.
				iFuncion = 209;
			}
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. CONTADORES. Leer Tiempo de trabajo de la estación.
		/// <summary>
		/// CONTADORES. Leer Tiempo de trabajo de la estación en modo manual o profile.
		/// </summary>
		public void ReadWorkTime(Port Port, CountersData.CounterTypes eType) {

			byte[] Datos = new byte[1] { (byte)Port };

			byte iFuncion = 0;
			if (eType == CountersData.CounterTypes.CounterType0) {
				// CONTADORES. Leer Tiempo de trabajo de la estación.
				iFuncion = 194;
			}
			else {
				// CONTADORES. Leer Tiempo de trabajo de la estación.
				iFuncion = 210;
			}

			this.SendMessage(Datos, iFuncion);
		}
		// CONTADORES. Escribir Tiempo de trabajo de la estación 
		public void WriteWorkTime(Port Port, CountersData.CounterTypes eType, int manualPower, int manualTemp, int modeProfile) {
			// 13 bytes: three 4-byte counters (manual power, manual temperature, profile mode) in
			// host byte order, then the port in the last byte.
			byte[] Datos = new byte[13];
			Array.Copy(BitConverter.GetBytes(manualPower), 0, Datos, 0, 4);
			Array.Copy(BitConverter.GetBytes(manualTemp), 0, Datos, 4, 4);
			Array.Copy(BitConverter.GetBytes(modeProfile), 0, Datos, 8, 4);
			Datos[12] = (byte)Port;

			byte iFuncion = 0;
			if (eType == CountersData.CounterTypes.CounterType0) {
				// CONTADORES. Escribir Tiempo de trabajo de la estación.
				iFuncion = 195;

			}
			else {
				// CONTADORES. Escribir Tiempo de trabajo de la estación.
				iFuncion = 211;
			}

			this.SendMessage(Datos, iFuncion);
		}
		// CONTADORES. Leer Numero de ciclos de trabajo de la estación
		public void ReadWorkCycles(Port Port, CountersData.CounterTypes eType) {
			byte[] Datos = new byte[1] { (byte)Port };

			byte iFuncion = 0;

			if (eType == CountersData.CounterTypes.CounterType0) {
				// CONTADORES. Leer Numero de ciclos de trabajo de la estación.
				iFuncion = 199;
			}
			else {
				// CONTADORES. Leer Numero de ciclos de trabajo de la estación.
				iFuncion = 215;
			}
			this.SendMessage(Datos, iFuncion);
		}

		// Trama. Z.4.3.-. CONTADORES. Escribir Numero de ciclos de trabajo de la estación 
		public void WriteWorkCycles(Port Port, CountersData.CounterTypes eType, int manualPower, int manualTemp, int modeProfile) {
			// Same 13-byte layout as the work time write: three 4-byte counters, then the port.
			byte[] Datos = new byte[13];
			Array.Copy(BitConverter.GetBytes(manualPower), 0, Datos, 0, 4);
			Array.Copy(BitConverter.GetBytes(manualTemp), 0, Datos, 4, 4);
			Array.Copy(BitConverter.GetBytes(modeProfile), 0, Datos, 8, 4);
			Datos[12] = (byte)Port;

			byte iFuncion = 0;
			if (eType == CountersData.CounterTypes.CounterType0) {
				iFuncion = 200;
			}
			else {
				iFuncion = 216;
			}

			this.SendMessage(Datos, iFuncion);
		}


		//Z.4.4.-. FUNCIONES DE CONTROL EXTERNO. Leer Estado de conexión
		public void ReadConnectStatus() {
			byte[] Datos = new byte[0];

			// FUNCIONES DE CONTROL EXTERNO. Leer Estado de conexión
			byte iFuncion = 0;
			iFuncion = 224;

			this.SendMessage(Datos, iFuncion);
		}

		/// <summary>
		/// FUNCIONES DE CONTROL EXTERNO. Escribir Estado de conexión (TRAMA CON RETURN)
		/// </summary>
		public void WriteConnectStatus(ControlModeConnection mode, string sMachineName = "") {
			byte[] Datos = null;
			string stemp = "";

			// An empty name falls back to Environment.MachineName. A null name does not equal "",
			// so it concatenates as empty and the text starts with ":".
			if (sMachineName == "")
				sMachineName = Environment.MachineName;

			stemp = sMachineName + ":";

			// The payload is the text "name:C" for Connected_Control and "name:M" for every other
			// mode, e.g. "BENCH:C".
			if (mode == ControlModeConnection.Connected_Control)
				stemp += "C"; //Modo de control
			else
				stemp += "M"; //Modo manual

			Datos = Encoding.UTF8.GetBytes(stemp);

			// FUNCIONES DE CONTROL EXTERNO. Escribir Estado de conexión (TRAMA CON RETURN)
			byte iFuncion = 0;
			iFuncion = 225;

			this.SendMessage(Datos, iFuncion);
		}

		public void ReadRobotConfiguration() {
			byte[] Datos = new byte[0];

			// FUNCIONES DE ROBOT. Leer configuración del robot
			byte iFuncion = 0;
			iFuncion = 240;

			this.SendMessage(Datos, iFuncion);
		}

		/// <summary>
		/// FUNCIONES DE ROBOT. Escribir configuración del robot. Datos del Robot {speed, bits, paridad, stop bits, protocol, address (2 bytes)}.
		/// </summary>
		public uint WriteRobotConfiguration(CRobotData robotData) {
			// The payload is always 7 bytes: speed, data bits, parity, stop bits, protocol,
			// address tens, address units.
			byte[] Datos = new byte[7];

			Datos[0] = Convert.ToByte(robotData.Speed);
			// DataBits also goes as one ASCII digit character, so 8 becomes 56; only 0–9 produce a
			// digit.
			Datos[1] = (byte)(robotData.DataBits + 48);
			// Any parity other than the two named values falls through to the last branch.
			if (robotData.Parity == CRobotData.RobotParity.Even)
				Datos[2] = (byte)(69);
			else if (robotData.Parity == CRobotData.RobotParity.Odd)
				Datos[2] = (byte)(79);
			else
				Datos[2] = (byte)(78);
			Datos[3] = Convert.ToByte(robotData.StopBits);
			Datos[4] = Convert.ToByte(robotData.Protocol);
			// Address goes as two ASCII digit characters, tens then units, by adding 48, the code
			// of '0'. Address 42 gives 52 and 50, the text "42", and 7 gives "07". Only 0–99 yield
			// two digits; 100 or more puts a non-digit in Datos[5], and past byte range
			// Convert.ToByte throws OverflowException.
			Datos[5] = Convert.ToByte((robotData.Address / 10) + 48);
			Datos[6] = Convert.ToByte((robotData.Address % 10) + 48);

			// FUNCIONES DE ROBOT. Escribir configuración del robot
			byte iFuncion = 0;
			iFuncion = 241;

			return this.SendMessage(Datos, iFuncion);
		}

		public void ReadRobotStatus() {
			byte[] Datos = new byte[0];

			// FUNCIONES DE ROBOT. Leer estado del ROBOT
			byte iFuncion = 0;
			iFuncion = 242;

			this.SendMessage(Datos, iFuncion);
		}

		public void WriteRobotStatus(OnOff status) {
			byte[] Datos = new byte[1];

			if (status == OnOff.ON)
				Datos[0] = (byte)(67);
			else
				Datos[0] = (byte)(78);

			// FUNCIONES DE ROBOT. Escribir estado del ROBOT
			byte iFuncion = 0;
			iFuncion = 243;

			this.SendMessage(Datos, iFuncion);
		}
		#endregion
	}
}
