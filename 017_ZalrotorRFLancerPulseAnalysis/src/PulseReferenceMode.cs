/*
 * Pulse reference choice: individual or average, each also under a second name.
 */
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public enum PulseReferenceMode
    {
        INDIVIDUAL,
        AVERAGE,
        Independent = INDIVIDUAL,
        PulseAverageAmplitude = AVERAGE,
    }
}
