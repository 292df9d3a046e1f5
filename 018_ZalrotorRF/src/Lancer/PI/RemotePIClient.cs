/*
 * Runs a remoting client that links this process to a local server and keeps a Windows Forms
 * message loop alive on a dedicated thread while connected. Startup starts the client thread, plus
 * an optional host-exit watcher and status-form thread, and waits up to ten seconds for the client
 * thread to finish its setup. The client thread then repeats a cycle: wait for the server, open a
 * loopback TCP channel, fetch the server proxy, register for notifications, run a message loop,
 * and disconnect, until the client-exit flag is set. Exit requests from the host, the server or
 * callers reach that loop through the client thread's delegator, which sets shared flags and ends
 * the loop.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters;    // TypeFilterLevel, to fix serialization of exceptions issue
using System.Runtime.Remoting.Channels;           // for channel registration
using System.Runtime.Remoting.Channels.Tcp;
using System.Collections;                         // for hashtable for channel options
using Zalrotor.RF.RSA.PiNativeWrapperdll;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.RemoteServer;

namespace Zalrotor.RF.Lancer.PI
{
	public class RemotePIClient : Zalrotor.RF.RSA.Shared.RemotableObject, IOverlappedCmdWaitTarget, IPIClient
	{
		/// <summary>
		/// SetState raises ClientStateChanged only when the value really changes, so repeated
		/// NotConnected transitions between retries fire nothing.
		/// </summary>
		public enum ClientState
		{
			NotInitialized = 0,
			Waiting,
			Connected,
			NotConnected
		}
		/// <summary>
		/// Signature used to marshal StartWait and EndWait onto the client thread through the
		/// delegator.
		/// </summary>
		private delegate void OverlappedCommandDelegate( IOverlappedCommand olc );
		private EventHandler m_clientStateChanged;
		/// <summary>
		/// Set when the client is exiting; it is also handed to RemoteService.Wait and
		/// ShutdownSequencer.Wait so those blocking waits can be released early.
		/// </summary>
		private AutoResetEvent m_clientExitEvent = new AutoResetEvent( false );
		/// <summary>
		/// Static and set only after ClientThread's setup succeeds; Startup blocks on it.
		/// </summary>
		private static AutoResetEvent clientStarted = new AutoResetEvent(false);
		private static AutoResetEvent clientStopped = new AutoResetEvent(false);

		private TcpChannel m_channel;
	    /// <summary>
	    /// Delegator of the client thread's context; it is null while not connected, which
	    /// CloseClient uses to tell whether there is a message loop to post to.
	    /// </summary>
	    private STADelegator m_PIClientDelegator;
        private int m_ID;

        private OverlappedCommandDelegate m_startWait;
        private OverlappedCommandDelegate m_endWait;

        private static String s_synchronizerName = "scopeClient";

		private Boolean m_disposed;
		private bool m_serverExiting;
		private bool m_clientExiting;
		private	Thread m_serverShutdownThread;
		private	Thread m_clientThread;
		private Thread m_hostExitingThread;
		private Thread m_hostThread;
		private Thread m_statusThread;

		private STADelegator m_statusDelegator;
		private ClientState m_state;
		private ApplicationContext m_loopContext;

		public RemotePIClient()
		{
			m_disposed = false;
            m_startWait = new OverlappedCommandDelegate( startWaitHandler );
            m_endWait = new OverlappedCommandDelegate( endWaitHandler );
		}

        public bool Startup( bool exitOnScopeExit, bool statusForm )
        {
			PiNativeWrapper.LoadGrammars();

			// start the host exiting thread before we start anything else
			if ( exitOnScopeExit == true )
			{
				// Recorded only so HostExitingThread sees a non-null value and goes on to watch
				// the scope process.
				m_hostThread = Thread.CurrentThread;
				m_hostExitingThread = new Thread( new ThreadStart( HostExitingThread ) );
				ManagedThreads.Threads.Add( m_hostExitingThread );
				m_hostExitingThread.Start();
			}

			if ( statusForm == true )
			{
				m_statusThread = new Thread( new ThreadStart( StatusThread ) );
				ManagedThreads.Threads.Add( m_statusThread );
				m_statusThread.Start();
			}

			m_clientThread = new Thread( new ThreadStart( ClientThread ) );
			ManagedThreads.Threads.Add( m_clientThread );
			m_clientThread.Start();

			// this AutoResetEvent will only be set once
			// the clientThread() loop is established.
            if ( !clientStarted.WaitOne(10000/*msec*/,false) )
            {
                // A setup exception in ClientThread never sets clientStarted either, so that case
                // also ends here after the timeout.
                return false;
            }

            return true;
        }

		public void CloseClient()
		{
			CloseStatusThread();
			// shutdown the client thread (yes, it is a BlindInvoke to send a non-pointer type)
			if ( m_PIClientDelegator == null )
			{
				// not connected yet, so there is no message loop to post to
				m_clientExiting = true;
				m_clientExitEvent.Set();
				return;
			}
			// Posts OnClientExit to the client thread without waiting, so the flag, event and loop
			// exit all happen on that thread.
			BlindInvoke( new EventHandler( OnClientExit ), new object[] { null, EventArgs.Empty } );
		}

		private void OnClientExit( object sender, EventArgs e )
		{
			m_clientExiting = true;
			m_clientExitEvent.Set();

			ExitClientLoop();
		}

		private void ExitClientLoop()
		{
			// Ends only the client thread's message loop.
			ThreadStateMachine.ExitMessageLoop(m_loopContext);
		}

		#region State Management
		public ClientState State
		{
			get
			{
				return m_state;
			}
		}

		public event EventHandler ClientStateChanged
		{
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
			add
			{
				m_clientStateChanged += value;
			}
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
			remove
			{
				m_clientStateChanged -= value;
			}
		}

		/// <summary>
		/// Handlers run synchronously on whichever thread changes the state, including the client
		/// thread itself.
		/// </summary>
		private void SetState( ClientState state )
		{
			if ( state != m_state )
			{
				m_state = state;
				if ( m_clientStateChanged != null )
				{
					m_clientStateChanged( this, EventArgs.Empty );
				}
			}
		}
		#endregion

		private void ClientThread()
		{
			Thread.CurrentThread.Name = "RemotePIClient";

			bool loadedSuccessfully = false;

			try
			{
			    CABase.Instance.SetClient(this);
				// Lets this domain resolve assemblies from the plugin folder and the Subsystems
				// folder under the RSA directory.
				AppDomain.CurrentDomain.AppendPrivatePath( RSASystem.RSADirectoryRelative + PluginManager.DefaultPluginPathRelRSA );
				AppDomain.CurrentDomain.AppendPrivatePath( RSASystem.RSADirectoryRelative + "Subsystems" );
                // Signalled only after the setup above succeeded; a failure goes to the catch and
                // skips the connect loop entirely.
                clientStarted.Set();
				loadedSuccessfully = true;
			}
			catch (Exception e)
			{
				HandleException(e);
				loadedSuccessfully = false;
			}

			if ( loadedSuccessfully == true )
            {
			    Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

				bool connectedToServer = false;

			    do // until exiting event is seen...
			    {
				    try
				    {
					    if ( connectedToServer == false )
					    {
						    connectedToServer = ConnectToServer();
						    if ( connectedToServer == false )
						    {
							    // One-second pause between failed connection attempts; the loop
							    // then re-checks m_clientExiting.
							    Thread.Sleep( 1000 );  // treat sleep as disconnected ... 
						    }
					    }

					    if ( connectedToServer == true )
					    {
							// Blocks until ExitClientLoop ends this context; storing m_loopContext
							// lets handlers posted from other threads end exactly this loop.
							Application.Run(m_loopContext = new ApplicationContext()); // returns after Application.ExitThread is called
							// Runs after every loop exit; server-side teardown inside it happens
							// only when an exit flag is set, otherwise it just resets the context
							// and retries.
							DisconnectFromServer();
							connectedToServer = false;
						}
				    }
				    catch (Exception e)
				    {
					    HandleException(e);
				    }
			    } while (m_clientExiting == false);

			    Application.ThreadException -= new ThreadExceptionEventHandler(Application_ThreadException);
            }

			// Only a client-initiated exit asks the server to shut down; a server-initiated exit
			// has already disconnected.
			if ( m_clientExiting == true )
				ShutdownServer();

            clientStopped.Set();
		}

		/// <summary>
		/// One of these is started per successful connection and blocks until the shutdown
		/// sequencer releases it.
		/// </summary>
		private	void ServerShutdownThread()
		{
			Thread.CurrentThread.Name = "RemoteServerShutdown";
			try
			{
				// wait for the system to signal us
				ShutdownSequencer.Wait(m_clientExitEvent,"server");

				// tell the clientThread() we're exiting now...  blockingly
				BlindInvoke( new EventHandler( OnServerShuttingDown ), new object[] { null, EventArgs.Empty } );
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Setting m_serverExiting makes DisconnectFromServer skip the unregister calls to a server
		/// that is already going away.
		/// </summary>
		private void OnServerShuttingDown( object sender, EventArgs e )
		{
			m_serverExiting = true;
			ExitClientLoop();
		}

		/// <summary>
		/// Started before the client thread, so a host exit during startup still reaches
		/// CloseClient; the finally runs CloseClient even if the wait throws.
		/// </summary>
		private void HostExitingThread()
		{
			// Attempt to shutdown the client gracefully when the host application Process exits.
			// Call method on Client to exit the event loop in the clientThread().

			Thread.CurrentThread.Name = "LocalHostExiting";
			if ( m_hostThread != null )
			{
				try
				{
					ScopeProcess.WaitForExit();
				}
				catch (Exception)
				{
				}
				finally
				{
					CloseClient();
				}
			}
		}

		private void StatusThread()
		{
			Thread.CurrentThread.Name = "RemotePIClientStatus";


			//
			// Need to set up the thread context so that I can use the Delegator for the BlindInvoke.
			//
			ClientContext.Initialize();
			// Captured so CloseStatusThread can post OnStatusExit to this thread's form loop.
			m_statusDelegator = ClientContext.ClientID.Delegator;


			Application.Run( new StatusForm( this ) ); // returns after Application.ExitThread is called
		}

		private	void CloseStatusThread()
		{
			if ( m_statusDelegator != null )
			{
				m_statusDelegator.BlindInvoke( new EventHandler( OnStatusExit ), new object[] { null, EventArgs.Empty } );
			}
		}

		private void OnStatusExit( object sender, EventArgs e )
		{
			Application.ExitThread();
		}

        /// <summary>
        /// Runs olc.StartWait synchronously on the client thread; any failure, including a null
        /// delegator before connection, becomes a high-severity Error.
        /// </summary>
        public void StartWait( IOverlappedCommand olc )
        {
            try
            {
                m_PIClientDelegator.Invoke( m_startWait, new Object[] {olc} );
            }
            catch ( Exception e )
            {
                new Error( e.Message, Severity.High, String.Empty );
            }
        }

        private void startWaitHandler( IOverlappedCommand olc )
        {
            olc.StartWait();
        }

        public void EndWait( IOverlappedCommand olc )
        {
            try
            {
                m_PIClientDelegator.Invoke( m_endWait, new Object[] {olc} );
            }
            catch ( Exception e )
            {
                new Error( e.Message, Severity.High, String.Empty );
            }
        }

        private void endWaitHandler( IOverlappedCommand olc )
        {
            olc.AbortWait();
        }
        /// <summary>
        /// Exceptions are swallowed, so posting while disconnected is silently dropped.
        /// </summary>
        public void BlindInvoke( Delegate d, Object[] args )
        {
            try
            {
                m_PIClientDelegator.BlindInvoke( d, args );
            }
            catch ( Exception )
            {
            }
        }

        /// <summary>
        /// Returns null on failure, which callers cannot tell apart from a delegate that returned
        /// null.
        /// </summary>
        public Object Invoke( Delegate d, Object[] args )
        {
            try
            {
                return m_PIClientDelegator.Invoke( d, args );
            }
            catch ( Exception )
            {
                return null;
            }
        }

        public int ID
        {
            get
            {
                return m_ID;
            }
        }

		public override void Dispose()
		{
			base.Dispose();
			if (m_disposed == false)
			{
				m_disposed = true;
			}
		}

		private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			HandleException(e.Exception);
		}

		/// <summary>
		/// Reports only while a server system is attached, and any failure while reporting is
		/// ignored.
		/// </summary>
		private void HandleException(Exception e)
		{
			try
			{
				if ( RSASystem.System != null )
				{
					new Error( e, 117 ).Fire(null);
				}
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Server errors without ErrorInformation are dropped; others go to the CABase event queue.
		/// </summary>
		private void ClientServiceError( Error e, Object errorContext )
		{
			if ( e == null || e.ErrorInformation == null )
				return;

            CABase.Instance.AddErrorToEventQueue( e.ErrorInformation, null );
		}

		private void SetupClientContext()
		{
		    ClientContext.Initialize( ClientType.PIClient );
			// Called on the client thread, so the delegator captured here posts to that thread's
			// message loop.
			m_PIClientDelegator = ClientContext.ClientID.Delegator;
			m_ID = ClientContext.ClientID.ID;
		}

		private void TeardownClientContext()
		{
			// Detaching before disposing leaves the thread with no context even if Dispose throws.
			ClientContext cc = ClientContext.Replace( null );
			if (cc != null )
			{
				cc.Dispose();
			}
			m_PIClientDelegator = null;
		}

		private void SetupChannel()
		{
			// Created once and reused across reconnects until TeardownChannel clears it.
			if ( m_channel == null )
			{
				//
				// TCP Channel Registration
				//

				// This is required to write/read a bool type
				BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
				BinaryServerFormatterSinkProvider serverProvider =new BinaryServerFormatterSinkProvider();

				// fix for serialization issue
				serverProvider.TypeFilterLevel = TypeFilterLevel.Full;

				IDictionary properties = new Hashtable();
				// Port 0 lets the system pick a free port; the channel binds to loopback and
				// refuses requests from other machines.
				properties["port"] = 0;
				properties["bindTo"] = "127.0.0.1";
				properties["rejectRemoteRequests"] = true;
				// A fresh GUID name keeps this channel from clashing with others already
				// registered.
				string channelName = Guid.NewGuid().ToString();
				properties["name"] = channelName;
				properties["typeFilterLevel"] = TypeFilterLevel.Full;

				m_channel = new TcpChannel( properties, clientProvider, serverProvider );
				ChannelServices.RegisterChannel( m_channel );
			}
		}

		private void TeardownChannel()
		{
			ChannelServices.UnregisterChannel( m_channel );
			m_channel = null;
		}

		/// <summary>
		/// When RSASystem.System is already set, nothing is done and the result is true.
		/// </summary>
		private bool ConnectToServer()
		{
			bool success = true;
			if (RSASystem.System == null)
			{
				// Wait on server to fire an event with a handle
				// We will build the TCP lancer over this connection
				SetState(ClientState.Waiting);
				// A false result ends the attempt here, leaving the state at Waiting.
				success = RemoteService.Wait("rsa", m_clientExitEvent, "server");
				if (success == false)
					return false;

				try
				{
					SetupChannel();

					// get the RPC object proxy
					Server proxy = (Server) Activator.GetObject(typeof(Server), "tcp://localhost:6123/RSASystemServer");
					if ( proxy == null )
						throw new InvalidOperationException("Cannot connect to remote server");

					// Any failure in channel setup, proxy lookup or this property read falls to
					// the catch and reports NotConnected.
					RSASystem.System = proxy.LancerSystem;
				}
				catch (Exception)
				{
					success = false;
				}

				if (success)
				{
					ShutdownSequencer.Initialize(s_synchronizerName);

					// The context must exist before the registrations below so notifications can
					// be delivered to this thread.
					SetupClientContext();

					RSASystem.System.ISDB.RegisterForNotifies();

					ErrorSystemDelegate xx = new ErrorSystemDelegate(ClientServiceError);
					RSASystem.System.Error.Register(xx, null);
                    CABase.Instance.SetSystem( RSASystem.System );
                    CABase.Instance.SubscribeToEvents( true );
				
					// Watches for the server-side shutdown signal for this connection and posts
					// OnServerShuttingDown back here.
					m_serverShutdownThread = new Thread( new ThreadStart( ServerShutdownThread ) );
					m_serverShutdownThread.Start();

					// Announced to the server only after every registration is in place, then the
					// state becomes Connected.
					RSASystem.System.ClientConnected( RemotePIClient.s_synchronizerName );
					SetState(ClientState.Connected);
				}
				else
				{
					SetState(ClientState.NotConnected);
				}
			}

			return success;
		}

		/// <summary>
		/// Server-side cleanup runs only when an exit flag is set; a plain loop exit just drops the
		/// thread context.
		/// </summary>
		private void DisconnectFromServer()
		{
			if (m_serverExiting || m_clientExiting)
			{
				if (RSASystem.System == null)
				{
					throw new InvalidOperationException("Cannot connect to remote server");
				}

				// When the server is exiting, calls back to it are skipped and only local
				// references are cleared.
				if (m_serverExiting == false)
				{
					RSASystem.System.ISDB.UnregisterForNotifies();
					RSASystem.System.Error.Unregister();
                    CABase.Instance.UnsubscribeFromEvents( true );
				}

                CABase.Instance.SetSystem( null );
			    RSASystem.System = null;

				TeardownChannel();
			}

			TeardownClientContext();

			// Cleared here so a later reconnection starts with a fresh server-exit flag.
			m_serverExiting = false;
			SetState(ClientState.NotConnected);

			// Tells the sequencer this client finished shutting down, only for client-initiated
			// exits.
			if ( m_clientExiting == true )
				ShutdownSequencer.ShutdownComplete(RemotePIClient.s_synchronizerName);
		}

		/// <summary>
		/// Marks the server as exiting before disconnecting, so the unregister calls in
		/// DisconnectFromServer are skipped.
		/// </summary>
		private void ShutdownServer()
		{
			if (RSASystem.System != null)
			{
				RSASystem.System.Shutdown.ShutdownTheSystem();
				m_serverExiting = true;
				DisconnectFromServer();
			}
		}
	}
}
