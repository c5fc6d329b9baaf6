/*
 * Translates PH-station commands into byte payloads and hands each one, with its command code and
 * a priority, to the SendMessage inherited from SendFrame. Read requests carry either an empty
 * payload or a single port or thermocouple channel byte. Write requests place the value bytes
 * first and the port or channel byte last. Multi-byte numbers come from BitConverter, so their
 * order follows the machine's byte order, and many are cut to their first two bytes. The class
 * keeps no state of its own; every payload is built fresh per call, and the flash commands use a
 * SendMessage overload that also takes an address.
 */
using System;
using LannoTia.Stations.Domain.Ports;
using LannoTia.Stations.Domain.Station;
using LannoTia.Stations.Domain.Frames;
using LannoTia.Modules.CommunicationMILEVIA.StationCommunication;
using LannoTia.Stations.Domain.Profiles;
using System.Collections.Generic;
using LannoTia.Stations.Domain.ContinuousMode;
using LannoTia.Shared.App.Domain;

namespace LannoTia.Stations.Application.Frames.Send
{
  class SendFrame02_PH : SendFrame
  {
    /// <summary>
    /// Passes every argument to the base constructor unchanged and adds no setup of its own.
    /// </summary>
    public SendFrame02_PH (StationData stationData, PortData[] portData, StationCom station_Com, byte stationNumDevice) :
      base (stationData, portData, station_Com, stationNumDevice)
    {
    }

    #region Common methods
    #region UID
    /// <summary>
    /// The payload is empty, so only the command code tells the station what is asked.
    /// </summary>
    internal void ReadDeviceUID (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] leerDatos = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_UID_DEVICE;
      SendMessage (leerDatos, cmdCode, false, true, priority);
    }

    /// <summary>
    /// At most 32 bytes of Value are sent. For example, a 40-byte value keeps its first 32 bytes
    /// and a 10-byte value is sent whole. A null Value fails at Value.Length before anything is
    /// sent.
    /// </summary>
    public void WriteDeviceUID (byte[] Value, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      var Size = Value.Length;
      if (Size > 32) Size = 32;
      var Datos = new byte[Size];
      Array.Copy (Value, Datos, Size);
      byte cmdCode = (byte)ECommandCode.WRITE_UID_DEVICE;
      SendMessage (Datos, cmdCode, false, true, priority);
    }
    #endregion

    #region Memory flash
    /// <summary>
    /// The firmware name goes as raw UTF-8 bytes, with no length prefix or terminator. This is the
    /// only flash call that passes true as the first flag after the address; the other addressed
    /// flash calls pass false.
    /// </summary>
    public void ClearMemoryFlash (string firmwareName, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      {
        // Encoding.UTF8.GetBytes throws ArgumentNullException on a null name, so nothing is sent
        // in that case.
        var Datos = System.Text.Encoding.UTF8.GetBytes (firmwareName);
        byte cmdCode = (byte)ECommandCode.CLEAR_MEMORY_FLASH;
        SendMessage (Datos, cmdCode, address, true, true, priority);
      }
    }
    /// <summary>
    /// The caller's array goes to SendMessage as given, with no copy or size check here.
    /// </summary>
    public void AddressMemoryFlash (byte[] Datos, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      {
        byte cmdCode = (byte)ECommandCode.SEND_ADDRESS_MEMORY_FLASH;
        SendMessage (Datos, cmdCode, address, false, true, priority);
      }
    }
    /// <summary>
    /// As with the address frame, Datos passes straight through, so its length and contents are
    /// entirely the caller's responsibility.
    /// </summary>
    public void DataMemoryFlash (byte[] Datos, byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      {
        byte cmdCode = (byte)ECommandCode.SEND_DATA_MEMORY_FLASH;
        SendMessage (Datos, cmdCode, address, false, true, priority);
      }
    }
    /// <summary>
    /// Sends an empty payload to the given address, using the same flag pair as the address and
    /// data frames.
    /// </summary>
    public void EndProgramming (byte address, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      {
        var Datos = new byte[0];
        byte cmdCode = (byte)ECommandCode.END_PROGRAMMING;
        SendMessage (Datos, cmdCode, address, false, true, priority);
      }
    }
    /// <summary>
    /// Unlike the other flash commands, this one uses the overload without an address.
    /// </summary>
    public void EndBootloader (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      {
        var Datos = new byte[0];
        byte cmdCode = (byte)ECommandCode.END_BOOTLOADER;
        SendMessage (Datos, cmdCode, false, true, priority);
      }
    }
    #endregion
    #endregion

