/*
 * Sets product information and a key on an OptionKey, and both are accepted. It then checks that
 * GetOptionMask does not report success and leaves all 64 option bits of the mask cleared.
 */
using Xunit;
using Zalrotor.RF.RSA.Options;

namespace Stinger.Tests.Shared
{
    public class OptionKeyTests
    {
        [Fact]
        public void AnOptionKeyIsRefusedAndEnablesNoOption()
        {
            OptionKey key = new OptionKey();
            Assert.True(key.SetProductInformation("B010101", "RSA6114A"));
            Assert.True(key.SetKey("0123-4567-89AB-CDEF"));

            OptionMaskWrapper mask = new OptionMaskWrapper();
            Assert.NotEqual(OptionKeyStatus.Success, key.GetOptionMask(mask));
            for (int option = 0; option < 64; option++)
                Assert.False(mask.Get(option));
        }
    }
}
