/*
 * Relative subdirectory names, each ending in a backslash so they can be joined directly.
 */
namespace Zalrotor.RF.RSA
{
    internal class ApplicationDirectoryInfo
    {
        public const string RSASubdirectory = @"RSA\";
        public const string AppInfoSubdirectory = @"Zalrotor\RSA\";
    }
}
