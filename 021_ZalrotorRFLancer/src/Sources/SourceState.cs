/*
 * States of a source state machine, from Init through Shutdown to exit.
 */
namespace Zalrotor.RF.Lancer.Sources
{
    public enum SourceState
    {
        Init,
        Setup,
        WaitForDataReady,
        WaitForFinishedWithData,
        Shutdown,
        ExitStateMachine,
        Invalid
    }
}
