/*
 * Tests of the error system. An error fired with Error.Fire reaches a handler added with Register
 * and is written to the event log, and errors fired before CreationComplete are held until it is
 * called. Both tests share the single LancerSystem from the System property. They call Startup
 * before use and Shutdown in finally, and they wait for delivery with CellTests.PumpUntil because
 * handlers run through the message pump.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Lancer;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Server
{
    public class ErrorSystemTests
    {
        /// <summary>
        /// The system every error goes to; one per process, as in the program.
        /// </summary>
        internal static LancerSystem System
        {
            get
            {
                // Constructing a LancerSystem sets RSASystem.System, so the first call creates it
                // and later calls return the same instance.
                if (RSASystem.System == null)
                {
                    // The program's executable supplies its application information; the test
                    // host does not, so it is given the program's own.
                    if (ApplicationInformation.Info.ProductName == null)
                        typeof(ApplicationInformation).GetField("s_info", BindingFlags.NonPublic | BindingFlags.Static)
                            .SetValue(null, new StingerAppInformation());
                    new LancerSystem();
                }
                return (LancerSystem)RSASystem.System;
            }
        }

        [Fact]
        public void AFiredErrorReachesTheRegisteredHandlerAndIsLogged()
        {
            // Mono keeps the event log in files under this folder.
            string logFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The variable is set before the system and error system start, so the log entries go
            // to a new folder; it is cleared again in finally.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + logFolder);
            LancerSystem system = System;
            ErrorSystem errors = new ErrorSystem();
            errors.Startup(system);
            try
            {
                errors.CreationComplete();
                ClientContext.Initialize();
                Error received = null;
                errors.Register(delegate(Error e, object context) { received = e; }, null);

                new Error("Trace file unreadable", Severity.Warning, "trace.xml").Fire(null);

                Assert.True(CellTests.PumpUntil(() => received != null));
                Assert.Equal("Trace file unreadable", received.Message);
                Assert.Equal("trace.xml", received.AdditionalMessage);
                bool logged = false;
                // Every entry of the log is scanned, and one containing the message is enough.
                foreach (EventLogEntry entry in new EventLog(ErrorLogConfiguration.LogName).Entries)
                    logged |= entry.Message.Contains("Trace file unreadable");
                Assert.True(logged);
                errors.Unregister();
            }
            finally
            {
                errors.Shutdown(system);
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            }
        }

        [Fact]
        public void AnErrorFiredBeforeCreationCompletesIsHeldUntilThen()
        {
            LancerSystem system = System;
            ErrorSystem errors = new ErrorSystem();
            errors.Startup(system);
            try
            {
                ClientContext.Initialize();
                Error received = null;
                errors.Register(delegate(Error e, object context) { received = e; }, null);

                new Error("Early", Severity.Warning, string.Empty).Fire(null);
                // The 200 ms wait must end with no delivery, since CreationComplete has not yet
                // been called.
                Assert.False(CellTests.PumpUntil(() => received != null, 200));

                errors.CreationComplete();
                Assert.True(CellTests.PumpUntil(() => received != null));
                Assert.Equal("Early", received.Message);
                errors.Unregister();
            }
            finally
            {
                errors.Shutdown(system);
            }
        }
    }
}
