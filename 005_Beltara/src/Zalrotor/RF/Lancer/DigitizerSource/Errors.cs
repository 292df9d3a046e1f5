using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Error numbers of the digitizer source's settings.
    /// </summary>
    internal static class Errors
    {
        /// <summary>
        /// The scope's horizontal (trigger) position is outside 1 to 99 percent while the analysis
        /// starts at the center of the acquisition.
        /// </summary>
        internal const int TriggerPositionNotSupportedDueToReanalysis = (int)LancerPIErrors.TriggerPositionNotSupported;
    }
}
