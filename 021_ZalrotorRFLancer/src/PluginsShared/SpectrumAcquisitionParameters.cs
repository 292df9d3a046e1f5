using System;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Enumeration of ways of controlling acquisition length.
    /// </summary>
    public enum AcquisitionControl
    {
        /// <summary>
        /// Calculated. At times will require that a Span measurement be done first
        /// to calculate length.  This is faster than taking a span reading but it
        /// means the span measurement has an effect on the accuracy of spectrum trace and marker data.
        /// </summary>
        Auto = 0,
        /// <summary>
        /// Specified in seconds.
        /// </summary>
        TimeLength = 1,
        /// <summary>
        /// Specified in samples.
        /// </summary>
        Samples = 2,
        /// <summary>
        /// Specified in frequency range.
        /// </summary>
        FrequencyRange = 3,
    }

    /// <summary>
    /// Enumeration of ways of limiting the maximum span.
    /// </summary>
    public enum MaxSpanType
    {
        /// <summary>
        /// Maximum span for full frequency analysis.
        /// </summary>
        MaxRealtimeSpan = 0,
        RealTime = MaxRealtimeSpan,

        /// <summary>
        /// Maximum span for swept frequency analysis.
        /// </summary>
        MaxSweptSpan = 1,

        // The spectrum's max span button: neither of the above.
        Invisible = 2,
        // Other names that callers use for the values above.
        RTSAMin10MHz = MaxRealtimeSpan,
    }
}
