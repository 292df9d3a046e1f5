/*
 * Runs a pulse analysis over RF IQ records, with the Pls_Demodulation engine doing the signal
 * processing. The measurement must be wired up in a fixed order: Initialize creates the engine and
 * finds the parameter cells, and SharedCells must supply the parameter and result cells before any
 * record arrives. Setup then reads the user settings into fields inside one ISDB transaction and
 * sizes the RF source. InternalProcessRecord handles each record: it pushes the cached settings
 * into the engine and cuts the record into overlapping fragments, asking the engine where each
 * next fragment starts. After each fragment it posts new pulses into the result cells. One
 * analysis may span several records or a fast frame; flags such as m_analysisComplete,
 * m_skipFastFrame and the sample-offset fields carry that state between calls until FinishAnalysis
 * completes every pulse and the train results.
 */
using System;
using System.Threading;

using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;


namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Members not declared here, such as Sys, Analysis, Aborting, MakeDisposable,
    /// GetAnalysisWindow, GetIQDataFromRecordset and MeasurementStatusCondition, are inherited from
    /// MeasurementImplementation.
    /// </summary>
    public class PulseMeasurement : MeasurementImplementation
    {
        /// <summary>
        /// Returned by SupportedSourcesSettings, so this measurement accepts only sources whose
        /// settings implement IRFInputSourceSettings.
        /// </summary>
        static private System.Type[] s_supportSources = 
        {
            typeof(IRFInputSourceSettings)
        };

        /// <summary>
        /// Identifier exposed through the static MeasId property.
        /// </summary>
        static private String s_measurementId = "Pulse";

        /// <summary>
        /// Assigned only through the SharedCells setter, together with m_results; both must be set
        /// before Setup or record processing, which dereference them without null checks.
        /// </summary>
        private PulseParameterCells m_parameters;
        private PulseResultCells m_results;
        /// <summary>
        /// Looked up from the analysis in Initialize; Setup and SetupSource read through this
        /// field, so Initialize has to run before Setup.
        /// </summary>
        private ILancerAnalysisParameters m_lancerAnalysisParams;
        private IPulseParameters m_pulseParameters;
        private IsdbNotifyHelper m_notifyHelper;

        /// <summary>
        /// One IQ buffer reused for every fragment; GetIQData refills it and InternalProcessRecord
        /// rejects a fragment whose Count differs from the requested length.
        /// </summary>
        private IQArray m_iq = new IQArray();
        /// <summary>
        /// Demodulation engine that keeps the cumulative pulse count across all fragments and
        /// records of one analysis; created and registered for disposal in Initialize.
        /// </summary>
        private Pls_Demodulation m_dsplPulse;
        /// <summary>
        /// Starts invalid; GetDataWindows sets Start and Length, and InternalProcessRecord stamps
        /// the time reference and record ids before results are written against it.
        /// </summary>
        private AcquisitionTimeSpan m_acqTimeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
        /// <summary>
        /// Published trigger position; it changes only in FinishAnalysis, which copies it from the
        /// per-record value m_triggerPositionCurrentRecord.
        /// </summary>
        private double m_triggerPosition;
        private double m_triggerPositionCurrentRecord;
        /// <summary>
        /// Start reference in seconds (samples times sampling interval), set by GetDataWindows.
        /// </summary>
        private double m_startReference;
        private double m_samplingFrequency;
        private double m_samplingInterval;
        private double m_requestedSpan;
        /// <summary>
        /// Fragment counter for the current analysis: RestartAnalysis resets it to 0,
        /// CurrentFragmentAnalysed increments it and the time limit forces it to -1, which stops
        /// the fragment loop.
        /// </summary>
        private int m_nextFragmentIndex;
        /// <summary>
        /// -1 means no fast frame has been seen since the last analysis start.
        /// </summary>
        private int m_lastFastFrameId = -1;
        /// <summary>
        /// Record-relative start of the first fragment of the record, used by CompleteAnalysis to
        /// build the final time reference.
        /// </summary>
        private long m_firstFragmentOfRecordStart;
        /// <summary>
        /// Absolute time of the first analysed sample of the analysis; invalid until
        /// GetNextFragmentIndex sets it on the first fragment.
        /// </summary>
        private TimeStamp m_firstTimestamp = TimeStamp.Invalid;
        private bool m_stopBeforeAnalysisComplete;
        /// <summary>
        /// Starts true, so no analysis counts as running until a first record calls
        /// RestartAnalysis; EnteringStoppedState only finishes an analysis while this is false.
        /// </summary>
        private bool m_analysisComplete = true;
        private int m_currentRecordsetId = -1;
        private int m_lastFragmentNumberAnalysed;
        private int m_referenceSamples;
        /// <summary>
        /// Guard that limits CompleteAnalysis to one engine FinishAnalysis call per analysis;
        /// RestartAnalysis clears it.
        /// </summary>
        private bool m_analysisCompleted;
        /// <summary>
        /// Set by GetNextFragmentIndex when the elapsed-time check trips; reported as a status
        /// condition for each processed record.
        /// </summary>
        private bool m_timeLimit;
        /// <summary>
        /// 1 for the first record of an analysis and incremented for each later one; values above 1
        /// enable the gap marker and disable the all-pulses time window.
        /// </summary>
        private int m_recordNumThisAnalysis;
        /// <summary>
        /// Offset of this record's analysis start from the analysis's first timestamp, in seconds
        /// and in samples; both are 0 for the first record.
        /// </summary>
        private double m_acquisitionStartOffset;
        private long m_acquisitionStartOffsetSamples;
        private bool m_skipThisRecord;
        private bool m_skipFastFrame;
        /// <summary>
        /// Count of new (non-overlapping) samples demodulated in this analysis, compared with
        /// s_maxNumberSamples before each fragment.
        /// </summary>
        private long m_numberSamplesAnalysed;
        private bool m_notEnoughMemory;

        /// <summary>
        /// Sample cap for one analysis; the companion string is the text shown with the limit
        /// status condition, so the two must be changed together.
        /// </summary>
        static private long s_maxNumberSamples = 20000000;
        static private String s_maxNumberSamplesString = "20M samples";

        /// <summary>
        /// Number of pulses finished per ISDB transaction in FinishAnalysis.
        /// </summary>
        private const int s_GetPulseDetailsPacketSize = 200;

        // Measurement status conditions
        private const int s_measurementUnableToCompleteMinResolution = 1007;
        /// <summary>
        /// Condition ids passed to MeasurementStatusCondition. Each is set or cleared on every
        /// record that gets past GetDataWindows; the pattern-start and bandwidth ones are updated
        /// by GetDataWindows and AddBwRestrictedStatusMessage.
        /// </summary>
        private const int s_analysisError = 106;
        private const int s_patternExceededTime = 128;
        private const int s_reachedSampleLimit = 1021;
        private const int s_timeLimitReached = 1022;
        private const int s_carrierBwRestriction = 1019;
        private const int s_patternStartExtends = 107;
        private const int s_measurementBwRestriction = 1024;

        // Measurement parameters
        private PulseResultType m_resultType;
        /// <summary>
        /// Fields from here on cache the settings read in Setup. AnalysisParameterChanged compares
        /// new values against them before they are overwritten, and SetupDSPL pushes them into the
        /// engine.
        /// </summary>
        private AnalysisPowerUnits m_powerUnits;
        private int m_pulseNumber;
        private int m_pulseNumberMinimum;
        private int m_zeroBasedPulseNumber;
        private float m_powerThreshold;
        private float m_timeThreshold;
        /// <summary>
        /// The user filter choice; two choices map to the same engine filter type but select
        /// different source spans in SetupSource.
        /// </summary>
        private PulseMeasurementFilter m_measurementFilter;
        private PulseFilterType m_measurementFilterType;
        private float m_measurementFilterBW;
        private float m_manualFrequencyOffset;
        private PulseCarrierType m_carrierType;
        private bool m_frequencyOffsetAuto;
        private PulseIntensityMode m_intensityMode;
        private float m_riseFallHigh;
        private float m_riseFallLow;
        private float m_phaseMeasurementLocation;
        private float m_ripplePortionOfPulseTop;
        private PulseReferenceMode m_pointLocationMethod;
        private float m_chirpBW;

        /// <summary>
        /// Both are 0 when automatic frequency/phase measurement time is selected.
        /// </summary>
        private float m_freqPhaseStartTime;
        private float m_freqPhaseStopTime;

        /// <summary>
        /// When false, Setup passes the cell's maximum pulse count to the engine instead of the
        /// user value.
        /// </summary>
        private bool m_enableMaxNumberOfPulses;
        private int m_maxNumberOfPulses;
        /// <summary>
        /// Reset for each record so that at most one pulse per record carries the acquisition-gap
        /// flag.
        /// </summary>
        private bool m_markedGap;

        public PulseMeasurement(IRSASystem sys) : base(sys)
        {
        }

        static public String MeasId
        {
            get 
            {
                return s_measurementId;
            }
        }

        /// <summary>
        /// Write-only; unpacks the shared cell set into m_parameters and m_results.
        /// </summary>
        public PulseCells SharedCells
        {
            set
            {
                m_parameters = value.ParameterCells;
                m_results = value.ResultCells;
            }
        }

        public PulseParameterCells Parameters
        {
            get 
            {
                return m_parameters;
            }
        }

        public PulseResultCells Results
        {
            get 
            {
                return m_results;
            }
        }

        public AcquisitionTimeSpan TimeSpan
        {
            get
            {
                return m_acqTimeSpan;
            }
        }

        public double AnalysisStartReference
        {
            get
            {
                return m_startReference;
            }
        }

        public double SamplingFrequency
        {
            get
            {
                return m_samplingFrequency;
            }
        }

        /// <summary>
        /// Reflects the decision GetRecordStatus made for the most recently processed record.
        /// </summary>
        public bool SkipThisRecord
        {
            get
            {
                return m_skipThisRecord;
            }
        }

        /// <summary>
        /// Updated only when an analysis finishes, not on each record.
        /// </summary>
        public double TriggerPosition
        {
            get
            {
                return m_triggerPosition;
            }
        }

        public PulseResultType ResultType
        {
            get
            {
                return m_resultType;
            }
        }

        public AnalysisPowerUnits PowerUnits
        {
            get
            {
                return m_powerUnits;
            }
        }

        /// <summary>
        /// Snapshot taken in Setup; the cell itself gets its maximum changed as pulses are found or
        /// cleared.
        /// </summary>
        public Int32 PulseNumber
        {
            get
            {
                return m_pulseNumber;
            }
        }

        public int PulseNumberMinimum
        {
            get
            {
                return m_pulseNumberMinimum;
            }
        }

        public Int32 ZeroBasedPulseNumber
        {
            get
            {
                return m_zeroBasedPulseNumber;
            }
        }

        /// <summary>
        /// -1 until the first record with IQ data is processed.
        /// </summary>
        public Int32 RecordsetId
        {
            get
            {
                return m_currentRecordsetId;
            }
        }

        public bool OutOfMemory
        {
            get
            {
                return m_notEnoughMemory;
            }
        }

        public bool StopBeforeAnalysisComplete
        {
            get
            {
                return m_stopBeforeAnalysisComplete;
            }
        }

        /// <summary>
        /// Adds the pulse parameter composite cell to the measurement's collection without making
        /// the collection its parent.
        /// </summary>
        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            // Composite cells
            collection.AddChildNotParent(MeasurementsFactory.GetPulseParameters(Analysis) as Cell);
        }

        /// <summary>
        /// Reads the settings, translates user-facing enums into engine enums, and flags a settings
        /// change before storing the new values. SetupSource runs last, after the transaction is
        /// disposed.
        /// </summary>
        public override void Setup()
        {	
            // Base setup runs first, before SystemParameters.PowerUnits is read.
            base.Setup();

            PulseResultType resultType;
            float powerThreshold;
            float timeThreshold;
            PulseMeasurementFilter measurementFilter;
            float measurementFilterBW;
            bool frequencyOffsetAuto;
            float manualFrequencyOffset; 
            float phaseMeasurementLocation;
            float ripplePortionOfPulseTop;
            float chirpBw;
            bool autoFreqPhaseMeasurementTime;
            float freqPhaseMeasurementTimeStart;
            float freqPhaseMeasurementTimeStop;
            
            // Defaults used when a switch below has no case for the stored value.
            PulseFilterType measurementFilterType = PulseFilterType.NoFilter;
            PulseCarrierType carrierType = PulseCarrierType.CwChangingPhase;
            PulseIntensityMode intensityMode = PulseIntensityMode.Power;
            float riseFallHigh;
            float riseFallLow;
            PulseReferenceMode pointLocationMethod = PulseReferenceMode.PulseAverageAmplitude;

            // The reads below share one ISDB transaction, which is disposed in the finally block
            // even if a read throws.
            ITransaction transWrapper = Sys.ISDB.BeginTransaction();

            try
            {
                // This can be done in setup as it doesn't require any FFT calculations
                m_powerUnits = base.SystemParameters.PowerUnits.Value;

                // The numeric cells hold decimals and are truncated to int here.
                m_pulseNumber = (int)m_pulseParameters.PulseNumber.ValueDecimal;
                m_pulseNumberMinimum = (int)m_pulseParameters.PulseNumber.MinimumDecimal;
                m_zeroBasedPulseNumber = (int)m_pulseParameters.ZeroBasedPulseNumber.ValueDecimal;

                //for FHSS, m_enableMaxNumberOfPulses equal to false which will load max number of pulses into PulseWrapper,
                //then FHSS will only report one pulse in pulse results.
                //For PVT, m_enableMaxNumberOfPulses equal to ture which will load the users input pulse number into PulseWrapper
                m_enableMaxNumberOfPulses = m_pulseParameters.EnableMaxNumberOfPulses.Value;
                // With the limit disabled the cell's Maximum goes to the engine, so the engine can
                // report up to that many pulses regardless of the user value.
                m_maxNumberOfPulses = (int)(m_enableMaxNumberOfPulses ? m_pulseParameters.MaxNumberOfPulses.Value : m_pulseParameters.MaxNumberOfPulses.Maximum);

                resultType = m_pulseParameters.ResultType.Value;
                powerThreshold = (float)m_pulseParameters.PowerThreshold.Value;
                timeThreshold = (float)m_pulseParameters.TimeThreshold.Value;
                measurementFilter = m_pulseParameters.MeasurementFilter.Value;
                measurementFilterBW = (float)m_pulseParameters.MeasurementFilterBW.Value;
                frequencyOffsetAuto = m_pulseParameters.FrequencyOffsetAuto.Value;
                manualFrequencyOffset = (float)m_pulseParameters.ManualFrequencyOffset.Value;
                phaseMeasurementLocation = (float)m_pulseParameters.PhaseMeasurementLocation.Value;
                // Converts the percentage cell to a fraction, for example 25 becomes 0.25.
                ripplePortionOfPulseTop = ((float)m_pulseParameters.RipplePortionOfPulseTop.Value) / 100.0f;
                chirpBw = (float)m_pulseParameters.ChirpBandwidth.Value;
                autoFreqPhaseMeasurementTime = m_pulseParameters.AutoFreqPhaseMeasurementTime.Value;
                // Automatic mode zeroes both start and stop so SetupDSPL sends a 0 to 0 window.
                freqPhaseMeasurementTimeStart = autoFreqPhaseMeasurementTime ? 0f : (float)m_pulseParameters.FreqPhaseMeasurementTimeStart.Value;
                freqPhaseMeasurementTimeStop = autoFreqPhaseMeasurementTime ? 0f : (float)m_pulseParameters.FreqPhaseMeasurementTimeStop.Value;


                // NoFilter and NoFilterMaxBW both give the engine no filter; they differ only in
                // the span chosen by SetupSource and in the DDC and measurement bandwidth choices
                // of InternalProcessRecord.
                switch (measurementFilter)
                {
                    case PulseMeasurementFilter.NoFilter:
                       measurementFilterType = PulseFilterType.NoFilter;
                       break;
                    case PulseMeasurementFilter.Gaussian:
                       measurementFilterType = PulseFilterType.Gaussian;
                       break;
                    case PulseMeasurementFilter.NoFilterMaxBW:
                       measurementFilterType = PulseFilterType.NoFilter;
                       break;
                }

                switch (m_pulseParameters.SignalType.Value)
                {
                    case PulseSignalType.CWConstantPhase:
                       carrierType = PulseCarrierType.CwConstantPhase;
                       break;
                    case PulseSignalType.CWChangingPhase:
                       carrierType = PulseCarrierType.CwChangingPhase;
                       break;
                    case PulseSignalType.LinearChirp:
                       carrierType = PulseCarrierType.LinearChirp;
                       break;
                    case PulseSignalType.Other:
                       carrierType = PulseCarrierType.Other;
                       break;
                }
                
                switch (m_pulseParameters.FiftyPercentLevel.Value)
                {
                   case PulseFiftyPercentLevel.Voltage:
                      intensityMode = PulseIntensityMode.Voltage;
                      break;
                   case PulseFiftyPercentLevel.Power:
                      intensityMode = PulseIntensityMode.Power;
                      break;
                }

                // Rise/fall values other than the two handled cases leave both ratios at 0.
                riseFallHigh = 0.0f;
                riseFallLow = 0.0f;
                switch (m_pulseParameters.RiseFall.Value)
                {
                   case PulseRiseFall.TenNinety:
                      riseFallHigh = 0.9f;
                      riseFallLow = 0.1f;
                      break;
                   case PulseRiseFall.TwentyEighty:
                      riseFallHigh = 0.8f;
                      riseFallLow = 0.2f;
                      break;
                }

                switch (m_pulseParameters.PointLocationMethod.Value)
                {
                   case PulsePointLocationMethod.PulseAverageAmplitude:
                      pointLocationMethod = PulseReferenceMode.PulseAverageAmplitude;
                      break;
                   case PulsePointLocationMethod.Independent:
                      pointLocationMethod = PulseReferenceMode.Independent;
                      break;
                }


                // Must run before the assignments below, because it compares the new values with
                // the cached fields.
                if (AnalysisParameterChanged(powerThreshold, timeThreshold, measurementFilter, 
                                             measurementFilterBW, frequencyOffsetAuto, 
                                             manualFrequencyOffset, phaseMeasurementLocation, 
                                             ripplePortionOfPulseTop, 
                                             measurementFilterType, carrierType, intensityMode, 
                                             riseFallHigh, riseFallLow, pointLocationMethod,
                                             chirpBw, freqPhaseMeasurementTimeStart, 
                                             freqPhaseMeasurementTimeStop))
                {
                    // A change marks the remaining records of the current fast frame for skipping;
                    // GetRecordStatus clears the flag when a new analysis or fast frame starts.
                    m_skipFastFrame = true;
                }

                m_resultType = resultType;
                m_powerThreshold = powerThreshold;
                m_timeThreshold = timeThreshold;
                m_measurementFilter = measurementFilter;
                m_measurementFilterBW = measurementFilterBW;
                m_frequencyOffsetAuto = frequencyOffsetAuto;
                m_manualFrequencyOffset = manualFrequencyOffset;
                m_phaseMeasurementLocation = phaseMeasurementLocation;
                m_ripplePortionOfPulseTop = ripplePortionOfPulseTop;

                m_measurementFilterType = measurementFilterType;
                m_carrierType = carrierType;
                m_intensityMode = intensityMode;
                m_riseFallHigh = riseFallHigh;
                m_riseFallLow = riseFallLow;
                m_pointLocationMethod = pointLocationMethod;
                m_chirpBW = chirpBw;
                m_freqPhaseStartTime = freqPhaseMeasurementTimeStart;
                m_freqPhaseStopTime = freqPhaseMeasurementTimeStop;
            }
            finally
            {
                // The transaction is released here in all cases, so SetupSource below opens its
                // own transactions.
                if (transWrapper != null)
                {
                    transWrapper.Dispose();
                }
            }

            SetupSource();
        }

        public override void ClearResults()
        {
            // Clear-only processing resets totals, invalidates results and shrinks the
            // pulse-number range without touching the engine.
            ProcessFragmentResults(PulseProcessResultsType.ClearOnly);
        }

        public override Type[] SupportedSourcesSettings
        {
            get
            {
                return s_supportSources;
            }
        }

        /// <summary>
        /// The notify helper and engine are created and registered for disposal before base
        /// initialization; the parameter lookups need the analysis and come after it.
        /// </summary>
        public override void Initialize(IAnalysis analysis)
        {	
            // Make the notify cells
            MakeDisposable(m_notifyHelper = new IsdbNotifyHelper());

            MakeDisposable(m_dsplPulse = new Pls_Demodulation());

            base.Initialize(analysis);

            m_lancerAnalysisParams = analysis.SystemParameters as ILancerAnalysisParameters;
            m_pulseParameters = MeasurementsFactory.GetPulseParameters(analysis);

            InitializeMeasurementStatus();
        }

        public override void Abort()
        {
            // The base abort runs first, then the engine is told to stop any analysis in progress.
            base.Abort();
            m_dsplPulse.AbortAnalyze();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Result cells are cleared only if SharedCells was ever assigned.
            if (m_results != null)
            {
                m_results.Clear();
            }
        }

        /// <summary>
        /// Called shortly before passing into the stopped state.
        /// </summary>
        public override void EnteringStoppedState()
        {
            base.EnteringStoppedState();

            // Marking the analysis complete first is required: CompleteAnalysis does nothing while
            // m_analysisComplete is false. Passing true makes FinishAnalysis finish every pending
            // pulse even after a single fragment.
            if (!m_analysisComplete)
            {
                m_analysisComplete = true;
                bool early = false;
                FinishAnalysis(true, ref early);
                m_stopBeforeAnalysisComplete = true;
            }
        }

        private void InitializeMeasurementStatus()
        {
            
        }

        /// <summary>
        /// Handles one record: checks data and settings, reconfigures the engine, then demodulates
        /// fragment after fragment until the engine, a limit or the record end stops it. Returns
        /// Error for missing data, zero sampling frequency or engine failure, and AnalysisComplete
        /// or AnalysisNotComplete otherwise.
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(String dataSourceType, Int32 dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, Boolean singleShot, Boolean recordSet, out Boolean lastInRecordSet)
        {
            ProcessDataResult processDataResult = ProcessDataResult.Error;
            // Every record is reported as the last of its record set.
            lastInRecordSet = true;

            // The DDC bandwidth is 0 with NoFilter and the requested span otherwise; measurementBw
            // below uses the opposite choice.
            double ddcBW = ((m_measurementFilter == PulseMeasurementFilter.NoFilter) ? 0 : m_requestedSpan);

            bool firstRecordOfAnalysis;
            bool lastRecordOfAnalysis;
            IIQData iqData = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, ddcBW, out firstRecordOfAnalysis, out lastRecordOfAnalysis);

            if (iqData == null)
            {
                return processDataResult;
            }

            m_currentRecordsetId = iqData.RecordSetID;

            // Cleared for every record so consumers see 0 unless this record adds pulses.
            m_results.NumberNewPulses.Value = 0;

            IRFInputDataSettings dataSettings = (iqData as IRecord).GetDataSettingsObject() as IRFInputDataSettings;
            if (dataSettings == null)
            {
                return processDataResult;
            }

            double measurementBw = ((m_measurementFilter == PulseMeasurementFilter.NoFilter) ? m_requestedSpan : 0);
            AddBwRestrictedStatusMessage(dataSettings.AcquisitionBandwidth, measurementBw);

            // Sample count is truncated to int for the window calculations.
            int numAvailableSamples = (int)dataSettings.AcquisitionSamples;

            double newSamplingFrequency = dataSettings.SamplingFrequency;
            // The field starts at 0, so the first record always counts as changed; the resulting
            // skip flag is cleared again by GetRecordStatus when that record starts an analysis or
            // fast frame.
            bool samplingIntervalChanged = (newSamplingFrequency != m_samplingFrequency);
            m_samplingFrequency = newSamplingFrequency;
            
            // Returning here avoids the division by zero in the next step.
            if (m_samplingFrequency == 0)
            {
                return processDataResult;
            }

            m_samplingInterval = 1.0 / m_samplingFrequency;

            bool chirpBWInsufficient = false;
            // Raised only for a manual frequency offset with a linear chirp whose bandwidth
            // exceeds the acquisition bandwidth, e.g. a 50 MHz chirp in a 40 MHz acquisition.
            if(!m_frequencyOffsetAuto 
               && m_carrierType == PulseCarrierType.LinearChirp
               && dataSettings.AcquisitionBandwidth < m_chirpBW) 
            {
               chirpBWInsufficient = true;
            }
            if (samplingIntervalChanged)
            {
                m_skipFastFrame = true;
            }

            DSPLErrorCode status = DSPLErrorCode.OK;
            // Called every record so a new sampling rate and any settings stored by Setup reach
            // the engine before demodulation.
            SetupDSPL(m_samplingFrequency);

            int acqStart;
            int acqLength;
            int analysisStart;
            int analysisLength;
            int analysisLengthSymbols;
            int refStart;
            // If no start reference is found, the method returns Error without updating the status
            // conditions that follow the loop.
            if (GetDataWindows(iqData, m_samplingInterval, numAvailableSamples, out acqStart, out acqLength, out analysisStart, out analysisLength, out analysisLengthSymbols, out refStart))
            {
                bool dsplError = false;
                bool earlyTermination = false;
                bool noPulsesFound = false;
                string errorMessage = null;
                string outOfMemoryErrorMessage = "- insufficient memory";

                // DSPL demodulation parameters
                bool currentFragmentReachedLimit = false;
                bool numberSampleLimitReached = false;
                int windowStart = 0;
                int windowLength = 0;
                int nextNewFragIndex = 0;
                int prevFragIndex = 0;
                int prevFragLength = 0;
                int newFragIndex = 0;
                int newFragLength = 0;
                // True only for the first pass of the loop below; it is passed to FinishFragment
                // as the first-fragment-of-record flag.
                bool processResults = true;

                m_markedGap = false;

                try
                {
                    // GetRecordStatus can turn a continuing record into the first record of an
                    // analysis when a new fast frame starts, so it must run before the restart
                    // check.
                    GetRecordStatus(iqData, ref firstRecordOfAnalysis, lastRecordOfAnalysis, out m_skipThisRecord);
                    if (firstRecordOfAnalysis)
                    {
                        RestartAnalysis();
                    }

                    // Skipped records return before any status condition is updated; they report
                    // AnalysisComplete only if the analysis had already finished.
                    if (m_skipThisRecord)
                    {
                        return m_analysisComplete ? ProcessDataResult.AnalysisComplete :
                                                    ProcessDataResult.Error;
                    }

                    // Must follow RestartAnalysis, because the offset is measured from
                    // m_firstTimestamp of the running analysis.
                    NewRecord(iqData, firstRecordOfAnalysis, acqStart, out m_acquisitionStartOffset, out m_acquisitionStartOffsetSamples);
                    m_acqTimeSpan.TimeReference = iqData.Timestamp;
                    m_acqTimeSpan.RecordSetId = iqData.RecordSetID;
                    m_acqTimeSpan.RecordId = iqData.ID;
                    // Trigger time relative to the reference start, e.g. a trigger at 2 µs with
                    // refStart 100 samples at 10 ns gives 1 µs.
                    m_triggerPositionCurrentRecord = (double)iqData.TriggerPosition - refStart * m_samplingInterval;

                    newFragLength = acqLength;
                    int totalNumOfPulses = m_dsplPulse.CumulativeNumberOfPulses;
                    windowStart = analysisStart;
                    windowLength = analysisLength;
                    int maxSamples = m_dsplPulse.GetMaxSamples();
                    // Caps a window the engine cannot hold, e.g. maxSamples 5120, windowStart 100
                    // and MinOffset 50 give a 4970-sample window in a 5120-sample fragment.
                    if (analysisLength > maxSamples)
                    {
                        windowLength = maxSamples - windowStart - m_dsplPulse.MinOffset();
                        newFragLength = maxSamples;
                    }

                    // Also starts the elapsed-time clock on the first fragment of an analysis and
                    // may return -1 when the time limit trips.
                    nextNewFragIndex = GetNextFragmentIndex(iqData, acqStart, totalNumOfPulses);

                    // Continues while the analysis is open, the engine has not hit a limit and the
                    // time limit has not forced the index negative.
                    while (!m_analysisComplete && !currentFragmentReachedLimit && nextNewFragIndex >= 0)
                    {
                        if (Aborting)
                        {
                           m_analysisComplete = true;
                           return ProcessDataResult.Error;
                        }

                        // Checked before fetching each fragment, so the analysis stops once more
                        // than s_maxNumberSamples new samples were processed.
                        numberSampleLimitReached = ReachedNumberSampleLimit();
                        if (numberSampleLimitReached)
                        {
                            currentFragmentReachedLimit = true;
                            m_analysisComplete = true;
                            break;
                        }

                        int prevFragEnd = prevFragIndex + prevFragLength;
                        // Counts only samples not covered by the previous fragment, e.g. previous
                        // 0..5120 and new start 4000 with length 5120 adds 5120 - (5120 - 4000) =
                        // 4000; on the first pass it adds the full length.
                        m_numberSamplesAnalysed += (newFragLength - (prevFragEnd - newFragIndex));

                        prevFragIndex = newFragIndex;
                        prevFragLength = newFragLength;

                        GetIQData(iqData, acqStart, newFragIndex, newFragLength);

                        if (m_iq.Count != newFragLength)
                        {
                            m_analysisComplete = true;
                            return ProcessDataResult.Error;
                        }

                        // demodulate
                        m_dsplPulse.SetAnalysisWindow(windowStart, windowLength);

                        // The index passed is in analysis-wide samples, shifted by this record's
                        // offset from the first record.
                        status = m_dsplPulse.AnalyzeIQData(m_iq, newFragIndex + m_acquisitionStartOffsetSamples);
                        CurrentFragmentAnalysed();
                        totalNumOfPulses = m_dsplPulse.CumulativeNumberOfPulses;

                        // get next fragment info
                        long nextIndex = newFragIndex + m_acquisitionStartOffsetSamples;
                        int nextLength = newFragLength;
                        int nextWindowStart = windowStart;
                        int nextWindowLength = windowLength;

                        bool continueAnalysis = false;
                        if (status == DSPLErrorCode.Error)
                        {
                            m_analysisComplete = true;
                            return ProcessDataResult.Error;
                        }
                        if (status == DSPLErrorCode.OK)
                        {
                            continueAnalysis = true;
                            // The data limit is the end of this record's acquisition in the same
                            // analysis-wide sample space as nextIndex.
                            Pls_Demodulation.NextFragmentStatus ns 
                                = m_dsplPulse.GetNextParameters(out nextIndex, out nextLength, out nextWindowStart, out nextWindowLength, acqLength + m_acquisitionStartOffsetSamples);
                            switch (ns)
                            {
                                // The engine has finished: the whole analysis ends.
                                case Pls_Demodulation.NextFragmentStatus.CompleteNoMoreFragments:
                                    m_analysisComplete = true;
                                     currentFragmentReachedLimit = true;
                                   break;
                                case Pls_Demodulation.NextFragmentStatus.NormalNextFragment:
                                     // A negative start for a normal next fragment also ends the
                                     // analysis.
                                     if (nextIndex < 0)
                                     {
                                        m_analysisComplete = true;
                                        currentFragmentReachedLimit = true;
                                     }
                                    break;
                                // Memory or data limits end only this record's loop; the analysis
                                // stays open for the next record unless this is the last one.
                                case Pls_Demodulation.NextFragmentStatus.NextFragmentReachedMemoryLimit:
                                case Pls_Demodulation.NextFragmentStatus.NextFragmentReachedDataLimit:
                                     currentFragmentReachedLimit = true;
                                    break;
                                default:
                                    break;
                            }
                        }

                        // On the last record of the analysis, hitting any limit closes the
                        // analysis instead of waiting for more data.
                        if (lastRecordOfAnalysis)
                        {
                            if (currentFragmentReachedLimit)
                            {
                                m_analysisComplete = true;
                            }
                        }

                        m_referenceSamples = refStart - acqStart;         
                        // Results are published only when the demodulation status was OK; the
                        // fragment number used is the counter value from before this fragment was
                        // analysed.
                        FinishFragment(continueAnalysis, nextNewFragIndex, iqData, newFragIndex, newFragLength, windowStart, windowLength, processResults, m_referenceSamples, ref earlyTermination);
                        if (earlyTermination)
                        {
                            m_analysisComplete = true;
                        }
                        
                        // Converts the engine's analysis-wide index back to a record-relative
                        // fragment start.
                        newFragIndex = (int)(nextIndex -  m_acquisitionStartOffsetSamples);
                        newFragLength = nextLength;
                        windowStart = nextWindowStart;
                        windowLength = nextWindowLength;

                        // Stores the counter value of the fragment just analysed; FinishAnalysis
                        // uses it to tell whether more than the first fragment was processed.
                        m_lastFragmentNumberAnalysed = nextNewFragIndex;
                        nextNewFragIndex = GetNextFragmentIndex(iqData, acqStart, totalNumOfPulses);
                        processResults = false;
                    }

                    noPulsesFound = (totalNumOfPulses == 0);

                    // A negative index from the time limit closes the analysis even if the engine
                    // wanted more fragments.
                    if (nextNewFragIndex < 0)
                    {
                        m_analysisComplete = true;
                    }
                    // Completion is handled here, inside the try, so engine exceptions during
                    // finishing are also caught below.
                    if (m_analysisComplete)
                    {
                        FinishAnalysis(false, ref earlyTermination);
                    }
                }
                catch (DSPLWrapperException ex)
                {
                    // The engine message is shown with the analysis-error condition below.
                    dsplError = true;
                    errorMessage = ex.Message;
                    m_analysisComplete = true;
                    processDataResult = ProcessDataResult.Error;
                }
                catch (OutOfMemoryException oex)
                {
                    // Results memory is released and the exception is rethrown, so the status
                    // conditions below are not updated for this record.
                    m_notEnoughMemory = true;
                    m_analysisComplete = true;
                    processDataResult = ProcessDataResult.Error;
                    ReleaseResultsMemory();
                    throw oex;
                }

                // Each condition is set or cleared on every record that reaches this point, so a
                // stale condition disappears once its cause is gone.
                MeasurementStatusCondition(s_measurementUnableToCompleteMinResolution, noPulsesFound);
                MeasurementStatusCondition(s_analysisError, dsplError, errorMessage);
                MeasurementStatusCondition(s_patternExceededTime, earlyTermination, outOfMemoryErrorMessage);
                MeasurementStatusCondition(s_reachedSampleLimit, numberSampleLimitReached, s_maxNumberSamplesString);
                MeasurementStatusCondition(s_timeLimitReached, m_timeLimit);
                MeasurementStatusCondition(s_carrierBwRestriction, chirpBWInsufficient);

                // Only when neither failure occurred is the result based on whether the analysis
                // finished.
                if (!dsplError && !m_notEnoughMemory)
                {
                    processDataResult = m_analysisComplete ? ProcessDataResult.AnalysisComplete :
                                                             ProcessDataResult.AnalysisNotComplete;
                }
            }

            return processDataResult;
        }


        /// <summary>
        /// Runs at most once per analysis and only after m_analysisComplete is set. The reference
        /// is converted to analysis-wide samples, e.g. referenceSamples 200, first fragment start 0
        /// and offset 0 give 200. An engine exception sets earlyTermination true only for the
        /// EarlyTermination code and false for any other code.
        /// </summary>
        private void CompleteAnalysis(long referenceSamples, ref bool earlyTermination)
        {
            if (m_analysisComplete && !m_analysisCompleted)
            {
                long timeReference = referenceSamples - m_firstFragmentOfRecordStart + m_acquisitionStartOffsetSamples;
                m_results.SinglePulseResultsArray.SetReference(timeReference);
                try
                {
                    m_dsplPulse.FinishAnalysis(timeReference);
                }
                catch (DSPLWrapperException ex)
                {
                    earlyTermination = (ex.ErrorCode == (int)DSPLErrorCode.EarlyTermination);
                }

                m_analysisCompleted = true;
            }
        }

        /// <summary>
        /// Clears earlyTermination, then, when processResults is true, posts the fragment's
        /// results. Fragment 0 starts a fresh result set and later fragments append. Lengths become
        /// inclusive ends, e.g. start 0 and length 5120 give end 5119.
        /// </summary>
        private void FinishFragment(bool processResults, int fragmentNumber, IRecord record,
                                    int fragmentStartIndex, int fragmentLength, 
                                    int windowStart, int windowLength,
                                    bool firstFragmentOfRecord, int referenceSamples, 
                                    ref bool earlyTermination)
        {
            earlyTermination = false;
            if (processResults)
            {
                PulseProcessResultsType ts = (fragmentNumber == 0) ? PulseProcessResultsType.AppendNew :
                                                                  PulseProcessResultsType.AppendOnly;
                ProcessFragmentResults(ts, fragmentNumber,  record.RecordSetID, 
                                       fragmentStartIndex, fragmentStartIndex + fragmentLength - 1,
                                       windowStart, windowStart + windowLength - 1, firstFragmentOfRecord,
                                       referenceSamples, ref earlyTermination);
            }
        }

        /// <summary>
        /// Convenience form for ClearOnly and other calls that need no fragment data.
        /// </summary>
        private void ProcessFragmentResults(PulseProcessResultsType processResultsType)
        {
            bool earlyTermination = false;
            ProcessFragmentResults(processResultsType, 0, 0, 0, 0, 0, 0, false, 0, ref earlyTermination);
        }

        private void ProcessFragmentResults(PulseProcessResultsType processResultsType, int fragmentNumber, int recordsetId,
                                            int fragmentStart, int fragmentEnd, 
                                            int windowStart, int windowEnd,
                                            bool firstFragmentOfRecord, int referenceSamples,
                                            ref bool earlyTermination)
        {
            // AppendNew and ClearOnly both zero the total pulse count in their own transaction;
            // ClearOnly also invalidates the results and returns, so no engine data is read.
            if (processResultsType != PulseProcessResultsType.AppendOnly)
            {
                using (Sys.ISDB.BeginTransaction())
                {
                    m_results.TotalNumOfPulses.ValueDecimal = 0;

                    if (processResultsType == PulseProcessResultsType.ClearOnly)
                    {
                        m_results.TriggerPosition.Invalidate();
                        m_results.AllPulsesTimeWindow.SetValue(0, TimeSpan);
                        m_results.SinglePulseResultsArray.InvalidateAll();
                        m_results.TrainResults.InvalidateAll();
                        // Setting the maximum equal to the minimum leaves a single selectable
                        // pulse number when there are no results. Results cleared because a
                        // settings change aborted the analysis keep the range, and with it the
                        // pulse chosen with that change (a table cell sets both).
                        if (!Aborting)
                            m_pulseParameters.PulseNumber.MaximumDecimal = m_pulseParameters.PulseNumber.MinimumDecimal;
                        // With a manual offset type the displayed manual offset is reset to 0 when
                        // results are cleared.
                        if (m_parameters.FrequencyOffsetType.Value == PulseFrequencyOffsetType.Manual)
                        {
                           m_parameters.ManualFrequencyOffset.InternalSetValue(0.0);
                        }

                        return;
                    }
                }
            }

            // Only the first fragment of a record sets the start later used for the completion
            // time reference.
            if (firstFragmentOfRecord)
            {
                m_firstFragmentOfRecordStart = fragmentStart;
            }

            // Completion runs before pulse counts are read, so a finished analysis posts final
            // values in this same call.
            CompleteAnalysis(referenceSamples, ref earlyTermination);

            // Send result to DSO
            using(Sys.ISDB.BeginTransaction())
            {
                int numNewPulses = m_dsplPulse.NumberOfPulsesInFragment;
                int totalNumOfPulses = m_dsplPulse.CumulativeNumberOfPulses;

                FloatArray floatArr;
                UIntArray uintArr;
                // The intensity trace is copied only when the results array hands out buffers for
                // this fragment.
                if(m_results.SinglePulseResultsArray.GetIntensityVector(fragmentNumber, out floatArr, out uintArr))
                {
                    m_dsplPulse.GetIntensityVector(floatArr, uintArr);
                    m_results.SinglePulseResultsArray.IntensityVectorComplete(fragmentNumber,
                                                                              fragmentStart + m_acquisitionStartOffsetSamples, fragmentEnd + m_acquisitionStartOffsetSamples, 
                                                                              fragmentStart + windowStart + m_acquisitionStartOffsetSamples, fragmentStart + windowEnd + m_acquisitionStartOffsetSamples);
                }

                if (numNewPulses > 0)
                {
                    // Grows the array up to the cumulative count, e.g. Count 3 and 7 pulses add 4
                    // elements.
                    for (int i = totalNumOfPulses - m_results.SinglePulseResultsArray.Count; i > 0; i--)
                    {
                        m_results.SinglePulseResultsArray.AddElement();
                    }

                    m_results.SinglePulseResultsArray.SetNumberValidPulses(totalNumOfPulses);

                    m_results.NumberNewPulses.Value = numNewPulses;

                    // New pulses are the last ones of the cumulative list, e.g. 7 total and 4 new
                    // gives numbers 3 to 6.
                    int firstNewPulseNum = totalNumOfPulses - numNewPulses;

                    for (int pulseNumber = firstNewPulseNum; pulseNumber < totalNumOfPulses; pulseNumber++)
                    {
                        PulseDetails? plsDetailsN = m_results.SinglePulseResultsArray.GetDetails(pulseNumber);
                        if (plsDetailsN != null)
                        {
                            PulseDetails plsDetails = (PulseDetails)plsDetailsN;

                            PulseScalars pulseScalars = new PulseScalars();

                            // Pulses posted before the analysis completes stay marked incomplete,
                            // and FinishSinglePulseResults refetches them later.
                            plsDetails.Complete = m_analysisComplete;
                            m_dsplPulse.GetSinglePulseResults(pulseNumber, fragmentStart + m_acquisitionStartOffsetSamples, ref plsDetails, ref pulseScalars);

                            plsDetails.RecordsetId = recordsetId;
                            // Flags only the first new pulse of a record after the first, and only
                            // once per record, marking that an acquisition gap precedes it.
                            bool markGap = !m_markedGap && (m_recordNumThisAnalysis != 1) && (pulseNumber == firstNewPulseNum);
                            plsDetails.AcquisitionGap = markGap;

                            if (markGap)
                            {
                                m_markedGap = true;
                            }
                            plsDetails.AcquisitionGapValid = PulseValueStatus.Valid;

				             m_results.SinglePulseResultsArray.SetDetails(pulseNumber, plsDetails,
                                                                          fragmentNumber, m_samplingInterval,
                                                                          fragmentStart + m_acquisitionStartOffsetSamples,
                                                                          m_analysisComplete);
                            m_results.SinglePulseResultsArray.SetScalars(pulseNumber, pulseScalars,
                                                                         TimeSpan, m_analysisComplete);

                            // Each pulse's phase, frequency deviation, frequency error and
                            // envelope traces are copied into the result buffers.
                            GetPhaseFreqVector(PulseVectors.Phase, pulseNumber);
                            GetPhaseFreqVector(PulseVectors.FreqDeviation, pulseNumber);
                            GetPhaseFreqVector(PulseVectors.FreqError, pulseNumber);
                            GetPhaseFreqVector(PulseVectors.Envelope, pulseNumber);
                        }
                    }
                }

                m_results.TotalNumOfPulses.ValueDecimal = totalNumOfPulses;

                AcquisitionTimeSpan ts = AcquisitionTimeSpan.InvalidTimeSpan;

                // The all-pulses window is valid only for a single-record analysis whose first and
                // last pulses both have valid rise/fall margins; in every other case it is written
                // as invalid.
                if (totalNumOfPulses >= 1)
                {
                    if (m_recordNumThisAnalysis == 1) // Reporting window doesn't span gap
                    {
                        PulseDetails? firstPulse = m_results.SinglePulseResultsArray.GetDetails(0);
                        PulseDetails? lastPulse = m_results.SinglePulseResultsArray.GetDetails(totalNumOfPulses - 1);

                        if (firstPulse != null && lastPulse != null)
                        {
                            if (firstPulse.Value.RiseFallAndMarginValid == PulseValueStatus.Valid
                                && lastPulse.Value.RiseFallAndMarginValid == PulseValueStatus.Valid)
                            {
                                ts = TimeSpan;
                                ts.Start = firstPulse.Value.BeforeRise;
                                ts.Length = lastPulse.Value.AfterFall - firstPulse.Value.BeforeRise; ;
                            }
                        }
                    }
                }
                else
                {
                    // With no pulses the selectable pulse-number range collapses to its minimum.
                    m_pulseParameters.PulseNumber.MaximumDecimal = m_pulseParameters.PulseNumber.MinimumDecimal;
                }

                m_results.AllPulsesTimeWindow.SetValue(0, ts);
            }
        }

        /// <summary>
        /// Completes the engine analysis, publishes the trigger position and train results, then
        /// finishes pending pulse details and sets the pulse-number range. It flags
        /// AnalysisComplete last and returns true.
        /// </summary>
        private bool FinishAnalysis(bool allFragments, ref bool earlyTermination)
        {
            CompleteAnalysis(m_referenceSamples, ref earlyTermination);
            m_triggerPosition = m_triggerPositionCurrentRecord;
            m_results.TriggerPosition.SetValue(m_triggerPositionCurrentRecord, TimeSpan);
            
            using (Sys.ISDB.BeginTransaction())
            {
                m_dsplPulse.SetTrainPulseResults(m_results.TrainResults, TimeSpan);

                // A manual offset type copies the train frequency error into the parameter cells.
                if (m_parameters.FrequencyOffsetType.Value == PulseFrequencyOffsetType.Manual)
                {
                    double freqErr = 0;
                    // The train frequency error is copied only when its status is Normal.
                    // Otherwise the value stays 0.
                    if (m_results.TrainResults.FrequencyError.Status == ResultStatus.Normal)
                    {
                        freqErr = m_results.TrainResults.FrequencyError.Value;
                    }
                    m_parameters.FrequencyError.InternalSetValue(freqErr);
                }
            }

            int totalNumOfPulses = m_dsplPulse.CumulativeNumberOfPulses;
            m_results.SinglePulseResultsArray.SetNumberValidPulses(totalNumOfPulses);
            // Per-pulse finishing runs when stopping, or when a fragment beyond index 0 was
            // analysed; otherwise the results posted during fragment processing are kept.
            if (allFragments || m_lastFragmentNumberAnalysed > 0)
            {
                // Works in packets with one transaction each, e.g. 450 pulses give 0–199, 200–399
                // and 400–449; later packets yield the thread first.
                for (int p = 0; p < totalNumOfPulses; p += s_GetPulseDetailsPacketSize)
                {
                    if (p != 0)
                    {
                        // avoid issues with single-core solutions
                        Thread.Sleep(0);
                    }

                    int lastPulseNum = Math.Min(p + s_GetPulseDetailsPacketSize - 1, totalNumOfPulses - 1);
                    using (Sys.ISDB.BeginTransaction())
                    {
                        FinishSinglePulseResults(p, lastPulseNum);
                    }
                }
            }

            if (totalNumOfPulses >= 1)
            {
                // Makes every found pulse selectable, e.g. minimum 1 and 5 pulses give a maximum
                // of 5.
                m_pulseParameters.PulseNumber.MaximumDecimal = (totalNumOfPulses - 1) + m_pulseParameters.PulseNumber.MinimumDecimal;
            }
            else
            {
                // No pulses: results are cleared and the range collapses.
                ProcessFragmentResults(PulseProcessResultsType.ClearOnly);
            }

            m_results.AnalysisComplete.Value = true;
            
            return true;
        }

        /// <summary>
        /// For each pulse in the inclusive range that is not marked complete, refetches details and
        /// scalars from the engine using the fragment info stored when the pulse was posted. It
        /// then marks the pulse complete and refreshes its traces. A missing entry is handled as a
        /// default PulseDetails.
        /// </summary>
        private void FinishSinglePulseResults(int startPulseNumber, int lastPulseNumber)
        {
            for (int pulseNumber = startPulseNumber; pulseNumber <= lastPulseNumber; pulseNumber++)
            {
                PulseDetails? plsDetailsN = m_results.SinglePulseResultsArray.GetDetails(pulseNumber);
                PulseDetails plsDetails = new PulseDetails();
                if (plsDetailsN != null) 
                {
                    plsDetails = (PulseDetails)plsDetailsN;
                } 

                if (!plsDetails.Complete)
                {
                    PulseScalars pulseScalars = new PulseScalars();
                    long timeReference;
                    int fragmentIndex;
                    m_results.SinglePulseResultsArray.GetFragmentInfo(pulseNumber, out timeReference, out fragmentIndex);
                    m_dsplPulse.GetSinglePulseResults(pulseNumber, timeReference, ref plsDetails, ref pulseScalars);

                    m_results.SinglePulseResultsArray.SetDetails(pulseNumber, plsDetails,
                                                                 fragmentIndex, m_samplingInterval,
                                                                 timeReference, true);
                    m_results.SinglePulseResultsArray.SetScalars(pulseNumber, pulseScalars, 
                                                                 TimeSpan, true);
                    GetPhaseFreqVector(PulseVectors.Phase, pulseNumber);
                    GetPhaseFreqVector(PulseVectors.FreqDeviation, pulseNumber);
                    GetPhaseFreqVector(PulseVectors.FreqError, pulseNumber);
                    GetPhaseFreqVector(PulseVectors.Envelope, pulseNumber);
                }
            }
        }

        /// <summary>
        /// Picks the span to request from the source according to the filter choice, caps the
        /// filter and measurement bandwidth cells, sets the analysis length and writes span and
        /// center frequency to the source. Does nothing when no RF source settings are available.
        /// </summary>
        private void SetupSource()
        {
            double max, min, real;

            IRFInputSourceSettings sourceSettings = GetRFSettings();
            if (sourceSettings != null)
            {
                double ddcCenter = m_lancerAnalysisParams.MeasurementFrequency.Value;

                const int width = 110000000; // Use a universal maximum (the smallest of the field options)

                m_requestedSpan = width;

                double maxMeas;
                double minMeas;
                sourceSettings.Span.GetRange(out minMeas, out maxMeas);
                // The recommended Gaussian filter bandwidth at the source's widest span becomes
                // the maximum allowed filter bandwidth.
                double maxM = m_dsplPulse.GetRecommendedFilterBW(PulseFilterType.Gaussian, (float)maxMeas);

                double maxSample;
                sourceSettings.GetSampleFreqAndSpanLimit(maxMeas, ddcCenter, out maxSample, out max, out min);

                // NoFilter uses the widest realtime span and writes it back as the measurement
                // bandwidth.
                if(m_pulseParameters.MeasurementFilter.Value == PulseMeasurementFilter.NoFilter)
                {
                    m_requestedSpan = sourceSettings.MaximumRealtimeSpan;
                    sourceSettings.GetSampleFreqAndSpanLimit(m_requestedSpan, ddcCenter, out maxSample, out max, out min);
                    real = maxSample;
                    using (Sys.ISDB.BeginTransaction())
                    {
                        m_parameters.MeasurementBW.InternalSetValue(m_requestedSpan);
                    }
                }
                else if (m_pulseParameters.MeasurementFilter.Value == PulseMeasurementFilter.Gaussian)
                {
                    // Gaussian derives the span from the user filter bandwidth through the
                    // engine's recommendation.
                    m_requestedSpan = m_dsplPulse.GetRecommendedBW(PulseFilterType.Gaussian, (float)m_pulseParameters.MeasurementFilterBW.Value);
                    sourceSettings.GetSampleFreqAndSpanLimit(m_requestedSpan, ddcCenter, out real, out min, out max);
                }
                else
                {
                  // Any other choice uses the user-entered measurement bandwidth as the span.
                  m_requestedSpan = m_pulseParameters.MeasurementBW.Value;
                  sourceSettings.GetSampleFreqAndSpanLimit(m_requestedSpan, ddcCenter, out real, out min, out max);
                }

                using (Sys.ISDB.BeginTransaction())
                {
                    m_pulseParameters.MeasurementFilterBW.Maximum = maxM;
                    m_pulseParameters.MeasurementBW.Maximum = maxMeas;
                }

                // Analysis length is a fixed fragment size at the sampling rate the source reports
                // for the chosen span.
                SetAnalysisLengthFromSamplingInterval(1.0 / real);

                sourceSettings.Span.Value = m_requestedSpan;
                sourceSettings.CenterFrequency.Value = ddcCenter;
                // Multiple acquisitions are always switched off for this measurement.
                sourceSettings.MultipleAcquisitions.Value = false;
            }
        }

        /// <summary>
        /// Pushes the sampling rate and every cached analysis setting into the engine; called for
        /// each record before any window calculation that depends on engine limits.
        /// </summary>
        private void SetupDSPL(double samplingFrequency)
        {
            m_dsplPulse.SetSamplingRate(samplingFrequency);
            m_dsplPulse.SetDetectionThresholdIndBc(m_powerThreshold);
            m_dsplPulse.SetMaxDipTimeInSec(m_timeThreshold);
            m_dsplPulse.SetMeasurementFilter(m_measurementFilterType, m_measurementFilterBW);
            m_dsplPulse.SetManualFrequencyErrorMode(!m_frequencyOffsetAuto);
            m_dsplPulse.SetManualFrequencyError(m_manualFrequencyOffset);
            m_dsplPulse.SetCarrierType(m_carrierType);
            m_dsplPulse.Set50percentUnit(m_intensityMode);
            m_dsplPulse.SetHighLevelRatio(m_riseFallHigh);
            m_dsplPulse.SetLowLevelRatio(m_riseFallLow);
            m_dsplPulse.SetPPPTimeOffset(m_phaseMeasurementLocation);
            m_dsplPulse.SetMaxReferenceMode(m_pointLocationMethod);
            m_dsplPulse.SetRippleMeasurePortion(m_ripplePortionOfPulseTop);
            m_dsplPulse.SetMaxNofPulses(m_maxNumberOfPulses);
            m_dsplPulse.SetChirpBW(m_chirpBW);
            m_dsplPulse.SetPhaseFreqWindow(m_freqPhaseStartTime, m_freqPhaseStopTime);
        }

        /// <summary>
        /// Asks the base class for acquisition, analysis and reference windows using the engine's
        /// minimum offset and minimum window length. Returns whether a start reference was found
        /// and updates the time span only in that case.
        /// </summary>
        bool GetDataWindows(IRecord record, double samplingInterval, int numSamplesAvailable, 
                            out int acqStartSamples, out int acqLengthSamples, 
                            out int analysisStartSamples, out int analysisLengthSamples, out int analysisLengthSymbols,
                            out int startReference)
        {
            bool startReferenceFound = false;

            int minOffset = m_dsplPulse.MinOffset();
            int minLength = m_dsplPulse.GetMinAnalysisWindowLength();

            bool limited;
            double timeStamp;
            startReferenceFound = GetAnalysisWindow(record, samplingInterval, numSamplesAvailable, minOffset, minLength, -1,
                                                    out acqStartSamples, out acqLengthSamples,
                                                    out analysisStartSamples, out analysisLengthSamples,
                                                    out startReference, out analysisLengthSymbols, 
                                                    out limited, out timeStamp, 0.0);

            if (startReferenceFound)
            {
                m_acqTimeSpan.Start = timeStamp;                   // start of analysis window
                // Length in seconds, e.g. 5120 samples at 10 ns give 51.2 µs.
                m_acqTimeSpan.Length = analysisLengthSamples*samplingInterval;
                
                m_startReference = startReference * samplingInterval;  // start of typical On ON Amplitude estimation
            }

            // Raised whenever the base calculation reports the window was limited, whether or not
            // a reference was found.
            MeasurementStatusCondition(s_patternStartExtends, limited);

            return startReferenceFound;
        }

        /// <summary>
        /// Converts a 5120-sample fragment and the engine's minimum offset into seconds, e.g. 5120
        /// samples at 10 ns give 51.2 µs.
        /// </summary>
        private void SetAnalysisLengthFromSamplingInterval(double samplingInterval)
        {
            int fragSize = 5120;

            int minOffset = m_dsplPulse.MinOffset();

            SetAnalysisLength(fragSize * samplingInterval, minOffset * samplingInterval);
        }

        private void GetIQData(IIQData iqData, int acqStart, int newFragIndex, int newFragLength)
        {
            // acqStart is added so fragment indexes stay relative to the acquisition window rather
            // than the record.
            iqData.GetData(acqStart + newFragIndex, newFragLength, m_iq);
        }

        private void CheckAnalysisLength(int len)
        {
            if (len > 1000000)
            {
                m_results.Clear();
                GC.Collect();
            }
        }

        /// <summary>
        /// Returns the current fragment counter, setting the analysis start time on the first call
        /// of an analysis. The counter becomes -1 when the record timestamp is more than 86400 past
        /// that start, as measured by TimeStamp.Difference.
        /// </summary>
        private int GetNextFragmentIndex(IRecord record, int firstFragmentStart, int totalCumulativePulses)
        {
            if (m_firstTimestamp == TimeStamp.Invalid)
            {
                SetFirstTimestamp(record.Timestamp, firstFragmentStart);
            }

            m_timeLimit = false;
            if ((m_firstTimestamp != TimeStamp.Invalid) 
                && (TimeStamp.Difference(record.Timestamp, m_firstTimestamp) > 86400m))
            {
                m_timeLimit = true;
                // Analysis window start pointer
                m_nextFragmentIndex = -1;
            }

            return m_nextFragmentIndex;
        }

        /// <summary>
        /// Decides whether a record starts a new analysis and whether to skip it. A negative
        /// FastFrameID makes every record its own analysis, and a changed fast-frame id starts a
        /// new analysis. Records are skipped after a settings change, or when the analysis is
        /// complete and the record continues the same fast frame.
        /// </summary>
        private void GetRecordStatus(IRecord record, ref bool firstRecordOfAnalysis, bool lastRecordOfAnalysis, out bool skipThisRecord)
        {
            if (firstRecordOfAnalysis)
            {
                m_lastFastFrameId = -1;
                m_skipFastFrame = false;
            }

            bool firstRecordOfFastFrame = ((record.FastFrameID < 0) ? true
                                                                    : record.FastFrameID != m_lastFastFrameId);

            if (firstRecordOfFastFrame && !firstRecordOfAnalysis)
            {
                // New fast frame is first record of new analysis
                firstRecordOfAnalysis = true;
                m_skipFastFrame = false;
            }

            skipThisRecord = m_skipFastFrame || (m_analysisComplete && !firstRecordOfFastFrame && !firstRecordOfAnalysis);

            m_lastFastFrameId = record.FastFrameID;
        }

        private void SetFirstTimestamp(TimeStamp ts, int firstFragmentStart)
        {
            // The start is the record timestamp plus the first fragment offset, e.g. 1000 samples
            // at 10 ns add 10 µs.
            m_firstTimestamp = new TimeStamp(ts, firstFragmentStart * (decimal)m_samplingInterval);
        }

        private void CurrentFragmentAnalysed()
        {
            m_nextFragmentIndex++;
        }

        /// <summary>
        /// Resets all per-analysis counters and flags so the next fragment loop starts fresh.
        /// Result memory is released when GetMemoryUsage(100000) reports more than 100000000.
        /// </summary>
        private void RestartAnalysis()
        {
            m_firstTimestamp = TimeStamp.Invalid;
            m_nextFragmentIndex = 0;
            m_analysisComplete = false;
            m_analysisCompleted = false;
            m_numberSamplesAnalysed = 0;
            m_lastFragmentNumberAnalysed = 0;
            m_notEnoughMemory = false;
            m_stopBeforeAnalysisComplete = false;

            long memoryUsage = m_results.SinglePulseResultsArray.GetMemoryUsage(100000);
            if (memoryUsage > 100000000)
            {
                ReleaseResultsMemory();
            }
        }

        /// <summary>
        /// The first record restarts numbering and the results array and gets zero offsets. A later
        /// record's offset is the time from the analysis start to this record's window start,
        /// converted to samples, e.g. 2 ms at 100 MHz gives 200000 samples.
        /// </summary>
        private void NewRecord(IRecord record, bool first, int firstFragmentStart, out double acqStartOffset, out long acqStartOffsetSamples)
        {
            acqStartOffset = 0.0;
            acqStartOffsetSamples = 0;

            if (first)
            {
                m_recordNumThisAnalysis = 1;
                m_results.SinglePulseResultsArray.InitializeNewAnalysis();
            }
            else
            {
                m_recordNumThisAnalysis++;
                TimeStamp analStart = new TimeStamp(record.Timestamp, RSAMath.SafeConvert(firstFragmentStart * m_samplingInterval));
                acqStartOffset = (double)TimeStamp.Difference(analStart, m_firstTimestamp);
                acqStartOffsetSamples = RSAMath.RoundLong(acqStartOffset * m_samplingFrequency);
            }

            // The engine is told about every new acquisition and whether it starts the analysis.
            m_dsplPulse.NewAcquisition(record.Timestamp, first);
        }

        /// <summary>
        /// Reports any difference with the cached settings using exact comparison, so any float
        /// change counts.
        /// </summary>
        private bool AnalysisParameterChanged(float powerThreshold, float timeThreshold, PulseMeasurementFilter measurementFilter,
                                              float measurementFilterBW, bool frequencyOffsetAuto, float manualFrequencyOffset,
                                              float phaseMeasurementLocation, float ripplePortionOfPulseTop,
                                              PulseFilterType measurementFilterType, PulseCarrierType carrierType,
                                              PulseIntensityMode intensityMode, float riseFallHigh, float riseFallLow, 
                                              PulseReferenceMode pointLocationMethod, float chirpBW, float freqPhaseStartTime,
                                              float freqPhaseStopTime)
        {
            return (powerThreshold != m_powerThreshold ||
                    timeThreshold != m_timeThreshold ||
                    measurementFilter != m_measurementFilter ||
                    measurementFilterBW != m_measurementFilterBW ||
                    frequencyOffsetAuto != m_frequencyOffsetAuto ||
                    manualFrequencyOffset != m_manualFrequencyOffset ||
                    phaseMeasurementLocation != m_phaseMeasurementLocation ||
                    ripplePortionOfPulseTop != m_ripplePortionOfPulseTop ||
                    measurementFilterType != m_measurementFilterType ||
                    carrierType != m_carrierType ||
                    intensityMode != m_intensityMode ||
                    riseFallHigh != m_riseFallHigh ||
                    riseFallLow != m_riseFallLow ||
                    pointLocationMethod != m_pointLocationMethod ||
                    chirpBW != m_chirpBW ||
                    freqPhaseStartTime != m_freqPhaseStartTime ||
                    freqPhaseStopTime != m_freqPhaseStopTime);
        }

        /// <summary>
        /// The results array provides the buffer for the pulse's trace and the engine fills it.
        /// </summary>
        private void GetPhaseFreqVector(PulseVectors which, int pulseNumber)
        {
            FloatArray arr;
            m_results.SinglePulseResultsArray.GetVector(which, pulseNumber, out arr);
            m_dsplPulse.GetVector(which, pulseNumber, arr);
        }

        private bool ReachedNumberSampleLimit()
        {
            // Strictly greater, so exactly s_maxNumberSamples new samples still allows another
            // fragment.
            return (m_numberSamplesAnalysed > s_maxNumberSamples);
        }

        private void ReleaseResultsMemory()
        {
            // Clears all result cells and forces a collection to return the memory.
            m_results.Clear();
            GC.Collect();
        }

        /// <summary>
        /// Raises the bandwidth-restriction condition when the requested measurement bandwidth
        /// exceeds the acquisition bandwidth, e.g. 120 MHz requested against 110 MHz acquired. The
        /// message carries the acquired bandwidth in Hz. A filtered measurement passes 0, so the
        /// condition is always cleared then.
        /// </summary>
        void AddBwRestrictedStatusMessage(double acqBW, double measurementBw)
        {
            bool returnedBW = true;
            String args = String.Empty;
            if (measurementBw > acqBW)
            {
                returnedBW = false;
                string[] str = base.SystemParameters.MeasurementBandwidth.ToStrings(acqBW);
                args = str[0] + str[1] + UnitsType.Hz.ToString();
            }
            this.MeasurementStatusCondition(s_measurementBwRestriction, !returnedBW, args);
        }
    }
}
