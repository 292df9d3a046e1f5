/*
 * Holds the application version string as a compile-time constant.
 */
using System;
using Zalrotor.RF.RSA;

namespace Zalrotor.RF.RSA
{
	class ApplicationVersionInfo
	{
		/// <summary>
		/// Being const, the value is compiled into every place that reads it.
		/// </summary>
		public const string Version = "1.3.576";
	}
}
