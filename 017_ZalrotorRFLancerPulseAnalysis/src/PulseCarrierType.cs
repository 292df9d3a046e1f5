/*
 * Names carrier types for a pulse; later names alias earlier values.
 */
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public enum PulseCarrierType
    {
        CW,
        CW_UNKNOWN_PHASE,
        CW_F_HOP,
        LINEAR_FM,
        OTHER,
        /// <summary>
        /// Each alias has the same underlying value, so both names compare equal.
        /// </summary>
        CwConstantPhase = CW,
        CwChangingPhase = CW_UNKNOWN_PHASE,
        LinearChirp = LINEAR_FM,
        Other = OTHER,
    }
}
