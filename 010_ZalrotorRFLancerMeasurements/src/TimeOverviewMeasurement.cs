/*
 * Turns each IQ record from an RF input source into a power-versus-time trace in dBm and publishes
 * it, with its trigger position and time span, into result cells. InternalProcessRecord reads the
 * record in chunks and converts each sample to power. Depending on the maximum-trace-points
 * parameter, it either keeps every sample or decimates into max/min pairs. CreateCells must run
 * before Parameters, Results or AddSource are used, because all of them go through m_cells. Setup
 * copies the analysis frequency and bandwidth into the source settings.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.PluginsShared;
using PluginsShared=Zalrotor.RF.Lancer.PluginsShared;
using System.Drawing;

namespace Zalrotor.RF.Lancer.Measurements
{
    #region Measurement
    class TimeOverviewMeasurement : MeasurementBase, ITimeOverviewMeasurement
    {
        private static string s_measurementId;
        private static MeasurementViewInformation s_info;
        private static Type[] s_supportSources;        
        
        /// <summary>
        /// Reused buffer that each chunk of IQ samples is read into.
        /// </summary>
        private IQArray m_iq = new IQArray();
        private IRSASystem m_system = null;
        private TimeOverviewCells m_cells = null;
        /// <summary>
        /// Reused span that describes the record behind each published result.
        /// </summary>
        private AcquisitionTimeSpan m_timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
                
        
        /// <summary>
        /// Trace object that is refilled for every record and handed to the power trace cell.
        /// </summary>
        ImplicitXWaveform wfm;

        public TimeOverviewMeasurement(IRSASystem system)
            : base(system)
        {
            m_system = system;
            wfm = new ImplicitXWaveform(0, false);
            wfm.YUnitsInternal = UnitsType.dBm;
        }

        #region Static Properties

        /// <summary>
        /// Builds the id, the single supported source settings type and the view information once;
        /// TimeOverviewResultCells reads the id and display name from here.
        /// </summary>
        static TimeOverviewMeasurement()
        {
            s_measurementId = "timeoverview";
            s_supportSources = new Type[] { typeof(IRFInputSourceSettings) };
            Icon icon = GetIcon(typeof(TimeOverviewView), @"Zalrotor.RF.Lancer.Measurements.Measurements.Overviews.Time.HI.timeoverview.ico");

            s_info = new MeasurementViewInformation(
                s_measurementId,
                (int)FeatureID.TimeOverview,
                "Time Overview",
                icon,
                true);
        }

        static internal MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        static internal string MeasId
        {
            get { return s_measurementId; }
        }

        #endregion

        #region Overrides

        public override IMeasurementViewInformation Type
        {
            get { return Information; }
        }

        public override Type[] SupportedSourcesSettings
        {
            get { return s_supportSources; }
        }
        
        /// <summary>
        /// Now that we know our richer-typed source, we can try to set up defaults.
        /// (i.e. center frequency, span, bypass multiple acquisitions, etc.)
        /// </summary>
        public override void AddSource(IAcquisitionSourceInternal source, ISourceSettings sourceSettings)
        {
            base.AddSource(source, sourceSettings);
            
            IRFInputSourceSettings sett = GetRFSettings();
            // Only RF input settings are stored as the measurement's source settings; settings of
            // any other type are ignored.
            IRFInputSourceSettings temp = sourceSettings as IRFInputSourceSettings;
            if (temp != null)
            {
                Parameters.SourceSettings = temp;
            }
        }

        public override bool IsOverview
        {
            get { return true; }
        }

        protected override AvailableMarkerCapabilities MarkerSearchSupport
        {
            get
            {
                return AvailableMarkerCapabilities.All
                       | AvailableMarkerCapabilities.All
                       | AvailableMarkerCapabilities.All;
            }
        }

        public override void Setup()
        {
            base.Setup();
            SetupSource();
        }

        #endregion

        #region Measurement-Specific Input/Output

        public ITimeOverviewParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        #endregion

        #region Measurement-Specific Input

        public ITimeOverviewResults Results
        {
            get { return m_cells.ResultCells; }
        }

        #endregion

        #region Cells
        protected override ProcessDataResult InternalProcessRecord(
            string dataSourceType,
            int dataSourceIndex,
            IRecordSetCollection recordSets,
            IRecordInformation recordInfo,
            bool singleShot,
            bool recordSet,
            out bool lastInRecordSet)
        {
            // Each record is treated as complete on its own.
            lastInRecordSet = true;

            IIQData iq = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, 0);
            if (iq == null)
                return ProcessDataResult.Error;

            IRFInputDataSettings settings = iq.GetDataSettingsObject() as IRFInputDataSettings;
            int fullLength = (int)settings.AcquisitionSamples;
            // Fewer than two samples can't define a time axis, so such records are rejected.
            if (fullLength < 2)
                return ProcessDataResult.Error;

            double sampleInterval = 1.0 / settings.SamplingFrequency;

            // Decimation
            int maxNumWfmPoints;
            bool useMinMax;
            MaxTracePointsHelper.GetInfo( m_cells.ParameterCells.MaximumTracePoints.Value, out useMinMax, out maxNumWfmPoints);

            int decFactor;
            int numWfmPoints;
            bool minMaxMode = false;
            if (useMinMax)
            {
                // Decimate and use min & max
                decFactor = GetDecimationFactor(fullLength, maxNumWfmPoints);
                // GetDecimationFactor picks the smallest block size that fits the point limit. For
                // example, 1,000,000 samples with a 100,000-point limit give a factor of 10 and
                // 100,000 points. Min/max mode doubles the block to 20 samples because each block
                // emits both a max and a min, which again fills 100,000 points.
                numWfmPoints = fullLength / decFactor;
                // A factor of 1 means the record already fits, so every sample is kept as a plain
                // point.
                if (decFactor > 1)
                {
                    minMaxMode = true;
                    decFactor *= 2;

                }
            }
            else
            {
                // Limit samples to 10 million.
                fullLength = Math.Min(10000000, fullLength);
                
                decFactor = 1;
                numWfmPoints = fullLength;
            }

            // SetCount sizes the trace before any SetPoint call writes into it.
            wfm.SetCount(numWfmPoints);

            double startTime = 0;
            double horiCenterTime = 0;
            ILancerAnalysisParameters analysisParameters = Analysis.SystemParameters as ILancerAnalysisParameters;

            // TriggerToPre starts the axis at 0 and marks the trigger at its sample position.
            // PreToTrigger and TriggerToPost start the axis at -TriggerPosition so the trigger
            // sits at time 0. Any other reference leaves both values at 0.
            switch (analysisParameters.AnalysisTiming.StartReference.Value)
            {
                case TimingReference.TriggerToPre:
                    startTime = 0;
                    horiCenterTime = (double)iq.TriggerPosition;
                    break;
                case TimingReference.PreToTrigger:
                case TimingReference.TriggerToPost:
                    startTime = (double)(-iq.TriggerPosition);
                    horiCenterTime = 0;
                    break;
            }

            double triggerPositionSubsampleRemainder = (double)base.GetTriggerPositionSubsampleRemainder(iq);

            // The axis spans fullLength samples from startTime, so 1000 samples at 1 MS/s starting
            // at 0 end at 999 µs; both ends are shifted by the trigger's sub-sample remainder.
            double xStop = startTime + (fullLength - 1) * sampleInterval;
            wfm.SetXScaling(startTime - triggerPositionSubsampleRemainder, xStop - triggerPositionSubsampleRemainder);

            #region Read data from data source & select only the first 10M points

            int numSamples = fullLength;
            WaveformPoint point = new WaveformPoint();

            // SETUP FOR PEAK/MIN-MAX decimation
            int triggerPos = decFactor - 1;     // marked index for trigger value
            // iqIndex counts samples across all chunks, so decimation blocks line up with the
            // record's sample index rather than with chunk boundaries.
            int wfmIndex = 0;
            int iqIndex = 0;
            float max = float.NegativeInfinity;
            float min = float.PositiveInfinity;

            while (numSamples > 0)
            {
                // At most 1,000,000 samples are read at a time into the reused buffer, and a short
                // read aborts the whole record.
                int stride = Math.Min(numSamples, 1000000);
                iq.GetData(iqIndex, stride, m_iq);
                if (m_iq.Count != stride)
                {
                    return ProcessDataResult.Error;
                }
            
                int start = 0;
                while (start < stride)
                {
                    IQ sample = m_iq[start];
                    // Power is 0.5 * (I² + Q²) / 50, scaled by 1000 into valmW before any
                    // conversion to dBm.
                    double dbm = 0.5 * (sample.I * sample.I + sample.Q * sample.Q) / 50;
                    float valmW = ((float)(1000 * dbm));
                    
                    if (minMaxMode)
                    {
                        max = Math.Max(valmW, max);
                        // Only positive values feed the minimum, so zero-power samples don't drive
                        // it to zero; max still sees every sample.
                        if (valmW > 0)
                            min = Math.Min(valmW, min);

                        // A block closes on its last sample, for example at indices 19, 39 and 59
                        // for blocks of 20. It writes its max and then its min as two consecutive
                        // points, and both trackers reset for the next block.
                        if ((iqIndex % decFactor) == triggerPos)
                        {
                            // Select max value. dBm
                            float maxy = (max == 0) ? WaveformPoint.InvalidValue : (float)(10.0 * Math.Log10(max));
                            point.yMaximum = point.yMinimum = maxy;
                            wfm.SetPoint(wfmIndex++, point);

                            // Select min value. dBm
                            float miny = (min == 0) ? WaveformPoint.InvalidValue : (float)(10.0 * Math.Log10(min));
                            point.yMaximum = point.yMinimum = miny;
                            wfm.SetPoint(wfmIndex++, point);
                        
                            max = float.NegativeInfinity;
                            min = float.PositiveInfinity;
                        } 
                    }
                    else
                    {
                        // Convert to dBm
                        float valy = (valmW == 0) ? WaveformPoint.InvalidValue : (float)(10.0 * Math.Log10(valmW));
                        // Zero power has no logarithm, so it is stored as
                        // WaveformPoint.InvalidValue instead.
                        point.yMaximum = point.yMinimum = valy;
                        wfm.SetPoint(wfmIndex++, point);
                    }

                    start++;
                    iqIndex++;
                }
                numSamples -= stride;
            }
            #endregion

            // The trace, trigger position and acquisition parameters are written in one database
            // transaction. Each result is tagged with the record's timestamp, start time, duration
            // and record ids. The duration is fullLength * sampleInterval, so 1000 samples at 1
            // MS/s give 1 ms.
            using (Sys.ISDB.BeginTransaction())
            {
                m_timeSpan.TimeReference = iq.Timestamp;
                m_timeSpan.Start = startTime;
                m_timeSpan.Length = fullLength * sampleInterval;
                m_timeSpan.RecordId = iq.ID;
                m_timeSpan.RecordSetId = iq.RecordSetID;
                Results.PowerTrace.SetValue(wfm, m_timeSpan);            
                Results.TriggerPosition.SetValue(horiCenterTime, m_timeSpan);
                
                // Update the fields in the parameter cells that are based off the analysis settings.
                Parameters.AcquisitionStart.SetValue(startTime, UnitsType.s);
                Parameters.AcquisitionLength.SetValue(iq.Length, UnitsType.s);
                            
                // Update your results
                m_cells.ParameterCells.DecimationFactorParameter.Value = decFactor;
            }

            return ProcessDataResult.Ok;
        }

        /// <summary>
        /// Creates the parameter and result cells under the given collection; until this runs,
        /// m_cells is null and Parameters, Results and AddSource fail.
        /// </summary>
        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            // Measurement cells for parameters
            m_cells = new TimeOverviewCells(m_system, db, Analysis, Type.MeasurementIdentifier);
            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);
        }

        #endregion

        /// <summary>
        /// Rounds up so the number of blocks never exceeds the limit: 25 samples with a 10-point
        /// limit give 3, and any count at or below the limit gives 1.
        /// </summary>
        private int GetDecimationFactor(int numSamples, int maxNumWfmPoints)
        {
            return (int)Math.Ceiling((double)numSamples / (double)maxNumWfmPoints);
        }

        /// <summary>
        /// Does nothing without RF settings. Otherwise it points the source at the analysis
        /// measurement frequency and bandwidth and turns off multiple acquisitions.
        /// </summary>
        private void SetupSource()
        {
            IRFInputSourceSettings sett = GetRFSettings();
            
            if (sett != null)
            {
                double measFrequency;
                double measSpan;

                // Save time later, but
                // since update to settings could be asynchronous
                // get values from DB first, and add them to the settings.
                using (Sys.ISDB.BeginTransaction())
                {
                    measFrequency = SystemParameters.MeasurementFrequency.Value;
                    measSpan = SystemParameters.MeasurementBandwidth.Value;
                }
            
                // The values are written to the settings only after the transaction has closed.
                sett.CenterFrequency.Value = measFrequency;
                sett.Span.Value = measSpan;
                sett.MultipleAcquisitions.Value = false;
            }
        }
    }
    #endregion
}