    #region Particular Methods PH-Station
    #region PH Port Info
    /// <summary>
    /// Sends only the port byte and returns whatever uint SendMessage yields.
    /// </summary>
    internal uint ReadInfoPort (Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[1];
      infoPort[0] = (byte)Port;
      byte cmdCode = (byte)ECommandCode.READ_PORT_INFO_PH;
      return SendMessage (infoPort, cmdCode, false, true, priority);
    }
    #endregion
    #region Work mode
    internal void ReadWorkMode (Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[1];
      infoPort[0] = (byte)Port;
      byte cmdCode = (byte)ECommandCode.READ_WORK_MODE_PH;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }

    /// <summary>
    /// The mode byte comes before the port byte. The read request, by contrast, carries the port as
    /// its only byte.
    /// </summary>
    public void WriteWorkMode (Port Port, PortWorkMode_PH mode, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[2];
      infoPort[0] = (byte)mode;
      infoPort[1] = (byte)Port;
      byte cmdCode = (byte)ECommandCode.WRITE_WORK_MODE_PH;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }
    #endregion

    #region Heater Status
    internal void ReadHeaterStatus (Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[1];
      infoPort[0] = (byte)Port;
      byte cmdCode = (byte)ECommandCode.READ_HEATER_STATUS_PH;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }

    /// <summary>
    /// Keeps the value-then-port layout used by WriteWorkMode, here with the on/off enum cast to
    /// one byte.
    /// </summary>
    public void WriteHeaterStatus (Port Port, OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[2];
      infoPort[0] = (byte)onOff;
      infoPort[1] = (byte)Port;
      byte cmdCode = (byte)ECommandCode.WRITE_HEATER_STATUS_PH;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }
    #endregion

    #region ExternalTC Mode
    /// <summary>
    /// The channel byte is sent exactly as given; no range check is made here.
    /// </summary>
    internal void ReadExternalTCMode (byte TCchannel, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[1];
      data[0] = TCchannel;
      byte cmdCode = (byte)ECommandCode.READ_EXTERNALTC_MODE;
      SendMessage (data, cmdCode, false, true, priority);
    }

    /// <summary>
    /// Two bytes: the mode cast to a byte, then the thermocouple channel.
    /// </summary>
    internal void WriteExternalTCMode (ToolExternalTCMode mode, byte TCchannel, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[2];
      infoPort[0] = (byte)mode;
      infoPort[1] = TCchannel;
      byte cmdCode = (byte)ECommandCode.WRITE_EXTERNALTC_MODE;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }
    #endregion

    #region Time to stop
    public void ReadTimeToStop (Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[1];
      infoPort[0] = (byte)Port;
      byte cmdCode = (byte)ECommandCode.READ_TIME_TO_STOP;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }

    /// <summary>
    /// All four bytes of the int are sent, followed by the port. For example, 300 becomes 2C 01 00
    /// 00 on a little-endian machine, then the port byte.
    /// </summary>
    public uint WriteTimeToStop (Port Port, int value, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      var infoPort = new byte[5];
      var x = BitConverter.GetBytes (value);
      infoPort[0] = x[0];
      infoPort[1] = x[1];
      infoPort[2] = x[2];
      infoPort[3] = x[3];
      infoPort[4] = (byte)Port;
      byte cmdCode = (byte)ECommandCode.WRITE_TIME_TO_STOP_PH;
      return SendMessage (infoPort, cmdCode, false, true, priority);
    }
    #endregion

    #region Selected Temperature
    public void ReadSelectTemp (byte TCchannel, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[1];
      data[0] = TCchannel;
      byte cmdCode = (byte)ECommandCode.READ_SELECT_TEMP_PH;
      SendMessage (data, cmdCode, false, true, priority);
    }

