/*
 * Tests of option validation. Software options are enabled from a mask and hardware options are
 * switched by ChangeHW. ValidateOptions returns false with one message for each mismatch: either a
 * software option whose required hardware is absent, or installed hardware whose software option
 * is off.
 */
using System.Collections.Generic;
using Xunit;
using Zalrotor.RF.RSA.Options;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Server
{
    public class EnabledOptionsTests
    {
        [Fact]
        public void SoftwareOptionsFollowTheMaskAndAMissingRequiredHardwareIsReported()
        {
            EnabledOptionsEx options = new EnabledOptionsEx(typeof(LancerSoftwareOptions), typeof(LancerHardwareOptions));
            OptionMaskWrapper mask = new OptionMaskWrapper();
            // Only DPX is set in the mask, so MCPR stays off and Enabled reads false.
            mask.Set((int)LancerSoftwareOptions.DPX, true);

            options.SetSWOptionMask(mask);

            Assert.True(options.SoftwareOptionEnabled((int)LancerSoftwareOptions.DPX));
            Assert.False(options.SoftwareOptionEnabled((int)LancerSoftwareOptions.MCPR));
            Assert.False(options.Enabled);
            List<string> problems;
            // DPX needs the CT board, which is not installed.
            Assert.False(options.ValidateOptions(out problems));
            Assert.Single(problems);
            Assert.Contains("DPX measurement", problems[0]);

            // Installing the CT board clears the one problem, so validation passes with an empty
            // list.
            options.ChangeHW(true, (int)LancerHardwareOptions.CTBoard);
            Assert.True(options.ValidateOptions(out problems));
            Assert.Empty(problems);
        }

        [Fact]
        public void AnInstalledHardwareOptionWhoseSoftwareOptionIsOffIsReported()
        {
            EnabledOptionsEx options = new EnabledOptionsEx(typeof(LancerSoftwareOptions), typeof(LancerHardwareOptions));
            // An empty mask turns every software option off, so the installed extended-frequency
            // hardware becomes the mismatch.
            options.SetSWOptionMask(new OptionMaskWrapper());
            options.ChangeHW(true, (int)LancerHardwareOptions.ExtendedFrequency);

            List<string> problems;
            Assert.False(options.ValidateOptions(out problems));
            Assert.Contains("14GHz front end", problems[0]);
        }
    }
}
