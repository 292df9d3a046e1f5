using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Trace Processing algorithms.
    /// </summary>
    public enum TraceProcessing
    {
        // None will ignore prior traces and simply set the result with the current values.
        [ValueDescriptionAttribute("Normal")]
        None = 0,
        // Average will produce a time average of each amplitude sample.
        Average = 1,
        // MaxHold will produce the maximum value of each amplitude sample.
        [ValueDescriptionAttribute("Max Hold")]
        MaxHold = 2,
        // MinHold will produce the minimum value of each amplitude sample.
        [ValueDescriptionAttribute("Min Hold")]
        MinHold = 3,
        // Hold will ignore the current data and simply return the prior value.
        Hold = 4,
        // Repetitive average will average the number of traces, then start the average over.
        [ValueDescriptionAttribute("Repetitive Avg")]
        fcAverageRepetitive = 5
    }

    /// <summary>
    /// Similar to TRD, these are the states used to manipulate name of measurement.
    /// </summary>
    public enum TraceDetection
    {
        // Average detection, taking the average of incoming data.
        Average = 0,
        // Positive Peak detection, taking the maximum value of incoming data.
        [ValueDescriptionAttribute("+Peak")]
        PositivePeak = 1,
        // Negative Peak detection, taking the minimum value of incoming data.
        [ValueDescriptionAttribute("-Peak")]
        NegativePeak = 2,
        // Positive and Negative Peak detection, taking both max and min of incoming data.
        [ValueDescriptionAttribute("+/-Peak")]
        PositiveAndNegativePeak = 3,
        /// <summary>
        /// The CISPR detectors carry display names like the peak modes above. The numeric values
        /// are fixed, so existing entries must not be renumbered.
        /// </summary>
        [ValueDescriptionAttribute("CISPR QPk")]
        CISPRQuasiPeak = 4,
        [ValueDescriptionAttribute("CISPR Avg")]
        CISPRAvg = 5,
        [ValueDescriptionAttribute("CISPR Pk")]
        CISPRPk = 6,
        // Each point is the sample at its position.
        Sample = 7
    }
}
