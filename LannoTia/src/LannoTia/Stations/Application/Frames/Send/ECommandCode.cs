/*
 * Names each preheater request byte in ranges: UID and flash steps in the 30s, port, heating and
 * zone settings from 48, continuous mode at 128, profiles from 144, limits and station settings
 * from 162, counters from 192, and control mode and robot from 224.
 */
namespace LannoTia.Stations.Application.Frames.Send
{
    /// <summary>
    /// Preheater (PH) command codes as SendFrame02_PH sends them. The values equal the matching
    /// M_* members of EnumCommandFrame_02_PH: each write is its read plus one, and each TRIP
    /// counter sits 16 above its GLOBAL one (plug time 192 and 208).
    /// </summary>
    internal enum ECommandCode : byte
    {
        /// <summary>
        /// 30, and 34 to 37, are the same bytes the FE reply table uses for its UID and flash steps
        /// (0x1E, 0x22 to 0x25).
        /// </summary>
        READ_UID_DEVICE = 30,
        WRITE_UID_DEVICE = 31,
        CLEAR_MEMORY_FLASH = 34,
        SEND_ADDRESS_MEMORY_FLASH = 35,
        SEND_DATA_MEMORY_FLASH = 36,
        END_PROGRAMMING = 37,
        /// <summary>
        /// 38 is the 0x26 that SendFrame02_FE and SendFrame02_HA keep as their own END_BOOTLOADER
        /// constant.
        /// </summary>
        END_BOOTLOADER = 38,

        READ_PORT_INFO_PH = 48,
        READ_WORK_MODE_PH = 51,
        WRITE_WORK_MODE_PH = 52,
        READ_HEATER_STATUS_PH = 53,
        WRITE_HEATER_STATUS_PH = 54,
        READ_EXTERNALTC_MODE = 57,
        WRITE_EXTERNALTC_MODE = 58,
        READ_TIME_TO_STOP = 68,
        WRITE_TIME_TO_STOP_PH = 69,
        READ_SELECT_TEMP_PH = 80,
        WRITE_SELECT_TEMP_PH = 81,
        READ_SELECT_POWER_PH = 82,
        WRITE_SELECT_POWER_PH = 83,
        /// <summary>
        /// Temperature warning, external air temperature, station error and reset parameter have
        /// only a read member here, with no write one above them.
        /// </summary>
        READ_TEMP_WARNING_PH = 88,
        READ_ACTIVE_ZONE = 91,
        WRITE_ACTIVE_ZONE_PH = 92,
        READ_EXT_AIR_TEMP_PH = 95,
        READ_REMOTE_MODE = 96,
        WRITE_REMOTE_MODE = 97,

        READ_CONT_MODE = 128,
        WRITE_CONT_MODE = 129,

        READ_PROFILE = 144,
        WRITE_PROFILE = 145,
        READ_PROFILE_SETTINGS = 146,
        WRITE_PROFILE_SETTINGS = 147,
        READ_PROFILE_TEACH = 148,
        WRITE_PROFILE_TEACH = 149,

        READ_MAX_MIN_WATT = 162,
        WRITE_MAX_MIN_WATT = 163,
        READ_MAX_MIN_TEMP = 166,
        WRITE_MAX_MIN_TEMP = 167,
        READ_PIN_STATUS = 168,
        WRITE_PIN_STATUS = 169,
        READ_PIN = 172,
        WRITE_PIN = 173,
        READ_STATION_ERROR_PH = 174,
        READ_RESET_PARAMETER_PH = 176,
        READ_NAME = 177,
        WRITE_NAME = 178,
        READ_BEEP = 179,
        WRITE_BEEP = 180,

        READ_GLOBAL_PLUG = 192,
        WRITE_GLOBAL_PLUG = 193,
        READ_GLOBAL_WORK = 194,
        WRITE_GLOBAL_WORK = 195,
        /// <summary>
        /// Work cycles skip 196 to 198, so their read is GLOBAL_WORK plus five; the TRIP block
        /// repeats the same gap at 210 and 215.
        /// </summary>
        READ_GLOBAL_WORK_CYCLES = 199,
        WRITE_GLOBAL_WORK_CYCLES = 200,
        READ_TRIP_PLUG = 208,
        WRITE_TRIP_PLUG = 209,
        READ_TRIP_WORK = 210,
        WRITE_TRIP_WORK = 211,
        READ_TRIP_WORK_CYCLES = 215,
        WRITE_TRIP_WORK_CYCLES = 216,

        READ_CONNECT_STATUS = 224,
        WRITE_CONNECT_STATUS = 225,
        READ_ROBOT_CONFIG = 240,
        WRITE_ROBOT_CONFIG = 241,
        READ_ROBOT_STATUS = 242,
        WRITE_ROBOT_STATUS = 243
    }
}
