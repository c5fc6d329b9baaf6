/*
 * Gathers the string keys that name station, port, tool and counter settings or states, grouped
 * under the comment headings below. The constants hold only text; nothing in the class checks or
 * maps them. StationEvent carries (topic, payload) pairs, and these values suit that topic slot.
 * Every value here is distinct, so each can serve as a unique switch label or dictionary key, and
 * any new constant must keep that.
 */
namespace LannoTia.Stations.Domain.Events
{
    /// <summary>
    /// All members are public const fields, so each value is copied into any assembly that reads it
    /// when that assembly is compiled; changing a value here takes effect there only after those
    /// callers are rebuilt.
    /// </summary>
    public class Topic
    {
        /// <summary>
        /// connection is a prefix of connectionboot and a substring of disconnection, so only an
        /// exact comparison tells these three keys apart.
        /// </summary>
        public const string CONNECTION = "connection";
        public const string CONNECTION_BOOT = "connectionboot";
        public const string DISCONNECTION = "disconnection";
        public const string TYPE = "type";
        public const string CONTROL_MODE = "control_mode";
        /// <summary>
        /// update_in_progress is a prefix of update_in_progress_value, so a StartsWith test on the
        /// first would also match the second.
        /// </summary>
        public const string UPDATE_IN_PROGRESS = "update_in_progress";
        public const string UPDATE_IN_PROGRESS_VALUE = "update_in_progress_value";
        public const string REMOTE_MODE = "remote_mode";
        public const string ERROR_STATION = "error_station";
        public const string TRAFO_TEMP = "trafo_temp";
        public const string TRAFO_ERROR_TEMP = "trafo_error_temp";
        public const string MOS_ERROR_TEMP = "mos_error_temp";
        /// <summary>
        /// The value is just warning, with no ext_tc part, unlike EXTERNALTC_CONNECTED and
        /// EXTERNALTC_TEMP_SELECT further down, so a search by value prefix for external
        /// thermocouple keys misses this one.
        /// </summary>
        public const string EXTERNALTC_WARNING = "warning";
        public const string QST_ACTIVATED = "qst_activated";
        public const string QST_STATUS = "qst_status";
        public const string TEMPERATURE_UNITS = "temperature_units";
        public const string LENGTH_UNITS = "length_units";
        /// <summary>
        /// Limits come in max/min pairs: the ext_temp pair is separate from the plain temp pair,
        /// and power_limit is a third key beside max_power and min_power.
        /// </summary>
        public const string MAX_TEMP = "max_temp";
        public const string MIN_TEMP = "min_temp";
        public const string MAX_EXT_TEMP = "max_ext_temp";
        public const string MIN_EXT_TEMP = "min_ext_temp";
        public const string MAX_FLOW = "max_flow";
        public const string MIN_FLOW = "min_flow";
        public const string MAX_POWER = "max_power";
        public const string MIN_POWER = "min_power";
        public const string POWER_LIMIT = "power_limit";
        public const string BEEP = "beep";
        public const string LANGUAGE = "language";
        /// <summary>
        /// pin is a prefix of pin_enabled; compare whole strings.
        /// </summary>
        public const string PIN = "pin";
        public const string PIN_ENABLED = "pin_enabled";
        public const string NAME = "name";
        public const string TYPE_OF_GROUND = "type_of_ground";
        public const string N2_MODE = "n2_mode";
        public const string HELP_TEXT = "help_text";
        /// <summary>
        /// The value keeps the spelling consigment; any code that compares text must use exactly
        /// this spelling. PORT_SELECTED_PROFILE, at the end of the class, also has a value starting
        /// with profile_, so a profile_ prefix match would include that port key too.
        /// </summary>
        public const string PROFILE_CONSIGMENT = "profile_consigment";
        public const string PROFILE_TCREGULATION = "profile_tc_regulation";
        public const string SELECTED_PROGRAM = "selected_program";
        public const string CONTINUOUS_SUCTION = "continuous_suction";
        /// <summary>
        /// The Ethernet keys share the ethernet_ prefix and the robot keys share robot_, so either
        /// group can be selected by its prefix.
        /// </summary>
        public const string ETHERNET_DHCP = "ethernet_dhcp";
        public const string ETHERNET_IP = "ethernet_ip";
        public const string ETHERNET_MASK = "ethernet_mask";
        public const string ETHERNET_GATEWAY = "ethernet_gateway";
        public const string ETHERNET_DNS1 = "ethernet_dns1";
        public const string ETHERNET_DNS2 = "ethernet_dns2";
        public const string ETHERNET_PORT = "ethernet_port";
        public const string ROBOT_SPEED = "robot_speed";
        public const string ROBOT_DATABITS = "robot_databits";
        public const string ROBOT_PARITY = "robot_parity";
        public const string ROBOT_STOPBITS = "robot_stopbits";
        public const string ROBOT_PROTOCOL = "robot_protocol";
        public const string ROBOT_ADDRESS = "robot_address";
        public const string ROBOT_STATUS = "robot_status";
        /// <summary>
        /// The value uses the singular soldering, although the constant name says SOLDERINGS.
        /// </summary>
        public const string LIST_REFERENCE_SOLDERINGS_CHANGED = "list_reference_soldering_changed";

