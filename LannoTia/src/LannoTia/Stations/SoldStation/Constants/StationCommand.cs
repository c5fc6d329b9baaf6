namespace LannoTia.Stations.SoldStation.Constants
{
    /// <summary>
    /// Command codes by station type, as const bytes so that decoders can use them as case labels.
    /// </summary>
    internal static class StationCommand
    {
        /// <summary>
        /// Solder feeder (SF), protocol 02. No version of the code holds these numbers: they were
        /// chosen here, once, and the station simulator follows this table. How they were chosen:
        /// - A name whose meaning matches a SOLD-02 command takes its number (handshake 0x00,
        ///   transaction 0x06, NACK 0x15, UID 0x1E/0x1F, versions 0x21, flash 0x22 to 0x26,
        ///   continuous mode 0x80/0x82, PIN enabled 0xA8, PIN 0xAC, error 0xAE, reset parameters
        ///   0xB0, name 0xB1, control mode 0xE0, robot 0xF0 to 0xF3); beep takes 0xB3 of PH and HA,
        ///   length units take 0xA0 (the units setting of HA), the counters 0xC0/0xC2 of FE and CL.
        /// - The feeder's own reads take 0x30 upwards.
        /// - Every write is its read plus one (the partial counters reset 0xC3 writes what 0xC2
        ///   reads); 0x22 to 0x26 are the firmware steps, answered with their own code.
        /// - Names the decoder passes over and the library never sends take the ASCII codes EOT
        ///   (0x04) and ENQ (0x05, ping), and 0x70 upwards in the order the decoder lists them.
        /// A read sends the key only (empty, or the program number) and is answered with the same
        /// code; a write is answered with its own code and any data. A write sends exactly the
        /// layout its read returns, so a station that answers a read with the last payload written
        /// to its write code gives back what was set. All codes are distinct, as the decoder uses
        /// them as case labels.
        /// </summary>
        internal static class SF
        {
            // Link
            public const byte Connection = 0x00;                    // handshake
            public const byte EOTCommand = 0x04;                    // no-op
            public const byte Ping = 0x05;                          // unsolicited, no-op
            public const byte ENDCommand = 0x06;                    // [] -> [], ends a transaction
            public const byte NACKCommand = 0x15;                   // 5 bytes [err, cmd, 0, 0, 0]

            // Device
            public const byte RequestGeneralData = 0x1E;            // [] -> UID bytes
            public const byte GeneralDataWrite = 0x1F;              // write: UID, at most 32 bytes
            public const byte ProtocolAndVersion = 0x21;            // [] -> "PP:SF_TYPE_VER:SW:HW"
            public const byte ClearingFlashFinished = 0x22;         // firmware name (UTF-8) -> ack
            public const byte AddressMemoryFlashFinished = 0x23;    // offset, 4 bytes LE -> ack
            public const byte DataMemoryFlashFinished = 0x24;       // block bytes -> ack
            public const byte EndProgFinished = 0x25;               // [] -> ack
            public const byte EndBootloader = 0x26;                 // write: [] (sent only)

            // Feeder
            public const byte DispenserMode = 0x30;                 // [] -> [mode, program]
            public const byte DispenserModeWrite = 0x31;            // write: [mode, program]
            public const byte SpeedPackage = 0x32;                  // [] -> u16 speed, 0.1 mm/s
            public const byte SpeedPackageWrite = 0x33;             // write: u16 speed, 0.1 mm/s
            public const byte LengthPackage = 0x34;                 // [] -> u16 length, 0.1 mm
            public const byte LengthPackageWrite = 0x35;            // write: u16 length, 0.1 mm
            public const byte FeedingStatus = 0x36;                 // [] -> [state, u16 mm or %, program, step]
            public const byte MessageUnsolicitedDataReceived = 0x37; // unsolicited: [0, feeding (bit 0), 0]
            public const byte ProgramList = 0x38;                   // [n] -> [n, 8 ASCII name, L1 S1 L2 S2 L3 S3 u16]
            public const byte ProgramListWrite = 0x39;              // write: the same 21 bytes
            public const byte ConcatenateProgram = 0x3A;            // [] -> 35 program numbers
            public const byte ConcatenateProgramWrite = 0x3B;       // write: 35 program numbers
            public const byte PowerOffPort = 0x3C;                  // [] -> [1 enabled, 0 disabled]
            public const byte PowerOffPortWrite = 0x3D;             // write: [1 enabled, 0 disabled]
            public const byte MessageUnsolicitedPortOff = 0x3E;     // unsolicited, no-op

            // Names the decoder passes over without action; the library never sends them.
            public const byte TODCommand = 0x70;
            public const byte SleepCommand = 0x71;
            public const byte GeneralDataIron = 0x72;
            public const byte GeneralDataSolder = 0x73;
            public const byte CommunicationMode = 0x74;
            public const byte SpeedUnits = 0x75;
            public const byte TemperatureUnits = 0x76;
            public const byte LengthUnits = 0x77;
            public const byte ResetLength = 0x78;
            public const byte PinNumberConfirmation = 0x79;
            public const byte UnknownCommand = 0x7A;
            public const byte StationNameConfirmation = 0x7B;
            public const byte TinLenghtCounterInfo = 0x7C;
            public const byte PartialTinLenghtCounterInfo = 0x7D;
            public const byte RobotConfigurationRead = 0x7E;

            // Continuous mode (not used by the library for SF)
            public const byte ContinuousMode = 0x80;                // [] -> [speed, ports mask]
            public const byte MessageUnsolicitedContinuousMode = 0x82; // unsolicited, no-op

            // Station settings
            public const byte LengthUnitsCommand = 0xA0;            // [] -> [0 mm, 1 inch]
            public const byte LengthUnitsCommandWrite = 0xA1;       // write: [0 mm, 1 inch]
            public const byte PinNumberEnabled = 0xA8;              // [] -> [on]
            public const byte PinNumberEnabledWrite = 0xA9;         // write: [on]
            public const byte PinNumberRead = 0xAC;                 // [] -> 4 UTF-8 bytes
            public const byte PinNumberWrite = 0xAD;                // write: 4 UTF-8 bytes
            public const byte ErroStation = 0xAE;                   // [] -> [error]
            public const byte ResetParameters = 0xB0;               // [] -> ack
            public const byte StationNameRead = 0xB1;               // [] -> UTF-8 name
            public const byte StationNameWrite = 0xB2;              // write: UTF-8 name
            public const byte StationBeep = 0xB3;                   // [] -> [on]
            public const byte StationBeepWrite = 0xB4;              // write: [on]

            // Counters: u64 tin length, i32 plug hours, i32 work hours, i32 work cycles (20 bytes)
            public const byte TinLenghtCounter = 0xC0;              // [] -> 20 bytes
            public const byte PartialTinLenghtCounter = 0xC2;       // [] -> 20 bytes
            public const byte ResetCounters = 0xC3;                 // write: 20 zero bytes, resets the partial counters

            // Control mode and robot
            public const byte ControlModeRead = 0xE0;               // [] -> ":C" or ":M"
            public const byte ControlModeWrite = 0xE1;              // write: ":C" or ":M"
            public const byte RobotConfigurationAuxRead = 0xF0;     // [] -> 7 bytes
            public const byte RobotConfigurationWrite = 0xF1;       // write: 7 bytes
            public const byte RobotStatusRead = 0xF2;               // [] -> 'C' or 'N'
            public const byte RobotStatusWrite = 0xF3;              // write: 'C' or 'N'
        }
    }
}
