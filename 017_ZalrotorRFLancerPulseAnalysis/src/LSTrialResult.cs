/*
 * Three-way trial outcome: found, close, or failed.
 */
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public enum LSTrialResult
    {
        FOUND,
        CLOSE,
        FAILED,
    }
}
