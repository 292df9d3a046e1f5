/*
 * Exposes the application version string as a constant within this assembly.
 */
namespace Zalrotor.RF.RSA
{
internal class ApplicationVersionInfo
{
	public const string Version = "1.3.576";
}
};
