using System;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.RTL;

namespace Zalrotor.RF.Lancer.RTL
{
    public class RtlClient : RSA.Shared.IRSASubsystem, IDisposable
    {
        public event EventHandler StartupCompletedChanged;
        /// <summary>
        /// Static, so every instance shares it. ClientThread sets it once initialization succeeds,
        /// and Startup waits on it for up to 10 seconds.
        /// </summary>
        private static AutoResetEvent clientStarted = new AutoResetEvent(false);
        /// <summary>
        /// Set as the last step of ClientThread, after cleanup. Shutdown blocks on it with no
        /// timeout.
        /// </summary>
        private static AutoResetEvent clientStopped = new AutoResetEvent(false);
        delegate void ClientShutdown();
        /// <summary>
        /// Created on the client thread during startup, so Startup must have succeeded before
        /// Shutdown can use it.
        /// </summary>
        private STADelegate shutdownDelegate;
        /// <summary>
        /// Static and shared by all instances; Startup overwrites it, and the Sys property exposes
        /// it.
        /// </summary>
        private static IRSASystem sys;
        private bool m_disposed;
        private AnalysisChainSettings m_chainSettings;
        private IsdbNotifyHelper m_isdbNotifyHelper = new IsdbNotifyHelper();
        /// <summary>
        /// The same context object is passed to Application.Run and to ExitMessageLoop, which ties
        /// the shutdown request to this thread's loop.
        /// </summary>
        private ApplicationContext m_loopContext = new ApplicationContext();

        public RtlClient()
        {
            m_disposed = false;
        }

        public static IRSASystem Sys
        {
            get { return sys; }
        }

        public bool Startup(IRSASystem system)
        {
            // Assigned before the null check, so a null argument also clears the shared value.
            sys = system;
            if(sys == null) return false;

            Thread t = new Thread(ClientThread);
            ManagedThreads.Threads.Add(t);
            t.Start();

            // If initialization throws, clientStarted is never set, and this returns false only
            // after the full 10000 ms wait.
            if (!clientStarted.WaitOne(10000, false))
                return false;

            return true;
        }

        public bool Shutdown(IRSASystem system)
        {
            shutdownDelegate.BlindInvoke(null);
            clientStopped.WaitOne();
            return true;
        }

        #region IRSASubsystem Members
        public int CreationOrder { get { return 30; } }
        public string Name { get { return "RtlClient"; } }
        public bool StartupCompleted { get { return true; } }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (!m_disposed)
            {
                m_isdbNotifyHelper.Dispose();
                m_disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Runs on its own thread in a fixed order: initialize, signal Startup, pump messages until
        /// shutdown, release resources, then signal Shutdown.
        /// </summary>
        private void ClientThread() 
        {
            Thread.CurrentThread.Name = Name;
            bool startupSuccess = false;
            try
            {
                ClientContext.Initialize();
                shutdownDelegate = new STADelegate();
                shutdownDelegate.Target = new ClientShutdown(TimeToShutdown);
                Sys.ISDB.RegisterForNotifies();
                m_chainSettings = new AnalysisChainSettings(Sys);
                ConnectNotificationHandler();
                // Startup is released here, only after the notification handler is connected.
                clientStarted.Set();
                startupSuccess = true;
            }
            catch (Exception exc)
            {
                HandleException(exc);
                startupSuccess = false;
            }
            if (startupSuccess)
            {
                Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
                bool stopMessageLoop = false;
                // An exception escaping Application.Run is reported and the loop is restarted.
                // Only a normal return, as after TimeToShutdown, ends it.
                while (!stopMessageLoop)
                {
                    try
                    {
                        Application.Run(m_loopContext);
                        stopMessageLoop = true;
                    }
                    catch (Exception exc)
                    {
                        HandleException(exc);
                        stopMessageLoop = false;
                    }
                }
                Application.ThreadException -= new ThreadExceptionEventHandler(Application_ThreadException);
            }
            // Stays null when initialization threw before the settings were constructed.
            if (m_chainSettings != null)
                m_chainSettings.Dispose();
            // Reached after both a successful run and a failed startup, so unregistering also
            // happens when startup did not complete.
            Sys.ISDB.UnregisterForNotifies();
            Sys.Error.Unregister();
            clientStopped.Set();
        }

        private void TimeToShutdown()
        {
            // Ends only this thread's message loop, which lets ClientThread fall through to cleanup.
            ThreadStateMachine.ExitMessageLoop(m_loopContext);
        }

        private void ConnectNotificationHandler()
        {
            m_chainSettings.ConnectNotificationHandler();
        }

        private void HandleException(Exception e)
        {
            new Error(e, 117).Fire(null);
        }

        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
        }
    }

    /// <summary>
    /// Carries a fixed message, Informational severity and logging enabled; the caller's text goes
    /// into additionalMessage.
    /// </summary>
    public class RtlUnhandleExceptionFatalError : Error
    {
      public RtlUnhandleExceptionFatalError(string msg)
      {
         message = "RtlClient unhandled exception";
         errorLevel = Severity.Informational;
         logError = true;
         additionalMessage = msg;
      }
    }
}
