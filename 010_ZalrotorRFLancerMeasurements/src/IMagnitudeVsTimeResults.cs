/*
 * Magnitude results: an average scalar, four waveform traces and the actual time-domain bandwidth.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface IMagnitudeVsTimeResults : ISignalVsTimeResults
    {
        IScalarResult Average { get; }
        IWaveformResult Trace1 { get; }
        IWaveformResult Trace2 { get; }
        IWaveformResult Trace3 { get; }
        IWaveformResult Trace4 { get; }
        IScalarResult ActualTimeDomainBandwidth { get; }
    }
}