        /// <summary>
        /// These two share the ext_tc_ prefix, while TOOL_EXTERNALTC_MODE in the tool group uses
        /// external_tc_, so no single prefix covers every external thermocouple key.
        /// </summary>
        public const string EXTERNALTC_CONNECTED = "ext_tc_connected";
        public const string EXTERNALTC_TEMP_SELECT = "ext_tc_temp_select";

        // Port
        public const string PORT_CONNECTED_TOOL = "connected_tool";
        /// <summary>
        /// Port values carry no port_ prefix even though the constant names start with PORT_, so
        /// nothing in the text marks a port key. For example, sleep here and sleep_delay_on in the
        /// tool group differ only by their suffix.
        /// </summary>
        public const string PORT_TOOL_ERROR = "tool_error";
        public const string PORT_STAND = "stand";
        public const string PORT_SLEEP = "sleep";
        public const string PORT_HIBERNATION = "hibernation";
        public const string PORT_EXTRACTOR = "extractor";
        public const string PORT_DESOLD = "desold";
        public const string PORT_ENABLED = "enabled";
        public const string PORT_SELECTED_TEMP = "selected_temp";
        public const string PORT_SELECTED_POWER = "selected_power";
        public const string PORT_SELECTED_ACTIVE_ZONE = "selected_active_zone";
        public const string PORT_HEATER = "heater";
        public const string PORT_HEATER_REQUESTED = "heater_requested";
        public const string PORT_ZONE_B = "zone_b";
        public const string PORT_ZONE_A = "zone_a";
        public const string PORT_INTERNAL_FAN = "internal_fan";
        public const string PORT_PEDAL_CONNECTED = "pedal_connected";
        public const string PORT_PEDAL_STATUS = "pedal_status";
        public const string PORT_PEDAL_ACTIVATION = "pedal_activation";
        public const string PORT_PEDAL_MODE = "pedal_mode";
        public const string PORT_COOLING = "cooling";
        public const string PORT_SUCTION = "suction";
        /// <summary>
        /// suction is a prefix of suction_requested, suction_level and the four delay and
        /// time_to_stop keys, so matching must be exact.
        /// </summary>
        public const string PORT_SUCTION_REQUESTED = "suction_requested";
        public const string PORT_SUCTION_LEVEL = "suction_level";
        public const string PORT_SUCTION_DELAY_WORK = "suction_delay_work";
        public const string PORT_SUCTION_DELAY_STAND = "suction_delay_stand";
        public const string PORT_SUCTION_TIME_TO_STOP_WORK = "suction_time_to_stop_work";
        public const string PORT_SUCTION_TIME_TO_STOP_STAND = "suction_time_to_stop_stand";
        public const string PORT_DISPENSER_MODE = "dispenser_mode";
        public const string PORT_MOS_TEMP = "mos_temp";
        public const string PORT_TIME_TO_SLEEP_HIBERN = "time_to_sleep_hibern";
        public const string PORT_FUTURE_MODE = "future_mode";
        /// <summary>
        /// The value is just assistant, while the two threshold keys below start with assistant_
        /// followed by the rest of the name.
        /// </summary>
        public const string PORT_ASSISTANT_STATUS = "assistant";
        public const string PORT_SELECTED_REFERENCE_SOLDERING = "selected_reference_soldering";
        public const string PORT_ASSISTANT_WARNING_THRESHOLD = "assistant_warning_threshold";
        public const string PORT_ASSISTANT_ERROR_THRESHOLD = "assistant_error_threshold";
        public const string PORT_SOLDERING = "soldering";
        public const string PORT_TENTHS_OF_SECOND_SOLDERING = "tenths_of_second_soldering";
        public const string PORT_CALIBRATING = "calibrating";
        public const string PORT_LAST_SOLDERING_ENERGY = "last_soldering_energy";
        public const string PORT_LAST_SOLDERING_SIMILARITY = "last_soldering_similarity";
        public const string PORT_FEEDING = "feeding";
        public const string PORT_MOTORS = "motors";
        public const string PORT_DOOR_OPEN = "door_open";
        public const string PORT_FLOW_X_MIL = "flow_x_mil";
        public const string PORT_SELECTED_FLOW_X_MIL = "selected_flow_x_mil";
        public const string PORT_SPEED_RPM = "speed_rpm";
        public const string PORT_STAND_INTAKES = "stand_intakes";
        public const string PORT_INTAKE_ACTIVATION_WORK = "intake_activation_work";
        public const string PORT_INTAKE_ACTIVATION_STAND = "intake_activation_stand";
        public const string PORT_FILTER_STATUS = "filter_status";

