using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// The state of the analysis, (defined by the user) of which it is not necessarily
    /// desired to be in sync with the analysis configuration (which includes all
    /// of its contstituent measurements as well.
    /// </summary>
    public class AnalysisPluginState
    {
        /// <summary>
        /// Builds a new cell set each call; the name is the same for every analysis, so callers
        /// should create it once per analysis.
        /// </summary>
        public static IAnalysisParameters Create(IRSASystem sys, IAnalysisInternal analysis)
        {
            return new AnalysisCells(sys.ISDB as InstrumentStateDatabase, "sysPluginState", analysis);
        }
    }
}
