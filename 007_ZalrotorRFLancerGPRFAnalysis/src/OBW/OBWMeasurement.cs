/*
 * Runs an occupied-bandwidth measurement on IQ records from an RF input source. Setup reads the
 * user parameters in one ISDB transaction, sets the source's center frequency and span, caps the
 * RBW to a span-derived maximum and initializes the OBW_DSP object. InternalProcessRecord then
 * takes one record, feeds it to the DSP in window-length chunks and finalizes it. It raises status
 * conditions, and when nothing failed it writes the spectrum trace, OBW, x dB bandwidth, frequency
 * error, averaging text and actual RBW in a second transaction. The DSP object keeps averaging
 * history across records until ClearResults runs or a span change forces a re-init, and processing
 * asks for another trigger until the requested number of averages is reached.
 */
using System;
using System.Drawing;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    /// <summary>
    /// The OBW Measurement observes an Spectrogram and performs functions on it
    /// to determine the OBW results.
    /// </summary>
    public class OBWMeasurement : MeasurementBase, IOBWMeasurement
    {
        #region Constructors

        /// <summary>
        /// Creates the DSP object once per measurement and reuses it across Setup and records until
        /// Dispose releases it; the spectrum waveform holds power in V2 against frequency in Hz.
        /// </summary>
        public OBWMeasurement(IRSASystem system)
            : base(system)
        {
            m_dsp = new OBW_DSP();

            m_waveform = new ImplicitXSpectrumWaveform();
            m_waveform.YUnitsInternal = UnitsType.V2;
            m_waveform.SetXUnits(UnitsType.Hz);
        }

        #endregion Constructors

        #region Info

        /// <summary>
        /// Returns the same static description as Type, so callers can read it without an instance.
        /// </summary>
        public static MeasurementViewInformation Info
        {
            get { return s_info; }
        }

        public override IMeasurementViewInformation Type
        {
            get { return s_info; }
        }

        public override System.Type[] SupportedSourcesSettings
        {
            get { return s_supportSources; }
        }

        /// <summary>
        /// Parameters and Results read m_cells, so they are only usable after CreateCells has run.
        /// </summary>
        public IOBWParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public IOBWResults Results
        {
            get { return m_cells.ResultCells; }
        }

        #endregion Info

        #region Setup

        /// <summary>
        /// m_cells must be assigned before AddMaskReferenceWaveforms is called, because Results
        /// reads it to reach the trace cell.
        /// </summary>
        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            // Create the Composite Cells
            m_cells = new OBWCells(db, Analysis, Type.MeasurementIdentifier);

            // Add to the collection
            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);


            AddMaskReferenceWaveforms(Results.Trace);
        }

        public override void Setup()
        {
            base.Setup();

            using (Sys.ISDB.BeginTransaction())
            {
                // Get the user parameters.
                m_selectedBWResult = Parameters.SelectedBWResult.Value;
                m_requestedRBW = Parameters.RBW.Value;
                m_requestedMeasBW = Parameters.MeasurementBandwidth.Value;
                m_requestedCF = Parameters.MeasurementFrequency.Value;
                m_obwPercentile = Parameters.PercentPower.Value;
                m_xDBLevel = -Parameters.xDBLevel.Value; // x dB stored as negative but entered as positive
                m_averaging = Parameters.AverageResults.Value;
                m_numAverages = (int)Parameters.AverageCount.Value;
                m_maxHold = Parameters.MaxHoldSpectralData.Value;
                m_requestedSpan = Parameters.Span.Value;
                m_vbwEnabled = Parameters.VideoBandwidthEnable.Value;
                m_vbw = Parameters.VideoBandwidth.Value;
            }

            IRFInputSourceSettings source = SetupSource();

            double maxspan;
            // The source turns the requested span and center frequency into the sample rate and
            // span it will actually acquire; these are the values the DSP init and the RBW cap
            // use, not the requested ones.
            source.GetSampleFreqAndSpanLimit(m_requestedSpan, m_requestedCF, out m_acqSampleRate, out m_acqSpan, out maxspan);

            // The RBW cap scales with the acquired span; for example, a ratio of 0.1 on a 1 MHz
            // span caps RBW at 100 kHz.
            m_rbwMax = m_cells.ParameterCells.MaxRBWToSpanRatio * m_acqSpan;

            // Check if the requested RBW is above the limit (too high)
            bool adjusted = false;
            string message = string.Empty;
            // A too-large RBW is clamped for this run only, and the message shows the clamped
            // value as number, unit prefix and "Hz".
            if (m_requestedRBW > m_rbwMax)
            {
                m_requestedRBW = m_rbwMax;
                adjusted = true;

                string[] parts = Parameters.RBW.ToStrings(m_requestedRBW);
                message = parts[0] + parts[1] + UnitsType.Hz.ToString();
            }
            // Called on every Setup with the current flag, so this condition follows the latest
            // outcome whether or not an adjustment happened.
            MeasurementStatusCondition((int)StatusCodes.ApplicationDefaultSettingsAdjustment, adjusted, message);

            // Analysis window isn't inportant here.
            SetupDSPL(true);

            // Depends on m_windowLength, which the forced SetupDSPL call just produced, so the two
            // steps must stay in this order.
            SetAnalysisLength(m_windowLength, m_acqSpan, m_requestedCF, source);

            // retrieve the max span to set the remote limit
            double min;
            double max;
            // Only the upper end of the source's span range is kept, as the maximum realtime span
            // reported to the parameter cells.
            source.Span.GetRange(out min, out max);
            m_cells.ParameterCells.MaxRealtimeSpan = max;
        }

        /// <summary>
        /// Clearing DSP history as well means averaging and max hold restart from the next record.
        /// </summary>
        public override void ClearResults()
        {
            base.ClearResults();
            m_dsp.ClearHistory();
        }

        public override void Dispose()
        {
            base.Dispose();
            
            if (m_dsp != null)
                m_dsp.Dispose();
        }

        private IRFInputSourceSettings SetupSource()
        {
            IRFInputSourceSettings source = GetRFSettings();
            if (source == null)
                return null;

            source.CenterFrequency.Value = m_requestedCF;
            source.Span.Value = m_requestedSpan;
            return source;
        }

        /// <summary>
        /// Re-initializes the DSP when forced or when the span differs from the one used at the
        /// last Init, which m_dsplAcqBW records. Any ClearHistory failure except
        /// OutOfMemoryException is swallowed so Init still runs; Init returns the window length and
        /// the RBW the DSP can actually reach.
        /// </summary>
        private void SetupDSPL(bool force)
        {
            if (force || m_dsplAcqBW != m_acqSpan)
            {
                try
                {
                    m_dsp.ClearHistory();
                }
                catch (Exception ex)
                {
                    if (ex is OutOfMemoryException)
                        throw;
                    //ignore all other exceptions
                }

                m_dsp.Init(out m_windowLength, out m_actualRBW, m_requestedCF, m_acqSampleRate, m_requestedMeasBW, m_acqSpan, m_requestedRBW, m_vbwEnabled, m_vbw, (float)m_obwPercentile, (float)m_xDBLevel, m_averaging, m_numAverages, m_maxHold);
                m_dsplAcqBW = m_acqSpan;
            }
        }

        #endregion Setup        

        #region Processing

        /// <summary>
        /// Returns Abort when there is no usable record or settings, Abort also on an abort
        /// request, TriggerMeasurement while averages are still short, and Done once results are
        /// complete. It also returns Abort when data ran out or the DSP failed.
        /// </summary>
        protected override ProcessDataResult InternalProcessRecord(string dataSourceType, int dataSourceIndex, IRecordSetCollection recordSets, IRecordInformation recordInfo, bool singleShot, bool recordSet, out bool lastInRecordSet)
        {
            ProcessDataResult ret = ProcessDataResult.Abort;

            // Only process one because of the aliased bins
            lastInRecordSet = true;

            // Get the record
            IIQData record = GetIQDataFromRecordset(recordSets, recordInfo, recordSet, m_requestedSpan);
            if (record == null)
                return ret;

            IRFInputDataSettings dataSettings = record.GetDataSettingsObject() as IRFInputDataSettings;
            if (dataSettings == null)
                return ret;

            // Check that the measurement BW is not greater than Acq BW
            // NOTE: Both A-Span and I-Span will get their Acq Span value from here!
            m_acqSpan = dataSettings.Span;

            // Allows 1 kHz of slack plus five RBWs of room; for example, a 10 MHz span with 9 MHz
            // measurement BW and 300 kHz RBW gives 10,001,000 < 10,500,000, so the record is
            // rejected.
            bool invalidMeasBW = m_acqSpan + 1000 < m_requestedMeasBW + 5 * m_requestedRBW;
            MeasurementStatusCondition((int)StatusCodes.InternalError, invalidMeasBW);

            bool invalidSpan = dataSettings.AcquisitionBandwidth < 10000;
            MeasurementStatusCondition((int)StatusCodes.AcquisitionBandwidthTooSmall, invalidSpan);

            // Both conditions are set before returning so each reflects this record. Past this
            // point m_acqSpan comes from the record, so SetupDSPL(false) re-inits the DSP and
            // drops its history when the span changed since the last Init.
            if (invalidMeasBW || invalidSpan)
                return ret;

            // Setup for Span/Meas BW change, otherwise clear history if needed
            SetupDSPL(false);

            // Add the waveform and obtain the analysis window
            string appendMessage = string.Empty;
            bool error = false;
            bool cancel = false;
            int analysisLengthAchieved = 0;

            int acqStart;
            int analysisLength;
            double analysisStartTime;
            if (GetMyAnalysisWindow(record, dataSettings, out acqStart, out analysisLength, out analysisStartTime))
            {
                // The analysis length is passed through the VBW helper, which receives the window
                // length and VBW flag, before it is split into DSP windows.
                analysisLength = VBW_Helper.GetValidVBWLength(this, analysisLength, m_windowLength, m_vbwEnabled);

                // Rounds down to whole windows: 10000 samples with a 4096 window gives 2 calls and
                // 8192 samples. If less than one window is available, the loop still runs once and
                // requests a full window of m_windowLength samples.
                int dsplCallCount = analysisLength / m_windowLength;
                analysisLengthAchieved = (dsplCallCount > 0) ? dsplCallCount * m_windowLength : analysisLength;

                for (int pos = acqStart, i = 0, step = m_windowLength, remaining = analysisLengthAchieved;
                     remaining > 0;
                     pos += step, remaining -= step, ++i)
                {
                    // An abort returns at once, skipping AddDataEnd and every status update below.
                    if (Aborting)
                        return ProcessDataResult.Abort;

                    // A failed read sets cancel, which still lets AddDataEnd and the status
                    // conditions run but blocks publishing results.
                    if (record.GetData(pos, step, m_iqSamples))
                    {
                        try
                        {
                            m_dsp.AddData(m_iqSamples);
                        }
                        catch (Exception ex)
                        {
                            if (ex is OutOfMemoryException)
                                throw;

                            // Only wrapper exceptions supply a message; any other exception marks
                            // the error with an empty message.
                            DSPLWrapperException wrapperException = ex as DSPLWrapperException;
                            if( wrapperException != null )
                                appendMessage = wrapperException.Message;

                            error = true;
                            break;
                        }
                    }
                    else
                    {
                        cancel = true;
                        break;
                    }
                }

                bool invalidXdB = false;
                try
                {
                    // AddDataEnd finalizes the chunks added above. The two x dB codes only count
                    // as an error when x dB BW is the selected result; otherwise OBW is still
                    // published and only the x dB results are invalidated.
                    DSPLErrorCode dispCode = m_dsp.AddDataEnd();
                    invalidXdB = (dispCode == DSPLErrorCode.XDB_LEVEL) || (dispCode == DSPLErrorCode.XDB_TOOMANY_CROSSINGS);

                    if (invalidXdB && m_selectedBWResult == WhichBandwidthResult.xdBBW)
                    {
                        error = true;
                        appendMessage = "x dB BW detection failed";
                    }
                }
                catch (Exception ex)
                {
                    if (ex is OutOfMemoryException)
                        throw;

                    DSPLWrapperException wrapperException = ex as DSPLWrapperException;
                    if( wrapperException != null )
                        appendMessage = wrapperException.Message;

                    error = true;
                }
                string rbwMessage = string.Empty;
                // RBWIncreased fills rbwMessage only when it returns true, so an empty message
                // goes with a cleared condition.
                bool rbwIncreased = RBWIncreased(m_actualRBW, ref rbwMessage);
                bool rbwAchieved = RBWAchieved(m_actualRBW);

                MeasurementStatusCondition((int)StatusCodes.NotEnoughDataCouldNotComplete, error, appendMessage);
                MeasurementStatusCondition((int)StatusCodes.RBW_Requirement_Not_Met, rbwIncreased, rbwMessage);
                MeasurementStatusCondition((int)StatusCodes.RBW_Requirements_Violate_Hardware_Capabilities, !rbwAchieved);

                m_acqTimespan.TimeReference = record.Timestamp;
                m_acqTimespan.Start = analysisStartTime;
                // The length is the sample count over the sampling frequency; for example, 8192
                // samples at 10 MHz span 819.2 µs.
                m_acqTimespan.Length = (double)analysisLengthAchieved / dataSettings.SamplingFrequency;
                m_acqTimespan.RecordId = record.ID;
                m_acqTimespan.RecordSetId = record.RecordSetID;

                // Results are written only if every chunk was read and the DSP raised no error;
                // otherwise the previous result values are left as they were.
                if (!cancel && !error)
                {
                    using (Sys.ISDB.BeginTransaction())
                    {
                        // Get the FFT waveform and waveform process it
                        GetSpectrumWaveform();

                        // GetSpectrumWaveform must run first because it refills m_waveform, which
                        // the trace and both bandwidth results use.
                        Results.Trace.SetValue(m_waveform, m_acqTimespan);

                        float obwPower, obwFreq, leftFreq, leftPower, rightFreq, rightPower;
                        m_dsp.GetOBWResults(out obwPower, out obwFreq, out leftFreq, out leftPower, out rightFreq, out rightPower);
                        // OBW results are always written as valid when this block runs.
                        SetBWResults(m_waveform, obwPower, obwFreq, leftFreq, leftPower, rightFreq, rightPower, Results.OBW, true);

                        m_dsp.GetXdBBWResults(out obwPower, out obwFreq, out leftFreq, out rightFreq);
                        // Validity comes from invalidXdB, so a failed x dB detection invalidates
                        // these results while the OBW results above stay published.
                        SetBWResults(m_waveform, obwPower, obwFreq, leftFreq, -(float)m_xDBLevel + obwFreq, rightFreq, -(float)m_xDBLevel + obwFreq, Results.xDBBW, !invalidXdB);

                        float freqError;
                        m_dsp.GetFrequencyErrorResult(out freqError);
                        Results.FrequencyError.SetValue(freqError, m_acqTimespan);

                        Parameters.AverageText.Value = GetAveragingText(m_dsp.GetAverageCount());

                        Results.ActualResolutionBandwidth.SetValue(m_actualRBW, m_acqTimespan);
                    }
                    // Keeps requesting new triggers while averaging is on and the DSP holds fewer
                    // averages than requested.
                    if (m_averaging && m_dsp.GetAverageCount() < m_numAverages)
                        ret = ProcessDataResult.TriggerMeasurement;
                    else
                        ret = ProcessDataResult.Done;
                }
            }

            return ret;
        }

        /// <summary>
        /// Uses the whole acquisition at the record's sample period, with one DSP window as the
        /// minimum length; the chop, FFT and padding outputs are discarded.
        /// </summary>
        private bool GetMyAnalysisWindow(IRecord record, IRFInputDataSettings dataSettings, out int acqStart, out int analysisLength, out double analysisStartTime)
        {
            int lowChop;
            int highChop;
            int minWinLength;
            int fftLength;
            bool fftPadding;
            return GetAnalysisWindow(record, (double)1 / dataSettings.SamplingFrequency,
                                (int)dataSettings.AcquisitionSamples,
                                0, m_windowLength, -1, out acqStart, out lowChop, out highChop, out analysisLength,
                                out minWinLength, out fftLength, out fftPadding, out analysisStartTime, 0);
        }

        /// <summary>
        /// Applies a 10% tolerance: with 100 kHz requested, an actual 111 kHz exceeds 110 kHz and
        /// returns true with the actual RBW as the message.
        /// </summary>
        private bool RBWIncreased(double rbw, ref string additionalMessage)
        {
            bool ret = false;
            if (rbw > m_requestedRBW * (1 + rbwSpec))
            {
                ret = true;
                string[] parts = Parameters.RBW.ToStrings(rbw);
                additionalMessage = parts[0] + parts[1] + UnitsType.Hz.ToString();
            }
            return ret;
        }

        /// <summary>
        /// Passes when the rounded values match or the actual RBW is within 10% above the
        /// span-derived cap; for example, with a 100 kHz cap, 105 kHz passes.
        /// </summary>
        private bool RBWAchieved(double rbw)
        {
            return Math.Round(rbw) == Math.Round(m_requestedRBW) || rbw < m_rbwMax * (1 + rbwSpec);
        }

        /// <summary>
        /// Reuses m_trace and m_waveform on every record. The x axis is centered on the requested
        /// CF across the span of the last DSP init; for example, 1 GHz with 40 MHz gives 980 to
        /// 1020 MHz.
        /// </summary>
        private void GetSpectrumWaveform()
        {
            m_dsp.GetSpectrum(m_trace);

            double halfSpan = m_dsplAcqBW / 2;

            m_waveform.SetCount(m_trace.Count);
            m_waveform.SetXScaling(m_requestedCF - halfSpan, m_requestedCF + halfSpan);

            // !! modifies the existing waveformpoint; does not create a new one
            WaveformPoint wfmPnt = WaveformPoint.Invalid;
            for (int i = 0; i < m_trace.Count; ++i)
            {
                // fill the internal waveform from the calculated dsp iqSample dsp spectrum
                wfmPnt.yMaximum = m_trace[i];
                m_waveform.SetPoint(i, wfmPnt);
            }
        }

        /// <summary>
        /// Reference power is written even for invalid results. The relative levels are the
        /// absolute levels minus the reference; for example, -30 against -10 gives -20.
        /// </summary>
        private void SetBWResults(IWaveform wfm, float bw, float power, float leftFreq, float leftPower, float rightFreq, float rightPower, IBWResult results, bool valid)
        {
            results.ReferencePower.SetValue(power, m_acqTimespan);
            if (valid)
            {
                results.Bandwidth.SetValue(bw, m_acqTimespan);
                results.LeftFrequency.SetValue(leftFreq, m_acqTimespan);
                results.RightFrequency.SetValue(rightFreq, m_acqTimespan);
                results.LeftLevelAbsolute.SetValue(leftPower, m_acqTimespan);
                results.LeftLevelRelative.SetValue(leftPower - power, m_acqTimespan);
                results.RightLevelAbsolute.SetValue(rightPower, m_acqTimespan);
                results.RightLevelRelative.SetValue(rightPower - power, m_acqTimespan);
            }
            else
            {
                results.Bandwidth.Invalidate();
                results.LeftFrequency.Invalidate();
                results.RightFrequency.Invalidate();
                results.LeftLevelAbsolute.Invalidate();
                results.LeftLevelRelative.Invalidate();
                results.RightLevelAbsolute.Invalidate();
                results.RightLevelRelative.Invalidate();
            }
        }

        /// <summary>
        /// With 10 averages requested, a count of 3 gives "Avg: 3 of 10" and any count of 10 or
        /// more gives "Avg: 10"; without averaging the text is empty.
        /// </summary>
        private string GetAveragingText(int count)
        {
            string text = string.Empty;
            if (m_averaging == true)
            {
                if (count >= m_numAverages)
                    text = "Avg: " + m_numAverages;
                else
                    text = "Avg: " + count + " of " + m_numAverages;
            }
            return text;
        }
        #endregion //Processing

        #region Data Members

        private OBWCells m_cells;
        /// <summary>
        /// Buffer reused for every window read from the record before it is passed to the DSP.
        /// </summary>
        private IQArray m_iqSamples = new IQArray();
        private FloatArray m_trace = new FloatArray();
        /// <summary>
        /// One time span shared by every result SetValue call of a record, so all results carry the
        /// same timing and record IDs.
        /// </summary>
        private AcquisitionTimeSpan m_acqTimespan = AcquisitionTimeSpan.InvalidTimeSpan;

        //From Measurment UI
        private WhichBandwidthResult m_selectedBWResult;
        private double m_requestedCF;
        private double m_requestedSpan;
        private double m_requestedRBW;
        private double m_requestedMeasBW;

        //from acquisition
        private double m_dsplAcqBW;
        private double m_acqSampleRate;
        /// <summary>
        /// Set in Setup from the source, then overwritten on each record from that record's data
        /// settings.
        /// </summary>
        private double m_acqSpan;

        //send to DSPL
        private double m_obwPercentile;
        private double m_xDBLevel;
        private bool m_vbwEnabled;
        private double m_vbw;
        private bool m_averaging;
        private int m_numAverages;
        private bool m_maxHold;

        //from DSPL
        private double m_actualRBW;
        private int m_windowLength;
        private OBW_DSP m_dsp;

        //internal for results
        ImplicitXSpectrumWaveform m_waveform;
        private double m_rbwMax;

        /// <summary>
        /// 10% tolerance used by both RBW checks.
        /// </summary>
        private const double rbwSpec = 0.10;


        // Measurement Info
        static private string s_measurementId = "obw";
        static private string s_displayName = "Occupied Bandwidth";

        static private MeasurementViewInformation s_info;
        static private System.Type[] s_supportSources;

        /// <summary>
        /// Builds the shared description once, with an icon loaded from a resource embedded in the
        /// assembly that contains OBWView, and declares RF input as the only supported source
        /// settings.
        /// </summary>
        static OBWMeasurement()
        {
            s_supportSources = new System.Type[] { typeof(IRFInputSourceSettings) };

            Assembly assembly = Assembly.GetAssembly(typeof(OBWView));
            Stream STR = assembly.GetManifestResourceStream("Zalrotor.RF.Lancer.GPRFAnalysis.Measurements.OBW.HI.obw.ico");
            Icon icon = new Icon(STR);

            s_info = new MeasurementViewInformation(
                s_measurementId,
                (int)ViewApplications.Default,
                s_displayName,
                icon,
                true
            );
        }

        #endregion Data Members
    }
}
