using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Represents where the trace data comes from
    /// </summary>
    [Serializable()]
    public enum TraceDataSource
    {
        /// <summary>
        /// Data from the current acquisition
        /// </summary>
        CurrentAcquisition = 0,

        /// <summary>
        /// Data restored from a file
        /// </summary>
        RestoreFromFile,

        /// <summary>
        /// Data from a file
        /// </summary>
        File
    }

    /// <summary>
    /// Represents the waveform data type
    /// Containing all the available trace names in different measurements
    /// </summary>
    [Serializable()]
    public enum TraceSelection
    {
        /// <summary>
        /// Trace 1 is default
        /// </summary>
        Trace1 = 0,

        /// <summary>
        /// Trace 2
        /// </summary>
        Trace2,

        /// <summary>
        /// Trace 3
        /// </summary>
        Trace3,

        /// <summary>
        /// Trace 4
        /// </summary>
        Trace4,

        /// <summary>
        /// Trace 5
        /// </summary>
        Trace5,

        /// <summary>
        /// Trace 6
        /// </summary>
        Trace6,

        /// <summary>
        /// Trace 7
        /// </summary>
        Trace7,

        /// <summary>
        /// Trace 8
        /// </summary>
        Trace8,

        /// <summary>
        /// Trace none
        /// </summary>
        None,

        /// <summary>
        /// Default: trace one
        /// </summary>
        Default = Trace1
    }
    
    /// <summary>
    /// Descripts the point of waveform data
    /// </summary>
    [Flags]
    [Serializable()]
    public enum WaveformPointProperty
    {
        /// <summary>
        /// Get/set y maximum value
        /// </summary>
        YMaximum = 1, // 0000 0001

        /// <summary>
        /// Get/set y minimum value
        /// </summary>
        YMinimum = 2, // 0000 0010

        /// <summary>
        /// Get/set x value
        /// </summary>
        X = 4,  // 0000 0100
    }
}
