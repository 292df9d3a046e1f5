/*
 * Exposes a spectrogram's line-buffer result, its selected-line waveform and the actual resolution
 * bandwidth.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ISpectrogramResults
    {
        ISpectrogramResult Trace { get; }
        IWaveformResult SelectedLineResult { get; }
        IScalarResult ActualResolutionBandwidth { get; }
    }
}
