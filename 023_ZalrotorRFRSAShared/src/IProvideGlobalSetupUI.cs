/*
 * Creates the Windows Forms control for global setup, with no arguments.
 */
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
    public interface IProvideGlobalSetupUI
    {
        Control CreateUI();
    }
}
