using System;
using System.Diagnostics;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// The current time with the resolution of the performance counter: the time at start-up
	/// plus the time elapsed since, so successive readings never go back.
	/// </summary>
	public class HighResClock
	{
		private static readonly DateTime s_start = DateTime.Now;
		private static readonly Stopwatch s_elapsed = Stopwatch.StartNew();

		public static DateTime Now
		{
			get { return s_start + s_elapsed.Elapsed; }
		}
	}
}
