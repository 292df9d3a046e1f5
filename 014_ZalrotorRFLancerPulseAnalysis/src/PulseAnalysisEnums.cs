using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    ///<summary>
    /// Pulse fifty percent level
    ///</summary>
    [Serializable]
    public enum PulseFiftyPercentLevel
    {
        /// <summary>
        /// Voltage
        /// </summary>
        Voltage,

        /// <summary>
        /// Power
        /// </summary>
        Power,
    }

    ///<summary>
    /// Pulse frequency offset type
    ///</summary>
    [Serializable]
    public enum PulseFrequencyOffsetType
    {
        /// <summary>
        /// Auto
        /// </summary>
        Auto,

        /// <summary>
        /// Manual
        /// </summary>
        Manual,
    }

    ///<summary>
    /// Pulse measurement filter
    ///</summary>
    [Serializable]
    public enum PulseMeasurementFilter
    {
        /// <summary>
        /// No filter, maximum bandwidth
        /// </summary>
        [ValueDescription("No Filter - Max BW")]
        NoFilterMaxBW,

        /// <summary>
        /// No filter
        /// </summary>
        [ValueDescription("No Filter")]
        NoFilter,

        /// <summary>
        /// Gaussian
        /// </summary>
        Gaussian,
    }

    ///<summary>
    /// Pulse point location method
    ///</summary>
    [Serializable]
    public enum PulsePointLocationMethod
    {
        /// <summary>
        /// Pulse average amplitude
        /// </summary>
        [ValueDescription("Pulse Average Amplitude")]
        PulseAverageAmplitude,

        /// <summary>
        /// Independent
        /// </summary>
        [ValueDescription("Independent (adjusts for droop)")]
        Independent,
    }

    ///<summary>
    /// Pulse process results type
    ///</summary>
    public enum PulseProcessResultsType
    {
        /// <summary>
        /// Clear only
        /// </summary>
        ClearOnly,

        /// <summary>
        /// Clear and append
        /// </summary>
        ClearAndAppend,

        /// <summary>
        /// Append only
        /// </summary>
        AppendOnly,

        // Other names that callers use for the values above.
        AppendNew = ClearAndAppend,
    }

    ///<summary>
    /// Pulse trace full scale type
    ///</summary>
    [Serializable]
    public enum PulsePulseTraceFullScaleType
    {
        /// <summary>
        /// Selected pulse
        /// </summary>
        SelectedPulse,

        /// <summary>
        /// Maximum pulse
        /// </summary>
        MaxPulse,
    }

    ///<summary>
    /// Pulse rise and fall levels
    ///</summary>
    [Serializable]
    public enum PulseRiseFall
    {
        /// <summary>
        /// Ten to ninety percent
        /// </summary>
        TenNinety,

        /// <summary>
        /// Twenty to eighty percent
        /// </summary>
        TwentyEighty,
    }

    ///<summary>
    /// Pulse signal type
    ///</summary>
    [Serializable]
    public enum PulseSignalType
    {
        /// <summary>
        /// CW with constant phase
        /// </summary>
        [ValueDescription("CW (constant phase)")]
        CWConstantPhase,

        /// <summary>
        /// CW with changing phase
        /// </summary>
        [ValueDescription("CW (changing phase)")]
        CWChangingPhase,

        /// <summary>
        /// Linear chirp
        /// </summary>
        [ValueDescription("Linear Chirp")]
        LinearChirp,

        /// <summary>
        /// Other
        /// </summary>
        Other,
    }

    ///<summary>
    /// Pulse statistics plot type
    ///</summary>
    [Serializable]
    public enum PulseStatisticsPlotType
    {
        /// <summary>
        /// Trend
        /// </summary>
        Trend,

        /// <summary>
        /// FFT
        /// </summary>
        FFT,
    }
}
