namespace LannoTia.Stations.Application.Frames.Receive
{
    /// <summary>
    /// Hot air (HA) command codes as ReceiveFrame02_HA reads them. Declared in this namespace so
    /// that the simple name Commands there finds this enum before the sibling namespace
    /// Frames.Commands. Each write is its read plus one (levels 0x40/0x41), and each partial
    /// counter sits 0x10 above its total (0xC0 and 0xD0).
    /// </summary>
    internal enum Commands : byte
    {
        HANDSHAKE = 0x00,
        REMOTE = 0x04,
        TRANSACTION_END = 0x06,
        START_END_OP_FILE = 0x15,
        UUID = 0x1E,
        // PROTOCOL_VERSION and BITRATE share one empty case; the old decoder had 0x1F and 0x20
        // there, taken in the same order.
        PROTOCOL_VERSION = 0x1F,
        BITRATE = 0x20,
        FIRMWARE = 0x21,
        DELETE_FLASH = 0x22,
        ADDRESS_MEMORY_FLASH = 0x23,
        DATA_MEMORY_FLASH = 0x24,
        END_PROG = 0x25,

        STATION_STATUS = 0x30,
        PROFILE_MODE = 0x33,
        HEATER = 0x35,
        SUCTION = 0x37,
        EXTERNAL_TC_MODE = 0x39,
        TOOL_TEMPERATURE_LEVEL = 0x40,
        TOOL_ADJ_TEMP = 0x42,
        TOOL_TIME_TO_STOP = 0x44,
        TOOL_START_MODE = 0x46,
        // Chosen: the old decoder has no power mode. 0x48 is the next read after the tool pairs
        // 0x40 to 0x47, and no other case uses it.
        TOOL_POWER_MODE = 0x48,

        SELECTED_TEMPERATURE = 0x50,
        ACTUAL_TEMPERATURE = 0x52,
        POWER = 0x54,
        CONNECTED_TOOL = 0x55,
        TOOL_ERROR = 0x56,
        TOOL_STATUS = 0x57,
        SELECTED_FLOW = 0x59,
        EXTERNAL_TC_TEMP_SELECT = 0x5B,
        ACTUAL_FLOW = 0x5D,
        EXTERNAL_TC_TEMP_READ = 0x5F,
        REMOTE_MODE = 0x60,

        // Chosen: the old decoder accepted 0x80 and 0x81 (continuous mode on and off) without a
        // request; the current one names a single start code, so it takes 0x80.
        REMOTE_START_CONTINUOUS_MODE = 0x80,
        CONTINUOUS_SEND = 0x82,
        CONTINUOUS_SEND_DATA = 0x84,

        READ_FILE = 0x90,
        READ_BLOCK = 0x91,
        READ_END = 0x92,
        WRITE_FILE = 0x93,
        WRITE_BLOCK = 0x94,
        WRITE_END = 0x95,
        FILE_COUNT = 0x96,
        FILE_NAME = 0x97,
        DELETE_FILE = 0x98,
        PROFILE_SELECTED_PROFILE = 0x9A,
        TOOL_SET_NAME = 0x9B,

        SETTINGS_TEMPERATURE_UNIT = 0xA0,
        SETTINGS_MAX_TEMP_MIN_TEMP = 0xA2,
        SETTINGS_MAX_FLOW_MIN_FLOW = 0xA4,
        SETTINGS_MAX_EXT_TEMP_MIN_EXT_TEMP = 0xA6,
        SETTINGS_PASSWORD = 0xA8,
        PASSWORD = 0xAC,
        ERROR_STATION = 0xAE,
        STATION_NAME = 0xB1,
        SETTINGS_BEEP = 0xB3,

        STATION_PORT_COUNTERS_INFO = 0xC0,
        STATION_PORT_COUNTERS_MINUTES_SINCE_ON = 0xC2,
        STATION_PORT_COUNTERS_HEATING_CYCLES = 0xC4,
        STATION_PORT_COUNTERS_SUCTION_CYCLES = 0xC6,
        STATION_PORT_PARTIAL_COUNTERS_INFO = 0xD0,
        STATION_PORT_PARTIAL_COUNTERS_MINUTES_SINCE_ON = 0xD2,
        STATION_PORT_PARTIAL_COUNTERS_HEATING_CYCLES = 0xD4,
        STATION_PORT_PARTIAL_COUNTERS_SUCTION_CYCLES = 0xD6,

        STATION_CONTROL_MODE = 0xE0,
        ROBOT_INFO = 0xF0,
        ROBOT_ENABLE_DISABLE = 0xF2
    }
}
