namespace LannoTia.Stations.Application.Frames.Receive
{
    /// <summary>
    /// Fume extractor (FE) reply codes as ReceiveFrame02_FE reads them. Most settings are a
    /// read/write pair whose write is the read plus one (suction level 0x30/0x31); the counter
    /// reads 0xC0 and 0xC2 are answered with 20 bytes per port.
    /// </summary>
    internal enum FE_Messages : byte
    {
        HANDSHAKE = 0x00,
        SNR_RESPOND = 0x04,
        ENDED_TRANS = 0x06,
        NACK_TRANS = 0x15,
        UUID_RESPOND = 0x1E,
        MINIMUM_VERSION = 0x21,
        CLEARING_FLASH_FINISHED = 0x22,
        ADDRESS_MEMORY_FLASH_FINISHED = 0x23,
        DATA_MEMORY_FLASH_FINISHED = 0x24,
        END_PROG_FINISHED = 0x25,

        SUCTION_LEVEL_RESPOND = 0x30,
        FLOW_MIL_RESPOND = 0x32,
        SPEED_RESPOND = 0x33,
        FLOW_SEL_RESPOND = 0x34,
        STANDINTAKES_RESPOND = 0x36,
        INTAKEACTIVATION_RESPOND = 0x38,
        SUCTION_DELAY_RESPOND = 0x3A,
        STOP_TIME_RESPOND = 0x3C,
        PEDALACTIVATION_RESPOND = 0x3D,
        PEDALMODE_RESPOND = 0x3F,
        FILTER_RESPOND = 0x41,
        PEDALCONNECTED_RESPOND = 0x44,

        PIN_RESPOND = 0x51,
        BEEP_RESPOND = 0x55,
        CONT_SUCTION_RESPOND = 0x57,
        ERROR_STATION_RESPOND = 0x59,
        NAME_STATION_RESPOND = 0x5B,
        // WR and RD are the two codes the old decoder accepted without action, 0x5C then 0x60,
        // taken in that order; neither handler uses the payload.
        WR_RESPOND = 0x5C,
        RD_RESPOND = 0x60,

        PLUG_MINUTES_CONTADOR_RESPOND = 0xC0,
        PLUG_MINUTES_PARTIAL_CONT_RESPOND = 0xC2,

        CONTROLMODE_RESPOND = 0xE0,
        COMCONFIG_RESPOND = 0xF0,
        ROBOTACTIVATION_RESPOND = 0xF2
    }
}
