using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// An interface for a measurement that displays power, phase or frequency versus pulse number over time.
    /// </summary>
    public interface IStatisticsMeasurement : IMeasurement
    {
        /// <summary>
        /// A reference to the statistics parameters.
        /// </summary>
        IStatisticsParameters Parameters { get; }
        /// <summary>
        /// A reference to the statistics results.
        /// </summary>
        IStatisticsResults Results { get; }
    }
}
