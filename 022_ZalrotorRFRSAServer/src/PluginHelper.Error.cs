/*
 * Defines a plugin error that carries a message and an additional message at severe level, with
 * logging turned off.
 */
using Shared = Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
  #region Error Classes

  #region AnalysisPluginError
  internal class AnalysisPluginError : Shared.Error
  {
    public AnalysisPluginError(string _message, string _addnlMessage)
      : base()
    {
      message = _message;
      errorLevel = Shared.Severity.Severe;
      logError = false;
      additionalMessage = _addnlMessage;
    }
  }
  #endregion
  #endregion
}
