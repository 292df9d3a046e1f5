/*
 * Specializes EnumControl for TraceSelection; nothing is added beyond what EnumControl already
 * provides.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class TraceSelectionControl : EnumControl<TraceSelection>
    {
        public TraceSelectionControl()
        {
        }
    }
}
