using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Error numbers of the digitizer source's own threads.
    /// </summary>
    internal static class LocalMesg
    {
        /// <summary>
        /// The source's thread failed while starting and is closed again.
        /// </summary>
        internal const int ErrorClosingThread = (int)LancerPIErrors.FatalError;
    }
}
