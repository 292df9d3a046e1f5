using Zalrotor.RF.RSA.Shared;
using System.Windows.Forms;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Input source proxy specifically for FastFrame.
    /// </summary>
    public class RFInputSourceProxyWithFastFrame : RFInputSourceProxy, IFastFrame
    {

        /// <summary>
        /// Adds no state of its own; manager and system pass straight to the base proxy.
        /// </summary>
        public RFInputSourceProxyWithFastFrame(RFInputSourceProxyManager manager, IRSASystem system) :base(manager,system)
        {
           
        }
    }
}
