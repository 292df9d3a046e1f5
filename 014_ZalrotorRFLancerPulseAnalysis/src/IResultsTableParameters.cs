using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;


namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// An interface for measurement parameters used by the results table measurement.
    /// </summary>
    public interface IResultsTableParameters : IDefaultable
    {
        /// <summary>
        /// Reference level for converting power plots to dBm.
        /// </summary>
        INumericParameter ReferenceLevel { get; }

        /// <summary>
        /// Vertical units.
        /// </summary>
        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }

        /// <summary>
        /// Given a result type, returns the parameter that allows enabling and disabling the 
        /// corresponding row in the Results Table view.
        /// </summary>
        /// <param name="result">Result type of row of interest in the Results Table view.</param>
        /// <returns>Reference to the parameter allowing enabling and disabling of the 
        /// corresponding row, null if the result type doesn't exist in the analysis.</returns>
        IBooleanParameter GetEnableParameter(PulseResultType result);
    }
}
