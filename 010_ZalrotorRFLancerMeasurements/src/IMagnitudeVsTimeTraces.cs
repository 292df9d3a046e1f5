/*
 * Trace1 to Trace3 carry processing and detection, while Trace4 is a math trace.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface IMagnitudeVsTimeTraces
    {
        ISignalVsTimeTraceParameters Trace1 { get; }
        ISignalVsTimeTraceParameters Trace2 { get; }
        ISignalVsTimeTraceParameters Trace3 { get; }
        IMathTraceParameters Trace4 { get; }
    }
}
