using System;
using System.IO;
using Xunit;
using Zalrotor.RF.Lancer;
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
        [Fact]
        public void TheSystemComesUpWithOneChainWhoseCommonAnalysisRuns()
        {
            string persistFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                using (RunningSystem running = new RunningSystem(persistFile))
                {
                    LancerSystem system = running.System;
                    IAnalysis analysis = null;
                    Assert.True(RunningSystem.WaitFor(delegate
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
                }
            }
            finally
            {
                File.Delete(persistFile);
            }
        }
    }
}
