/*
 * Exposes waveform results that serve as mask reference waveforms.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IProvideMaskReferenceWaveforms
    {
        IWaveformResult[] Waveforms { get; }
    }
}
