/*
 * Starts a single-instance desktop application: a named mutex turns away second copies, the RSA
 * directory is put at the front of PATH, startup and shutdown synchronizers are initialized, and a
 * remote server channel is registered when the command line asks for one. RunApplication then
 * hands control to SystemManager.Run with two callbacks: one rejects a disabled application, the
 * other attaches HandleError to the system's error service once restore completes. Caught and
 * unhandled errors both reach HandleError, which shows a dialog and kills the process on fatal
 * severity. Static fields hold the system and the reentrancy flags these handlers share.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.Security.Permissions;
using Microsoft.Win32;


using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.RemoteServer;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer
{
	/// <summary>
	/// Application entry point.
	/// </summary>
	public class MainApplication
	{
        /// <summary>
        /// Private so the class is never instantiated; every member is static.
        /// </summary>
        private MainApplication()
        {
        }

		[STAThread]
		static void Main()
		{
            // hold on to the main thread.
            ManagedThreads.Threads.Add( Thread.CurrentThread );
            // Registered before any startup work, so exceptions raised during startup also reach
            // HandleUnhandledException.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
            SystemEvents.SessionEnded += new SessionEndedEventHandler(SystemEvents_SessionEnded);

            Mutex mutex = null;
            try 
            {
                //Create a named Mutex
                //There can be only one instance of a named Mutex in the system.
                bool isFirstInstance;
                // Passing true asks for initial ownership; the name is this class's full type
                // name, so isFirstInstance is false when another process already created a mutex
                // with that name.
                mutex = new Mutex(true, typeof(MainApplication).FullName, out isFirstInstance);

                //If isFirstInstace is false, we know that another instance has created
                //the mutex. In that case, get out of this Main routine.
                if (!isFirstInstance)
                {
                    // A second instance only shows this dialog, then falls through to finally and
                    // leaves Main.
                    ErrorDialog.Show(null, Severity.High, "Another instance of application is already running");
                   
                }
                else
                {
                    //this makes sure the dll's look in the RSA 
                    //directory.
                    String Path = Environment.GetEnvironmentVariable("PATH");

                    // Prepending puts the RSA directory ahead of every existing PATH entry when
                    // native libraries are searched.
                    Environment.SetEnvironmentVariable("PATH", RSASystem.RSADirectory + ";" + Path);

                    // Decides whether the remote channel registration below runs.
                    s_remoteServer = Server.GetServerCmdLine();

                    // Both use the same name that every ShutdownComplete call passes.
                    StartupSynchronizer.Initialize(s_synchronizerName);
                    ShutdownSequencer.Initialize(s_synchronizerName);

                    if (s_remoteServer)
                    {
                        RemoteService.Started(s_synchronizerName);
                        Server.RegisterChannel();
                        Server.RegisterRSASystemServer();
                    }
                    RunApplication();
                }
            }

            finally
            {
                // Runs on every exit from the try, normal or exceptional.
                ShutdownSequencer.ShutdownComplete(s_synchronizerName);
                if (mutex != null)
                {
                    mutex.Close();
                }
            }

			// A new delegate with the same static method compares equal to the one added, so this
			// removes the earlier subscription.
			SystemEvents.SessionEnded -= new SessionEndedEventHandler(SystemEvents_SessionEnded);
		}

        public static void RunApplication()
        {
            // Shown before initialization so it stays visible while SystemManager.Run works.
            SplashScreen.Start();

            Thread.CurrentThread.Name = "Main";

            ClientContext.Initialize();
            DebugFile.Initialize();
            DebugFile.dfile.Enable(true);

            //only the main thread should have the first processor
            Process pCurrent = Process.GetCurrentProcess();
            // Mask 1 sets only bit 0, so the whole process, not just this thread, is limited to
            // the first logical processor.
            pCurrent.ProcessorAffinity = new IntPtr(1);

            LancerSystem system = new LancerSystem();
            // Stored statically so the callbacks and error handlers can reach the system.
            m_system = system;

            try
            {
                // An AppNotEnabledException thrown in SystemIsUp is caught by the first handler
                // below if Run lets it escape.
                SystemManager.Run(system,
                                  new EventHandler(SystemIsUp),
                                  new EventHandler(SystemRestoreComplete));
            }
            catch (AppNotEnabledException)
            {
                ErrorDialog.Show(null,
                                 Severity.High,
                                 "The Application is not enabled to run, and will now close.\nSee your local Zalrotor account manager for ordering information");
                SplashScreen.Stop();
            }
            catch (Exception ex)
            {
                // Error may still be null here if restore had not finished, so logging is skipped
                // in that case.
                Error err = new ApplicationFatalError(ex);

                if ((m_system != null) && (m_system.Error != null))
                {
                    m_system.Error.LogError(err);
                }

                HandleError(err,
                            null);
            }
            finally
            {
                // SystemEvents_SessionEnded also disposes this file.
                DebugFile.dfile.Dispose();
            }
        }

        private static void HandleError(Error e, object errorContext)
        {
            // With a non-fatal dialog open, a second non-fatal error is dropped, a fatal one is
            // still shown, and a second fatal one while a fatal is being handled is dropped.
            bool isFatal = (e.ErrorLevel == Severity.Fatal);

            //dont show an error if one is currently being handled unless
            //we just had a fatal error.  We always want to show fatal errors.

            if ((!s_handlingError) || ((isFatal) && (!s_handlingFatalError)))
            {
                s_handlingError = true;
                s_handlingFatalError = isFatal;

                ErrorDialog.Show(null,
                                 e.ErrorLevel,
                                 e.Message + "\n" + e.AdditionalMessage);

                if (isFatal)
                {
                    ShutdownSequencer.ShutdownComplete(s_synchronizerName);

                    //force the process to terminate before the C# runtime closes
                    Process.GetCurrentProcess().Kill();

                    // Only reached if Kill returns before the process ends.
                    s_handlingFatalError = false;
                }

                s_handlingError = false;
            }
        }

        private static void SystemIsUp(
            object sender,
            EventArgs a)
        {
            // Throwing here aborts startup and leads to the not-enabled dialog.
            if (!m_system.Options.EnabledOptions.ApplicationEnabled)
            {
                throw new AppNotEnabledException();
            }

            if ( m_system.Options.AllOptions.Enabled )
            {
                SplashScreen.SetDemoMessage( m_system.Options.AllOptions.Message );
            }

            IAnalysisPluginsInternal analyses = m_system.Analyses as IAnalysisPluginsInternal;

            if (analyses != null)
            {
                // The plug-in state factory is set only when both casts succeed.
                LancerSystem ispringSystem = m_system as LancerSystem;

                if (ispringSystem != null)
                {
                    analyses.PluginStateCreate = new AnalysisPluginStateCreateDelegate(AnalysisPluginState.Create);
                }
            }
        }

        private static void SystemRestoreComplete(object sender,
                                                  EventArgs e)
        {
            // Until this runs, errors reach HandleError only through the direct calls in
            // RunApplication and HandleUnhandledException.
            m_system.Error.Register(new ErrorSystemDelegate(HandleError),
                                    null);
            m_system.Error.CreationComplete();
        }

        static private void OnUnhandledException(object sender,
                                                UnhandledExceptionEventArgs e)
        {
            // Signals shutdown before any dialog is shown.
            ShutdownSequencer.ShutdownComplete(s_synchronizerName);
            HandleUnhandledException(e.ExceptionObject);
        }

        static private void HandleUnhandledException(object o)
        {
            Exception e = o as Exception;
            Error err;

            if (e != null)
            {
                err = new Error( e );
            }
            else
            {
                // A thrown object that is not an Exception becomes a generic error with Fatal
                // severity.
                err = new Error( "Internal error",
                                       Severity.Fatal );
            }

            if ((m_system != null) && (m_system.Error != null))
            {
                m_system.Error.LogError(err);
            }

            HandleError(err,
                        null);
        }

        static private void SystemEvents_SessionEnded( object sender, SessionEndedEventArgs e )
        {
            // the application has been forced to shut down
            // by the session ending.
            m_system.Shutdown.ShutdownTheSystem();

            DebugFile.dfile.Dispose();
        }

		#region Private Data Members
        /// <summary>
        /// Set once RunApplication builds the system; read by every callback.
        /// </summary>
        private static IRSASystem m_system = null;
        /// <summary>
        /// Both flags guard HandleError against nested dialogs.
        /// </summary>
        private static bool s_handlingError = false;
        private static bool s_handlingFatalError = false;
        private static bool s_remoteServer = false;
        /// <summary>
        /// Shared name for the startup, shutdown and remote-service calls.
        /// </summary>
        private static String s_synchronizerName = "server";
		#endregion
	}

    /// <summary>
    /// HandleError shows the fixed shutdown line first, then the original exception message.
    /// </summary>
    class ApplicationFatalError : Error
    {
        public ApplicationFatalError(Exception e)
        : base( e )
        {
            // Must copy before overwriting, or the original message is lost.
            AdditionalMessage = message;
            message = "Fatal Error: The application is shutting down";
        }
    }

    /// <summary>
    /// This exception is thrown when the option has not been enabled.
    /// </summary>
    class AppNotEnabledException : ApplicationException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public AppNotEnabledException()
            : base()
        { }
    
    }
}
