/*
 * Runs a spurious-emission measurement over a set of frequency ranges. Setup reads the parameter
 * cells into cached fields and a list of range settings sorted by start frequency, optionally with
 * a carrier reference range. It then asks the DSP for one range plan per entry and programs the RF
 * source for the first tuning. Each processed record is split into chunks and passed to the DSP,
 * and the resulting spectrum is placed into one long trace at an offset built from the point
 * counts of earlier plans and tunings. The spur sequencer holds the current range, tuning and
 * dataset indexes, which Setup, record processing and SetupForNextMultiAcquisition all read and
 * advance. When a range completes, a spur search runs against the reference power, and the last
 * piece sets the overall pass/fail.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// GPRFAnalysis Spurious Measurement Class
    /// </summary>
    public class SpuriousMeasurement : MeasurementBase, ISpuriousMeasurement
    {
        #region --Private fields--
        //C++ spec
        private const double rbwSpec = 0.1;
        /// <summary>
        /// Multiplied by an acquisition span in MaxRBW to give the largest usable resolution
        /// bandwidth, so a 40 MHz span allows at most 10 MHz; IsRBWDecreased clamps to this value
        /// and RBWAchieved allows 10% above it.
        /// </summary>
        private const double maxRbwToSpanRatio = 0.25;

        /// <summary>
        /// Created in CreateCells and linked both ways with m_results; Parameters and Results
        /// return these, so they are null until CreateCells has run.
        /// </summary>
        private SpuriousParameterCells m_parameters;
        private SpuriousResultCells m_results;
        /// <summary>
        /// Builds the range plans and produces per-tuning spectra and carrier power; it is
        /// registered with MakeDisposable in the constructor, so its lifetime follows the
        /// measurement.
        /// </summary>
        private SpuriousDSP m_dsp;
        //Optimization: Cache these scalar Setups
        private FrequencyRangeSelection m_whichRanges;
        private SpursSelection m_whichSpurs;
        private PowerReferenceSelection m_whichReference;
        private double m_manualReferencePowerLevelWatts;
        private double m_carrierFreq;
        private double m_carrierIntegBw;
        private double m_carrierResolutionBw;
        private DetectorType m_carrierDetector;
        private double m_carrierThresholdDbm;
        private double m_carrierChannelWidth;
        /// <summary>
        /// Stays null until the first Setup, so the first call to CacheScalarParameters always
        /// creates m_signalPathObject; after that the object is rebuilt only when the selection
        /// changes.
        /// </summary>
        private SignalPathSelection? m_signalPath;
        private IRFInputSourceSignalPath m_signalPathObject;
        private string m_singleRangeId;
        /// <summary>
        /// Holds the point count per range from GetTracePoints, which is copied into every range
        /// setting, including the reference range.
        /// </summary>
        private int m_numTracePointsPerRange;
        /// <summary>
        /// Rebuilt on each Setup and sorted by start frequency; the same index is used for this
        /// list and m_rangePlans (GetCurrentRangeSettings, GetTotalCisprPieces), so the two must
        /// stay in the same order and length.
        /// </summary>
        private List<CompleteRangeSettings> m_rangeSettings;
        //Analysis Length --
        private bool m_analysisLengthAuto;
        //Reference --
        private int m_carrierRangeIndex;
        /// <summary>
        /// Largest resolution bandwidth among the included ranges; SetupSignalPath passes it to the
        /// signal path object as its measurement bandwidth.
        /// </summary>
        private double m_maxRBW;
        /// <summary>
        /// Null until a Setup reaches DSP GetRanges; a Setup that fails earlier leaves the previous
        /// plans in place, so all readers go through RangePlansLength or guard the index.
        /// </summary>
        private RangePlan[] m_rangePlans;
        /// <summary>
        /// Adds up the points added for the current range across its tunings, so that the spur
        /// search sees the whole range; it is zeroed at the first tuning and when the range
        /// completes.
        /// </summary>
        private int m_traceLengthThisRange;
        /// <summary>
        /// Set by CollectReferencePower and passed with the status to SpurSearch, so ranges
        /// processed before the reference is collected get the NoReference status.
        /// </summary>
        private double m_refPowerDbm;
        private ReferencePowerStatus m_refPowerStatus;
        private int m_windowLength;
        /// <summary>
        /// Reusable buffer that IQ data GetData fills for each chunk before it is handed to the
        /// DSP.
        /// </summary>
        private IQArray m_iqData;
        private SpectrumTrace m_trace;
        /// <summary>
        /// Receives carrier power in watts and writes to Results.ReferencePower; GetReferencePower
        /// reads the dBm value back from that result.
        /// </summary>
        private ScalarProcessing m_carrierAmplProcessing;
        /// <summary>
        /// Set when the DSP reports the carrier error while processing the Reference range;
        /// GetReferencePower then records NaN, and CollectReferencePower and ResetCISPRSequencer
        /// clear it.
        /// </summary>
        private bool m_carrierNotFoundError;
        // Results --
        private IExplicitFrequencySpectrumTrace m_iTrace;
        /// <summary>
        /// Total point count of all plans and tunings; ResetTraces sizes the trace with it, so it
        /// is zero before the first successful Setup.
        /// </summary>
        private int m_tracePoints;
        /// <summary>
        /// Each message field keeps the range message of the first range that raised its condition;
        /// Setup nulls them so every run records its own first range.
        /// </summary>
        private bool m_rbwDecreased;
        private string m_rbwDecreasedMessage;
        private bool m_acqBwTooLarge_CISPRMode;
        private string m_acqBwTooLarge_CISPRModeMessage;
        private string m_compromisedCISPRMessage;
        private string m_fastFrameUsedByOtherMeasurementMsg;
        /// <summary>
        /// A real time span exists only when one acquisition covers the measurement; otherwise it
        /// stays InvalidTimeSpan.
        /// </summary>
        private AcquisitionTimeSpan m_timeSpan;
        /// <summary>
        /// Reused buffer for one tuning's spectrum; it is filled by DSP GetTrace or with NaN before
        /// it goes into the trace.
        /// </summary>
        private FloatArray m_spectrumArray;
        // Long Acquisition
        private LongAcquisitionProcessing m_chunkProcessor;
        //CISPR
        private SpuriousCISPRSequencer m_cisprSequencer;
        // General Helpers --
        private IsdbNotifyHelper m_notifyHelper;
        /// <summary>
        /// Created in Initialize, so the status methods must not run before Initialize.
        /// </summary>
        private StatusConditionInformation m_cisprMessageInfo;
        private StatusConditionInformation m_fastFrameInUseInfo;
        private StatusConditionInformation m_setupFailureInfo;
        private StatusConditionInformation m_lengthNotAutoInfo;
        private StatusConditionInformation m_analysisFailureInfo;
        private StatusConditionInformation m_carrierNotFoundInfo;
        #endregion

        #region --Construction/Exit--
        /// <summary>
        /// Allocates the reusable buffers and helpers. The sequencer receives a method delegate and
        /// a lambda rather than the plans themselves, so it always sees the m_rangePlans array
        /// assigned by the latest Setup.
        /// </summary>
        public SpuriousMeasurement(IRSASystem system) 
            : base(system)
        {
            // initialize any instance variables
            m_rangeSettings = new List<CompleteRangeSettings>();
            m_iqData = new IQArray();
            // Starts invalid so that no result carries a timestamp before a single-acquisition
            // record has been processed.
            m_timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
            m_spectrumArray = new FloatArray();
            m_chunkProcessor = new LongAcquisitionProcessing();

            // initialize the DSP
            MakeDisposable(m_dsp = new SpuriousDSP());

            // Initialize the Disposable ISDB notify helper
            MakeDisposable(m_notifyHelper = new IsdbNotifyHelper());

            // Cisper Sequencer
            m_cisprSequencer = new SpuriousCISPRSequencer(GetCurrentRangePlan, () => RangePlansLength);
        }

        #endregion

        #region --Public properties--
        /// <summary>
        /// Exposes the measurement parameters.
        /// </summary>
        public ISpuriousParameters Parameters
        {
            get { return m_parameters; }
        }

        /// <summary>
        /// Exposes the measurement results.
        /// </summary>
        public ISpuriousResults Results
        {
            get { return m_results; }
        }
        #endregion

        #region --IMeasurement members--
        /// <summary>
        /// Initializes persistent data necessary to provide the concrete measurement's functionality.
        /// </summary>
        /// <param name="analysis">The analysis group used by this measurement.</param>
        public override void Initialize(IAnalysis analysis)
        {
            // The notify helper calls OnAnalysisLengthAutoChanged when the requested analysis
            // length switches between auto and manual; that handler fires a settings change, so
            // Setup runs again and re-evaluates the length-not-auto condition.
            base.Initialize(analysis);

            // want to know if they change auto setting so that we can clear a message....
            m_notifyHelper.Add(base.SystemParameters.AnalysisTiming.LengthRequested,
                               "AutoChanged",
                               OnAnalysisLengthAutoChanged, false);

            // Each status condition is built from its numeric identifier; all six have
            // RetainForMultiAcq cleared and are raised or cleared through
            // MeasurementStatusCondition.
            m_cisprMessageInfo = new StatusConditionInformation(1028);
            m_cisprMessageInfo.RetainForMultiAcq = false;

            m_fastFrameInUseInfo = new StatusConditionInformation(1025);
            m_fastFrameInUseInfo.RetainForMultiAcq = false;

            m_setupFailureInfo = new StatusConditionInformation(100);
            m_setupFailureInfo.RetainForMultiAcq = false;

            m_lengthNotAutoInfo = new StatusConditionInformation(1026);
            m_lengthNotAutoInfo.RetainForMultiAcq = false;

            m_analysisFailureInfo = new StatusConditionInformation(106);
            m_analysisFailureInfo.RetainForMultiAcq = false;

            m_carrierNotFoundInfo = new StatusConditionInformation(1027);
            m_carrierNotFoundInfo.RetainForMultiAcq = false;
        }

        /// <summary>
        /// Create the parameters cells and results cells for this measurement
        /// </summary>
        /// <param name="db">InstrumentState database.</param>
        /// <param name="collection">InsrumentState database cell root collection</param>
        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            // Create cells for parameter structure
            m_parameters = new SpuriousParameterCells(db, "parameters", base.Analysis);

            // Create cells for results structure
            m_results = new SpuriousResultCells(db, "results", base.Analysis, m_parameters);

            // Link the parameter cell and the result cells
            m_parameters.ResultCells = m_results;

            // Add all the cells to the composite cell
            collection.AddChild(m_parameters);
            // Both cell trees must be attached before CreateTrace, because it binds trace
            // parameters and the Waveform and ReferencePower results.
            collection.AddChild(m_results);

            // Now create all the possible traces
            CreateTrace();
        }

        /// <summary>
        /// Returns information about the concrete measurement.
        /// This information includes the name of the measurement 
        /// plugin.
        /// </summary>
        public override IMeasurementViewInformation Type
        {
            get { return s_info; }
        }

        /// <summary>
        /// Supported Source settings types.
        /// </summary>
        public override Type[] SupportedSourcesSettings
        {
            get { return s_supportSources; }
        }

        /// <summary>
        /// Cleans up the measurement's resources, including disposing of the measurement's views.
        /// </summary>
        public override void Dispose()
        {
            // Base disposal runs first, then the notify helper is disposed here as well.
            base.Dispose();
            // Cleanup the disposable ISDB notify helper
            m_notifyHelper.Dispose();
        }
        #endregion

        #region --MeasurementBase tasks--
        /// <summary>
        /// Reset the traces. Adding this at least until Acquisition length change/changes to other 
        /// traces is handled properly.
        /// </summary>
        public override void ResetTraces()
        {
            base.ResetTraces();
            // Resizes the combined trace to the total point count from the last Setup, then clears
            // the carrier processing, the result cells and the collection of spurs found.
            m_iTrace.Reset(m_tracePoints);
            m_carrierAmplProcessing.ResetProcessing();
            m_results.Invalidate();
            ((ISpuriiInternal)m_results.SpurCollection).Clear();
        }

        /// <summary>
        /// Clear results and reset associated members. Called when the measurement is entering the
        /// idle or running state.
        /// </summary>
        public override void ClearResults()
        {
            // Base results are cleared first, then the traces, carrier processing and spur list
            // are reset as well.
            base.ClearResults();
            ResetTraces();
        }

        /// <summary>
        /// Adds a spectrum analysis source.
        /// This is called after the source has been created in the GPRFAnalysisPlugin.
        /// and before it is set up, so just cache it here for access later.
        /// </summary>
        /// <param name="source">GPRF Spectrum measurement source</param>
        /// <param name="sourceSettings">Source Settings at the time the source was created</param>
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {     
            base.AddSource(source, sourceSettings); // must happen first
         
            // Not in my custom validation because need for more than that...
            // (happens independent of count of acquisitions..)
            IFastFrame fastFrame = GetFastFrameControl();
            if (fastFrame != null)
            {
                m_notifyHelper.Add(fastFrame.Available, OnFastFrameChanged, false);
            }

            // Only RF input settings are passed on to the parameter cells; other settings types
            // are still added to the base.
            if (sourceSettings is IRFInputSourceSettings)
            {
                m_parameters.SourceSettings = sourceSettings as IRFInputSourceSettings;
            }
        }

        /// <summary>
        /// Called when the default state changes to Stop.
        /// </summary>
        public override void EnteringStoppedState()
        {
            // Clears the sequencer's progress or waiting message so that it does not stay on
            // screen after the stop.
            base.EnteringStoppedState();
            MeasurementStatusCondition(m_cisprMessageInfo, false);
        }

        /// <summary>
        /// Set up the measurement using information in the Parameter database
        /// </summary>
        public override void Setup()
        {
            base.Setup();

            // Update each of the source settings from our measurement parameters
            IRFInputSourceSettings rfSrcSettings = GetRFSettings();
            if (rfSrcSettings != null)
            {
                using (Sys.ISDB.BeginTransaction())
                {
                    CacheScalarParameters(rfSrcSettings);
                    CacheRangeParameters();
                    // The combined trace and the carrier power processing use the same multi-trace
                    // processing mode, so reference power and spectrum follow the same mode.
                    m_trace.MultiTraceProcessing = Parameters.TraceParameters.MultiTraceProcessing.Value;
                    m_carrierAmplProcessing.Processing = Parameters.TraceParameters.MultiTraceProcessing.Value;
                }

                // The sequencer must be back at range 0, tuning 0 before SetupSignalPath, because
                // that position is what selects SetupNewCache rather than UseExisting.
                ResetCISPRSequencer(); //resets currentRangePlanIndex

                SetupSignalPath(rfSrcSettings);

                // Clear the RBW flags and messages from the previous Setup before the range loop
                // sets them again.
                m_rbwDecreased = false;
                m_acqBwTooLarge_CISPRMode = false;
                m_rbwDecreasedMessage = null;
                m_acqBwTooLarge_CISPRModeMessage = null;

                double rangeSpan, rangeCenterFreq, unused;
                bool rbwDecreased;
                string[] formattedRbwString;

                foreach (CompleteRangeSettings rangeSettings in m_rangeSettings)
                {
                    // For a range from 1 GHz to 3 GHz this gives a span of 2 GHz centred at 2 GHz.
                    rangeSpan = rangeSettings.StopFrequency - rangeSettings.StartFrequency;
                    rangeCenterFreq = (rangeSettings.StopFrequency + rangeSettings.StartFrequency) / 2.0;

                    // Validation is done by Custom Validation Code inside GPRF Measurement
                    if (rangeSpan <= 0)
                    {
                        ResetCISPRSequencer();
                        MeasurementStatusCondition(m_setupFailureInfo, true);
                        return;
                    }

                    // The source reports the sampling frequency and acquisition span it would use
                    // for this range; these are written straight into the range settings that
                    // GetRanges receives next.
                    rfSrcSettings.GetSampleFreqAndSpanLimit(rangeSpan, rangeCenterFreq,
                        out rangeSettings.AcqSamplingFrequency, out rangeSettings.AcqSpan, out unused);
                    // May lower the range's resolution bandwidth in place, so the DSP plans with
                    // the clamped value.
                    rbwDecreased = IsRBWDecreased(rangeSettings);
                    if (rbwDecreased)
                    {
                        m_rbwDecreased = true;
                        // Only the first clamped range supplies the message, formatted as the
                        // number, its prefix, "Hz" and "in Range <name>".
                        if (m_rbwDecreasedMessage == null)
                        {
                            formattedRbwString = Parameters.CarrierResolutionBandwidth.ToStrings(rangeSettings.ResolutionBandwidth);
                            m_rbwDecreasedMessage = formattedRbwString[0] + formattedRbwString[1] + UnitsType.Hz.ToString() + " " + rangeSettings.RangeMessage;
                        }

                        // In spur mode a clamped bandwidth sets the too-large flag, and with it
                        // InternalProcessRecord skips all processing and only raises its
                        // condition.
                        if (rangeSettings.CISPRMode)
                        {
                            m_acqBwTooLarge_CISPRMode = true;
                            if (m_acqBwTooLarge_CISPRModeMessage == null)
                            {
                                m_acqBwTooLarge_CISPRModeMessage = rangeSettings.RangeMessage;
                            }
                        }
                    }
                } // end for each range

                try
                {
                    // The optimization is enabled unless a carrier reference is used with multiple
                    // ranges, which is exactly when CacheRangeParameters appends the Ref range.
                    bool enableSmartMixerOptimizationOnLastRange = ((m_whichReference != PowerReferenceSelection.Carrier) || (m_whichRanges == FrequencyRangeSelection.Single));
                    m_rangePlans = m_dsp.GetRanges(m_rangeSettings.ToArray(), enableSmartMixerOptimizationOnLastRange, (float)m_manualReferencePowerLevelWatts,
                        (float)m_carrierThresholdDbm, m_carrierFreq, m_carrierIntegBw);
                }
                catch (Exception unhandled)
                {
                    // Out of memory is rethrown; any other failure in planning resets the
                    // sequencer and ends Setup with the setup failure condition.
                    if (unhandled is OutOfMemoryException)
                    {
                        throw;
                    }

                    ResetCISPRSequencer();
                    MeasurementStatusCondition(m_setupFailureInfo, true);
                    return;
                }
                // The progress total is the sum of pieces times tunings over the ranges in spur
                // mode.
                m_cisprSequencer.SetProgressInfo(GetTotalCisprPieces());
                // When the sequencer needs more than one acquisition, the count is set to
                // Int32.MaxValue, so acquisitions continue until processing reports the last
                // piece.
                SetNumberAcquisitionsNeeded(m_cisprSequencer.MultiAcquisition ? Int32.MaxValue : 1);

                bool fastFrameInUseError;
                bool insufficientFastFramesError;
                // Programs the source for the sequencer's current range and tuning, which is range
                // 0, tuning 0 after the reset.
                SetupSource(rfSrcSettings, out fastFrameInUseError, out insufficientFastFramesError);
                m_parameters.MaxRealtimeSpan = rfSrcSettings.MaximumRealtimeSpan;

                // Computed after the plans exist, so ResetTraces and later trace resets use the
                // new total.
                m_tracePoints = ComputeTracePoints();
                // Sets the analysis length for the current (first) range plan;
                // SetupForNextMultiAcquisition repeats this when a new range starts.
                SetupAnalysisLength();

                MeasurementStatusCondition(m_fastFrameInUseInfo, fastFrameInUseError);
                // Raised only for a primary measurement with manual length, the same case in which
                // InternalProcessRecord skips processing.
                MeasurementStatusCondition(m_lengthNotAutoInfo, m_analysisLengthAuto == false && Primary);
                MeasurementStatusCondition(m_carrierNotFoundInfo, false);
                MeasurementStatusCondition(m_analysisFailureInfo, false);
                MeasurementStatusCondition(m_setupFailureInfo, false);
                // Clears conditions that InternalProcessRecord raises by number, so a new run
                // starts without them.
                MeasurementStatusCondition(1031, false);
                MeasurementStatusCondition(1029, false);
                m_compromisedCISPRMessage = null;
                m_fastFrameUsedByOtherMeasurementMsg = null;
                DisplayCisprWaitingMessage(false);
            }
        }


        /// <summary>
        /// Caches the scalar measurement parameters used during setup and processing.
        /// </summary>
        private void CacheScalarParameters(IRFInputSourceSettings rfSrcSettings)
        {
            // Enum, frequency and bandwidth values are cached as stored; the reference level is
            // read in watts and the carrier threshold in dBm to match what DSP GetRanges expects.
            m_whichRanges = m_parameters.WhichRanges.Value;
            m_whichSpurs = m_parameters.IncludeSpurs.Value;
            m_whichReference = m_parameters.PowerReference.Value;
            m_manualReferencePowerLevelWatts = m_parameters.ReferencePowerLevel.GetValue(UnitsType.W);
            m_carrierFreq = m_parameters.CarrierFrequency.Value;
            m_carrierIntegBw = m_parameters.CarrierIntegrationBandwidth.Value;
            m_carrierResolutionBw = m_parameters.CarrierResolutionBandwidth.Value;
            m_carrierDetector = m_parameters.CarrierDetector.Value;
            m_carrierThresholdDbm = m_parameters.CarrierThreshold.GetValue(UnitsType.dBm);
            m_carrierChannelWidth = m_parameters.CarrierChannelWidth.Value;
            m_singleRangeId = m_parameters.SelectedSingleRange.Value;
            // Turns the trace points selection into a count, for example 4001.
            m_numTracePointsPerRange = GetTracePoints(m_parameters.NumberTracePoints.Value);
            m_analysisLengthAuto = SystemParameters.AnalysisTiming.LengthRequested.Auto;

            // Read off cached info related to signal path.
            SignalPathSelection newVal = m_parameters.SignalPath.Value;
            // The nullable comparison makes the first call always create the signal path object;
            // later calls reuse it while the selection is unchanged.
            if (m_signalPath == null || m_signalPath != newVal)
            {
                m_signalPath = newVal;
                m_signalPathObject = GetSignalPathObject(rfSrcSettings);
            }
        }

        /// <summary>
        /// Builds the list of enabled range settings, including the carrier reference range.
        /// </summary>
        private void CacheRangeParameters()
        {
            m_rangeSettings.Clear();
            // Starting at Double.MinValue lets the first included range set the maximum.
            m_maxRBW = Double.MinValue;

            for (int i = 0; i < m_parameters.Ranges.Count; i++)
            {
                ISpuriousMeasurementRange range = m_parameters.Ranges[i];
                // A range is included when it is not null and is enabled, and either Multi mode is
                // active or, in Single mode, its name matches the selected range id.
                if (range != null && range.Enabled.Value == true && (
                    m_whichRanges == FrequencyRangeSelection.Multi || (m_whichRanges == FrequencyRangeSelection.Single && m_singleRangeId == range.RangeName)))
                {
                    CompleteRangeSettings crSettings = new CompleteRangeSettings();
                    crSettings.RangeName = range.RangeName;
                    // Keeps the index in the parameter Ranges list, because sorting changes
                    // positions and SpurSearch reports against the original range.
                    crSettings.SpuriousMeasurementRangeIndex = i;
                    crSettings.StartFrequency = range.StartFrequency.Value;
                    crSettings.StopFrequency = range.StopFrequency.Value;
                    crSettings.ResolutionBandwidth = (float)range.FilterBandwidth.Value;
                    crSettings.VideoBandwidth = range.VideoBandwidth.Value;
                    crSettings.VideoBandwidthEnabled = range.VideoBandwidthEnable.Value;
                    crSettings.RangeType = RangeType.UserSpecified;
                    crSettings.FilterShape = range.FilterShape.Value;
                    crSettings.Detector = range.Detector.Value;
                    crSettings.TracePoints = m_numTracePointsPerRange;
                    crSettings.AbsStart = range.AbsoluteLimitStart.Value;
                    crSettings.AbsStop = range.AbsoluteLimitStop.Value;
                    crSettings.RelStart = range.RelativeLimitStart.Value;
                    crSettings.RelStop = range.RelativeLimitStop.Value;
                    crSettings.TypeOfLimit = range.LimitTypeSelection.Value;
                    crSettings.CISPRMode = range.CISPRMode.Value;
                    m_rangeSettings.Add(crSettings);

                    m_maxRBW = Math.Max(m_maxRBW, crSettings.ResolutionBandwidth);
                }
            }

            // The reference range covers the carrier plus or minus half the channel width; a 1 GHz
            // carrier with a 10 MHz width gives 995 MHz to 1005 MHz. It has no limit values, and
            // its RBW also counts toward m_maxRBW.
            if (m_whichReference == PowerReferenceSelection.Carrier && m_whichRanges == FrequencyRangeSelection.Multi)
            {
                CompleteRangeSettings crSettings = new CompleteRangeSettings();
                crSettings.RangeName = "Ref";
                crSettings.StartFrequency = m_carrierFreq - m_carrierChannelWidth / 2;
                crSettings.StopFrequency = m_carrierFreq + m_carrierChannelWidth / 2;
                crSettings.ResolutionBandwidth = (float)m_carrierResolutionBw;
                crSettings.RangeType = RangeType.Reference;
                crSettings.FilterShape = Filter.RBW;
                crSettings.Detector = m_carrierDetector;
                crSettings.TracePoints = m_numTracePointsPerRange;
                m_rangeSettings.Add(crSettings);

                m_maxRBW = Math.Max(m_maxRBW, crSettings.ResolutionBandwidth);
            }

            // Sorts with CompareTo by start frequency, which sets the order in which ranges are
            // planned, acquired and placed in the trace.
            m_rangeSettings.Sort();

            // Lookup the carrier range index in list.
            int curIndex = 0;
            // Stays -1 when no Reference range exists; GetReferencePower and CollectReferencePower
            // treat that as having no carrier range.
            m_carrierRangeIndex = -1;
            foreach (RangeSettings crSettings in m_rangeSettings)
            {
                if (crSettings.RangeType == RangeType.Reference)
                {
                    m_carrierRangeIndex = curIndex;
                    break;
                }
                ++curIndex;
            }
            // The sequencer is told where the carrier range lies in the sorted order.
            m_cisprSequencer.CarrierRangePlanIndex = m_carrierRangeIndex;
        }

        /// <summary>
        /// Process the Record Handling for both single record and multi record mode
        /// The templated ProcessRecord handles using proper source via context swapping
        /// within the IsdbLock.
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets,
                IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            // Defaults to true; only the partial-results branch at the end sets it to false.
            lastInRecordSet = true;
            // Stays Aborted unless processing completes at least one record without error.
            ProcessDataResult result = ProcessDataResult.Aborted;

            //If this has gotten called, it must have because an acquisition is complete.
            RemoveCisprWaitingMessage();

            // Iterate through the datasets
            bool rangeComplete = false;
            bool lastInMeasurement = false;
            bool recordDone = false;
            bool hasException = false;
            String errorMessage = null;
            int numberDatasets = 1;
            bool expectingMoreData = false;
            bool noData = true;

            IRFInputDataSettings dataSettings = null;
            IIQData iqData = null;
            RangePlan curRangePlan = null;
            CompleteRangeSettings curRangeSettings = null;
            int result_tIndex = -1;
            int result_rpIndex = -1;

            bool spectrumUpdated = false;
            bool dataSetDone = false;

            // A primary measurement with a manual analysis length processes nothing, so noData
            // stays true, the sequencer is reset and the result is Aborted.
            if (m_analysisLengthAuto || Primary == false)
            {
                // Skips the record when Setup found a spur-mode range whose span forced a smaller
                // RBW.
                if (m_acqBwTooLarge_CISPRMode == false)
                {
                    // Both are null when the sequencer's range index is past the plans or its
                    // tuning index is past the plan's tunings.
                    curRangePlan = GetCurrentRangePlan();
                    curRangeSettings = GetCurrentRangeSettings();
                    if (curRangePlan != null && curRangeSettings != null)
                    {
                        // The record data is taken for the span of the current tuning in the
                        // current range plan.
                        iqData = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, curRangePlan.TuningSpan[m_cisprSequencer.TuningIndex]);
                        if (iqData != null)
                        {
                            // cast record's settings as a RF Input settings object
                            dataSettings = iqData.GetDataSettingsObject() as IRFInputDataSettings;
                            if (dataSettings != null)
                            {
                                try
                                {
                                    // Set when the window cannot be found, on a DSP error, or
                                    // while waiting for more data; it keeps the carrier-reference
                                    // collection and noData = false from running.
                                    bool stopProcessing = false;

                                    //Loop through the CISPR data pieces
                                    while (!recordDone)
                                    {
                                        int windowStart;
                                        int cisprAcqLength;
                                        double analysisStartTime;

                                        //Determine the Acquisition offset, length, and analysis offsets
                                        if (!GetMyAnalysisWindow(iqData, dataSettings, out windowStart, out cisprAcqLength,
                                            out analysisStartTime, out numberDatasets))
                                        {
                                            stopProcessing = true;
                                            break;
                                        }

                                        //If the acqLength is not the original VBW length, recalc it
                                        int analysisLength = m_cisprSequencer.GetAcquisitionLength(dataSettings.SamplingFrequency);
                                        cisprAcqLength = VBW_Helper.GetValidVBWLength(this, cisprAcqLength, analysisLength,
                                            curRangeSettings.VideoBandwidthEnabled, curRangeSettings.RangeMessage);

                                        int acqStart;
                                        // The chunk processor splits the window into chunks sized
                                        // by the plan's samples for this tuning; the adjusted
                                        // start it returns is not used afterwards.
                                        m_chunkProcessor.Setup(curRangePlan.Samples[m_cisprSequencer.TuningIndex], cisprAcqLength, windowStart, out acqStart);
                                        // Starting at -1 skips the trace read on the first chunk;
                                        // each later chunk first saves the trace at the current
                                        // offset and then increments it. With three chunks, reads
                                        // happen at offsets 0 and 1, and the final read after the
                                        // loop uses offset 2.
                                        int traceOffset = -1;

                                        bool videoAveragingReady = false;
                                        bool videoAveragingError = false;
                                        int chunkStart;
                                        int chunkLength;
                                        bool valid = m_chunkProcessor.GetNext(out chunkStart, out chunkLength);
                                        // The chunk loop ends when the processor has no more
                                        // chunks or when the carrier-not-found case ends averaging
                                        // early.
                                        while (valid && !videoAveragingError)
                                        {
                                            //Check for analysis abort
                                            if (Aborting)
                                            {
                                                return ProcessDataResult.Aborted;
                                            }

                                            //If video averaging trace in not first, save it off
                                            if (traceOffset >= 0)
                                            {
                                                m_dsp.GetTrace(m_spectrumArray, m_cisprSequencer.CurrentRangePlanIndex, m_cisprSequencer.TuningIndex, traceOffset, curRangeSettings.Detector);
                                            }

                                            ++traceOffset;

                                            //Get the IQ data
                                            if (iqData.GetData(chunkStart, chunkLength, m_iqData))
                                            {
                                                // initialize the dsp
                                                m_dsp.Init(m_cisprSequencer.CurrentRangePlanIndex, numberDatasets);

                                                // Give the data to the DSP to process
                                                DSPLErrorCode err = m_dsp.SetData(m_iqData, m_cisprSequencer.CISPRDataSetIndex, m_cisprSequencer.TuningIndex, m_cisprSequencer.CurrentRangePlanIndex);

                                                switch (err)
                                                {
                                                    case DSPLErrorCode.kOk:
                                                        videoAveragingReady = true;
                                                        break;
                                                    // A missing carrier is not fatal on the Reference
                                                    // range: the error is recorded for
                                                    // GetReferencePower, averaging stops and the trace
                                                    // is still read. On any other range it counts as an
                                                    // analysis failure.
                                                    case DSPLErrorCode.kInvalidCarrierFromSmartToneCarrierFrequency:
                                                        if (curRangeSettings.RangeType == RangeType.Reference)
                                                        {
                                                            m_carrierNotFoundError = true;
                                                            videoAveragingError = true;
                                                            videoAveragingReady = true;
                                                        }
                                                        else
                                                        {
                                                            hasException = true;
                                                            stopProcessing = true;
                                                        }
                                                        break;
                                                    default:
                                                        hasException = true;
                                                        stopProcessing = true;
                                                        break;
                                                }

                                                // Leaves the chunk loop; the check after it then
                                                // leaves the piece loop as well.
                                                if (stopProcessing)
                                                {
                                                    break;
                                                }
                                            }

                                            valid = m_chunkProcessor.GetNext(out chunkStart, out chunkLength);
                                        }

                                        if (stopProcessing)
                                        {
                                            break;
                                        }

                                        // The indexes are captured before NextData advances the
                                        // sequencer, because the trace placement and spur search
                                        // below must use the piece just processed.
                                        result_tIndex = m_cisprSequencer.TuningIndex;
                                        result_rpIndex = m_cisprSequencer.CurrentRangePlanIndex;

                                        // At the first tuning of a range the per-range length
                                        // restarts. With a carrier reference, a range sorted at or
                                        // before the carrier range (or any range when none exists)
                                        // is marked NoReference; for manual or no reference, the
                                        // reference is collected, which CollectReferencePower
                                        // limits to range 0, tuning 0 when the carrier index is
                                        // -1.
                                        if (m_cisprSequencer.IsFirstTuning)
                                        {
                                            m_traceLengthThisRange = 0;
                                            if (m_whichReference == PowerReferenceSelection.Carrier)
                                            {
                                                if (m_carrierRangeIndex < 0 || result_rpIndex <= m_carrierRangeIndex)
                                                    m_refPowerStatus = ReferencePowerStatus.NoReference;
                                            }
                                            else
                                                CollectReferencePower(result_rpIndex, result_tIndex);
                                        }

                                        // Compares the datasets found in the record with the
                                        // number the sequencer needs for a complete piece.
                                        bool datasetsComplete = (numberDatasets >= m_cisprSequencer.NumberCISPRDatasets);

                                        // A secondary measurement that uses fast frame and is
                                        // short of datasets waits for more data: processing stops
                                        // and condition 1031 is raised with the first affected
                                        // range.
                                        expectingMoreData = (((datasetsComplete == false) && (Primary == false)) &&
                                            m_cisprSequencer.UsingFastFrame);

                                        // A primary measurement that is short of datasets is
                                        // flagged with the first affected range's message, but
                                        // processing continues.
                                        bool acquisitionMissed = ((datasetsComplete == false) && (Primary == true));
                                        if (acquisitionMissed && m_compromisedCISPRMessage == null && curRangeSettings != null)
                                        {
                                            m_compromisedCISPRMessage = curRangeSettings.RangeMessage;
                                        }
                                        MeasurementStatusCondition(1029, acquisitionMissed, m_compromisedCISPRMessage);

                                        if (expectingMoreData)
                                        {
                                            // Expecting more data for CISPR with fast frame
                                            stopProcessing = true;
                                            break;
                                        }

                                        // Advances the sequencer and reports whether the range,
                                        // the whole measurement, the dataset and the record are
                                        // finished.
                                        m_cisprSequencer.NextData(iqData, out rangeComplete, out lastInMeasurement, out dataSetDone, out recordDone);

                                        string progressMessage;
                                        if (m_cisprSequencer.GetProgressMessage(out progressMessage))
                                        {
                                            MeasurementStatusCondition(m_cisprMessageInfo, progressMessage != null, progressMessage);
                                        }

                                        //If there is valid data to gather: run the a spectrum average measurement on it
                                        if (dataSetDone)
                                        {
                                            double startFreq = curRangePlan.TraceStartFrequency[result_tIndex];
                                            double stopFreq = curRangePlan.TraceStopFrequency[result_tIndex];

                                            // A tuning whose centre lies outside the source's
                                            // allowed centre frequency range adds nothing to the
                                            // trace or the spur search.
                                            if (IsTuningValid((startFreq + stopFreq) / 2.0))
                                            {
                                                m_timeSpan = (NumberAcquisitionsNeeded == 1) ?
                                                    new AcquisitionTimeSpan(iqData.Timestamp, analysisStartTime, cisprAcqLength / dataSettings.SamplingFrequency, iqData.ID, iqData.RecordSetID) :
                                                    AcquisitionTimeSpan.InvalidTimeSpan;

                                                // When the DSP never accepted data, the tuning's
                                                // slot is filled with NaN of the planned length, so
                                                // the offsets of later tunings stay aligned.
                                                if (videoAveragingReady)
                                                {
                                                    m_dsp.GetTrace(m_spectrumArray, result_rpIndex, result_tIndex, traceOffset, curRangeSettings.Detector);
                                                }
                                                else
                                                {
                                                    m_spectrumArray.Count = curRangePlan.Points[result_tIndex];
                                                    for (int i = 0; i < m_spectrumArray.Count; ++i)
                                                        m_spectrumArray[i] = Single.NaN;
                                                }

                                                // The trace, spur and limit results for this piece
                                                // are written inside one ISDB transaction.
                                                using (ITransaction transaction = Sys.ISDB.BeginTransaction())
                                                {
                                                    //Now that a valid acquisition was performed - don't "Stop"..
                                                    spectrumUpdated = true;

                                                    // Get the current trace offset
                                                    var traceCurrentOffset = GetTraceOffset(result_rpIndex, result_tIndex);

                                                    // Update the algorithm.
                                                    m_iTrace.AddSpectrum(m_spectrumArray, traceCurrentOffset, m_timeSpan, startFreq, stopFreq, lastInMeasurement, rangeComplete);
                                                    m_traceLengthThisRange += m_spectrumArray.Count;

                                                    // If a valid RF measurement and not the reference range, spur search...
                                                    if (videoAveragingReady && curRangeSettings.RangeType != RangeType.Reference)
                                                    {
                                                        //Do spur search only once...
                                                        if (rangeComplete)
                                                        {
                                                            int traceOrigin0 = GetTraceOffset(result_rpIndex, 0);
                                                            m_results.SpurSearch(traceOrigin0, m_traceLengthThisRange,
                                                                curRangeSettings.SpuriousMeasurementRangeIndex, m_refPowerDbm, m_refPowerStatus, m_timeSpan);
                                                        }
                                                    }

                                                    if (rangeComplete)
                                                    {
                                                        m_traceLengthThisRange = 0;
                                                    }

                                                    // On the last piece the limit result is Pass only
                                                    // when every collected spur passes.
                                                    if (lastInMeasurement)
                                                    {
                                                        PassFail allPass = ((ISpuriiInternal)m_results.SpurCollection).AllPass ? 
                                                            PassFail.Pass : PassFail.Fail;
                                                        m_results.LimitTestResult.SetValue(allPass, m_timeSpan);
                                                    }
                                                } // END USING
                                            } // END TUNING VALID
                                        } // END DATASET DONE
                                    }

                                    // The carrier reference is collected after each finished
                                    // record, but CollectReferencePower acts only when the
                                    // processed range is the carrier range.
                                    if (!stopProcessing)
                                    {
                                        if (m_whichReference == PowerReferenceSelection.Carrier)
                                        {
                                            CollectReferencePower(result_rpIndex, result_tIndex);
                                        }
                                        noData = false;
                                    }
                                }
                                catch (Exception unhandled)
                                {
                                    // Out of memory is rethrown; DSP wrapper exceptions supply
                                    // their message to the failure condition, and any other
                                    // exception sets the failure without a message.
                                    if (unhandled is OutOfMemoryException)
                                    {
                                        throw;
                                    }
                                    DSPLWrapperException dsplExcept = unhandled as DSPLWrapperException;
                                    if (dsplExcept != null)
                                        errorMessage = dsplExcept.Message;
                                    hasException = true;
                                }
                            } // END IF DataSettings isNotNull
                        } // END IF Data isNotNull
                    } // END IF CurSettings isNotNull
                } // END IF (acqBwTooLargeButCisprMode == false)
            } // END IF Analysis length is auto or secondary acquisition

            // Any record that produced no usable data restarts the sequence from the first range
            // and tuning.
            if (noData)
            {
                ResetCISPRSequencer();
            }

            if (expectingMoreData && m_fastFrameUsedByOtherMeasurementMsg == null && curRangeSettings != null)
            {
                m_fastFrameUsedByOtherMeasurementMsg = curRangeSettings.RangeMessage;
            }
            MeasurementStatusCondition(1031, expectingMoreData, m_fastFrameUsedByOtherMeasurementMsg);

            // The failure condition is updated only on an error or at the end of the measurement,
            // so an earlier failure stays visible until one of those happens.
            if (hasException || lastInMeasurement)
            {
                MeasurementStatusCondition(m_analysisFailureInfo, hasException, errorMessage);
            }

            // An RBW more than 10% above the request raises condition 1002; for example, a 100 kHz
            // request achieved as 115 kHz exceeds the 110 kHz allowance.
            string additionalInfoRBW = String.Empty;
            bool rbwIncreased = false;
            if (curRangePlan != null && curRangeSettings != null)
            {
                rbwIncreased = RBWIncreased(curRangePlan.ActualRBW,
                    curRangeSettings.ResolutionBandwidth, ref additionalInfoRBW);
            }
            MeasurementStatusCondition(1002, rbwIncreased, additionalInfoRBW);

            // Condition 1004 is raised when the achieved RBW is not below 1.1 times the limit for
            // the record's acquisition bandwidth.
            bool acqBwAchieved = true;
            if (curRangePlan != null && dataSettings != null)
            {
                acqBwAchieved = RBWAchieved(curRangePlan.ActualRBW, dataSettings.AcquisitionBandwidth);
            }
            MeasurementStatusCondition(1004, !acqBwAchieved);

            // The decreased-RBW condition is not shown for a spur-mode range, which reports its
            // case through condition 1030 instead.
            bool rbwDecreased = (m_rbwDecreased &&
                (curRangeSettings == null || curRangeSettings.CISPRMode == false));
            string rbwDecreasedMsg = rbwDecreased ? m_rbwDecreasedMessage : null;
            MeasurementStatusCondition(1003, rbwDecreased, rbwDecreasedMsg);

            MeasurementStatusCondition(1030, m_acqBwTooLarge_CISPRMode, m_acqBwTooLarge_CISPRModeMessage);

            if (dataSetDone)
            {
                //Just in case it got in a state of wait for data reading.
                DisplayCisprWaitingMessage(false);
            }

            // Determine overall lastInMeasurement result
            if (hasException || noData)
            {
                result = ProcessDataResult.Aborted;
            }
            else if (lastInMeasurement)
            {
                lastInRecordSet = true;
                // The end of the measurement gives full or partial results depending on whether
                // the trace reports itself fully filled.
                result = m_iTrace.FullResultsComplete ?
                    ProcessDataResult.FullResultsComplete : ProcessDataResult.PartialResults;
            }
            else
            {
                // More pieces remain, so the record set is not finished and the result is partial.
                lastInRecordSet = false;
                // if we're running long spectra, we need to keep acquiring even though we've got partial results
                result = ProcessDataResult.PartialResults;
                // Marks partial results where no spectrum was added, for example while waiting for
                // fast frame data.
                if (spectrumUpdated == false)
                    result |= ProcessDataResult.SpectrumNotUpdated;
            }

            return result;
        }

        /// <summary>
        /// Setup for the next multi-acquisition
        /// </summary>
        public override void SetupForNextMultiAcquisition()
        {
            // When no new tuning starts, both stay false, so the fast frame condition is cleared
            // below.
            bool fastFrameInUseError = false;
            bool insufficientFastFramesError = false;

            // A new range may need a different sampling rate, so its analysis length is
            // recomputed.
            if (m_cisprSequencer.IsNewRange)
            {
                SetupAnalysisLength();
            }

            // A new tuning needs the source retuned; the signal path reuses its cache unless the
            // sequencer is back at range 0, tuning 0.
            if (m_cisprSequencer.IsNewTuning)
            {
                IRFInputSourceSettings rfSrcSettings = GetRFSettings();
                if (rfSrcSettings != null)
                {
                    SetupSignalPath(rfSrcSettings);
                    SetupSource(rfSrcSettings, out fastFrameInUseError, out insufficientFastFramesError);
                }
            }
            MeasurementStatusCondition(m_fastFrameInUseInfo, fastFrameInUseError);
        }
        #endregion

        #region --Private Methods--
        /// <summary>
        /// Create the traces used in this measurement
        /// </summary>
        private void CreateTrace()
        {
            // Both processors are registered for disposal and bound to the parameter and result
            // cells, so CreateCells must have created those first.
            this.MakeDisposable(m_trace = new SpectrumTrace());
            m_iTrace = m_trace;

            m_trace.Parameters = Parameters.TraceParameters;
            m_trace.Result = Results.Waveform;

            this.MakeDisposable(m_carrierAmplProcessing = new ScalarProcessing());
            m_carrierAmplProcessing.ProcessedParameters = Parameters.TraceParameters;
            m_carrierAmplProcessing.Result = Results.ReferencePower;
        }

        /// <summary>
        /// Reset the variables associated with the CISPR data sequencing.
        /// </summary>
        private void ResetCISPRSequencer()
        {
            // Returns the sequencer to the first range and tuning and clears the per-range length
            // and any pending carrier error.
            m_cisprSequencer.Reset();
            m_traceLengthThisRange = 0; //Initialize the current trace length (from CISPR datasets)
            m_carrierNotFoundError = false;
        }

        /// <summary>
        /// Sets up acquisition length in main code area.
        /// </summary>
        private void SetupAnalysisLength()
        {
            // The guard covers both null plans and a range index already past the last plan.
            if (m_cisprSequencer.CurrentRangePlanIndex < RangePlansLength)
            {
                RangePlan rangePlan = GetCurrentRangePlan();
                if (rangePlan != null)
                {
                    // For a 1000-sample window at 1 MHz this sets (1000 + 1) / 1e6 = 1.001 ms.
                    m_windowLength = m_cisprSequencer.GetAcquisitionLength(rangePlan.SamplingRate);
                    //We add one sample to account for the algorithm dropping 1 sample.
                    SetAnalysisLength((m_windowLength + 1) / rangePlan.SamplingRate, 0);
                }
            }
        }

        /// <summary>
        /// Sets up srcSettings at proper iteration
        /// </summary>
        private void SetupSource(IRFInputSourceSettings srcSettings, 
            out bool fastFrameInUseError, out bool insufficientFastFramesError)
        {
            fastFrameInUseError = false;
            insufficientFastFramesError = false;

            // Does nothing when the sequencer is past the plans; the fast frame errors then stay
            // false.
            if (m_cisprSequencer.CurrentRangePlanIndex < RangePlansLength)
            {
                // called to setup source at this iteration and also in SetupForNextMultiAcq
                RangePlan rangePlan = GetCurrentRangePlan();
                // GetCurrentRangePlan already returns null when the tuning index is out of range;
                // this check repeats the bound before the tuning arrays are indexed.
                if (rangePlan != null && m_cisprSequencer.TuningIndex < rangePlan.TuningFrequency.Count)
                {
                    srcSettings.CenterFrequency.Value = rangePlan.TuningFrequency[m_cisprSequencer.TuningIndex];
                    srcSettings.Span.Value = rangePlan.TuningSpan[m_cisprSequencer.TuningIndex];
                    // Multiple acquisitions are requested when Setup set the acquisition count
                    // above one.
                    srcSettings.MultipleAcquisitions.Value = NumberAcquisitionsNeeded > 1;

                    // The sequencer configures fast frame on the source and reports whether it is
                    // used elsewhere or has too few frames.
                    m_cisprSequencer.SetupFastFrame(srcSettings as IFastFrame, 
                        out fastFrameInUseError, out insufficientFastFramesError);
                }
            }
        }

        private void SetupSignalPath(IRFInputSourceSettings srcSettings)
        {
            // A new signal path cache is built only at range 0, tuning 0; every later tuning
            // reuses it.
            m_signalPathObject.SignalPathAlgorithm = (m_cisprSequencer.CurrentRangePlanIndex == 0 && 
                m_cisprSequencer.TuningIndex == 0) ? SignalPathAlgorithm.SetupNewCache : 
                    SignalPathAlgorithm.UseExisting;

            // Uses the largest RBW over all ranges, so one setting serves every range.
            m_signalPathObject.MeasurementBandwidth = m_maxRBW;

            srcSettings.SetSignalPathObject(m_signalPathObject);
        }

        /// <summary>
        /// Add up the number of data points to display in all traces.
        /// </summary>
        /// <returns>Trace point count</returns>
        private int ComputeTracePoints()
        {
            // For plans with points [801, 801] and [801] the total is 2403; with null plans it is
            // 0.
            int count = 0;

            if (m_rangePlans != null)
            {
                foreach (RangePlan rangePlan in m_rangePlans)
                {
                    foreach (int tracePoints in rangePlan.Points)
                    {
                        count += tracePoints;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Grabs appropriate analysis window from record and processes it.
        /// </summary>
        /// <param name="record">record containing data to run measurement on</param>
        /// <param name="dataSettings">source settings at time of acquisition</param>
        /// <param name="acqStart">return parameter for adjusted acquisition start from point of overload, .</param>
        /// <param name="analysisLength">return parameter for adjusted acquisition length while using point of overload</param>
        /// <param name="analysisStartTime">return parameter for time at which analysis starts</param>
        /// <param name="actualCisprPieces">return parameter for the number of CISPR pieces in the record</param>
        /// <returns>true for success, false for failure</returns>
        private bool GetMyAnalysisWindow(IRecord record, IRFInputDataSettings dataSettings, out int acqStart,
            out int analysisLength, out double analysisStartTime, out int actualCisprPieces)
        {
            // Defaults to one piece, and stays there when the base window cannot be found.
            actualCisprPieces = 1;

            int desiredStart, desiredLength, windowStart, scallopLoss;
            bool complete;
            // The base window is computed from the sample period and the record's acquisition
            // samples; only the start, analysis length and start time are passed on.
            bool result = GetAnalysisWindow(record, (1.0 / dataSettings.SamplingFrequency),
                (int)dataSettings.AcquisitionSamples, 0, 3,
                -1, out acqStart, out desiredStart, out desiredLength, out analysisLength, out windowStart,
                out scallopLoss, out complete, out analysisStartTime, 0.0);

            if (result)
            {
                // The number of spur pieces in the record is counted from the adjusted acquisition
                // start, and the sequencer then narrows the start, length and time for the current
                // piece.
                actualCisprPieces = m_cisprSequencer.GetActualCisprPieces(record, dataSettings, acqStart);
                bool cacheDataIsValid;
                result = m_cisprSequencer.GetAnalysisWindow(dataSettings, ref acqStart, ref analysisLength,
                    ref analysisStartTime, out cacheDataIsValid);
            }

            return result;
        }

        /// <summary>
        /// Gets the current range plan.
        /// </summary>
        private RangePlan GetCurrentRangePlan()
        {
            // Returns null when the range index is past the plans or the tuning index is past that
            // plan's tunings; the sequencer also reads plans through this method.
            RangePlan result = null;
            int currentRangePlanIndex = m_cisprSequencer.CurrentRangePlanIndex;
            if (currentRangePlanIndex < RangePlansLength)
            {
                if (m_cisprSequencer.TuningIndex < m_rangePlans[currentRangePlanIndex].TuningFrequency.Count)
                {
                    result = m_rangePlans[currentRangePlanIndex];
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the current range settings.
        /// </summary>
        private CompleteRangeSettings GetCurrentRangeSettings()
        {
            CompleteRangeSettings result = null;

            int currentRangePlanIndex = m_cisprSequencer.CurrentRangePlanIndex;
            // Uses the range plan index, which relies on m_rangeSettings and m_rangePlans having
            // the same order.
            if (currentRangePlanIndex < m_rangeSettings.Count)
            {
                result = m_rangeSettings[currentRangePlanIndex];
            }

            return result;
        }

        /// <summary>
        /// Query the source, which is determined at "Setup-time" to be the first enabled source.
        /// </summary>
        private bool IsTuningValid(double cf)
        {
            // Treats the tuning as valid when no RF settings are available; otherwise both bounds
            // of the centre frequency range are inclusive.
            bool result = true;
            IRFInputSourceSettings sourceSettings = GetRFSettings();
            if (sourceSettings != null)
            {
                double low, high;
                sourceSettings.CenterFrequency.GetRange(out low, out high);
                result = (cf >= low && cf <= high);
            }
            return result;
        }

        /// <summary>
        /// Get the length of <see cref="m_rangePlans"/> safely, i.e. avoid error when accessing Length on null cast as Array.
        /// </summary>
        private int RangePlansLength
        {
            get { return m_rangePlans == null ? 0 : m_rangePlans.Length; }
        }

        /// <summary>
        /// Returns the same value as RangePlansLength.
        /// </summary>
        private int GetRangePlanLength() { return RangePlansLength; }

        /// <summary>
        /// Checks whether the actual RBW is more than 10% above the requested RBW.
        /// </summary>
        private bool RBWIncreased(double actualRBW, double desiredRBW, ref string additionalMessage)
        {
            bool increased = false;
            // For a 100 kHz request, any actual RBW above 110 kHz counts as increased, and the
            // message gets the formatted actual value with "Hz".
            if (actualRBW > desiredRBW * 1.1)
            {
                increased = true;
                string[] formattedRbwString = m_parameters.CarrierChannelWidth.ToStrings(actualRBW);
                additionalMessage = formattedRbwString[0] + formattedRbwString[1] + UnitsType.Hz.ToString();
            }
            return increased;
        }

        /// <summary>
        /// Checks whether the actual RBW is within the limit allowed by the acquisition span.
        /// </summary>
        private bool RBWAchieved(double actualRBW, double acqSpan)
        {
            // With a 40 MHz acquisition bandwidth the limit is 10 MHz, so an RBW below 11 MHz
            // counts as achieved.
            return actualRBW < MaxRBW(acqSpan) * 1.1;
        }

        private Zalrotor.RF.Lancer.Sources.IRFInputSourceSignalPath GetSignalPathObject(
                Zalrotor.RF.Lancer.Sources.IRFInputSourceSettings rfSS)
        {
            // Auto is the default; the Auto case and any unlisted selection leave it unchanged.
            Zalrotor.RF.Lancer.Sources.SignalPathType signalPathType =
                Zalrotor.RF.Lancer.Sources.SignalPathType.Auto;
            // Only called after CacheScalarParameters has assigned m_signalPath, so Value has a
            // value here.
            switch (m_signalPath.Value)
            {
                case SignalPathSelection.MaximizeDynamicRange:
                    signalPathType = Zalrotor.RF.Lancer.Sources.SignalPathType.MaximizeDynamicRange;
                    break;
                case SignalPathSelection.MinimizeNoise:
                    // The minimize-noise selection maps to the source's lowest-noise path type.
                    signalPathType = Zalrotor.RF.Lancer.Sources.SignalPathType.LowestNoise;
                    break;
                case SignalPathSelection.MinimizeSweep:
                    signalPathType = Zalrotor.RF.Lancer.Sources.SignalPathType.MinimizeSweep;
                    break;
                case SignalPathSelection.Auto:
                    break;
            }
            return rfSS.CreateSignalPathObject(signalPathType);
        }

        private int GetTracePoints(TracePoints tracePoints)
        {
            // Any selection not listed falls back to 801 points.
            int tracePointsInt = 801;
            switch (tracePoints)
            {
                case TracePoints.Points801:
                    tracePointsInt = 801;
                    break;
                case TracePoints.Points2401:
                    tracePointsInt = 2401;
                    break;
                case TracePoints.Points4001:
                    tracePointsInt = 4001;
                    break;
                case TracePoints.Points8001:
                    tracePointsInt = 8001;
                    break;
                case TracePoints.Points10401:
                    tracePointsInt = 10401;
                    break;
            }
            return tracePointsInt;
        }

        /// <summary>
        /// Gets the IFastFrame interface, or null.
        /// </summary>
        private IFastFrame GetFastFrameControl()
        {
            // Null when the current RF settings are missing or do not support fast frame.
            return GetRFSettings() as IFastFrame;
        }

        /// <summary>
        /// Gets whether or not the setup source has the fast frame option.
        /// </summary>
        private bool FastFrameAvailable
        {
            get
            {
                // False when there is no fast frame control at all.
                bool result = false;
                IFastFrame fastFrame = GetFastFrameControl();
                if (fastFrame != null)
                {
                    result = fastFrame.Available.Value;
                }
                return result;
            }
        }

        /// <summary>
        /// Gets the current reference power.
        /// </summary>
        private void GetReferencePower(out double refPowerDbm,
            out ReferencePowerStatus refPowerStatus)
        {
            // Defaults to 0 dBm and NoReference; only a carrier power actually read, or a manual
            // level, sets Valid.
            refPowerDbm = 0;
            refPowerStatus = ReferencePowerStatus.NoReference;
            AcquisitionTimeSpan timeSpan = m_timeSpan;
            switch (m_whichReference)
            {
                case PowerReferenceSelection.Carrier:
                    {
                        // With no carrier range the carrier case leaves the defaults and adds
                        // nothing to the processor.
                        if (m_carrierRangeIndex >= 0)
                        {
                            // A missing carrier adds NaN to the processing and returns with the
                            // status NoReference and 0 dBm.
                            if (m_carrierNotFoundError)
                            {
                                m_carrierAmplProcessing.Add(Double.NaN, timeSpan, UnitsType.W);
                                return;
                            }

                            // The carrier power is added in watts, and the dBm value is read back
                            // from the ReferencePower result that the processor writes to.
                            double carrierPower = m_dsp.GetCarrierPower(m_carrierRangeIndex);
                            refPowerStatus = ReferencePowerStatus.Valid;
                            m_carrierAmplProcessing.Add(carrierPower, timeSpan, UnitsType.W);
                            refPowerDbm = m_results.ReferencePower.GetValue(UnitsType.dBm);
                        }
                        break;
                    }
                case PowerReferenceSelection.Manual:
                    // The manual level is written without a time span and read back in dBm, so a 1
                    // mW level gives 0 dBm.
                    m_results.ReferencePower.SetValue(m_manualReferencePowerLevelWatts, AcquisitionTimeSpan.InvalidTimeSpan, UnitsType.W);
                    refPowerDbm = m_results.ReferencePower.GetValue(UnitsType.dBm);
                    refPowerStatus = ReferencePowerStatus.Valid;
                    break;
                case PowerReferenceSelection.None:
                    // With no reference the result is invalidated and the defaults of 0 dBm and
                    // NoReference are returned.
                    m_results.ReferencePower.Invalidate();
                    break;
            }
        }

        private void CollectReferencePower(int currentRangePlanIndex, int currentTuningPlanIndex)
        {
            // With no carrier range (-1) this matches only range 0, tuning 0; with a carrier index
            // of 0 it matches every tuning of range 0; with an index of 2 it matches any tuning of
            // range 2.
            bool isCarrierRangeIndex = ((m_carrierRangeIndex <= 0 && currentRangePlanIndex == 0 && currentTuningPlanIndex == 0)
                || currentRangePlanIndex == m_carrierRangeIndex);
            if (isCarrierRangeIndex)
            {
                GetReferencePower(out m_refPowerDbm, out m_refPowerStatus);
                // The carrier-not-found condition is reported for this collection and then
                // cleared, so it does not carry over to the next one.
                MeasurementStatusCondition(m_carrierNotFoundInfo, m_carrierNotFoundError);
                m_carrierNotFoundError = false;
            }
        }

        /// <summary>
        /// Gets the trace offset based on the rangeIndex and the tuningIndex
        /// </summary>
        /// <param name="rangeIndex"></param>
        /// <param name="tuningIndex"></param>
        /// <returns></returns>
        private int GetTraceOffset(int rangeIndex, int tuningIndex)
        {
            // With plans of points [801, 801] and [801, 801, 801], range 1 tuning 2 gives 1602 +
            // 1602 = 3204.
            int traceOffset = 0;

            // A range index at or past the last plan gives offset 0.
            if (rangeIndex < m_rangePlans.Length)
            {
                // Get the start offset for the range
                for (int rangePlan = 0; rangePlan < rangeIndex; rangePlan++)
                {
                    // Get the number of tunings independent of the size as they can be
                    // different sizes...
                    RangePlan currentRangePlan = m_rangePlans[rangePlan];
                    for (int tunings = 0; tunings < currentRangePlan.Points.Count; tunings++)
                    {
                        traceOffset += currentRangePlan.Points[tunings];
                    }
                }

                // Get the trace offset within this tuning
                RangePlan resultRangePlan = m_rangePlans[rangeIndex];
                // A null plan adds no tuning offset within the range.
                if (resultRangePlan != null)
                {
                    for (int tuning = 0; tuning < tuningIndex; tuning++)
                    {
                        traceOffset += resultRangePlan.Points[tuning];
                    }
                }
            }

            // Return it.
            return traceOffset;
        }

        private int GetTotalCisprPieces()
        {
            // Only ranges in spur mode count, each as pieces times tunings; 4 pieces over 3
            // tunings add 12.
            int result = 0;
            if (m_rangePlans != null)
            {
                int curIndex = 0;
                foreach (RangePlan curRangePlan in m_rangePlans)
                {
                    // The settings are read by the same index as the plan, so both lists must be
                    // parallel.
                    CompleteRangeSettings curSettings = m_rangeSettings[curIndex++];
                    if (curSettings != null && curSettings.CISPRMode)
                    {
                        result += curRangePlan.NumberOfPieces * curRangePlan.TuningFrequency.Count;
                    }
                }
            }
            return result;
        }

        private void DisplayCisprWaitingMessage(bool removeOnFirst)
        {
            string message;
            // The sequencer decides whether the message changes; a null message clears the
            // condition.
            if (m_cisprSequencer.GetWaitForDataMessage(removeOnFirst, out message))
                MeasurementStatusCondition(m_cisprMessageInfo, message != null, message);
        }
        private void RemoveCisprWaitingMessage()
        {
            // The condition is cleared only when the sequencer actually had a waiting message to
            // remove.
            bool removed = m_cisprSequencer.RemoveWaitForDataMessage();
            if (removed)
            {
                MeasurementStatusCondition(m_cisprMessageInfo, false);
            }
        }

        private bool IsRBWDecreased(RangeSettings rangeSettings)
        {
            // With a 40 MHz acquisition span the limit is 10 MHz; a 20 MHz request is lowered in
            // place to 10 MHz and the method returns true.
            double resBW = MaxRBW(rangeSettings.AcqSpan);
            bool rbwDecreased = rangeSettings.ResolutionBandwidth > resBW;

            // limit the resolution bandwidth
            if (rbwDecreased)
            {
                rangeSettings.ResolutionBandwidth = (float)resBW;
            }

            return rbwDecreased;
        }

        private double MaxRBW(double acqBW)
        {
            // The limit is a quarter of the acquisition bandwidth given.
            return acqBW * maxRbwToSpanRatio;
        }
        #endregion

        #region --Debug--
        /// <summary>
        /// Calls are kept only when the DEBUG_FILE symbol is defined; otherwise they are removed at
        /// every call site.
        /// </summary>
        [Conditional("DEBUG_FILE")]
        private void DebugWrite(string msg)
        {
            DebugFile.dfile.Write(msg);
        }
        #endregion

        #region Control State Transition Handlers
        ///////////////////////////////////////////////////
        // Isdb Notify Events
        ////////////////////////////////////////////////////

        /// <summary>
        /// Fast frame availability changed. Change capabilities.
        /// </summary>
        private void OnFastFrameChanged(object sender, System.EventArgs e)
        {
            // Only a primary measurement that uses fast frame reacts, by firing a settings change
            // so that Setup runs again.
            if (Primary && m_cisprSequencer.UsingFastFrame)
            {
                // This call cannot cause a new instrument transaction, because we're inside a callback for an 
                // instrument transaction and the measurement plugin controller is already locked
                ParameterCells.FireSettingsChangedEvent(true);
            }
        }

        /// <summary>
        /// Analysis Length Auto setting changed, change capabilities
        /// </summary>
        private void OnAnalysisLengthAutoChanged(object sender, System.EventArgs e)
        {
            // This call cannot cause a new instrument transaction, because we're inside a callback for an 
            // instrument transaction and the measurement plugin controller is already locked
            ParameterCells.FireSettingsChangedEvent(true);
        }
        #endregion

        #region --static info--
        /// <summary>
        /// The id and display name feed the view information built in the static constructor.
        /// </summary>
        private static string s_measurementId = "spurious";
        private static string s_displayName = "Spurious";
        private static MeasurementViewInformation s_info;
        /// <summary>
        /// Only RF input source settings are listed as supported.
        /// </summary>
        private static Type[] s_supportSources = new Type[] { typeof(IRFInputSourceSettings) };

        static SpuriousMeasurement()
        {
            // Create the static view information (for reflection)
            Assembly localAssembly = Assembly.GetAssembly(typeof(SpuriousView));
            // The icon is loaded from a manifest resource in the assembly that contains
            // SpuriousView; the view information returned by Type and Info is built from it.
            Stream iconStream = localAssembly.GetManifestResourceStream("Zalrotor.RF.Lancer.GPRFAnalysis.Measurements.Spurious.HI.spurious.ico");
            Icon icon = new Icon(iconStream);
            s_info = new MeasurementViewInformation(s_measurementId, 0, s_displayName, icon, true);
        }

        /// <summary>
        /// Static view information for this measurement.
        /// </summary>
        internal static MeasurementViewInformation Info
        {
            get { return s_info; }
        }
        #endregion

        /// <summary>
        /// Private class that stores frequency range settings.
        /// </summary>
        private class CompleteRangeSettings : RangeSettings, IComparable<CompleteRangeSettings>
        {
            /// <summary>
            /// Adds to the base range settings the index of the range in the parameter list, its
            /// limit values and the spur-mode flag.
            /// </summary>
            public int SpuriousMeasurementRangeIndex;
            public LimitType TypeOfLimit; 
            public double AbsStart;      
            public double AbsStop;       
            public double RelStart;      
            public double RelStop;
            public bool CISPRMode;

            string rangeName;
            /// <summary>
            /// Setting the name also builds the "in Range &lt;name&gt;" suffix that the status
            /// messages use.
            /// </summary>
            public string RangeName
            {
                get
                {
                    return rangeName;
                }
                set
                {
                    rangeName = value;
                    rangeMessage = "in Range " + rangeName;
                }
            }

            string rangeMessage;
            public string RangeMessage
            {
                get { return rangeMessage; }
            }

            /// <summary>
            /// Orders by start frequency only; ranges with equal starts compare as equal, so
            /// List.Sort may put them in either order.
            /// </summary>
            public int CompareTo(CompleteRangeSettings other)
            {
                if (StartFrequency < other.StartFrequency)  // Smaller values first
                    return -1;
                return StartFrequency > other.StartFrequency ? 1 : 0;   // then larger values
            }
        }
    }
}
