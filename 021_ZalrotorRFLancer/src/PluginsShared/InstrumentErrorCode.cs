using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Errors the shared trace cells fire.
    /// </summary>
    public static class InstrumentErrorCode
    {
        /// <summary>A saved trace file could not be opened or read.</summary>
        public const int TraceFileOpenFailed = (int)LancerPIErrors.RestoreError;
    }
}
