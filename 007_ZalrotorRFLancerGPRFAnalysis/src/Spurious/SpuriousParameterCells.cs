/*
 * Holds the settings of a spurious-emission measurement as cells in the instrument state database.
 * The settings cover range selection, carrier and power reference, RBW and detector, trace,
 * frequency and vertical scale, and a set of measurement ranges lettered A onward. CreateChildren
 * builds and configures every cell, then CreateDependencies wires which cells react to which. Each
 * update function runs when its inputs change. It keeps derived values consistent, such as the RBW
 * minimum and auto value, the integration-bandwidth maximum, the single-range choice and the
 * frequency window. The shared fields m_center and m_range drive the frequency scale, and
 * DoFreqAutoScale, Update and the spur-number logic all rewrite them.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious 
{
    /// <summary>
    /// Implements both the measurement-parameter and scale-parameter interfaces, so Scale can hand
    /// back this same object.
    /// </summary>
    public class SpuriousParameterCells : ParameterCellsBase, ISpuriousParameters, ISpuriousScaleParameters
    {
        private const double defaultRangeSpan = 24000000;

        private SpuriousResultCells m_resultCells;
        private EnumCell<FrequencyRangeSelection> m_whichRanges;
        private EnumCell<SpursSelection> m_whichSpurs;
        private EnumCell<PowerReferenceSelection> m_whichReference;
        private NumericCell m_referencePower;
        private NumericCell m_carrierF;
        private NumericCell m_integrationBw;
        private NumericCell m_rbw;
        private EnumCell<DetectorType> m_detector;
        private NumericCell m_threshold;
        private NumericCell m_carrierWidth;
        private EnumCell<SignalPathSelection> m_signalPath;
        private GraphCells m_graph;
        private TraceParametersCollection m_traces;
        private SpuriousTraceParameters m_traceParams;
        private NumericCell m_center;
        private NumericCell m_range;
        private FrequencyScaleCells m_freqCells;
        private TriggerCell m_freqAutoScale;
        private TriggerCell m_reset;
        private PowerVerticalCells m_vertScale;
        private EnumCell<TracePoints> m_numTracePoints;
        private EnumCell<LimitsAppearance> m_showLimits;
        private SpuriousMeasurementRangesCell m_ranges;
        private NumericCell m_spurNumber;
        private StringCell m_selectedSingleRange;
        private StringCell m_rangeSelectedForEditing;
        private BooleanCell m_logFrequency;

        /// <summary>
        /// Is true only while SelectSingleRange is writing its choice. UpdateSelectedSingleRange
        /// checks it so that it does not replace that choice with the spur-based or first-range
        /// default.
        /// </summary>
        private bool m_selectSingleRangeCalled = false;
        /// <summary>
        /// Supplies each range's letter by index in CreateRanges. Only the first 20 are used,
        /// because CreateRanges(20) is the sole call.
        /// </summary>
        private static String[] s_rangeNames = {"A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S",
                                            "T", "U", "V", "W", "X", "Y", "Z"};
        /// <summary>
        /// Caches the last span passed to SetupCarrierChannelWidthRange. Starting at -1 makes the
        /// first real span differ, so the channel-width range is applied on that first call.
        /// </summary>
        private double m_maxRealtimeSpan = -1;

        public SpuriousParameterCells(InstrumentStateDatabase db, String name, IAnalysis analysis)
            : base(db, name, analysis)
        {
        }

        #region ISpuriousParameters Members

        /// <summary>
        /// Besides storing the results, this points the vertical scale at the result waveform, so
        /// vertical autoscaling works from the measured trace. CreateChildren must have run first,
        /// because m_vertScale is created there.
        /// </summary>
        public SpuriousResultCells ResultCells
        {
            set
            {
                m_resultCells = value;
                m_vertScale.Results = new IWaveformResult[] { m_resultCells.Waveform };
            }
        }

        public double MaxRealtimeSpan
        {
            // Only forwards to SetupCarrierChannelWidthRange, which reapplies the channel-width
            // range only when the span differs from the cached one.
            set { SetupCarrierChannelWidthRange(value); }
        }

        public IRFInputSourceSettings SourceSettings
        {
            set
            {
                // Fast-frame support is decided solely by whether the source settings object
                // implements IFastFrame.
                m_ranges.FastFrameSupported = value is IFastFrame;
            }
        }

        public IEnumParameter<FrequencyRangeSelection> WhichRanges
        {
            get { return m_whichRanges; }
        }

        /// <summary>
        /// Picks the enabled range that contains the frequency, or otherwise the enabled range
        /// whose midpoint is nearest. It then switches the range selection to Single.
        /// </summary>
        public void SelectSingleRange(double frequency)
        {
            // Groups the cell writes below in one implicit transaction, and the finally block
            // disposes it even if an exception is thrown.
            ITransaction implicitTransaction = ISDB.BeginImplicitTransaction();
            try
            {
                m_selectSingleRangeCalled = true;
                double closestDist = double.MaxValue;
                String closestRange = null;
                for (int i = 0; i < m_ranges.Count; i++)
                {
                    ISpuriousMeasurementRange range = m_ranges[i];
                    // Null or disabled ranges are skipped entirely, so they can be neither the
                    // containing range nor the nearest range.
                    if (range != null && range.Enabled.Value)
                    {
                        double startFreq = range.StartFrequency.Value;
                        double stopFreq = range.StopFrequency.Value;

                        // A containing range ends the search at once, even if an earlier range had
                        // a nearer midpoint. For example, with 1–2 GHz and 3–5 GHz ranges and a
                        // frequency of 4.9 GHz, the second range wins by containment.
                        if ( ( frequency >= startFreq ) && ( frequency <= stopFreq ) )
                        {
                            closestRange = range.RangeName;
                            break;
                        }

                        // If no range contains the frequency, distance is measured to each range's
                        // midpoint. For 2.4 GHz against A (1–2 GHz, midpoint 1.5) and B (3–5 GHz,
                        // midpoint 4), the distances are 0.9 and 1.6 GHz, so A is chosen.
                        double rangeFreq = (startFreq + stopFreq) / 2;
                        double dist = Math.Abs(rangeFreq - frequency);
                        if (dist < closestDist)
                        {
                            closestRange = range.RangeName;
                            closestDist = dist;
                        }
                    }
                }

                // If no range is enabled, closestRange is still null and that null is written as
                // the selected range.
                m_selectedSingleRange.Value = closestRange;
                // Written after the range name, while the flag is still set, so that the selection
                // switch does not trigger the default single-range choice.
                m_whichRanges.Value = FrequencyRangeSelection.Single;
                m_selectSingleRangeCalled = false;
            }
            finally
            {
                if (implicitTransaction != null)
                    implicitTransaction.Dispose();
            }
        }

        public IEnumParameter<SpursSelection> IncludeSpurs
        {
            get { return m_whichSpurs; }
        }

        public IEnumParameter<PowerReferenceSelection> PowerReference
        {
            get { return m_whichReference; }
        }

        public INumericParameter ReferencePowerLevel
        {
            get { return m_referencePower; }
        }

        public INumericParameter CarrierFrequency
        {
            get { return m_carrierF; }
        }

        public INumericParameter CarrierIntegrationBandwidth
        {
            get { return m_integrationBw; }
        }

        public INumericParameter CarrierResolutionBandwidth
        {
            get { return m_rbw; }
        }

        public IEnumParameter<DetectorType> CarrierDetector
        {
            get { return m_detector; }
        }

        public INumericParameter CarrierThreshold
        {
            get { return m_threshold; }
        }

        public INumericParameter CarrierChannelWidth
        {
            get { return m_carrierWidth; }
        }

        public IEnumParameter<SignalPathSelection> SignalPath
        {
            get { return m_signalPath; }
        }

        public IGraphParameters Graph
        {
            get { return m_graph; }
        }

        public ITraceParametersCollection Traces
        {
            get { return m_traces; }
        }

        public ISpuriousTraceParameters TraceParameters
        {
            get { return m_traceParams; }
        }

        public ISpuriousScaleParameters Scale
        {
            get { return this; }
        }

        public IEnumParameter<TracePoints> NumberTracePoints
        {
            get { return m_numTracePoints; }
        }

        public IEnumParameter<LimitsAppearance> ShowLimits
        {
            get { return m_showLimits; }
        }

        public ISpuriousMeasurementRangeCollection Ranges
        {
            get { return m_ranges; }
        }

        public INumericParameter SpurNumber
        {
            get { return m_spurNumber; }
        }

        public IStringParameter SelectedSingleRange
        {
            get { return m_selectedSingleRange; }
        }

        public IBooleanParameter Reset
        {
            get { return m_reset; }
        }

        public IStringParameter RangeSelectedForEditing
        {
            get { return m_rangeSelectedForEditing; }
        }

        public IBooleanParameter LogFrequencyDisplay
        {
            get { return m_logFrequency; }
        }
        #endregion

        #region ISpuriousScaleParameters Members

        public INumericParameter FrequencyStart
        {
            get { return m_freqCells.FrequencyDisplayStart; }
        }

        public INumericParameter FrequencyStop
        {
            get { return m_freqCells.FrequencyDisplayStop; }
        }

        public IBooleanParameter FrequencyAutoScale
        {
            get { return m_freqCells.ResetScaleCell; }
        }

        public IAxisWindow LinFrequencyDisplayAxisWindow
        {
            get { return m_freqCells.HorizontalAxisWindow; }
        }

        public IAxisWindow LogFrequencyDisplayAxisWindow
        {
            get { return m_freqCells.LogFrequencyAxisWindow; }
        }

        public IBooleanParameter VerticalAutoScale
        {
            get { return m_vertScale.AutoScaleCell; }
        }

        public IBooleanParameter VerticalResetScale
        {
            get { return m_vertScale.ResetScaleCell; }
        }

        public INumericParameter TopOfGraph
        {
            get { return m_vertScale.TopOfGraphCell; }
        }

        public INumericParameter BottomOfGraph
        {
            get { return m_vertScale.BottomOfGraphCell; }
        }

        public INumericParameter dBPerDiv
        {
            get { return m_vertScale.dBperDivCell; }
        }

        public INumericParameter VerticalScale
        {
            get { return m_vertScale.ScaleCell; }
        }

        public IAxisWindow VerticalAxisWindow
        {
            get { return m_vertScale.VerticalAxisWindow; }
        }

        #endregion

        public override void CreateChildren()
        {
            base.CreateChildren();
            // Default values of the analysis measurement bandwidth and frequency seed the carrier
            // defaults below, rather than their current values.
            Decimal measurementBandwidth = AnalysisParameters.MeasurementBandwidth.DefaultValueDecimal;
            Decimal measurementFrequency = AnalysisParameters.MeasurementFrequency.DefaultValueDecimal;

            m_whichRanges = new EnumCell<FrequencyRangeSelection>(ISDB, "whichRanges",
                FrequencyRangeSelection.Multi, FrequencyRangeSelection.Multi);
            AddChild(m_whichRanges);

            m_whichSpurs = new EnumCell<SpursSelection>(ISDB, "whichSpurs",
                SpursSelection.OverLimitOnly, SpursSelection.OverLimitOnly);
            m_whichSpurs.SetDisplayAttributes("List Spurs");
            m_whichSpurs.SaveSubsetMembership |= SaveSubset.User;
            AddChild(m_whichSpurs);

            m_whichReference = new EnumCell<PowerReferenceSelection>(ISDB, "whichRef",
                PowerReferenceSelection.None, PowerReferenceSelection.None);
            m_whichReference.SetDisplayAttributes("Power Reference");
            m_whichReference.SaveSubsetMembership |= SaveSubset.User;
            AddChild(m_whichReference);

            // Reference power defaults to -10 in the analysis power units and is bounded by the RF
            // reference-level range. Remote increments step by 10 and user increments by 1.
            m_referencePower = new PowerNumericCell(ISDB, "powerRef", (decimal)-10.0, (decimal)-10.0, AnalysisParameters.PowerUnits);
            m_referencePower.SetDisplayAttributes("Ref Power Level");
            m_referencePower.InitRange(AnalysisParameters.RFReferenceLevel.MinimumDecimal, 
                AnalysisParameters.RFReferenceLevel.MaximumDecimal);
            m_referencePower.InitFixedIncrementPolicy(IncrementPolicySet.Remote, 10);
            m_referencePower.InitFixedIncrementPolicy(IncrementPolicySet.User, 1);
            m_referencePower.SaveSubsetMembership |= SaveSubset.User;
            AddChild(m_referencePower);

            // Places the default carrier below the measurement frequency by the part of the
            // bandwidth not covered by the default span ratio. For example, a 40 MHz remainder at
            // 1 GHz gives 960 MHz.
            decimal carrierF = measurementFrequency - measurementBandwidth * (1 - SpuriousMeasurementRange.DefaultSpanRatio);
            m_carrierF = new NumericCell(ISDB, "carrierF", carrierF, carrierF);
            m_carrierF.SetDisplayAttributes(new DisplayAttributes("Carrier Freq", UnitsType.Hz,
                MetricPrefix.None, RoundMode.Decimal, 6));
            m_carrierF.InitIncrementPolicy(IncrementPolicySet.Remote, IncrPolicy.Spot);
            m_carrierF.InitProportionalIncrementPolicy(IncrementPolicySet.User, (decimal).1);
            m_carrierF.SaveSubsetMembership |= SaveSubset.User;
            AddChild(m_carrierF);
            // Links the carrier-frequency cell to the analysis measurement-frequency cell,
            // tracking its Max.
            LinkCell carFreqRangeLink = new LinkCell(ISDB, "carrierFreqRangeLink", m_carrierF, 
                AnalysisParameters.MeasurementFrequency, LinkCell.TrackWhat.Max);
            AddChild(carFreqRangeLink);

            // Channel width defaults to a quarter of the bandwidth remainder, and integration
            // bandwidth to a quarter of that. A 40 MHz remainder gives a 10 MHz channel width and
            // 2.5 MHz integration bandwidth.
            decimal intBw = measurementBandwidth * (1 - SpuriousMeasurementRange.DefaultSpanRatio) / 4;
            decimal carWidth = intBw / 4;

            m_integrationBw = new NumericCell(ISDB, "intBw", carWidth, carWidth);
            m_integrationBw.SetDisplayAttributes(new DisplayAttributes("Integ BW", UnitsType.Hz,
                MetricPrefix.None, RoundMode.Decimal, 0));
            m_integrationBw.InitRange(AnalysisParameters.MeasurementBandwidth.MinimumDecimal,
                AnalysisParameters.MeasurementBandwidth.MaximumDecimal);
            m_integrationBw.InitIncrementPolicy(IncrementPolicySet.Remote, IncrPolicy.Spot);
            m_integrationBw.InitProportionalIncrementPolicy(IncrementPolicySet.User, (decimal).1);
            m_integrationBw.SaveSubsetMembership |= SaveSubset.User;
            // UpdateCarrierIntegrationBandwidth keeps this cell's maximum equal to the channel
            // width whenever the width changes.
            m_integrationBw.UpdateFunction = UpdateCarrierIntegrationBandwidth;
            AddChild(m_integrationBw);

            // RBW starts at 400 kHz with auto on and is allowed from 1 Hz to 5 MHz.
            // UpdateCarrierResolutionBandwidth later raises the minimum and sets the auto value
            // from the channel width.
            m_rbw = new NumericCell(ISDB, "rbw", 400000, 400000);
            m_rbw.UpdateFunction = UpdateCarrierResolutionBandwidth;
            m_rbw.SetDisplayAttributes(new DisplayAttributes("Res BW", UnitsType.Hz,
                MetricPrefix.None, RoundMode.Decimal, 0));
            m_rbw.InitializeAuto(true, true);
            m_rbw.InitRange(1, 5000000);
            m_rbw.InitIncrementPolicy(IncrementPolicySet.Remote, IncrPolicy.Sequence);
            m_rbw.InitProportionalIncrementPolicy(IncrementPolicySet.User, (decimal).1);
            m_rbw.SaveSubsetMembership |= SaveSubset.User;
            AddChild(m_rbw);

            m_detector = new EnumCell<DetectorType>(ISDB, "det", DetectorType.RMS, DetectorType.RMS);
            // Limits carrier detection to Average and RMS, even though the cell's type is the
            // wider DetectorType.
            m_detector.Range = new DetectorType[] {DetectorType.Average, DetectorType.RMS};
            m_detector.SetDisplayAttributes("Carrier Detection");
            m_detector.SaveSubsetMembership |= SaveSubset.User;
            AddChild(m_detector);

            m_threshold = new PowerNumericCell(ISDB, "thresh", (decimal)-10.0, (decimal)-10.0, AnalysisParameters.PowerUnits);
            m_threshold.SetDisplayAttributes("Carrier Threshold");
            m_threshold.InitRange(AnalysisParameters.RFReferenceLevel.MinimumDecimal,
                AnalysisParameters.RFReferenceLevel.MaximumDecimal);
            m_threshold.InitFixedIncrementPolicy(IncrementPolicySet.Remote, 10);
            m_threshold.InitFixedIncrementPolicy(IncrementPolicySet.User, 1);
            m_threshold.SaveSubsetMembership |= SaveSubset.User;
            AddChild(m_threshold);

            m_carrierWidth = new NumericCell(ISDB, "carWidth", intBw, intBw);
            m_carrierWidth.SetDisplayAttributes(DisplayAttributes.GetDefault("Channel Width", UnitsType.Hz));
            m_carrierWidth.InitIncrementPolicy(IncrementPolicySet.Remote, IncrPolicy.Spot);
            m_carrierWidth.InitProportionalIncrementPolicy(IncrementPolicySet.User, (decimal).1);
            m_carrierWidth.SaveSubsetMembership |= SaveSubset.User;
            AddChild(m_carrierWidth);

            m_signalPath = new EnumCell<SignalPathSelection>(ISDB, "signalPath",
                SignalPathSelection.Auto, SignalPathSelection.Auto);
            m_signalPath.SetDisplayAttributes("RF/IF Optimization");
            m_signalPath.SaveSubsetMembership |= SaveSubset.User;
            AddChild(m_signalPath);

            // The literal "none" is the default that UpdateSelectedSingleRange restores when the
            // selection leaves Single.
            m_selectedSingleRange = new StringCell(ISDB, "singleRange", "none", "none");
            m_selectedSingleRange.SetDisplayAttributes("Selected Single Range");
            m_selectedSingleRange.SaveSubsetMembership |= SaveSubset.User;
            m_selectedSingleRange.UpdateFunction = UpdateSelectedSingleRange;
            AddChild(m_selectedSingleRange);

            // Builds 20 ranges, of which only the first (A) starts enabled.
            SpuriousMeasurementRange[] ranges = CreateRanges(20);
            m_ranges = new SpuriousMeasurementRangesCell(ISDB, "ranges",
                "spurious", AnalysisParameters, this, ranges);
            m_ranges.SetDisplayAttributes("Ranges");
            m_ranges.SaveSubsetMembership |= SaveSubset.User;
            AddChild(m_ranges);

            m_graph = new GraphCells(ISDB);
            AddChild(m_graph);

            m_traceParams = new SpuriousTraceParameters(ISDB, "traceParms", "Trace");
            m_traceParams.UpdateFunction = UpdateTraceParameters;
            AddChild(m_traceParams);

            m_traces = new TraceParametersCollection(ISDB, new TraceCells[] { m_traceParams });
            AddChild(m_traces);

            // Center and range are the shared pair that FrequencyScaleCells reads. They are marked
            // non-defaultable, so ResetToDefaults recomputes them through DoFreqAutoScale.
            m_center = new NumericCell(ISDB, "center", 0, 0);
            m_center.InitRange(AnalysisParameters.MeasurementFrequency.MinimumDecimal,
                AnalysisParameters.MeasurementFrequency.MaximumDecimal);
            m_center.Defaultable = false;
            AddChild(m_center);

            m_range = new NumericCell( ISDB, "range", 0, 0 );
            // The span may run from the minimum measurement bandwidth up to the maximum
            // measurement frequency.
            m_range.InitRange( AnalysisParameters.MeasurementBandwidth.MinimumDecimal,
                AnalysisParameters.MeasurementFrequency.MaximumDecimal );
            m_range.Defaultable = false;
            AddChild( m_range );

            m_freqCells = new FrequencyScaleCells(ISDB, "spurious", m_center, m_range);
            AddChild(m_freqCells);

            m_freqAutoScale = new TriggerCell(ISDB, "fAutoScale");
            m_freqAutoScale.UpdateFunction = UpdateFrequencyAutoScale;
            m_freqAutoScale.MakeDependentOn(m_freqAutoScale);
            AddChild(m_freqAutoScale);

            m_vertScale = new PowerVerticalCells(ISDB, Analysis.ID);
            AddChild(m_vertScale);

            m_numTracePoints = new EnumCell<TracePoints>(ISDB, "numPoints",
                TracePoints.Points801, TracePoints.Points801);
            AddChild(m_numTracePoints);

            m_showLimits = new EnumCell<LimitsAppearance>(ISDB, "showLim", LimitsAppearance.Line, LimitsAppearance.Line);
            AddChild(m_showLimits);

            // The spur number starts pinned to the range 1–1 and is not saved with the state.
            m_spurNumber = new NumericCell(ISDB, "spurNum", 1, 1);
            m_spurNumber.InitRange(1, 1);
            m_spurNumber.Savable = false;
            m_spurNumber.InitFixedIncrementPolicy(IncrementPolicySet.Remote, 10);
            m_spurNumber.InitFixedIncrementPolicy(IncrementPolicySet.User, 1);
            AddChild(m_spurNumber);

            m_reset = new TriggerCell(ISDB, "reset");
            m_reset.Savable = false;

            m_rangeSelectedForEditing = new StringCell(ISDB, "editRange", "A", "A");
            m_rangeSelectedForEditing.UpdateFunction = UpdateRangeSelectedForEditing;
            AddChild(m_rangeSelectedForEditing);

            m_logFrequency = new BooleanCell(ISDB, "logFrequency", false, false);
            AddChild(m_logFrequency);

            // Cross-link carrier cells to the ranges
            m_ranges.SetCarrierCells(m_carrierF, m_carrierWidth, m_whichReference, m_threshold,
                m_integrationBw, m_rbw, m_detector, m_referencePower);
        }

        /// <summary>
        /// Sets which cells re-run their update functions when other cells change. CreateChildren
        /// must run first, because every cell referenced here is created there.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();
            m_vertScale.ResultParameters = new ITraceParameters[] { m_traceParams};
            // The class's own Update runs on spur-number changes, and further down on
            // log-frequency changes, which are the two cases its Update checks.
            MakeDependentOn(m_spurNumber);
            // RBW depends on channel width so that UpdateCarrierResolutionBandwidth can reset the
            // RBW minimum and its auto value.
            m_rbw.MakeDependentOn(m_carrierWidth);
            m_rbw.MakeDependentOn(m_rbw);

            // Both the selected single range and the range selected for editing react to the range
            // selection. Their update functions act only when the selection changes.
            m_selectedSingleRange.MakeDependentOn(m_whichRanges);
            // Frequency autoscale reacts to edits of the ranges and to the range selection,
            // besides its own trigger.
            m_freqAutoScale.MakeDependentOn(m_ranges);
            m_freqAutoScale.MakeDependentOn(m_whichRanges);
            m_traceParams.MakeDependentOn(m_reset);
            m_integrationBw.MakeDependentOn(m_carrierWidth);
            m_rangeSelectedForEditing.MakeDependentOn(m_whichRanges);

            // Registers the cells that count as measurement settings. Display-only cells such as
            // show-limits, log frequency and spur number are not registered here.
            AddParameterForSettingsChange(m_whichRanges);
            AddParameterForSettingsChange(m_whichReference);
            AddParameterForSettingsChange(m_referencePower);
            AddParameterForSettingsChange(m_carrierF);
            AddParameterForSettingsChange(m_integrationBw);
            AddParameterForSettingsChange(m_signalPath);
            AddParameterForSettingsChange(m_rbw);
            AddParameterForSettingsChange(m_detector);
            AddParameterForSettingsChange(m_threshold);
            AddParameterForSettingsChange(m_carrierWidth);
            AddParameterForSettingsChange(m_ranges);
            AddParameterForSettingsChange(m_numTracePoints);
            AddParameterForSettingsChange(m_reset);
            AddParameterForSettingsChange(m_traceParams.MultiTraceProcessing);
            AddParameterForSettingsChange(m_traceParams.NumberOfProcessedTraces);
            
            MakeDependentOn(m_logFrequency);
        }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            // Runs after the base reset so that the non-defaultable center and range are rebuilt
            // from the reset ranges.
            DoFreqAutoScale();
        }

        public override void Update()
        {
            base.Update();
            if (ISDB.CellChangeReasonIncludes(m_spurNumber, ChangeReason.Changed)&& m_resultCells != null)
            {
                // Looks up the spur by the current spur number. If it lies outside the displayed
                // start–stop window, only the center moves onto it and the span is kept.
                ISpurious spur = m_resultCells.SpurCollection[(int)m_spurNumber.ValueDecimal];
                if( spur != null && !WithinScale( spur.Frequency.Value, m_freqCells.FrequencyDisplayStart.Value, m_freqCells.FrequencyDisplayStop.Value ) )
                {
                    m_center.Value = spur.Frequency.Value;
                }
            }
            if( ISDB.CellChangeReasonIncludes( m_logFrequency, ChangeReason.Changed ) )
            {
                bool newLogState = m_logFrequency.Value;

                // Switching to a log axis raises the start minimum to 1000 Hz. The start is read
                // only after that change, and center and span are rebuilt from start and stop.
                // Start 2000 and stop 1e9 give a center of 500,001,000 and a span of 999,998,000.
                if( newLogState )
                {
                    double stopFreq = this.FrequencyStop.Value;
                    this.FrequencyStart.Minimum = 1000;
                    double startFreq = this.FrequencyStart.Value;

                    m_center.Value = ( startFreq + stopFreq ) / 2;
                    m_range.Value = stopFreq - startFreq;
                }
                else
                {
                    // Leaving log display restores the start minimum to -100 MHz.
                    this.FrequencyStart.Minimum = -100000000;
                }
            }
        }

        void UpdateFrequencyAutoScale(Cell _cell)
        {
            ChangeReason rangeCellChanges = ChangeReason.Differs | ChangeReason.Value;
            // An explicit autoscale trigger first forces Multi range selection, then rescales to
            // cover all ranges.
            if (ISDB.CellChangeReasonIncludes(m_freqAutoScale, ChangeReason.Changed))
            {
                m_whichRanges.Value = FrequencyRangeSelection.Multi;
                DoFreqAutoScale();
            }

            // Range edits (Differs or Value) and selection changes also rescale. In one pass where
            // both this and the trigger fire, DoFreqAutoScale runs twice.
            if (ISDB.CellChangeReasonIncludes(m_ranges, rangeCellChanges) ||
                ISDB.CellChangeReasonIncludes(m_whichRanges, ChangeReason.Changed))
            {
                DoFreqAutoScale();
            }
        }

        void UpdateCarrierResolutionBandwidth(Cell _cell)
        {
            // Runs on a channel-width change or when RBW enters auto. RBW's minimum rises with the
            // width: 1 Hz up to 1 MHz, 10 Hz up to 10 MHz, and 100 Hz above that.
            if (ISDB.CellChangeReasonIncludes( m_carrierWidth, ChangeReason.Changed ) ||
                ISDB.CellChangeReasonIncludes( m_rbw, ChangeReason.Auto ) )
            {
                double chWidth = m_carrierWidth.Value;
                if( chWidth <= 1000000 )
                    m_rbw.SetMinimum( 1 );
                else if( chWidth <= 10000000 )
                    m_rbw.SetMinimum( 10 );
                else
                    m_rbw.SetMinimum( 100 );

                // In auto, RBW is one hundredth of the channel width. A 10 MHz width gives 100
                // kHz, and a 500 kHz width gives 5 kHz.
                if( m_rbw.Auto )
                {
                    m_rbw.InternalSetValue( m_carrierWidth.ValueDecimal / 100 );
                }
            }
        }

        void UpdateSelectedSingleRange(Cell _cell)
        {
            // Does nothing until results have been attached, because the Single choice below needs
            // the spur collection.
            if ( m_resultCells == null )
                return;

            // Ignores selection changes made by SelectSingleRange, which has already chosen the
            // range itself.
            if( ISDB.CellChangeReasonIncludes( m_whichRanges, ChangeReason.Changed ) && !m_selectSingleRangeCalled )
            {
                if( m_whichRanges.Value == FrequencyRangeSelection.Single )
                {
                    // Prefers the range of the current spur. With no such spur it falls back to
                    // the first range's name, and with no ranges it leaves the value unchanged.
                    int spurNumber = (int)m_spurNumber.ValueDecimal;
                    ISpurious spur = m_resultCells.SpurCollection[spurNumber];
                    if( spur != null )
                    {
                        m_selectedSingleRange.Value = spur.Range;
                    }
                    else if( m_ranges.Count > 0 )
                    {
                        m_selectedSingleRange.Value = m_ranges[0].RangeName;
                    }
                } 
                else
                {
                    // Any selection other than Single restores the default value of the selected
                    // single range.
                    m_selectedSingleRange.MakeDefaultCurrent();
                }
            }
        }

        private void UpdateTraceParameters(Cell _cell)
        {
            // A reset trigger is passed on as a processing reset of the trace parameters.
            if (ISDB.CellChangeReasonIncludes(m_reset, ChangeReason.Changed))
            {
                m_traceParams.ResetProcessing.Value = true;
            }
        }

        private void UpdateCarrierIntegrationBandwidth(Cell _cell)
        {
            if (ISDB.CellChangeReasonIncludes(m_carrierWidth, ChangeReason.Changed))
            {
                // Keeps integration bandwidth capped at the current channel width.
                m_integrationBw.Maximum = m_carrierWidth.Value;
            }
        }

        private void UpdateRangeSelectedForEditing( Cell _cell )
        {
            if( ISDB.CellChangeReasonIncludes( m_whichRanges, ChangeReason.Changed ) )
            {
                // On entering Single, the range offered for editing follows the current selected
                // single range.
                if( m_whichRanges.Value == FrequencyRangeSelection.Single )
                {
                    m_rangeSelectedForEditing.Value = m_selectedSingleRange.Value;
                }
            }
        }

        private SpuriousMeasurementRange[] CreateRanges(int numRanges)
        {
            SpuriousMeasurementRange[] ranges = new SpuriousMeasurementRange[numRanges];
            for (int i = 0; i < ranges.Length; i++)
            {
                // Only index 0 starts enabled. Each range receives its index, the total count and
                // its letter from s_rangeNames.
                bool enabled = (i == 0) ? true : false;
                ranges[i] = new SpuriousMeasurementRange(ISDB, "range" + i, i, ranges.Length,
                    AnalysisParameters, s_rangeNames[i], enabled);
            }
            return ranges;
        }

        private void DoFreqAutoScale()
        {
            Decimal startFreq, stopFreq;
            bool valid;

            // Asks the ranges for the overall start and stop. If they report not valid, center and
            // range keep their current values.
            m_ranges.GetOverallFrequencies( out startFreq, out stopFreq, out valid );
            
            if( valid )
            {
                // Start 10 MHz and stop 3 GHz give a center of 1.505 GHz and a span of 2.99 GHz.
                m_center.ValueDecimal = (stopFreq + startFreq) / 2;  
                m_range.ValueDecimal = stopFreq - startFreq;
            }
        }

        private bool WithinScale(double spurFreq, double scaleStart, double scaleStop)
        {
            // Both ends are inclusive, so a spur exactly on the start or stop counts as visible
            // and does not recenter.
            return spurFreq >= scaleStart && spurFreq <=scaleStop;
        }

        private void SetupCarrierChannelWidthRange(double span)
        {
            // The comparison against the cached span skips re-setting the range when the same span
            // is passed again. The upper limit becomes the realtime span, and the lower limit is
            // the minimum measurement bandwidth.
            if (span != m_maxRealtimeSpan)
            {
                m_maxRealtimeSpan = span;
                m_carrierWidth.SetRange(AnalysisParameters.MeasurementBandwidth.Minimum, m_maxRealtimeSpan);
            }
        }

    }
}
