using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Base class for all pulse analysis measurements
    /// </summary>
    public abstract class PulseMeasurementBase : MeasurementFacade, IPulseMeasurementBase
    {
        public PulseMeasurementBase(IRSASystem system) : base(system) { }

        /// <summary>
        /// Null when the implementation is not a PulseMeasurement, so callers must check before
        /// use.
        /// </summary>
        public IPulseParameters SharedParameters
        {
            get
            {
                PulseMeasurement m = Implementation as PulseMeasurement;
                if (m != null)
                    return m.Parameters;
                else
                    return null;
            }
        }
    }
}
