/*
 * Gives the pulse trace its settings through the shared savable trace cells and adds no members of
 * its own; the constructor passes PulseTrace as both extensions to the base and passes the active
 * and enabled defaults through unchanged.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Settings of the pulse trace: the shared savable trace settings.
    /// </summary>
    public class PulseTraceTraceParameterCells : SavableTraceCells, IPulseTraceTraceParameters, IStatisticsTraceParameters
    {
        public const string TraceFileExtension = "PulseTrace";

        public PulseTraceTraceParameterCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace,
            bool defaultActive, bool defaultEnabled)
            : base(db, name, description, trace, TraceFileExtension, TraceFileExtension, defaultActive, defaultEnabled)
        {
        }
    }
}
