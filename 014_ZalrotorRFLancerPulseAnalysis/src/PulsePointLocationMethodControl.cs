/*
 * Specializes the generic EnumControl for PulsePointLocationMethod; it adds no members, so all
 * behaviour comes from the base class.
 */
using System.Windows.Forms;
using System.Drawing.Design;

using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// PulsePointLocationMethodControl control.
    /// </summary>
    public class PulsePointLocationMethodControl : EnumControl<PulsePointLocationMethod>
    {
        public PulsePointLocationMethodControl()
            : base()
        {
        }
    }
}
