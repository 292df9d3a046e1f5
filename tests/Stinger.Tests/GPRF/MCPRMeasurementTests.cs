using Xunit;

namespace Stinger.Tests.GPRF
{
    /// <summary>
    /// The GPRF factory registers MCPR and phase noise only with their options: without them (the
    /// rig's source reports none) it makes neither, while it makes the others.
    /// </summary>
    public class MCPRMeasurementTests
    {
        [Fact]
        public void OptionOnlyMeasurementsAreNotRegisteredWithoutTheirOptions()
        {
            using (GPRFRig rig = new GPRFRig())
            {
                Assert.Null(rig.Factory.CreateMeasurement(rig.Chain, "mcpr"));
                Assert.Null(rig.Factory.CreateMeasurement(rig.Chain, "phaseNoise"));
                Assert.NotNull(rig.Factory.CreateMeasurement(rig.Chain, "acpr"));
            }
        }
    }
}
