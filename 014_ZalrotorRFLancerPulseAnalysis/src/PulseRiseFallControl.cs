/*
 * Specializes EnumControl for PulseRiseFall; it adds no members, and its constructor only calls
 * the base constructor.
 */
using System.Windows.Forms;
using System.Drawing.Design;

using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// PulseRiseFallControl control.
    /// </summary>
    public class PulseRiseFallControl : EnumControl<PulseRiseFall>
    {
        public PulseRiseFallControl()
            : base()
        {
        }
    }
}