        // Port tool
        public const string TOOL_LEVELS_ON = "levels_on";
        /// <summary>
        /// The plural levels_ keys and the singular level_ keys differ by one letter: a prefix test
        /// on level matches both groups, while level_ matches only the singular one.
        /// </summary>
        public const string TOOL_LEVELS_TEMP_SELECT = "levels_temp_select";
        public const string LEVEL_ON = "level_on";
        public const string LEVEL_TEMP = "level_temp";
        public const string LEVEL_FLOW = "level_flow";
        public const string LEVEL_EXT_TEMP = "level_ext_temp";
        public const string TOOL_SLEEP_DELAY_ON = "sleep_delay_on";
        public const string TOOL_SLEEP_DELAY_TIME = "sleep_delay_time";
        public const string TOOL_SLEEP_DELAY_TEMP = "sleep_delay_temp";
        public const string TOOL_HIBERNATION_DELAY_ON = "hibernation_delay_on";
        public const string TOOL_HIBERNATION_DELAY_TIME = "hibernation_delay_time";
        /// <summary>
        /// These two carry PORT_ names but sit in the tool group, and their values follow the tool
        /// pattern; fixed_temp_temp is fixed_temp_ followed by temp.
        /// </summary>
        public const string PORT_FIXED_TEMP_ON = "fixed_temp_on";
        public const string PORT_FIXED_TEMP_TEMP = "fixed_temp_temp";
        public const string TOOL_ADJUST_TEMP = "adjust_temp";
        public const string TOOL_PROFILE_MODE_ON = "profile_mode_on";
        public const string TOOL_WORK_MODE = "work_mode";
        /// <summary>
        /// Another PORT_ name in the tool group; like the rest, its value has no port_ part.
        /// </summary>
        public const string PORT_CLEANER_MODE = "cleaner_mode";
        public const string TOOL_EXTERNALTC_MODE = "external_tc_mode";
        public const string TOOL_START_MODE_TOOL_BUTTON = "start_mode_tool_button";
        public const string TOOL_START_MODE_PEDAL = "start_mode_pedal";
        public const string TOOL_THERMOCOUPLE_OFFSET = "thermocouple_offset";
        public const string TOOL_TIME_TO_STOP = "time_to_stop";

        // Port counters
        public const string PORT_COUNTERS_PLUG_MINUTES = "counters_plug_minutes";
        /// <summary>
        /// Every total-counter value starts with counters_ and ends in _minutes or _cycles, except
        /// counters_tin_length, which ends in neither.
        /// </summary>
        public const string PORT_COUNTERS_WORK_MINUTES = "counters_work_minutes";
        public const string PORT_COUNTERS_WORK_POWER_MINUTES = "counters_work_power_minutes";
        public const string PORT_COUNTERS_WORK_TEMP_MINUTES = "counters_work_temp_minutes";
        public const string PORT_COUNTERS_WORK_PROFILE_MINUTES = "counters_work_profile_minutes";
        public const string PORT_COUNTERS_SLEEP_MINUTES = "counters_sleep_minutes";
        public const string PORT_COUNTERS_HIBER_MINUTES = "counters_hiber_minutes";
        public const string PORT_COUNTERS_IDLE_MINUTES = "counters_idle_minutes";
        public const string PORT_COUNTERS_CLEANING_CONTINUOUS_MODE_MINUTES = "counters_cleaning_continuous_mode_minutes";
        public const string PORT_COUNTERS_CLEANING_DETECTION_MODE_MINUTES = "counters_cleaning_detection_mode_minutes";
        public const string PORT_COUNTERS_WORK_CYCLES = "counters_work_cycles";
        public const string PORT_COUNTERS_WORK_POWER_CYCLES = "counters_work_power_cycles";
        public const string PORT_COUNTERS_WORK_TEMP_CYCLES = "counters_work_temp_cycles";
        public const string PORT_COUNTERS_WORK_PROFILE_CYCLES = "counters_work_profile_cycles";
        public const string PORT_COUNTERS_SLEEP_CYCLES = "counters_sleep_cycles";
        public const string PORT_COUNTERS_DESOLD_CYCLES = "counters_desold_cycles";
        public const string PORT_COUNTERS_SUCTION_CYCLES = "counters_suction_cycles";
        public const string PORT_COUNTERS_DOOR_OPEN_CYCLES = "counters_door_open_cycles";
        public const string PORT_COUNTERS_WORK_INTAKES_MINUTES = "counters_work_intakes_minutes";
        public const string PORT_COUNTERS_STAND_INTAKES_MINUTES = "counters_stand_intakes_minutes";
        public const string PORT_COUNTERS_TIN_LENGTH = "counters_tin_length";

