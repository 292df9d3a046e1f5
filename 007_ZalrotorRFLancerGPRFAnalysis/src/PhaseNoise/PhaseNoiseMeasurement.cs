/*
 * Runs a phase noise measurement by turning the user's frequency settings into a plan of tuned
 * acquisitions, stepping the receiver through that plan, and feeding each acquisition's I/Q data
 * to a DSP wrapper that builds spectrum traces and scalar results. Setup reads the parameters,
 * checks them, asks the DSP wrapper for trace groups, merges compatible groups, puts
 * carrier-search acquisitions ahead of the noise groups, and resets the plan indexes.
 * SetupForNextMultiAcquisition then advances those indexes and retunes the source before each
 * capture. InternalProcessRecord handles the capture at the current indexes and publishes results
 * after the last one. AcquisitionGroup, CarrierAcquisition and NoiseAcquisition hold the plan
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    public class PhaseNoiseMeasurement : MeasurementBase, IPhaseNoiseMeasurement
    {
        // Constants
        private const int m_numTraces = 2;
        /// <summary>
        /// Passed to the DSP wrapper and used to size the traces: a span of N decades gives N * 200
        /// + 1 points.
        /// </summary>
        private const int m_pointsPerDecade = 200;

        // Members
        private PhaseNoiseCells m_cells;
        /// <summary>
        /// Set when I/Q data is missing, short or has no data settings; after that each later
        /// record returns LastData at once, until the next Setup clears the flag.
        /// </summary>
        private bool m_measurementFailure = false;
        private bool m_insufficientData = false;
        private double m_signalFrequencyNominal = 0.0;
        /// <summary>
        /// Starts equal to the nominal frequency in Setup; with carrier tracking on, each carrier
        /// search adds its frequency error to it, so later acquisitions tune relative to the
        /// carrier that was found.
        /// </summary>
        private double m_signalFrequencyMeasured = 0.0;
        /// <summary>
        /// False when the integration band falls outside the measurement band or the DSP plan could
        /// not be built; record processing and index stepping then do nothing.
        /// </summary>
        bool m_validSetup = true;
        /// <summary>
        /// The ordered plan of carrier and noise groups that Setup builds and the two indexes below
        /// walk through.
        /// </summary>
        private List<AcquisitionGroup> m_acqGroups = new List<AcquisitionGroup>();
        /// <summary>
        /// Both indexes start at -1 and are set only by RestartSweep and
        /// SetupForNextMultiAcquisition; together they identify the acquisition whose data the next
        /// record holds.
        /// </summary>
        private int m_groupIndex = -1;
        private int m_acqIndex = -1;

        private PhaseNoiseWrapper m_dsp;
        private IQArray m_iqArray = new IQArray();
        /// <summary>
        /// Two traces, matching Trace1 and Trace2 in the parameter and result cells; CreateTraces
        /// fills the slots.
        /// </summary>
        private IExplicitFrequencySpectrumTrace[] m_traces = new SpectrumTrace[m_numTraces];
        /// <summary>
        /// Signal path object created in AddSource; Setup and SetupForNextMultiAcquisition use it
        /// to set the tuning offset and read tuning requirements.
        /// </summary>
        private IPhaseNoiseSignalPath m_spo;
        private FloatArray m_spectrumArray = new FloatArray();

        /// <summary>
        /// Result of the most recent carrier search; noise acquisitions are processed only while it
        /// is true.
        /// </summary>
        private bool m_carrierDetected;
        private bool m_carrierTrackingEnabled;
        /// <summary>
        /// Computed in Setup and used by ResetTraces as the trace length.
        /// </summary>
        private int m_tracePoints = 0;

        // Members for RFSA Measurement definition
        static string s_measurementId = "phaseNoise";
        static string s_displayName = "Phase Noise";
        static MeasurementViewInformation s_info;


        static Type[] s_supportSources = new[] { typeof(IRFInputSourceSettings) };


        /////////////////////////////////////////////////////////////////////////////
        static PhaseNoiseMeasurement()
        {
            // Loads the measurement icon from an embedded resource of the assembly that holds
            // PhaseNoiseView and builds the one view-information object that Info and Type both
            // return.
            Assembly assembly = Assembly.GetAssembly(typeof(PhaseNoiseView));
            Stream iconStream = assembly.GetManifestResourceStream("Zalrotor.RF.Lancer.GPRFAnalysis.Measurements.PhaseNoise.HI.phaseNoise.ico");
            Icon icon = new Icon(iconStream);
            s_info = new MeasurementViewInformation(s_measurementId, 0, s_displayName, icon, true);
        }


        /////////////////////////////////////////////////////////////////////////////
        public PhaseNoiseMeasurement(IRSASystem system)
            : base(system)
        {
            // Each measurement instance owns its own DSP wrapper; Dispose releases it.
            m_dsp = new PhaseNoiseWrapper();
        }


        /////////////////////////////////////////////////////////////////////////////
        public static MeasurementViewInformation Info
        {
            get 
            {
                return s_info; 
            }
        }


        /////////////////////////////////////////////////////////////////////////////
        #region Measurement definition for RFSA
        public override IMeasurementViewInformation Type
        {
            get
            {
                return s_info;
            }
        }


        /////////////////////////////////////////////////////////////////////////////
        public override System.Type[] SupportedSourcesSettings
        {
            get
            {
                return s_supportSources;
            }
        }

        #endregion 

        /////////////////////////////////////////////////////////////////////////////
        #region IPhaseNoiseMeasurement Members
        public IPhaseNoiseParameters Parameters
        {
            get
            {
                // Reads m_cells, so it is usable only after CreateCells has run.
                return m_cells.ParameterCells;
            }
        }


        /////////////////////////////////////////////////////////////////////////////
        public IPhaseNoiseResults Results
        {
            get
            {
                return m_cells.ResultCells;
            }
        }
        #endregion

        /////////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Creates the cells for the measurement
        /// </summary>
        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            // create our measurement cells
            m_cells = new PhaseNoiseCells(db, Analysis, Type.MeasurementIdentifier);
            // Both cell groups go into the measurement's composite cell before the traces are
            // created, since CreateTraces binds the traces to these cells.
            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);

            // Must follow the creation of m_cells because CreateTraces reads Parameters and
            // Results.
            CreateTraces();

            // add mask trace references
            AddMaskReferenceWaveforms(Results.Trace1, Results.Trace2);
        }
        /////////////////////////////////////////////////////////////////////////////
        // Calculate Acquisition parameters
        public override void Setup()
        {
            // Runs the base setup first, then reads every parameter and trace setting inside one
            // database transaction.
            base.Setup();

            double measurementBandwidthStart;
            double measurementBandwidthStop;
            double integrationBandwidthStart;
            double integrationBandwidthStop;
            int averageCount;
            float carrierThreshold;
            bool optimizeDynamicRange;
            bool averagingEnable;
            using (ITransaction tx = Sys.ISDB.BeginTransaction())
            {
                m_signalFrequencyNominal = Parameters.MeasurementFrequency.Value;
                averagingEnable = Parameters.AveragingEnable.Value;
                // With averaging off the DSP gets an average count of 1.
                averageCount = averagingEnable ? (int)Parameters.AveragingCount.Value : 1;
                measurementBandwidthStart = Parameters.MeasurementFrequencyStart.Value;
                measurementBandwidthStop = Parameters.MeasurementFrequencyStop.Value;
                integrationBandwidthStart = Parameters.IntegrationFrequencyStart.Value;
                integrationBandwidthStop = Parameters.IntegrationFrequencyStop.Value;
                m_carrierTrackingEnabled = Parameters.TrackCarrierFrequency.Value;
                carrierThreshold = (float)Parameters.CarrierThreshold.GetValue(UnitsType.dBm);
                optimizeDynamicRange = (Parameters.Optimization.Value == PhaseNoiseOptimization.DynamicRange);
                // These two limits are read but not used further in this method.
                double freqStartMin = Parameters.MeasurementFrequencyStart.Minimum;
                double freqStopMax = Parameters.MeasurementFrequencyStop.Maximum;

                m_traces[0].MultiTraceProcessing = Parameters.Traces.Trace1.MultiTraceProcessing.Value;
                m_traces[0].Detection = Parameters.Traces.Trace1.Detection.Value;
                // A trace is flagged MinMax only for positive-and-negative-peak detection.
                m_traces[0].MinMax = Parameters.Traces.Trace1.Detection.Value == TraceDetection.PositiveAndNegativePeak;
                m_traces[1].MultiTraceProcessing = Parameters.Traces.Trace2.MultiTraceProcessing.Value;
                m_traces[1].Detection = Parameters.Traces.Trace2.Detection.Value;
                m_traces[1].MinMax = Parameters.Traces.Trace2.Detection.Value == TraceDetection.PositiveAndNegativePeak;
            }

            // Each setup restarts carrier tracking from the nominal frequency, dropping any offset
            // found in earlier sweeps.
            m_signalFrequencyMeasured = m_signalFrequencyNominal;

            IRFInputSourceSettings rfSettings = GetRFSettings();

            // The integration band must sit inside the measurement band; for example measurement
            // 10 Hz to 10 MHz with integration 100 Hz to 1 MHz passes, while an integration stop
            // of 20 MHz fails.
            m_validSetup = (integrationBandwidthStart >= measurementBandwidthStart) &&
                                (integrationBandwidthStop <= measurementBandwidthStop);
            MeasurementStatusCondition((int)StatusConditions.InvalidMeasSetup, !m_validSetup, "Integration BW exceeds Measurement BW");

            if (!m_validSetup)
            {
                // On an invalid setup the results are cleared and the source is tuned to the
                // nominal frequency with a default analysis length, and the DSP is left
                // unconfigured.
                ClearResults();

                // send default setup
                rfSettings.CenterFrequency.Value = m_signalFrequencyMeasured;
                rfSettings.MultipleAcquisitions.Value = true;
                SetAnalysisLength(0, 1e6, m_signalFrequencyMeasured, rfSettings);
                return;
            }
            
            m_measurementFailure = false;
            m_insufficientData = false;
            m_dsp.SetAverageCount(averageCount);
            m_dsp.SetTraceBandwidth(measurementBandwidthStart, measurementBandwidthStop);
            m_dsp.SetIntegrationBandwidth(integrationBandwidthStart, integrationBandwidthStop);
            m_dsp.SetCarrierTracking(m_carrierTrackingEnabled);
            m_dsp.SetTracePointsPerDecade(m_pointsPerDecade);
            // The decade count is rounded to a whole number: 10 Hz to 10 MHz gives log10(1e6) = 6
            // decades, so 6 * 200 + 1 = 1201 trace points.
            int decadeCount = (int)Math.Round(Math.Log10(measurementBandwidthStop / measurementBandwidthStart));
            m_tracePoints = decadeCount * m_pointsPerDecade + 1;

            // Nothing more to do for single shot
            if (Reanalyzing || Stopped || !Primary)
            {
                // For reanalysis, a stopped measurement or a non-primary one, the DSP is
                // reconfigured but the acquisition plan from the last full setup is kept.
                return;
            }

            // The optimization choice is set on the signal path before its tuning requirements are
            // read.
            m_spo.OptimizeDynamicRange = optimizeDynamicRange;
            Zalrotor.RF.Lancer.Sources.PhaseNoiseTuningRequirement[] tuningRequirements = m_spo.TuningRequirements;
            // Each tuning requirement from the signal path is copied into the DSP wrapper's band
            // requirement type, keeping its start, stop, span, sampling frequency and
            // tuned-at-carrier flag.
            PhaseNoiseBandRequirements[] bandRequirements = new PhaseNoiseBandRequirements[tuningRequirements.Length];
            for (int z = 0; z < tuningRequirements.Length; z++)
            {
                Zalrotor.RF.Lancer.Sources.PhaseNoiseTuningRequirement requirements = tuningRequirements[z];
                bandRequirements[z] = new PhaseNoiseBandRequirements(requirements.Start, requirements.Stop, requirements.Span,
                                        requirements.SamplingFrequency, requirements.TunedAtCarrier);
            }

            TraceGroup[] groups = null;
            try
            {
                // The DSP wrapper turns the band requirements into trace groups; any failure other
                // than out-of-memory marks the setup invalid instead of propagating.
                groups = m_dsp.CreateMeasurementPlan(bandRequirements, rfSettings, m_signalFrequencyMeasured);
            }
            catch (Exception exc)
            {
                if (exc is OutOfMemoryException)
                {
                    throw;
                }
                m_validSetup = false;
            }
            // The same status condition as the bandwidth check is reused, now with a message about
            // data mismatch.
            MeasurementStatusCondition((int)StatusConditions.InvalidMeasSetup, !m_validSetup, "data mismatch.\nUse Auto for Acq params and Analysis Time.");

            if (!m_validSetup)
            {
                ClearResults();

                // send default setup
                rfSettings.CenterFrequency.Value = m_signalFrequencyMeasured;
                rfSettings.MultipleAcquisitions.Value = true;
                SetAnalysisLength(0, 1e6, m_signalFrequencyMeasured, rfSettings);
                return;
            }

            // Merge acqusitions that only require single shots
            List<AcquisitionGroup> tmpList = new List<AcquisitionGroup>();
            // Each trace group is offered to every group already in the temporary list; each group
            // that accepts it absorbs it, and only a group that no one accepts becomes a new
            // entry. Only groups holding a single noise acquisition with a matching offset and
            // span can merge.
            for (int z = 0; z < groups.Length; z++)
            {
                TraceGroup tg = groups[z];
                bool merging = false;
                foreach (AcquisitionGroup ag in tmpList)
                {
                    if (ag.CanMerge(tg))
                    {
                        ag.Merge(tg);
                        merging = true;
                    }
                }
                if (!merging)
                {
                    tmpList.Add(new AcquisitionGroup(tg));
                }
            }

            // The offset is zeroed before the carrier search bandwidth is read, so the carrier
            // span and sampling rate are computed at the carrier itself.
            m_spo.Offset = 0;
            double carrierSearchBandwidth = m_spo.CarrierSearchBandwidth;
            double samplingFreq, sampleTime, carrierSpan;
            rfSettings.GetSampleFreqAndSpanLimit(carrierSearchBandwidth, m_signalFrequencyMeasured, out samplingFreq, out sampleTime, out carrierSpan);

            // The DSP wrapper returns the number of samples that a carrier search needs at this
            // sampling rate; it becomes the sample count of each carrier acquisition.
            int carrierTempPoints = m_dsp.SetCarrierMeasurementParameters(m_signalFrequencyNominal, samplingFreq, carrierThreshold);
            m_acqGroups.Clear();
            foreach (AcquisitionGroup ag in tmpList)
            {
                // A carrier group is inserted only ahead of a group whose one acquisition has zero
                // offset; without tracking this is tested only for the first group in the list,
                // and with tracking for every group.
                if (m_acqGroups.Count == 0 || m_carrierTrackingEnabled)
                {
                    // Always search for carrier at start; search for carrier again when tracking carrier
                    if (ag.Acquisitions.Length == 1 && ag.Acquisitions[0].Offset == 0)
                    {
                        m_acqGroups.Add(AcquisitionGroup.CreateCarrierAcquisitionGroup(carrierSearchBandwidth, carrierTempPoints));
                    }
                }
                m_acqGroups.Add(ag);
            }

            // Determine the number of acquisitions
            int acqCount = 0;
            // Counts acquisitions across all groups, carrier groups included, to tell the
            // acquisition system how many captures one sweep takes.
            foreach (AcquisitionGroup ag in m_acqGroups)
            {
                acqCount += ag.Acquisitions.Length;
            }

            // Issue a multi-acquisitions command, otherwise use normal acquisition command
            rfSettings.MultipleAcquisitions.Value = (acqCount > 1);
            SetNumberAcquisitionsNeeded(acqCount);

            // Setup for next acquisition / measurement
            RestartSweep();
            SetupForNextMultiAcquisition();
        }
        /////////////////////////////////////////////////////////////////////////////
        public override void SetupForNextMultiAcquisition()
        {
            // Increment indexes
            if (!m_validSetup || m_acqGroups.Count == 0)
            {
                // Without a valid plan the indexes and tuning are left as they are.
                return;
            }
            m_acqIndex++;
            // Moving past the last acquisition of a group starts the next group, and moving past
            // the last group wraps to group 0; from RestartSweep's parked state (last group, index
            // equal to its length) this lands on group 0, acquisition 0.
            if (m_acqIndex >= m_acqGroups[m_groupIndex].Acquisitions.Length)
            {
                m_acqIndex = 0;
                m_groupIndex++;
                if (m_groupIndex >= m_acqGroups.Count)
                {
                    m_groupIndex = 0;
                }
            }
            IPhaseNoiseAcquisition acq = m_acqGroups[m_groupIndex].Acquisitions[m_acqIndex];

            double offset = acq.Offset;
            // The tuning frequency is the tracked carrier plus the acquisition offset; for example
            // a carrier at 1 GHz and an offset of 100 kHz tunes to 1.0001 GHz. Carrier
            // acquisitions have offset 0 and tune to the carrier.
            double acqFreq = m_signalFrequencyMeasured + offset;
            double span = acq.Span;
            int sampleCount = acq.SampleCount; 

            // Next Tuning frequency, offset from center frequency of optimized marker
            m_spo.Offset = offset;

            // Notify Acquisition UI of new settings
            IRFInputSourceSettings rfSettings = GetRFSettings();
            if (rfSettings != null)
            {
                rfSettings.CenterFrequency.Value = acqFreq;
                rfSettings.Span.Value = span;
                SetAnalysisLength(sampleCount, span, acqFreq, rfSettings);
            }
        }
        /////////////////////////////////////////////////////////////////////////////
        // Make a measurement using the available records.
        //
        // Continue to call this method until it returns AcquisitionData.LastData.
        // That indicates that the results are complete and the measurement is
        // updated.
        //
        // The records may or may not cover the entire measurement range.  The
        // acquisition may have encountered an I/O or data error or the measurement
        // may be aborted early by the user.  We still need to process the available
        // data, however when the acquisition system is finished, it will stop calling 
        // this method, even if the measurement is not complete.  So it won't be
        // possible to "back in" this method to get updated data and results.
        // Therefore, measure what you can and return AcquisitionData.LastData.
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            // Null means no early exit was taken; the return value is then chosen from acqComplete
            // at the end.
            ProcessDataResult ? returnVal = null;
            bool err = false;
            string msg = string.Empty;
            // Starts true so the early-exit paths report the record set as finished.
            lastInRecordSet = true; //manual specifics
            bool acqComplete = true;

            if (!m_validSetup || !Primary || m_measurementFailure)
            {
                returnVal = ProcessDataResult.LastData;
            }
            else
            {
                // The record set ends only with the last acquisition of the last group in the
                // plan.
                lastInRecordSet = (m_groupIndex == (m_acqGroups.Count - 1) && m_acqIndex == (m_acqGroups[m_groupIndex].Acquisitions.Length - 1));
                // A sweep counts as complete only on its last acquisition, and only if every trace
                // also reports full results.
                acqComplete = lastInRecordSet;
                IPhaseNoiseAcquisition acq = m_acqGroups[m_groupIndex].Acquisitions[m_acqIndex];
                double span = acq.Span;
                // The acquisition's span is passed along with the record set when the I/Q data is
                // fetched.
                IIQData IQData = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, span);

                if (IQData == null)
                {
                    m_measurementFailure = true;
                    returnVal = ProcessDataResult.LastData;
                }
                else
                {
                    IRFInputDataSettings rfSettings = IQData.GetDataSettingsObject() as IRFInputDataSettings;
                    if (rfSettings == null)
                    {
                        m_measurementFailure = true;
                        returnVal = ProcessDataResult.LastData;
                    }
                    else
                    {
                        int ignoreSamples;
                        int analysisLength;
                        double analysisStartTime;
                        // The window start returned here is used as the number of leading samples
                        // to skip when reading I/Q data; the returned flag and start time are not
                        // used.
                        GetMyAnalysisWindow(IQData, rfSettings, out ignoreSamples, out analysisLength, out analysisStartTime);
                        double sampleTime = (double)analysisLength / rfSettings.SamplingFrequency;
                        AcquisitionTimeSpan timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
                        int acqSamples = acq.SampleCount;
                        // Fewer analysis samples than the plan asked for ends the measurement for
                        // this sweep and raises the insufficient-data condition.
                        m_insufficientData = analysisLength < acqSamples;

                        if (m_insufficientData)
                        {
                            m_measurementFailure = true;
                            returnVal = ProcessDataResult.LastData;
                        }
                        else
                        {
                            try
                            {
                                // If a carrier acquisition, search for carrier peak
                                if (acq is CarrierAcquisition)
                                {
                                    err = !IQData.GetData(ignoreSamples, acqSamples, m_iqArray);
                                    // A short read is treated like a failed read.
                                    m_insufficientData |= (m_iqArray.Count < acqSamples);
                                    // Set bad status if data acq failed
                                    if (err || m_insufficientData)
                                    {
                                        m_measurementFailure = true;
                                        returnVal = ProcessDataResult.LastData;
                                    }
                                    else
                                    {
                                        double samplingFreq = rfSettings.SamplingFrequency;
                                        double frequencyError;
                                        float carrierPwr;
                                        // The DSP wrapper looks for the carrier peak in the
                                        // captured I/Q data and reports its power and its
                                        // frequency offset from the tuned frequency.
                                        m_carrierDetected = m_dsp.MeasureCarrier(m_iqArray, samplingFreq, out frequencyError, out carrierPwr);
                                        if (m_carrierDetected)
                                        {
                                            Results.CarrierPower.SetValue(carrierPwr, timeSpan, UnitsType.W);
                                            // The reported error is relative to the nominal
                                            // frequency: if tracking had already moved the carrier
                                            // by +100 Hz and this search finds +5 Hz, the result
                                            // is 105 Hz.
                                            Results.FrequencyError.SetValue(m_signalFrequencyMeasured - m_signalFrequencyNominal + frequencyError, timeSpan);
                                            if (m_carrierTrackingEnabled)
                                            {
                                                // With tracking on, later acquisitions retune around
                                                // the corrected carrier.
                                                m_signalFrequencyMeasured += frequencyError;
                                            }
                                        }
                                        else
                                        {
                                            Results.CarrierPower.Invalidate();
                                            Results.FrequencyError.Invalidate();

                                            // When no carrier is found the sweep is abandoned and
                                            // the indexes are parked so the next acquisition
                                            // starts again from the first group.
                                            RestartSweep();
                                            returnVal = ProcessDataResult.LastData;
                                        }
                                        StatusConditionInformation status = new StatusConditionInformation((int)StatusConditions.CarrierNotFound);
                                        // This condition is not retained across the multiple
                                        // acquisitions of a sweep.
                                        status.RetainForMultiAcq = false;
                                        MeasurementStatusCondition(status, !m_carrierDetected);
                                    }
                                }
                                else if (m_carrierDetected)
                                {  
                                    // Every acquisition that is not a carrier acquisition comes
                                    // from a trace group and is a NoiseAcquisition, which may hold
                                    // several merged segments sharing one capture.
                                    NoiseAcquisition noiseAcq = acq as NoiseAcquisition;
                                    for (int i = 0; i < noiseAcq.Segments.Length; i++)
                                    {
                                        TraceSegment segment = noiseAcq.Segments[i];
                                        // Get I/Q data from datasource using data source object
                                        err = !IQData.GetData(ignoreSamples, segment.Samples, m_iqArray);
                                        // Normally an I/O error
                                        m_insufficientData |= (m_iqArray.Count < segment.Samples);
                                        // Set bad status if data acq failed
                                        if (err || m_insufficientData)
                                        {
                                            m_measurementFailure = true;
                                            returnVal = ProcessDataResult.LastData;
                                            break;
                                        }
                                        // The DSP sweep starts on the first segment of group 0 at
                                        // acquisition index 0.
                                        if (segment.GroupIndex == 0 && m_acqIndex == 0)
                                        {
                                            // Indicate that we are starting a sweep
                                            m_dsp.BeginSweep();
                                        }
                                        // Add I/Q Data
                                        m_dsp.AddData(m_iqArray, rfSettings.SamplingFrequency, segment.GroupIndex, m_acqIndex);

                                        // Calculate for a spectrum
                                        for (int z = 0; z < m_traces.Length; z++)
                                        {
                                            IExplicitFrequencySpectrumTrace trace = m_traces[z];
                                            DetectorType detectorType = ConvertTraceDetection(trace.Detection);
                                            // The DSP wrapper provides this segment's spectrum
                                            // with each trace's own detector, and the trace
                                            // inserts it at the segment's position between its
                                            // start and stop.
                                            m_dsp.GetTuningTrace(m_spectrumArray, segment.GroupIndex, m_acqIndex, detectorType);
                                            trace.Result.MinMax = (detectorType == DetectorType.MinMax);
                                            trace.AddSpectrum(m_spectrumArray, segment.TraceOffset, timeSpan,
                                                segment.TraceStart, segment.TraceStop);
                                            if (!trace.FullResultsComplete)
                                            {
                                                acqComplete = false;
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Out-of-memory is rethrown; any other error sets the
                                // acquisition-fail status, and a DSP wrapper error also supplies
                                // its message for that status.
                                if (e is OutOfMemoryException)
                                {
                                    throw;
                                }
                                DSPLWrapperException exc = e as DSPLWrapperException;
                                if (exc != null)
                                {
                                    msg = exc.Message;
                                }
                                err = true;
                            }
                            // Summarize
                            if (lastInRecordSet && !m_measurementFailure)
                            {
                                // The sweep is ended after the last acquisition of the plan unless
                                // a failure ended it earlier; results are written only when no
                                // error occurred.
                                m_dsp.EndSweep();
                                if (!err)
                                {
                                    // Compute needs to be outside iteration loops
                                    Results.PhaseNoise.SetValue((double)m_dsp.GetPhaseNoise(), timeSpan);
                                    Results.TotalJitter.SetValue((double)m_dsp.GetTotalJitter(), timeSpan);
                                    Results.RandomJitter.SetValue((double)m_dsp.GetRandomJitter(), timeSpan);
                                    Results.ResidualFM.SetValue((double)m_dsp.GetResidualFM(), timeSpan);
                                }
                            }
                        }
                    }
                }
            }
            // Both conditions are set or cleared on every call, so a good record clears an earlier
            // failure status.
            MeasurementStatusCondition((int)StatusConditions.DataAcquFail, err, msg);
            MeasurementStatusCondition((int)StatusConditions.InsuffData, m_insufficientData);
            if (returnVal != null)
            {
                return (ProcessDataResult)returnVal;
            }
            else
            {
                return (acqComplete ? ProcessDataResult.MeasCompleted : ProcessDataResult.MoreData);
            } 
        }
        /////////////////////////////////////////////////////////////////////////////
        public override void ResetTraces()
        {
            // Clears DSP averaging and resizes each trace to the point count from the last Setup.
            base.ResetTraces();
            m_dsp.ResetAveraging();
            foreach (IExplicitFrequencySpectrumTrace trace in m_traces)
            {
                trace.Reset(m_tracePoints);
            }
        }

        /////////////////////////////////////////////////////////////////////////////
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);
            // Only an RF input source gets a phase noise signal path object; m_spo stays unset for
            // other source types.
            if (sourceSettings is IRFInputSourceSettings)
            {
               
                IRFInputSourceSettings settings = ((IRFInputSourceSettings)sourceSettings);
                m_spo = settings.CreateSignalPathObject(SignalPathType.PhaseNoise) as IPhaseNoiseSignalPath;
                settings.SetSignalPathObject(m_spo);
            }
        }

        /////////////////////////////////////////////////////////////////////////////
        public override void Dispose()
        {
            base.Dispose();
            if (m_dsp != null)
            {
                m_dsp.Dispose();
            }
        }

        /////////////////////////////////////////////////////////////////////////////
        private bool GetMyAnalysisWindow(IRecord record, IRFInputDataSettings dataSettings, out int acqStart,
            out int analysisLength, out double analysisStartTime)
        {
            int acqLength;
            int ignoreSamples;
            int ignoreHSamples;
            int ignoreTSamples;
            bool isAverageType;

            // Uses the sample period 1 / sampling frequency and the acquisition sample count from
            // the data settings.
            return GetAnalysisWindow(
                record,
                1/dataSettings.SamplingFrequency,
                (int)dataSettings.AcquisitionSamples,
                0,
                0,
                -1,
                out acqStart,
                out acqLength,
                out ignoreSamples,
                out analysisLength,
                out ignoreHSamples,  // Not used but an output from GetAnalysisWindow
                out ignoreTSamples,  // Not used but an output from GetAnalysisWindow
                out isAverageType,
                out analysisStartTime,
                0);
        }

        /////////////////////////////////////////////////////////////////////////////
        private void RestartSweep()
        {
            // Parks the indexes one past the end of the plan so that the next
            // SetupForNextMultiAcquisition wraps to group 0, acquisition 0; it reads the last
            // group, so the plan must already be built.
            m_groupIndex = m_acqGroups.Count - 1;
            m_acqIndex = m_acqGroups[m_groupIndex].Acquisitions.Length;
        }

        /////////////////////////////////////////////////////////////////////////////
        private void CreateTraces()
        {
            // Traces are created once and bound to the Trace1 and Trace2 parameter and result
            // cells; Setup later copies their detection settings in.
            for (int i = 0; i < m_traces.Length; i++)
            {
                m_traces[i] = new SpectrumTrace();
            }
            m_traces[0].Parameters = Parameters.Traces.Trace1;
            m_traces[1].Parameters = Parameters.Traces.Trace2;

            m_traces[0].Result = Results.Trace1; // Note assignment of new result classes.
            m_traces[1].Result = Results.Trace2;
        }

        /////////////////////////////////////////////////////////////////////////////
        private DetectorType ConvertTraceDetection(TraceDetection detector)
        {
            // Positive peak maps to the peak detector, positive-and-negative peak to MinMax, and
            // every other detection to the sample detector.
            DetectorType ret = DetectorType.SampleDetector;
            switch (detector)
            {
                case TraceDetection.PositivePeak:
                    ret = DetectorType.PeakDetector;
                    break;
                case TraceDetection.PositiveAndNegativePeak:
                    ret = DetectorType.MinMax;
                    break;
            }
            return ret;
        }
    }


    /////////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Separates data aggregation concerns from scheduling concerns
    /// </summary>
    class AcquisitionGroup
    {
        /// <summary>
        /// A group built from a trace group has one noise acquisition per segment; a carrier group
        /// holds exactly one carrier acquisition.
        /// </summary>
        private IPhaseNoiseAcquisition[] acquisitions;
        /////////////////////////////////////////////////////////////////////////////
        public AcquisitionGroup(TraceGroup tg)
        {
            acquisitions = new IPhaseNoiseAcquisition[tg.Segments.Length];
            for (int w = 0; w < tg.Segments.Length; w++)
            {
                TraceSegment ts = tg.Segments[w];
                acquisitions[w] = new NoiseAcquisition(ts);
            }
        }


        /////////////////////////////////////////////////////////////////////////////
        private AcquisitionGroup(IPhaseNoiseAcquisition acq)
        {
            acquisitions = new IPhaseNoiseAcquisition[1];
            acquisitions[0] = acq;
        }


        /////////////////////////////////////////////////////////////////////////////
        public static AcquisitionGroup CreateCarrierAcquisitionGroup(double span, int sampleCount)
        {
            CarrierAcquisition car = new CarrierAcquisition(span, sampleCount);
            AcquisitionGroup retVal = new AcquisitionGroup(car);
            return retVal;
        }


        /////////////////////////////////////////////////////////////////////////////
        public bool CanMerge(TraceGroup tg)
        {
            // Only a group with a single acquisition that supports merging, which means a
            // NoiseAcquisition, can take in another trace group.
            if (acquisitions.Length != 1)
            {
                return false;
            }

            IMergeAcquisition acq = acquisitions[0] as IMergeAcquisition;
            if (acq == null)
            {
                return false;
            }

            return (acq.CanMerge(tg));
        }


        /////////////////////////////////////////////////////////////////////////////
        public void Merge(TraceGroup tg)
        {
            // Relies on CanMerge having returned true, so the first acquisition supports merging.
            IMergeAcquisition acq = acquisitions[0] as IMergeAcquisition;
            acq.Merge(tg);
        }


        /////////////////////////////////////////////////////////////////////////////
        public IPhaseNoiseAcquisition[] Acquisitions
        {
            get { return acquisitions; }
        }
    }


    /////////////////////////////////////////////////////////////////////////////
    class CarrierAcquisition : IPhaseNoiseAcquisition
    {
        /// <summary>
        /// Span and sample count come from the carrier search bandwidth and the carrier sample
        /// count set up in Setup; the offset is always 0, so it tunes at the carrier.
        /// </summary>
        private double span;
        private int sampleCount;

        /////////////////////////////////////////////////////////////////////////////
        public CarrierAcquisition(double span, int sampleCount)
        {
            this.span = span;
            this.sampleCount = sampleCount;
        }


        /////////////////////////////////////////////////////////////////////////////
        double IPhaseNoiseAcquisition.Offset
        {
            get { return 0; }
        }


        /////////////////////////////////////////////////////////////////////////////
        double IPhaseNoiseAcquisition.Span
        {
            get { return span; }
        }


        /////////////////////////////////////////////////////////////////////////////
        int IPhaseNoiseAcquisition.SampleCount
        {
            get { return sampleCount; }
        }
    }


    /////////////////////////////////////////////////////////////////////////////
    class NoiseAcquisition : IPhaseNoiseAcquisition, IMergeAcquisition
    {
        private double offset;
        private double span;
        private int sampleCount;
        /// <summary>
        /// Merged segments share one capture; InternalProcessRecord reads I/Q data and adds data to
        /// the DSP once per segment.
        /// </summary>
        private List<TraceSegment> segments = new List<TraceSegment>();

        /////////////////////////////////////////////////////////////////////////////
        public NoiseAcquisition(TraceSegment segment)
        {
            offset = segment.Offset;
            span = segment.Span;
            sampleCount = segment.Samples;
            segments.Add(segment);
        }


        /////////////////////////////////////////////////////////////////////////////
        public TraceSegment[] Segments
        {
            // Returns a new array on each read, so the loop in InternalProcessRecord builds one
            // per iteration.
            get { return segments.ToArray(); }
        }


        /////////////////////////////////////////////////////////////////////////////
        double IPhaseNoiseAcquisition.Offset
        {
            get { return offset; }
        }


        /////////////////////////////////////////////////////////////////////////////
        double IPhaseNoiseAcquisition.Span
        {
            get { return span; }
        }


        /////////////////////////////////////////////////////////////////////////////
        int IPhaseNoiseAcquisition.SampleCount
        {
            get { return sampleCount; }
        }


        /////////////////////////////////////////////////////////////////////////////
        bool IMergeAcquisition.CanMerge(TraceGroup tg)
        {
            // Only a trace group with exactly one segment at the same offset and span can share
            // this acquisition.
            if (tg.Segments.Length != 1)
            {
                return false;
            }

            TraceSegment ts = tg.Segments[0];

            // Offset and span must be identical
            return (offset == ts.Offset && span == ts.Span);
        }


        /////////////////////////////////////////////////////////////////////////////
        void IMergeAcquisition.Merge(TraceGroup tg)
        {
            TraceSegment ts = tg.Segments[0];

            // Increase sample count if necessary
            if (sampleCount < ts.Samples)
            {
                sampleCount = ts.Samples;
            }

            segments.Add(ts);
        }


    }
}
