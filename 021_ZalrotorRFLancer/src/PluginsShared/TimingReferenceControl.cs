/*
 * Closes EnumControl over TimingReference; all behavior is inherited, since the constructor is
 * empty.
 */
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    public class TimingReferenceControl : EnumControl<TimingReference>
    {
        public TimingReferenceControl()
        {
        }
    }
}
