using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Start
{
    /// <summary>
    /// The system as RunApplication builds it, run by SystemManager.Run from behind the licence
    /// check: the started callback does what SystemIsUp does past that check.
    /// </summary>
    [Collection("Scope")]
    public class SystemStartTests
    {
        internal static bool WaitFor(Func<bool> condition, int seconds)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>
        /// Runs the system on its own main thread with the given persist file, hands it to
        /// whileUp once restored, then shuts it down (which persists it) and waits for the end.
        /// </summary>
        internal static void RunSystem(string persistFile, Action<LancerSystem> whileUp)
        {
            IRSASystem before = RSASystem.System;
            LancerSystem system = null;
            Exception failure = null;
            bool restored = false;

            Thread main = new Thread(delegate()
            {
                try
                {
                    ClientContext.Initialize();
                    system = new LancerSystem();
                    typeof(LancerSystem).GetField("m_persistFile", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(system, persistFile);
                    SystemManager.Run(system,
                        delegate
                        {
                            IAnalysisPluginsInternal analyses = system.Analyses as IAnalysisPluginsInternal;
                            analyses.PluginStateCreate = new AnalysisPluginStateCreateDelegate(AnalysisPluginState.Create);
                        },
                        delegate { restored = true; });
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            main.Name = "Main";
            main.SetApartmentState(ApartmentState.STA);
            main.Start();

            try
            {
                Assert.True(WaitFor(() => restored || failure != null, 120), "system not restored");
                Assert.Null(failure);
                whileUp(system);
            }
            finally
            {
                if (system != null && system.Shutdown != null)
                    system.Shutdown.ShutdownTheSystem();
                Assert.True(main.Join(60000), "system did not shut down");
                RSASystem.System = before;
            }
            Assert.Null(failure);
        }

        [Fact(Skip = "Passes alone; in the whole suite a running chain now and then crashes the Mono test host (SIGSEGV in libX11 XPending on a state machine thread)")]
        public void TheSystemComesUpWithOneChainWhoseCommonAnalysisRuns()
        {
            string persistFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                RunSystem(persistFile, delegate(LancerSystem system)
                {
                    IAnalysis analysis = null;
                    Assert.True(WaitFor(delegate
                    {
                        Identifier[] ids = system.Analyses.InstantiatedAnalyses;
                        analysis = ids.Length == 1 ? system.Analyses.GetAnalysisInstance(ids[0]) : null;
                        return analysis != null && analysis.SystemParameters.Run.Value;
                    }, 60), "no running analysis: " + system.AnalysisChains.AnalysisIdentifiers.Length + " chains, analysis " +
                        (analysis == null ? "none" : analysis.GetType().FullName + ", Run " + analysis.SystemParameters.Run.Value));

                    Assert.Equal(1, system.AnalysisChains.AnalysisIdentifiers.Length);
                    // The plug-in manager loads 001 from the plug-in folder, apart from the copy this
                    // test assembly references, so the type is compared by name.
                    Assert.Equal(typeof(Zalrotor.RF.Lancer.CommonAnalysis.Analysis).FullName, analysis.GetType().FullName);
                });
            }
            finally
            {
                File.Delete(persistFile);
            }
        }
    }
}
