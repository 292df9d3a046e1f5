/*
 * Builds and exposes the phase noise measurement's settings as child cells in the instrument state
 * database. CreateChildren creates the horizontal and vertical cell groups, the carrier, spur and
 * averaging cells, a reset trigger, the graph cells and two trace cell sets, and adds each one as
 * a child. The interface properties then hand out these cells; Scale and Traces return this same
 * object under other interfaces, and MeasurementFrequency comes from the analysis parameters.
 * CreateDependencies reads the fields that CreateChildren fills, so it must run afterwards.
 * Results shares one two-trace array with both scale groups.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Parameter cells of the phase noise measurement: offset and integration ranges (held by the
    /// horizontal cells), carrier detection, averaging, the two traces and the scales.
    /// </summary>
    public class PhaseNoiseParameterCells : ParameterCellsBase, IPhaseNoiseParameters, IPhaseNoiseScaleParameters, IPhaseNoiseTraces
    {
        private PhaseNoiseHorizontalCells m_horzCells;
        private PhaseNoiseVerticalCells m_vertCells;
        private NumericCell m_carrierThreshold;
        private BooleanCell m_trackCarrier;
        private EnumCell<PhaseNoiseOptimization> m_optimization;
        private NumericCell m_spurExcursion;
        private BooleanCell m_averagingEnable;
        private NumericCell m_averagingCount;
        private TriggerCell m_reset;
        private GraphCells m_graph;
        private PhaseNoiseTraceParametersCells m_trace1;
        private PhaseNoiseTraceParametersCells m_trace2;
        private TraceParametersCollection m_traceCollection;

        /// <summary>
        /// Only passes its arguments to the base class; every cell field stays null until
        /// CreateChildren runs.
        /// </summary>
        public PhaseNoiseParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis) : base(db, name, analysis) { }

        /// <summary>
        /// The result traces, given to the scales so that autoscale and the marker follow them.
        /// </summary>
        public IPhaseNoiseResults Results
        {
            set
            {
                // Trace1 is at index 0 and Trace2 at index 1, the same order as the trace
                // parameters that CreateChildren gives the vertical cells.
                IWaveformResult[] traces = new IWaveformResult[] { value.Trace1, value.Trace2 };
                // Both groups receive the same array instance.
                m_horzCells.TraceResults = traces;
                m_vertCells.TraceResults = traces;
            }
        }

        #region IPhaseNoiseParameters Members

        /// <summary>
        /// The measurement frequency belongs to the analysis-level parameters, not to this cell
        /// set.
        /// </summary>
        public INumericParameter MeasurementFrequency { get { return AnalysisParameters.MeasurementFrequency; } }
        /// <summary>
        /// The measurement and integration start/stop values and the marker offset are held by the
        /// horizontal group, not by cells of their own here.
        /// </summary>
        public INumericParameter MeasurementFrequencyStart { get { return m_horzCells.MeasurementStart; } }
        public INumericParameter MeasurementFrequencyStop { get { return m_horzCells.MeasurementStop; } }
        public INumericParameter IntegrationFrequencyStart { get { return m_horzCells.IntegrationStart; } }
        public INumericParameter IntegrationFrequencyStop { get { return m_horzCells.IntegrationStop; } }
        public INumericParameter CarrierThreshold { get { return m_carrierThreshold; } }
        public IBooleanParameter TrackCarrierFrequency { get { return m_trackCarrier; } }
        public IEnumParameter<PhaseNoiseOptimization> Optimization { get { return m_optimization; } }
        public INumericParameter SpurExcursion { get { return m_spurExcursion; } }
        public INumericParameter MarkerOffset { get { return m_horzCells.MarkerOffset; } }
        /// <summary>
        /// Scale and Traces return this object, which also implements those interfaces.
        /// </summary>
        public IPhaseNoiseScaleParameters Scale { get { return this; } }
        public IPhaseNoiseTraces Traces { get { return this; } }
        public ITraceParametersCollection GenericTraces { get { return m_traceCollection; } }
        public IGraphParameters Graph { get { return m_graph; } }
        public IBooleanParameter Reset { get { return m_reset; } }
        public IBooleanParameter AveragingEnable { get { return m_averagingEnable; } }
        public INumericParameter AveragingCount { get { return m_averagingCount; } }

        #endregion

        #region IPhaseNoiseScaleParameters Members

        /// <summary>
        /// The display range, zoom, log-frequency flag and horizontal axis window all come from the
        /// horizontal group.
        /// </summary>
        public INumericParameter DisplayStart { get { return m_horzCells.DisplayStart; } }
        public INumericParameter DisplayStop { get { return m_horzCells.DisplayStop; } }
        public IBooleanParameter HorizontalResetScale { get { return m_horzCells.ResetScale; } }
        public IBooleanParameter HorizontalZoomed { get { return m_horzCells.Zoomed; } }
        public IBooleanParameter LogFrequencyDisplay { get { return m_horzCells.LogFrequencyDisplay; } }
        public IAxisWindow HorizontalAxisWindow { get { return m_horzCells.XAxisWindow; } }
        /// <summary>
        /// The autoscale, reset, top/bottom, dB-per-division and scale cells and the vertical axis
        /// window all come from the vertical group.
        /// </summary>
        public IBooleanParameter VerticalAutoScale { get { return m_vertCells.AutoScaleCell; } }
        public IBooleanParameter VerticalResetScale { get { return m_vertCells.ResetScaleCell; } }
        public INumericParameter TopOfGraph { get { return m_vertCells.TopOfGraphCell; } }
        public INumericParameter BottomOfGraph { get { return m_vertCells.BottomOfGraphCell; } }
        public INumericParameter dBPerDiv { get { return m_vertCells.dBperDivCell; } }
        public INumericParameter VerticalScale { get { return m_vertCells.ScaleCell; } }
        public IAxisWindow VerticalAxisWindow { get { return m_vertCells.VerticalAxisWindow; } }

        #endregion

        #region IPhaseNoiseTraces Members

        public IPhaseNoiseTraceParameters Trace1 { get { return m_trace1; } }
        public IPhaseNoiseTraceParameters Trace2 { get { return m_trace2; } }

        #endregion

        public override void CreateChildren()
        {
            // The base children are created before this class's own cells.
            base.CreateChildren();

            m_horzCells = new PhaseNoiseHorizontalCells(ISDB);
            AddChild(m_horzCells);

            m_vertCells = new PhaseNoiseVerticalCells(ISDB);
            AddChild(m_vertCells);

            // The carrier is searched for above this level.
            m_carrierThreshold = new NumericCell(ISDB, "carrierThreshold", -50, -50);
            // Default is -50 dBm, limited to -200 through 30 dBm; each increment adds 1, so one
            // step up from -50 gives -49, shown with one decimal.
            m_carrierThreshold.InitRange(-200m, 30m);
            m_carrierThreshold.InitIncrementPolicy(IncrementPolicySet.AllOther, IncrPolicy.add);
            m_carrierThreshold.InitIncrementSize(IncrementPolicySet.AllOther, 1.0m);
            m_carrierThreshold.SetDisplayAttributes(new DisplayAttributes("Carrier Threshold", UnitsType.dBm, MetricPrefix.None, RoundMode.Decimal, 1));
            // The |= adds Analysis to whatever save subsets the cell already belongs to, rather
            // than replacing them.
            m_carrierThreshold.SaveSubsetMembership |= SaveSubset.Analysis;
            AddChild(m_carrierThreshold);

            // Carrier tracking starts switched on.
            m_trackCarrier = new BooleanCell(ISDB, "trackCarrier", true, true);
            m_trackCarrier.SetDisplayAttributes("Track Carrier Frequency");
            m_trackCarrier.SaveSubsetMembership |= SaveSubset.Analysis;
            AddChild(m_trackCarrier);

            // The optimization starts and resets to DynamicRange.
            m_optimization = new EnumCell<PhaseNoiseOptimization>(ISDB, "optimization", PhaseNoiseOptimization.DynamicRange, PhaseNoiseOptimization.DynamicRange);
            m_optimization.SaveSubsetMembership |= SaveSubset.Analysis;
            AddChild(m_optimization);

            m_spurExcursion = new NumericCell(ISDB, "spurExcursion", 10, 10);
            // Default is 10 dB, limited to 0 through 100 dB and stepped by 1.
            m_spurExcursion.InitRange(0m, 100m);
            m_spurExcursion.InitIncrementPolicy(IncrementPolicySet.AllOther, IncrPolicy.add);
            m_spurExcursion.InitIncrementSize(IncrementPolicySet.AllOther, 1.0m);
            m_spurExcursion.SetDisplayAttributes(new DisplayAttributes("Spur Excursion", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 1));
            m_spurExcursion.SaveSubsetMembership |= SaveSubset.Analysis;
            AddChild(m_spurExcursion);

            m_averagingEnable = new BooleanCell(ISDB, "averagingEnable", false, false);
            m_averagingEnable.SetDisplayAttributes("Averaging");
            m_averagingEnable.SaveSubsetMembership |= SaveSubset.Analysis;
            AddChild(m_averagingEnable);

            m_averagingCount = new NumericCell(ISDB, "averagingCount", 10, 10);
            // Integer mode with a range of 2 through 10000 and a default of 10; each step adds 1,
            // so 10 steps to 11.
            m_averagingCount.IntegerMode = true;
            m_averagingCount.InitRange(2.0m, 10000.0m);
            m_averagingCount.InitIncrementPolicy(IncrementPolicySet.AllOther, IncrPolicy.add);
            m_averagingCount.InitIncrementSize(IncrementPolicySet.AllOther, 1.0m);
            m_averagingCount.SetDisplayAttributes("Average Count");
            m_averagingCount.SaveSubsetMembership |= SaveSubset.Analysis;
            AddChild(m_averagingCount);

            // Unlike the cells above, the reset trigger is not added to the Analysis save subset.
            m_reset = new TriggerCell(ISDB, "reset");
            AddChild(m_reset);

            m_graph = new GraphCells(ISDB);
            AddChild(m_graph);

            // Trace 1 starts active and enabled; Trace 2 starts inactive and disabled.
            m_trace1 = new PhaseNoiseTraceParametersCells(ISDB, "trace1", "Trace 1", TraceSelection.Trace1, true, true);
            AddChild(m_trace1);
            m_trace2 = new PhaseNoiseTraceParametersCells(ISDB, "trace2", "Trace 2", TraceSelection.Trace2, false, false);
            AddChild(m_trace2);

            // The generic collection lists the same two trace cell sets in the same order.
            m_traceCollection = new TraceParametersCollection(ISDB, new TraceCells[] { m_trace1, m_trace2 });
            AddChild(m_traceCollection);

            // Set after both traces exist, and in the same order as the result array that Results
            // builds.
            m_vertCells.TraceParameters = new ITraceParameters[] { m_trace1, m_trace2 };
        }

        public override void CreateDependencies()
        {
            // The base dependencies are registered first.
            base.CreateDependencies();

            // Only these cells are registered for settings change; the scale, graph, trace and
            // marker-offset cells are left out.
            AddParameterForSettingsChange(m_horzCells.MeasurementStart);
            AddParameterForSettingsChange(m_horzCells.MeasurementStop);
            AddParameterForSettingsChange(m_horzCells.IntegrationStart);
            AddParameterForSettingsChange(m_horzCells.IntegrationStop);
            AddParameterForSettingsChange(m_carrierThreshold);
            AddParameterForSettingsChange(m_trackCarrier);
            AddParameterForSettingsChange(m_optimization);
            AddParameterForSettingsChange(m_spurExcursion);
            AddParameterForSettingsChange(m_averagingEnable);
            AddParameterForSettingsChange(m_averagingCount);
            AddParameterForSettingsChange(m_reset);
        }
    }
}
