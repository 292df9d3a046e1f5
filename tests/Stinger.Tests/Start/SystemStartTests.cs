using System;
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
    public class SystemStartTests
    {
        static bool WaitFor(Func<bool> condition, int seconds)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }

        [Fact(Skip = "The test host crashes once the chain's window comes up: libsetupapi.so is not found beside the shadow-copied Stinger.exe, and with LD_LIBRARY_PATH set the host still crashes (see the start helper's report)")]
        public void TheSystemComesUpWithOneChainWhoseCommonAnalysisRuns()
        {
            LancerSystem system = null;
            Exception failure = null;
            bool restored = false;

            Thread main = new Thread(delegate()
            {
                try
                {
                    ClientContext.Initialize();
                    system = new LancerSystem();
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

                IAnalysis analysis = null;
                Assert.True(WaitFor(delegate
                {
                    Identifier[] ids = system.Analyses.InstantiatedAnalyses;
                    analysis = ids.Length == 1 ? system.Analyses.GetAnalysisInstance(ids[0]) : null;
                    return analysis != null && analysis.SystemParameters.Run.Value;
                }, 60), "no running analysis: " + system.AnalysisChains.AnalysisIdentifiers.Length + " chains, analysis " +
                    (analysis == null ? "none" : analysis.GetType().FullName + ", Run " + analysis.SystemParameters.Run.Value));

                Assert.Equal(1, system.AnalysisChains.AnalysisIdentifiers.Length);
                Assert.IsType<Zalrotor.RF.Lancer.CommonAnalysis.Analysis>(analysis);
            }
            finally
            {
                if (system != null && system.Shutdown != null)
                    system.Shutdown.ShutdownTheSystem();
                Assert.True(main.Join(60000), "system did not shut down");
            }
            Assert.Null(failure);
        }
    }
}
