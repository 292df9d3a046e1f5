using System;
using System.IO;
using Xunit;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.RSA.Shared;
using Stinger.Tests.Start;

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
        public void ASetupPersistedOnExitIsRestoredAtTheNextStart()
        {
            string persistFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                using (RunningSystem running = new RunningSystem(persistFile))
                {
                    Assert.NotEqual(IntensityColor.Magenta, running.System.GlobalHIParameters.IntensityColorGradient.Value);
                    running.System.GlobalHIParameters.IntensityColorGradient.Value = IntensityColor.Magenta;
                }
                Assert.True(File.Exists(persistFile));

                using (RunningSystem running = new RunningSystem(persistFile))
                {
                    Assert.Equal(IntensityColor.Magenta, running.System.GlobalHIParameters.IntensityColorGradient.Value);
                }
            }
            finally
            {
                File.Delete(persistFile);
            }
        }
    }
}
