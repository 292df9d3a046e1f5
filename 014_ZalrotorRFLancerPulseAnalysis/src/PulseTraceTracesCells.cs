/*
 * Holds the single trace of the pulse trace measurement as a composite cell. The constructor
 * creates one trace-settings child, Trace1, which is active and enabled by default, and exposes it
 * both as the only entry of Traces and as Trace.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The one trace of the pulse trace measurement: the selected pulse.
    /// </summary>
    public class PulseTraceTracesCells : CompositeCell, IPulseTraceTraces
    {
        private PulseTraceTraceParameterCells m_trace;

        public PulseTraceTracesCells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_trace = new PulseTraceTraceParameterCells(ISDB, "trace", "Pulse Trace", TraceSelection.Trace1, true, true);
            AddChild(m_trace);
        }

        public TraceCells[] Traces
        {
            // A new one-element array is built on each read.
            get { return new TraceCells[] { m_trace }; }
        }

        public IPulseTraceTraceParameters Trace
        {
            get { return m_trace; }
        }
    }
}
