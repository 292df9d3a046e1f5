/*
 * Adds phase-noise-specific per-trace settings on top of the shared processed-trace cells.
 * CreateChildren first lets the base class create its cells, then adds function, detection and
 * smoothing cells. The four properties return these new cells and are null before CreateChildren
 * runs. The constructor passes one extension string for both of the base class's file-extension
 * arguments.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Settings of one phase-noise trace: multi-trace function, detection and smoothing.
    /// </summary>
    public class PhaseNoiseTraceParametersCells : ProcessedTraceCells, IPhaseNoiseTraceParameters
    {
        /// <summary>
        /// Passed twice to the base constructor, once for each of its two extension arguments.
        /// </summary>
        public const string TraceFileExtension = "PhaseNoise";

        private EnumCell<TraceProcessing> m_multiTraceProcessing;
        private EnumCell<TraceDetection> m_detection;
        private BooleanCell m_smoothingEnable;
        private NumericCell m_smoothingCount;

        public PhaseNoiseTraceParametersCells(InstrumentStateDatabase db, string name, string description, TraceSelection trace,
            bool defaultActive, bool defaultEnabled)
            : base(db, name, description, trace, TraceFileExtension, TraceFileExtension, defaultActive, defaultEnabled)
        {
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_multiTraceProcessing = new EnumCell<TraceProcessing>(ISDB, "multiTrace", TraceProcessing.None, TraceProcessing.None);
            // Limits the function to none, average, max hold and min hold.
            m_multiTraceProcessing.Range = new TraceProcessing[] { TraceProcessing.None, TraceProcessing.Average, TraceProcessing.MaxHold, TraceProcessing.MinHold };
            m_multiTraceProcessing.SetDisplayAttributes("Function");
            AddChild(m_multiTraceProcessing);

            // Detection starts and resets to Average.
            m_detection = new EnumCell<TraceDetection>(ISDB, "detection", TraceDetection.Average, TraceDetection.Average);
            m_detection.SetDisplayAttributes("Detection");
            AddChild(m_detection);

            m_smoothingEnable = new BooleanCell(ISDB, "smoothingEnable", false, false);
            m_smoothingEnable.SetDisplayAttributes("Smoothing");
            AddChild(m_smoothingEnable);

            m_smoothingCount = new NumericCell(ISDB, "smoothingCount", 3, 3);
            // Whole numbers only, from 3 to 999, with a default of 3.
            m_smoothingCount.IntegerMode = true;
            m_smoothingCount.InitRange(3.0m, 999.0m);
            m_smoothingCount.SetDisplayAttributes("Smoothing Count");
            AddChild(m_smoothingCount);
        }

        public IEnumParameter<TraceProcessing> MultiTraceProcessing { get { return m_multiTraceProcessing; } }
        public IEnumParameter<TraceDetection> Detection { get { return m_detection; } }
        public IBooleanParameter SmoothingEnable { get { return m_smoothingEnable; } }
        public INumericParameter SmoothingCount { get { return m_smoothingCount; } }
    }
}
