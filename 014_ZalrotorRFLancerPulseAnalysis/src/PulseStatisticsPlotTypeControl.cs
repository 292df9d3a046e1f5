/*
 * Specializes EnumControl for PulseStatisticsPlotType; it adds no members, and its constructor
 * only calls the base constructor.
 */
using System.Windows.Forms;

using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// PulseStatisticsPlotTypeControl control.
    /// </summary>
    public class PulseStatisticsPlotTypeControl : EnumControl<PulseStatisticsPlotType>
    {
        public PulseStatisticsPlotTypeControl()
            : base()
        {
        }
    }
}
