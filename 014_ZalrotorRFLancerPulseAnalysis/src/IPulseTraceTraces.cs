namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// An interface to the pulse trace traces.
    /// </summary>
    public interface IPulseTraceTraces
    {
        /// <summary>
        /// The only trace parameter set for the pulse trace view.
        /// </summary>
        IPulseTraceTraceParameters Trace { get; }
    }
}
