/*
 * Exposes the application version as a compile-time string constant.
 */
using System;

namespace Zalrotor.RF.RSA
{
	internal class ApplicationVersionInfo
	{
		public const string Version = "1.3.576"; // major.minor.buildNumber

		public ApplicationVersionInfo()
		{
		}
	}
}
