using System;
using System.IO;
using Stinger.Tests.Start;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Limits
{
    /// <summary>
    /// The search system of the running analysis (Setup > Search): its sources are the results
    /// of the analysis' measurements, offered once the chain has added their views.
    /// </summary>
    [Collection("Scope")]
    public class SearchSourcesTests
    {
        [Fact]
        public void TheSpectrumsTracesAreSearchSourcesAndTheDefaultSearchUsesOne()
        {
            string persistFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // The analysis runs on the tone the scope plays.
            string toneFile = RunningSystem.WriteTone(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wfm"), 100e6, 21e6, 100000);
            string previousWaveform = Environment.GetEnvironmentVariable("SCOPE_WAVEFORM_FILE");
            Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE", toneFile);
            try
            {
                using (RunningSystem running = new RunningSystem(persistFile))
                {
                    LancerSystem system = running.System;
                    IAnalysis analysis = system.Analyses.GetAnalysisInstance(system.Analyses.InstantiatedAnalyses[0]);
                    ISearchSystem search = ((ILancerAnalysisParameters)analysis.SystemParameters).SearchSystem;
                    Assert.True(RunningSystem.WaitFor(() => analysis.SystemParameters.Run.Value && search.Sources != null && search.Sources.Length > 0, 60), "no search sources");

                    ResultLimitInformation trace1 = Array.Find(search.Sources, s => s.MeasurementId == "specan" && s.Name == "Trace 1");
                    Assert.NotNull(trace1);
                    Assert.NotEmpty(search.GetOperations(trace1));
                    // The default search node keeps its own copy of the source it searches in.
                    Assert.Contains(search.CurrentSearch.Nodes[0].Source, search.Sources);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("SCOPE_WAVEFORM_FILE", previousWaveform);
                File.Delete(persistFile);
                File.Delete(toneFile);
            }
        }
    }
}
