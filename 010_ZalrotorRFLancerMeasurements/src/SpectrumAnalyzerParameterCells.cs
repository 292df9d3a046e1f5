/*
 * Groups the spectrum display's own parameter cells (vertical scale, frequency scale, graph,
 * traces, log-frequency flag, frequency-control choice and marker noise mode) under one composite
 * cell. It exposes them through ISpectrumAnalyzerParameters, along with acquisition cells held by
 * an externally supplied MeasurementsSharedCells. The shared cells must be stored before
 * initialization, because CreateChildren passes them into several child cells and
 * CreateDependencies wires the children to each other and to analysis timing. Update reacts to
 * changes in power units, frequency auto scale, recalled spectrum length, trace configuration and
 * log frequency, then defers to the base class.
 */
using System;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SpectrumAnalyzerParameterCells : ParameterCellsBase, ISpectrumAnalyzerParameters, IDefaultable
    {

        #region Local Variables
        /// <summary>
        /// Vertical scale cells. They supply reference level, units, scale limits and dB per
        /// division, and they get result waveforms through ResultCells and trace parameters in
        /// CreateDependencies.
        /// </summary>
        private PowerVerticalCells m_vertCells;
        private SpectrumAnalyzerTracesCells m_traceCells;
        private GraphCells m_graphCells;
        /// <summary>
        /// Built over m_traceCells.Traces, so it can only be created after the trace cells exist.
        /// </summary>
        private TraceParametersCollection m_traceParameters;
        /// <summary>
        /// Supplied by the constructor and not created here. Its SpecanParameterCells is hung under
        /// a "SharedCells" composite with AddChildNotParent, and the frequency, RBW, VBW,
        /// signal-path and CISPR members of the interface all forward to it.
        /// </summary>
        private MeasurementsSharedCells m_sharedCells;
        private FrequencyScaleCells m_freqScaleCells;
        /// <summary>
        /// Starts as CenterSpan. Update switches it to StartStop whenever log frequency display is
        /// turned on.
        /// </summary>
        private EnumCell<FrequencyControlsType> m_frequencyControls;
        private BooleanCell m_logFrequency;
        private BooleanCell m_markerNoiseMode;
        /// <summary>
        /// Written through the SourceSettings setter, which also decides whether the trace cells
        /// report fast-frame support.
        /// </summary>
        private IRFInputSourceSettings m_irfss;
        #endregion

        /// <summary>
        /// The field is set before Initialize is called because the override skips base
        /// initialization while m_sharedCells is null. If the base constructor calls the virtual
        /// Initialize, that earlier call does nothing, and this explicit call does the work.
        /// </summary>
        internal SpectrumAnalyzerParameterCells(InstrumentStateDatabase db,
                                                       string name,
                                                       IAnalysis analysis,
                                                       MeasurementsSharedCells sharedCells)
            : base(db, name, analysis)
        {
            m_sharedCells = sharedCells;
            Initialize();
        }

        #region ISpectrumAnalyzerParameters Members

        /// <summary>
        /// The explicit interface members return the live cell objects, so a caller that changes a
        /// value through them changes the child cell itself.
        /// </summary>
        INumericParameter ISpectrumAnalyzerParameters.ReferenceLevel { get { return m_vertCells.ReferenceLevelCell; } }
        IEnumParameter<AnalysisPowerUnits> ISpectrumAnalyzerParameters.PowerUnits { get { return m_vertCells.AnalysisPowerUnitsCell; } }
        IBooleanParameter ISpectrumAnalyzerParameters.VerticalAutoScale { get { return m_vertCells.AutoScaleCell; } }
        IBooleanParameter ISpectrumAnalyzerParameters.VerticalResetScale { get { return m_vertCells.ResetScaleCell; } }
        INumericParameter ISpectrumAnalyzerParameters.TopOfGraph { get { return m_vertCells.TopOfGraphCell; } }
        INumericParameter ISpectrumAnalyzerParameters.BottomOfGraph { get { return m_vertCells.BottomOfGraphCell; } }
        INumericParameter ISpectrumAnalyzerParameters.dBPerDiv { get { return m_vertCells.dBperDivCell; } }
        INumericParameter ISpectrumAnalyzerParameters.VertScale { get { return m_vertCells.ScaleCell; } }
        IAxisWindow       ISpectrumAnalyzerParameters.VerticalAxisWindow { get { return m_vertCells.VerticalAxisWindow; } }

        /// <summary>
        /// Frequency range, span, step size, bandwidth, signal path, CISPR and spectrogram members
        /// read from the shared cells rather than from this object's children.
        /// </summary>
        INumericParameter ISpectrumAnalyzerParameters.StartFrequency { get { return m_sharedCells.SpecanParameterCells.StartFrequency; } }
        INumericParameter ISpectrumAnalyzerParameters.StopFrequency { get { return m_sharedCells.SpecanParameterCells.StopFrequency; } }
        INumericParameter ISpectrumAnalyzerParameters.CenterFrequency { get { return m_sharedCells.SpecanParameterCells.CenterFrequency; } }
        INumericParameterEx ISpectrumAnalyzerParameters.Span { get { return m_sharedCells.SpecanParameterCells.Span; } }
        /// <summary>
        /// Offset, scale and displayed start/stop belong to the local frequency scale cells, which
        /// compute over the shared center frequency and span.
        /// </summary>
        INumericParameter ISpectrumAnalyzerParameters.FrequencyOffset { get { return m_freqScaleCells.OffsetCell; } }
        INumericParameterEx ISpectrumAnalyzerParameters.FrequencyScale { get { return m_freqScaleCells.ScaleCell; } }
        INumericParameter ISpectrumAnalyzerParameters.FrequencyDisplayStart { get { return m_freqScaleCells.FrequencyDisplayStart; } }
        INumericParameter ISpectrumAnalyzerParameters.FrequencyDisplayStop { get { return m_freqScaleCells.FrequencyDisplayStop; } }
        IBooleanParameter ISpectrumAnalyzerParameters.FrequencyAutoScale { get { return m_freqScaleCells.AutoScaleCell; } }
        IBooleanParameter ISpectrumAnalyzerParameters.FrequencyResetScale { get { return m_freqScaleCells.ResetScaleCell; } }
        IBooleanParameter ISpectrumAnalyzerParameters.FrequencyZoomed { get { return m_freqScaleCells.Zoomed; } }
        IEnumParameter<FrequencyControlsType> ISpectrumAnalyzerParameters.FrequencyAxisControlsSelection { get { return m_frequencyControls; } }
        IBooleanParameter ISpectrumAnalyzerParameters.LogFrequencyDisplay { get { return m_logFrequency; } }

        IAxisWindow ISpectrumAnalyzerParameters.LinFrequencyDisplayAxisWindow { get { return m_freqScaleCells.HorizontalAxisWindow; } }
        IAxisWindow ISpectrumAnalyzerParameters.LogFrequencyDisplayAxisWindow { get { return m_freqScaleCells.LogFrequencyAxisWindow; } }
        IAxisWindow ISpectrumAnalyzerParameters.FrequencyControlAxisWindow { get { return m_sharedCells.SpecanParameterCells.FrequencyControlAxisWindow; } }

        IBooleanParameter ISpectrumAnalyzerParameters.SetMaxSpan { get { return m_sharedCells.SpecanParameterCells.SetMaxSpan; } }
        INumericParameter ISpectrumAnalyzerParameters.StepSize { get { return m_sharedCells.SpecanParameterCells.StepSize; } }

        INumericParameterEx ISpectrumAnalyzerParameters.ResolutionBandwidth { get { return m_sharedCells.SpecanParameterCells.ResolutionBandwidth; } }
        IEnumParameter<RBW_WindowType> ISpectrumAnalyzerParameters.ResolutionBandwidthWindowType { get { return m_sharedCells.SpecanParameterCells.ResolutionBandwidthWindowType; } }
        INumericParameter ISpectrumAnalyzerParameters.SpanToRBWRatio { get { return m_sharedCells.SpecanParameterCells.SpanToRBWRatio; } }
        IBooleanParameter ISpectrumAnalyzerParameters.ResolutionBandwidthMode { get { return m_sharedCells.SpecanParameterCells.ResolutionBandwidthMode; } }

        IEnumParameter<SignalPathSelection> ISpectrumAnalyzerParameters.SignalPath { get { return m_sharedCells.SpecanParameterCells.SignalPath; } }
        IBooleanParameter ISpectrumAnalyzerParameters.CISPRMode { get { return m_sharedCells.SpecanParameterCells.CISPRMode; } }
        IBooleanParameter ISpectrumAnalyzerParameters.CISPRPeakOnly { get { return m_sharedCells.SpecanParameterCells.CISPRPeakDetectorOnly; } }
        IBooleanParameter ISpectrumAnalyzerParameters.MarkerNoiseMode { get { return m_markerNoiseMode; } }

        IBooleanParameter ISpectrumAnalyzerParameters.DisableSpectrogramTrace { get { return m_sharedCells.SpecanParameterCells.DisableSpectrogramTrace; } }
        IStringParameter ISpectrumAnalyzerParameters.SelectedSpectrogramTraceInformation { get { return m_sharedCells.SpecanParameterCells.SelectedSpectrogramTraceInformation; } }

        ISpectrumAnalyzerTraces ISpectrumAnalyzerParameters.Traces { get { return m_traceCells; } }
        IGraphParameters ISpectrumAnalyzerParameters.Graph { get { return m_graphCells; } }
        ITraceParametersCollection ISpectrumAnalyzerParameters.GenericTraces { get { return m_traceParameters; } }

        IBooleanParameter ISpectrumAnalyzerParameters.VideoBandwidthEnable { get { return m_sharedCells.SpecanParameterCells.VideoBandwidthEnable; } }
        INumericParameter ISpectrumAnalyzerParameters.VideoBandwidth { get { return m_sharedCells.SpecanParameterCells.VideoBandwidth; } }

        IRFInputSourceSettings ISpectrumAnalyzerParameters.SourceSettings
        {
            get { return m_irfss; }
            // FastFrameSupported is true only when the new source implements IFastFrame; assigning
            // null sets it to false.
            set
            {
                m_irfss = value;
                m_traceCells.FastFrameSupported = value is IFastFrame;
            }
        }

        #endregion

        /// <summary>
        /// Write-only. It packs the five result traces, in order Trace1 to Trace5, into a new array
        /// for the vertical cells, so it needs CreateChildren to have run first.
        /// </summary>
        public SpectrumAnalyzerResultCells ResultCells
        {
            set
            {
                m_vertCells.Results = new IWaveformResult[5]
                {
                    value.Trace1,
                    value.Trace2,
                    value.Trace3,
                    value.Trace4,
                    value.Trace5
                };
            }
        }

        protected override void Initialize()
        {
            if (m_sharedCells != null)
            {
                base.Initialize();
            }
        }

        /// <summary>
        /// Order matters. m_logFrequency must exist before the frequency scale cells that take it,
        /// m_traceCells before m_traceParameters, and SetMathTraceValidity runs last because it
        /// writes to trace 4.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            m_logFrequency = new BooleanCell(ISDB, "logFrequency", false, false);
            AddChild(m_logFrequency);

            m_graphCells = new GraphCells(ISDB);
            AddChild(m_graphCells);

            m_vertCells = new PowerVerticalCells(ISDB, Analysis.ID);
            AddChild(m_vertCells);

            // The frequency scale works from the shared center frequency and span and switches
            // behavior with the log frequency flag created above.
            m_freqScaleCells = new FrequencyScaleCells(ISDB, "spectrumFreqScaling",
                                                            m_sharedCells.SpecanParameterCells.CenterFrequency,
                                                            m_sharedCells.SpecanParameterCells.Span,
                                                            m_logFrequency);
            AddChild(m_freqScaleCells);

            // This wrapper is excluded from save subsets and from defaulting, and it holds the
            // shared specan cells without becoming their parent.
            CompositeCell sharedCells = new CompositeCell(ISDB, "SharedCells");
            sharedCells.SaveSubsetMembership = SaveSubset.None;
            sharedCells.Defaultable = false;
            AddChild(sharedCells);
            sharedCells.AddChildNotParent(m_sharedCells.SpecanParameterCells);

            m_frequencyControls = new EnumCell<FrequencyControlsType>(ISDB, "frequencyControls", FrequencyControlsType.CenterSpan, FrequencyControlsType.CenterSpan);
            AddChild(m_frequencyControls);

            m_markerNoiseMode = new BooleanCell(ISDB, "mkrNoise", false, false);
            m_markerNoiseMode.SetDisplayAttributes("dBc/Hz");
            AddChild(m_markerNoiseMode);

            m_traceCells = new SpectrumAnalyzerTracesCells(ISDB, "spectrumTraceParams", this, m_sharedCells);
            AddChild(m_traceCells);

            m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
            AddChild(m_traceParameters);

            SetMathTraceValidity();
        }

        /// <summary>
        /// The cells passed to MakeDependentOn here are the ones Update inspects for change
        /// reasons. AddParameterForSettingsChange registers the parameters whose changes count as
        /// settings changes.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Vertical cells get the generic trace parameters built in CreateChildren.
            m_vertCells.ResultParameters = m_traceParameters.Traces;
            MakeDependentOn(m_freqScaleCells.AutoScaleCell);
            MakeDependentOn(AnalysisParameters.PowerUnits);

            MakeDependentOn(m_traceCells);
            // Registers trace settings. Processing and detection are listed for traces 1–3, enable
            // for traces 1–4, and both operands for trace 4.
            AddParameterForSettingsChange(m_traceCells.NumberTracePoints);
            AddParameterForSettingsChange(m_traceCells.Trace1.MultiTraceProcessing);
            AddParameterForSettingsChange(m_traceCells.Trace2.MultiTraceProcessing);
            AddParameterForSettingsChange(m_traceCells.Trace3.MultiTraceProcessing);
            AddParameterForSettingsChange(m_traceCells.Trace1.Detection);
            AddParameterForSettingsChange(m_traceCells.Trace2.Detection);
            AddParameterForSettingsChange(m_traceCells.Trace3.Detection);
            AddParameterForSettingsChange(m_traceCells.Trace1.Enable);
            AddParameterForSettingsChange(m_traceCells.Trace2.Enable);
            AddParameterForSettingsChange(m_traceCells.Trace3.Enable);
            AddParameterForSettingsChange(m_traceCells.Trace4.Enable);
            AddParameterForSettingsChange(m_traceCells.Trace4.LeftOperand);
            AddParameterForSettingsChange(m_traceCells.Trace4.RightOperand);
            AddParameterForSettingsChange(m_markerNoiseMode);

            AddParameterForSettingsChange(AnalysisParameters.AnalysisTiming.SpectrumOffset);
			AddParameterForSettingsChange(AnalysisParameters.AnalysisTiming.SpectrumMode);

            // The requested spectrum length is always a dependency, but it counts as a settings
            // change only when it is not automatic.
            MakeDependentOn(AnalysisParameters.AnalysisTiming.SpectrumLengthRequested);
            SetSpectrumLengthDependency(AnalysisParameters.AnalysisTiming.SpectrumLengthRequested);

            MakeDependentOn(m_logFrequency);
        }

        /// <summary>
        /// Example: with param.Auto true the parameter is removed from the settings-change list,
        /// and with a fixed length it is added. Update calls this again after a state recall, when
        /// the mode may have flipped.
        /// </summary>
        private void SetSpectrumLengthDependency(INumericParameter param)
        {
            if (param.Auto)
            {
                RemoveParameterForSettingsChange(param);
            }
            else
            {
                AddParameterForSettingsChange(param);
            }
        }

        /// <summary>
        /// Forwards only to the shared specan cells and does not call the base implementation.
        /// </summary>
        public override void SetPrimaryMeasurement(bool primary)
        {
            m_sharedCells.SpecanParameterCells.SetPrimaryMeasurement(primary);
        }

        public override string SaveTraceFileExtension
        {
            get
            {
                return GetSaveRecallFileExtension(true);
            }
        }

        public override string RecallTraceFileExtension
        {
            get
            {
                return GetSaveRecallFileExtension(false);
            }
        }

        /// <summary>
        /// Runs the base reset first. Then, inside one implicit transaction with constraint
        /// resolution suspended and defaulting flagged, it forces frequency auto scale on and
        /// resets the shared cells. Their Defaultable flag is restored afterward to the value it
        /// had before the reset.
        /// </summary>
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            using (ITransaction trans = ISDB.BeginImplicitTransaction())
            {
                ISDB.SuspendConstraintResolution = true;
                ISDB.Defaulting = true;
                m_freqScaleCells.AutoScaleCell.Value = true;
                bool freqLinked = m_sharedCells.Defaultable;
                m_sharedCells.ResetToDefaults();
                m_sharedCells.Defaultable = freqLinked;
            }
        }

        /// <summary>
        /// After base disposal, reports to the shared cells that this measurement no longer uses
        /// CISPR detectors, passing false and no detector list.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            m_sharedCells.SpecanParameterCells.CISPRDetectorUsage(SpectrumAnalyzerMeasurement.MeasId, false, null);
        }

        /// <summary>
        /// Each block reacts to one kind of change in the cells made dependencies in
        /// CreateDependencies. The base Update runs at the end, after these adjustments.
        /// </summary>
        public override void Update()
        {
            // A change in power units can change whether the math trace is allowed.
            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.PowerUnits, ChangeReason.SETTING))
            {
                SetMathTraceValidity();
            }

            if (ISDB.ParameterChangeReasonIncludes(m_freqScaleCells.AutoScaleCell, ChangeReason.SETTING))
            {
                // force acquisition settings to change so the new auto scale calculation will
                //  be used.
                m_sharedCells.SpecanParameterCells.ResetAcqSettings = true;
            }

            // if you switch from fixed <--> automatic, then the length dependency has to be changed
			if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.AnalysisTiming.SpectrumLengthRequested, ChangeReason.STATE_RECALLED))
            {
                SetSpectrumLengthDependency(AnalysisParameters.AnalysisTiming.SpectrumLengthRequested);
            }

            // If the trace configuration changes, check to see if any of the traces are using detector function CISPR.
            if (ISDB.CellChangeReasonIncludes(m_traceCells, ChangeReason.DEPENDENCY))
            {
                // Passes true together with the trace cells' current CISPR detector usage, keyed
                // by this measurement's ID.
                m_sharedCells.SpecanParameterCells.CISPRDetectorUsage(SpectrumAnalyzerMeasurement.MeasId, true, m_traceCells.CISPRDetectorsInUse);
            }

            // When log frequency display is enabled, switch the frequency controls to start/stop.
            if (ISDB.CellChangeReasonIncludes(m_logFrequency, ChangeReason.SETTING))
            {
                // Only turning log frequency on changes the controls. Turning it off leaves the
                // current selection as it is.
                bool logFreqEnabled = m_logFrequency.Value;
                if (logFreqEnabled)
                {
                    m_frequencyControls.Value = FrequencyControlsType.StartStop;
                }
            }

            base.Update();
        }

        /// <summary>
        /// Trace 4 is marked valid exactly when PowerUnitsFormatHelper.LogScale returns true for
        /// the current analysis power units.
        /// </summary>
        private void SetMathTraceValidity()
        {
            AnalysisPowerUnits powerUnits = AnalysisParameters.PowerUnits.Value;
            bool linearUnits = PowerUnitsFormatHelper.LogScale(powerUnits);
            m_traceCells.Trace4.Valid.Value = linearUnits;
        }

        /// <summary>
        /// An active trace 5 takes precedence. Saving then uses the plain trace extension and
        /// recall gets null. Otherwise an active trace 4 selects the math extension in both
        /// directions. Example: trace 4 active and trace 5 inactive gives MathTraceFileExtension
        /// for both save and recall.
        /// </summary>
        private string GetSaveRecallFileExtension(bool save)
        {
            if (m_traceCells.Trace5.Active.Value)
            {
                return save ? SpectrumAnalyzerTracesCells.TraceFileExtension : null;
            }
            else if (m_traceCells.Trace4.Active.Value)
            {
                return SpectrumAnalyzerTracesCells.MathTraceFileExtension;
            }
            else
            {
                return SpectrumAnalyzerTracesCells.TraceFileExtension;
            }
        }
    }
}
