using Zalrotor.RF.RSA.PluginsShared;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Shared.Markers;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Implements IPI; no state of its own, so the constructor has nothing to set up.
    /// </summary>
    public class PiMeasurementClient : IPI
    {
        public PiMeasurementClient()
        {
        }
    }
}