    /// <summary>
    /// Only the first two bytes of BitConverter's output for UTI are kept, followed by the channel,
    /// giving a 3-byte frame.
    /// </summary>
    public uint WriteSelectTemp (byte TCchannel, CTemperature temperature, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      var infoPort = new byte[3];
      var x = BitConverter.GetBytes (temperature.UTI);
      infoPort[0] = x[0];
      infoPort[1] = x[1];
      infoPort[2] = TCchannel;
      byte cmdCode = (byte)ECommandCode.WRITE_SELECT_TEMP_PH;
      return SendMessage (infoPort, cmdCode, false, true, priority);
    }
    #endregion

    #region Selected Power
    public void ReadSelectPower (Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[1];
      infoPort[0] = (byte)Port;
      byte cmdCode = (byte)ECommandCode.READ_SELECT_POWER_PH;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }

    /// <summary>
    /// Only the first two bytes of the int are kept. On a little-endian machine, 70000 (0x11170) is
    /// sent as 70 11 and the high 01 is lost; 500 is sent as F4 01.
    /// </summary>
    public uint WriteSelectPower (Port Port, int value, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      var infoPort = new byte[3];
      var x = BitConverter.GetBytes (value);
      infoPort[0] = x[0];
      infoPort[1] = x[1];
      infoPort[2] = (byte)Port;
      byte cmdCode = (byte)ECommandCode.WRITE_SELECT_POWER_PH;
      return SendMessage (infoPort, cmdCode, false, true, priority);
    }
    #endregion

    #region Temperature Warning
    /// <summary>
    /// One channel byte in, and SendMessage's uint is returned to the caller.
    /// </summary>
    public uint ReadTCChannelWarning (byte TCchannel, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[1];
      data[0] = TCchannel;
      byte cmdCode = (byte)ECommandCode.READ_TEMP_WARNING_PH;
      return SendMessage (data, cmdCode, false, true, priority);
    }
    #endregion

    #region Active zones
    public void ReadActiveZones (Port Port, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[1];
      infoPort[0] = (byte)Port;
      byte cmdCode = (byte)ECommandCode.READ_ACTIVE_ZONE;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }

    /// <summary>
    /// The zone enum is cast to a byte and placed before the port, matching the other
    /// value-then-port writes.
    /// </summary>
    public uint WriteActiveZones (Port Port, Zone_PH zone, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[2];
      infoPort[0] = (byte)zone;
      infoPort[1] = (byte)Port;
      byte cmdCode = (byte)ECommandCode.WRITE_ACTIVE_ZONE_PH;
      return SendMessage (infoPort, cmdCode, false, true, priority);
    }
    #endregion

    #region External air temp Technical parameters
    /// <summary>
    /// Same one-byte channel request as ReadTCChannelWarning, and the result of SendMessage is
    /// returned.
    /// </summary>
    public uint ReadExternalAirTemp (byte TCchannel, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[1];
      data[0] = TCchannel;
      byte cmdCode = (byte)ECommandCode.READ_EXT_AIR_TEMP_PH;
      return SendMessage (data, cmdCode, false, true, priority);
    }
    #endregion

    #region Remote Mode
    public void ReadRemoteMode (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_REMOTE_MODE;
      SendMessage (data, cmdCode, false, true, priority);
    }

    /// <summary>
    /// Convert.ToByte on the enum throws OverflowException if its underlying value does not fit in
    /// a byte.
    /// </summary>
    public void WriteRemoteMode (OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      var infoPort = new byte[1];
      infoPort[0] = Convert.ToByte (onOff);
      byte cmdCode = (byte)ECommandCode.WRITE_REMOTE_MODE;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }
    #endregion

    #region Continuous Mode
    #region Port Continuous mode
    public void ReadContiMode (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_CONT_MODE;
      SendMessage (data, cmdCode, false, true, priority);
    }

