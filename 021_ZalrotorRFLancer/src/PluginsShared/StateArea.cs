using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// The parts of the saved state that cells belong to.
    /// </summary>
    public static class StateArea
    {
        /// <summary>
        /// The state kept with a saved trace: its enable, freeze and settings description.
        /// </summary>
        public const SaveSubset Measurements = SaveSubset.SelectedTrace;
    }
}
