/*
 * Builds a fatal, logged error for invalid operations in the real-time layer, always with the
 * fixed message "Invalid Operation" and an empty help link.
 */
using System;
using System.Text;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.RTL
{
    /// <summary>
    /// Exception derived from Shared.Error for invalid operations in the Real
    /// Time Layer.
    /// </summary>
    public class RtlInvalidOperationError : Error
    {
        public RtlInvalidOperationError(string msg)
        {
            message = "Invalid Operation";
            errorLevel = Severity.Fatal;
            logError = true;
            additionalMessage = msg;
            helpLink = string.Empty;
        }

        public RtlInvalidOperationError(string msg, Exception e)
        {
            message = "Invalid Operation";
            errorLevel = Severity.Fatal;
            logError = true;
            // The caller's message is followed by a newline and the exception's string form, so
            // the inner exception's details travel in additionalMessage.
            StringBuilder s = new StringBuilder(msg);
            s.Append("\n");
            s.Append(e);
            additionalMessage = s.ToString();
            helpLink = string.Empty;
        }
    }
}