    /// <summary>
    /// The speed byte comes first and the ports byte second. The ports byte is sent exactly as the
    /// caller built it.
    /// </summary>
    public void WriteContiMode (byte startContModePorts, CContinuousModeStatus.SpeedContinuousMode startContModeSpeed, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[2];
      data[0] = Convert.ToByte (startContModeSpeed);
      data[1] = startContModePorts;
      byte cmdCode = (byte)ECommandCode.WRITE_CONT_MODE;
      SendMessage (data, cmdCode, false, true, priority);
    }
    #endregion
    #endregion

    #region Temperature/Power  Profile
    #region Temperature/Power Profile Points
    public void ReadProfile (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_PROFILE;
      SendMessage (data, cmdCode, false, true, priority);
    }

    /// <summary>
    /// The layout is a count byte followed by 4 bytes per point: two bytes of time, then two bytes
    /// of value. For example, two points give 9 bytes: [2, t0, t0, v0, v0, t1, t1, v1, v1]. An
    /// empty list sends just [0], and more than 255 points makes Convert.ToByte throw before
    /// anything is sent.
    /// </summary>
    public void WriteProfile (List<CProfileDataPoint_PH> points, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[points.Count * 4 + 1];
      data[0] = Convert.ToByte (points.Count);
      for (var x = 0; x < points.Count; x++)
      {
        // Each point's time occupies offsets 1+4x and 2+4x, and only the first two bytes of its
        // BitConverter output are copied.
        System.Array.Copy (BitConverter.GetBytes (points[x].time), 0, data, x * 4 + 1, 2);
        // Each point's value occupies offsets 3+4x and 4+4x, directly after that point's time.
        System.Array.Copy (BitConverter.GetBytes (points[x].value), 0, data, x * 4 + 3, 2);
      }
      byte cmdCode = (byte)ECommandCode.WRITE_PROFILE;
      SendMessage (data, cmdCode, false, true, priority);
    }
    #endregion

    #region Temperature/Power Profile Consignment
    public void ReadProfileSettings (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_PROFILE_SETTINGS;
      SendMessage (data, cmdCode, false, true, priority);
    }

    /// <summary>
    /// Three bytes: the point count, the consignment enum cast to a byte, and the channel.
    /// </summary>
    public void WriteProfileSettings (byte points, Consignment consignment, byte TCchannel, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[3];
      data[0] = points;
      data[1] = (byte)consignment;
      data[2] = TCchannel;
      byte cmdCode = (byte)ECommandCode.WRITE_PROFILE_SETTINGS;
      SendMessage (data, cmdCode, false, true, priority);
    }
    #endregion

    #region Temperature/Power Profile Teach Data
    public void ReadProfileTeach (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_PROFILE_TEACH;
      SendMessage (data, cmdCode, false, true, priority);
    }

    /// <summary>
    /// A 4-byte header is followed by two bytes per point value, and point times are not sent. With
    /// interval 100 and 3 points on a little-endian machine, the 10-byte frame is 64 00 03 00 v0 v0
    /// v1 v1 v2 v2.
    /// </summary>
    public void WriteProfileTeach (List<CProfileDataPoint_PH> points, int aux_interval, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[2 * (points.Count) + 4];

      // Only the low two bytes of the interval are kept, so values above 65535 lose their high
      // bits.
      byte[] time = BitConverter.GetBytes (aux_interval);
      data[0] = time[0];
      data[1] = time[1];

      // The count is written low byte first by explicit shifts, so its order does not depend on
      // machine endianness. Counts above 65535 wrap.
      data[3] = (byte)(points.Count >> 8);
      data[2] = (byte)points.Count;

      for (var x = 0; x < points.Count; x++)
      {
        // Each value is placed at 4+2x, immediately after the header.
        System.Array.Copy (BitConverter.GetBytes (points[x].value), 0, data, x * 2 + 4, 2);
      }
      byte cmdCode = (byte)ECommandCode.WRITE_PROFILE_TEACH;
      SendMessage (data, cmdCode, false, true, priority);
    }
    #endregion
    #endregion

    #region Maximum and Minimum temperature/power
    #region Maximum/Minimum power
    public void ReadMaxMinPower (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_MAX_MIN_WATT;
      SendMessage (data, cmdCode, false, true, priority);
    }

