/*
 * Enum picker for PhaseNoiseOptimization values that adds nothing to EnumControl.
 */
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    public class PhaseNoiseOptimizationControl : EnumControl<PhaseNoiseOptimization>
    {
    }
}
