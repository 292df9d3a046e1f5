using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// methods required by the system shutdown object
    /// </summary>
    public interface ISystemShutdown
    {
        /// <summary>
        /// Asks listeners to shut themselves down.
        /// </summary>
        event EventHandler ShutYourselfDown;

        /// <summary>
        /// Starts shutdown of the whole system.
        /// </summary>
        void ShutdownTheSystem();

        /// <summary>
        /// True once shutdown has started.
        /// </summary>
        bool ShuttingDown { get; }

        /// <summary>
        /// True once shutdown has finished. ShutdownCompleteChanged reports the change.
        /// </summary>
        bool ShutdownComplete { get; }

        /// <summary>
        /// Raised when ShutdownComplete changes.
        /// </summary>
        event EventHandler ShutdownCompleteChanged;
    }
}
