/*
 * Turns acquired IQ records into up to three detected spectrum traces and a math trace, stepping
 * through one or more CISPR datasets per result. Setup copies the trace parameters into the trace
 * objects and decides which traces must be computed. ProcessResults then pulls the analysis
 * window, feeds frame-sized IQ chunks to the stepped-spectrum DSP, and accumulates per-trace
 * detector output across CISPR datasets. When the sequencer reports a finished set, the spectra
 * are finalized, posted to the result cells, and status conditions are raised. Initialize must run
 * before CreateCells and ResetTraces, because both dereference m_measImpl, and CreateCells must
 * run before Setup, because it fills the trace array.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Xml.XPath;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Trace = Zalrotor.RF.RSA.Shared.Trace;
using CISPRPieceDetectorType = Zalrotor.RF.Lancer.DSPLWrapper.DetectorType;


// PRQA S 0303 EOF #0303 -> PRQA S 0311 NamespaceContainsOtherStuff
namespace Zalrotor.RF.Lancer.Measurements
{
	internal class SpectrumAnalyzerMeasurement : MeasurementFacade,
        ISpectrumAnalyzerMeasurement,
        ISpectrumMeasurement
	{
        /// <summary>
        /// Sizes traces, computeTrace and m_spectrums; slots are indexed by
        /// (int)TraceSelection.Trace1 to Trace3, while the math trace (Trace4) is kept separately.
        /// </summary>
        private const int numTraces = 3;
        private SpectrumMeasurementsImplementation m_measImpl;
		private SteppedSpectrumMCpp ssDSP;
		/// <summary>
		/// Entries stay null until CreateTraces fills them, so ResetTraces, Setup and SetParameters
		/// would throw if they ran before CreateCells.
		/// </summary>
		private IImplicitFrequencySpectrumTrace[] traces = new SpectrumTrace[numTraces];
		private SpectrumMathTrace mathTrace = new SpectrumMathTrace();
		private TraceSelection mathTraceLeftOperand;
		private TraceSelection mathTraceRightOperand;
        /// <summary>
        /// Set in Setup: a slot is true when its trace is enabled or when it is an operand of an
        /// enabled math trace. For example, with Trace1 disabled and the math trace using Trace1 as
        /// its left operand, slot 0 is still true.
        /// </summary>
        private bool[] computeTrace = new bool[numTraces];
        private bool computeMathTrace;
        
        private IRSASystem m_system;
		private SpectrumAnalyzerCells m_cells;

		/// <summary>
		/// Per-trace scratch buffers, reused on every call: the DSP accumulates partial detector
		/// output into them for each chunk and dataset, then writes the finalized spectrum into the
		/// same buffer.
		/// </summary>
		private FloatArray[] m_spectrums;
        /// <summary>
        /// Reused IQ buffer that iqSource.GetData fills for each chunk; its Count is passed to
        /// ssDSP.Initialize.
        /// </summary>
        private IQArray m_iqSamples;

        /// <summary>
        /// Interval stamped on every posted result; it is reset to InvalidTimeSpan whenever the
        /// sequencer spans several acquisitions.
        /// </summary>
        AcquisitionTimeSpan m_acqTimespan = AcquisitionTimeSpan.InvalidTimeSpan;

        /// <summary>
        /// Holds the RangeChanged subscriptions made in AddSource and is disposed in Dispose.
        /// </summary>
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        /// <summary>
        /// Splits the analysis length into frame-length chunks; each chunk it yields becomes one
        /// DSP view.
        /// </summary>
        private LongAcquisitionProcessing m_chunkProcessor = new LongAcquisitionProcessing();

        private SpectrumCISPRSequencer m_cisprSequencer;

        /// <summary>
        /// Computed in Setup; while it is true, ProcessResults skips all processing and returns
        /// NotAvailable.
        /// </summary>
        private bool m_analysisLengthAutoError;

        private static string s_measurementId = "specan";

		private static string s_displayName;

        private static MeasurementViewInformation s_info;

        /// <summary>
        /// The DSP object is registered with MakeDisposable, so its lifetime follows the
        /// measurement; one spectrum buffer is allocated per trace.
        /// </summary>
        public SpectrumAnalyzerMeasurement(IRSASystem system)
            : base(system)
		{
            m_system = system;

            MakeDisposable(ssDSP = new SteppedSpectrumMCpp());

			m_spectrums = new FloatArray[numTraces];
			for (int t = 0; t < numTraces; t++) 
				m_spectrums[t] = new FloatArray();
		}

        /// <summary>
        /// Runs once per type and builds the shared view information from the fixed measurement id,
        /// the display name and an embedded icon.
        /// </summary>
        static SpectrumAnalyzerMeasurement()
        {
            s_displayName = "Spectrum";
            Icon icon = MeasurementBase.GetIcon(typeof(SpectrumView),
                "Zalrotor.RF.Lancer.Measurements.Measurements.SpectrumAnalyzer.HI.specan.ico");
            s_info = new MeasurementViewInformation(s_measurementId, 0, s_displayName, icon, true);
        }

        internal static MeasurementViewInformation Information
		{
            get { return s_info; }
		}

		internal static string MeasId
		{
			get { return SpectrumAnalyzerMeasurement.s_measurementId; }
		}

		internal static string DisplayName
		{
			get { return SpectrumAnalyzerMeasurement.s_displayName; }
		}

        public override IMeasurementViewInformation Type
        {
            get { return SpectrumAnalyzerMeasurement.Information; }
        }

        /// <summary>
        /// Resets each of the three traces to the current start and stop frequencies and to the
        /// implementation's trace point count; the math trace takes only the point count.
        /// </summary>
        public override void ResetTraces()
		{
            double startFreq = Parameters.StartFrequency.Value,
                   stopFreq = Parameters.StopFrequency.Value;

			foreach (IImplicitFrequencySpectrumTrace trace in traces)
				trace.Reset(m_measImpl.TracePoints, startFreq, stopFreq);

			mathTrace.Reset(m_measImpl.TracePoints);
		}

		/// <summary>
		/// The helper and the sequencer are released before base.Dispose; the sequencer is
		/// null-checked because only Initialize creates it.
		/// </summary>
		public override void Dispose()
		{
            helper.Dispose();
            if (m_cisprSequencer != null)
                m_cisprSequencer.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Marker extensions are attached before the base completion step runs.
        /// </summary>
        public override void CreationComplete()
        {
            ConnectMeasurementMarkerExtension();
            base.CreationComplete();
        }

        /// <summary>
        /// A pending CISPR waiting message is cleared once the measurement stops.
        /// </summary>
        public override void EnteringStoppedState()
        {
            base.EnteringStoppedState();

            RemoveCisprWaitingMessage();
        }

        public ISpectrumAnalyzerParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public ISpectrumAnalyzerResults Results
        {
            get { return m_cells.ResultCells; }
        }

        /// <summary>
        /// All parameter reads happen inside one ISDB transaction, so detection, multi-trace
        /// processing and enable flags come from a consistent snapshot.
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            bool isAutoLength;
            using (ITransaction trans = Sys.ISDB.BeginTransaction())
            {
                traces[(int)TraceSelection.Trace1].MultiTraceProcessing =
                    Parameters.Traces.Trace1.MultiTraceProcessing.Value;
                traces[(int)TraceSelection.Trace1].Detection = Parameters.Traces.Trace1.Detection.Value;

                traces[(int)TraceSelection.Trace2].MultiTraceProcessing =
                    Parameters.Traces.Trace2.MultiTraceProcessing.Value;
                traces[(int)TraceSelection.Trace2].Detection = Parameters.Traces.Trace2.Detection.Value;

                traces[(int)TraceSelection.Trace3].MultiTraceProcessing =
                    Parameters.Traces.Trace3.MultiTraceProcessing.Value;
                traces[(int)TraceSelection.Trace3].Detection = Parameters.Traces.Trace3.Detection.Value;


                mathTraceLeftOperand = Parameters.Traces.Trace4.LeftOperand.Value;
                mathTraceRightOperand = Parameters.Traces.Trace4.RightOperand.Value;

                // Operand selections are resolved to result waveforms here; GetWaveformSelection
                // yields null for Trace4.
                mathTrace.LeftOperand = GetWaveformSelection(mathTraceLeftOperand);
                mathTrace.RightOperand = GetWaveformSelection(mathTraceRightOperand);

                computeTrace[(int)TraceSelection.Trace1] = Parameters.Traces.Trace1.Enable.Value;
                computeTrace[(int)TraceSelection.Trace2] = Parameters.Traces.Trace2.Enable.Value;
                computeTrace[(int)TraceSelection.Trace3] = Parameters.Traces.Trace3.Enable.Value;

                computeMathTrace = Parameters.Traces.Trace4.Enable.Value;
                // Widens the compute set so that every math operand is available even if its own
                // trace is disabled.
                if (computeMathTrace)
                {
                    computeTrace[(int)TraceSelection.Trace1] = computeTrace[(int)TraceSelection.Trace1] ||
                        mathTraceLeftOperand == TraceSelection.Trace1 ||
                        mathTraceRightOperand == TraceSelection.Trace1;
                    computeTrace[(int)TraceSelection.Trace2] = computeTrace[(int)TraceSelection.Trace2] ||
                        mathTraceLeftOperand == TraceSelection.Trace2 ||
                        mathTraceRightOperand == TraceSelection.Trace2;
                    computeTrace[(int)TraceSelection.Trace3] = computeTrace[(int)TraceSelection.Trace3] ||
                        mathTraceLeftOperand == TraceSelection.Trace3 ||
                        mathTraceRightOperand == TraceSelection.Trace3;
                    
                }

                // Uses the spectrum-specific length setting unless the timing mode is Common, in
                // which case the shared length setting decides.
                isAutoLength = base.SystemParameters.AnalysisTiming.SpectrumMode.Value != SpectrumAnalysisTimeMode.Common ?
                    base.SystemParameters.AnalysisTiming.SpectrumLengthRequested.Auto :
                    base.SystemParameters.AnalysisTiming.LengthRequested.Auto;
                // Flags an error only for a primary measurement in CISPR mode that is not
                // peak-only and runs with a manual analysis length. For example, CISPR on,
                // peak-only off and a fixed length give true, and ProcessResults then stops
                // producing data.
                m_analysisLengthAutoError = 
                    Parameters.CISPRMode.Value && !Parameters.CISPRPeakOnly.Value && !isAutoLength && m_measImpl.Primary;

                MeasurementStatusCondition(m_measImpl.AnalysisLengthNotAutoInfo, m_analysisLengthAutoError);
                
                
                // The waiting message is shown only while the measurement is running and not
                // reanalyzing.
                if (!Stopped && !this.Reanalyzing)
                    DisplayCisprWaitingMessage(false);
            }
        }

		public override void Initialize(IAnalysis analysis)
		{
            // Taken from Implementation first, because CreateCells and ResetTraces read
            // m_measImpl.
            m_measImpl = Implementation as SpectrumMeasurementsImplementation;

            m_iqSamples = new IQArray(0);

            base.Initialize(analysis);

            InitializeMeasurementStatus();

            // Created after base.Initialize and wraps the implementation's CISPR sequencer;
            // Dispose releases it.
            m_cisprSequencer = new SpectrumCISPRSequencer(m_measImpl.CISPRSequencer);
        }

        /// <summary>
        /// Order matters: CreateTraces must precede SetParameters and SetResults, which assign into
        /// the trace slots it fills.
        /// </summary>
        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            m_cells = new SpectrumAnalyzerCells(m_system, db, Analysis, Type.MeasurementIdentifier, m_measImpl.SharedCells);

            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);

            CreateTraces();

            SetParameters(m_cells.ParameterCells);
            SetResults(m_cells.ResultCells);

            // Trace5 is registered as a mask reference as well, although it has no trace object
            // here.
            AddMaskReferenceWaveforms(Results.Trace1, Results.Trace2, Results.Trace3, Results.Trace4, Results.Trace5);
        }

        /// <summary>
        /// Only RF input settings are handled. Changes to center frequency or span re-run
        /// SourceFrequency_RangeChanged, the frequency-violation mask adopts the analysis power
        /// units, and the settings are stored on the parameters.
        /// </summary>
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);

            if (sourceSettings is IRFInputSourceSettings)
            {
                IRFInputSourceSettings settings = (IRFInputSourceSettings)sourceSettings;

                helper.Add(settings.CenterFrequency, "RangeChanged", SourceFrequency_RangeChanged, true);
                helper.Add(settings.Span, "RangeChanged", SourceFrequency_RangeChanged, true);
                helper.Initialize();

                ILancerAnalysisParameters sysParams = Analysis.SystemParameters as ILancerAnalysisParameters;
                if (settings.TriggerSettings.FrequencyViolationMaskInput != null)
                    settings.TriggerSettings.FrequencyViolationMaskInput.PowerUnits = sysParams.PowerUnits;

                Parameters.SourceSettings = settings;
            }
        }
        private void InitializeMeasurementStatus()
        {
        }

        /// <summary>
        /// Fills every slot of the trace array with a fresh SpectrumTrace.
        /// </summary>
        private void CreateTraces()
        {
            for (int i = 0; i < traces.Length; i++)
            {
                traces[i] = new SpectrumTrace();
            }
        }

        private void SetParameters(ISpectrumAnalyzerParameters parameters)
		{
			traces[(int)TraceSelection.Trace1].Parameters = parameters.Traces.Trace1;
			traces[(int)TraceSelection.Trace2].Parameters = parameters.Traces.Trace2;
			traces[(int)TraceSelection.Trace3].Parameters = parameters.Traces.Trace3;
			mathTrace.Parameters = parameters.Traces.Trace4;
		}

		private void SetResults(SpectrumAnalyzerResultCells results)
		{
			traces[(int)TraceSelection.Trace1].Result = results.Trace1;
			traces[(int)TraceSelection.Trace2].Result = results.Trace2;
			traces[(int)TraceSelection.Trace3].Result = results.Trace3;
			mathTrace.Result = results.Trace4;
		}

		/// <summary>
		/// Walks the CISPR datasets until the sequencer says processing is done. Each pass gets the
		/// analysis window, runs the DSP on every chunk, and, once a set is finished, finalizes the
		/// detectors, posts the spectra and computes the math trace. It then maps the collected
		/// flags to a ProcessDataResult.
		/// </summary>
		protected override ProcessDataResult ProcessResults(ProcessDataResult result)
		{
            Trace.AcqPerformance.Trace("Enter SpectrumAnalyzerMeasurement.ProcessResults");

            RemoveCisprWaitingMessage();

            bool bSomethingWrong = false;
            bool firstsegmentabort = false;
            bool ddslock_abort = false;
            bool madediscreets = false;
            StepSegment[] segments = null;
            bool multipleFastFrame = false;
            bool inadequateCISPRPieces = false;
            bool isStartOfReanalysis = false;
            // Filled by each chunk's DSP call, so the value from the last chunk processed feeds
            // the RBW checks and the result cell.
            double rbwProduced = 0.0f;
            double noiseMarkerCorrection = 0.0f;
            string dspLErrorMsgParam = string.Empty;
            // Stays 1 until GetMyAnalysisWindow reports how many CISPR pieces the record holds.
            int actualCISPRPieces = 1;
            bool doneProcessingCISPRPieces = false;
            bool finished = false;

            // Nothing is computed when upstream data is unavailable or the analysis-length error
            // from Setup is active.
            if (result != ProcessDataResult.NotAvailable && !m_analysisLengthAutoError)
            {
                IIQData iqSource = m_measImpl.IQData;
                if (null != iqSource)
                {
                    int acqStart, analysisLength;
                    double analysisStartTime;
                    int finalSegment = 0;

                    // CISPR pieces
                    while (!doneProcessingCISPRPieces)
                    {
                        // If no window is available, the chunk loop is skipped, but the sequencer
                        // is still advanced below.
                        if (GetMyAnalysisWindow(m_measImpl.IQData, m_measImpl.RFDataSettings, out acqStart, out analysisLength, out analysisStartTime, out actualCISPRPieces))
                        {
                            int CISPRPieceLength = m_cisprSequencer.GetAcquisitionLength(m_measImpl.RFDataSettings.SamplingFrequency);

                            // Trims the analysis length to one that is valid for VBW with this
                            // CISPR piece length.
                            analysisLength = VBW_Helper.GetValidVBWLength(this, analysisLength, 
                                CISPRPieceLength, m_measImpl.VBWEnabled, null);
                            // finalSegment, which Setup returns, later gives the length of the
                            // acquisition timespan.
                            m_chunkProcessor.Setup(m_measImpl.FrameLength, analysisLength, acqStart, out finalSegment);

                            int iView = 0;

                            // GetNext returns false when no chunk remains, and iView advances once
                            // per chunk, so each chunk lands in its own DSP view.
                            for (bool remains = m_chunkProcessor.GetNext(out int start, out int length); remains;
                                    remains = m_chunkProcessor.GetNext(out start, out length), iView++)
                            {
                                // An abort stops the chunk loop and makes the whole call return
                                // NotAvailable.
                                if (Aborting)
                                {
                                    bSomethingWrong = true;
                                    break;
                                }

                                // A failed read sets firstsegmentabort, which ends the chunk loop
                                // without failing the call; if the set then finishes, the spectra
                                // are finalized but not posted.
                                if (iqSource.GetData(start, length, m_iqSamples))
                                {
                                    try
                                    {
                                        segments = ssDSP.Initialize(m_measImpl.SteppedSpectrum, DetectorType.NoDetector,
                                            m_iqSamples.Count, actualCISPRPieces);

                                        // An empty segment list sets ddslock_abort, which later
                                        // raises RFRangeTooNarrow; the failure only becomes a
                                        // NotAvailable return if the set finishes with no
                                        // segments.
                                        if (segments == null || segments.Length == 0)
                                        {
                                            ddslock_abort = true;
                                            break;
                                        }

                                        // Computes the undetected spectrum for the current step
                                        // and view and reports the RBW actually produced.
                                        ssDSP.ComputeSpectrumSegmentNoDetector(m_measImpl.StepIndex, iView, m_iqSamples,
                                            out rbwProduced);                                       

                                        int idx = 0;
                                        // Applies each computed trace's own detector, keyed by
                                        // trace index and the sequencer's dataset index, so
                                        // partial results accumulate until
                                        // FinalizeSpectrumSegmentWithDetector runs.
                                        foreach (IImplicitFrequencySpectrumTrace t in traces)
                                        {
                                            if (computeTrace[idx])
                                            {
                                                m_spectrums[idx].Count = segments[m_measImpl.StepIndex].points;
                                                CISPRPieceDetectorType det = SpectrumMeasurementsSharedParameterCells.ConvertTraceDetection(t.Detection);
                                                ssDSP.ComputePartialSpectrumSegmentWithDetector(m_measImpl.StepIndex, iView, idx,
                                                    m_cisprSequencer.CISPRDataSetIndex, m_spectrums[idx], det);
                                            }
                                            idx++;
                                        }

                                        // Failing to read the noise marker correction leaves it at
                                        // 0; only out-of-memory is rethrown.
                                        try
                                        {
                                            noiseMarkerCorrection = ssDSP.NoiseMarkerCorrection;
                                        }
                                        // PRQA S 2003 4 # Allowing other exceptions
                                        catch (Exception ex)
                                        {
                                            if (ex is OutOfMemoryException)
                                                throw ex;
                                            noiseMarkerCorrection = 0.0f;
                                        }
                                    }
                                    catch(Exception e)
                                    {
                                        if (e is OutOfMemoryException)
                                            throw;

                                        if (e is DSPLWrapperException)
                                            dspLErrorMsgParam = ((DSPLWrapperException)e).Message;
                                        ddslock_abort = true;
                                        bSomethingWrong = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    firstsegmentabort = true;
                                    break;
                                }
                            }
                        }

                        // A failure inside the chunk loop also ends the CISPR loop.
                        if (bSomethingWrong)
                            break;

                        // Missing pieces: the sequencer expects more datasets than the record
                        // holds, for example 2 available against 3 expected. A secondary
                        // measurement using FastFrame then aborts, while a primary one only raises
                        // a status.
                        bool piecesMissing = actualCISPRPieces < m_cisprSequencer.NumberCISPRDatasets;

                        multipleFastFrame = piecesMissing &&
                            !m_measImpl.Primary && m_cisprSequencer.UsingFastFrame;

                        inadequateCISPRPieces = piecesMissing && m_measImpl.Primary;
                        MeasurementStatusCondition(m_measImpl.InsufficientCISPRPiecesInfo, inadequateCISPRPieces);

                        if (multipleFastFrame)
                        {
                            bSomethingWrong = true;
                            break;
                        }

                        // Advances the sequencer; finished marks a complete dataset set ready for
                        // finalizing, and doneProcessingCISPRPieces ends the outer loop.
                        m_cisprSequencer.NextData(iqSource, out bool beginNewTuningSet, out bool beginFirstTuningSet,
                            out finished, out doneProcessingCISPRPieces);

                        if (m_cisprSequencer.GetProgressMessage(out string progressMsg))
                            MeasurementStatusCondition(m_measImpl.CISPRProgressMessageInfo, progressMsg != null, progressMsg);

                        if (finished)
                        {
                            // Turns each computed trace's accumulated partial data into its final
                            // spectrum buffer.
                            int idx = 0;
                            foreach (IImplicitFrequencySpectrumTrace t in traces)
                            {
                                if (computeTrace[idx])
                                {
                                    CISPRPieceDetectorType det = SpectrumMeasurementsSharedParameterCells.ConvertTraceDetection(t.Detection);
                                    ssDSP.FinalizeSpectrumSegmentWithDetector(m_measImpl.StepIndex, idx, m_spectrums[idx], det);
                                }
                                idx++;
                            }

                            string rbwIcreasedMsg = string.Empty;
                            // Both RBW statuses are refreshed from the last produced RBW; a
                            // failure to reach the RBW also aborts posting just below.
                            bool rbwWasIncreased = m_measImpl.RBWIncreased(rbwProduced, ref rbwIcreasedMsg);
                            MeasurementStatusCondition((int)MeasurementStatusIds.RBWIncreased, rbwWasIncreased, rbwIcreasedMsg);
                            bool rbwNotAchieved = !m_measImpl.RBWAchieved(rbwProduced);
                            MeasurementStatusCondition((int)MeasurementStatusIds.RBWNotAchieved, rbwNotAchieved);

                            if (finished)
                               DisplayCisprWaitingMessage(false);

                            // Posting is abandoned when no segments exist, the analysis length is
                            // zero or the RBW was not achieved.
                            if (segments == null || segments.Length == 0 || analysisLength == 0 || rbwNotAchieved)
                            {
                                bSomethingWrong = true;
                                break;
                            }

                            // For a single acquisition the timespan comes from the record. The
                            // length is finalSegment divided by the sample rate, for example
                            // 1,000,000 samples at 50 MS/s gives 0.02 s.
                            if (!m_cisprSequencer.MultiAcquisition)
                            {
                                double sampleRate = m_measImpl.RFDataSettings.SamplingFrequency;
                                m_acqTimespan.TimeReference = iqSource.Timestamp;
                                m_acqTimespan.Start = analysisStartTime;
                                m_acqTimespan.Length = finalSegment / sampleRate;
                                m_acqTimespan.RecordId = iqSource.ID;
                                m_acqTimespan.RecordSetId = iqSource.RecordSetID;
                            }
                            else
                                m_acqTimespan = AcquisitionTimeSpan.InvalidTimeSpan;

                            if (!firstsegmentabort)
                            {
                                // Pending trace resets are applied before any new spectrum is
                                // added.
                                DoPendingResetTraces();

                                // Stays true only if every computed trace reports complete full
                                // results; it decides whether the call returns DataChangedReplace.
                                isStartOfReanalysis = m_cisprSequencer.IsStartOfFirstSegment;

                                StepSegment s = segments[m_measImpl.StepIndex];
                                idx = 0;
                                foreach (IImplicitFrequencySpectrumTrace t in traces)
                                {
                                    if (computeTrace[idx])
                                    {
                                        // A spectrum is added only for a valid segment, yet
                                        // madediscreets is set regardless, so the call still
                                        // reports DataChanged.
                                        if (m_measImpl.IsSegmentValid(s))
                                            t.AddSpectrum(m_spectrums[idx], s.offset, m_acqTimespan,
                                                true, isStartOfReanalysis);

                                        if (!t.FullResultsComplete) isStartOfReanalysis = false;

                                        madediscreets = true;
                                    }
                                    idx++;
                                }

                                // Segment edges are center ± half the span, truncated to long. For
                                // example, center 1e9 and span 40e6 give 980e6 and 1020e6.
                                Results.SegmentStart = (long)(s.center - (s.span / 2));
                                Results.SegmentStop = (long)(s.center + (s.span / 2));

                                SpectrumMathTrace.ComputeStatus mathComputeRslt =
                                    SpectrumMathTrace.ComputeStatus.NotCalculated;

                                // The math trace is computed only when it is enabled and the
                                // segment is valid; otherwise its status stays NotCalculated and
                                // both math status conditions are cleared.
                                if (computeMathTrace && m_measImpl.IsSegmentValid(s))
                                    mathComputeRslt = mathTrace.ComputeMathResult(m_acqTimespan);

                                MeasurementStatusCondition((int)MeasurementStatusIds.IncompleteMathTraceData,
                                    mathComputeRslt == SpectrumMathTrace.ComputeStatus.DataIncomplete);
                                MeasurementStatusCondition((int)MeasurementStatusIds.UnableToCompute, 
                                    mathComputeRslt == SpectrumMathTrace.ComputeStatus.UnableToCompute);

                                m_cells.ResultCells.NoiseMarkerCorrection.SetValue(noiseMarkerCorrection, m_acqTimespan, 
                                    UnitsType.dB);
                                m_cells.ResultCells.ActualResolutionBandwidth.SetValue(rbwProduced, m_acqTimespan);

                            }
                        } // End of processing one CISPR dataset (if CISPR-compliant mode)
                    } // End of processing all CISPR datasets (if CISPR-compliant mode)
                }
                else
                    bSomethingWrong = true;
            }
            else
                bSomethingWrong = true;

            // Any failure resets the shared sequencer, so the next call starts again from the
            // first dataset.
            if (bSomethingWrong)
                m_measImpl.CISPRSequencer.Reset();

            // These statuses are written on every call, so they clear as soon as their condition
            // no longer holds.
            MeasurementStatusCondition(m_measImpl.FastFrameUsedByOtherMeasurementInfo, multipleFastFrame);

            MeasurementStatusCondition((int)MeasurementStatusIds.RFRangeTooNarrow,
                ddslock_abort, dspLErrorMsgParam);

            // Complete this part of computation
            Trace.AcqPerformance.Trace("Exit SpectrumAnalyzerMeasurement.ProcessResults");


            // Failure gives NotAvailable. Otherwise the start of a reanalysis gives Replace,
            // posted spectra give DataChanged, and an unfinished set with nothing posted gives
            // TraceResync. A finished set with nothing posted gives NotAvailable.
            if (bSomethingWrong)
                return ProcessDataResult.NotAvailable;
            else
            {
                if (madediscreets || !finished)
                {
                    if (isStartOfReanalysis)
                        return ProcessDataResult.DataChangedReplace;

                    if (madediscreets)
                        return ProcessDataResult.DataChanged;

                    return ProcessDataResult.DataChangedTraceResync;
                } 
                else
                    return ProcessDataResult.NotAvailable;
            }
		}

		/// <summary>
		/// Maps a selection to its result waveform; Trace4 and any other value give null.
		/// </summary>
		private IWaveformResult GetWaveformSelection(TraceSelection selection)
		{
			IWaveformResult waveform = null;

			switch (selection)
			{
				case TraceSelection.Trace1: waveform = Results.Trace1; break;
				case TraceSelection.Trace2: waveform = Results.Trace2; break;
				case TraceSelection.Trace3: waveform = Results.Trace3; break;
                case TraceSelection.Trace5: waveform = Results.Trace5; break;
            }

			return waveform;
		}

        /// <summary>
        /// The span's upper limit becomes the width of the center-frequency range, while the lower
        /// limit keeps the span's own minimum. For example, a center range of 9e3 to 6.2e9 gives a
        /// maximum span of 6,199,991,000.
        /// </summary>
        private void SourceFrequency_RangeChanged(object sender, EventArgs e)
        {
            // update parameters when the frequency limits of the source changed

            SourceInterfaces sys = GetSource(typeof(IRFInputSourceSettings));
            if (sys == null)
                return;

            IRFInputSourceSettings settings = sys.Settings as IRFInputSourceSettings;
            if (settings == null)
                return;

            double min, max;
            settings.Span.GetRange(out min, out max);
            settings.CenterFrequency.GetRange(out double cfmin, out double cfmax);
            max = cfmax - cfmin;

            Parameters.Span.SetRange(min, max);
        }
              
        /// <summary>
        /// Attaches a spectrum marker extension to every non-reference marker that has a
        /// measurement marker for this measurement id.
        /// </summary>
        private void ConnectMeasurementMarkerExtension()
        {
            foreach (IMarkerParameter markerParameter in Analysis.SystemParameters.Markers.Markers)
            {
                IMeasurementMarkerParameter measurementarkerParameter =
                    markerParameter.GetMeasurementMarker(Information.MeasurementIdentifier);
                if (measurementarkerParameter != null &&
                    !measurementarkerParameter.Reference)
                {
                    measurementarkerParameter.Extension = 
                        new SpectrumMeasurementMarkerExtension(Results, Parameters, measurementarkerParameter);
                }
            }
        }

        /// <summary>
        /// First asks the base class for a window in Independent timing mode, then lets the CISPR
        /// sequencer count the available pieces and narrow the start, length and start time. If the
        /// base window fails, the piece count stays 1 and false is returned.
        /// </summary>
        private bool GetMyAnalysisWindow(IRecord record, IRFInputDataSettings dataSettings, 
            out int acqStart, out int analysisLength, out double analysisStartTime, out int actualCisprPieces)
        {
            actualCisprPieces = 1;

            int computedStart, computedLength, computedOverlap;
            bool nonContiguousData;
            bool got = GetAnalysisWindow(m_measImpl.IQData, 1.0 / dataSettings.SamplingFrequency, 
                (int)dataSettings.AcquisitionSamples,
                0,  SpectrumAnalysisTimeMode.Independent, 1000000000,
                out acqStart, out computedStart, out computedLength,
                out analysisLength, out computedOverlap, out computedOverlap, out nonContiguousData, 
                out analysisStartTime, 0);
            if (got)
            {
                actualCisprPieces = m_cisprSequencer.GetActualCisprPieces(record, dataSettings, acqStart);
                got = m_cisprSequencer.GetAnalysisWindow(dataSettings, ref acqStart, ref analysisLength,
                    ref analysisStartTime, out bool disregardEnd);
            }

            return got;
        }

        /// <summary>
        /// Posts the sequencer's wait-for-data message as a status, but only when the sequencer
        /// reports one.
        /// </summary>
        private void DisplayCisprWaitingMessage(bool removeOnFirst)
        {
            string progressMsg;
            if (m_cisprSequencer.GetWaitForDataMessage(removeOnFirst, out progressMsg))
            {
                MeasurementStatusCondition(m_measImpl.CISPRProgressMessageInfo, 
                    progressMsg != null, progressMsg);
            }
        }

        /// <summary>
        /// Clears the CISPR progress status only when the sequencer reports that it removed its
        /// waiting message.
        /// </summary>
        private void RemoveCisprWaitingMessage()
        {
            if (m_cisprSequencer.RemoveWaitForDataMessage())
            {
                MeasurementStatusCondition(m_measImpl.CISPRProgressMessageInfo, false);
            }
        }
    }
}
