using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// The errors currently returned by the meas factories.
    /// </summary>
    /// <remarks>This is an interim structure until full implemntation of server error handling.</remarks>
    internal class MeasurementPluginError : Error
    {
        public MeasurementPluginError(string _message, string _addnlMessage)
        {
            message = _message;
            // Every plug-in error is critical and is not logged.
            errorLevel = Severity.Severe;
            logError = false;
            additionalMessage = _addnlMessage;
        }
    }//class MeasurementPluginError
}
