using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.PiNativeWrapperdll;
#if USE_PLUGINS_SHARED
#else
#endif



namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    public class PI : IPI
    {
        /// <summary>
        /// Adds the GPRF grammar: the keyword maps of the Globals classes, whose static
        /// constructors seal them into their native enum lists.
        /// </summary>
        public void AddPIGrammar()
        {
            RuntimeHelpers.RunClassConstructor(typeof(GPRFGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(ACPRGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(CCDFGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(OBWGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(SpuriousGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(PhaseNoiseGlobals).TypeHandle);
        }
    }
}
