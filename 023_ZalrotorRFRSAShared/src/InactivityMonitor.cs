/*
 * Watches for stalled analysis on its own thread. Start launches a named thread that registers for
 * notifies, arms a one-shot timer and then pumps messages until the shutdown notify arrives. Run
 * notifies re-arm or stop the timer, and results notifies restart it. If the timer fires while the
 * last Run value was true, thread stacks are dumped and the timer is stopped until the next notify
 * re-arms it. All state is static and shared between the calling thread, the monitor thread and
 * the timer callback.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.RSA.Shared
{
	public class InactivityMonitor
	{
		private static IsdbNotifyHelper helper;
		private static System.Threading.Timer inactivityTimer;
		private static int InactivityTimeout;
		private static bool m_run = false;


		public static void Start( int timeoutMilliseconds )
		{
			Thread thread = new Thread( new ThreadStart( InactivityMonitorThread ) );
			thread.Name = "InactivityMonitor";
			// This is stored before the thread starts, because the thread reads it when arming the
			// timer.
			InactivityTimeout = timeoutMilliseconds;

			ManagedThreads.Threads.Add( thread );

			thread.Start();

		}

		private static void InactivityMonitorThread()
		{
			ClientContext.Initialize();

			RSASystem.System.ISDB.RegisterForNotifies();

			// The timer is one-shot because its period is Infinite. With 5000 it fires once, 5 s
			// after creation, unless Change re-arms it first.
			inactivityTimer = new System.Threading.Timer( new TimerCallback( OnInactivityTimeout ), null, InactivityTimeout, System.Threading.Timeout.Infinite );
			helper = new IsdbNotifyHelper();
			IAnalysis analysis = RSASystem.System.Analyses.GetAnalysisInstance( RSASystem.System.AnalysisChains.ActiveAnalysis );
			// Without an active non-diagnostic analysis, no Run handler is registered and m_run
			// stays false. The first timeout then only stops the timer, with no dump.
			if ( ( analysis != null ) && !analysis.Info.Diagnostics )
			{
				// Register for state change notifications
				helper.Add(analysis.SystemParameters.Run, new EventHandler(Run_ValueChanged), true);
				helper.Add(analysis.SystemParameters.ResultsConsumedParameters[0], "ResultsChanged", new EventHandler(MainApplication_ResultsChanged), false);
				helper.Initialize();
			}
			helper.Add( RSASystem.System.Shutdown, "ShutYourselfDown", new EventHandler( InactivityMonitorExit ), false );

			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
			// This blocks and pumps messages on this thread until InactivityMonitorExit calls
			// ExitThread. Only then does the cleanup below run.
			Application.Run();
			Application.ThreadException -= new ThreadExceptionEventHandler(Application_ThreadException);

			helper.Dispose();

			RSASystem.System.ISDB.UnregisterForNotifies();
		}

		static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{

		}

		private static void Run_ValueChanged( object sender, EventArgs e )
		{
			IBooleanParameter param = sender as IBooleanParameter;
			if ( param != null )
			{
				m_run = param.Value;
				if ( m_run )
				{
					inactivityTimer.Change( InactivityTimeout, System.Threading.Timeout.Infinite );
				}
				else
				{
					inactivityTimer.Change( System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite );
				}
			}
		}		
		
		private static void MainApplication_ResultsChanged( object sender, EventArgs e )
		{
			// Each results change restarts the full countdown, whatever the current Run value.
			inactivityTimer.Change( InactivityTimeout, System.Threading.Timeout.Infinite );
		}

		private static void OnInactivityTimeout( Object o )
		{
			if ( m_run )
			{
				ManagedThreads.DumpStacks();
			}
			inactivityTimer.Change( System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite );
		}

		private static void InactivityMonitorExit( object sender, System.EventArgs e )
		{
			Application.ExitThread();
		}
	}
}
