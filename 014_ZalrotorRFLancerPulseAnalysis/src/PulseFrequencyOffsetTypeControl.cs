/*
 * Specializes the generic EnumControl for PulseFrequencyOffsetType; it adds no members, so all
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
    /// PulseFrequencyOffsetTypeControl control.
    /// </summary>
    public class PulseFrequencyOffsetTypeControl : EnumControl<PulseFrequencyOffsetType>
    {
        public PulseFrequencyOffsetTypeControl()
            : base()
        {
        }
    }
}
