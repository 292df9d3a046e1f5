using System;
using System.Threading;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A state machine that runs on a thread of its own. Initialize starts the thread, which
	/// makes its client context, runs InitializeThread and then the machine, and serves a
	/// message loop: Invoke and BlindInvoke run delegates on it, and reruns of the machine are
	/// posted to it. SendExitMessage takes the machine to Exit and ends the thread; Dispose does
	/// so and then calls Disposing.
	/// </summary>
	public abstract class ThreadStateMachine : StateMachineBase
	{
		private delegate void VoidDelegate();

		/// <summary>
		/// How long Initialize waits for the thread to start the machine.
		/// </summary>
		private const int StartTimeoutMilliseconds = 30000;

		private static readonly object s_quitTargetLock = new object();

		private Thread m_thread;
		private ClientContext m_context;
		private ManualResetEvent m_started = new ManualResetEvent(false);
		private ApplicationContext m_loopContext = new ApplicationContext();
		private bool m_init;
		private bool m_disposed;

		/// <summary>
		/// The thread the machine runs on (null before Initialize).
		/// </summary>
		public Thread StateMachineThread
		{
			get { return m_thread; }
		}

		/// <summary>
		/// True once the thread has initialized.
		/// </summary>
		public bool Init
		{
			get { return m_init; }
		}

		public bool Disposed
		{
			get { return m_disposed; }
		}

		/// <summary>
		/// The state in which the machine counts as started; Initialize returns once the machine
		/// has reached it (or any wait state, or Exit).
		/// </summary>
		protected virtual AnState StartedState
		{
			get { return AnState.Init; }
		}

		/// <summary>
		/// Starts the thread and waits until the machine has started.
		/// </summary>
		/// <returns>True when the thread initialized</returns>
		public bool Initialize()
		{
			m_thread = new Thread(new ThreadStart(ThreadProc));
			m_thread.Name = Name;
			m_thread.IsBackground = true;
			m_thread.SetApartmentState(ApartmentState.STA);
			m_thread.Start();
			m_started.WaitOne(StartTimeoutMilliseconds, false);
			return m_init;
		}

		/// <summary>
		/// Runs on the machine's thread before the machine first runs.
		/// </summary>
		/// <returns>True if successful</returns>
		protected virtual bool InitializeThread()
		{
			return true;
		}

		/// <summary>
		/// Runs on the machine's thread when it ends.
		/// </summary>
		protected virtual void CloseAnalysisThread()
		{
		}

		/// <summary>
		/// Runs when the machine is disposed, after its thread ended.
		/// </summary>
		protected virtual void Disposing()
		{
		}

		/// <summary>
		/// Runs the delegate on the machine's thread and returns its result.
		/// </summary>
		public object Invoke(Delegate d, object[] args)
		{
			if (Thread.CurrentThread == m_thread || m_context == null)
			{
				return d.DynamicInvoke(args);
			}
			return m_context.Delegator.Invoke(d, args);
		}

		/// <summary>
		/// Posts the delegate to the machine's thread without waiting.
		/// </summary>
		public void BlindInvoke(Delegate d, object[] args)
		{
			if (m_context == null)
			{
				throw new InvalidOperationException(Name + ": state machine thread not started");
			}
			m_context.Delegator.BlindInvoke(d, args);
		}

		/// <summary>
		/// Posts another run of the machine to its thread.
		/// </summary>
		public override void ScheduleRerunStateMachine()
		{
			if (m_context != null && !m_disposed)
			{
				BlindInvoke(new VoidDelegate(RunOnThread), null);
			}
		}

		/// <summary>
		/// Posts the exit to the machine's thread: the machine goes to Exit and the thread ends.
		/// </summary>
		protected virtual void SendExitMessage()
		{
			if (m_context != null && m_thread != null && m_thread.IsAlive)
			{
				BlindInvoke(new VoidDelegate(OnExitMessage), null);
			}
		}

		public override void Dispose()
		{
			if (m_disposed)
			{
				return;
			}
			SendExitMessage();
			if (m_thread != null && m_thread != Thread.CurrentThread)
			{
				m_thread.Join(StartTimeoutMilliseconds);
			}
			m_disposed = true;
			Disposing();
			base.Dispose();
		}

		private void ThreadProc()
		{
			try
			{
				ClientContext.Initialize();
				m_context = ClientContext.ClientID;
				m_init = InitializeThread();
				if (m_init)
				{
					RunOnThread();
					// As in RtlClient, Application.Run is restarted after an exception escapes it,
					// so only the exit message ends the loop.
					bool stopMessageLoop = false;
					while (!stopMessageLoop)
					{
						try
						{
							Application.Run(m_loopContext);
							stopMessageLoop = true;
						}
						catch (Exception exc)
						{
							new Error(exc).Fire(null);
						}
					}
				}
			}
			finally
			{
				m_started.Set();
			}
		}

		private void RunOnThread()
		{
			RunStateMachine();
			if (CurState == StartedState || CurState == AnState.Exit || IsWaitState(CurState))
			{
				m_started.Set();
			}
		}

		private void OnExitMessage()
		{
			try
			{
				ExitRcvFlag = true;
				GotoNextState(AnState.Exit);
				RunCurState();
				CloseAnalysisThread();
			}
			finally
			{
				ExitMessageLoop(m_loopContext);
			}
		}

		/// <summary>
		/// Ends the calling thread's message loop, run with loopContext. Mono posts the quit to
		/// the loop's main form, and without one to the first thread that made a window, so the
		/// loop gets a form of this thread. Under Mono two threads that make their forms at once,
		/// as the system's threads do when it shuts down, can deadlock: they make them one at a time.
		/// </summary>
		public static void ExitMessageLoop(ApplicationContext loopContext)
		{
			lock (s_quitTargetLock)
			{
				Form quitTarget = new Form();
				IntPtr handle = quitTarget.Handle;
				loopContext.MainForm = quitTarget;
			}
			Application.ExitThread();
		}
	}
}
