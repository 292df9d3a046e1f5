namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Status condition groups (PIErrorAttribute's group): the highest group the source's
    /// filtered conditions take.
    /// </summary>
    internal static class DeviceErrorCategory
    {
        /// <summary>
        /// The source's own conditions are those of the device's current state (group -1).
        /// </summary>
        internal const int Source = -1;
    }
}
