/*
 * Holds the settings cells for the pulse statistics view and exposes them through
 * IStatisticsParameters. Construction stores the measurement and then runs Initialize.
 * CreateChildren builds the trace, graph, horizontal and vertical cell groups, and
 * CreateDependencies wires them to the measurement's result type and to the plot type. Two
 * horizontal groups (trend and FFT) and three vertical groups (power, non-power, FFT) exist side
 * by side. On each read, the scale properties pick one group from the current plot type and result
 * type, so the same property can return a different cell after either of them changes.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class StatisticsParameterCells : ParameterCellsBase, IStatisticsParameters
    {
        #region Private Members

        /// <summary>
        /// The pulse measurement whose parameters supply the result type, the pulse numbers and the
        /// per-result-type vertical scaling used throughout this class.
        /// </summary>
        PulseMeasurement m_measurement;
        NumericCell m_referenceLevel;
        EnumCell<AnalysisPowerUnits> m_powerUnits;
        StatisticsTracesCells m_traceCells;
        GraphCells m_graphCells;
        TraceParametersCollection m_traceParameters;
        /// <summary>
        /// Horizontal axis groups, one per plot type, chosen by StatisticsHorizontalCells.
        /// </summary>
        PulseHorizontalCells m_trendHorizontalCells;
        PulseHorizontalCells m_fftHorizontalCells;
        /// <summary>
        /// Vertical axis groups: the power and non-power groups serve the trend plot and are chosen
        /// by result type, and the FFT group serves every other plot type.
        /// </summary>
        PulsePowerVerticalCells m_powerVerticalCells;
        PulseNonPowerVerticalCells m_nonPowerVerticalCells;
        StatisticsFftVerticalCells m_fftVerticalCells;
        EnumCell<PulseStatisticsPlotType> m_plotType;
        
        #endregion // Private Members

        #region Constructor

        internal StatisticsParameterCells(InstrumentStateDatabase db, string name,IAnalysis analysis,
                                          PulseMeasurement measurement)            
            : base(db, name, analysis)
        {
            m_measurement = measurement;
            Initialize();
        }
        #endregion //Constructor
        #region Public Properties

        public IStatisticsTraces Traces
        {
            get { return m_traceCells; }
        }
        public IGraphParameters Graph
        {
            get { return m_graphCells; }
        }
        public ITraceParametersCollection GenericTraces
        {
            get { return m_traceParameters; }
        }
        /// <summary>
        /// These forward to whichever horizontal group the plot type selects at the moment of the
        /// read. A cell fetched before a plot type change therefore still belongs to the old group.
        /// </summary>
        public INumericParameter HorizontalScale
        {
            get { return StatisticsHorizontalCells.ScaleCell; }
        }
        public INumericParameter HorizontalOffset
        {
            get { return StatisticsHorizontalCells.OffsetCell; }
        }
        public IBooleanParameter HorizontalAutoScale
        {
            get { return StatisticsHorizontalCells.ResetScaleCell; }
        }
        public IBooleanParameter HorizontalResetScale
        {
            get { return StatisticsHorizontalCells.ResetScaleCell; }
        }
        public IAxisWindow HorizontalAxisWindow
        {
            get { return StatisticsHorizontalCells.HorizontalAxisWindow; }
        }
        public INumericParameter ReferenceLevel
        {
            get { return m_referenceLevel; }
        }
        public IEnumParameter<AnalysisPowerUnits> PowerUnits
        {
            get { return m_powerUnits; }
        }
        /// <summary>
        /// Like the horizontal properties, these resolve through StatisticsVerticalCells on every
        /// read, so the cell returned depends on both the plot type and the result type.
        /// </summary>
        public IBooleanParameter VerticalAutoScale
        {
            get { return StatisticsVerticalCells.AutoScaleCell; }
        }
        public IBooleanParameter VerticalResetScale
        {
            get { return StatisticsVerticalCells.ResetScaleCell; }
        }
        public INumericParameter TopOfGraph
        {
            get { return StatisticsVerticalCells.TopOfGraphCell; }
        }
        public INumericParameter BottomOfGraph
        {
            get { return StatisticsVerticalCells.BottomOfGraphCell; }
        }
        public INumericParameter dBPerDiv
        {
            get { return StatisticsVerticalCells.dBperDivCell; }
        }
        public INumericParameter MidGraph
        {
            get { return StatisticsVerticalCells.OffsetCell; }
        }
        public INumericParameter VerticalScale
        {
            get { return StatisticsVerticalCells.ScaleCell; }
        }
        public IAxisWindow VerticalAxisWindow
        {
            get { return StatisticsVerticalCells.VerticalAxisWindow; }
        }

        /// <summary>
        /// Only AvgON, PkPower and AvgTx take the offset mode from the power vertical group. Every
        /// other result type reports Beginning, which matches the mode ChangeVerticalScaling fixes
        /// on the non-power group. The plot type is not consulted here.
        /// </summary>
        public OffsetMode VerticalScalingOffsetMode
        {
            get
            {
                OffsetMode offsetMode;
                using (var transaction=ISDB.BeginImplicitTransaction())
                {
                    switch(m_measurement.Parameters.ResultType.Value)
                    {
                        case PulseResultType.AvgON:
                        case PulseResultType.PkPower:
                        case PulseResultType.AvgTx:
                            offsetMode = m_powerVerticalCells.OffsetMode;
                            break;
                        default:
                            offsetMode = OffsetMode.Beginning;
                            break;
                    }
                }

                return offsetMode;
            }
        }
        /// <summary>
        /// Maps the offset mode to the cell that anchors the axis: Beginning gives the bottom, End
        /// the top and Mid the middle. Example: with a Trend plot and a non-power result type the
        /// mode is Beginning, so this returns the non-power group's BottomOfGraph cell.
        /// </summary>
        public INumericParameter VerticalOffset
        {
            get
            {
                var param = default(INumericParameter);
                switch (VerticalScalingOffsetMode)
                {
                    case OffsetMode.Beginning: param = BottomOfGraph; break;
                    case OffsetMode.End: param = TopOfGraph; break;
                    case OffsetMode.Mid: param = MidGraph; break;
                }
                return param;
            }
        }

        public IEnumParameter<PulseStatisticsPlotType> PlotType
        {
            get { return m_plotType; }
        }

        /// <summary>
        /// This cell is not owned here; it is the measurement's own result type cell, the same one
        /// CreateDependencies registers for settings changes.
        /// </summary>
        public IEnumParameter<PulseResultType> ResultType
        {
            get { return m_measurement.Parameters.ResultType; }
        }

        public StatisticsResultCells ResultCells
        {
            set
            {
                // The trend's vertical cells scale from the trend; the FFT's cells get the pair,
                // trend first and spectrum second, and scale from the spectrum.
                var results = new IWaveformResult[] { value.Trace, value.TraceFft };
                m_powerVerticalCells.Results = new IWaveformResult[] { value.Trace };
                m_nonPowerVerticalCells.Results = new IWaveformResult[] { value.Trace };
                m_fftVerticalCells.Results = results;
            }
        }

        #endregion Public Properties


        #region Protected Methods

        /// <summary>
        /// Does nothing while m_measurement is null, so the base setup runs only after the
        /// constructor has stored the measurement.
        /// </summary>
        protected override void Initialize()
        {
            if (null != m_measurement)
            {
                base.Initialize();
            }
        }

        /// <summary>
        /// Builds each child group and registers it with AddChild. The vertical groups get their
        /// trace parameters and first ranges later in CreateDependencies, and their results through
        /// ResultCells.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // Reference level and power units are borrowed from the analysis-wide parameters
            // rather than created here; the "as" casts give null if those parameters are of
            // another type.
            m_referenceLevel = base.AnalysisParameters.RFReferenceLevel as NumericCell;
            m_powerUnits = base.AnalysisParameters.PowerUnits as EnumCell<AnalysisPowerUnits>;

            m_traceCells = new StatisticsTracesCells(ISDB, "traceParams");
            AddChild(m_traceCells);

            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);

            m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
            AddChild(m_traceParameters);

            // The trend axis is bounded from 1 to MaxNumberPulses in the same argument pattern as
            // the FFT axis below. Integer mode with no units and zero decimals keeps it in whole
            // pulse counts.
            m_trendHorizontalCells = new PulseHorizontalCells(ISDB, "horizParams", 1, 
                                                              PulseParameterCells.MaxNumberPulses,
                                                              UnitsType.None, 0);
            m_trendHorizontalCells.IntegerMode = true;
            m_trendHorizontalCells.SetNumericDisplayAttributes(UnitsType.None, MetricPrefix.None, RoundMode.Decimal, 0);
            AddChild(m_trendHorizontalCells);

            // The spectrum axis is in hertz, from 1 to 120e6, shown in kilohertz with three
            // digits.
            m_fftHorizontalCells = new PulseHorizontalCells(ISDB, "fftHorizParams", 1, 120e6m, UnitsType.Hz, 3);
            m_fftHorizontalCells.SetNumericDisplayAttributes(UnitsType.Hz, MetricPrefix.k, RoundMode.Significant, 3);
            AddChild(m_fftHorizontalCells);

            m_powerVerticalCells = new PulsePowerVerticalCells(ISDB, "vertParams", Analysis.ID);
            AddChild(m_powerVerticalCells);

            // Created with zero ranges; ChangeVerticalScaling fills in the real ranges once
            // CreateDependencies knows the result type.
            m_nonPowerVerticalCells = new PulseNonPowerVerticalCells(ISDB, "nonPwrVertParams", 0, 0, 0, 0, UnitsType.None, 12);
            // Routes updates of this group through UpdateNonPowerVerticalCells, which reapplies
            // ranges only when the result type itself changed.
            m_nonPowerVerticalCells.UpdateFunction=UpdateNonPowerVerticalCells;
            AddChild(m_nonPowerVerticalCells);

            m_fftVerticalCells = new StatisticsFftVerticalCells(ISDB,  "fftVertParams");
            AddChild(m_fftVerticalCells);

            // The plot type starts as Trend, so the trend horizontal group and a trend vertical
            // group are selected until it changes.
            m_plotType = new EnumCell<PulseStatisticsPlotType>(ISDB, "plotType", PulseStatisticsPlotType.Trend, PulseStatisticsPlotType.Trend);
            m_plotType.SetDisplayAttributes("Plot Type");
            AddChild(m_plotType);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            m_nonPowerVerticalCells.MakeDependentOn(m_measurement.Parameters.ResultType);
            // The vertical ranges are applied once here for the current result type; later changes
            // arrive through the update function wired in CreateChildren, which reapplies them
            // when the result type changes.
            ChangeVerticalScaling(m_measurement.Parameters.ResultType.Value);
            // The traces group reads the same plot type cell that selects the axis groups here.
            m_traceCells.PlotTypeCell = m_plotType;

            // All three vertical groups share one trace parameter collection, so switching between
            // them keeps the same trace settings.
            m_powerVerticalCells.ResultParameters = m_traceParameters.Traces;
            m_nonPowerVerticalCells.ResultParameters = m_traceParameters.Traces;
            m_fftVerticalCells.ResultParameters = m_traceParameters.Traces;

            // Plot type, result type and power units are registered as settings changes; the two
            // pulse number cells go through the NoAbort variant instead.
            AddParameterForSettingsChange(PlotType);
            AddParameterForSettingsChange(m_measurement.Parameters.ResultType);
            AddParameterForSettingsChangeNoAbort(m_measurement.Parameters.PulseNumber);
            AddParameterForSettingsChangeNoAbort(m_measurement.Parameters.ZeroBasedPulseNumber);
            AddParameterForSettingsChange(AnalysisParameters.PowerUnits);
        }

        /// <summary>
        /// After the base reset, these steps run inside one implicit transaction with constraint
        /// resolution suspended. The non-power vertical scale and the FFT horizontal scale are
        /// flagged for reset, and the measurement's own parameters are set to their defaults.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            using (ISDB.BeginImplicitTransaction())
            {
                ISDB.SuspendConstraintResolution = true;

                m_nonPowerVerticalCells.ResetScaleCell.Value = true;

                m_fftHorizontalCells.ResetScaleCell.Value = true;

                ((Cell)m_measurement.Parameters).MakeDefaultCurrent();
            }
        }

        private void UpdateNonPowerVerticalCells(Cell _cell)
        {
            // Reapplying only when the result type itself changed keeps scale edits the user
            // made by hand from being overwritten by other updates of this cell.
            if (ISDB.ParameterChangeReasonIncludes(
                    m_measurement.Parameters.ResultType, ChangeReason.ValueChanged))
                ChangeVerticalScaling(m_measurement.Parameters.ResultType.Value);
        }
        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Converts both doubles with RSAMath.SafeConvert and applies them to whichever horizontal
        /// group the current plot type selects; setRange is passed through unchanged.
        /// </summary>
        public void SetHorizontalFullScale(double start, double range,bool setRange)
        {
            StatisticsHorizontalCells.SetFullScale(RSAMath.SafeConvert(start), 
                                                   RSAMath.SafeConvert(range),
                                                   setRange);
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Any plot type other than Trend gives the FFT group. Under Trend, AvgON, PkPower and
        /// AvgTx give the power group, and every other result type gives the non-power group.
        /// Example: Trend with PkPower returns m_powerVerticalCells, so TopOfGraph then reads that
        /// group's top-of-graph cell.
        /// </summary>
        private IVerticalCells StatisticsVerticalCells
        {
            get
            {
                if (m_plotType.Value==PulseStatisticsPlotType.Trend)
                {
                    switch (m_measurement.Parameters.ResultType.Value)
                    {
                        case PulseResultType.AvgON:
                        case PulseResultType.PkPower:
                        case PulseResultType.AvgTx:
                            return m_powerVerticalCells;
                        default:
                            return m_nonPowerVerticalCells;
                    }
                }
                else
                {
                    return m_fftVerticalCells;
                }
            }
        }

        private PulseHorizontalCells StatisticsHorizontalCells
        {
            get
            {
                if (m_plotType.Value == PulseStatisticsPlotType.Trend)
                {
                    return m_trendHorizontalCells;
                }
                else
                {
                    return m_fftHorizontalCells;
                }
            }
        }

        /// <summary>
        /// Copies the measurement's scaling for the given result type onto the non-power group:
        /// top, bottom, dB per division and mid, plus units, prefix, rounding and precision. It is
        /// called once from CreateDependencies and again from UpdateNonPowerVerticalCells.
        /// </summary>
        private void ChangeVerticalScaling(PulseResultType resultType)
        {
            decimal topOfGraph, bottomOfGraph,dBpDiv,midGraph;
            MetricPrefix prefix;
            UnitsType units;
            RoundMode round;
            int precision;
            OffsetMode offsetMode;

            m_measurement.Parameters.GetVerticalScaling(resultType, 
                                                        out topOfGraph,out bottomOfGraph,out dBpDiv,out midGraph,
                                                        out prefix, out units, out round, out precision,out offsetMode);
            // The non-power group is always put in Beginning mode, which is why
            // VerticalScalingOffsetMode reports Beginning for non-power result types.
            m_nonPowerVerticalCells.Mode = OffsetMode.Beginning;
            m_nonPowerVerticalCells.SetRanges(topOfGraph, bottomOfGraph, dBpDiv, midGraph);
            m_nonPowerVerticalCells.SetNumericDisplayAttributes( units, prefix, round, precision);
        }
        #endregion //Private Methods
    }
}
