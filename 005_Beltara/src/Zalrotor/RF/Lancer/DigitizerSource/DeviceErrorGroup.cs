namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Status condition groups (PIErrorAttribute's group): the lowest group the source's
    /// filtered conditions take.
    /// </summary>
    internal static class DeviceErrorGroup
    {
        /// <summary>
        /// Conditions of the device's current state (group -1), as opposed to conditions of the
        /// data taken while they held (group 1).
        /// </summary>
        internal const int OperationError = -1;
    }
}
