using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using System.Xml;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Provides common infrastructure to support the measurements that are external to RSA Server.
    /// </summary>
    public class SpectrumMeasurementsImplementation : MeasurementImplementation, ISpectrumMeasurement
    {
        private const double rbwSpec = 0.1;
        
        private IsdbNotifyHelper m_disposedHelper;
        private IIQData m_iqData;
        private IRFInputDataSettings m_rfDataSettings;
        
        private MeasurementsSharedCells m_cells;
        private IRFInputSourceSignalPath m_spo;
        private SteppedSpectrumMCpp ssDSP;
        
        private CISPRWrapper cisprDSP;
        
        private StepSegment[] segments;
        private int stepIndex;
        
        private int m_tracePoints;
        private bool tweak;

        private SpectrogramMeasurement m_spectrogramMeas;
        private SpectrumAnalyzerMeasurement m_specanMeas;

        private double m_centerFrequency;
        private double m_rbw;
        private double m_rbwMax;
        private bool m_rbwDecreased;
        private bool m_vbwDecreased;
        
        private double m_requestedAcqSpan;
        
        private bool m_oldSignalPathSelectionValid;
        private SignalPathSelection m_oldSignalPathSelection;
        
        private double m_dataCenterFrequency = -1;
        private double m_dataSpan = -1;

        private bool m_vbwEnabled;
        private double m_vbw;
        
        private SpectrumCISPRSequencer m_cisprSequencer;
        private double m_samplingFrequency;
        
        private bool m_cisprMode;
        private bool m_cisprPeakDetectorsOnly;
        
        private bool m_cisprProcessing;

        private bool m_fastFrameInUseError;

        private bool m_acqBwTooLarge_CISPRMode;

        private StatusConditionInformation m_cisprMessageInfo;
        private StatusConditionInformation m_fastFrameInUseInfo;
        private StatusConditionInformation m_setupFailureInfo;
        private StatusConditionInformation m_lengthNotAutoInfo;
        private StatusConditionInformation m_insufficientCISPRPiecesInfo;
        private StatusConditionInformation m_fastFrameInUseByOtherMeasurementInfo;
        
        private static Type[] s_supportedSources = new Type[] { typeof(IRFInputSourceSettings) };

        #region Constructors and Dispose
        
        /// <summary>
        /// Constructor
        /// </summary>
        public SpectrumMeasurementsImplementation(IRSASystem sys)
            : base(sys)
        {
            MakeDisposable(ssDSP = new SteppedSpectrumMCpp());
            MakeDisposable(m_disposedHelper = new IsdbNotifyHelper());
            MakeDisposable(cisprDSP = new CISPRWrapper());

            m_cisprSequencer = new SpectrumCISPRSequencer(
                () => { return this.SegmentsCount; },
                () => { return this.MyAnalysisLength; },
                () => { return this.NumberCISPRPieces; },
                () => { return this.CISPRT2; });
        }

        #endregion

        /// <summary>
        /// Add a facade to this implementation object, and initializes the internal
        /// references to the mode and acquisition measurement facades.
        /// </summary>
        /// <param name="facade">Measurement facade, typically created by the client
        /// side plug-in.</param>
        public override void AddFacade(MeasurementFacade facade)
        {
            AddFacadeOrdered(facade);
            AddMeasurement(facade);
        }

        /// <summary>
        /// Removes a facade to this implementation object.
        /// </summary>
        /// <param name="facade">The facade to be removed.</param>
        public override void RemoveFacade(MeasurementFacade facade)
        {
            base.RemoveFacade(facade);
            RemoveMeasurement(facade);
        }

        /// <summary>
        /// Create the cells associated this plug-in
        /// </summary>
        /// <param name="db">State of the Instrument plug-in database</param>
        /// <param name="collection"></param>
        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            // mark shared cells
            collection.AddChildNotParent(
                MeasurementsFactory.GetSpecanSharedCells(this.Analysis));
        }

        /// <summary>
        /// The only types of sources we support are IRFInputSourceSettings.
        /// </summary>
        public override Type[] SupportedSourcesSettings
        {
            get
            {
                return s_supportedSources;
            }
        }

        /// <summary>
        /// Setup is called whenever the measurements starts or setting changes
        /// occur during runtime.  Tell the source to start acquiring sufficient samples for analysis.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            IRFInputSourceSettings rfSS = GetRFSettings();
            if (rfSS == null)
            {
                // no source, so don't do anything.
                return;
            }

            double requestedSpan;
            double requestedAcqSpan;
            double sampleFrequency;
            double spanLimit;
            WindowType rbwWindowType;
            SpectrumTracePoints traceSelection;
            double rfReferenceLevel;
            
            // Collect all configuration settings in one atomic operation
            using (Sys.ISDB.BeginTransaction())
            {
                m_centerFrequency = m_cells.SpecanParameterCells.CenterFrequency.Value;
                requestedSpan = m_cells.SpecanParameterCells.Span.Value;
                m_rbw = m_cells.SpecanParameterCells.ResolutionBandwidth.Value;
                rfReferenceLevel =
                    SystemParameters.RFReferenceLevel.GetValue(UnitsType.V);
                rbwWindowType = ConvertToWindowType(
                    m_cells.SpecanParameterCells.ResolutionBandwidthWindowType.Value);
                traceSelection =
                    m_cells.SpecanParameterCells.SpectrumMeasurementTracePoints.Value;
                
                m_cisprMode = m_cells.SpecanParameterCells.CISPRMode.Value;
                m_cisprPeakDetectorsOnly =
                    m_cells.SpecanParameterCells.CISPRPeakDetectorOnly.Value;
                m_cisprProcessing = m_cisprMode && !m_cisprPeakDetectorsOnly;
                
                m_vbwEnabled = m_cells.SpecanParameterCells.VideoBandwidthEnable.Value;
                m_vbw = m_cells.SpecanParameterCells.VideoBandwidth.Value;
            }

            // Dither is chosen from the RBW the user asked for, before the RBW is clamped against
            // the span further down.
            rfSS.DitherControl.Value =
                m_rbw > m_cells.SpecanParameterCells.MaxAutoRBW ? DitherControl.On : DitherControl.Off;

            if (Stopped)
            {
                // This branch only runs when stopped and after at least one record has been
                // processed, because m_dataSpan starts at -1. The center frequency and span are
                // replaced with the values the data was actually captured at. The flag is cleared
                // even when no data exists yet.
                if (m_cells.SpecanParameterCells.ResetAcqSettings && m_dataSpan >= 0)
                {
                    // Used for gated analysis.  We don't care what was
                    // provided by the user, all we care about is what the
                    // data was taken at.
                    using (Sys.ISDB.BeginTransaction())
                    {
                        m_cells.SpecanParameterCells.CenterFrequency.Value =
                            m_dataCenterFrequency;
                        m_centerFrequency =
                            m_cells.SpecanParameterCells.CenterFrequency.Value;

                        m_cells.SpecanParameterCells.Span.Value = m_dataSpan;
                        requestedSpan = m_cells.SpecanParameterCells.Span.Value;
                    }
                }
                m_cells.SpecanParameterCells.ResetAcqSettings = false;
            }

            m_spo = GetSignalPathObject(rfSS);
            m_spo.MeasurementBandwidth = m_rbw;
            IRFInputSourceSignalPathHighestSFDRSettings spoSFDR =
                m_spo as IRFInputSourceSignalPathHighestSFDRSettings;
            if (spoSFDR != null)
            {
                spoSFDR.NoiseFloorImprovement = 0; // no noise floor optimization
                spoSFDR.IsSignalModulated = false;
            }
            m_spo.SignalPathAlgorithm = SignalPathAlgorithm.Fast;
            rfSS.SetSignalPathObject(m_spo);

            IInteractiveSignalPath ispo = m_spo as IInteractiveSignalPath;
            if (ispo != null)
            {
                ispo.SettingsChangeFunction =
                    new SettingsChangeHandler(TweakSignalPathSettingsChange);
            }

            // Setting the dither to its opposite value and then back marks the source settings as
            // changed. The same values are then handed to the source again.
            if (tweak)
            {
                // Change for the sake of change
                DitherControl dc = rfSS.DitherControl.Value;
                rfSS.DitherControl.Value =
                    dc == DitherControl.On ? DitherControl.Off : DitherControl.On;
                rfSS.DitherControl.Value = dc;
                tweak = false;
            }
            
            // requestedAcqSpan receives the span the source can actually capture. When it is
            // smaller than the requested span, the measurement steps through several segments.
            rfSS.GetSampleFreqAndSpanLimit(requestedSpan, m_centerFrequency,
                out sampleFrequency, out requestedAcqSpan, out spanLimit);
            
            // The RBW ceiling comes from the hardware acquisition span, not from the span the user
            // asked for. In a stepped sweep the RBW is therefore limited by the width of one step.
            m_rbwMax = m_cells.SpecanParameterCells.MaxRBWToSpanRatio * requestedAcqSpan;

            m_rbwDecreased = false;
            if (m_rbw > m_rbwMax)
            {
                m_rbw = m_rbwMax;
                m_rbwDecreased = true;
            }
            // In CISPR mode a clamped RBW is not just reported as a warning. InternalProcessRecord
            // reports a separate condition and does not process any data while this flag is set.
            m_acqBwTooLarge_CISPRMode = m_rbwDecreased && m_cisprMode;
            
            m_tracePoints = 0;
            switch (traceSelection)
            {
                case SpectrumTracePoints.Points10401:
                    m_tracePoints = 10401;
                    break;
                case SpectrumTracePoints.Points8001:
                    m_tracePoints = 8001;
                    break;
                case SpectrumTracePoints.Points4001:
                    m_tracePoints = 4001;
                    break;
                case SpectrumTracePoints.Points2401:
                    m_tracePoints = 2401;
                    break;
                case SpectrumTracePoints.Points801:
                default:
                    m_tracePoints = 801;
                    break;
            }
            
            // Compute parameterization for the DSP
            bool stepping = requestedSpan > requestedAcqSpan;
            // Stepped acquisitions use at most 80% of the acquisition span, and less when the RBW
            // is wide, so each step keeps a margin of 4.7 RBW at the filter edges. Example: a 40
            // MHz acquisition span with a 1 MHz RBW gives min(32, 35.3), which is 32 MHz per step.
            double fractionOfAcqSpan = Math.Min(requestedAcqSpan*0.8, requestedAcqSpan - 4.7*m_rbw);
            double acquisitionSpan = stepping ? fractionOfAcqSpan : requestedSpan;

            // Each step is kept to just over half the acquisition span, even when the margin above
            // would make it smaller. This limits how many steps a large span needs. The 0.50001
            // factor stops a value that sits exactly at one half from being treated as too small
            // because of rounding.
            double minSpan = requestedAcqSpan * 0.50001; // Allow a "round-off" error
            if (acquisitionSpan < minSpan)
            {
                acquisitionSpan = minSpan;
            }
            
            try
            {
                // The DSP works out the segment plan: center, span and sample count for each step.
                // If it throws, this is reported as a setup failure and segments stays null. Later
                // calls check for null and return early. OutOfMemoryException is always rethrown
                // and never reported as a status condition.
                segments = ssDSP.InitializeEnquiryOnly(m_centerFrequency, requestedSpan, m_rbw,
                                                    rbwWindowType, m_tracePoints, acquisitionSpan,
                                                    sampleFrequency, m_vbwEnabled, m_vbw);
                MeasurementStatusCondition(m_setupFailureInfo, false);
            }
            catch (Exception x)
            {
                if (x is OutOfMemoryException) { throw; }

                segments = null;
                MeasurementStatusCondition(m_setupFailureInfo, true);
                return;
            }
            // A single segment means no stepping. Its span is reset to the requested span, so the
            // source is asked for the user's span and not the value the DSP adjusted.
            if (segments.Length == 1)
            {
                // Below measurement minimum.  Use the original requested value,
                // not the (potentially) over-ridden value.
                segments[0].span = requestedSpan;
            }
            
            // Prepare for running acquisitions
            m_cisprSequencer.Reset();
            // With multiple acquisitions the number needed is unlimited. The sequencer then moves
            // through segments and CISPR pieces over repeated calls to
            // SetupForNextMultiAcquisition.
            bool multiAcq = m_cisprSequencer.MultiAcquisition;
            SetNumberAcquisitionsNeeded(multiAcq ? int.MaxValue : 1);
            
            
            // When stepping, the sampling frequency is queried again for one acquisition-width
            // step. The output that would be the span is written into sampleFrequency, which is
            // then thrown away.
            if (stepping)
            {
                IRFInputSourceSettings master = rfSS;
                master.GetSampleFreqAndSpanLimit(requestedAcqSpan,
                    m_centerFrequency, out m_samplingFrequency, out sampleFrequency, out spanLimit);
            }
            else
            {
                m_samplingFrequency = sampleFrequency;
            }

            int mainAcquisitionLength = m_cisprSequencer.GetAcquisitionLength(m_samplingFrequency);
            // The analysis length is set from the sample count for each acquisition at the current
            // sampling frequency. One extra sample is added.
            SetAnalysisLength((mainAcquisitionLength + 1)/m_samplingFrequency, 0);
            
            // stepIndex starts at -1, so IncrementSegment moves it to segment 0. This must happen
            // before RequestCF and before segments[stepIndex] is read.
            stepIndex = -1;
            IncrementSegment();
            // Update other local references
            rfSS.MultipleAcquisitions.Value = multiAcq;
            RequestCF(rfSS);
            m_requestedAcqSpan = segments[stepIndex].span;
            rfSS.Span.Value = m_requestedAcqSpan;

            bool fastFrameOptFound;
            // If fast frame is already in use, m_fastFrameInUseError is set. InternalProcessRecord
            // then rejects every record until the next Setup.
            m_cisprSequencer.SetupFastFrame(rfSS as IFastFrame, out m_fastFrameInUseError, out fastFrameOptFound);
            MeasurementStatusCondition(m_fastFrameInUseInfo, m_fastFrameInUseError);
            
            // Determine maximum realtime bandwidth and give it to the measurement so that
            // it can be displayed at the top of the measurement settings.
            m_cells.SpecanParameterCells.MaxRealtimeBW = rfSS.MaximumRealtimeSpan;
        }

        /// <inheritdoc />
        protected override ParameterCellsBase ParameterCells
        {
            get { return this.m_cells.SpecanParameterCells; }
        }
        
        #region Properties

        /// <summary>
        /// Gets or sets the Spectrum Analyzer shared cells.
        /// </summary>
        public MeasurementsSharedCells SharedCells
        {
            get { return m_cells; }
            set { m_cells = value; }
        }

        /// <summary>
        /// Gets the current index (step) into the set of acquisition segments
        /// </summary>
        public int StepIndex { get { return this.stepIndex; } }

        /// <summary>
        /// Gets the number of acquisition segments (steps) (as recently setup)
        /// </summary>
        public int SegmentsCount
        {
            get
            {
                if (segments != null) {
                    return segments.Length;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the length of the acquisition frame for the current step
        /// </summary>
        public int FrameLength
        {
            // This reads segments[stepIndex]. It assumes Setup has already moved stepIndex off -1.
            // Reading it between a failed and a successful setup is only safe because segments is
            // null in that case.
            get
            {
                if (segments != null) {
                    return segments[stepIndex].samples;
                } 
                return 0;
            }
        }

        /// <summary>
        /// Gets IQ data (collected during a measurement least)
        /// </summary>
        public IIQData IQData { get { return m_iqData; } }

        /// <summary>
        /// Gets RF data (collected during a measurement least)
        /// </summary>
        public IRFInputDataSettings RFDataSettings
        {
            get { return m_rfDataSettings; }
        }

        /// <summary>
        /// Cached reference to the STFT object needed during enquires.
        /// This object will be connected if measurement is running.
        /// </summary>
        public SteppedSpectrumMCpp SteppedSpectrum
        {
            get { return ssDSP; }
        }

        /// <summary>
        /// Gets the maximum RBW based upon span
        /// (as recently set during a measurement set up)
        /// </summary>
        public double RBWMax
        {
            get { return m_rbwMax; }
        }
        
        /// <summary>
        /// The RBW specified relative to span per IEEE Std 1241-2000
        /// </summary>
        public double RBWSpec
        {
            get { return rbwSpec; }
        }

        /// <summary>
        /// The VBW specified relative to length of the acquisition per IEEE Std 1241-2000
        /// </summary>
        public double VBWLengthSpec
        {
            get { return 0.01; }
        }

        /// <summary>
        /// True if video bandwidth filter is being used.
        /// </summary>
        public bool VBWEnabled
        {
            get { return m_vbwEnabled; }
        }
        
        /// <summary>
        /// Number of points in the trace
        /// </summary>
        public int TracePoints
        {
            get { return m_tracePoints; }
        }
        
        /// <summary>
        /// Gets the CISPR sequencer.
        /// </summary>
        public SpectrumCISPRSequencer CISPRSequencer
        {
            get { return m_cisprSequencer; }
        }
        
        /// <summary>
        /// Gets the CISPR progress message information.
        /// </summary>
        public StatusConditionInformation CISPRProgressMessageInfo
        {
            get { return m_cisprMessageInfo; }
        }

        /// <summary>
        /// Gets the analysis length not automatic info.
        /// </summary>
        public StatusConditionInformation AnalysisLengthNotAutoInfo
        {
            get { return m_lengthNotAutoInfo; }
        }
        
        /// <summary>
        /// Gets the insufficient CISPR pieces Information.
        /// </summary>
        public StatusConditionInformation InsufficientCISPRPiecesInfo
        {
            get { return m_insufficientCISPRPiecesInfo; }
        }

        /// <summary>
        /// Gets the fast frame used by other measurement false condition info.
        /// </summary>
        public StatusConditionInformation FastFrameUsedByOtherMeasurementInfo
        {
            get { return m_fastFrameInUseByOtherMeasurementInfo; }
        }
        #endregion

        #region Public methods
        
        /// <summary>
        /// Returns whether the RBW has increased sufficiently to warrant a diagnostic
        /// message.
        /// </summary>
        /// <param name="rbw">The apparent resolution bandwidth according to the DSP code
        /// or <c>System.Double.NaN</c> to denote a measurement setup failure.</param>
        /// <param name="additionalMessage">If the RBW has been increased, an
        /// additional message that can be appended to the primary status condition
        /// message</param>
        /// <returns>Whether the computed RBW has been increased sufficiently to warrant
        /// a diagnostic message</returns>
        /// <remarks>In most cases, the diagnostic should use
        /// <c>measurement.ResolutionBandwidth</c>
        /// and more specific logic, however this boolean predicate will round-off the
        /// specified RBW to avoid false RBW changed conditions.  However, this rounding
        /// approach may potentially mask out very small RBW changes that are not displayed
        /// to the user.</remarks>
        public bool RBWIncreased(double rbw, ref string additionalMessage)
        {
            bool incD = false;

            // An increase is only reported when the RBW is more than 10% above the DSP's actual
            // RBW. This stops small rounding differences from raising a false condition.
            if (rbw > (ssDSP.ActualRBW * 1.10))
            {
                incD = true;
                string[] txt = m_cells.SpecanParameterCells.ResolutionBandwidth.ToStrings(rbw);
                additionalMessage = txt[0] + txt[1] + UnitsType.Hz.ToString();
            }

            return incD;
        }

        /// <summary>
        /// Returns whether the RBW specified is larger than that computed by the
        /// DSP code.
        /// </summary>
        /// <param name="rbw">Nominal resolution bandwidth</param>
        /// <returns>Whether the RBW computed is larger than that specified</returns>
        /// <remarks>This predicate specifically does not support rounding which
        /// masks the true RBW to round numbers such as 30 Hz, 100 Hz...and beyond.
        /// Instead it will only returns <c>TRUE</c> if the computed RBW is within
        /// 10x of the true value.</remarks>
        public bool RBWAchieved(double rbw)
        {
            // This is true when the two values match after rounding to whole hertz, or when the
            // RBW is below the span-derived ceiling with 10% added.
            return (Math.Round(rbw) == Math.Round(ssDSP.ActualRBW)) ||
                   ((rbw < (m_rbwMax * 1.10)));
        }
        
        #endregion

        #region Overrides
        /// <inheritdoc/>
        public override void Initialize(IAnalysis analysis)
        {
            base.Initialize(analysis);
            
            // Changes to the analysis length or spectrum length mode send everything through
            // OnAnalysisLengthAutoChanged. That handler only acts while CISPR mode is on.
            m_disposedHelper.Add(this.SystemParameters.AnalysisTiming.LengthRequested,
                "AutoChanged", this.OnAnalysisLengthAutoChanged, false);
            m_disposedHelper.Add(this.SystemParameters.AnalysisTiming.SpectrumLengthRequested,
                "AutoChanged", this.OnAnalysisLengthAutoChanged, false);
            m_disposedHelper.Add(this.SystemParameters.AnalysisTiming.SpectrumMode,
                this.OnAnalysisLengthAutoChanged, false);
            m_disposedHelper.Add(m_cells.SpecanParameterCells.CISPRMode,
                this.OnCISPRModeChanged, false);

            // Each status condition is cleared between acquisitions and is not kept across a
            // multi-acquisition run.
            m_cisprMessageInfo = new StatusConditionInformation(1028);
            m_cisprMessageInfo.RetainForMultiAcq = false;
            m_fastFrameInUseInfo = new StatusConditionInformation(1025);
            m_fastFrameInUseInfo.RetainForMultiAcq = false;
            m_setupFailureInfo = new StatusConditionInformation(100);
            m_setupFailureInfo.RetainForMultiAcq = false;
            m_lengthNotAutoInfo = new StatusConditionInformation(1026);
            m_lengthNotAutoInfo.RetainForMultiAcq = false;
            m_insufficientCISPRPiecesInfo = new StatusConditionInformation(1029);
            m_insufficientCISPRPiecesInfo.RetainForMultiAcq = false;
            m_fastFrameInUseByOtherMeasurementInfo = new StatusConditionInformation(1031);
            m_fastFrameInUseByOtherMeasurementInfo.RetainForMultiAcq = false;
        }

        /// <inheritdoc/>
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);

            IFastFrame fastFrameControls = GetFastFrameControl();
            if (fastFrameControls != null)
            {
                m_disposedHelper.Add(fastFrameControls.Available,
                    this.OnFastFrameChanged, false);
            }
        }
        
        /// <inheritdoc/>
        public override void SetupForNextMultiAcquisition()
        {
            if (segments == null)
            {
                return;
            }

            // Segments only move forward when the CISPR sequencer says a new tuning is due.
            // Without that, all CISPR pieces for one segment are captured at the same center
            // frequency.
            if (m_cisprSequencer.IsNewTuning)
            {
                if (segments.Length > 1)
                {
                    IncrementSegment();

                    // The first segment uses the fast signal-path algorithm. Later steps use the
                    // tweak algorithm.
                    m_spo.SignalPathAlgorithm = (stepIndex == 0)
                                                ? SignalPathAlgorithm.Fast
                                                : SignalPathAlgorithm.Tweak;
                    SourceInterfaces si = GetSource(typeof(IRFInputSourceSettings));
                    if (si != null)
                    {
                        IRFInputSourceSettings rfSS = si.Settings as IRFInputSourceSettings;
                        rfSS.Span.Value = segments[stepIndex].span;
                        RequestCF(rfSS);
                    }
                }
            }
        }
        
        /// <inheritdoc/>
        public override void FinishRestore(XmlReader reader, SaveSubset restoreWhat)
        {
            base.FinishRestore(reader, restoreWhat);
            // Make sure measurement settings panel is setup correctly.
            if ((restoreWhat & (SaveSubset.Settings | SaveSubset.SingleSetting)) == 0)
            {
                m_cells.SpecanParameterCells.Touch();
            }
        }

        /// <inheritdoc/>
        public override void EnteringStoppedState()
        {
            base.EnteringStoppedState();
            MeasurementStatusCondition(m_cisprMessageInfo, false);
        }

        #endregion

        #region Private members

        private void AddFacadeOrdered(MeasurementFacade facade)
        {
            lock (m_facades.SyncRoot)
            {
                // Spectrogram facades always go at the front of the list, so they come before the
                // spectrum facades.
                if (facade is SpectrogramMeasurement)
                {
                    m_facades.Insert(0, facade);
                }
                else
                {
                    m_facades.Add(facade);
                }
            }
        }

        /// <summary>
        /// Called by signal path object when it decides to settings need to be
        /// tweaked to improve measurement throughput
        /// </summary>
        private void TweakSignalPathSettingsChange()
        {
            NumericCell span = m_cells.SpecanParameterCells.Span;
            // Tell Measurement base class that it should call SetupForNextAcquisition again
            span.Touch();
            // Tell source that it's settings must be handed in to the source again
            tweak = true;
        }
        
        /// <summary>
        /// Processes the record set which contains three records.  Record 2 contains the
        /// trace data.
        /// </summary>
        /// <param name="dataSourceType">Data source string, unused</param>
        /// <param name="dataSourceIndex">Data source identifier, typically 1</param>
        /// <param name="recordSets">IQ Record sets</param>
        /// <param name="recordInfo">Record information</param>
        /// <param name="singleShot">Whether this record set was taken
        /// as part of a single shot acquisition.</param>
        /// <param name="recordSet"></param>
        /// <param name="lastInRecordSet"></param>
        /// <returns>Result of processing data.  <c>ProcessDataResult.Complete</c>.</returns>
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType,
            int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet,
            out bool lastInRecordSet)
        {
            ProcessDataResult rv = ProcessDataResult.NotProcessed;
            lastInRecordSet = true;
            // Records are dropped when there is no segment plan from a setup, or when fast frame
            // is held by another user.
            if (segments == null || m_fastFrameInUseError)
            {
                return rv;
            }

            m_iqData = GetIQDataFromRecordset(recordSets,
                    recordInfo, recordSet, m_requestedAcqSpan);
            if (m_iqData == null)
            {
                return ProcessDataResult.NotProcessed;
            }
            IRecord iqRecord = (IRecord)m_iqData;
            m_rfDataSettings = iqRecord.GetDataSettingsObject() as IRFInputDataSettings;
            if (m_rfDataSettings == null)
            {
                return rv;
            }
            // The center frequency and span of the captured data are kept, so a later
            // stopped-state Setup can restore them.
            m_dataCenterFrequency = m_rfDataSettings.CenterFrequency;
            m_dataSpan = m_rfDataSettings.Span;

            string additionalMessage = string.Empty;
            if (m_rbwDecreased)
            {
                string[] txt = m_cells.SpecanParameterCells.ResolutionBandwidth.ToStrings(m_rbw);
                additionalMessage = txt[0] + txt[1] + UnitsType.Hz.ToString();
            }

            bool platformReady;
            bool cisprMessage;
            bool singleSegment;
            // This is always called before the status conditions are updated. The sequencer's
            // position moves forward even when the record is then rejected for CISPR mode.
            m_cisprSequencer.NextData(iqRecord, out lastInRecordSet,
                out platformReady, out cisprMessage, out singleSegment);
            // In CISPR mode this warning is replaced by condition 1030, so only one of the two is
            // shown.
            MeasurementStatusCondition(1003, m_rbwDecreased && !m_cisprMode, additionalMessage);
            MeasurementStatusCondition(1030, m_acqBwTooLarge_CISPRMode);
            if (m_acqBwTooLarge_CISPRMode)
            {
                return ProcessDataResult.NotProcessed;
            }
            return ProcessDataResult.Complete;
        }

        private void AddMeasurement(MeasurementFacade facade)
        {
            SpectrogramMeasurement measurement = facade as SpectrogramMeasurement;
            if (measurement != null)
            {
                m_spectrogramMeas = measurement;
            }
            else
            {
                SpectrumAnalyzerMeasurement specanMeas = facade as SpectrumAnalyzerMeasurement;
                if (specanMeas != null)
                {
                    m_specanMeas = specanMeas;
                }
            }
            
            DisableSpectrogramTrace();
        }

        private void RemoveMeasurement(MeasurementFacade facade)
        {
            if (facade == m_spectrogramMeas)
            {
                m_spectrogramMeas = null;
            }
            else if (facade == m_specanMeas)
            {
                m_specanMeas = null;
            }
            
            DisableSpectrogramTrace();
        }

        private void DisableSpectrogramTrace()
        {
            // The spectrogram trace is only enabled while both a spectrogram and a spectrum
            // measurement are attached.
            m_cells.SpecanParameterCells.DisableSpectrogramTrace.Value =
                (m_spectrogramMeas == null || m_specanMeas == null);
        }
        
        [SuppressMessage("Microsoft.Reliability",
            "CA2000:Dispose objects before losing scope",
            Justification=
            "The returned object is referenced by m_irs, which is used to track setting changes.  " +
            "It does not need to be explicitly disposed."),
        ]
        private IRFInputSourceSignalPath GetSignalPathObject(IRFInputSourceSettings rfSS)
        {
            // Create signal path object
            IRFInputSourceSignalPath rv = m_spo;
            SignalPathSelection sps = m_cells.SpecanParameterCells.SignalPath.Value;
            // A new signal path object is only created when the selection changes, or on the first
            // call. Otherwise the existing m_spo is reused, so it keeps its own state.
            if (!m_oldSignalPathSelectionValid || sps != m_oldSignalPathSelection)
            {
                switch (sps)
                {
                    case SignalPathSelection.MaximizeDynamicRange:
                        rv = rfSS.CreateSignalPathObject(SignalPathType.Highest_SFDR_and_NF);
                        break;
                    case SignalPathSelection.MinimizeNoise:
                        rv = rfSS.CreateSignalPathObject(SignalPathType.Highest_NF);
                        break;
                    case SignalPathSelection.MinimizeSweep:
                        rv = rfSS.CreateSignalPathObject(SignalPathType.Fastest);
                        break;
                    case SignalPathSelection.Auto:
                    default:
                        rv = rfSS.CreateSignalPathObject(SignalPathType.Highest_SFDR);
                        break;
                }
            }
            m_oldSignalPathSelection = sps;
            m_oldSignalPathSelectionValid = true;
            return rv;
        }
        
        private void IncrementSegment()
        {
            stepIndex = NextSegmentIndex;
        }
        
        /// <summary>
        /// Setup the center frequency, next center frequency, marker sample offset,
        /// and measurement bandwidth (a.k.a., RBW) settings for an RF data source.
        /// </summary>
        /// <param name="rfSS">RF source whose properties are to be set</param>
        private void RequestCF(IRFInputSourceSettings rfSS)
        {
            rfSS.CenterFrequency.Value = segments[stepIndex].center;
            // Set next center frequency hint
            if (IsSegmentValid(NextSegmentIndex))
            {
                double nextCenterFrequency = segments[NextSegmentIndex].center;
                rfSS.NextCenterFrequencyHint.Value = nextCenterFrequency;
            }
        }
        
        /// <summary>
        /// Gets the index to the next segment that will be active after a call to
        /// IncrementSegment (accounting for wrap-around).
        /// </summary>
        /// <remarks>
        /// This method does not call IsSegmentValid, so the client should do so before
        /// using the returned value.</remarks>
        private int NextSegmentIndex
        {
            get
            {
                int rv = stepIndex;
                rv++;
                // The index wraps to 0 after the last segment, so stepping loops over the span
                // continuously.
                if (rv >= segments.Length)
                {
                    rv = 0;
                }
                return rv;
            }
        }
        
        /// <summary>
        /// Gets whether the center frequency of the specified segment is within
        /// the range specified by the source.
        /// </summary>
        /// <param name="segment">Segment to be tested</param>
        /// <returns>Whether center frequency of the segment is within the source's range</returns>
        internal bool IsSegmentValid(StepSegment segment)
        {
            SourceInterfaces si = GetSource(typeof(IRFInputSourceSettings));
            if (si == null)
            {
                return false;
            }
            IRFInputSourceSettings rfSS = si.Settings as IRFInputSourceSettings;
            if (rfSS == null)
            {
                return false;
            }
            
            double lo;
            double hi;
            ((IReadOnlyNumericSetting)rfSS.CenterFrequency).GetRange(out lo, out hi);
            return (segment.center >=lo && segment.center <= hi);
        }

        internal bool IsSegmentValid(int segmentIndex)
        {
            // The field is copied to a local so the null and length checks and the indexing all
            // use the same array, even if Setup replaces it.
            StepSegment[] tmp = segments;
            if (tmp == null || segmentIndex >= tmp.Length)
            {
                return false;
            }
            return IsSegmentValid(tmp[segmentIndex]);
        }

        /// <summary>
        /// Computes the maximum time length necessary to save every satisifed anaylsis segment.
        /// </summary>
        private double MyAnalysisLength
        {
            get
            {
                int maxLength = 0;
                // Segments with a span of zero or less are skipped. The length in seconds is the
                // largest sample count divided by the sampling frequency. For example, 50000
                // samples at 50 MHz gives 1 ms.
                foreach (StepSegment step in segments)
                {
                    if (step.span > 0 && maxLength < step.samples)
                    {
                        maxLength = step.samples;
                    }
                }
                return ((double)maxLength) / m_samplingFrequency;
            }
        }
        
        private IFastFrame GetFastFrameControl()
        {
            return GetRFSettings() as IFastFrame;
        }

        private int NumberCISPRPieces
        {
            get
            {
                int rboxTrans = 1;
                // Only CISPR processing without peak detectors, and only with an RBW that was not
                // clamped, uses more than one piece. In all other cases one piece is used, with T2
                // = 0.
                if (m_cisprProcessing && !m_acqBwTooLarge_CISPRMode)
                {
                    double inc;
                    cisprDSP.GetAcqParameters(m_centerFrequency, m_rbw, out inc, out rboxTrans);
                }
                return rboxTrans;
            }
        }
        
        private double CISPRT2
        {
            get
            {
                double t2 = 0.0;
                if (m_cisprProcessing && !m_acqBwTooLarge_CISPRMode)
                {
                    int rboxTrans;
                    cisprDSP.GetAcqParameters(m_centerFrequency, m_rbw, out t2, out rboxTrans);
                }
                return t2;
            }
        }

        private WindowType ConvertToWindowType(RBW_WindowType rbwType)
        {
            switch (rbwType)
            {
                case RBW_WindowType.BlackmanHarris_4B:
                    return WindowType.BlackmanHarris;
                case RBW_WindowType.CISPR:
                    return WindowType.CISPR;
                case RBW_WindowType.Flattop:
                    return WindowType.FlatTop;
                case RBW_WindowType.Hanning:
                    return WindowType.Hanning;
                case RBW_WindowType.Kaiser:
                    return WindowType.Kaiser;
                case RBW_WindowType.MIL6dB:
                    return WindowType.MIL6dB;
                case RBW_WindowType.Uniform:
                    return WindowType.Rectangular;
            }
            // Any window type not listed falls back to Blackman-Harris.
            return WindowType.BlackmanHarris;
        }

        #region Event handlers
        
        private void OnFastFrameChanged(object sender, EventArgs e)
        {
            // This only acts on the primary measurement while fast frame is in use.
            if (this.Primary && m_cisprSequencer.UsingFastFrame)
            {
                // If the availability of Fast Frame changes, fire a settings changed event to
                // ensure the correct setting is used.
                this.ParameterCells.FireSettingsChangedEvent(true);
            }
        }

        private void OnAnalysisLengthAutoChanged(object sender, EventArgs e)
        {
            if (m_cisprMode)
            {
                // Do not allow the analysis length, captured length mode,
                // or spectrum length mode to be changed while in CISPR mode.
                // Have to perform a settings changed at this point simply
                // to make sure the native code gets called with the right
                // values. Native code is dependent on length auto and
                // spectrum length auto.
                this.ParameterCells.FireSettingsChangedEvent(true);
            }
        }

        private void OnCISPRModeChanged(object sender, EventArgs e)
        {
            // Fire a settings changed event to account for the call to MultiAcquisition
            // in SetupFastFrame.
            this.ParameterCells.FireSettingsChangedEvent(true);

            // Have to fire the OnAnalysisLengthAutoChanged event handler
            // in the case that CISPR goes back to non-CISPR mode.
            this.OnAnalysisLengthAutoChanged(sender, e);
        }
        
        #endregion

        #endregion
    }
}
