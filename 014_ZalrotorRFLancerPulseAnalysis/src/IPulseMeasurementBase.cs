namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// An interface for pulse measurements that expose the shared pulse parameters.
    /// </summary>
    public interface IPulseMeasurementBase
    {
        /// <summary>
        /// A reference to the parameters shared by all pulse analysis measurements.
        /// </summary>
        IPulseParameters SharedParameters { get; }
    }
}
