/*
 * Holds the time overview's single trace cell. The constructor creates it through CreateChildren.
 * It is exposed as the typed PowerTrace and, through Traces, as a one-element array that
 * TraceParametersCollection wraps.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// The one trace of the time overview: the power of the whole acquisition.
    /// </summary>
    public class TimeOverviewTracesCells : CompositeCell, ITimeOverviewTraces
    {
        private TimeOverviewTraceParameterCells m_powerTrace;

        public TimeOverviewTracesCells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            // Called in the constructor so the power trace exists as soon as the object does;
            // TimeOverviewParameterCells reads Traces right after constructing it.
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Created active and enabled by default on TraceSelection.Trace1, with "Power" as its
            // description.
            m_powerTrace = new TimeOverviewTraceParameterCells(ISDB, "powerTrace", "Power", TraceSelection.Trace1, true, true);
            AddChild(m_powerTrace);
        }

        public TraceCells[] Traces
        {
            // Builds a new array on each call, but every array holds the same trace object.
            get { return new TraceCells[] { m_powerTrace }; }
        }

        public ITimeOverviewTraceParameters PowerTrace
        {
            get { return m_powerTrace; }
        }
    }
}
