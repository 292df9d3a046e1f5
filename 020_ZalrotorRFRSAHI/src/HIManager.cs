/*
 * Opens one window per analysis chain, each on its own STA thread, and keeps track of them.
 * Startup subscribes to the chain added, removed and replaced notifications and starts the front
 * panel monitor. An added chain either takes over a window whose entry holds a null id, or gets a
 * new entry plus a WindowSpawner thread that builds the window and runs its message loop.
 * WindowsCollection pairs chain ids with windows under a lock; the spawner publishes its window
 * through SetWindow, and closing or replacing waits up to five seconds for that to happen. The
 * first window shown raises StartupCompletedChanged once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.RSA.HI
{
	public class HIManager : IRSASubsystem, IDisposable
	{
		#region [ RSA SubSystem Methods ]
		
		public event EventHandler StartupCompletedChanged = null;

        private WindowsCollection windows = new WindowsCollection();
        private FrontPanelDriver fp = FrontPanelDriver.GetInstance();

		bool IRSASubsystem.Startup(IRSASystem system)
		{
			this.system = system as ILancerSystem;
			
			//set up an event handler to get any added analysischains
			this.system.AnalysisChains.AnalysisChainAdded += new EventHandler(AnalysisChains_AnalysisChainAdded);
			this.system.AnalysisChains.AnalysisChainRemoved += new EventHandler(AnalysisChains_AnalysisChainRemoved);
			this.system.AnalysisChains.AnalysisChainReplaced += new EventHandler(AnalysisChains_AnalysisChainReplaced);

            // The monitor started here is stopped again in Shutdown.
            this.fp.StartMonitor();

			return true;  //State startup is done synchronously
		}

        bool IRSASubsystem.Shutdown(IRSASystem system)
        {
            fp.StopMonitor();
            // Only windows already published by their spawner threads are closed; entries still
            // waiting for a window are skipped.
            windows.CloseAllWindows();
            return true;
        }

		bool IRSASubsystem.StartupCompleted { get { return startupCompleted; } }
		int IRSASubsystem.CreationOrder { get { return 40; } }
		string IRSASubsystem.Name { get { return "Human Interface Subsystem"; } }

		#endregion

        /// <summary>
        /// Closes the windows like Shutdown does, but leaves the front panel monitor running.
        /// </summary>
        public void Dispose()
        {
            windows.CloseAllWindows();
        }

		#region [ AnalysisChains event handlers ]

		private void AnalysisChains_AnalysisChainAdded(object sender, EventArgs e)
		{
			ClientNotifyArgs args = e as ClientNotifyArgs;
			if ( args == null )
				return;
			Identifier idChain = args.Argument as Identifier;
			if( idChain == null )
				return;

            IAnalysisChainParameter c = system.AnalysisChains.GetAnalysisChain(idChain);

            // A chain that is gone or already marked removed gets no window.
            if (c == null || c.IsRemoved) return;

			// ReplaceWindow with a null old id rebinds an existing window whose entry holds a null
			// id to this chain. Only when no such window turns up within the wait does a new
			// window thread get created.
			if ( ! windows.ReplaceWindow(null, idChain))
			    CreateAnalysisWindow(idChain);
		}

		public void AnalysisChains_AnalysisChainRemoved(object sender, EventArgs e)
		{
			ClientNotifyArgs args = e as ClientNotifyArgs;
			if ( args == null )
				return;
			Identifier idChain = args.Argument as Identifier;
			if( idChain == null )
				return;

            // This can block the notifying thread for up to five seconds if the chain's window has
            // not yet been created.
            windows.CloseWindow(idChain);
		}
		
		private void AnalysisChains_AnalysisChainReplaced(object sender, EventArgs e)
		{
			ClientNotifyArgs args = e as ClientNotifyArgs;
			if ( args == null )
				return;
			Identifier[]idChains = args.Argument as Identifier[];
			if( idChains == null )
				return;
			// The argument carries the old id at index 0 and the new id at index 1. The existing
			// window is rebound to the new chain rather than reopened, and the result is ignored.
			windows.ReplaceWindow(idChains[0], idChains[1]);
		}

		#endregion

        private delegate void CloseDelegate();

        /// <summary>
        /// Shared between the notification handlers and the spawner threads, so every access to the
        /// list goes through lock (this).
        /// </summary>
        private class WindowsCollection
        {
            /// <summary>
            /// Window stays null until the spawner thread calls SetWindow; IdChain can change later
            /// through ReplaceWindow.
            /// </summary>
            private class RSAWindowInfo
            {
                public RSAWindow Window;
                public Identifier IdChain;
                public RSAWindowInfo(Identifier idChain)
                {
                    this.IdChain = idChain;
                }
            }

            /// <summary>
            /// 5 tries at 1000 ms each give the five-second upper bound on waiting for a window.
            /// </summary>
            const int waitLoopCount = 5;
            const int waitLoopMilliseconds = 1000;

            public void Add(Identifier id)
            {
                lock (this)
                {
                    windows.Add(new RSAWindowInfo(id));
                }
            }

            public void Remove(Identifier id)
            {
                lock (this)
                {
                    RSAWindowInfo info = null;
                    foreach (RSAWindowInfo wrapper in windows)
                    {
                        if (wrapper.IdChain == id)
                        {
                            info = wrapper;
                            // Only the first entry with a matching id is removed.
                            break;
                        }
                    }

                    if (info != null)
                    {
                        windows.Remove(info);
                    }
                }
            }

            public void SetWindow(Identifier id, RSAWindow window)
            {
                lock (this)
                {
                    foreach (RSAWindowInfo wrapper in windows)
                    {
                        if (wrapper.IdChain == id)
                        {
                            wrapper.Window = window;
                            // Stamping the id on the window keeps the window's AnalysisChainID
                            // equal to the entry's id, which ThreadProc relies on when it removes
                            // the entry after the window closes.
                            wrapper.Window.AnalysisChainID = id;
                            break;
                        }
                    }
                }
            }

            public void CloseWindow(Identifier id)
            {
                RSAWindowInfo info = null;
                
                // The search holds the lock, but the sleep loop below runs outside it, so the
                // spawner's SetWindow call, which takes the same lock, is not blocked while this
                // waits.
                lock (this)
                {
                    foreach (RSAWindowInfo wrapper in windows)
                    {
                        if (wrapper.IdChain == id)
                        {
                            info = wrapper;
                            break;
                        }
                    }
                }

                if (info != null)
                {
                    //Wait up to 5 seconds for a window to appear.
                    for (int i = 0; i < waitLoopCount; i++)
                    {
                        RSAWindow window = info.Window;
                        if (window != null)
                        {
                            window.InvokeClose();
                            break;
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(waitLoopMilliseconds);
                        }
                    }
                }
            }

            public bool ReplaceWindow(Identifier oldId, Identifier newId)
            {
                bool found = false;

                lock (this)
                {
                    // Iterates a copy of the list, so the loop works on a fixed set of entries
                    // even while the lock is released inside the wait.
                    foreach (RSAWindowInfo wrapper in windows.ToArray())
                    {
                        // The lock is released while waiting up to five seconds, so SetWindow on
                        // the window thread can publish the window meanwhile.
                        if (wrapper != null && wrapper.IdChain == oldId)
                        {
                            //Wait up to 5 seconds for a window to appear.
                            for(int i=0;i<waitLoopCount;i++)
                            {
                                RSAWindow w = wrapper.Window;
                                if(w != null)
                                {
                                    // Both the entry and the window get the new id, so later
                                    // CloseWindow calls and the spawner's final Remove find the
                                    // entry under the new id.
                                    wrapper.IdChain = newId;
                                    w.AnalysisChainID = newId;
                                    found = true;
                                    break;
                                }
                                else
                                {
                                    Monitor.Wait(this, waitLoopMilliseconds);
                                }
                            }
                        }
                    }
                }

                return found;
            }

            public void CloseAllWindows()
            {
                RSAWindowInfo[] wrappers = null;
                lock (this)
                {
                    // Copies the list under the lock, then closes the windows outside it.
                    wrappers = windows.ToArray();
                }

                foreach (RSAWindowInfo wrapper in wrappers)
                {
                    if (wrapper != null && wrapper.Window != null)
                    {
                        wrapper.Window.InvokeClose();
                    }
                }
            }

            private List<RSAWindowInfo> windows = new List<RSAWindowInfo>();
        }

		#region [ Create Analysis Window ]

		private void CreateAnalysisWindow(Identifier id)
		{
			// When the window asks to close, the chain's removal is requested through this
			// delegate.
			RSAWindow.CloseWindowDelegate deleg = new RSAWindow.CloseWindowDelegate(CloseAnalysisWindow);
            // The entry exists before the thread starts, so close or replace notifications that
            // arrive before the window is built find the entry and wait for its window.
            windows.Add(id);

            WindowSpawner spawner = new WindowSpawner(system, fp, id, deleg, windows, this);
            
            Thread thread = new Thread(new ThreadStart(spawner.ThreadProc));
		    ManagedThreads.Threads.Add(thread);
			// Windows Forms needs a single-threaded apartment, and this must be set before Start.
			thread.SetApartmentState(ApartmentState.STA);
			// count is static, so thread names keep counting across instances: HI1, HI2, and so
			// on.
			thread.Name = "HI" + ++count;
			thread.Start();
		}

        private class WindowSpawner
        {
            private WindowsCollection windows = null;
            private ILancerSystem system = null;
            private Identifier id = null;
            private RSAWindow.CloseWindowDelegate closer = null;
            private FrontPanelDriver fp = null;
            private HIManager parent = null;

            public WindowSpawner(ILancerSystem system, FrontPanelDriver fp, Identifier id, 
                                 RSAWindow.CloseWindowDelegate closer, WindowsCollection windows,
                                 HIManager parent)
            {
                this.system = system;
                this.id = id;
                this.closer = closer;
                this.windows = windows;
                this.fp = fp;
                this.parent = parent;
            }

            public void ThreadProc()
            {
                //Set up the context for this particular thread.
                ClientContext.Initialize(ClientType.Default);

                //Register for ISDB notifications
                system.ISDB.RegisterForNotifies();

                //Create the analysis window instance.

                IAnalysis analysis = system.Analyses.GetAnalysisInstance(id);
                // A diagnostics analysis gets a plain RSAWindow; any other analysis, or a missing
                // one, gets an AnalysisWindow.
                bool isDiagnostics = (analysis != null) && analysis.Info.Diagnostics;

                // Get an instance to the proper window type
                RSAWindow window = (isDiagnostics) ?
                                   new RSAWindow(system, fp, closer) :
                                   new AnalysisWindow(system, fp, closer);

                // The window is published before the message loop starts, which ends any waits in
                // CloseWindow or ReplaceWindow.
                windows.SetWindow(id, window);
                window.Shown += OnAnalysisWindowShown;

                //Execute the window.
                Application.ThreadException += Application_ThreadException;
                try
                {
                    // Blocks this thread until the window closes.
                    Application.Run(window);
                }
                catch (Exception e)
                {
                    // Exceptions that escape Run and unhandled UI-thread exceptions from the
                    // handler below are both reported through Error with the same code.
                    new Error(e, 117).Fire(null);
                }
                Application.ThreadException -= Application_ThreadException;

                // Uses the window's current AnalysisChainID rather than the spawning id, because
                // ReplaceWindow may have rebound the window to a different chain.
                windows.Remove(window.AnalysisChainID);
                window.Shown -= OnAnalysisWindowShown;

                //Cleanup the ISDB
                system.ISDB.UnregisterForNotifies();
            }

            private void OnAnalysisWindowShown(object sender, EventArgs e)
            {
	            // Every window calls this when shown; StartupHasCompleted acts only on the first
	            // call.
	            parent.StartupHasCompleted();
            }

            void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
            {
                new Error(e.Exception, 117).Fire(null);
            }
        }

		private void CloseAnalysisWindow(Identifier idChain)
		{
			// Asks the system to remove the chain rather than closing the window directly. The
			// window is then closed through the AnalysisChainRemoved notification.
			system.AnalysisChains.RequestRemoveAnalysisChain(idChain);
		}

		#endregion

		#region [ Private State Methods ]
		
		private ILancerSystem system;
		private static long count = 0;

		/// <summary>
		/// When set, the first analysis window has been shown.
		/// </summary>
		private bool startupCompleted = false;

		public void StartupHasCompleted()
		{
			// The flag makes the event fire only once, however many windows are shown.
			if ( ! startupCompleted )
			{
				startupCompleted = true;
				if (StartupCompletedChanged != null)
					StartupCompletedChanged(this, EventArgs.Empty);
			}
			
		}

		#endregion
	}
}
