/*
 * Exposes one phase-noise acquisition's offset, span and sample count, read-only.
 */
namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    internal interface IPhaseNoiseAcquisition
    {
        double Offset { get; }
        double Span { get; }
        int SampleCount { get; }
    }
}