    /// <summary>
    /// Maximum first and minimum second, each cut to its first two bytes. For example, 1500 and 100
    /// become DC 05 64 00 on a little-endian machine.
    /// </summary>
    public uint WriteMaxMinPower (int maximumPower, int minimumPower, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[4];
      byte[] bytes = BitConverter.GetBytes (maximumPower);
      data[0] = bytes[0];
      data[1] = bytes[1];
      bytes = BitConverter.GetBytes (minimumPower);
      data[2] = bytes[0];
      data[3] = bytes[1];
      byte cmdCode = (byte)ECommandCode.WRITE_MAX_MIN_WATT;
      return SendMessage (data, cmdCode, false, true, priority);
    }
    #endregion

    #region Maximum/Minimum temperature
    public void ReadMaxMinTemp (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_MAX_MIN_TEMP;
      SendMessage (data, cmdCode, false, true, priority);
    }

    /// <summary>
    /// Same two-bytes-each layout as WriteMaxMinPower, taken from each temperature's UTI, with the
    /// maximum first.
    /// </summary>
    public uint WriteMaxMinTemp (CTemperature maximumTemp, CTemperature minimumTemp, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[4];
      byte[] bytes = BitConverter.GetBytes (maximumTemp.UTI);
      data[0] = bytes[0];
      data[1] = bytes[1];
      bytes = BitConverter.GetBytes (minimumTemp.UTI);
      data[2] = bytes[0];
      data[3] = bytes[1];
      byte cmdCode = (byte)ECommandCode.WRITE_MAX_MIN_TEMP;
      return SendMessage (data, cmdCode, false, true, priority);
    }
    #endregion
    #endregion

    #region Pin Station Functions
    /// <summary>
    /// An empty request; the station's answer is handled outside this method.
    /// </summary>
    public void ReadPINEnabled (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_PIN_STATUS;
      SendMessage (data, cmdCode, false, true, priority);
    }

    /// <summary>
    /// One byte from the on/off enum through Convert.ToByte, as in the other on/off writes.
    /// </summary>
    public void WritePINEnabled (OnOff onOff, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      var infoPort = new byte[1];
      infoPort[0] = Convert.ToByte (onOff);
      byte cmdCode = (byte)ECommandCode.WRITE_PIN_STATUS;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }

    public void ReadDevicePIN (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_PIN;
      SendMessage (data, cmdCode, false, true, priority);
    }

    /// <summary>
    /// The UTF-8 bytes are forced to exactly four. "12" becomes 31 32 00 00, and "123456" is cut to
    /// 31 32 33 34. A multi-byte character can be split at the cut.
    /// </summary>
    public uint WriteDevicePIN (string newPIN, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      var Datos = System.Text.Encoding.UTF8.GetBytes (newPIN);
      // Array.Resize zero-pads a shorter array and truncates a longer one. This makes the frame
      // length fixed whatever the PIN string's length.
      System.Array.Resize (ref Datos, 4);
      byte cmdCode = (byte)ECommandCode.WRITE_PIN;
      return SendMessage (Datos, cmdCode, false, true, priority);
    }
    #endregion

    #region Station Errors
    /// <summary>
    /// The payload is empty, so the station reports its error state with no port selection.
    /// </summary>
    internal void ReadStationError (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_STATION_ERROR_PH;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }

    #endregion

