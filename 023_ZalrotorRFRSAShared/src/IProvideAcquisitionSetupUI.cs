/*
 * Builds a Windows Forms control for an analysis's acquisition setup.
 */
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
    public interface IProvideAcquisitionSetupUI
    {
        Control CreateAcquisitionSetupUI(Identifier analysisId);
    }
}
