/*
 * Creates normalization setup as a whole Form, not a Control.
 */
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
    public interface IProvideNormalizationSetupUI
    {
        Form CreateUI();
    }
}
