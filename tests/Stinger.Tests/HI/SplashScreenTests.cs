/*
 * Checks that SplashScreen.Start shows a SplashForm and that Stop closes it. It polls
 * Application.OpenForms, which lists open forms from every thread, because the splash runs on a
 * thread of its own.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Zalrotor.RF.RSA.HI;

namespace Stinger.Tests.HI
{
    public class SplashScreenTests
    {
        /// <summary>
        /// Polls every 50 ms and gives up with false after 20 seconds.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(20))
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        static bool SplashOpen()
        {
            foreach (Form form in Application.OpenForms)
                if (form is SplashForm)
                    return true;
            return false;
        }

        [Fact]
        public void SplashShowsOnItsOwnThreadAndClosesWhenStopped()
        {
            SplashScreen.Start();
            Assert.True(WaitFor(SplashOpen), "the splash did not show");

            SplashScreen.Stop();
            Assert.True(WaitFor(() => !SplashOpen()), "the splash did not close");
        }
    }
}