    #region reset station
    /// <summary>
    /// Another empty request; only the command code distinguishes it from the other parameterless
    /// reads.
    /// </summary>
    public void ReadResetParam (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] pinPregunta = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_RESET_PARAMETER_PH;
      SendMessage (pinPregunta, cmdCode, false, true, priority);
    }

    #endregion

    #region Name station
    public void ReadDeviceName (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_NAME;
      SendMessage (data, cmdCode, false, true, priority);
    }


    /// <summary>
    /// The name goes as UTF-8 bytes with no size cap, padding or terminator, unlike the 32-byte cap
    /// on the UID.
    /// </summary>
    public void WriteDeviceName (string stationName, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      var Datos = System.Text.Encoding.UTF8.GetBytes (stationName);
      byte cmdCode = (byte)ECommandCode.WRITE_NAME;
      SendMessage (Datos, cmdCode, false, true, priority);
    }
    #endregion

    #region Beep
    public void ReadBeep (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] data = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_BEEP;
      SendMessage (data, cmdCode, false, true, priority);
    }

    /// <summary>
    /// Uses the same single-byte on/off encoding as the remote mode and PIN enable writes.
    /// </summary>
    public void WriteBeep (OnOff beep, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      var infoPort = new byte[1];
      infoPort[0] = Convert.ToByte (beep);
      byte cmdCode = (byte)ECommandCode.WRITE_BEEP;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }
    #endregion

    #region Counters
    #region Trip data
    /// <summary>
    /// Uses the same counter-type selection as the write counterparts: trip command for
    /// PARTIAL_COUNTER, global for any other type.
    /// </summary>
    public void ReadPlugTime (Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[1];
      infoPort[0] = (byte)Port;
      byte cmdCode = (eType == CountersData.CounterTypes.PARTIAL_COUNTER) ? (byte)ECommandCode.READ_TRIP_PLUG : (byte)ECommandCode.READ_GLOBAL_PLUG;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }

    public void WritePlugTime (Port Port, CountersData.CounterTypes eType, int value, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      // Four little-endian bytes of the counter come first, then the port in byte 4. The
      // PARTIAL_COUNTER type selects the trip command and every other type selects the global one.
      var infoPort = new byte[5];
      System.Array.Copy (BitConverter.GetBytes (value), 0, infoPort, 0, 4);
      infoPort[4] = (byte)Port;
      byte cmdCode = (eType == CountersData.CounterTypes.PARTIAL_COUNTER) ? (byte)ECommandCode.WRITE_TRIP_PLUG : (byte)ECommandCode.WRITE_GLOBAL_PLUG;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }

    /// <summary>
    /// A one-byte port request; the trip or global work command is chosen by counter type.
    /// </summary>
    public void ReadWorkTime (Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[1];
      infoPort[0] = (byte)Port;
      byte cmdCode = (eType == CountersData.CounterTypes.PARTIAL_COUNTER) ? (byte)ECommandCode.READ_TRIP_WORK : (byte)ECommandCode.READ_GLOBAL_WORK;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }

    /// <summary>
    /// Thirteen bytes: three full 4-byte ints at offsets 0, 4 and 8, then the port at 12. Unlike
    /// the power and temperature writes, nothing here is cut to two bytes.
    /// </summary>
    public void WriteWorkTime (Port Port, CountersData.CounterTypes eType, int manualPower, int manualTemp, int modeProfile, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      var infoPort = new byte[13];

      System.Array.Copy (BitConverter.GetBytes (manualPower), 0, infoPort, 0, 4);
      System.Array.Copy (BitConverter.GetBytes (manualTemp), 0, infoPort, 4, 4);
      System.Array.Copy (BitConverter.GetBytes (modeProfile), 0, infoPort, 8, 4);
      infoPort[12] = (byte)Port;
      byte cmdCode = (eType == CountersData.CounterTypes.PARTIAL_COUNTER) ? (byte)ECommandCode.WRITE_TRIP_WORK : (byte)ECommandCode.WRITE_GLOBAL_WORK;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }

    /// <summary>
    /// Port-only request; the counter type picks the trip or global cycles command.
    /// </summary>
    public void ReadWorkCycles (Port Port, CountersData.CounterTypes eType, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[1];
      infoPort[0] = (byte)Port;
      byte cmdCode = (eType == CountersData.CounterTypes.PARTIAL_COUNTER) ? (byte)ECommandCode.READ_TRIP_WORK_CYCLES : (byte)ECommandCode.READ_GLOBAL_WORK_CYCLES;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }

    /// <summary>
    /// Same 13-byte layout as WriteWorkTime; only the command codes differ.
    /// </summary>
    public void WriteWorkCycles (Port Port, CountersData.CounterTypes eType, int manualPower, int manualTemp, int modeProfile, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      var infoPort = new byte[13];

      System.Array.Copy (BitConverter.GetBytes (manualPower), 0, infoPort, 0, 4);
      System.Array.Copy (BitConverter.GetBytes (manualTemp), 0, infoPort, 4, 4);
      System.Array.Copy (BitConverter.GetBytes (modeProfile), 0, infoPort, 8, 4);
      infoPort[12] = (byte)Port;
      byte cmdCode = (eType == CountersData.CounterTypes.PARTIAL_COUNTER) ? (byte)ECommandCode.WRITE_TRIP_WORK_CYCLES : (byte)ECommandCode.WRITE_GLOBAL_WORK_CYCLES;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }
    #endregion
    #endregion

    #region Control Mode Connection
    /// <summary>
    /// Empty request for the current connection mode.
    /// </summary>
    public void ReadConnectStatus (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_CONNECT_STATUS;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }

    /// <summary>
    /// Sends the two ASCII characters ":C" for CONTROL and ":M" for any other mode, with no
    /// terminator.
    /// </summary>
    public void WriteConnectStatus (ControlModeConnection mode, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = null;
      string wMode = ":";
      if (mode == ControlModeConnection.CONTROL)
        wMode += "C";
      else
        wMode += "M";

      infoPort = System.Text.Encoding.UTF8.GetBytes (wMode);
      byte cmdCode = (byte)ECommandCode.WRITE_CONNECT_STATUS;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }
    #endregion

    #region RobotData
    /// <summary>
    /// Empty request for the robot settings that WriteRobotConfiguration encodes.
    /// </summary>
    public void ReadRobotConfiguration (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_ROBOT_CONFIG;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }
    /// <summary>
    /// Builds a 7-byte frame that mixes plain numbers with ASCII characters. Speed, StopBits and
    /// Protocol go through Convert.ToByte as numbers, while the data bits, parity and address
    /// become characters. SendMessage's result is returned.
    /// </summary>
    public uint WriteRobotConfiguration (CRobotData robotData, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[7];
      infoPort[0] = Convert.ToByte (robotData.Speed);
      // Adding 48 turns a single digit into its ASCII character, so 8 data bits are sent as '8'
      // (0x38).
      infoPort[1] = (byte)(robotData.DataBits + 48);
      // Odd and Even map to 'O' and 'E'. Any other parity value is sent as 'N'.
      if (robotData.Parity == CRobotData.RobotParity.Odd)
        infoPort[2] = (byte)'O';
      else if (robotData.Parity == CRobotData.RobotParity.Even)
        infoPort[2] = (byte)'E';
      else
        infoPort[2] = (byte)'N';
      infoPort[3] = Convert.ToByte (robotData.StopBits);
      infoPort[4] = Convert.ToByte (robotData.Protocol);
      // The address becomes two ASCII decimal digits, tens first. For example, 7 becomes '0','7'
      // and 42 becomes '4','2'.
      infoPort[5] = Convert.ToByte ((robotData.Address / 10) + 48);
      infoPort[6] = Convert.ToByte ((robotData.Address % 10) + 48);
      byte cmdCode = (byte)ECommandCode.WRITE_ROBOT_CONFIG;
      return SendMessage (infoPort, cmdCode, false, true, priority);
    }

    /// <summary>
    /// Empty request for the robot status.
    /// </summary>
    public void ReadRobotStatus (StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[0];
      byte cmdCode = (byte)ECommandCode.READ_ROBOT_STATUS;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }
    /// <summary>
    /// _ON is sent as the character 'C', and every other OnOff value as 'N'.
    /// </summary>
    public void WriteRobotStatus (OnOff status, StationFrame.Priority priority = StationFrame.Priority.Hight)
    {
      byte[] infoPort = new byte[1];
      if (status == OnOff._ON)
        infoPort[0] = (byte)'C';
      else
        infoPort[0] = (byte)'N';
      byte cmdCode = (byte)ECommandCode.WRITE_ROBOT_STATUS;
      SendMessage (infoPort, cmdCode, false, true, priority);
    }
    #endregion
    #endregion
  }
}
