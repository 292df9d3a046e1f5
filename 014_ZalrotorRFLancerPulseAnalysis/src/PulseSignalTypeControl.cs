/*
 * Specializes EnumControl for PulseSignalType; it adds no members, and its constructor only calls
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
    /// PulseSignalTypeControl control.
    /// </summary>
    public class PulseSignalTypeControl : EnumControl<PulseSignalType>
    {
        public PulseSignalTypeControl()
            : base()
        {
        }
    }
}
