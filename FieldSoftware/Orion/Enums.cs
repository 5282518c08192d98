namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// The meter interface behind an endpoint: the first byte of every status an endpoint sends.
    /// </summary>
    public enum EndpointType
    {
        NONE = 0,
        Ce = 1,
        Orion_CE_80000001 = Ce,
        WWM = 2,
        Gas = 3,
        RTR = 4,
        ENCT3 = 5,
        GasIAttachment = 6,
        ELCD = 7,
        Permanent = 8,
        PermanentT4 = 9,
        GasRAttachment = 10,
        Magnetic = 11,
        Coil700D = 12,
        HighResolutionEncoder = 13,
        Valve = 14,
        RTRDiagnostic = 15,
        ENCTDiagnostic = 16,
        ELCDTDiagnostic = 17,
        GasRAttachmentDiagnostic = 18,
        MagneticDiagnostic = 19,
        Coil700DDiagnostic = 20,
        HighResolutionEncoderDiagnostic = 21,
        GasITAttachmentR = 22,
        WaterR = 23,
        PermanentR = 24,
        AmcoAde = 30,
        AmcoRtr = 31,
        AmcoElect = 32,
        AmcoGas = 33,
        AmcoPulseGas = 34,
        AmcoAlexander = 35,
        CellularAde = 36,
        CellularRtr = 37,
        CellularElect = 38,
        CellularGas = 39,
        ModbusAde = 40,
        ModbusGas = 41,
        ModbusAlexander = 42,
        AmhersAde = 43,
        AmhersGas = 44,
        EspEncoder = 45,
        MXUEncoder = 46,
        PlatformEncoder = 47,
        Colligo = 48,
        OrionCellularV5 = 50,
        OrionIQES = 51,
        OrionMTR = 52,
        OrionME = 53,
        ORIONMe = OrionME,
        ORIONpro = 54,
        ORIONCellular = 55,
        BASIC = 60,
        BASIC_V3 = 61,
        BASIC_V5 = 62,
        BASIC_WITH_RATE_OUTPUT = 63,
        REGISTER = 64,
        REGISTER_V3 = 65,
        REGISTER_WITH_RATE_OUTPUT = 66,
        DUPLICATE_REGISTER = 67,
        DUPLICATE_REGISTER_WITH_RATE_OUTPUT = 68,
        ENCODER_REGISTER = 69,
        ENCODER_REGISTER_WITH_RATE_OUTPUT = 70,
        SIL2_REGISTER = 71,
        SIL2_REGISTER_WITH_RATE_OUTPUT = 72,
        SEVEN = 73,
        EIGHT = 74,
        // The ORION ME endpoint families RouteReading's history work item picks test circles by.
        ADE = 75,
        ADEP = 76,
        RTRP = 77,
        ERT_ENCODER = 78,
        ERT_ENCODERP = 79,
        ERT_R900Sim = 80,
        ERT_R900SIMP = 81,
        NOT_INITIALIZED = 0xFF
    }

    /// <summary>
    /// An endpoint's radio / modem mode, one value per mode of every endpoint family.
    /// </summary>
    public enum OperatingMode : byte
    {
        Inactive = 0,
        Normal = 1,
        Standby = 2,
        Active = 3,
        Disabled = 4,
        Enabled = 5,
        Sync = 6,
        QuickStop = 7,
        RxSingleFrequency = 8,
        RadioModeOn = 9,
        Uninitialized = 10,
        Sleep = 11,
        NetworkInstall = 12,
        FixedMode = 13,
        MobileMode = 14,
        SleepMode = 15,
        WakeOnComsumption = 16
    }

    /// <summary>
    /// The unit (meter) of a dual endpoint that a request is for; the names of each family mean
    /// the same first or second unit.
    /// </summary>
    public enum Unit : byte
    {
        A = 0,
        UnitA = A,
        First = A,
        Unit1 = A,
        Meter = A,
        CubicFeet = A,
        Gal = A,
        Gallon = A,
        B = 1,
        UnitB = B,
        Second = B,
        Unit2 = B,
        CubicMeter = B,
        None = 0xFF
    }

    /// <summary>
    /// An endpoint's answer to a write; anything other than success is the refusal's code.
    /// </summary>
    public enum SetResponse : byte
    {
        Success = 0,
        NoError = Success,
        Normal = Success,
        Ok = Success
    }

    /// <summary>
    /// One status flag of an endpoint; its bit in the status's indicator field.
    /// </summary>
    [System.Flags]
    public enum StatusIndicator : ulong
    {
        Tamper = 1UL << 0,
        // One indicator by two names; Mono names it by the one declared last.
        BatteryLow = LowBattery,
        LowBattery = 1UL << 1,
        LowBattery2 = 1UL << 2,
        Leak = 1UL << 4,
        LeakDetected = 1UL << 5,
        Reverse = 1UL << 6,
        ReverseFlow = 1UL << 7,
        ReversedFlow = 1UL << 8,
        ReverseRotation = 1UL << 9,
        Mmode = 1UL << 10,
        HighAccuracy = 1UL << 11,
        RadioSync = 1UL << 12,
        RemoteDisconnect = 1UL << 13,
        NoUsage = 1UL << 14,
        CoverRemoval = 1UL << 15,
        EndpointError = 1UL << 16,
        LcdPowerReady = 1UL << 17,
        Alarm = 1UL << 18,
        Clockreset = 1UL << 19,
        CriticalProgramCheckSumError = 1UL << 20,
        ProgramCheckSumError = 1UL << 21,
        EndOfLifeExceeded = 1UL << 22,
        EnergyUse = 1UL << 23,
        FlowDetect = 1UL << 24,
        ImmediateRead = 1UL << 25,
        LeakAndTempDiff = 1UL << 26,
        MagnetTamper = 1UL << 27,
        NumberTampers = 1UL << 28,
        Program = 1UL << 29,
        SensorError = 1UL << 30,
        Temperature = 1UL << 31,
        TimeSinceLastRead = 1UL << 32,
        BatteryRemainingRelativeCapacity = 1UL << 33,
        // The indicators of the route's counters and its service flags.
        MainFail = 1UL << 34,
        BatLow = 1UL << 35,
        No_FL = 1UL << 36,
        ProgMd = 1UL << 37,
        Rev_FL = 1UL << 38,
        TestTmp = 1UL << 39,
        EncErr = 1UL << 40,
        E2_Re = 1UL << 41,
        E3 = 1UL << 42,
        EseriEOL = 1UL << 43,
        EseriPA = 1UL << 44,
        MagTmp = 1UL << 45,
        MagTmp2 = 1UL << 46,
        PipeEmpty = 1UL << 47,
        SnsrTmp = 1UL << 48,
        SnsrErr = 1UL << 49,
        TestCvrRm = 1UL << 50,
        MaxFlowExceeded = 1UL << 51,
        EncoderError = 1UL << 52,
        // The indicators RouteReading's progress and search name.
        MagneticTamper = MagnetTamper,
        EndpointTamper = 1UL << 53,
        AEE = 1UL << 54,
        EndpointEndOfLife = 1UL << 55,
        EndpointProgrammingError = 1UL << 56,
        SensorEmptyPipe = 1UL << 57,
        LowTemperature = 1UL << 58,
        RLY = 1UL << 59,
        PiggyBackError = 1UL << 60,
        InvalidMeterMagnet = 1UL << 61,
        BackCover = 1UL << 62,
        NoFlow = 1UL << 63
    }

    /// <summary>
    /// The firmware family of an ORION ME endpoint, the first byte of its version.
    /// </summary>
    public enum FirmwareType : byte
    {
        Type_2_0 = 0,
        Unknown = Type_2_0,
        OrignalProductVersion = Type_2_0,
        Type_2_12_up = 1,
        A = Type_2_12_up,
        ME = Type_2_12_up,
        CE = 2,
        Dual = 3,
        Type_2_17_2_18_non_SPR = 4,
        OrionSe = Type_2_12_up,
        OrionCe = CE,
        OrionSeTest = 5
    }

    public enum MeterDirection : byte
    {
        Clockwise = 0,
        Forward = Clockwise,
        CounterClockwise = 1
    }

    public enum NetworkType : byte
    {
        Unknown = 0
    }

    public enum ModemPowerStatus : byte
    {
        Off = 0,
        On = 1,
        Initializng = 2
    }

    public enum MeterMode : byte
    {
        Encoded = 0,
        PulseInput = 1
    }

    public enum AcknowledgementResponse : byte
    {
        Success = 0
    }

    public enum HardwareType : byte
    {
        Standard = 0,
        CommercialELS = 1
    }

    /// <summary>
    /// The first byte of an IR wake-up reply: which kind of device answered.
    /// </summary>
    public static class OrionMessageType
    {
        public const byte ME = 0x01;
        public const byte ORION = 0x02;
    }

    /// <summary>
    /// The same wake-up reply kinds, named for the firmware upgrade: a configuration (ME)
    /// application, or the ORION bootloader of a cellular endpoint.
    /// </summary>
    public static class EndpointApplicationMessageType
    {
        public const byte OrionConfigurationDevice = OrionMessageType.ME;
        public const byte OrionBootloaderDevice = OrionMessageType.ORION;
    }
}
