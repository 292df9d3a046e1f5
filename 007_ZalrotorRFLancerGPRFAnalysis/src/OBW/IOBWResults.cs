using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    /// <summary>
    /// Contains the OBW measurement results.
    /// </summary>
    public interface IOBWResults : IResultCollection
    {
        /// <summary>
        /// Gets the spectrum trace.
        /// </summary>
        IWaveformResult Trace { get; }

        /// <summary>
        /// Gets the occupied bandwidth result.
        /// </summary>
        IBWResult OBW { get; }

        /// <summary>
        /// Gets the x dB bandwidth result.
        /// </summary>
        IBWResult xDBBW { get; }

        /// <summary>
        /// Gets the frequency error.
        /// </summary>
        IScalarResult FrequencyError { get; }

        /// <summary>
        /// Gets the actual resolution bandwidth.
        /// </summary>
        IScalarResult ActualResolutionBandwidth { get; }
    }

    /// <summary>
    /// Selects which bandwidth result is shown.
    /// </summary>
    [Serializable]
    public enum WhichBandwidthResult
    {
        /// <summary>
        /// Selects which result of IOBWResults is shown: OBW or xDBBW.
        /// </summary>
        OBW = 0,
        xdBBW,
    }
}
