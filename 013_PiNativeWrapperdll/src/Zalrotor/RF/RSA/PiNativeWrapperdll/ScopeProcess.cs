namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
	public class ScopeProcess
	{
		public ScopeProcess()
		{
		}

		/// <summary>
		/// Waits for the main application's shutdown event.
		/// </summary>
		public static unsafe void WaitForExit()
		{
			// uint.MaxValue is the infinite timeout, so this blocks until the event is signalled.
			uint timeForever = uint.MaxValue;

			Module1.WaitForSingleObject(Module1.pkgShutdownEvent, timeForever);
		}
	}
}
