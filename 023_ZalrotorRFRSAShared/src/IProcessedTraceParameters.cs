namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Trace parameters for traces that are processed over a number of acquisitions.
    /// </summary>
    public interface IProcessedTraceParameters : ISavableTraceParameters
    {
        /// <summary>
        /// How many traces to process.
        /// </summary>
        INumericParameter NumberOfProcessedTraces { get; }

        /// <summary>
        /// Number of the trace being processed, counting toward NumberOfProcessedTraces.
        /// </summary>
        INumericParameter CurrentProcessedTraceNumber { get; }

        /// <summary>
        /// Restarts processing when set.
        /// </summary>
        IBooleanParameter ResetProcessing { get; }

        /// <summary>
        /// Turns counted processing on or off.
        /// </summary>
        IBooleanParameter EnableCountedTraceProcessing { get; }
    }
}
