namespace LannoTia.Stations.Infrastructure
{
    /// <summary>
    /// Cleaner (CL) reply codes as ReceiveFrame02_CL compares them. Constants rather than an enum,
    /// since the decoder compares them with the command byte directly. The codes match
    /// EnumCommandFrame_02_CL, for example UP_CLEANER_MODE 0x30 is M_R_CLEANERMODE and
    /// UP_DEVICE_NAME_RW 0x55 is M_W_DEVICENAME.
    /// </summary>
    internal static class ProtocolCL1_2
    {
        public const byte UP_HANDSHAKE = 0x00;
        // UP_ACK and UP_REQUEST take the two codes the old decoder passed over without action
        // around ACK and NACK, 0x04 and 0x16, in the order the two decoders list them.
        public const byte UP_ACK = 0x04;
        public const byte DW_DEVICE_ACK = 0x06;
        public const byte DW_DEVICE_NACK = 0x15;
        public const byte UP_REQUEST = 0x16;
        public const byte UP_GET_UUID = 0x1E;
        public const byte UP_GET_VERSION = 0x21;
        public const byte UP_CLEARING_FLASH_FINISHED = 0x22;
        public const byte UP_ADDRESS_MEMORY_FLASH_FINISHED = 0x23;
        public const byte UP_DATA_MEMORY_FLASH_FINISHED = 0x24;
        public const byte UP_END_PROG_FINISHED = 0x25;

        public const byte UP_CLEANER_MODE = 0x30;
        public const byte UP_CLEANER = 0x32;
        public const byte UP_CLEANER_PULLER = 0x38;
        // Chosen: no old code has a settings reply. 0x52 is M_R_CALIBRATIONVALUES, the one CL read
        // of stored settings (the other unclaimed reads are LED, sensor and key states); the
        // decoder ignores the payload.
        public const byte UP_GET_SETTINGS = 0x52;
        public const byte UP_DEVICE_NAME = 0x54;
        public const byte UP_DEVICE_NAME_RW = 0x55;

        public const byte UP_COUNTERS = 0xC0;
        public const byte UP_PARTIAL_COUNTERS = 0xC2;
        public const byte UP_CONTROL_MODE = 0xE0;
    }
}
