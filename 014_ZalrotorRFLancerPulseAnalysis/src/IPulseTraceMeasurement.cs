using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// An interface for a measurement that views a trace of the active pulse.
    /// </summary>
    public interface IPulseTraceMeasurement : IMeasurement
    {
        /// <summary>
        /// A reference to the pulse trace parameters.
        /// </summary>
        IPulseTraceParameters Parameters { get; }
        /// <summary>
        /// A reference to the pulse trace results.
        /// </summary>
        IPulseTraceResults Results { get; }
    }
}
