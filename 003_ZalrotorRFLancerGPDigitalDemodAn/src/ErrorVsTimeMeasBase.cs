/*
 * Produces one error-versus-time trace (phase error, magnitude error or EVM, chosen by the
 * measurement information passed in) from the results of the shared GP digital demod measurement.
 * Initialize takes the demod measurement and shared parameters and creates a trace processor.
 * CreateCells then links that processor to this measurement's trace result cell. On each completed
 * pass, ProcessResults reads the scalar summary, fills a reused buffer with per-sample errors and
 * writes peak, RMS, peak time, frequency error and timing to the result cells. It then feeds the
 * buffer to the processor, which averages successive traces when enabled.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.GPDigitalDemodAnalysis;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    internal class ErrorVsTimeMeasBase : GPDigitalDemodMeasurementBase, IErrorVsTimeMeasurement
    {
        static System.Type[] s_supportSources = new System.Type[] { typeof(IRFInputSourceSettings) };
        private IRSASystem m_system;
        private ErrorVsTimeCells m_cells;
        /// <summary>
        /// Supplies the scalar summary, the per-sample error arrays and the timing values. It is
        /// null when Implementation is not a GPDigitalDemodMeasurement, and then ProcessResults
        /// writes no results.
        /// </summary>
        private GPDigitalDemodMeasurement m_demodMeasurement;
        private IErrorVsTimeMeasurementInformation m_measurement;
        private ImplicitXWaveform m_waveform;
        /// <summary>
        /// Reused buffer refilled by the per-sample getter on each pass. Its Count sets the trace
        /// length and the trace time span.
        /// </summary>
        private FloatArray m_vector = new FloatArray();
        /// <summary>
        /// Accumulates successive traces, averaging them when enabled, and writes into the trace
        /// result cell assigned in CreateCells.
        /// </summary>
        private WaveformProcessing m_traceProcessing;
        private IGPDigitalDemodParameters m_demodAnalysisParams;
        private IsdbNotifyHelper m_notifyHelper;

        public ErrorVsTimeMeasBase(IRSASystem system, IErrorVsTimeMeasurementInformation measurement)
            : base(system)
        {
            m_system = system;
            m_measurement = measurement;
            m_waveform = new ImplicitXWaveform(0, false);
            // Internal and displayed Y units are set together: degrees for phase error, percent
            // for magnitude error and EVM.
            switch (m_measurement.Measurement)
            {
                case ErrorVsTimeMeasurement.PhaseError:
                    m_waveform.YUnitsInternal = UnitsType.deg;
                    m_waveform.SetYUnits(UnitsType.deg);
                    break;
                case ErrorVsTimeMeasurement.MagnitudeError:
                case ErrorVsTimeMeasurement.EVM:
                    m_waveform.YUnitsInternal = UnitsType.Percent;
                    m_waveform.SetYUnits(UnitsType.Percent);
                    break;
            }
        }

        public override IMeasurementViewInformation Type
        {
            get { return m_measurement.MeasViewInformation; }
        }

        public override void Setup()
        {
            base.Setup();
            // Averaging is re-read from the shared EnableTraceAveraging parameter on every Setup.
            bool averagingOn = m_demodAnalysisParams.EnableTraceAveraging.Value;
            m_traceProcessing.MultiTraceProcessing = averagingOn ? TraceProcessing.Average : TraceProcessing.None;
        }

        public override void ResetTraces()
        {
            // Clears the accumulated averages as well as the base trace state.
            base.ResetTraces();
            m_traceProcessing.ResetProcessing();
        }

        protected override AvailableMarkerCapabilities MarkerSearchSupport
        {
            get { return AvailableMarkerCapabilities.MinimumMaximum | AvailableMarkerCapabilities.MarkerToCenter; }
        }

        public IErrorVsTimeParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public IErrorVsTimeResults Results
        {
            get { return m_cells.ResultCells; }
        }
        
        public override void Initialize(IAnalysis analysis)
        {
            // These fields are set before base.Initialize is called. CreateCells reads
            // m_demodMeasurement, m_demodAnalysisParams and m_traceProcessing, so all three must
            // already exist when it runs.
            m_demodMeasurement = Implementation as GPDigitalDemodMeasurement;
            m_demodAnalysisParams = MeasurementsFactory.GetGPDigitalDemodParameters(analysis);
            m_notifyHelper = MakeDisposable(new IsdbNotifyHelper());
            m_traceProcessing = MakeDisposable(new WaveformProcessing());
            base.Initialize(analysis);
        }

        protected override void CreateCells(Zalrotor.RF.RSA.Server.InstrumentStateDatabase db, CompositeCell collection)
        {
            m_cells = new ErrorVsTimeCells(m_system, Analysis, "errorVsTime", m_measurement, m_demodMeasurement);
            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);

            // The processor takes its settings from the shared trace parameters and writes its
            // output straight into this measurement's trace cell.
            m_traceProcessing.ProcessedTraceParameters = m_demodAnalysisParams.TraceParameters;
            m_traceProcessing.Result = m_cells.ResultCells.Trace;
        }

        protected override ProcessDataResult ProcessResults(ProcessDataResult result)
        {
            ProcessDataResult res = result;
            double peak = ScalarResult.InvalidValue;
            double rms = ScalarResult.InvalidValue;
            double freqErr = ScalarResult.InvalidValue;
            double peakTime = ScalarResult.InvalidValue;
            // Any other incoming result is returned unchanged, and no cell is written.
            if (result == ProcessDataResult.Complete || result == ProcessDataResult.FormatChange)
            {
                if (m_demodMeasurement != null)
                {
                    IGPDemodResults dpResults = m_demodMeasurement.Results;
                    GPDemodScalarResults summary = m_demodMeasurement.ScalarResults;
                    freqErr = summary.FrequencyError;

                    // The index is a double, so the division below is floating-point.
                    double peakIndex = 0;
                    switch (m_measurement.Measurement)
                    {
                        case ErrorVsTimeMeasurement.PhaseError:
                            peak = summary.PeakPhase;
                            rms = summary.RmsPhase;
                            peakIndex = summary.PeakPhaseIndex;
                            dpResults.GetPhaseErrorAtSamples(m_vector);
                            break;
                        case ErrorVsTimeMeasurement.MagnitudeError:
                            peak = summary.PeakMag;
                            rms = summary.RmsMag;
                            peakIndex = summary.PeakMagIndex;
                            dpResults.GetMagErrorAtSamples(m_vector);
                            break;
                        case ErrorVsTimeMeasurement.EVM:
                            peak = summary.PeakEVM;
                            rms = summary.RmsEVM;
                            peakIndex = summary.PeakEVMIndex;
                            dpResults.GetEVMAtSamples(m_vector);
                            break;
                    }

                    // Converts the peak symbol index to seconds. For example, a 1 ms offset, index
                    // 50 and a symbol frequency of 1 MHz give 1 ms + 50 µs = 1.05 ms.
                    peakTime = m_demodMeasurement.TimeOffset + peakIndex / summary.SymbolFrequency;

                    // All result cells are written inside one transaction opened on Sys.ISDB,
                    // which ends when the using block disposes it.
                    using (ITransaction trans = Sys.ISDB.BeginTransaction())
                    {
                        // The scalar span covers the analysed symbols. For example, 100 symbols ×
                        // 4 points per symbol × 0.25 µs per point = 100 µs, starting at the time
                        // offset.
                        AcquisitionTimeSpan timing = new AcquisitionTimeSpan(m_demodMeasurement.TimeSpan.TimeReference,
                                                                             m_demodMeasurement.TimeOffset,
                                                                             (m_demodMeasurement.ScalarResults.DataLength * m_demodMeasurement.ScalarResults.PointsPerSymbol) * m_demodMeasurement.SecondsPerResultPoint,
                                                                             m_demodMeasurement.TimeSpan.RecordId, 
                                                                             m_demodMeasurement.TimeSpan.RecordSetId);
                        AcquisitionTimeSpan origTimeSpan = m_demodMeasurement.TimeSpan;
                        Results.Peak.SetValue(peak, timing);
                        Results.PeakLocation.SetValue(peakTime, timing, UnitsType.s);
                        Results.RMS.SetValue(rms, timing);
                        Results.AnalysisStart.SetValue(m_demodMeasurement.AnalysisStartReference, UnitsType.s);

                        Results.FrequencyError.SetValue(freqErr, timing);
                        Results.FrequencyErrorType.SetValue(m_demodAnalysisParams.FrequencyErrorType.Value);
                        Results.TriggerPosition.SetValue((double)m_demodMeasurement.TriggerPosition, timing, UnitsType.s);

                        // The trace span length is one result-point interval per sample. For
                        // example, 400 samples at 0.25 µs give 100 µs. traceStop is (Count − 1)
                        // intervals after the start, so here the last sample sits at start + 99.75
                        // µs.
                        AcquisitionTimeSpan traceTimeSpan = new AcquisitionTimeSpan(m_demodMeasurement.TimeSpan.TimeReference,
                                                                                        m_demodMeasurement.TimeOffset,
                                                                                        m_vector.Count * m_demodMeasurement.SecondsPerResultPoint,
                                                                                        origTimeSpan.RecordId, origTimeSpan.RecordSetId);
                        double traceStop = traceTimeSpan.Start + (m_vector.Count - 1) * m_demodMeasurement.SecondsPerResultPoint;
                        // The processor is rebuilt only when a reset was requested or the sample
                        // count changed. Otherwise only the X scaling is updated, so the averaging
                        // already accumulated continues.
                        if (ResetTracesPending || m_vector.Count != m_traceProcessing.Count)
                        {
                            m_traceProcessing.Reset(m_vector.Count, traceTimeSpan.Start, traceStop, UnitsType.s);
                            ResetTracesPending = false;
                        }
                        else
                        {
                            m_traceProcessing.SetXScaling(traceTimeSpan.Start, traceStop, UnitsType.s);
                        }
                        m_traceProcessing.AddTrace(m_vector, 0, timing);
                        // Reports FormatChange instead of the incoming result while the processor
                        // has not yet completed its full results.
                        if (m_traceProcessing.FullResultsComplete == false)
                        {
                            res = ProcessDataResult.FormatChange;
                        }

                    }
                }
            }
            return res;
        }
    }
}
