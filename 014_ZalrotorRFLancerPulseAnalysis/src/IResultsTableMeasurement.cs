using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// An interface for a measurement that displays a table of results.
    /// </summary>
    public interface IResultsTableMeasurement : IMeasurement
    {
        /// <summary>
        /// A reference to the results table parameters.
        /// </summary>
        IResultsTableParameters Parameters { get; }
        /// <summary>
        /// A reference to the results table results.
        /// </summary>
        IResultsTableResults Results { get; }
    }
}
