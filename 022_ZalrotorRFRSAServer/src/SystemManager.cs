using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Collections.Specialized;
using Microsoft.Win32;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.RSA.Server
{
	/// <summary>This class coordinates Startup, Restore, Shutdown and ThreadException Handling</summary>
	/// <LastReviewedDate>1/23/2006</LastReviewedDate>
	public class SystemManager : RemotableObject, ISystemShutdown
	{
		#region Private or protected members
		/// <summary>
		/// Subsystems whose startup has not yet reported completion; when this empties, the system
		/// is told startup is complete.
		/// </summary>
		List<IRSASubsystem> m_waitingForStartup = new List<IRSASubsystem>();
		IsdbNotifyHelper m_startupHelper = new IsdbNotifyHelper();

		private EventHandler m_shutdownCompleteChanged;
		private bool m_timeToShutdown;
		private STADelegate m_shutdownDelegate;

		private IRSASystem m_system;
		private ListDictionary m_clientEventHandlers;
		private IRSASubsystem[] m_subSystems;

		private AutoResetEvent m_shutdownMonitorEvent;
		private Thread m_shutdownMonitorThread;

		private bool m_shutdownCompleted = false;

		private int m_myTid;

		private ApplicationContext m_loopContext = new ApplicationContext();

		#endregion

		#region Public members

		/// <summary>Run starts everything up, then hangs in the application message loop, which it can only
		/// leave by a call to ShutdownTheSystem or if one of the two events it is listening for comes through</summary>
		/// <param name="systemObject">The object that represents an instrument, this will be the IRSASystem interface position of this object</param>
		/// <param name="startedDelegate">an EventHandler to fire after <b>all</b> subsystems have started up for the first time</param>
		/// <param name="systemRestoreCompleteDelegate">an EventHandler to fire after the system and all subsystems have been restored</param>
		public static void Run(IRSASystem systemObject, EventHandler startedDelegate, EventHandler systemRestoreCompleteDelegate)
		{
			// The constructor is private, so Run is the only way an instance is made, and each
			// call makes a separate manager.
			SystemManager sys = new SystemManager();

			sys.m_system = systemObject;
			((IRSASystemInternal) systemObject).SetShutdown(sys);

			// Subsystems start, restore and post-restore start all finish before the
			// thread-exception handler is hooked and before this thread's id is recorded.
			if (!StartupSystem(sys, startedDelegate, systemRestoreCompleteDelegate))
				throw new InvalidOperationException("Cant startup the system");

			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);

			// ShutdownTheSystem compares against this id to decide whether it may shut down
			// directly or must marshal onto this thread.
			sys.m_myTid = AppDomain.GetCurrentThreadId();

			// Application.Run can return without shutdown being requested, so the message loop is
			// re-entered until ShuttingDown is set.
			while(!sys.ShuttingDown)
				Application.Run(sys.m_loopContext);

			Application.ThreadException -= new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);

			// When ShutdownTheSystem already ran on this thread, ShutdownComplete is true and this
			// call returns at once.
			ShutdownSystem(sys);
		}

		/// <summary>
		/// This EventHandler is caused by calling <see cref="ShutdownTheSystem"/>
		/// current main thread in a thread safe manner.
		/// </summary>
		public event EventHandler ShutYourselfDown
		{
			add { addEventHandler(value); }
			remove { removeEventHandler(value); }
		}

		/// <summary>
		/// This method can be called to cause immediate application shutdown.
		/// </summary>
		public void ShutdownTheSystem()
		{
			if (!ShuttingDown)
			{
				// if this was comming from the correct thread
				if (m_myTid == AppDomain.GetCurrentThreadId())
				{
					// Setting the flag before ShutdownSystem makes the loop in Run exit instead of
					// re-entering Application.Run.
					ShuttingDown = true; // make sure that saveValues doesnt happen later
					ShutdownSystem(this);
					// ExitThread ends the message loop; Run then calls ShutdownSystem again, which
					// returns early because ShutdownComplete is set.
					ExitLoop();
				}
				else
					m_shutdownDelegate.BlindInvoke(null);
			}
		}

		/// <summary>
		/// ShuttingDown is <i>true</i> when the system has been asked to shutdown
		/// </summary>
		public bool ShuttingDown
		{
			get { return m_timeToShutdown; }
			set { m_timeToShutdown = value; }
		}

		/// <summary>
		/// ShutdownComplete is <i>true</i> when the system has called shutdown on all of its subsystems
		/// </summary>
		public bool ShutdownComplete
		{
			get { return m_shutdownCompleted;}
			set
			{
				if (value != m_shutdownCompleted) 
				{ 
					m_shutdownCompleted = value;
					if (m_shutdownCompleteChanged != null)
						m_shutdownCompleteChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// This event handler fires when the value of ShutdownComplete changes.
		/// </summary>
		public event EventHandler ShutdownCompleteChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add	{ m_shutdownCompleteChanged = (EventHandler) Delegate.Combine(m_shutdownCompleteChanged, value);   }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { m_shutdownCompleteChanged = (EventHandler) Delegate.Remove(m_shutdownCompleteChanged, value); }
		}
		#endregion

		#region Private methods
		private SystemManager()
		{
			m_timeToShutdown = false;
			m_shutdownDelegate = new STADelegate();
			// Calls from other threads are routed through this STA delegate so that
			// InitiateShutdown runs on the message-loop thread.
			m_shutdownDelegate.Target = new ShutdownHandler(InitiateShutdown);
			m_clientEventHandlers = new ListDictionary();
		}

		private void InitiateShutdown()
		{
			// Repeated requests are ignored once the flag is set, so ExitThread runs at most once
			// from this method.
			if (!ShuttingDown)
			{
				ShuttingDown = true;
				ExitLoop();
			}
		}

		private void ExitLoop()
		{
			ThreadStateMachine.ExitMessageLoop(m_loopContext);
		}

		private delegate void ShutdownHandler();

		private static bool StartupSystem(SystemManager sys, EventHandler startedDelegate, EventHandler systemRestoreCompleteDelegate)
		{
			#region Startup Subsystems
			if (!sys.StartupSubsystems())
				return false;

			try
			{
				if (startedDelegate != null)
					startedDelegate(null, EventArgs.Empty);
			}
			catch (Exception e)
			{
				// If the started callback throws, subsystems are shut down before the exception is
				// rethrown; state is not saved because nothing has been restored yet.
				sys.ShutdownSubsystems();
				// Rethrowing with "throw e" resets the exception's stack trace to this method.
				throw e;
			}
			#endregion

			#region Restore Subsystems to last archived state
			// RestoreSystemState always returns true, so this branch is never taken as written.
			if (!sys.RestoreSystemState())
				return false;

			// Call the system restored callback if passed in
			try
			{
				if (systemRestoreCompleteDelegate != null)
					systemRestoreCompleteDelegate(null, EventArgs.Empty);
			}
			catch (Exception e)
			{
				sys.ShutdownSubsystems();
				sys.SaveSystemState();
				throw e;
			}
			#endregion

			#region Startup some subsystems after system state has been restored
			// some subsystems rely on the system to be restored before finalizing their startup
			if(!sys.StartupPostRestoreSubsystems())
				return false;
			#endregion

			return true;
		}

		private static bool ShutdownSystem(SystemManager sys)
		{
			// Guards against double shutdown, since both ShutdownTheSystem and the end of Run call
			// this.
			if (sys.ShutdownComplete)
				return true;

			bool rVal = true;

			// State is collected and persisted before clients and subsystems are stopped, so the
			// saved state reflects the running system.
			sys.PrepareSystemForShutdown();
			if (!sys.SaveSystemState())
				rVal = false;

			// The monitor starts only after the save, so the time limit covers notifying clients
			// and stopping subsystems, not persisting.
			sys.StartShutdownMonitor();

			if (!sys.ShutdownExternalClients())
				rVal = false;
			
			if (!sys.ShutdownSubsystems())
				rVal = false;

			// Not reached if ShutdownSubsystems throws; the monitor thread then times out and
			// kills the process.
			sys.StopShutdownMonitor();

			sys.ShutdownComplete = true;
			return rVal;
		}

		/// <summary>
		/// Creates the list of subsystems and starts them up
		/// </summary>
		/// <returns>true if all subsystems started correctly</returns>
		private bool StartupSubsystems()
		{
			DiscoverSubsystems();

			return StartupDiscoveredSubsystems(true);
		}

		/// <summary>
		/// Calls Startup(post-restore) on the subsystems that need it
		/// </summary>
		/// <returns>true if successful</returns>
		private bool StartupPostRestoreSubsystems() 
		{
			return StartupDiscoveredSubsystems(false);
		}

		/// <summary>
		/// Unpersist the system
		/// </summary>
		/// <returns>true if the system was able to restore itself</returns>
		private bool RestoreSystemState()
		{
			try
			{
				m_system.Unpersist();
			}
			catch(Exception e)
			{
				// A failed restore is logged and the system is preset to defaults instead, so
				// startup continues.
				m_system.Error.LogError(new Error(e));

				// eat this error, but preset the system
				try
				{
					m_system.Preset();
				}
				catch(Exception e2)
				{
					m_system.Error.LogError(new Error(e2));
				}
			}

			return true;
		}

		/// <summary>
		/// Calls down to all the subsystems that need to collect last minute data before persisting
		/// </summary>
		private void PrepareSystemForShutdown()
		{
			try
			{
				((IRSASystemInternal) m_system).PrepareForShutdown();
			}
			catch(Exception e)
			{
				m_system.Error.LogError("Trouble in preparing system for shutdown: " + e.Message);
			}
		}

		/// <summary>
		/// Gives each subsystem a chance to persist itself
		/// </summary>
		/// <returns></returns>
		private bool SaveSystemState()
		{
			try
			{
				m_system.Persist();
			}
			catch(Exception e)
			{
				string s = "Cant persist system state: " + e.Message;
				m_system.Error.LogError(s);
			}
			// Always true; persist failures are only logged.
			return true;
		}
		
		/// <summary>
		/// Sends onShutdownClient to everyone who hasnt shutdown and then Releases everything
		/// </summary>
		/// <returns></returns>
		private bool ShutdownExternalClients()
		{
			object[] noParams = new object[] { null, EventArgs.Empty };
			foreach (System.Collections.DictionaryEntry d in m_clientEventHandlers)
			{
				STADelegate sd = (STADelegate) d.Value;
				if (sd != null)
				{
					try
					{
						object clientID; STADelegator staDelegator;
						getClientObjectsSafe(out clientID, out staDelegator);

						ClientContext cca = (ClientContext) d.Key;
						// The calling client's own handler is invoked directly on this thread;
						// other clients' handlers go through their STA delegates.
						if(cca.Equals(clientID))
						{
							if(sd.Target is EventHandler)
								((EventHandler) sd.Target)(null, EventArgs.Empty);
						}
						else
							sd.Invoke(noParams);
					}
					catch(Exception)
					{
						// object already disposed
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Call Shutdown on all the subsystems - in reverse order of Startup
		/// </summary>
		/// <returns></returns>
		private bool ShutdownSubsystems()
		{
			// Shutdown in reverse order
			bool rVal = true;
			// Reverses the array in place, relying on it still being in startup order; a second
			// call would restore the startup order and shut down in that order.
			Array.Reverse(m_subSystems);
			foreach(IRSASubsystem s in m_subSystems)
			{
				if (s != null)
				{
					SystemManagerException sme;

					// A subsystem that fails is logged and the loop goes on, so later
					// ones in the reversed order are still shut down.
					if(!s.Shutdown(m_system))
					{
						sme = new SystemManagerException("Cant shutdown subsystem: " + s.Name, null);
						m_system.Error.LogError(sme.Message);
						rVal = false;
					}
				}
			}
			return rVal;
		}

		/// <summary>
		/// Create the subsystem objects and stick them in a list
		/// in preparation for startup
		/// </summary>
		private void DiscoverSubsystems()
		{
			PluginManager.PluginPath = RSASystem.RSADirectoryRelative + @"Subsystems";
			AppDomain.CurrentDomain.AppendPrivatePath(PluginManager.PluginPath);

			Type[][] sysTypes = PluginManager.LoadPluginTypes(new Type[] { typeof(IRSASubsystem) });
			// Only the first element is used because exactly one plug-in interface type is
			// requested.
			if (sysTypes == null || sysTypes[0] == null)
				throw new ApplicationException("No Subsystems found");
			ArrayList subsysTypeList = new ArrayList(sysTypes[0]);
			// Had a problem with putting non-plugins, like SpecAnCapabilitiesSubsystem, in dll's
			// I thought I would allow people to put them in dll's, but also within the exe
			// so here I manually add classes within RSAServer

			// get the RSAServer assembly
			Assembly me = Assembly.GetExecutingAssembly();
			Type[] types = me.GetTypes();
			// get all the RSA Subsystem types in RSAServer.exe
			Type supportInterface = typeof(IRSASubsystem);
			// Subsystem types defined in this assembly are added alongside the plug-ins, so a type
			// found both ways would be created twice.
			foreach(Type t in types)
				if (t != supportInterface)	// filters the IRSASubsystem interface
					if (supportInterface.IsAssignableFrom(t))
						subsysTypeList.Add(t);

			this.m_subSystems = new IRSASubsystem[subsysTypeList.Count];

			int i = 0;
			foreach(object o in subsysTypeList)
			{
				Type t = o as Type;
				// A slot stays null when a type is skipped or its instance is not an
				// IRSASubsystem; null entries are tolerated by the start and shutdown loops.
				if (t != null)
				{
					object obj = PluginManager.CreateInstance(t);
					IRSASubsystem s = obj as IRSASubsystem;
					m_subSystems[i++] = s;
				}
			}
			
			// startup the subsystems in the order specified by theirs CreationOrder
			if (this.m_subSystems.Length > 0)
				Array.Sort(m_subSystems, new CompareCreationOrder());
		}
		
		private class CompareCreationOrder : IComparer
		{
			public int Compare(object x, object y)
			{
				// A null compares equal to anything, so null slots end up in unspecified
				// positions.
				if (x == null || y == null)
					return 0;

				IRSASubsystem a = x as IRSASubsystem;
				IRSASubsystem b = y as IRSASubsystem;
				if(a == null || b == null)
					throw new ArgumentException(); // should never happen

				if (a.CreationOrder < b.CreationOrder)
					return -1;
				if (a.CreationOrder > b.CreationOrder)
					return 1;
				return 0;
			}
		}
		
		/// <summary>
		/// Call Startup on the subsystems
		/// </summary>
		/// <param name="preRestore">
		/// 	<em>true</em> to call Startup(); 
		///		<em>false</em> to call Startup(post-restore)
		///	</param>
		/// <returns></returns>
		private bool StartupDiscoveredSubsystems(bool preRestore)
		{
			bool rVal = !preRestore;
			foreach(IRSASubsystem s in this.m_subSystems)
			{
				if (s != null)
				{
					// need to startup in two stages, the first is before system restore and the second is after system restore
					if (preRestore && s.CreationOrder >= 1000)
						break;
					if (!preRestore && s.CreationOrder < 1000)
						continue;
				}

				// A null slot is skipped, so it is never added or registered with the helper.
				if (s == null)
					continue;
				m_waitingForStartup.Add(s);
				// Registering before Startup means a completion event raised during Startup is not
				// missed.
				IDisposable startupHelperLock = m_startupHelper.Add(s, "StartupCompletedChanged", OnFactoryStartupCompleted, false);

				SystemManagerException sme;
				if(s != null && !s.Startup(m_system))
				{
					rVal = false;
					sme = new SystemManagerException("Failed to start subsystem: " + s.Name, null);
					throw sme;
				}

				// In the pre-restore pass rVal ends false only when no subsystem was processed;
				// the post-restore pass may process none.
				rVal = true;
				// A subsystem that finishes synchronously is dropped from the waiting list and its
				// notification is released at once.
				if (s.StartupCompleted)
				{
					m_waitingForStartup.Remove(s);
					startupHelperLock.Dispose();
				}
			}
			return rVal;
		}

		private void OnFactoryStartupCompleted(object sender, EventArgs e)
		{
			// Unfortunatley since the object can be disposed, gc may have figured this out already so our weak reference in the 
			//  notify helper might not refer to an exsisting object
			// Therefore, the sender paramters might not be the same object even if it is the same remote object.
			IRSASubsystem subsys = null;
			foreach (IRSASubsystem s in m_waitingForStartup)
			{
				// Matched with Equals rather than by reference because sender can be a different
				// proxy for the same remote object.
				if(s.Equals(sender))
				{
					subsys = s;
					break;
				}
			}

			if(subsys != null)
			{
				m_waitingForStartup.Remove(subsys);
				// SystemStartupCompleted is raised only from this callback, so if every subsystem
				// completes synchronously it is never called here.
				if(m_waitingForStartup.Count == 0)
				{
					((IRSASystemInternal)m_system).SystemStartupCompleted();
					m_startupHelper.Dispose(); // remove callback referencation and whatever
				}
			}
		}

		private void addEventHandler(EventHandler eh)
		{
			object clientID; STADelegator staDelegator;
			getClientObjectsSafe(out clientID, out staDelegator);

			// Handlers are kept per client, all combined into one STA delegate per client.
			STADelegate sd = (STADelegate) m_clientEventHandlers[clientID];
			if (sd == null)
			{
				sd = new STADelegate(staDelegator);
				sd.Target = eh;
				m_clientEventHandlers.Add(clientID, sd);  
			}
			else
				sd.Target = Delegate.Combine(sd.Target, eh);
		}

		private void removeEventHandler(EventHandler eh)
		{
			object clientID; STADelegator staDelegator;
			getClientObjectsSafe(out clientID, out staDelegator);

			if (m_clientEventHandlers.Contains(clientID))
			{
				STADelegate sd = (STADelegate) m_clientEventHandlers[clientID];
				sd.Target = Delegate.Remove(sd.Target, eh);
				// A client's entry is removed once its last handler is removed.
				if (sd.Target == null)
					m_clientEventHandlers.Remove(clientID);
			}
		}

		private void getClientObjectsSafe(out object clientID, out STADelegator delegator)
		{
			clientID = ClientContext.ClientID;
			if (clientID == null)
				throw new InvalidOperationException("Did you forget to call ClientContext.Initialize?");				

			delegator = ClientContext.ClientID.Delegator;
			if (delegator == null)
				throw new InvalidOperationException("Did you forget to call ClientContext.Initialize?");				
		}
		#endregion

		#region Shutdown monitoring thread functions
		private void StartShutdownMonitor()
		{
			// This thread insures that we kill the process quickly no matter what, even if
			//  system shutdown gets hung up
			m_shutdownMonitorEvent = new AutoResetEvent(false);
			m_shutdownMonitorThread = new Thread( new ThreadStart(ShutdownMonitor) );
			ManagedThreads.Threads.Add(m_shutdownMonitorThread);
			m_shutdownMonitorThread.Start();
		}

		private void StopShutdownMonitor()
		{
			m_shutdownMonitorEvent.Set();
			m_shutdownMonitorThread.Join();
		}

		private void ShutdownMonitor()
		{
			// This thread insures that we kill the process quickly no matter what, even if
			//  system shutdown gets hung up
			int shutdown_wait = GetShutdownWait();
			// Returns false only on timeout; StopShutdownMonitor sets the event to end the wait
			// normally.
			bool setOrTimeout = m_shutdownMonitorEvent.WaitOne(shutdown_wait, false);
			if (setOrTimeout == false)
			{
				// We timed out!!!  Make sure the process gets killed!
				try
				{
					// With the default 20000 ms this logs "20 seconds".
					ErrorLog.LogError("ShutdownMonitor killed process after " + (shutdown_wait / 1000) + " seconds", Severity.Informational, "SystemManager");
					DebugFile.dfile.Close();
					Process.GetCurrentProcess().Kill(); // Release the hounds!
				}
				catch
				{}  // Swallow all exceptions, since app domain is unloading?!?
			}
		}

		private int GetShutdownWait()
		{
			int defaultShutdownTimeoutMilliseconds = 20 * 1000; // 20 seconds
			int val = defaultShutdownTimeoutMilliseconds;

			// OpenSubKey returns null when the key is missing; a missing "Software" key would
			// throw here, outside the try.
			RegistryKey rBeltara = Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("Zalrotor");
			if(rBeltara == null)
				return val;

			RegistryKey rRSA = rBeltara.OpenSubKey("RSA");
			if(rRSA == null)
				return val;

			object readBackValue;
			try
			{
				readBackValue = rRSA.GetValue("ShutdownTimeout");
				if (readBackValue != null)
					return (int) readBackValue;
				else
					return val;
			}
			catch
			{
				return val;
			}
		}
		#endregion

		private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			new Error(e.Exception, 117).Fire(null);
		}
	}
}
