using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Error numbers the digitizer source reports.
    /// </summary>
    internal static class App
    {
        internal enum Codes
        {
            /// <summary>
            /// The acquisition data could not be taken from the digitizer; the message says why.
            /// </summary>
            UserMessage = (int)LancerPIErrors.CantGetAcquisitionData
        }
    }
}
