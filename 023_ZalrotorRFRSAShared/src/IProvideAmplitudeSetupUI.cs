/*
 * Builds an analysis's amplitude setup control from a numeric reflev parameter.
 */
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
    public interface IProvideAmplitudeSetupUI
    {
        Control CreateAmplitudeSetupUI(Identifier analysisId, INumericParameter reflev);
    }
}
