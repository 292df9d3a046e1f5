/*
 * Specializes EnumControl for PulseResultType; it adds no members, and its constructor only calls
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
    /// PulseResultTypeControl control.
    /// </summary>
    public class PulseResultTypeControl : EnumControl<PulseResultType>
    {
        public PulseResultTypeControl()
            : base()
        {
        }
    }
}
