using System;
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Represents the units type
    /// </summary>
    [Serializable()]
    public enum UnitsType
    {
        ///<summary>
        ///unit type is Hz
        ///</summary>
        [ValueDescription("0")]
        Hz = 0,

        /// <summary>
        /// unit type is W
        /// </summary>
        W,

         /// <summary>
        /// unit type is dBuW
        /// </summary>
        [LogUnits]
        dBuW,

        /// <summary>
        /// unit type is dBm
        /// </summary>
        [LogUnits]
        dBm,

        /// <summary>
        /// unit type is dBW
        /// </summary>
        [LogUnits]
        dBW,

        /// <summary>
        /// unit type is dBc
        /// </summary>
        [LogUnits]
        dBc,

        /// <summary>
        /// unit type is dBuV
        /// </summary>
        [LogUnits]
        dBuV,

        /// <summary>
        /// unit type is dBmV
        /// </summary>
        [LogUnits]
        dBmV,

        /// <summary>
        /// unit type is dBV
        /// </summary>
        [LogUnits]
        dBV,

        /// <summary>
        /// unit type is V
        /// </summary>
        V,

        /// <summary>
        /// unit type is A
        /// </summary>
        A,

        /// <summary>
        /// unit type is dBuA
        /// </summary>
        [LogUnits]
        dBuA,

        /// <summary>
        /// unit type is dBuV/m
        /// </summary>
        [ValueDescription("dBuV/m")]
        [LogUnits]
        dBuVPerMeter,

        /// <summary>
        /// unit type is dBuA/m
        /// </summary>
        [ValueDescription("dBuA/m")]
        [LogUnits]
        dBuAPerMeter,

        /// <summary>
        /// unit type is dB
        /// </summary>
        [LogUnits]
        dB,

        /// <summary>
        /// unit type is s
        /// </summary>
        s,

        /// <summary>
        /// unit type is °
        /// </summary>
        [ValueDescription("°")]
        deg,
        
        /// <summary>
        /// unit type is %
        /// </summary>
        [ValueDescription("%")]
        Percent,

        /// <summary>
        /// unit type is None
        /// </summary>
        [ValueDescription("")]
        None,

        /// <summary>
        /// A unit of symbols, with no ValueDescription attribute, so the member name is the text
        /// this member carries.
        /// </summary>
        Sym,

        /// <summary>
        /// A unit of sample count, with no ValueDescription attribute and no LogUnits attribute.
        /// </summary>
        Samples,

        /// <summary>
        /// The member name is misspelled, but serialized data and code may refer to it by this
        /// name, so renaming it would break those references. The display text comes from the
        /// attribute instead.
        /// </summary>
        [ValueDescription("Samples/s")]
        SamplesPerSecord,

        /// <summary>
        /// The same misspelling appears here. The attribute supplies "sec/Sample" as the text.
        /// </summary>
        [ValueDescription("sec/Sample")]
        SecordsPerSample,

        /// <summary>
        /// A unit of minutes. Like s, it has no LogUnits attribute.
        /// </summary>
        min,
        
        /// <summary>
        /// A logarithmic unit relative to the carrier per hertz. Its text comes from the attribute
        /// because "/" cannot appear in an identifier.
        /// </summary>
        [ValueDescription("dBc/Hz")]
        [LogUnits]
        dBcPerHz,

        /// <summary>
        /// Power Spectral Density dBm/Hz
        /// </summary>
        [LogUnits]
        [ValueDescription("dBm/Hz")]
        dBmPerHz,

        /// <summary>
        /// An angle in radians.
        /// </summary>
        [ValueDescription("rad")]
        Radians,

        /// <summary>
        /// Volts squared.
        /// </summary>
        [ValueDescription("V²")]
        V2,

        /// <summary>
        /// Bits per second.
        /// </summary>
        [ValueDescription("bps")]
        BitsPerSecond,

        /// <summary>
        /// No valid units (e.g. a table whose units could not be read).
        /// </summary>
        [ValueDescription("")]
        invalid,

        // Other spellings that callers use for the units above.
        [ValueDescription("Hz")]
        Hertz = Hz,
        [ValueDescription("Hz")]
        HERTZ = Hz,
        [ValueDescription("Hz")]
        Frequency = Hz,
        [ValueDescription("Hz")]
        FREQUENCY = Hz,
        [ValueDescription("Hz")]
        AbsoluteFrequency = Hz,
        [ValueDescription("s")]
        Seconds = s,
        [ValueDescription("s")]
        Second = s,
        [ValueDescription("s")]
        Sec = s,
        [ValueDescription("s")]
        Time = s,
        [ValueDescription("s")]
        TIME = s,
        [ValueDescription("s")]
        TIME_SEC = s,
        [ValueDescription("s")]
        UNITS_TIME = s,
        [ValueDescription("s")]
        TimeSpan = s,
        [ValueDescription("s")]
        ElapsedTime = s,
        [ValueDescription("W")]
        Watts = W,
        [ValueDescription("W")]
        Watt = W,
        [ValueDescription("W")]
        Power = W,
        [ValueDescription("W")]
        AbsolutePower = W,
        [ValueDescription("W")]
        Linear = W,
        [ValueDescription("W")]
        LIN = W,
        [ValueDescription("W")]
        mW = W,
        [ValueDescription("W")]
        MilliWatts = W,
        [LogUnits]
        [ValueDescription("dBm")]
        DBm = dBm,
        [LogUnits]
        [ValueDescription("dBm")]
        Dbm = dBm,
        [LogUnits]
        [ValueDescription("dBm")]
        DBM = dBm,
        [LogUnits]
        [ValueDescription("dBm")]
        Amplitude = dBm,
        [LogUnits]
        [ValueDescription("dBm")]
        AmplitudeLog = dBm,
        [LogUnits]
        [ValueDescription("dBm")]
        ABSOLUTE_AMPLITUDE = dBm,
        [LogUnits]
        [ValueDescription("dBm")]
        AbsoluteAmpl = dBm,
        [LogUnits]
        [ValueDescription("dBm")]
        Level = dBm,
        [LogUnits]
        [ValueDescription("dBm")]
        DbmPerRbw = dBm,
        [LogUnits]
        [ValueDescription("dB")]
        DB = dB,
        [LogUnits]
        [ValueDescription("dB")]
        Decibel = dB,
        [LogUnits]
        [ValueDescription("dB")]
        Decibels = dB,
        [LogUnits]
        [ValueDescription("dB")]
        Decibel10 = dB,
        [LogUnits]
        [ValueDescription("dB")]
        DBL = dB,
        [LogUnits]
        [ValueDescription("dB")]
        LogRatio = dB,
        [LogUnits]
        [ValueDescription("dB")]
        POWER_RATIO_DB = dB,
        [LogUnits]
        [ValueDescription("dB")]
        DeltaDB = dB,
        [LogUnits]
        [ValueDescription("dB")]
        Log = dB,
        [LogUnits]
        [ValueDescription("dBc")]
        POWER_RATIO_DBC = dBc,
        [LogUnits]
        [ValueDescription("dBm/Hz")]
        PowerDensity = dBmPerHz,
        [ValueDescription("dBc/Hz")]
        [LogUnits]
        DecibelsPerHertz = dBcPerHz,
        [ValueDescription("dBc/Hz")]
        [LogUnits]
        PplusHz = dBcPerHz,
        [ValueDescription("dBm/Hz")]
        [LogUnits]
        MplusHz = dBmPerHz,
        [ValueDescription("Percent")]
        PERCENT = Percent,
        [ValueDescription("°")]
        Degrees = deg,
        [ValueDescription("°")]
        Degree = deg,
        [ValueDescription("°")]
        DegreesPhase = deg,
        [ValueDescription("°")]
        PHASE = deg,
        [ValueDescription("°")]
        Phase = deg,
        [ValueDescription("°")]
        Angle = deg,
        [ValueDescription("°")]
        PLPhase = deg,
        [ValueDescription("")]
        Unitless = None,
        [ValueDescription("")]
        UNITLESS = None,
        [ValueDescription("")]
        Dimensionless = None,
        [ValueDescription("")]
        DIMENSIONLESS = None,
        [ValueDescription("")]
        NONE = None,
        [ValueDescription("")]
        Scalar = None,
        [ValueDescription("")]
        Ratio = None,
        [ValueDescription("")]
        PowerRatio = None,
        [ValueDescription("")]
        Default = None,
        [ValueDescription("")]
        UnspecifiedAbsolute = None,
        [ValueDescription("")]
        Absolute = None,
        [ValueDescription("")]
        RawValue = None,
        [ValueDescription("")]
        Undecided = None,
        [ValueDescription("")]
        Other = None,
        [ValueDescription("")]
        PolarDimensionless = None,
        [ValueDescription("")]
        SymbolLevel = None,
        [ValueDescription("")]
        ANY = None,
        [ValueDescription("")]
        NoU = None,
        [ValueDescription("")]
        Empty = None,
        [ValueDescription("")]
        Unknown = None,
        [ValueDescription("")]
        ResultUnits = None,
        [ValueDescription("")]
        RecordLineNumber = None,
        [ValueDescription("")]
        Invalid = invalid,
        [ValueDescription("")]
        Notapplicable = invalid,
        [ValueDescription("Sym")]
        Symbols = Sym,
        [ValueDescription("Sym")]
        Symbol = Sym,
        [ValueDescription("Samples")]
        Sample = Samples,
        [ValueDescription("Samples/s")]
        SampleRate = SamplesPerSecord,
        [ValueDescription("sec/Sample")]
        SampleInterval = SecordsPerSample,
        [ValueDescription("V")]
        Volts = V,
        [ValueDescription("V")]
        Voltage = V,
    }

    /// <summary>
    /// specify which limit is changed, upper or lower limit
    /// </summary>
    [Serializable()]
    public enum WhichLimit
    {
        /// <summary>
        /// represent the upper limit is changed
        /// </summary>
        [ValueDescription("0")]
        Upper = 0,

        /// <summary>
        /// represent the lower limit is changed
        /// </summary>
        Lower,

        /// <summary>
        /// represent only the unit is changed, which does not affect the limits value
        /// </summary>
        NA,
        // Other names that callers use for the values above.
        None = NA,
    }
}
