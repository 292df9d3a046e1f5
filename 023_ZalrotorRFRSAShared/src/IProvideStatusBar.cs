/*
 * Creates a Windows Forms StatusBar for the given identifier.
 */
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
    public interface IProvideStatusBar
    {
        StatusBar CreateStatusBar(Identifier id);
    }
}
