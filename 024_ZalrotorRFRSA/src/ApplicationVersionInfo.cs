/*
 * Holds the application's version string as a single compile-time constant.
 */
using System;

namespace Zalrotor.RF.RSA
{
    class ApplicationVersionInfo
    {
        public const string Version = "1.3.576";
    }
}
