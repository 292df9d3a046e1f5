/*
 * Holds the application version as a compile-time string constant.
 */
namespace Zalrotor.RF.RSA
{
    internal class ApplicationVersionInfo
    {
        public const string Version = "1.3.576";
    }
}
