/*
 * Builds an analysis's trigger ControlPanel from an untyped window object.
 */
namespace Zalrotor.RF.RSA.Shared
{
    public interface IProvideTriggerSetupUI
    {
        ControlPanel CreateTriggerSetupUI(Identifier analysisId, object analysisWindow);
    }
}
