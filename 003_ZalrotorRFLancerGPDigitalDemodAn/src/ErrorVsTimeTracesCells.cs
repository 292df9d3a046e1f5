/*
 * Holds an error vs time measurement's single generic trace as a child cell. It exposes that trace
 * both as a one-element trace list and as its trace parameters.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// The one trace of an error vs time measurement.
    /// </summary>
    public class ErrorVsTimeTracesCells : CompositeCell, IErrorVsTimeTraces
    {
        private TraceCells m_trace;

        public ErrorVsTimeTracesCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name)
        {
            // Creates the trace at construction, so Trace and Traces can be used at once.
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_trace = new TraceCells(ISDB, "trace", "Trace", TraceSelection.Trace1, true, true);
            AddChild(m_trace);
        }

        public TraceCells[] Traces
        {
            // Builds a new array on each read.
            get { return new TraceCells[] { m_trace }; }
        }

        public ITraceParameters Trace
        {
            get { return m_trace; }
        }
    }
}
