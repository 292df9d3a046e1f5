/*
 * Contracts for commands whose wait can be started or aborted, and for targets told when waits
 * start and end.
 */
namespace Zalrotor.RF.RSA.PiNativeWrapperdll
{
    public interface IOverlappedCmdWaitTarget
    {
        void StartWait(IOverlappedCommand olc);
        void EndWait(IOverlappedCommand olc);
    }

    public interface IOverlappedCommand
    {
        void StartWait();
        void AbortWait();
    }
}
