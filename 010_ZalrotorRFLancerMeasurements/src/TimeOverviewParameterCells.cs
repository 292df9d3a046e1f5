/*
 * Builds the time overview's parameter cells under one parent and wires them together.
 * CreateChildren creates each cell and registers it with AddChild. CreateDependencies then gives
 * the vertical scale the trace parameters and makes this node depend on the acquisition start,
 * acquisition length and reset cells. Update reads those three cells to copy the acquisition range
 * onto the time axis once. Most properties hand out the cells through interface types, and the
 * vertical properties delegate to the PowerVerticalCells child.
 */
using System;
using System.Diagnostics;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Parameter tree of the time overview: the power trace, the graph, the power vertical scale,
    /// the time axis (which follows the whole acquisition while its reset is pending) and the
    /// overview control that says which time window the plot shades.
    /// </summary>
    public class TimeOverviewParameterCells : ParameterCellsBase, ITimeOverviewParameters
    {
        private TimeOverviewTracesCells m_traceCells;
        private GraphCells m_graphCells;
        private TraceParametersCollection m_traceParameters;
        private PowerVerticalCells m_vertCells;
        /// <summary>
        /// Holds which time window the plot shades; CreateChildren gives it AnalysisLength as both
        /// default and reset value.
        /// </summary>
        private EnumCell<OverviewControl> m_overviewControl;
        private NumericCell m_horizontalStart;
        private NumericCell m_horizontalScale;
        /// <summary>
        /// m_acquisitionStart and m_acquisitionLength are the source of the time axis reset: Update
        /// copies them into m_horizontalStart and m_horizontalScale.
        /// </summary>
        private NumericCell m_acquisitionStart;
        private NumericCell m_acquisitionLength;
        private BooleanCell m_resetTimeScale;
        /// <summary>
        /// Combines the horizontal start, scale and reset cells; it is built in CreateChildren but
        /// never added as a child.
        /// </summary>
        private AxisWindow m_horizontalAxisWindow;
        private BooleanCell m_showTriggerLevel;
        private NumericCell m_decimationFactor;
        /// <summary>
        /// Never created in CreateChildren; it stays null until SourceSettings is set.
        /// </summary>
        private IRFInputSourceSettings m_sourceSettings;

        /// <summary>
        /// Only passes its arguments to the base; every cell is created in CreateChildren.
        /// </summary>
        internal TimeOverviewParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis)
            : base(db, name, analysis)
        {
        }

        #region Graph
        public IGraphParameters Graph { [DebuggerHidden] get { return m_graphCells; } }

        public ITimeOverviewTraces Traces { [DebuggerHidden] get { return m_traceCells; } }

        public ITraceParametersCollection GenericTraces { [DebuggerHidden] get { return m_traceParameters; } }
        #endregion

        public IEnumParameter<OverviewControl> ControlParameter { [DebuggerHidden] get { return m_overviewControl; } }

        #region Horizontal
        public INumericParameter HorizontalStart { get { return m_horizontalStart; } }

        public INumericParameter HorizontalScale { get { return m_horizontalScale; } }

        public INumericParameter AcquisitionStart { get { return m_acquisitionStart; } }

        public INumericParameter AcquisitionLength { get { return m_acquisitionLength; } }

        public IBooleanParameter ResetTimeScale { get { return m_resetTimeScale; } }

        public IAxisWindow HorizontalAxisWindow { get { return m_horizontalAxisWindow; } }
        #endregion

        #region Vertical
        /// <summary>
        /// Each vertical property reads its cell from m_vertCells when called, so m_vertCells must
        /// already have been created by CreateChildren.
        /// </summary>
        public INumericParameter ReferenceLevel { get { return m_vertCells.ReferenceLevelCell; } }

        public INumericParameter dBPerDiv { get { return m_vertCells.dBperDivCell; } }

        public INumericParameter VerticalScale { get { return m_vertCells.ScaleCell; } }

        public INumericParameter TopOfGraph { get { return m_vertCells.TopOfGraphCell; } }

        public INumericParameter BottomOfGraph { get { return m_vertCells.BottomOfGraphCell; } }

        public IBooleanParameter VerticalAutoScale { get { return m_vertCells.AutoScaleCell; } }

        public IBooleanParameter VerticalResetScale { get { return m_vertCells.ResetScaleCell; } }

        public IAxisWindow VerticalAxisWindow { get { return m_vertCells.VerticalAxisWindow; } }
        #endregion

        public IEnumParameter<AnalysisPowerUnits> PowerUnits { get { return m_vertCells.AnalysisPowerUnitsCell; } }

        public IBooleanParameter ShowTriggerLevel { get { return m_showTriggerLevel; } }

        public IRFInputSourceSettings SourceSettings
        {
            get { return m_sourceSettings; }
            set { m_sourceSettings = value; }
        }

        public IEnumParameter<MaxTracePoints> MaximumTracePoints
        {
            // Returns no cell of this tree but the shared max trace points cell of
            // MeasurementsFactory.SignalVTimeParamCells. CreateDependencies also registers that
            // cell for settings changes.
            get { return MeasurementsFactory.SignalVTimeParamCells.MaxTracePointsCell; }
        }

        /// <summary>
        /// DecimationFactor and DecimationFactorParameter return the same cell, one typed as a
        /// read-only setting and the other as a parameter.
        /// </summary>
        public IReadOnlyNumericSetting DecimationFactor { get { return m_decimationFactor; } }

        public INumericParameter DecimationFactorParameter { get { return m_decimationFactor; } }

        /// <summary>
        /// The vertical scale follows the power trace result.
        /// </summary>
        public TimeOverviewResultCells ResultCells
        {
            // Write-only. Each set replaces the vertical scale's results with a one-element array
            // holding only the power trace, so value must not be null.
            set { m_vertCells.Results = new IWaveformResult[] { value.PowerTrace }; }
        }

        public override void CreateChildren()
        {
            // The base cells are created first, then this measurement's own cells.
            base.CreateChildren();

            // The plot starts by shading the analysis time range.
            m_overviewControl = new EnumCell<OverviewControl>(ISDB, "timeOverviewControlParam", OverviewControl.AnalysisLength, OverviewControl.AnalysisLength);
            AddChild(m_overviewControl);

            m_traceCells = new TimeOverviewTracesCells(ISDB, "toTraceParams");
            AddChild(m_traceCells);

            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);

            // Must follow the creation of m_traceCells, because it wraps that child's trace array,
            // which holds only the power trace.
            m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
            AddChild(m_traceParameters);

            // Tagged with the analysis ID. Its results arrive later through ResultCells, and its
            // result parameters arrive in CreateDependencies.
            m_vertCells = new PowerVerticalCells(ISDB, "toVertParams", Analysis.ID);
            AddChild(m_vertCells);

            m_acquisitionStart = new NumericCell(ISDB, "acqStart", 0, 0, UnitsType.s);
            // Both acquisition cells have Touchable and Defaultable turned off. Their 0 s start
            // value keeps Update's reset pending until a real length arrives.
            m_acquisitionStart.Touchable = false;
            m_acquisitionStart.Defaultable = false;
            AddChild(m_acquisitionStart);

            m_acquisitionLength = new NumericCell(ISDB, "acqLength", 0, 0, UnitsType.s);
            m_acquisitionLength.Touchable = false;
            m_acquisitionLength.Defaultable = false;
            AddChild(m_acquisitionLength);

            m_horizontalStart = new NumericCell(ISDB, "horizStart", 0, 0, UnitsType.s);
            m_horizontalStart.SetDisplayAttributes(new DisplayAttributes("Horizontal Start", UnitsType.s,
                MetricPrefix.None, RoundMode.Significant, 4));
            AddChild(m_horizontalStart);

            // Starts at 1e-3 s. The first reset in Update replaces it with the acquisition length.
            m_horizontalScale = new NumericCell(ISDB, "horizScale", 1e-3m, 1e-3m, UnitsType.s);
            m_horizontalScale.SetDisplayAttributes(new DisplayAttributes("Horizontal Scale", UnitsType.s,
                MetricPrefix.None, RoundMode.Significant, 4));
            AddChild(m_horizontalScale);

            // A pending reset makes the time axis cover the next acquisition.
            m_resetTimeScale = new BooleanCell(ISDB, "resetTimeScale", true, true);
            m_resetTimeScale.SetDisplayAttributes("Reset Time Scale");
            AddChild(m_resetTimeScale);

            // OffsetMode.Beginning is passed here. The reset cell is shared with Update, which
            // clears it after copying the acquisition range.
            m_horizontalAxisWindow = new AxisWindow(m_horizontalStart, m_horizontalScale, OffsetMode.Beginning, m_resetTimeScale);

            m_showTriggerLevel = new BooleanCell(ISDB, "showTriggerLevel", true, true);
            m_showTriggerLevel.SetDisplayAttributes("Show Trigger Level Line");
            AddChild(m_showTriggerLevel);

            // Starts at 1, and integer mode keeps the factor a whole number.
            m_decimationFactor = new NumericCell(ISDB, "decFactor", 1, 1);
            m_decimationFactor.IntegerMode = true;
            m_decimationFactor.SetDisplayAttributes("Decimation factor");
            AddChild(m_decimationFactor);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Runs after CreateChildren has made both cells. The vertical scale takes the trace
            // parameters built on the power trace.
            m_vertCells.ResultParameters = m_traceParameters.Traces;
            // These three cells are the ones Update reads.
            MakeDependentOn(m_acquisitionStart);
            MakeDependentOn(m_acquisitionLength);
            MakeDependentOn(m_resetTimeScale);
            // Changes to the power trace's multi-trace function and to the shared max trace points
            // cell both count as settings changes of this measurement.
            AddParameterForSettingsChange(m_traceCells.PowerTrace.MultiTraceProcessing);
            AddParameterForSettingsChange(MeasurementsFactory.SignalVTimeParamCells.MaxTracePointsCell);
        }

        /// <summary>
        /// While a time scale reset is pending, the time axis is set to the acquisition as soon as
        /// one is known.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Example: with the reset pending, start 2e-3 s and length 5e-3 s give a horizontal
            // start of 2e-3 s and a scale of 5e-3 s. While the length is still 0, nothing changes
            // and the reset stays pending.
            if (m_resetTimeScale.Value && m_acquisitionLength.Value > 0)
            {
                m_horizontalStart.Value = m_acquisitionStart.Value;
                m_horizontalScale.Value = m_acquisitionLength.Value;
                // Cleared last, so the range is copied once per reset. Later changes to start or
                // scale are kept until the reset is set true again.
                m_resetTimeScale.Value = false;
            }
        }

        /// <summary>
        /// Save and recall both use the power trace's TimeOverview extension constant.
        /// </summary>
        public override string SaveTraceFileExtension { get { return TimeOverviewTraceParameterCells.TraceFileExtension; } }

        public override string RecallTraceFileExtension { get { return TimeOverviewTraceParameterCells.TraceFileExtension; } }

        /// <summary>
        /// Left empty: being or not being the primary measurement changes nothing in these cells.
        /// </summary>
        public override void SetPrimaryMeasurement(bool primary)
        {
        }
    }
}
