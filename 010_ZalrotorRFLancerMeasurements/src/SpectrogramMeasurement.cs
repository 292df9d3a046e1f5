using System;
using System.Drawing;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Spectrogram: each record's analysis window becomes one or more spectrum lines (through
    /// UnbackedSpectrogramLines, with the spectrum settings the spectrum implementation shared by
    /// the analysis works out), and every new line is inserted into the spectrogram trace; the
    /// selected line goes to the spectrum's spectrogram trace, and the analysis' markers read the
    /// lines.
    /// </summary>
    internal class SpectrogramMeasurement : MeasurementFacade,
        ISpectrogramMeasurement,
        ISpectrumMeasurement
    {
        private SpectrumMeasurementsImplementation m_measImpl;
        private SpectrogramCells m_cells;
        private SteppedSpectrumMCpp m_lineDSP;
        private UnbackedSpectrogramLines m_lines;
        private SpectrumTrace m_selectedLineTrace = new SpectrumTrace();
        private FloatArray m_selectedLineSpectrum = new FloatArray();

        private static string s_measurementId = "spectrogram";

        private static MeasurementViewInformation s_info;

        public SpectrogramMeasurement(IRSASystem system)
            : base(system)
        {
            MakeDisposable(m_lineDSP = new SteppedSpectrumMCpp());
            MakeDisposable(m_lines = new UnbackedSpectrogramLines());
            m_lines.SpectrumDSP = m_lineDSP;
            m_lines.StatusConditionDelegate = OnLinesStatus;
            m_lines.AbortingDelegate = delegate { return Aborting; };
        }

        static SpectrogramMeasurement()
        {
            Icon icon = MeasurementBase.GetIcon(typeof(SpectrogramView),
                "Zalrotor.RF.Lancer.Measurements.Measurements.Spectrogram.HI.spectrogram.ico");
            s_info = new MeasurementViewInformation(s_measurementId, 0, "Spectrogram", icon, true);
        }

        internal static MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        internal static string MeasId
        {
            get { return s_measurementId; }
        }

        public override IMeasurementViewInformation Type
        {
            get { return SpectrogramMeasurement.Information; }
        }

        public ISpectrogramParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public ISpectrogramResults Results
        {
            get { return m_cells.ResultCells; }
        }

        public override void Initialize(IAnalysis analysis)
        {
            // This must be set before base.Initialize, because CreateCells reads
            // m_measImpl.SharedCells.
            m_measImpl = Implementation as SpectrumMeasurementsImplementation;

            base.Initialize(analysis);
        }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            m_cells = new SpectrogramCells(Sys, db, Analysis, Type.MeasurementIdentifier, m_measImpl.SharedCells);

            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);

            // The trace function decides how lines are combined, its update time how often a
            // combined line is added.
            m_lines.TraceProcessingParameter = Parameters.Traces.Trace.Processing;
            m_lines.AddLineCompressionTimeParameter = Parameters.Traces.Trace.UpdateTime;
            m_lines.OverlapEnableParameter = Parameters.OverlapEnable;

            // The selected line is shown as the spectrum's spectrogram trace.
            m_selectedLineTrace.Result = m_measImpl.SharedCells.SpecanResultCells.SelectedSpectrogramTrace;
        }

        /// <summary>
        /// The markers reach the trace's lines, and read the line number they are on, once the
        /// measurement's markers exist.
        /// </summary>
        public override void CreationComplete()
        {
            ((SpectrogramWaveformCell)m_cells.ResultCells.Trace).Markers = Analysis.SystemParameters.Markers;
            foreach (IMarkerParameter markerParameter in Analysis.SystemParameters.Markers.Markers)
            {
                IMeasurementMarkerParameter measurementMarker = markerParameter.GetMeasurementMarker(s_measurementId);
                if (measurementMarker != null && !measurementMarker.Reference)
                {
                    measurementMarker.Extension = new SpectrogramMeasurementMarkerExtension(Results);
                }
            }
            base.CreationComplete();
        }

        public override void Setup()
        {
            base.Setup();

            // The lines are computed with the spectrum settings (center, span, RBW, window and
            // trace points) of the shared spectrum implementation.
            m_lines.DSPForSettings = m_measImpl.SteppedSpectrum;
            m_lines.FrameLength = m_measImpl.FrameLength;
            m_lines.Detector = SpectrumMeasurementsSharedParameterCells.ConvertTraceDetection(Parameters.Traces.Trace.Detection.Value);
        }

        public override void ClearResults()
        {
            base.ClearResults();
            m_lines.Clear();
        }

        protected override ProcessDataResult ProcessResults(ProcessDataResult result)
        {
            if (result == ProcessDataResult.NotAvailable)
            {
                return result;
            }

            IIQData iqData = m_measImpl.IQData;
            IRFInputDataSettings dataSettings = m_measImpl.RFDataSettings;
            if (iqData == null || dataSettings == null)
            {
                return ProcessDataResult.NotAvailable;
            }

            int acqStart;
            int analysisLength;
            double analysisStartTime;
            if (!GetMyAnalysisWindow(iqData, dataSettings, out acqStart, out analysisLength, out analysisStartTime))
            {
                return ProcessDataResult.NotAvailable;
            }

            m_lines.SamplingFrequency = dataSettings.SamplingFrequency;
            m_lines.SetAnalysisWindow(acqStart, analysisLength);

            int numberNewLines;
            int actualAnalysisLength;
            LinesStatus status = m_lines.NewRecord(iqData, 0, true, 0, 1, out numberNewLines, out actualAnalysisLength);
            if (status != LinesStatus.Success || numberNewLines == 0)
            {
                return status == LinesStatus.Success ? ProcessDataResult.NoResults : ProcessDataResult.NotAvailable;
            }

            AcquisitionTimeSpan timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
            timeSpan.TimeReference = iqData.Timestamp;
            timeSpan.Start = analysisStartTime;
            timeSpan.Length = actualAnalysisLength / dataSettings.SamplingFrequency;
            timeSpan.RecordId = iqData.ID;
            timeSpan.RecordSetId = iqData.RecordSetID;

            // The new lines are inserted oldest first; line 0 is the latest.
            SpectrogramWaveformCell trace = m_cells.ResultCells.Trace as SpectrogramWaveformCell;
            using (trace.BeginInsertLine(iqData.Timestamp, m_lines.EarliestTimestamp, m_lines.LatestTimestamp, timeSpan))
            {
                for (long lineNumber = numberNewLines - 1; lineNumber >= 0; lineNumber--)
                {
                    SpectrogramLine line;
                    if (m_lines.GetLine(lineNumber, out line) == LinesStatus.Success && line != null)
                    {
                        trace.InsertLine(line);
                    }
                }
            }

            // The line the inserted lines made the selected one is the trace's selected line and
            // the spectrum's spectrogram trace.
            long selected = trace.SelectedLineNumber;
            SpectrogramLine selectedLine = trace.GetLine(selected);
            trace.SetSelectedLine(selected, selectedLine);
            trace.OutstandingSelectedLineNumberChangedRequest = false;
            if (selectedLine != null && selectedLine.Valid)
            {
                m_selectedLineSpectrum.Count = selectedLine.Count;
                selectedLine.GetSpectrum(m_selectedLineSpectrum, UnitsType.dBm);
                m_selectedLineTrace.Reset(selectedLine.Count, selectedLine.XStart, selectedLine.XStart + selectedLine.XRange);
                m_selectedLineTrace.AddSpectrum(m_selectedLineSpectrum, 0, timeSpan);
            }

            return ProcessDataResult.DataChanged;
        }

        /// <summary>
        /// The analysis window of the record, as the spectrum measurement works it out, without
        /// CISPR pieces.
        /// </summary>
        private bool GetMyAnalysisWindow(IRecord record, IRFInputDataSettings dataSettings,
            out int acqStart, out int analysisLength, out double analysisStartTime)
        {
            int computedStart, computedLength, computedOverlap;
            bool nonContiguousData;
            return GetAnalysisWindow(record, 1.0 / dataSettings.SamplingFrequency,
                (int)dataSettings.AcquisitionSamples,
                0, SpectrumAnalysisTimeMode.Independent, 1000000000,
                out acqStart, out computedStart, out computedLength,
                out analysisLength, out computedOverlap, out computedOverlap, out nonContiguousData,
                out analysisStartTime, 0);
        }

        /// <summary>
        /// The line collection's status: the condition is raised while lines fail and cleared
        /// when they are made again.
        /// </summary>
        private void OnLinesStatus(int err, double val, bool enable, string analysisFailureMessage)
        {
            MeasurementStatusCondition(err, enable, enable ? analysisFailureMessage : null);
        }
    }
}
