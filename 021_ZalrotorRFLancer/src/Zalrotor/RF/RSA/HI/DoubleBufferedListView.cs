using System;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// A list view that paints through a back buffer, so result tables that are refreshed with
    /// every acquisition do not flicker.
    /// </summary>
    public class DoubleBufferedListView : System.Windows.Forms.ListView
    {
        public DoubleBufferedListView()
        {
            this.DoubleBuffered = true;
        }
    }
}
