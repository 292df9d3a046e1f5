/*
 * Pulse top drawing modes, numbered from one.
 */
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public enum PulseTopDrawMode
    {
        TRIDENT_DRAWING  = 1,
        AUTO_SELECTION   = 2, 
        /// <summary>
        /// Numbering continues from AUTO_SELECTION, giving 3, 4 and 5.
        /// </summary>
        LINEAR_TOP,
        FLAT_TOP,
        EXP_TOP,
    }
}
