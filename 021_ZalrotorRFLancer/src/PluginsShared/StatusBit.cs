using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Status conditions that the analysis control state machine sets on a measurement.
    /// </summary>
    public static class StatusBit
    {
        /// <summary>
        /// The setup changed so that a measurement needing several acquisitions has to acquire
        /// again before a reanalysis can give it results.
        /// </summary>
        public const int cfgHasChanged = (int)LancerPIErrors.MultiAcqRequiresPrimary;
    }
}
