/*
 * Specializes the generic EnumControl for PulseMeasurementFilter; it adds no members, and its
 * constructor only calls the base constructor.
 */
using System.Windows.Forms;
using System.Drawing.Design;

using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// PulseMeasurementFilterControl control.
    /// </summary>
    public class PulseMeasurementFilterControl : EnumControl<PulseMeasurementFilter>
    {
        public PulseMeasurementFilterControl()
            : base()
        {
        }
    }
}
