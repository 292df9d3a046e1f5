using System;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.CommonAnalysis
{
    /// <summary>
    /// Common analysis class.
    /// </summary>
    public class Analysis : PluginsShared.AnalysisBaseWithProxies
    {
        /// <summary>
        /// One shared descriptor for every instance; the factory compares requested types against
        /// its AnalysisType, so all instances report the same type.
        /// </summary>
        private static AnalysisInformation s_info = new AnalysisInformation(
            "Beltara RTSA",
            ApplicationInformation.Info.MainWindowName, null);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="system">Reference to the running system</param>
        /// <param name="name">Instance name</param>
        /// <param name="analysisType">Type of the analysis</param>
        public Analysis(IRSASystem system, string name, string analysisType)
            : base(system, name, analysisType)
        {
        }

        /// <summary>
        /// Returns static information.
        /// </summary>
        public static AnalysisInformation AnalysisInfo
        {
            // Static access lets the factory list and match this analysis before any instance
            // exists.
            get { return s_info; }
        }

        #region Analysis Specific Creation

        /// <summary>
        /// Creates the analysis properties in the database. This analysis has none.
        /// </summary>
        /// <param name="db">Database to create cells in</param>
        /// <param name="collection">Parent cell for the mode</param>
        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
        }

        /// <summary>
        /// Get information about this analysis
        /// </summary>
        public override IAnalysisInformation Info
        {
            // Returns the same static object as AnalysisInfo, so instance and factory information
            // always agree.
            get { return s_info; }
        }

        #endregion
    }
}
