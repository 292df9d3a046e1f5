/*
 * Holds the settings for a pulse trace display and picks, by pulse result type, which of three
 * vertical-axis cell groups serves the graph: power, ripple/droop, or frequency and phase.
 * Children are built in CreateChildren and tied to the measurement's result type in
 * CreateDependencies, and most vertical properties route through GetVerticalCells so they follow
 * the current type. When the result type changes by preset, ChangeVerticalScaling reloads the
 * frequency/phase scaling from the measurement. Writing the verticalAutoScale cell reads the
 * selected pulse's details from the result cells and fits the vertical window around them.
 */
namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    using System;

    using Zalrotor.RF.Lancer.PluginsShared;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.RSA.Server;

    public class PulseTraceParameterCells : ParameterCellsBase, IPulseTraceParameters, IDefaultable
    {
        private PulseTraceResultCells m_resultCells;
        PulseMeasurement m_measurement;
        NumericCell m_referenceLevel;
        EnumCell<AnalysisPowerUnits> m_powerUnits;
        PulseTraceTracesCells m_traceCells;
        GraphCells m_graphCells;
        TraceParametersCollection m_traceParameters;

        PulseHorizontalCells m_horizontalCells;

        /// <summary>
        /// Power result types use this group, built with the analysis ID.
        /// </summary>
        PulsePowerVerticalCells m_powerVerticalCells;
        /// <summary>
        /// A second power-style group kept apart for Ripple and Droop, so their scale settings
        /// don't share state with the power traces.
        /// </summary>
        PulsePowerVerticalCells m_rippleDroopVerticalCells;
        /// <summary>
        /// Serves the frequency and phase result types; its units and ranges come from the
        /// measurement in ChangeVerticalScaling.
        /// </summary>
        PulseNonPowerVerticalCells m_nonPowerVerticalCells;

        BooleanCell m_verticalAutoScale;
        BooleanCell m_showPoints;
        EnumCell<PulsePulseTraceFullScaleType> m_fullScaleType;
        /// <summary>
        /// Written by ChangeVerticalScaling with the offset mode of the group that the new result
        /// type uses.
        /// </summary>
        Zalrotor.RF.RSA.Shared.OffsetMode m_verticalScalingOffsetMode;
        /// <summary>
        /// Three-slot buffer that the three-value ComputeMidOffsetValues sorts in place on each
        /// call.
        /// </summary>
        private double[] m_doubles = new double[3];

        /// <summary>
        /// m_measurement is assigned before Initialize runs, since Initialize does nothing while it
        /// is null.
        /// </summary>
        internal PulseTraceParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis, PulseMeasurement measurement)
            : base(db, name, analysis)
        {
            m_measurement = measurement;
            Initialize();
        }

        #region IPulseTrace Members

        public IPulseTraceTraces Traces
        {
            get { return m_traceCells; }
        }

        #endregion

        #region IResultParameters Members

        public IGraphParameters Graph
        {
            get { return m_graphCells; }
        }

        public ITraceParametersCollection GenericTraces
        {
            get { return m_traceParameters; }
        }

        #endregion

        #region IPulseTraceParameters Members

        public INumericParameter HorizontalScale
        {
            get { return m_horizontalCells.ScaleCell; }
        }

        public INumericParameter HorizontalOffset
        {
            get { return m_horizontalCells.OffsetCell; }
        }

        public IBooleanParameter HorizontalAutoScale
        {
            // Returns the same reset-scale cell as HorizontalResetScale.
            get { return m_horizontalCells.ResetScaleCell; }
        }

        public IBooleanParameter HorizontalResetScale
        {
            get { return m_horizontalCells.ResetScaleCell; }
        }

        public IAxisWindow HorizontalAxisWindow
        {
            get { return m_horizontalCells.HorizontalAxisWindow; }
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
        /// Droop, Ripple and the frequency and phase types get the local trigger cell, whose update
        /// function computes a window from pulse details. Every other type gets the auto-scale cell
        /// of its own vertical group.
        /// </summary>
        public IBooleanParameter VerticalAutoScale
        {
            get
            {
                switch (m_measurement.Parameters.ResultType.Value)
                {
                    case PulseResultType.Droop:
                    case PulseResultType.Ripple:
                    case PulseResultType.FreqDev:
                    case PulseResultType.PkFreqErr:
                    case PulseResultType.RMSFreqErr:
                    case PulseResultType.PhaseDev:
                    case PulseResultType.PkPhaseErr:
                    case PulseResultType.RMSPhaseErr:
                        return m_verticalAutoScale;
                    default:
                        return PulseTraceVerticalCells.AutoScaleCell;
                }
            }
        }

        /// <summary>
        /// This and the properties below resolve through PulseTraceVerticalCells on each read, so
        /// they return a different group's cell after the result type changes.
        /// </summary>
        public IBooleanParameter VerticalResetScale
        {
            get { return PulseTraceVerticalCells.ResetScaleCell; }
        }

        public INumericParameter TopOfGraph
        {
            get { return PulseTraceVerticalCells.TopOfGraphCell; }
        }

        public INumericParameter BottomOfGraph
        {
            get { return PulseTraceVerticalCells.BottomOfGraphCell; }
        }

        public INumericParameter dBPerDiv
        {
            get { return PulseTraceVerticalCells.dBperDivCell; }
        }

        public INumericParameter MidGraph
        {
            get { return PulseTraceVerticalCells.OffsetCell; }
        }

        public INumericParameter VerticalScale
        {
            get { return PulseTraceVerticalCells.ScaleCell; }
        }

        public IAxisWindow VerticalAxisWindow
        {
            get { return PulseTraceVerticalCells.VerticalAxisWindow; }
        }

        /// <summary>
        /// Maps the offset mode to the cell that anchors the window: Beginning to the bottom, End
        /// to the top, Mid to the middle. Any other mode returns null.
        /// </summary>
        public INumericParameter VerticalOffset
        {
            get
            {
                INumericParameter result = null;
                switch (VerticalScalingOffsetMode)
                {
                    case Zalrotor.RF.RSA.Shared.OffsetMode.Beginning:
                        result = BottomOfGraph;
                        break;
                    case Zalrotor.RF.RSA.Shared.OffsetMode.End:
                        result = TopOfGraph;
                        break;
                    case Zalrotor.RF.RSA.Shared.OffsetMode.Mid:
                        result = MidGraph;
                        break;
                }
                return result;
            }         
        }

        public IBooleanParameter ShowPoints
        {
            get { return m_showPoints; }
        }

        public IEnumParameter<PulsePulseTraceFullScaleType> FullScaleType
        {
            get { return m_fullScaleType; }
        }
        #endregion

        public IEnumParameter<PulseResultType> ResultType
        {
            get
            {
                return m_measurement.Parameters.ResultType;
            }
        }

        /// <summary>
        /// The trace is wrapped in a one-element array and given to the power and non-power groups,
        /// and the result cells are kept for auto-scaling.
        /// </summary>
        public PulseTraceResultCells ResultCells 
        {
            set 
            {
                m_resultCells = value;
                IWaveformResult[] results = new IWaveformResult[] { value.Trace };
                m_powerVerticalCells.Results = results;
                m_nonPowerVerticalCells.Results = results;
            }
        }

        /// <summary>
        /// Reads the offset mode straight from the group for the current result type, inside an
        /// implicit transaction.
        /// </summary>
        public Zalrotor.RF.RSA.Shared.OffsetMode VerticalScalingOffsetMode
        {
            get
            {
                Zalrotor.RF.RSA.Shared.OffsetMode result;
                using (var txn = ISDB.BeginImplicitTransaction())
                {
                    switch (m_measurement.Parameters.ResultType.Value)
                    {
                        case PulseResultType.FreqDev:
                        case PulseResultType.PkFreqErr:
                        case PulseResultType.RMSFreqErr:
                        case PulseResultType.PhaseDev:
                        case PulseResultType.PkPhaseErr:
                        case PulseResultType.RMSPhaseErr:
                            result = m_nonPowerVerticalCells.Mode;
                            break;
                        case PulseResultType.Ripple:
                        case PulseResultType.Droop:
                            result = m_rippleDroopVerticalCells.OffsetMode;
                            break;
                        default:
                            result = m_powerVerticalCells.OffsetMode;
                            break;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// base.Initialize runs only once m_measurement is set.
        /// </summary>
        protected override void Initialize()
        {
            if (m_measurement != null)
                base.Initialize();
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            // Reference level and power units are the analysis's own cells, cast with as, so
            // either field is null if the cell is of another type.
            m_referenceLevel = this.AnalysisParameters.RFReferenceLevel as NumericCell;
            m_powerUnits = this.AnalysisParameters.PowerUnits as EnumCell<AnalysisPowerUnits>;

            m_traceCells = new PulseTraceTracesCells(ISDB, "traceParams");
            AddChild(m_traceCells);

            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);

            // The generic trace collection wraps the same traces as m_traceCells.
            m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
            AddChild(m_traceParameters);

            m_horizontalCells = CreatePulseHorizontalCells("horizParams");
            AddChild(m_horizontalCells);

            m_powerVerticalCells = new PulsePowerVerticalCells(ISDB, "vertParams", Analysis.ID);
            AddChild(m_powerVerticalCells);

            // Created with zero ranges in Hz and 12 digits; ChangeVerticalScaling sets the real
            // values for the chosen result type.
            m_nonPowerVerticalCells = new PulseNonPowerVerticalCells(ISDB,
                "freqVertParams",
                0,
                0,
                0,
                0,
                UnitsType.Hz,
                12);

            m_nonPowerVerticalCells.UpdateFunction = new Cell.CellUpdateFunction(this.UpdateNonPowerVerticalCells);
            AddChild(m_nonPowerVerticalCells);

            m_rippleDroopVerticalCells = new PulsePowerVerticalCells(ISDB, "rdVertParams", Analysis.ID);
            // Keeps the ripple/droop dB-per-division scale at 0.01 or above.
            m_rippleDroopVerticalCells.dBperDivCell.SetMinimumDecimal(0.01m);
            AddChild(m_rippleDroopVerticalCells);

            // A non-saved trigger cell: it is marked always changed, depends on itself and runs
            // UpdateVerticalAutoScale as its update function.
            m_verticalAutoScale = new BooleanCell(ISDB, "verticalAutoScale", false, false);
            m_verticalAutoScale.Savable = false;
            m_verticalAutoScale.AlwaysChanged = true;
            m_verticalAutoScale.UpdateFunction = new Cell.CellUpdateFunction(this.UpdateVerticalAutoScale);
            m_verticalAutoScale.MakeDependentOn(m_verticalAutoScale);
            AddChild(m_verticalAutoScale);

            m_showPoints = new BooleanCell(ISDB, "showPoints", true, true);
            m_showPoints.SetDisplayAttributes("Show Points");
            AddChild(m_showPoints);

            // Default and reset value are both SelectedPulse.
            m_fullScaleType = new EnumCell<PulsePulseTraceFullScaleType>(ISDB, "fullScaleType", PulsePulseTraceFullScaleType.SelectedPulse, PulsePulseTraceFullScaleType.SelectedPulse);
            m_fullScaleType.SetDisplayAttributes("Full Scale Type");
            AddChild(m_fullScaleType);
        }

        private PulseHorizontalCells CreatePulseHorizontalCells(string name)
        {
            PulseHorizontalCells horizCells;
            // This cell, not saved, becomes the range cell of the horizontal axis, so
            // PulseHorizontalCells creates no range cell and applies no min/max.
            NumericCell lengthRequestedCell = new NumericCell(ISDB, name + "lengthRequested", 0.00001m, 0.00001m);
            lengthRequestedCell.Savable = false;
            AddChild(lengthRequestedCell);
            // Nine digits for the range means ten for the start cell; units are seconds.
            horizCells = new PulseHorizontalCells(ISDB, name, lengthRequestedCell, UnitsType.s, 9);
            horizCells.SetNumericDisplayAttributes(UnitsType.s, MetricPrefix.p, RoundMode.Significant, 3);
            
            // Links the local length cell to the analysis timing's LengthRequested, tracking
            // units.
            LinkCell link = new LinkCell(ISDB, "Link-" + name,
                lengthRequestedCell, AnalysisParameters.AnalysisTiming.LengthRequested, 
                LinkCell.TrackWhat.Units);
            AddChild(link);
            return horizCells;
        }

        /// <summary>
        /// The non-power group is made dependent on the result type so its update function runs on
        /// type changes. ChangeVerticalScaling is called once here so the scaling matches the type
        /// present at startup.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            m_nonPowerVerticalCells.MakeDependentOn(m_measurement.Parameters.ResultType);
            ChangeVerticalScaling(m_measurement.Parameters.ResultType.Value);
            m_powerVerticalCells.ResultParameters = m_traceParameters.Traces;
            m_nonPowerVerticalCells.ResultParameters = m_traceParameters.Traces;

            AddParameterForSettingsChange(m_measurement.Parameters.ResultType);
            AddParameterForSettingsChange(this.AnalysisParameters.PowerUnits);
            // Pulse number changes are registered through the no-abort variant, unlike the other
            // settings.
            AddParameterForSettingsChangeNoAbort(m_measurement.Parameters.PulseNumber);
            AddParameterForSettingsChangeNoAbort(m_measurement.Parameters.ZeroBasedPulseNumber);
            AddParameterForSettingsChange(FullScaleType);
        }

        /// <summary>
        /// base.ResetToDefaults runs first. Then, in one transaction with constraint resolution
        /// suspended, the horizontal reset-scale flag is set and the measurement parameters'
        /// defaults are made current.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            using (ISDB.BeginImplicitTransaction())
            {
                ISDB.SuspendConstraintResolution = true;
                m_horizontalCells.ResetScaleCell.Value = true;
                m_measurement.Parameters.MakeDefaultCurrent();
            }
        }

        /// <summary>
        /// Converts the double inputs with RSAMath.SafeConvert before handing them to the
        /// horizontal cells.
        /// </summary>
        public void SetHorizontalFullScale(double start, double range, bool setRange)
        {
            m_horizontalCells.SetFullScale(RSAMath.SafeConvert(start), RSAMath.SafeConvert(range), setRange);
        }
        
        public void SetHorizontalFullScale(double start, double range, double origin, bool setRange)
        {
            m_horizontalCells.SetFullScale(RSAMath.SafeConvert(start), RSAMath.SafeConvert(range), RSAMath.SafeConvert(origin), setRange);
        }
        /// <summary>
        /// Reloads vertical scaling only when the result type changed for a Preset reason.
        /// </summary>
        private void UpdateNonPowerVerticalCells(Cell _cell)
        {
            if(ISDB.ParameterChangeReasonIncludes(m_measurement.Parameters.ResultType, ChangeReason.Preset))
            {
                ChangeVerticalScaling(m_measurement.Parameters.ResultType.Value);
            }
        }

        /// <summary>
        /// Stops when no result cells are set, or when they hold results for a type other than the
        /// one now selected, so a window is never fitted to another type's data. It acts only when
        /// the trigger's change reason includes Preset.
        /// </summary>
        private void UpdateVerticalAutoScale(Cell _cell)
        {
            if (m_resultCells == null)
                return;

            if (m_resultCells.TraceResultType.Value != m_measurement.Parameters.ResultType.Value)
                return;

            if (ISDB.CellChangeReasonIncludes(m_verticalAutoScale, ChangeReason.Preset))
            {
                double? maxOffset = null;
                double? maxLength = null;
                // Details for the zero-based pulse number; a null result leaves both outputs null.
                PulseDetails? details = m_resultCells.SinglePulseResultsArray.GetDetails(m_measurement.ZeroBasedPulseNumber);
                // Each case checks the validity flag of the values it uses; an invalid flag, or a
                // type not listed here, leaves the outputs null.
                switch (m_resultCells.TraceResultType.Value)
                {
                    case PulseResultType.Ripple:
                        {
                            if (details != null 
                                && details.Value.RippleValid != PulseValueStatus.Invalid)
                            {
                                ComputeBottomOffsetValues(details.Value.RippleU,
                                    details.Value.RippleL,
                                    out maxOffset,
                                    out maxLength);
                            }
                            break;
                        }
                    case PulseResultType.Droop:
                        {
                            if (details != null 
                                && details.Value.LinesAndIntersectionsValid != PulseValueStatus.Invalid)
                            {
                                // Droop fits the window around YRiseTop and YTopFall, using the
                                // same bottom-anchored layout as Ripple.
                                ComputeBottomOffsetValues(details.Value.YRiseTop,
                                    details.Value.YTopFall,
                                    out maxOffset,
                                    out maxLength);
                            }
                            break;
                        }
                    case PulseResultType.FreqDev:
                        {
                            if (details != null
                                && details.Value.FreqDeviationValid != PulseValueStatus.Invalid)
                            {
                                ComputeMidOffsetValues((double)details.Value.PosFreqDeviation,
                                    (double)details.Value.NegFreqDeviation,
                                    out maxOffset,
                                    out maxLength);
                            }
                            break;
                        }
                    case PulseResultType.PhaseDev:
                        {
                            if (details != null
                                && details.Value.PhaseDeviationValid != PulseValueStatus.Invalid)
                            {
                                ComputeMidOffsetValues((double)details.Value.PosPhaseDeviation,
                                    (double)details.Value.NegPhaseDeviation,
                                    out maxOffset,
                                    out maxLength);
                            }
                            break;
                        }
                    case PulseResultType.PkFreqErr:
                        {
                            if (details != null
                                && details.Value.FreqErrorValid != PulseValueStatus.Invalid)
                            {
                                ComputeMidOffsetValues((double)details.Value.PosFreqError,
                                    (double)details.Value.NegFreqError,
                                    out maxOffset,
                                    out maxLength);
                            }
                            break;
                        }
                    case PulseResultType.RMSFreqErr:
                        {
                            if (details != null
                                && details.Value.FreqErrorValid != PulseValueStatus.Invalid)
                            {
                                // The RMS cases pass the RMS value as a third point, so the window
                                // covers the positive, negative and RMS values.
                                ComputeMidOffsetValues((double)details.Value.PosFreqError,
                                    (double)details.Value.NegFreqError,
                                    (double)details.Value.RMSFreqError,
                                    out maxOffset,
                                    out maxLength);
                            }
                            break;
                        }
                    case PulseResultType.PkPhaseErr:
                        {
                            if (details != null
                                && details.Value.PhaseErrorValid != PulseValueStatus.Invalid)
                            {
                                ComputeMidOffsetValues((double)details.Value.PosPhaseError,
                                    (double)details.Value.NegPhaseError,
                                    out maxOffset,
                                    out maxLength);
                            }
                            break;
                        }
                    case PulseResultType.RMSPhaseErr:
                        {
                            if (details != null
                                && details.Value.PhaseErrorValid != PulseValueStatus.Invalid)
                            {
                                ComputeMidOffsetValues((double)details.Value.PosPhaseError,
                                    (double)details.Value.NegPhaseError,
                                    (double)details.Value.RMSPhaseError,
                                    out maxOffset,
                                    out maxLength);
                            }
                            break;
                        }
                }

                // The scale is set only when a case produced both values, and on the group for the
                // result cells' type, not the selected type.
                if(maxOffset != null && maxLength != null)
                {
                    PulseTraceResultVerticalCells.SetScale(RSAMath.SafeConvert(maxOffset.Value), RSAMath.SafeConvert(maxLength.Value));
                }
            }
        }

        /// <summary>
        /// The window spans ten times the gap between the two values and starts 4.5 gaps below the
        /// lower one, which centres the pair. For y1 -1 and y2 -3: gap 2, length 20, offset -3 - 9
        /// = -12, so -12 to 8 with midpoint -2.
        /// </summary>
        private void ComputeBottomOffsetValues(double y1, double y2, out double? offset, out double? length)
        {
            length = Math.Abs(y2 - y1) * 10;
            offset = Math.Min(y1, y2) - Math.Abs(y2 - y1) * 4.5;
        }

        /// <summary>
        /// Centres the window on the two values' midpoint with 2.5 times their spread. For 100 and
        /// -60: length 160 × 2.5 = 400, offset 20.
        /// </summary>
        private void ComputeMidOffsetValues(double y1, double y2, out double? offset, out double? length)
        {
            length = Math.Abs(y2 - y1) * 2.5;
            offset = (y1 + y2) / 2.0;
        }

        /// <summary>
        /// Sorts the three values in the shared buffer and uses the smallest and largest. For 5,
        /// -3, 8: sorted -3, 5, 8, length 11 × 2.5 = 27.5, offset 2.5.
        /// </summary>
        private void ComputeMidOffsetValues(double y1, double y2, double y3, out double? offset, out double? length)
        {
            m_doubles[0] = y1;
            m_doubles[1] = y2;
            m_doubles[2] = y3;
            
            Array.Sort(m_doubles);

            length = Math.Abs(m_doubles[2] - m_doubles[0]) * 2.5;
            offset = (m_doubles[2] + m_doubles[0]) / 2.0;
        }

        /// <summary>
        /// Group for the result type currently selected on the measurement.
        /// </summary>
        private IVerticalCells PulseTraceVerticalCells
        {
            get { return GetVerticalCells(m_measurement.Parameters.ResultType.Value); }
        }

        /// <summary>
        /// Group for the type the result cells were computed for, falling back to the selected type
        /// before any result cells are set.
        /// </summary>
        private IVerticalCells PulseTraceResultVerticalCells
        {
            get 
            {
                if (m_resultCells == null)
                    return PulseTraceVerticalCells;

                return GetVerticalCells(m_resultCells.TraceResultType.Value); 
            }
        }

        /// <summary>
        /// Frequency and phase types map to the non-power group, Ripple and Droop to the
        /// ripple/droop group, and every other type to the power group.
        /// </summary>
        private IVerticalCells GetVerticalCells(PulseResultType resultType)
        {
            switch(resultType)
            {
                case PulseResultType.PkFreqErr:
                case PulseResultType.PkPhaseErr:
                case PulseResultType.FreqDev:
                case PulseResultType.PhaseDev:
                case PulseResultType.RMSFreqErr:
                case PulseResultType.RMSPhaseErr:
                    return m_nonPowerVerticalCells;
                case PulseResultType.Ripple:
                case PulseResultType.Droop:
                    return m_rippleDroopVerticalCells;
                default:
                    return m_powerVerticalCells;
            }
        }

        /// <summary>
        /// Only frequency and phase types load scaling from the measurement: offset mode, ranges
        /// and display attributes all come from GetVerticalScaling. Other types keep their group's
        /// settings and only copy its offset mode into the field.
        /// </summary>
        private void ChangeVerticalScaling(PulseResultType resultType)
        {
            decimal length;
            decimal minimumLength;
            decimal offset;
            decimal offsetMinimum;
            MetricPrefix prefix;
            UnitsType units;
            RoundMode roundMode;
            int numberOfDigits;          

            switch (resultType)
            {
                case PulseResultType.PkFreqErr:
                case PulseResultType.PkPhaseErr:
                case PulseResultType.FreqDev:
                case PulseResultType.PhaseDev:
                case PulseResultType.RMSFreqErr:
                case PulseResultType.RMSPhaseErr:

                    m_measurement.Parameters.GetVerticalScaling(resultType,
                        out length, out minimumLength, out offset, out offsetMinimum,
                        out prefix, out units, out roundMode, out numberOfDigits,
                        out m_verticalScalingOffsetMode);

                    m_nonPowerVerticalCells.Mode = m_verticalScalingOffsetMode;
                    m_nonPowerVerticalCells.SetRanges(length, minimumLength, offset, offsetMinimum);
                    m_nonPowerVerticalCells.SetNumericDisplayAttributes(units, prefix, roundMode, numberOfDigits);
                    break;
                case PulseResultType.Ripple:
                case PulseResultType.Droop:

                    m_verticalScalingOffsetMode = m_rippleDroopVerticalCells.OffsetMode;
                    break;
                default:

                    m_verticalScalingOffsetMode = m_powerVerticalCells.OffsetMode;
                    break;
            };
        }
    }
}
