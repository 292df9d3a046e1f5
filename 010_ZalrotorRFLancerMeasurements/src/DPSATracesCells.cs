using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// The traces of the DPX spectrum: the bitmap, the +peak (Max), -peak (Min) and average
    /// traces with their multi-trace functions, and the math trace made from two of them.
    /// </summary>
    public class DPSATracesCells : CompositeCell, IDPSATraces
    {
        private DPSABitmapParametersCells m_bitmapTrace;
        private DPSATraceParametersCells m_maxTrace;
        private DPSATraceParametersCells m_minTrace;
        private DPSATraceParametersCells m_avgTrace;
        private MathTraceCells m_mathTrace;

        public DPSATracesCells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            CreateChildren();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // The bitmap is shown at first, with the +peak trace over it.
            m_bitmapTrace = new DPSABitmapParametersCells(ISDB, "Bitmap", TraceSelection.Trace5, true, true);
            AddChild(m_bitmapTrace);
            m_maxTrace = CreateTrace("traceMax", "+Peak", TraceSelection.Trace1, TraceProcessing.MaxHold, true);
            m_minTrace = CreateTrace("traceMin", "-Peak", TraceSelection.Trace2, TraceProcessing.MinHold, false);
            m_avgTrace = CreateTrace("traceAvg", "Average", TraceSelection.Trace3, TraceProcessing.Average, false);
            m_mathTrace = new MathTraceCells(ISDB, "traceMath", "Math", TraceSelection.Trace4, DPSAResultCells.MathTraceFileExtension,
                false, false, new TraceSelection[] { TraceSelection.Trace1, TraceSelection.Trace2, TraceSelection.Trace3 },
                TraceSelection.Trace2, TraceSelection.Trace1);
            AddChild(m_mathTrace);
        }

        /// <summary>
        /// A processed trace and the cell of its multi-trace function.
        /// </summary>
        private DPSATraceParametersCells CreateTrace(string name, string description, TraceSelection trace,
            TraceProcessing processingDefault, bool enabled)
        {
            EnumCell<TraceProcessing> processing = new EnumCell<TraceProcessing>(ISDB, name + "Function", processingDefault, processingDefault);
            processing.Range = new TraceProcessing[] { TraceProcessing.None, TraceProcessing.Average, TraceProcessing.MaxHold, TraceProcessing.MinHold };
            processing.SetDisplayAttributes("Function");
            AddChild(processing);

            DPSATraceParametersCells cells = new DPSATraceParametersCells(ISDB, name, description, trace, false, enabled, processing);
            AddChild(cells);
            return cells;
        }

        /// <summary>
        /// All five traces: bitmap, max, min, average and math.
        /// </summary>
        public TraceCells[] Traces
        {
            get { return new TraceCells[] { m_bitmapTrace, m_maxTrace, m_minTrace, m_avgTrace, m_mathTrace }; }
        }

        public IDPSABitmapParameters BitmapTrace { get { return m_bitmapTrace; } }
        public IDPSATraceParameters MaxTrace { get { return m_maxTrace; } }
        public IDPSATraceParameters MinTrace { get { return m_minTrace; } }
        public IDPSATraceParameters AvgTrace { get { return m_avgTrace; } }
        public IMathTraceParameters MathTrace { get { return m_mathTrace; } }
    }
}
