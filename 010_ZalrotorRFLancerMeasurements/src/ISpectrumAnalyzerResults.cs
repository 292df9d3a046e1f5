/*
 * Exposes five trace waveforms, a noise marker correction and the actual RBW as results;
 * SegmentStart and SegmentStop are the only settable members, both long.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ISpectrumAnalyzerResults
    {
        IWaveformResult Trace1 { get; }
        IWaveformResult Trace2 { get; }
        IWaveformResult Trace3 { get; }
        IWaveformResult Trace4 { get; }
        IWaveformResult Trace5 { get; }
        IScalarResult NoiseMarkerCorrection { get; }

        IScalarResult ActualResolutionBandwidth { get; }

        long SegmentStart { get; set; }
        long SegmentStop { get; set; }
    }
}
