using System;
using System.Runtime.Remoting.Lifetime;

namespace Zalrotor.RF.RSA.Shared
{
    // This class wraps a function that accepts two arguments (and has no return type).
    // Instances are remotable, so that they can be called from a different process.
    public class EventHandlerWrapper : RemotableObject
    {
        /// <summary>
        /// The handler is kept locally, so calls that arrive from another process run in this
        /// process.
        /// </summary>
        event EventHandler localHandlers;

        public EventHandlerWrapper(EventHandler eh)
        {
            // eh is dereferenced here, so a null handler throws.
            localHandlers = new EventHandler(eh.Invoke);
        }

        public void EventReceived(object sender, EventArgs args)
        {
            // Pass the call to the local event handler
            localHandlers(sender, args);
        }

        /// <summary>
        /// The conversion lets a wrapper be subscribed anywhere an EventHandler is expected, with
        /// calls routed through EventReceived.
        /// </summary>
        public static implicit operator EventHandler(EventHandlerWrapper w)
        {
            return new EventHandler(w.EventReceived);
        }
    }
}
