using System.Runtime.CompilerServices;


namespace DigitalDemodAnalysis
{
    /// <summary>
    /// Carries the IPI interface from the native wrapper into this namespace under the name PI.
    /// </summary>
    public class PI : Zalrotor.RF.RSA.PiNativeWrapperdll.IPI
    {
        /// <summary>
        /// Adds the digital demod grammar: the keyword maps of the Globals classes, whose static
        /// constructors seal them into their native enum lists.
        /// </summary>
        public void AddPIGrammar()
        {
            RuntimeHelpers.RunClassConstructor(typeof(GPDemodGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(ConstellationGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(ErrorVsTimeGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(SignalQualityGlobals).TypeHandle);
        }
    }
}
