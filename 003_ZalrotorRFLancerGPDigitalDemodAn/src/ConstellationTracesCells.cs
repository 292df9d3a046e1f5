/*
 * Holds the constellation measurement's single trace as a child cell. It exposes that trace both
 * as a list of traces and as the constellation trace parameters.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// The one trace of the constellation measurement.
    /// </summary>
    public class ConstellationTracesCells : CompositeCell, IConstellationTraces
    {
        private ConstellationTraceCells m_trace;

        public ConstellationTracesCells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // Children are made in the constructor, so m_trace is set as soon as the object
            // exists.
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_trace = new ConstellationTraceCells(ISDB, "trace", "Constellation", TraceSelection.Trace1, true, true);
            AddChild(m_trace);
        }

        public TraceCells[] Traces
        {
            // Builds a new one-element array on every read.
            get { return new TraceCells[] { m_trace }; }
        }

        public IConstellationTraceParameters ConstellationTrace
        {
            get { return m_trace; }
        }
    }
}
