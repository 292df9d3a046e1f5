using System;

namespace Zalrotor.RF.RSA
{
    /// <summary>
    /// The application version number.  It is updated manually.
    /// </summary>
    class ApplicationVersionInfo
    {
        /// <summary>
        /// The Version Number of the application
        /// </summary>
        public const string Version = "1.3.576";
    }
}
