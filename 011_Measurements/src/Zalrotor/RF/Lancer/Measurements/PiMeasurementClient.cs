using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;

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

        /// <summary>
        /// Adds the measurements' grammar: the keyword maps of the Globals classes, whose static
        /// constructors seal them into their native enum lists.
        /// </summary>
        public void AddPIGrammar()
        {
            RuntimeHelpers.RunClassConstructor(typeof(GeneralGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(SpecanGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(SpectrogramGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(DPSAGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(AmpVsTimeGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(SignalVsTimeGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(OverviewGlobals).TypeHandle);
        }
    }
}
