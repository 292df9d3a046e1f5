/*
 * Gives every GP digital demod measurement facade access to the shared demod parameters. They are
 * read from the implementation when that is a GPDigitalDemodMeasurement.
 */
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// Base class for all GP Digital Demod measurements
    /// </summary>
    public abstract class GPDigitalDemodMeasurementBase : MeasurementFacade, IGPDigitalDemodMeasurementBase
    {
        public GPDigitalDemodMeasurementBase(IRSASystem system) : base(system) { }

        public IGPDigitalDemodParameters SharedParameters
        {
            get 
            {
                // Returns null when the implementation is missing or of another type, so callers
                // must check the result before use.
                GPDigitalDemodMeasurement m = Implementation as GPDigitalDemodMeasurement;
                if (m != null)
                    return m.Parameters;
                else
                    return null;
            }
        }
    }
}
