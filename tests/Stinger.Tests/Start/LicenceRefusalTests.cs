using System;
using System.Reflection;
using Xunit;
using Zalrotor.RF.Lancer;

namespace Stinger.Tests.Start
{
    /// <summary>
    /// The licence check that the start meets once every subsystem is up: with the application
    /// option off (as the digitizer source leaves it when the scope has no purchased option) the
    /// started callback refuses, and RunApplication turns that into its licence message.
    /// </summary>
    public class LicenceRefusalTests
    {
        [Fact]
        public void WithTheApplicationOptionOffTheStartIsRefused()
        {
            LancerSystem system = Stinger.Tests.Server.ErrorSystemTests.System;
            FieldInfo systemField = typeof(MainApplication).GetField("m_system", BindingFlags.NonPublic | BindingFlags.Static);
            MethodInfo systemIsUp = typeof(MainApplication).GetMethod("SystemIsUp", BindingFlags.NonPublic | BindingFlags.Static);
            object before = systemField.GetValue(null);
            bool enabled = system.Options.EnabledOptions.ApplicationEnabled;
            systemField.SetValue(null, system);
            system.Options.EnabledOptions.ApplicationEnabled = false;
            try
            {
                TargetInvocationException e = Assert.Throws<TargetInvocationException>(
                    () => systemIsUp.Invoke(null, new object[] { null, EventArgs.Empty }));
                Assert.Equal("AppNotEnabledException", e.InnerException.GetType().Name);
            }
            finally
            {
                system.Options.EnabledOptions.ApplicationEnabled = enabled;
                systemField.SetValue(null, before);
            }
        }
    }
}
