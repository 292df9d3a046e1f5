using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Phase noise results: two traces, plus the carrier, jitter and residual FM values.
    /// </summary>
    public interface IPhaseNoiseResults : IResultCollection
    {
        /// <summary>
		/// Gets the trace-1 data.
		/// </summary>
		IWaveformResult Trace1 { get; }

        /// <summary>
        /// Gets the trace-2 data.
        /// </summary>
        IWaveformResult Trace2 { get;}

		/// <summary>
		/// Gets the carrier power.
		/// </summary>
		IScalarResult CarrierPower { get; }
		
		/// <summary>
		/// Gets the frequency error.
		/// </summary>
		IScalarResult FrequencyError { get; }

		/// <summary>
		/// Gets the phase noise.
		/// </summary>
		IScalarResult PhaseNoise { get; }

		/// <summary>
		/// Gets the total jitter.
		/// </summary>
		IScalarResult TotalJitter { get; }

		/// <summary>
		/// Gets the random jitter.
		/// </summary>
		IScalarResult RandomJitter { get;}

        /// <summary>
        /// Gets the residual FM.
        /// </summary>
        IScalarResult ResidualFM { get; }
    }
}
