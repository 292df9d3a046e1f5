/*
 * Pulse filter choice: none or Gaussian, each also under a second name.
 */
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public enum PulseFilterType
    {
        PULSE_FILTER_NONE,
        PULSE_GAUSSIAN,
        NoFilter = PULSE_FILTER_NONE,
        Gaussian = PULSE_GAUSSIAN,
    }
}
