/*
 * Checks that IsdbNotifyHelper subscribes a handler to an event it finds by name on an object, and
 * that Dispose unsubscribes it.
 */
using System;
using Xunit;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Shared
{
    public class IsdbNotifyHelperTests
    {
        public class Parameter
        {
            public event EventHandler RangeChanged;
            /// <summary>
            /// Raises RangeChanged only when something is subscribed, so calls shows whether the
            /// helper's subscription is still attached.
            /// </summary>
            public void ChangeRange() { if (RangeChanged != null) RangeChanged(this, EventArgs.Empty); }
        }

        [Fact]
        public void ANamedEventReachesTheHandlerUntilTheHelperIsDisposed()
        {
            Parameter parameter = new Parameter();
            int calls = 0;
            IsdbNotifyHelper helper = new IsdbNotifyHelper();
            helper.Add(parameter, "RangeChanged", delegate { calls++; }, true);

            helper.Initialize();
            // Initialize alone calls the handler once, before any event is raised.
            Assert.Equal(1, calls);
            parameter.ChangeRange();
            Assert.Equal(2, calls);

            helper.Dispose();
            parameter.ChangeRange();
            Assert.Equal(2, calls);
        }
    }
}
