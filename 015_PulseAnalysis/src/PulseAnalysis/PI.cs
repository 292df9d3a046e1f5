using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.PiNativeWrapperdll;

namespace PulseAnalysis
{
    /// <summary>
    /// Implements IPI with no state of its own; the constructor does nothing.
    /// </summary>
    public class PI : IPI
    {
        public PI()
        {
        }

        /// <summary>
        /// Adds the pulse grammar: the keyword maps of the Globals classes, whose static
        /// constructors seal them into their native enum lists.
        /// </summary>
        public void AddPIGrammar()
        {
            RuntimeHelpers.RunClassConstructor(typeof(PulseGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(PulseTraceGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(StatisticsGlobals).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(ResultTableGlobals).TypeHandle);
        }
    }
}
