using System;

namespace Zalrotor.RF.RSA
{
    /// ApplicationVersionInfo helper class
    class ApplicationVersionInfo
    {
        // Application version string.
        public const string Version = "1.3.576";
    }
}
