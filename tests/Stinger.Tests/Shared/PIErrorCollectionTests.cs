/*
 * Builds a PIErrorCollection over the LancerPIErrors enumeration, with FatalError given as the
 * fatal number, and looks errors up by their numbers.
 */
using Xunit;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Shared
{
    public class PIErrorCollectionTests
    {
        [Fact]
        public void AnErrorIsFoundByItsNumberWithItsTextAndSeverity()
        {
            PIErrorCollection errors = new PIErrorCollection(typeof(LancerPIErrors), (int)LancerPIErrors.FatalError);

            PIErrorAttribute save = errors.GetError((int)LancerPIErrors.SaveError);
            Assert.Equal("Save failed: file not saved", save.Description);
            Assert.Equal(Severity.High, save.Severity);
            Assert.Equal(Severity.Fatal, errors.GetError(errors.FatalErrorNumber).Severity);
            // A number the enumeration does not define yields null and does not throw.
            Assert.Null(errors.GetError(99999));
        }
    }
}
