using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Draws a phase noise trace (dBc/Hz against offset frequency). The plot's transform is
    /// logarithmic in X, and the base renderer maps every point through it.
    /// </summary>
    public class PhaseNoiseTraceRenderer : TraceRenderer
    {
        public PhaseNoiseTraceRenderer() : base()
        {
        }
    }
}
