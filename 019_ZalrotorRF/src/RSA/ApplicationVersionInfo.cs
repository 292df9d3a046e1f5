/*
 * Holds the application version string as a compile-time constant.
 */
using System;

namespace Zalrotor.RF.RSA
{
    internal class ApplicationVersionInfo 
    {
        public const String Version = "1.3.576";
    }
}
