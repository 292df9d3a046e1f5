/*
 * Abstract base for time-domain measurements of RF IQ input. Setup calls SetupSource, which reads
 * measurement bandwidth and frequency, configures the RF source and analysis length, then reads
 * the trace-point limits through BaseSetup. For each record, InternalProcessRecord fetches IQ
 * samples, checks bandwidth, picks the analysis window, trigger position and time span, and calls
 * ProcessAnalysisWindow. That method runs the subclass's ProcessResult into m_resultArray and then
 * SendResultToISDB, which decimates and publishes the trace. The buffers m_iq, m_resultArray,
 * m_decimationArray and m_timeSpan are reused across records.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.Measurements
{
    abstract internal class SignalVsTimeMeasBase : MeasurementBase, IAcceptLowerSpan
    {
        public SignalVsTimeMeasBase(IRSASystem system, ISignalVsTimeMeasurementInformation measurement)
            : base(system)
        {
            m_measurement = measurement;
        }

        #region IMeasurement Members

        public override IMeasurementViewInformation Type
        {
            get { return m_measurement.MeasViewInformation; }
        }

        /// <summary>
        /// Only RF input source settings are accepted.
        /// </summary>
        private static Type[] s_supportSources = new Type[] { typeof(IRFInputSourceSettings)};
        public override Type[] SupportedSourcesSettings
        {
            get { return s_supportSources; }
        }

        #endregion

        /// <summary>
        /// Subclasses must create both cell groups. CreateCells calls this and stores the results
        /// in m_paramCells and m_resultCells.
        /// </summary>
        abstract protected void CreateParamAndResultCells(out SignalVsTimeParameterCells paramCells, out SignalVsTimeResultCells m_resultCells);
        #region IMeasurement Members





        /// <summary>
        /// The DSPL measurement object and the waveform processor are created and registered for
        /// disposal before base initialization runs.
        /// </summary>
        public override void Initialize(IAnalysis analysis)
        {
            MakeDisposable(m_dsplMeas = new InstantaneousVectorMeasurements());
            MakeDisposable(m_processedWaveform = new WaveformProcessing());
            base.Initialize(analysis);
        }

        public override void ResetTraces()
        {
            base.ResetTraces();
            m_processedWaveform.ResetProcessing();
        }

        protected override AvailableMarkerCapabilities MarkerSearchSupport
        {
            get { return AvailableMarkerCapabilities.NextSmallerLarger | AvailableMarkerCapabilities.NextRightLeft | AvailableMarkerCapabilities.MinimumMaximum; }
        }

        #endregion

        #region IEnabled Members

        public virtual bool Enabled
        {
            get { return true; }
        }

        #endregion
        #region MeasurmentBase Members


        /// <summary>
        /// Both cell groups are attached as children of the measurement's collection.
        /// </summary>
        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            CreateParamAndResultCells(out m_paramCells, out m_resultCells);
            collection.AddChild(m_paramCells);
            collection.AddChild(m_resultCells);
        }



        #endregion

        #region IConfigureMeasurement Members


        /// <summary>
        /// SetupSource runs after the base setup, so it sees the base's configured state.
        /// </summary>
        public override void Setup()
        {
            base.Setup();
            SetupSource();
        }


        /// <summary>
        /// Receives the samples read for each record; its contents are replaced on every call.
        /// </summary>
        protected IQArray m_iq = new IQArray();
        protected FloatArray m_resultArray = new FloatArray();
        /// <summary>
        /// Starts invalid and is overwritten field by field for each record before it is passed on.
        /// </summary>
        protected AcquisitionTimeSpan m_timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
        /// <summary>
        /// Shared output buffer for DecimateResultArray, so each decimating or truncating call
        /// overwrites the previous output.
        /// </summary>
        private FloatArray m_decimationArray = new FloatArray();

        /// <summary>
        /// Decimates the result, resizes the processor when needed, sets the time axis from the
        /// window start to the decimated stop time, adds the trace, and commits the result and
        /// decimation factor in one transaction. Returns true when processing is complete or the
        /// measurement is stopped.
        /// </summary>
        protected virtual bool SendResultToISDB(FloatArray resultArray, AcquisitionTimeSpan timeSpan, double stopTime, decimal triggerPosition)
        {
            FloatArray data;
            double decimatedStopTime;
            TraceDetection detection = m_paramCells.TraceParams.Detection.Value;
            int decimationFactor = DecimateResultArray(resultArray, out data, detection, m_allowDecimation, m_maxOutputCount,
                timeSpan.Start, stopTime, out decimatedStopTime,
                m_measurement.VerticalUnits, null);

            // The processor is reset when a reset is pending or the trace length changed, so it
            // never receives a trace of a different length than it was sized for.
            if (ResetTracesPending || (data.Count != m_processedWaveform.Count))
            {
                m_processedWaveform.Reset(data.Count);
                ResetTracesPending = false;
            }

            m_processedWaveform.SetXScaling(timeSpan.Start, decimatedStopTime, UnitsType.s);

            m_processedWaveform.AddTrace(data, 0, timeSpan, false);
            using (Sys.ISDB.BeginTransaction())
            {
                // Set Results and all traces
                m_resultCells.TriggerPosition.SetValue((double)triggerPosition, timeSpan);
                m_processedWaveform.SetValue(timeSpan);
                m_paramCells.DecimationFactorParameter.Value = decimationFactor;
            }

            return Stopped || (m_processedWaveform.FullResultsComplete);
        }

        abstract protected void ProcessResult(double sampleRate, FloatArray resultArray, IQArray data, int start, int length, AcquisitionTimeSpan timeSpan);

        /// <summary>
        /// Configures the RF source from the system measurement parameters and then reads the
        /// trace-point limits. Any override must still call BaseSetup, or decimation stays off with
        /// a zero limit.
        /// </summary>
        protected virtual void SetupSource()
        {
            double tempCenterFreq = 0;

            // Both parameters are read inside one transaction, so bandwidth and frequency come
            // from the same state.
            using (Sys.ISDB.BeginTransaction())
            {
                m_measurementBw = SystemParameters.MeasurementBandwidth.Value;

                tempCenterFreq =  SystemParameters.MeasurementFrequency.Value;
            }
            //setting the sample frequency and span limit
            SourceInterfaces interfaces = GetSource(typeof(IRFInputSourceSettings));
            // Without an RF source nothing is configured, but BaseSetup still runs.
            if (interfaces != null)
            {
                IRFInputSourceSettings rfSettings = interfaces.Settings as IRFInputSourceSettings;

                double sampleFreq;
                double minSpan,spanRound;
                rfSettings.GetSampleFreqAndSpanLimit(m_measurementBw, tempCenterFreq, out sampleFreq,  out minSpan,  out spanRound);

                // The analysis length is set to at least 100 samples' worth of time. For example,
                // a 50e6 sample frequency gives 100 / 50e6 = 2e-6 s.
                const double minResultLength = 100;
                SetAnalysisLength(minResultLength / sampleFreq, 0);
                rfSettings.CenterFrequency.Value = tempCenterFreq;
                rfSettings.Span.Value = this.m_measurementBw;

                ((ISourceSettings)rfSettings).MultipleAcquisitions.Value = false;
            }
            // Reads m_allowDecimation and m_maxOutputCount, which SendResultToISDB uses for every
            // record.
            BaseSetup();
        }

        /// <summary>
        /// Returns Error when no IQ data is available, when the data settings are not RF input
        /// settings, or when no valid analysis window is found. lastInRecordSet is always true.
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex,
            IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            ProcessDataResult retVal = ProcessDataResult.Error;
            lastInRecordSet = true;

            // get data
            IIQData iqData = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, 0);
            if (iqData == null) { return ProcessDataResult.Error; }
            
            IRFInputDataSettings dataSettings = (iqData.GetDataSettingsObject() as IRFInputDataSettings);
            if (dataSettings == null)
            {
                return retVal;
            }
            // Raises or clears the bandwidth-restricted status for this record.
            AddBwRestrictedStatusMessage(dataSettings.AcquisitionBandwidth, m_measurementBw);

            int record_length = (int)dataSettings.AcquisitionSamples;
            // Sample period; for example, a 100e6 sampling frequency gives 1e-8 s.
            double acq_dt = 1.0 / dataSettings.SamplingFrequency;
            // setup record window to be processed
            int analysisStart, analysisCount, physStart, physCount;
            int traceLength, traceCount;
            bool changedAnalysisLength;
            bool reportAnalysisLengthAdjusted = false;
            double analysisStartTime;
            // If no window can be formed, retVal stays Error, but status 1021 is still updated
            // below.
            if (GetAnalysisWindow(iqData, acq_dt, record_length,
                0, 2, MaxAnalysisLength, out analysisStart, out analysisCount, out physStart,
                out physCount, out traceLength, out traceCount, out changedAnalysisLength,
                out analysisStartTime, 0))
            {
                if (changedAnalysisLength && (physCount == MaxAnalysisLength))
                {
                   // Only report that the analysis length was adjusted if it had to be limited to the maximum length.
                    // The 1ps difference in length due to round off error in floating point numbers is not enough to to cause this.
                    reportAnalysisLengthAdjusted = true;
                }

                // Reads analysisCount samples starting at analysisStart. physStart and physCount
                // then index the processed window inside m_iq.
                iqData.GetData(analysisStart, analysisCount, m_iq);

                // A short read is treated as an error rather than processed as partial data.
                if (m_iq.Count != analysisCount)
                {
                    return ProcessDataResult.Error;
                }

                ILancerAnalysisParameters analysisParams = Analysis.SystemParameters as ILancerAnalysisParameters;
                // Any other timing reference leaves m_triggerPosition at the value from the
                // previous record.
                switch (analysisParams.AnalysisTiming.StartReference.Value)
                {
                    case TimingReference.TriggerFrameStart:
                        m_triggerPosition = iqData.TriggerPosition;
                        break;
                    case TimingReference.AcquisitionStart:
                    case TimingReference.StartOfRecord:
                        m_triggerPosition = new decimal(0);
                        break;
                }

                // The time span describes the processed window: its start time, its duration, and
                // the record it came from.
                m_timeSpan.TimeReference = iqData.Timestamp;
                m_timeSpan.Start = analysisStartTime;
                m_timeSpan.Length = physCount * acq_dt;
                m_timeSpan.RecordId = iqData.ID;
                m_timeSpan.RecordSetId = iqData.RecordSetID;

                // Length covers physCount full periods, while the stop time is that of the last
                // sample. For example, 1000 samples at 1e-8 s starting at 0 give a length of 1e-5
                // s and a stop time of 9.99e-6 s.
                double stopTime = analysisStartTime + (physCount - 1) * acq_dt;

                retVal = ProcessAnalysisWindow(dataSettings.SamplingFrequency, m_iq, m_timeSpan, stopTime, physStart, physCount);
            }

            // Updated on every record, so the adjusted-length status clears once the window fits
            // again.
            MeasurementStatusCondition(1021, reportAnalysisLengthAdjusted, MaxAnalysisLengthString);

            return retVal;
        }

        /// <summary>
        /// Runs the subclass's ProcessResult on the window and reports status 106. The result is
        /// published only when no exception occurred and at least two points came out. Returns
        /// Error if the window is larger than the array, InProgress while results are still
        /// accumulating, and Completed once SendResultToISDB reports completion.
        /// </summary>
        protected  ProcessDataResult ProcessAnalysisWindow(double sampleRate, IQArray iqArray, AcquisitionTimeSpan timeSpan, double stopTime,
            int analysisStart, int analysisLength)
        {
            ProcessDataResult retVal = ProcessDataResult.Error;

            bool hasException = false;
            string exceptionMessage = null;
            // Perform analysis window on I and Q data
            if (analysisLength <= iqArray.Count)
            {
                // DSPL exceptions keep their message for the status. Other exceptions, except
                // out-of-memory, are flagged with no message.
                try
                {
                     ProcessResult(sampleRate, m_resultArray, iqArray, analysisStart, analysisLength, timeSpan);
                }
                catch (DSPLWrapperException ex)
                {
                    exceptionMessage = ex.Message;
                    hasException = true;
                }
                catch (Exception e)
                {
                    // Out-of-memory is not turned into a status condition; it propagates to the
                    // caller.
                    if (e is OutOfMemoryException)
                    {
                        throw e;
                    }
                    hasException = true;
                }

                // At least two points are required. The decimation code divides the time range by
                // Count - 1, which is zero for a single point.
                bool tooShort = m_resultArray.Count < 2;

                // Status 106 is set either for the exception or for a too-short result, and it is
                // cleared when neither applies.
                if ( hasException)
                {
                       MeasurementStatusCondition(106, hasException, exceptionMessage);
                }
                else
                {
                    MeasurementStatusCondition(106, tooShort, "Analysis Length too short");
                }


                // if measurement values score bad, don't even bother sending the result to ISDB
                if (!hasException && !tooShort)
                {
                    // When the processor returns a different number of points than it read, the
                    // span is recomputed at the input sample period. For example, 900 points at
                    // 1e8 Hz give a length of 9e-6 s and a stop time of start + 8.99e-6 s.
                    if (m_resultArray.Count != iqArray.Count)
                    {
                        double dt = 1.0 / sampleRate;
                        timeSpan.Length = m_resultArray.Count * dt;
                        stopTime = timeSpan.Start + (m_resultArray.Count - 1) * dt;
                    }
                    // Only call this if we have a valid result
                    if (SendResultToISDB(m_resultArray, timeSpan, stopTime, m_triggerPosition))
                    {
                        // Completed ends processing of this record; InProgress means more traces
                        // are needed.
                        retVal = ProcessDataResult.Completed;
                    }
                    else
                    {
                        retVal = ProcessDataResult.InProgress;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Has three paths. Oversized input with decimation allowed is reduced by the method that
        /// matches the detection mode. With decimation disallowed, the input is copied and
        /// truncated to MaxAnalysisLength. Otherwise the input itself is returned unchanged with
        /// factor 1. Both the first and second paths write into the shared m_decimationArray.
        /// </summary>
        protected int DecimateResultArray(FloatArray input, out FloatArray output, TraceDetection detection, bool allowDecimation,
            int maxOutputCount, double startTime, double stopTime, out double decimatedStopTime,
            UnitsType yUnits, ValueValidationDelegate validator)
        {
            const int DecimationFactor = 1;
            int decimationFactor = DecimationFactor;

            if (allowDecimation && input.Count > maxOutputCount)
            {
                output = m_decimationArray;

                // Time between input points, for example 1e-3 s over 1001 points gives 1e-6 s.
                double sampleInterval = (stopTime - startTime) / (input.Count - 1);

                // MinMax is the default and also covers any detection value not listed below.
                WaveformDecimate.DecimationMethod method = WaveformDecimate.DecimationMethod.MinMax;
                switch (detection)
                {
                    case TraceDetection.PositiveAndNegativePeak:
                        method = WaveformDecimate.DecimationMethod.MinMax;
                        break;
                    //The Norm, Positive and Negative detection values are no longer selectable
                    // but we must keep them because they remain in ISDB.
                    case TraceDetection.Average:
                        // This is changed to Average
                        method = WaveformDecimate.DecimationMethod.Average;
                        break;
                    case TraceDetection.PositivePeak:
                        // This is changed to Max
                        method = WaveformDecimate.DecimationMethod.Max;
                        break;
                    case TraceDetection.NegativePeak:
                        // This is changed to Min
                        method = WaveformDecimate.DecimationMethod.Min;
                        break;
                }

                decimationFactor = WaveformDecimate.Decimate(input, output, maxOutputCount, method,
                    yUnits, validator);

                // These are the input samples left over after whole decimation groups. For
                // example, 1001 inputs with 100 outputs at factor 10 leave 1, so the stop time
                // moves back by one interval.
                int extra = input.Count - output.Count * decimationFactor;

                decimatedStopTime = stopTime - extra * sampleInterval;
            }
            else if (!allowDecimation)
            {
                // The decimation factor stays 1 on this path.
                output = m_decimationArray;
                double sampleInterval = (stopTime - startTime) / (input.Count - 1);
                //Truncate the array
                output.Count = Math.Min(MaxAnalysisLength, input.Count);
                output.CopyFrom(input, output.Count);
                decimatedStopTime = startTime + output.Count * sampleInterval;
            }
            else
            {
                // The input is returned directly, not copied.
                output = input;
                decimatedStopTime = stopTime;
            }
            return decimationFactor;
        }

        /// <summary>
        /// Upper limit on samples per analysis window; MaxAnalysisLengthString is the matching text
        /// used in status 1021.
        /// </summary>
        protected const int MaxAnalysisLength = 20000000;

        protected const string MaxAnalysisLengthString = "20M samples";

        /// <summary>
        /// Must run after the cells exist, since it reads the MaximumTracePoints parameter.
        /// </summary>
        protected void BaseSetup()
        {
            MaxTracePointsHelper.GetInfo(m_paramCells.MaximumTracePoints.Value, out m_allowDecimation,
                out m_maxOutputCount);
        }
        /// <summary>
        /// Raises status 1024 when the measurement bandwidth exceeds the acquisition bandwidth. The
        /// message shows the acquisition bandwidth as the two formatted strings followed by "Hz".
        /// Otherwise the status is cleared with an empty message.
        /// </summary>
        protected void AddBwRestrictedStatusMessage(double acqBW, double measurementBw)
        {
            bool msgValid = true;
            string msgInfo = string.Empty;
            if (measurementBw > acqBW)
            {
                msgValid = false;
                string[] strings = SystemParameters.MeasurementBandwidth.ToStrings(acqBW);
                msgInfo = strings[0] + strings[1] + UnitsType.Hz.ToString();
            }
            MeasurementStatusCondition(1024, !msgValid, msgInfo);
        }

        #endregion
        protected SignalVsTimeParameterCells m_paramCells;
        protected  SignalVsTimeResultCells m_resultCells;
        protected InstantaneousVectorMeasurements m_dsplMeas;
        /// <summary>
        /// Persists across records and is set only for the timing references handled in
        /// InternalProcessRecord.
        /// </summary>
        protected decimal m_triggerPosition = new decimal(0);
        protected ISignalVsTimeMeasurementInformation m_measurement;
        /// <summary>
        /// Set in SetupSource and compared against each record's acquisition bandwidth.
        /// </summary>
        private double m_measurementBw;

        protected WaveformProcessing m_processedWaveform;

        /// <summary>
        /// Decimation stays off and the limit stays zero until BaseSetup reads the maximum trace
        /// points.
        /// </summary>
        protected bool m_allowDecimation = false;
        protected int m_maxOutputCount = 0;
    }
}
