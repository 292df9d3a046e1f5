using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// An exception indicating that a fatal memory error has occurred as
    /// evidenced by parameters containing NaNs or Infinities.  A message
    /// will be provided, but the client should check for this exception,
    /// call AtFatalError.ErrorFound() if found, and AtFatalError.ErrorFixed()
    /// when the fatal error is corrected.  This single operation is safe in
    /// single-threaded situations.  In case of multi-threaded situations, this
    /// exception should be handled by the client in a thread-safe manner.
    /// </summary>
    public class FatalErrorException : ApplicationException
    {
        /// <summary>
        /// A public constructor that allows the client to pass in a message.
        /// </summary>
        /// <param name="message">A message indicating a catastrophic error occurred.</param>
        public FatalErrorException(string message)
            : base(message)
        {
        }
    }
}
