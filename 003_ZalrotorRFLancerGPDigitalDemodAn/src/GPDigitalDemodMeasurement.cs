/*
 * Runs a general-purpose digital demodulation measurement on RF IQ records. It configures a DSPL
 * demodulator wrapper from the demod parameter cells and gives it one analysis window per record.
 * During Setup, ComputeSpan asks the demodulator for a recommended bandwidth, and SetupSource
 * writes span and center frequency to the RF source and sets the default analysis length,
 * configuring the demodulator on the way. For each record, InternalProcessRecord picks the sample
 * windows, reconfigures the demodulator and runs Analyze. On success it stores the acquisition
 * time span and copies scalar results into the shared cells. Channel filter settings are pushed to
 * the demodulator only when they change, and caught exceptions other than OutOfMemoryException are
 * swallowed or become the analysis-failure status condition.
 */
using System.ComponentModel.Design;
using System;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{   
    public class GPDigitalDemodMeasurement : MeasurementImplementation
    {
        /// <summary>
        /// Set through SharedCells and must be assigned before a record is processed, because
        /// ProcessResults writes into both groups and GetDataWindows reads the symbol rate through
        /// Parameters.
        /// </summary>
        private GPDigitalDemodParameterCells m_parameters;
        private GPDemodResultCells m_results;
        
        /// <summary>
        /// Time of the first demodulated symbol: the demodulator's offset plus the analysis window
        /// start, recomputed on each successful analysis.
        /// </summary>
        private double m_timeOffsetToFirstSymbol;
        /// <summary>
        /// Seconds between result points, 1 / (symbol frequency × points per symbol).
        /// </summary>
        private double m_resultPointInterval;

        /// <summary>
        /// Reused buffer that receives each record's data window before Analyze.
        /// </summary>
        private IQArray m_iq;
        /// <summary>
        /// Filled only by ProcessResults, so it keeps the values of the last successful analysis
        /// otherwise.
        /// </summary>
        private GPDemodScalarResults m_scalarResults;

        private ILancerAnalysisParameters m_lancerAnalysisParams;
        private IGPDigitalDemodParameters m_demodAnalysis;
     
        /// <summary>
        /// Demodulator wrapper owned by this measurement; it also serves as the Results object.
        /// </summary>
        private GPDemodulation m_dsplDemod;

        /// <summary>
        /// Reset to invalid for each record that yields data and filled only when Analyze succeeds,
        /// so readers see an invalid span after a failed analysis.
        /// </summary>
        private AcquisitionTimeSpan m_acqTimeSpan;
        /// <summary>
        /// Start of the data window in seconds (dataStart × sampling interval), updated only when a
        /// complete window is found.
        /// </summary>
        private double m_startReference;
              
        /// <summary>
        /// Trigger position of the last record, or 0 when timing refers to the acquisition start or
        /// the most recent data.
        /// </summary>
        private decimal m_triggerPosition;
        /// <summary>
        /// Span chosen in SetupSource from the demodulator's recommended bandwidth, also used when
        /// extracting IQ data from a record set.
        /// </summary>
        private double m_requestedSpan;
        private double m_samplingFrequency;

        private double m_channelFilterBandwidth;
        private bool m_enableChannelFilter;
        /// <summary>
        /// Dirty flag set by CacheChannelFilter and cleared by SetupDSPL once SetChannelFilter has
        /// been called.
        /// </summary>
        private bool m_updateChannelFilter;

        /// <summary>
        /// Only RF input source settings are accepted as a data source.
        /// </summary>
        private static Type[] s_supportSources = new[]
        {
            typeof(IRFInputSourceSettings)
        };

        private static string s_measurementId = "GPDemod";

        public GPDigitalDemodMeasurement(IRSASystem sys)
            : base(sys)
        {
            m_iq = new IQArray();
            m_scalarResults = new GPDemodScalarResults();

            m_acqTimeSpan = AcquisitionTimeSpan.InvalidTimeSpan;

            // The -1 start value makes the first CacheChannelFilter call see a changed bandwidth
            // and flag an update.
            m_channelFilterBandwidth = -1;

            // Registering the demodulator with MakeDisposable ties its release to the measurement.
            MakeDisposable(m_dsplDemod = new GPDemodulation());
        }

        /// <summary>
        /// The source and demodulator are configured by SetupSource before the optional dump, so
        /// the dump runs on a configured demodulator.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            SetupSource();

            if (m_lancerAnalysisParams.DumpParametersAndData.Value && m_dsplDemod != null)
            {           
                try
                {
                    m_dsplDemod.Dump();
                }
                catch (Exception ex)
                {
                    if(ex is OutOfMemoryException)
                        throw ex;
                
                    // Ignore any other error as this is a debugging feature
                }

                // The dump request is one-shot: the flag is cleared after each attempt, whether it
                // succeeded or not.
                m_lancerAnalysisParams.DumpParametersAndData.Value = false;
            }
        }
        
        public override Type[] SupportedSourcesSettings
        {
            get
            {
                return s_supportSources;
            }
        }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            // Adds the shared demod parameter cell to this measurement's collection without making
            // the collection its parent.
            collection.AddChildNotParent(MeasurementsFactory.GetGPDigitalDemodParameters(Analysis) as Cell);
        }

        public override void Initialize(IAnalysis analysis)
        {
            // Caches the system parameters and demod parameters before base initialization; both
            // are read again in Setup and for each record.
            m_lancerAnalysisParams = analysis.SystemParameters as ILancerAnalysisParameters;
            m_demodAnalysis = MeasurementsFactory.GetGPDigitalDemodParameters(analysis);

            base.Initialize(analysis);
        }

        public override void Abort()
        {
            // The base measurement is aborted first, then any analysis running in the demodulator.
            base.Abort();
            try
            {
                m_dsplDemod.AbortAnalyze();
            }
            catch (Exception ex)
            {
                if(ex is OutOfMemoryException)
                    throw ex;
                
                // Just ignore any other exceptions, particularly CueNoData
            }
        }

        public GPDemodCells SharedCells
        {
            set
            {
                // Write-only setter that splits the shared cell group into its parameter and
                // result cells.
                m_parameters = value.ParameterCells;
                m_results = value.ResultCells;
            }
        }

        public static string MeasId
        {
            get
            {
                return s_measurementId;
            }
        }
        
        public GPDigitalDemodParameterCells Parameters
        {
            get
            {
                return m_parameters;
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

        public decimal TriggerPosition
        {
            get
            {
                return m_triggerPosition;
            }
        }

        public double SamplingFrequency
        {
            get
            {
                return m_samplingFrequency;
            }
        }
                
        public IGPDemodResults Results
        {
            get
            {
                // Exposes the demodulator itself as the result source, so what it returns changes
                // with each Analyze call.
                return m_dsplDemod;
            }
        }

        public GPDemodScalarResults ScalarResults
        {
            get
            {
                return m_scalarResults;
            }
        }

        public GPDemodResultCells ResultCells
        {
            get
            {
                return m_results;
            }
        }

        public double TimeOffset
        {
            get
            {
                return m_timeOffsetToFirstSymbol;
            }
        }

        public double SecondsPerResultPoint
        {
            get
            {
                return m_resultPointInterval;
            }
        }

        /// <summary>
        /// Analyzes one record and returns Processed_Completed only when Analyze returns NO_ERROR.
        /// Every early exit (no data, no RF settings, zero sampling frequency, incomplete window,
        /// short IQ read) keeps Processed_NeedsMoreRecords.
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            ProcessDataResult res = ProcessDataResult.Processed_NeedsMoreRecords;
            // Each record is treated as the last of its record set.
            lastInRecordSet = true;

            IIQData data = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, m_requestedSpan);
            if (data == null)
            {
                return res;
            }

            // Cleared as soon as a record yields data, so a span from an earlier record is not
            // left in place.
            m_acqTimeSpan = AcquisitionTimeSpan.InvalidTimeSpan;

            ILancerAnalysisParameters analysisParams = Analysis.SystemParameters as ILancerAnalysisParameters;
            // A start reference not listed below leaves m_triggerPosition at its previous value.
            switch (analysisParams.AnalysisTiming.StartReference.Value)
            {
                case TimingReference.TriggerPoint:
                    m_triggerPosition = data.TriggerPosition;
                    break;
                case TimingReference.MostRecent:
                case TimingReference.AcquisitionStart:
                    m_triggerPosition = 0;
                    break;                
            }

            IRFInputDataSettings dataSettings = data.GetDataSettingsObject() as IRFInputDataSettings;
            if (dataSettings == null)
            {
                return res;
            }

            int sampleBlockSize = (int) dataSettings.AcquisitionSamples;
            m_samplingFrequency = dataSettings.SamplingFrequency;

            // A zero sampling frequency would make the interval below infinite, so the record is
            // skipped.
            if (m_samplingFrequency == 0)
            {
                return res;
            }            
 
            double samplingInterval = 1.0 / m_samplingFrequency;

            int dataStart;
            int dataLength;
            int analysisStart;
            int analysisLength;
            int analysisLengthSymbols;
            double analysisStartTime;

            // Only a complete analysis window leads to demodulation and to an update of the
            // analysis-failure condition.
            if (GetDataWindows(data, samplingInterval, sampleBlockSize, out dataStart, out dataLength, out analysisStart, out analysisLength, out analysisLengthSymbols, out analysisStartTime))
            {
                bool internalError = false;
                bool mycheckError = false;
                string myprim = null;
                string analysisFailureMessageBurstDetect = null;
                
                try
                {
                    // The demodulator is reconfigured for every record from the current parameters
                    // and that record's sampling frequency.
                    SetupDSPL(m_samplingFrequency);
                    data.GetData(dataStart, dataLength, m_iq);

                    // If the sample count differs from the requested length, nothing is analyzed
                    // and neither error flag is set.
                    if (m_iq.Count == dataLength)
                    {
                        m_dsplDemod.SetNofAnalysisSymbols(analysisLengthSymbols - 1);
                        m_dsplDemod.SetAnalysisWindow(analysisStart, analysisLength);
                        m_dsplDemod.SetIQAutoDumpEnable(m_lancerAnalysisParams.IQAutoSave.Value);

                        GPDDErrorCode errStatus;
                        if ((errStatus = m_dsplDemod.Analyze(m_iq)) == GPDDErrorCode.NO_ERROR)
                        {
                            // Length is samples × interval, e.g. 20000 samples at 10 MHz give 2
                            // ms.
                            m_acqTimeSpan.TimeReference = data.Timestamp;
                            m_acqTimeSpan.Start = analysisStartTime;
                            m_acqTimeSpan.Length = analysisLength * samplingInterval;

                            // ProcessResults reads TimeSpan.Start, so the span has to be filled
                            // before this call.
                            ProcessResults();

                            res = ProcessDataResult.Processed_Completed;

                            m_acqTimeSpan.RecordSetId = data.RecordSetID;
                            m_acqTimeSpan.RecordId = data.ID;
                        }
                        else
                        {
                            // A failed Analyze yields a message only for the burst-detection
                            // codes; other codes leave both error flags false.
                            mycheckError = SetErrorMessageBurstDetect(errStatus, out analysisFailureMessageBurstDetect);
                        }
                    }
                }
                catch (DSPLWrapperException ex)
                {
                    // The wrapper's message becomes the failure text; other exceptions set the
                    // flag but leave myprim null.
                    myprim = ex.Message;
                    internalError = true;
                }
                catch (Exception ex)
                {
                    if(ex is OutOfMemoryException)
                        throw ex;

                    internalError = true;
                }

                if (!internalError)
                {
                    // With sync word entry on, SyncPosition -1 counts as failure; m_scalarResults
                    // is refreshed only on a successful Analyze, so after a failed or skipped
                    // analysis this reads the previous result.
                    if (m_demodAnalysis.SyncWordEntry.Value && m_scalarResults.SyncPosition == -1)
                    {
                        internalError = true;
                        myprim = "Synch Word not found";
                    }
                }
                string outMsg = String.Empty;
                // The burst-detection message takes priority over an internal-error message.
                if (mycheckError)
                {
                    outMsg = analysisFailureMessageBurstDetect;
                }
                else if (internalError)
                {
                    outMsg = myprim;
                }

                // Set on every complete window with the current failure state, true or false.
                MeasurementStatusCondition((int)MeasurementInfoMsg.AnalysisFailure, (internalError || mycheckError), outMsg);
            }

            return res;
        }

        private void ProcessResults()
        {
            // Scalar results and shared cells are updated inside one ISDB transaction.
            using (ITransaction tx = Sys.ISDB.BeginTransaction())
            {
                Results.GetScalarResults(m_scalarResults);

                double timeOffsetAcrossEntireRecord = Results.GetTimeOffsetSeconds();
                // Adds the window start to the demodulator's offset, e.g. 1.5 µs + 20 µs = 21.5
                // µs.
                m_timeOffsetToFirstSymbol = timeOffsetAcrossEntireRecord + TimeSpan.Start;
                
                m_results.SymbolOffset.SetValue(m_timeOffsetToFirstSymbol, TimeSpan);

                // In Auto mode the measured frequency error is written back into the FreqError
                // cell; other modes leave the cell as set.
                if (m_parameters.FreqErrorType.Value == GPFrequencyErrorType.Auto)
                {
                    m_parameters.FreqError.InternalSetValue(m_scalarResults.FrequencyError);
                }
                
                // E.g. 1e6 symbols/s at 4 points per symbol gives 250 ns per result point.
                m_resultPointInterval = 1.0f / (m_scalarResults.SymbolFrequency * m_scalarResults.PointsPerSymbol);
            }
        }

        private void SetupSource()
        {
            IRFInputSourceSettings settings = GetRFSettings();
                        
            // Without RF settings the source and the analysis length stay untouched.
            if (settings != null)
            {
                double centerFrequency = m_lancerAnalysisParams.MeasurementFrequency.Value;
                double refLevelDbm = m_lancerAnalysisParams.RFReferenceLevel.GetValue(UnitsType.dBm);

                m_requestedSpan = ComputeSpan(centerFrequency, refLevelDbm, settings);

                double maxFSample, minSpan, maxSpan;
                settings.GetSampleFreqAndSpanLimit(m_requestedSpan, centerFrequency, out maxFSample, out minSpan, out maxSpan);

                // Caps the channelization filter bandwidth at the maximum sampling frequency for
                // the requested span, replacing the maximum ComputeSpan set just before.
                m_demodAnalysis.ChannelizationFilterBandwidth.Maximum = maxFSample;
                
                // Cached before SetAnalysisLengthFromSamplingInterval, whose SetupDSPL call then
                // pushes any pending channel filter change.
                CacheChannelFilter();

                double symbolRate = m_demodAnalysis.SymbolRate.Value;
                GPModulationType modType = m_demodAnalysis.ModulationType.Value;
                GPFilterType measFilter = m_demodAnalysis.MeasurementFilter.Value;
                float filterParam = (float) m_demodAnalysis.FilterParameter.Value;
                // The analysis length is derived at the maximum sampling frequency, 1 / maxFSample
                // seconds per sample.
                SetAnalysisLengthFromSamplingInterval(1.0 / maxFSample, symbolRate, modType, measFilter, filterParam);

                // The source settings are written last, after span and analysis length have been
                // computed.
                settings.Span.Value = m_requestedSpan;
                settings.CenterFrequency.Value = centerFrequency;
                settings.MultipleAcquisitions.Value = false;
            }
        }

        private void SetupDSPL(double samplingFrequency)
        {
            double symbolRate;
            GPModulationType modType;
            RSAArray<short> syncWord;
            GPSymbolCoding symbolCoding;
            GPPointsPerSymbol pointsPerSymbol;
            GPFrequencyErrorType freqErrorType;
            double freqError;
            GPFilterType measurementFilter;
            GPFilterType referenceFilter;
            float filterParam;
            float burstThreshold;
            GPBurstMode burstMode;
            bool swapIQ;
            GPEVMNormalization evmNormalization;

            // All parameters are read in one transaction so the demodulator gets a single
            // consistent snapshot; the demodulator calls run after it closes.
            using (ITransaction tx = Sys.ISDB.BeginTransaction())
            {
                symbolRate = m_demodAnalysis.SymbolRate.Value;
                modType = m_demodAnalysis.ModulationType.Value;

                if (m_demodAnalysis.SyncWordEntry.Value)
                {
                    syncWord = m_demodAnalysis.SyncWord.GetValue();

                    // Builds a mask of the low bitsPerSymbol bits, e.g. 2 bits give 0b11 = 3, so a
                    // sync entry of 6 becomes 2.
                    int bitsPerSymbol = ModulationInfo.BitsPerSymbol(modType);
                    uint symbolMask = 0;
                    for (int bitIdx = bitsPerSymbol - 1; bitIdx >= 0; bitIdx--)
                    {
                        symbolMask |= ((uint)1) << bitIdx;
                    }

                    for (int idx = 0; idx < syncWord.Count; idx++)
                    {
                        syncWord[idx] &= (short) symbolMask;
                    }
                }
                else
                {
                    // With sync word entry off, SetSyncWord receives null.
                    syncWord = null;
                }

                symbolCoding = m_demodAnalysis.SymbolCoding.Value;
                pointsPerSymbol = m_demodAnalysis.PointsPerSymbol.Value;
                freqErrorType = m_demodAnalysis.FrequencyErrorType.Value;
                freqError = m_demodAnalysis.ManualFrequencyError.Value;
                measurementFilter = m_demodAnalysis.MeasurementFilter.Value;
                referenceFilter = m_demodAnalysis.ReferenceFilter.Value;
                filterParam = (float) m_demodAnalysis.FilterParameter.Value;
                burstThreshold = (float) m_demodAnalysis.BurstThreshold.Value;
                burstMode = m_demodAnalysis.BurstMode.Value;
                swapIQ = m_demodAnalysis.SwapIQ.Value;
                evmNormalization = m_demodAnalysis.EVMNormalization.Value;
            }

            m_dsplDemod.SetSamplingInterval(1.0 / samplingFrequency);
            m_dsplDemod.SetSymbolRate(symbolRate);
            m_dsplDemod.SetModulationType(modType);
            ShortArray arg = null;
            if (syncWord != null)
            {
                arg = new ShortArray(syncWord);
            }
            m_dsplDemod.SetSyncWord(arg);
            m_dsplDemod.SetDifferentialCoding(symbolCoding == GPSymbolCoding.Differential);
            m_dsplDemod.SetSamplesPerSymbol((int) pointsPerSymbol);            
            // The sampling frequency is passed along with the error type and manual value.
            m_dsplDemod.SetFrequencyError(freqErrorType, freqError, samplingFrequency);
            m_dsplDemod.SetBurstDetectionThreshold(burstThreshold);
            m_dsplDemod.SetBurstDetectionMode(burstMode);
            m_dsplDemod.SetIQSwap(swapIQ);
            m_dsplDemod.SetEVMReferenceType(evmNormalization);

            // Measurement and reference filters share one filter parameter.
            m_dsplDemod.SetMeasurementFilter(measurementFilter, filterParam);
            m_dsplDemod.SetReferenceFilter(referenceFilter, filterParam);

            // The channel filter is re-sent only when CacheChannelFilter flagged a change.
            if (m_updateChannelFilter)
            {
                m_dsplDemod.SetChannelFilter(m_enableChannelFilter, m_channelFilterBandwidth);

                m_updateChannelFilter = false;
            }
        }

        /// <summary>
        /// Computes acquisition and analysis windows in samples through GetAnalysisWindow and
        /// returns false when no complete window fits. It also sets the data-clipping condition on
        /// every call.
        /// </summary>
        private bool GetDataWindows(IRecord record, double samplingInterval, int numSamplesAvailable, out int acqStartSamples, out int acqLengthSamples, out int analysisStartSamples, out int analysisLengthSamples, out int analysisLengthSymbols, out double analysisStartTime)
        {
            bool completeWindow = true;

            int dataStart;
            bool dataClipped;

            int minAnalysisStartSamples = 0;
            int maximumAnalysisWindowLength = 0;
            
            // If a query throws, the limit it would have set stays 0.
            try
            {
                minAnalysisStartSamples = m_dsplDemod.GetMinimumAnalysisWindowStart(samplingInterval);
                maximumAnalysisWindowLength = m_dsplDemod.GetMaximumAnalysisWindowLength(samplingInterval);
            }
            catch (Exception ex)
            {
                if(ex is OutOfMemoryException)
                    throw ex;
            }
            
            // Need one more window for the reference
            maximumAnalysisWindowLength -= minAnalysisStartSamples * 2;
                        
            // Samples per symbol, e.g. a 0.1 µs interval at 1e6 symbols/s gives 10, so the next
            // call gets 2 × 10 + 1 = 21. A maximum length of 100000 with a minimum start of 500
            // has already become 99000 above.
            double symSamples = 1.0 / (samplingInterval * Parameters.SymbolRate.Value);
            completeWindow = GetAnalysisWindow(record, samplingInterval, numSamplesAvailable, minAnalysisStartSamples, (int)(symSamples * 2 + 1), maximumAnalysisWindowLength, 
                                               out acqStartSamples, out acqLengthSamples, out analysisStartSamples, out analysisLengthSamples, out dataStart, out analysisLengthSymbols, out dataClipped, out analysisStartTime, symSamples);

            if (completeWindow)
            {
                // On an incomplete window m_startReference keeps its previous value.
                m_startReference = dataStart * samplingInterval;
            }
            MeasurementStatusCondition((int)MeasurementInfoMsg.AnalysisDataClipping, dataClipped);

            return completeWindow;
        }

        private double GetAnalysisStartSeconds()
        {
            // Analysis offset from the timing parameters, in seconds.
            return m_lancerAnalysisParams.AnalysisTiming.Offset.GetValue(UnitsType.s);
        }

        private double GetAnalysisLengthSeconds()
        {
            // Actual analysis length from the timing parameters, in seconds.
            return m_lancerAnalysisParams.AnalysisTiming.LengthActual.GetValue(UnitsType.s);
        }

        /// <summary>
        /// Returns the span the demodulator recommends for the current symbol rate, or 0 if that
        /// call throws. On the way it sets the SymbolRate and channelization filter maxima from
        /// what the widest span supports.
        /// </summary>
        private double ComputeSpan(double cf, double refLevelDbm, IRFInputSourceSettings settings)
        {
            double symSamples = 0;
            float filterParam = 0;
            GPModulationType modType = GPModulationType.QPSK;
            GPFilterType measFilter = GPFilterType.None;
            double symbolRateMax = 0;

            using (Sys.ISDB.BeginTransaction())
            {
                filterParam = (float) m_demodAnalysis.FilterParameter.Value;
                modType = m_demodAnalysis.ModulationType.Value;
                measFilter = m_demodAnalysis.ReferenceFilter.Value;
                symbolRateMax = m_demodAnalysis.SymbolRate.Maximum;               
            }
            
            double maxBw;
            double minSpan, maxSpan;  
                             
            settings.Span.GetRange(out minSpan, out maxSpan);
            
            double fSampleUsed;
            // maxBw is the board bandwidth at the widest span.
            settings.GetBoardSamplingInfo(maxSpan, out maxBw, out fSampleUsed);
                       
            // Get the best worse-case symbol time based on the demod analysis 
            try
            {
                // Queried at a sampling interval of 1 / maxSpan; if it throws, the SymbolRate
                // cell's current maximum is kept.
                symbolRateMax = m_dsplDemod.GetMaxSymbolRate(modType, 1.0 / maxSpan, measFilter, filterParam);
            }
            catch (Exception ex)
            {
                if(ex is OutOfMemoryException)
                    throw ex;
            }
            
            // Rounds down to a multiple of 100 kHz with a floor of 100 kHz, e.g. 12.34e6 becomes
            // 12.3e6 and 80e3 becomes 100e3.
            long roundSymbolRate = 100000;
            if (symbolRateMax > 100e3)
            {
                roundSymbolRate = ((long) (symbolRateMax / 100e3)) * 100000;
            }

            using (Sys.ISDB.BeginTransaction())
            {
                m_demodAnalysis.SymbolRate.Maximum = roundSymbolRate;
                m_demodAnalysis.ChannelizationFilterBandwidth.Maximum = maxBw;
                
                // symSamples here holds the current symbol rate, read after the new maximum is
                // applied.
                symSamples = m_demodAnalysis.SymbolRate.Value;
            }

            try
            {
                return m_dsplDemod.GetRecommendedBW(modType, symSamples, measFilter, filterParam);
            }
            catch (Exception ex)
            {
                if(ex is OutOfMemoryException)
                    throw ex;

                return 0;
            }
        }

        /// <summary>
        /// Sets the default analysis length and minimum start, in seconds, from demodulator values
        /// at the given sampling interval; if the demodulator throws, both are 0.
        /// </summary>
        private void SetAnalysisLengthFromSamplingInterval(double samplingInterval, double symbolRate, GPModulationType modType, GPFilterType measFilter, float filterParam)
        {
            // Samples per symbol rounded to an integer, e.g. 1 / (0.1 µs × 1e6) = 10.
            int symSamples = RSAMath.RoundInt(1.0 / (samplingInterval * symbolRate));
            int defaultAnalysisWindowLength = 0;
            int minAnalysisWindowStart = 0;

            try
            {
                // The demodulator is configured at this sampling rate before the window queries.
                SetupDSPL(1.0 / samplingInterval);
                
                defaultAnalysisWindowLength = m_dsplDemod.GetDefaultAnalysisWindowLength(samplingInterval, symbolRate, modType);
                // Two symbols are added to the minimum start, e.g. 200 + 2 × 10 = 220 samples, or
                // 22 µs at 0.1 µs per sample.
                minAnalysisWindowStart = m_dsplDemod.GetMinimumAnalysisWindowStart(samplingInterval, symbolRate, measFilter, filterParam) + 2 * symSamples;
            }
            catch (Exception ex)
            {
                if(ex is OutOfMemoryException)
                    throw ex;
            }

            SetAnalysisLength(defaultAnalysisWindowLength * samplingInterval, minAnalysisWindowStart * samplingInterval);            
        }

        /// <summary>
        /// Compares the enable flag and bandwidth with the cached values and marks the channel
        /// filter for re-sending on any change.
        /// </summary>
        private void CacheChannelFilter()
        {
            bool enable = m_demodAnalysis.EnableChannelFilterBandwidth.Value;
            if (enable != m_enableChannelFilter)
            {
                m_enableChannelFilter = enable;
                m_updateChannelFilter = true;
            }
            
            double bw = m_demodAnalysis.ChannelizationFilterBandwidth.Value;
            if (bw != m_channelFilterBandwidth)
            {
                m_channelFilterBandwidth = bw;
                m_updateChannelFilter = true;
            }
        }
        /// <summary>
        /// Maps burst-detection failures to messages only when burst mode is Off; any other code,
        /// or any code in another mode, returns false with a null message.
        /// </summary>
        private bool SetErrorMessageBurstDetect(GPDDErrorCode errCode, out string analysisFailureMessageBurstDetect)
        {
            if (m_demodAnalysis.BurstMode.Value==GPBurstMode.Off)
            {
                if (errCode == GPDDErrorCode.BURST_NOT_DETECTED_INCOMPLETE_BURST )   
                {
                    analysisFailureMessageBurstDetect = "Incomplete burst";
                    return true;
                }

                if (errCode == GPDDErrorCode.BURST_NOT_DETECTED )
                {
                    analysisFailureMessageBurstDetect = "No burst detected";
                    return true;
                }
            }

            analysisFailureMessageBurstDetect = null;
            return false;
        }
    }
}
