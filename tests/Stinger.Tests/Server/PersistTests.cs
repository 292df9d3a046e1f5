using System;
using System.IO;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;
using Stinger.Tests.Start;
using Stinger.Tests.Setups;

namespace Stinger.Tests.Server
{
    /// <summary>
    /// LancerSystem persists its setup when the system shuts down and restores it (Unpersist)
    /// when the next system comes up.
    /// </summary>
    [Collection("Scope")]
    public class PersistTests
    {
        [Fact]
        public void TheValuesAtExitAreTheValuesAtTheNextStart()
        {
            string persistFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                using (RunningSystem running = new RunningSystem(persistFile))
                {
                    // As a user, once the spectrum shows.
                    Assert.True(RunningSystem.WaitFor(() => SetupFileTests.SpectrumTrace(running.System) != null, 60), "no spectrum: " + SetupFileTests.State(running.System));
                    SetupFileTests.Set(running.System, 321.5e6, 15e6, 50e3);
                    // A preference of the application setup only, apart from the analyses' setup.
                    running.System.GlobalHIParameters.GeneratedSaveFilenameBase.Value = "RUN";
                }

                using (RunningSystem running = new RunningSystem(persistFile))
                {
                    Assert.Equal("321500000 15000000 50000", SetupFileTests.Values(running.System));
                    Assert.Equal("RUN", running.System.GlobalHIParameters.GeneratedSaveFilenameBase.Value);
                }
            }
            finally
            {
                File.Delete(persistFile);
            }
        }
    }
}
