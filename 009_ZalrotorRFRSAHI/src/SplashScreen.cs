using System.Diagnostics.CodeAnalysis;
using System;
using System.Threading;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Represents splash screen.
    /// </summary>
    public class SplashScreen
    {
        static Thread s_splashThread = null;
        static SplashForm s_splashForm = null;
        static SplashControl s_splashControl = new SplashControl();

        public static void Start()
        {
            // Only the first call creates the splash thread; later calls do nothing, and since the
            // field is never reset, a splash cannot be shown a second time.
            if (s_splashThread == null)
            {
                s_splashThread = new Thread(new ThreadStart(ShowSplashFormThread));
                s_splashThread.Start();
            }
        }

        public static void SetDemoMessage(string message)
        {
            // A message arriving after Stop, or before the form exists on the splash thread, is
            // dropped.
            if (s_splashForm != null && !s_splashControl.Dismissed)
                s_splashForm.SetDemoUnitMessage(message);
        }

        public static void Stop()
        {
            // Stop only raises the shared flag; closing the form is left to SplashForm, which
            // receives the same SplashControl.
            s_splashControl.Dismissed = true;
        }

        private SplashScreen()
        {
        }

        private static void ShowSplashFormThread()
        {
            // With no interactive session no form is created, so s_splashForm stays null and
            // SetDemoMessage does nothing.
            // Mono answers UserInteractive false on every desktop; there a display (DISPLAY) is
            // what makes the session interactive.
            if (Environment.UserInteractive || !String.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))  // Always true for RSA except for remote connected no-gui case
            {
                s_splashForm = new SplashForm(s_splashControl);
                // ShowDialog runs the message loop on this thread and blocks until the form
                // closes.
                s_splashForm.ShowDialog();
            }
        }
    }

}