        // Port partial counters
        public const string PORT_COUNTERS_PARTIAL_PLUG_MINUTES = "counters_partial_plug_minutes";
        /// <summary>
        /// The partial counters mirror the 21 totals one for one, with partial_ inserted after
        /// counters_; for example, counters_work_minutes becomes counters_partial_work_minutes. A
        /// counters_ prefix test matches both sets, so use counters_partial_ to select only the
        /// partial ones.
        /// </summary>
        public const string PORT_COUNTERS_PARTIAL_WORK_MINUTES = "counters_partial_work_minutes";
        public const string PORT_COUNTERS_PARTIAL_WORK_POWER_MINUTES = "counters_partial_work_power_minutes";
        public const string PORT_COUNTERS_PARTIAL_WORK_TEMP_MINUTES = "counters_partial_work_temp_minutes";
        public const string PORT_COUNTERS_PARTIAL_WORK_PROFILE_MINUTES = "counters_partial_work_profile_minutes";
        public const string PORT_COUNTERS_PARTIAL_SLEEP_MINUTES = "counters_partial_sleep_minutes";
        public const string PORT_COUNTERS_PARTIAL_HIBER_MINUTES = "counters_partial_hiber_minutes";
        public const string PORT_COUNTERS_PARTIAL_IDLE_MINUTES = "counters_partial_idle_minutes";
        public const string PORT_COUNTERS_PARTIAL_CLEANING_CONTINUOUS_MODE_MINUTES = "counters_partial_cleaning_continuous_mode_minutes";
        public const string PORT_COUNTERS_PARTIAL_CLEANING_DETECTION_MODE_MINUTES = "counters_partial_cleaning_detection_mode_minutes";
        public const string PORT_COUNTERS_PARTIAL_WORK_CYCLES = "counters_partial_work_cycles";
        public const string PORT_COUNTERS_PARTIAL_WORK_POWER_CYCLES = "counters_partial_work_power_cycles";
        public const string PORT_COUNTERS_PARTIAL_WORK_TEMP_CYCLES = "counters_partial_work_temp_cycles";
        public const string PORT_COUNTERS_PARTIAL_WORK_PROFILE_CYCLES = "counters_partial_work_profile_cycles";
        public const string PORT_COUNTERS_PARTIAL_SLEEP_CYCLES = "counters_partial_sleep_cycles";
        public const string PORT_COUNTERS_PARTIAL_DESOLD_CYCLES = "counters_partial_desold_cycles";
        public const string PORT_COUNTERS_PARTIAL_SUCTION_CYCLES = "counters_partial_suction_cycles";
        public const string PORT_COUNTERS_PARTIAL_DOOR_OPEN_CYCLES = "counters_partial_door_open_cycles";
        public const string PORT_COUNTERS_PARTIAL_WORK_INTAKES_MINUTES = "counters_partial_work_intakes_minutes";
        public const string PORT_COUNTERS_PARTIAL_STAND_INTAKES_MINUTES = "counters_partial_stand_intakes_minutes";
        public const string PORT_COUNTERS_PARTIAL_TIN_LENGTH = "counters_partial_tin_length";


        // Port profile
        public const string PORT_SELECTED_PROFILE = "profile_selected_profile";
    }
}
