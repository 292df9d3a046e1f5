using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// What the backed and unbacked spectrogram line collections share: the analysis window and
    /// frame settings, the zoom factor (zoom steps are powers of two: factor 1 is one line per
    /// line, factor n combines 2^(n-1)), the computation of one spectrum line from IQ data, the
    /// combining of lines into a working line, the search by timestamp and the status reports.
    /// </summary>
    public abstract class SpectrogramLineCollection : ISpectrogramLineCollection
    {
        /// <summary>
        /// Gets the timestamp of the element at index (indices run from oldest to newest) and
        /// whether that element contains ts. Returns false when there is no such element.
        /// </summary>
        public delegate bool GetTimestamp(int index, TimeStamp ts, out bool containsTs, out TimeStamp tsOut);

        protected IRecordSetCollection m_records;
        protected SpectrogramLine m_workingLine;
        protected Stack<SpectrogramLine> m_unusedLines = new Stack<SpectrogramLine>();
        protected LineRange m_lineRange;
        protected ISpectrogramLineCompression m_addLineCombiner = new NormalLineCompression();
        protected int m_numberLinesCombined;
        protected FloatArray m_spectrum = new FloatArray();

        private IQArray m_iq = new IQArray();
        private SpectrogramLine m_computedLine = new SpectrogramLine();
        private SteppedSpectrumMCpp m_spectrumDSP;
        private SteppedSpectrumMCpp m_dspForSettings;
        private INumericParameter m_zoomInParameter;
        private INumericParameter m_zoomOutParameter;
        private IBooleanParameter m_overlapEnableParameter;
        private INumericParameter m_overlapAmountParameter;
        private IAnalysisTimingParameters m_timingParameters;
        private Aborting m_aborting;
        private int m_analysisStart;
        private int m_analysisLength = -1;
        private int m_frameLength = -1;
        private int m_zoomFactor = 1;

        protected SpectrogramLineCollection()
        {
            // A new collection gives its lines as they are, without zoom.
            ZoomFactorMode = ZoomMode.None;
            m_lineRange.ResetRangeToZero();
        }

        #region ISpectrogramLineCollection Members

        public int MaxNumberFrames { get; set; }

        public abstract long Count { get; }

        public abstract long MaxCount { get; }

        public ZoomMode ZoomFactorMode { get; set; }

        public DetectorType Detector { get; set; }

        public INumericParameter ZoomInParameter
        {
            set
            {
                m_zoomInParameter = value;
                SetZoomFactorRange();
            }
        }

        public INumericParameter ZoomOutParameter
        {
            set
            {
                m_zoomOutParameter = value;
                SetZoomFactorRange();
            }
        }

        /// <summary>
        /// One-based zoom factor; GetZoomMultiple(ZoomFactor - 1) lines make one.
        /// </summary>
        public int ZoomFactor
        {
            get { return m_zoomFactor; }
            set { m_zoomFactor = Math.Max(1, value); }
        }

        public int AnalysisLength
        {
            get { return m_analysisLength; }
        }

        /// <summary>
        /// The zoom parameters may range from 1 to what the collection can give.
        /// </summary>
        public void SetZoomFactorRange()
        {
            if (m_zoomInParameter != null)
            {
                m_zoomInParameter.SetMinimum(1);
                m_zoomInParameter.SetMaximum(MaxZoomIn);
            }
            if (m_zoomOutParameter != null)
            {
                m_zoomOutParameter.SetMinimum(1);
                m_zoomOutParameter.SetMaximum(MaxZoomOut);
            }
        }

        public abstract int MaxZoomIn { get; }

        public abstract int MaxZoomOut { get; }

        /// <summary>
        /// Computes the lines; it is set up from DSPForSettings for each line.
        /// </summary>
        public SteppedSpectrumMCpp SpectrumDSP
        {
            set { m_spectrumDSP = value; }
        }

        /// <summary>
        /// Holds the spectrum settings (center, span, RBW, window, trace points).
        /// </summary>
        public SteppedSpectrumMCpp DSPForSettings
        {
            set { m_dspForSettings = value; }
        }

        public IBooleanParameter OverlapEnableParameter
        {
            set { m_overlapEnableParameter = value; }
        }

        public double SamplingFrequency { get; set; }

        public IAnalysisTimingParameters TimingParameters
        {
            set { m_timingParameters = value; }
        }

        public int FrameLength
        {
            get { return m_frameLength; }
            set
            {
                m_frameLength = value;
                SetZoomFactorRange();
            }
        }

        public INumericParameter OverlapAmountParameter
        {
            set { m_overlapAmountParameter = value; }
        }

        public SetStatusCondition StatusConditionDelegate { get; set; }

        public bool MultiAcq { get; set; }

        /// <summary>
        /// Shows the overlap the collection gives in its parameter.
        /// </summary>
        public void SetOverlapAmount()
        {
            if (m_overlapAmountParameter != null)
            {
                m_overlapAmountParameter.Value = OverlapAmount;
            }
        }

        public abstract int NumberLinesPerRecord { get; }

        public abstract LinesStatus GetLine(long lineNumber, out SpectrogramLine line);

        public abstract long GetLineNumber(TimeStamp timestamp);

        public abstract LinesStatus NewRecord(IIQData record, int segmentIndex, bool segmentValid, int cisprPieceIndex, int numCisprPieces, out int numberNewLines, out int actualAnalysisLength);

        public abstract SpectrogramLine GetIncompleteLatestLine();

        public abstract LinesStatus SetLineRange(LineRange lineRange, AbortPrepare abortDelegate);

        public abstract void Clear();

        public LineRange CurrentLineRange
        {
            get { return m_lineRange; }
        }

        public abstract TimeStamp LatestTimestamp { get; }

        public abstract TimeStamp EarliestTimestamp { get; }

        public IRecordSetCollection RecordSets
        {
            get { return m_records; }
            set { m_records = value; }
        }

        public Aborting AbortingDelegate
        {
            set { m_aborting = value; }
        }

        public void SetAnalysisWindow(int analysisStart, int analysisLength)
        {
            m_analysisStart = analysisStart;
            m_analysisLength = analysisLength;
            SetZoomFactorRange();
        }

        public abstract int GetAutoScaleZoomOut(int numberLines);

        public abstract void Dispose();

        #endregion

        /// <summary>
        /// Percentage of a line's samples shared with the next line.
        /// </summary>
        public virtual double OverlapAmount
        {
            get { return 0.0; }
        }

        protected int AnalysisStart
        {
            get { return m_analysisStart; }
        }

        protected bool OverlapEnable
        {
            get { return m_overlapEnableParameter != null && m_overlapEnableParameter.Value; }
        }

        /// <summary>
        /// Whole frames in the analysis window; a frame longer than the window is cut to it.
        /// </summary>
        protected int FramesPerRecord
        {
            get
            {
                int frameLength = Math.Min(AnalysisLength, FrameLength);
                return frameLength > 0 ? AnalysisLength / frameLength : 0;
            }
        }

        /// <summary>
        /// The number of lines combined at a zero-based zoom index: 1, 2, 4, ...
        /// </summary>
        protected static int GetZoomMultiple(int zoomIndex)
        {
            return 1 << Math.Max(0, Math.Min(30, zoomIndex));
        }

        /// <summary>
        /// The one-based zoom factor whose multiple is the largest power of two not above
        /// multiple: 1 gives 1, 2 gives 2, 4 to 7 give 3.
        /// </summary>
        protected static int GetZoomFactor(int multiple)
        {
            int factor = 1;
            while (multiple > 1)
            {
                multiple >>= 1;
                factor++;
            }
            return factor;
        }

        /// <summary>
        /// Computes one spectrum line from analysisLength samples of the record starting at
        /// analysisStart. The line and the spectrum are reused by the next call.
        /// </summary>
        protected LinesStatus ComputeLine(IIQData record, int segmentIndex, bool segmentValid, int analysisStart, int analysisLength,
            double samplingFrequency, int cisprPieceIndex, int numCisprPieces, out SpectrogramLine line, out FloatArray spectrum,
            out int errorCode, out string errorMessage, out int actualAnalysisLength)
        {
            line = null;
            spectrum = m_spectrum;
            errorCode = -1;
            errorMessage = string.Empty;
            actualAnalysisLength = 0;

            if (m_aborting != null && m_aborting())
            {
                return LinesStatus.Aborted;
            }
            if (record == null || m_spectrumDSP == null || m_dspForSettings == null || samplingFrequency <= 0)
            {
                errorCode = (int)LancerPIErrors.CantGetAcquisitionData;
                return LinesStatus.CantGetIQData;
            }
            if (analysisLength <= 0 || !record.GetData(analysisStart, analysisLength, m_iq))
            {
                errorCode = (int)LancerPIErrors.AcqDataTooShort;
                return LinesStatus.CantGetIQData;
            }

            try
            {
                StepSegment[] segments = m_spectrumDSP.Initialize(m_dspForSettings, Detector, m_iq.Count, Math.Max(1, numCisprPieces));
                if (segments == null || segmentIndex >= segments.Length ||
                    !m_spectrumDSP.ComputeSpectrumSegment(segmentIndex, m_iq, m_spectrum))
                {
                    errorCode = (int)LancerPIErrors.AnalysisFailure;
                    return LinesStatus.AnalysisFailure;
                }
            }
            catch (DSPLWrapperException e)
            {
                errorCode = (int)LancerPIErrors.AnalysisFailure;
                errorMessage = e.Message;
                return LinesStatus.AnalysisFailure;
            }
            // A line holds SpectrogramLine.Length points; a spectrum of more trace points (each
            // count is 800 k + 1) gives each line point the peak of the k points around it.
            int step = (m_spectrum.Count - 1) / (SpectrogramLine.Length - 1);
            for (int i = 0; step > 1 && i < SpectrogramLine.Length; i++)
            {
                float peak = m_spectrum[i * step];
                for (int j = Math.Max(0, i * step - step / 2); j <= Math.Min(m_spectrum.Count - 1, i * step + step / 2); j++)
                {
                    peak = Math.Max(peak, m_spectrum[j]);
                }
                m_spectrum[i] = peak;
            }
            m_spectrum.Count = Math.Min(m_spectrum.Count, SpectrogramLine.Length);

            line = m_computedLine;
            line.SetTimestamp(record.Timestamp, (decimal)(analysisStart / samplingFrequency));
            line.TimeLength = analysisLength / samplingFrequency;
            line.RecordSetId = record.RecordSetID;
            line.ResolutionBandwidth = m_spectrumDSP.ActualRBW;
            line.XStart = m_dspForSettings.CenterFrequency - m_dspForSettings.Span / 2;
            line.XRange = m_dspForSettings.Span;
            line.Valid = segmentValid;
            line.FirstInRecord = true;
            line.MultipleRecords = false;
            actualAnalysisLength = analysisLength;
            return LinesStatus.Success;
        }

        /// <summary>
        /// Adds a computed line to the working line: the first line of a group gives its time and
        /// settings, each later one stretches its time span; the combiner merges the spectra.
        /// </summary>
        protected void AddLine(SpectrogramLine line, FloatArray spectrum)
        {
            if (m_workingLine == null)
            {
                m_workingLine = m_unusedLines.Count > 0 ? m_unusedLines.Pop() : new SpectrogramLine();
                m_numberLinesCombined = 0;
            }
            m_numberLinesCombined++;
            if (m_numberLinesCombined == 1)
            {
                m_workingLine.SetValues(line, null);
            }
            else
            {
                m_workingLine.TimeLength = (double)TimeStamp.Difference(line.Timestamp, m_workingLine.Timestamp) + line.TimeLength;
                m_workingLine.MultipleRecords |= (line.RecordSetId != m_workingLine.RecordSetId);
                m_workingLine.Valid &= line.Valid;
            }
            m_addLineCombiner.AddLine(spectrum, m_workingLine, m_numberLinesCombined);
        }

        /// <summary>
        /// The working line being built by AddLine.
        /// </summary>
        protected SpectrogramLine CombinedLine
        {
            get { return m_workingLine; }
        }

        /// <summary>
        /// Ends the working line: the next AddLine starts a new one. A line that the caller no
        /// longer holds (for example one pushed out of a full queue) is kept for reuse.
        /// </summary>
        protected void AddLineComplete(SpectrogramLine unusedLine)
        {
            if (unusedLine != null && unusedLine != m_workingLine)
            {
                m_unusedLines.Push(unusedLine);
            }
            m_workingLine = null;
            m_numberLinesCombined = 0;
        }

        /// <summary>
        /// Searches indices 0 to maxIndex (oldest to newest) for the element containing ts,
        /// starting at startIndex and halving the step at each move. Returns the index found, or
        /// the nearest index examined, or -1 when there are no elements.
        /// </summary>
        protected int FindContainingTimestamp(int startIndex, TimeStamp ts, int step, int maxIndex, GetTimestamp getTimestamp)
        {
            if (maxIndex < 0)
            {
                return -1;
            }
            int index = Math.Max(0, Math.Min(maxIndex, startIndex));
            step = Math.Max(1, step);
            int nearest = -1;
            decimal nearestDistance = decimal.MaxValue;
            // Each move halves the step, and a step of one walks at most maxIndex + 1 elements.
            for (int guard = 0; guard <= maxIndex + 64; guard++)
            {
                bool contains;
                TimeStamp elementTime;
                if (!getTimestamp(index, ts, out contains, out elementTime))
                {
                    break;
                }
                if (contains)
                {
                    return index;
                }
                decimal difference = TimeStamp.Difference(ts, elementTime);
                if (Math.Abs(difference) < nearestDistance)
                {
                    nearestDistance = Math.Abs(difference);
                    nearest = index;
                }
                int next = difference < 0 ? index - step : index + step;
                next = Math.Max(0, Math.Min(maxIndex, next));
                if (next == index)
                {
                    break;
                }
                index = next;
                step = Math.Max(1, step / 2);
            }
            return nearest;
        }

        /// <summary>
        /// Raises the line status as a status condition (err, RBW, raised, message), or clears it
        /// when the line was made.
        /// </summary>
        protected void ReportStatusConditions(LinesStatus status, int errorCode, string errorMessage, double rbw)
        {
            SetStatusCondition report = StatusConditionDelegate;
            if (report == null)
            {
                return;
            }
            bool failed = status == LinesStatus.CantGetIQData || status == LinesStatus.AnalysisFailure || status == LinesStatus.Failure;
            if (errorCode < 0)
            {
                errorCode = (int)LancerPIErrors.AnalysisFailure;
            }
            report(errorCode, rbw, failed, errorMessage);
        }
    }
}
