/*
 * Specializes EnumControl for AnalysisPowerUnits; its empty constructor adds nothing to the
 * inherited behavior.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class AnalysisPowerUnitsControl : EnumControl<AnalysisPowerUnits>
    {
        public AnalysisPowerUnitsControl()
        {
        }
    }
}
