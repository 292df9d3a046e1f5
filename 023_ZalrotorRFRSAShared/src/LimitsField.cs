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
        Upper = 0,

        /// <summary>
        /// represent the lower limit is changed
        /// </summary>
        Lower,

        /// <summary>
        /// represent only the unit is changed, which does not affect the limits value
        /// </summary>
        NA
    }
}
