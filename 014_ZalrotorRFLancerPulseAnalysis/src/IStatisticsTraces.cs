namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// An interface to the statistics traces.
    /// </summary>
    public interface IStatisticsTraces
    {
        /// <summary>
        /// Trend trace settings, bound to the Trace result cell.
        /// </summary>
        IStatisticsTraceParameters Trace { get; }
        /// <summary>
        /// FFT trace settings, bound to the TraceFft result cell.
        /// </summary>
        IStatisticsTraceParameters TraceFft { get; }
    }
}
