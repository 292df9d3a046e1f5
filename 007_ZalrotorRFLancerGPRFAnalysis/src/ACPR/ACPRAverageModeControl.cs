/*
 * Exposes the ACPRAverageMode enumeration through the shared EnumControl base, adding no behavior
 * of its own.
 */
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public class ACPRAverageModeControl : EnumControl<ACPRAverageMode>
    {
        public ACPRAverageModeControl()
            : base()
        {
        }
    }
}
