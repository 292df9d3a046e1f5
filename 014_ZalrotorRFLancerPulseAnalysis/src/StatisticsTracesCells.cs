using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The two traces of pulse statistics: the trend of the selected result over the pulses, and
    /// its FFT. The plot type decides which one is shown.
    /// </summary>
    public class StatisticsTracesCells : CompositeCell, IStatisticsTraces
    {
        private PulseTraceTraceParameterCells m_trace;
        private PulseTraceTraceParameterCells m_traceFft;
        private EnumCell<PulseStatisticsPlotType> m_plotType;

        public StatisticsTracesCells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_trace = new PulseTraceTraceParameterCells(ISDB, "trace", "Trend", TraceSelection.Trace1, true, true);
            AddChild(m_trace);
            m_traceFft = new PulseTraceTraceParameterCells(ISDB, "traceFft", "FFT", TraceSelection.Trace2, true, true);
            AddChild(m_traceFft);
        }

        public TraceCells[] Traces
        {
            get { return new TraceCells[] { m_trace, m_traceFft }; }
        }

        public IStatisticsTraceParameters Trace
        {
            get { return m_trace; }
        }

        public IStatisticsTraceParameters TraceFft
        {
            get { return m_traceFft; }
        }

        /// <summary>
        /// The statistics plot type cell.
        /// </summary>
        public EnumCell<PulseStatisticsPlotType> PlotTypeCell
        {
            get { return m_plotType; }
            set { m_plotType = value; }
        }
    }
}
