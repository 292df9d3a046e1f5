/*
 * Maps a measurement view and trace selection to a marker trace, and lists supported selections.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public interface IMarkerTraceAssociations
    {
        IMarkerTrace GetAssociatedTrace(string measurementView, TraceSelection trace);
        TraceSelection[] GetSupportedTraceSelections(string measurementView);
    }
}
