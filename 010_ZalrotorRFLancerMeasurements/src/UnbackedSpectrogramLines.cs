using System;
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Maintains a set of spectrogram lines of a specified maximum capacity without using file backing.  In order
    /// to do this without using up a lot of memory the number of bins in a line is limited to 801/2001.
    /// This object supports combining lines by max hold, average or min hold and defines and interface for querying
    /// lines by time.
    /// </summary>
    public class UnbackedSpectrogramLines : SpectrogramLineCollection
    {
        private const int defaultCapacity = 1000;
        private LineCompressionMethod m_addLineMethod = LineCompressionMethod.Undefined;
        private DateTime m_timeLastLineAdded = DateTime.Now;
        private IEnumParameter<TraceProcessing> m_traceProcessing;
        private INumericParameter m_addLineCompressionTimeParameter;
        private double m_timeBetweenLines;
        private SpectrogramLineCircularQueue m_lines;
        private SpectrogramLine m_getZoomedLine = new SpectrogramLine();
        private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
        private SpectrogramLineCollection.GetTimestamp m_getLineTimestampDelegate;
        private TimeStamp m_invalidTimestamp = new TimeStamp(0);

        /// <summary>
        /// Initializes with the specified line capacity.
        /// </summary>
        public UnbackedSpectrogramLines(int capacity)
        {
            Initialize(capacity);
        }

        /// <summary>
        /// Initializes with the default line capacity.
        /// </summary>
        public UnbackedSpectrogramLines()
        {
            Initialize(defaultCapacity);
        }

        #region SpectrogramLineCollection Members

        /// <summary>
        /// Retrieves the number of lines currently in this collection at the zoom level reported by ZoomFactor.
        /// (Or at the line range that was set by SetLines).
        /// </summary>
        public override long Count
        {
            get
            {
                // Count is reported in display lines, not cached lines, so it scales with zoom; it
                // is rounded up so a partially filled zoomed-out line still counts as one line.
                return (long)Math.Ceiling(m_lines.Count * ExternalLinesPerCachedLine);
            }
        }

        /// <summary>
        /// Returns the maximum capacity for this collection.
        /// </summary>
        public override long MaxCount
        {
            get
            {
                // MaxCount uses the same scaling as Count, applied to the queue capacity, so the
                // two stay comparable at any zoom level.
                return (long)Math.Ceiling(m_lines.Capacity * ExternalLinesPerCachedLine);
            }
        }

        /// <summary>
        /// Returns the number of spectrum lines per analysis record.
        /// </summary>
        public override int NumberLinesPerRecord
        {
            get
            {
                int retVal = 1;
                if (SingleAcq)
                {
                    // In single acquisition each record gives FramesPerRecord cached lines, so
                    // lines per record is that count times the display lines per frame for the
                    // current zoom.
                    double numLines = FramesPerRecord * SingleAcqLinesPerFrame;
                    // Clamped to at least 1, because at full zoom-out several records share one
                    // display line and the product drops below 1.
                    retVal = (int)Math.Max(1.0, numLines);
                }
                return retVal;
            }
        }

        /// <summary>
        /// Returns the maximum zoom in parameter.  This collection allows no zoom in.
        /// </summary>
        public override int MaxZoomIn
        {
            get { return 1; }
        }

        /// <summary>
        /// Returns the maximum zoom out parameter.
        /// </summary>
        public override int MaxZoomOut
        {
            get
            {
                if (SingleAcq)
                {
                    // In single acqusition spectrogram we won't know the analysis length until we
                    // have at least one record.
                    if (AnalysisLength < 0 || FrameLength < 0)
                    {
                        // Until a record supplies the lengths, the zoom range is left unbounded
                        // instead of being derived from negative values.
                        return int.MaxValue;
                    }
                    // In single acq spectrogram, each "line" of the cache is a frame by default.
                    // Whenever this class returns a "line" for external consumption it combines
                    // multiple frames together by combining bins.  The maximum zoom multiple for
                    // this combining is FramesPerRecord.
                    int framesPerRecord = FramesPerRecord;
                    int internalMaxZoomMult = MaxSingleAcqZoomMultiple(framesPerRecord);
                    // This combining of frames uses up some more display area.  The number of records
                    // available for display is less.  (Example: internal zoom out of 0 means all frames
                    // are shown.  Max internal zoom out of 2 means there are FramesPerRecord/2 records to
                    // display due to combining of frames).
                    int numDisplayRecordsOffset = GetZoomFactor(internalMaxZoomMult);
                    // Now the full max zoom out is sum of these
                    return GetZoomFactor(m_lines.Capacity) + numDisplayRecordsOffset;
                }
                else
                {
                    return GetZoomFactor(m_lines.Capacity);
                }
            }
        }

        /// <summary>
        /// Converts the analysis record provided into 1 or more spectrogram lines and updates the latest line
        /// with them.  A new line is added when enough time has passed to add a new line as set by AddLineTimeParameter
        /// or unconditionally if AddLineTimeParameter is zero.
        /// </summary>
        /// <param name="record">Interface reference to a record containing IQ data in frequency order.</param>
        /// <param name="segmentIndex">
        /// The index of this record within its segment.
        /// <param name="segmentValid">
        /// Set to true if all records in this record's segment are valid.  Some analyses (i.e. Signal Track) can have
        /// multiple segments where each segment is only valid if all records within that segment are valid.
        /// If any record within a segment is NOT valid, segmentValid should be set to false for all records within
        /// that segment.
        /// </param>
        /// Only spectrum lines derived from valid segments should be displayed.
        /// <param name="cisprPieceIndex">
        /// Input parameter which indicates the order in which the pieces will appear in the spectrogram as the time
        /// increases from left to right.  It is provided in order to make it easier to determine when to add a new
        /// line in the case when a single record is used to create multiple lines triggered by the COUNT of the
        /// acquisition rather than being triggered by a timer event or by a marker event.
        /// </param>
        /// <param name="numCisprPieces">
        /// Input parameter which indicates how many acquire operations will be performed as a single measurement.
        /// Like the cisprPieceIndex, it is provided in order to make it easier to determine when to add a new
        /// lines in the case when multiple records are used to create a dual line triggered by the COUNT of the
        /// acquisition rather than being triggered by a timer event or by a marker event.
        /// </param>
        /// <param name="numberNewLines">
        /// Output parameter which indicates the number of new lines to appear in the account of this record.
        /// 0 for none, 1 for normal, 2 for dual.
        /// </param>
        /// <param name="actualAnalysisLength">
        /// Output parameter indicating the amount of data that actually got averaged into the line based on the
        /// zoom factor.  For example if 4x zoom is being used, 1/4 the record time would get used.
        /// </param>
        /// <returns>
        /// LinesStatus.Success upon success, LinesStatus.Aborted if the call was canceled, LinesStatus.Error or
        /// LinesStatus.Failure otherwise.
        /// </returns>
        public override LinesStatus NewRecord(IIQData record, int segmentIndex, bool segmentValid, int cisprPieceIndex, int numCisprPieces, out int numberNewLines, out int actualAnalysisLength)
        {
            numberNewLines = 0;
            actualAnalysisLength = 0;
            if (SingleAcq)
            {
                // Single acquisition turns one record into one line per frame, while multi
                // acquisition turns each record into a single line that may be combined over time.
                return NewRecordSingleAcq(record, cisprPieceIndex, numCisprPieces, out numberNewLines, out actualAnalysisLength);
            }
            else
            {
                return NewRecordMultiAcq(record, segmentIndex, segmentValid, cisprPieceIndex, numCisprPieces, out numberNewLines, out actualAnalysisLength);
            }
        }

        /// <summary>
        /// Returns an incomplete line (if one is currently being built) in case the SA needs to display
        /// an incomplete line for cases where there are not enough complete lines to fill the screen.  Or returns
        /// null if a line is not available.  This interface is currently a no-op in this object.
        /// </summary>
        /// <returns></returns>
        public override SpectrogramLine GetIncompleteLatestLine()
        {
            return null;
        }

        /// <summary>
        /// Sets the range of lines to be used when GetLine and Count are used.  This object doesn't support
        /// line ranges in this way so in this object this interface just sets the zoom factor needed in order
        /// to display all lines in the zoom out range.  Aborting is not supported in this class.  GetLineNumber
        /// should be used to query by a specific time range.
        /// </summary>
        /// <param name="lineRange">New line range to use for all external queries.</param>
        /// <param name="abortDelegate">Not supported in this object.</param>
        /// <returns>Should only return LinesStatus.Success.</returns>
        public override LinesStatus SetLineRange(LineRange lineRange, AbortPrepare abortDelegate)
        {
            m_lineRange = lineRange;
            SetZoomFactorRange();
            return LinesStatus.Success;
        }

        /// <summary>
        /// Queries for a line based on its line number.  Line 0 is the latest line (oldest timestamp), and the
        /// maximum supported line number is the number of lines - 1.  When zoomed out, the line returned takes into
        /// account the zooming.  Line 0 will be the latest line in the zoom out range provided to ComponentApplyLines
        /// in the setLines call.
        /// </summary>
        /// <param name="lineNumber">The line number to retrieve with line 0 being the latest line.</param>
        /// <param name="line">Reference to the retrieved line</param>
        /// <returns>LinesStatus.Success upon success, LinesStatus.Error on error.</returns>
        public override LinesStatus GetLine(long lineNumber, out SpectrogramLine line)
        {
            LinesStatus retVal = LinesStatus.Success;
            line = null;

            // Out-of-range numbers give Success with a null line, so callers must check the line
            // as well as the status.
            if (lineNumber >= 0 && lineNumber < Count)
            {
                if (ZoomFactorMode == ZoomMode.None)
                {
                    // With no zoom, a line number maps directly onto a queue index, with index 0
                    // the newest line.
                    line = m_lines[(int)lineNumber];
                }
                else if (ZoomFactorMode == ZoomMode.Out)
                {
                    retVal = GetZoomedLine(lineNumber, out line);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the line containing the desired timestamp.
        /// </summary>
        public override long GetLineNumber(TimeStamp timestamp)
        {
            // FindContainingTimestamp looks at lines by index.
            // Index 0 is oldest, after conversion index = count-1 is oldest.
            int index = FindContainingTimestamp(RSAMath.RoundInt(m_lines.Count / 2.0), timestamp, RSAMath.RoundInt(m_lines.Count / 4.0), m_lines.Count - 1, m_getLineTimestampDelegate);
            // This object gets lines in line # order so we send back the line number.
            long lineNumber = GetLineNumber(m_lines.Count - index - 1);
            return lineNumber;
        }

        /// <summary>
        /// Clears all lines currently in the collection.
        /// </summary>
        public override void Clear()
        {
            m_lines.Clear();
            // The partly built line and the combine count are reset too, so data from before the
            // clear is never merged into the next line.
            m_workingLine = null;
            m_unusedLines.Clear();
            m_numberLinesCombined = 0;
            // The add-line timer restarts here, so after a clear the first combined line waits a
            // full interval.
            m_timeLastLineAdded = DateTime.Now;
            // The zoom range depends on the line count, so it is recomputed after the queue is
            // emptied.
            SetZoomFactorRange();
        }

        /// <summary>
        /// Returns the timestamp of the latest cached line.  This only counts complete lines.
        /// </summary>
        public override TimeStamp LatestTimestamp
        {
            get
            {
                TimeStamp endTimestamp = m_invalidTimestamp;
                SpectrogramLine latestLine = m_lines[0];
                if (latestLine != null)
                {
                    // The end timestamp is the start of the newest line plus its time length.
                    endTimestamp = new TimeStamp(latestLine.Timestamp, (decimal)latestLine.TimeLength);
                }
                return endTimestamp;
            }
        }

        /// <summary>
        /// Returns the timestamp of the earliest cached line.  This only counts complete lines.
        /// </summary>
        public override TimeStamp EarliestTimestamp
        {
            get
            {
                TimeStamp earliest = new TimeStamp(0);
                SpectrogramLine earliestLine = null;
                try
                {
                    // With an empty queue the index is -1; the catch below covers both this case
                    // and a count that changes between reads.
                    earliestLine = m_lines[m_lines.Count - 1];
                }
                catch { } // Line count could have changed to zero between getting the count and querying the line.
                if (earliestLine != null)
                {
                    earliest = earliestLine.Timestamp;
                }
                return earliest;
            }
        }

        /// <summary>
        /// Returns the autoscale zoom out value given the requested number of lines and the base line count.
        /// The count parameter should be LineCount when in live mode and MaxCount when autoscaling after
        /// a playback operation.
        /// </summary>
        /// <param name="numberLines">Number of lines to request in the operation.</param>
        /// <returns>the autoscale zoom out value</returns>
        public override int GetAutoScaleZoomOut(int numberLines)
        {
            int requestedZoom = 1;
            if (numberLines != 0)
            {
                // For example, 1000 cached lines on 300 display lines gives ceil(3.33) = 4 cached
                // lines per display line.
                requestedZoom = (int)Math.Ceiling((double)(m_lines.Count / (double)numberLines));
            }
            // The ratio is rounded up to a power of two, because zoom steps double the lines
            // combined; 3 becomes 4 and 5 becomes 8.
            int zoomHigher = (int)Math.Pow(2, Math.Ceiling(Math.Log(requestedZoom, 2)));
            return GetZoomFactor(zoomHigher);
        }

        /// <summary>
        /// Make sure all resources are released.
        /// </summary>
        public override void Dispose()
        {
            m_notifyHelper.Dispose();
        }
        #endregion

        /// <summary>
        /// The trace processing setting is used to determine how to combine lines as well as
        /// how bins are combined when zoomed out.
        /// </summary>
        public IEnumParameter<TraceProcessing> TraceProcessingParameter
        {
            set
            {
                m_traceProcessing = value;
                // The value is applied right after the handler is registered, so the combiner
                // matches the current setting without waiting for a change event.
                m_notifyHelper.Add(m_traceProcessing, new EventHandler(OnTraceProcessingChanged));
                OnTraceProcessingChanged(m_traceProcessing, EventArgs.Empty);
            }
        }

        private void OnTraceProcessingChanged(object sender, EventArgs e)
        {
            TraceProcessing newProc = m_traceProcessing.Value;
            // Values outside the four listed stay Undefined; the combiner is then left as it was.
            LineCompressionMethod newMethod = LineCompressionMethod.Undefined;
            switch (newProc)
            {
                case TraceProcessing.None: newMethod = LineCompressionMethod.None; break;
                case TraceProcessing.MaxHold: newMethod = LineCompressionMethod.MaxHold; break;
                case TraceProcessing.MinHold: newMethod = LineCompressionMethod.MinHold; break;
                case TraceProcessing.Average: newMethod = LineCompressionMethod.Average; break;
            }

            // The combiner is replaced only when the method changes, so an unchanged setting keeps
            // any state the combiner holds.
            if (newMethod != m_addLineMethod)
            {
                m_addLineMethod = newMethod;
                switch (m_addLineMethod)
                {
                    case LineCompressionMethod.None:
                        m_addLineCombiner = new NormalLineCompression();
                        break;
                    case LineCompressionMethod.MaxHold:
                        m_addLineCombiner = new MaxHoldLineCompression();
                        break;
                    case LineCompressionMethod.MinHold:
                        m_addLineCombiner = new MinHoldLineCompression();
                        break;
                    case LineCompressionMethod.Average:
                        m_addLineCombiner = new AverageLineCompression();
                        break;
                }
            }
        }

        /// <summary>
        /// When the trace processing function is not none then SA adds a line when a specific amount of time has passed
        /// according to AddLineComressionTime.  This is a numeric parameter defining the timing in minutes.
        /// </summary>
        public INumericParameter AddLineCompressionTimeParameter
        {
            set
            {
                m_addLineCompressionTimeParameter = value;
                m_notifyHelper.Add(m_addLineCompressionTimeParameter, new EventHandler(OnAddLineCompressionTimeChanged));
                // The interval is read at once so that TimeToAddLine never uses a value older than
                // the parameter.
                OnAddLineCompressionTimeChanged(m_addLineCompressionTimeParameter, EventArgs.Empty);
            }
        }

        private void OnAddLineCompressionTimeChanged(object sender, EventArgs e)
        {
            m_timeBetweenLines = m_addLineCompressionTimeParameter.Value;
        }

        // Initializes this collection
        private void Initialize(int capacity)
        {
            // The working spectrum buffer is sized to the fixed line length, which keeps each line
            // small enough to be held in memory.
            m_spectrum.Count = SpectrogramLine.Length;
            m_lines = new SpectrogramLineCircularQueue(capacity);
            m_getLineTimestampDelegate = new SpectrogramLineCollection.GetTimestamp(GetLineTimestamp);
        }

        private LinesStatus NewRecordSingleAcq(IIQData record, int cisprPieceIndex, int numCisprPieces, out int numberNewLines, out int actualAnalysisLength)
        {
            LinesStatus retVal = LinesStatus.Success;
            numberNewLines = 0;
            actualAnalysisLength = 0;
            SpectrogramLine line;
            FloatArray spectrum;
            // A frame longer than the analysis is cut to the analysis length, so a record always
            // gives at least one frame when AnalysisLength is positive.
            int actualFrameLength = Math.Min(AnalysisLength, FrameLength);
            int numberFrames = 0;
            if (actualFrameLength != 0)
            {
                // Integer division drops any tail shorter than a frame; for example, an analysis
                // of 1000 with frames of 300 gives 3 frames and leaves 100 samples unused.
                numberFrames = AnalysisLength/actualFrameLength;
            }
            // Limit number of lines we pile up to spectrogram lines capacity, this will ensure we never overdrive the cache
            // Only inject as many lines as fit in one record.
            numberFrames = Math.Min(numberFrames, m_lines.Capacity);
            double resBW = -1.0;
            int errCode = -1;
            string description = string.Empty;
            int? firstOfRecordStartSample = null;
            int lastOfRecordLastSample = 0;
            for (int i = 0; i < numberFrames; i++)
            {
                int actualLineFrameLength;
                int rangeOffset = AnalysisStart + i * actualFrameLength;
                retVal = ComputeLine(record, 0, true, rangeOffset, actualFrameLength, SamplingFrequency, cisprPieceIndex, numCisprPieces, out line, out spectrum, out errCode, out description, out actualLineFrameLength);
                if (retVal == LinesStatus.Success || retVal == LinesStatus.Aborted)
                {
                    if (line != null)
                    {
                        // Only the first frame of a record is flagged, so the record boundary can
                        // be found later.
                        line.FirstInRecord = (i == 0);
                        AddLine(line, spectrum);
                        // Misnomer - indicates line has been added to subject, view knows the timestamp which has been computed here
                        AddLineComplete(m_lines.Enqueue(CombinedLine));
                        resBW = line.ResolutionBandwidth;
                        if (!firstOfRecordStartSample.HasValue)
                        {
                            firstOfRecordStartSample = rangeOffset;
                        }
                        // The sample range runs from the first frame's start to the last frame's
                        // end, and is used below for actualAnalysisLength.
                        lastOfRecordLastSample = rangeOffset + actualLineFrameLength - 1;
                    }
                    else
                    {
                        // If a frame gives no line or fails, the i frames already queued for this
                        // record are removed so that a record is never partly stored.
                        m_lines.Dequeue(i);
                        break;
                    }
                }
                else // error
                {
                    m_lines.Dequeue(i);
                    break;
                }
            }
            if (retVal == LinesStatus.Success || retVal == LinesStatus.Aborted)
            {
                // No need to call track changes here because this object doesn't store lines in the
                // usual way.  m_lines this object doesn't require notifications because everything is
                // counted on the fly instead of being cached.
                long latestLine, earliestLine;
                int linesCombined;
                bool lastOfCurrentRecord;
                // When frames are combined within a record, every record yields linesCombined
                // display lines; at full zoom-out, one line is reported only when the record
                // completes a display line.
                if (GetZoomedOutLineInfoSingleAcq(0, out latestLine, out earliestLine, out lastOfCurrentRecord, out linesCombined))
                {
                    numberNewLines = linesCombined;
                }
                else if (lastOfCurrentRecord)
                {
                    numberNewLines = 1;
                }
            }
            if (firstOfRecordStartSample.HasValue)
            {
                // For example, 3 frames of 300 starting at sample 0 give 899 - 0 + 1 = 900
                // samples.
                actualAnalysisLength = lastOfRecordLastSample - firstOfRecordStartSample.Value + 1;
            }
            ReportStatusConditions(retVal, errCode, description, resBW);
            return retVal;
        }

        private LinesStatus NewRecordMultiAcq(IIQData record, int segmentIndex, bool segmentValid, int cisprPieceIndex, int numCisprPieces, out int numberNewLines, out int actualAnalysisLength)
        {
            numberNewLines = 0;
            actualAnalysisLength = 0;
            SpectrogramLine line;
            FloatArray spectrum;
            int errCode, actualLen;
            string description;
            LinesStatus retVal = ComputeLine(record, segmentIndex, segmentValid, AnalysisStart, AnalysisLength, SamplingFrequency, cisprPieceIndex, numCisprPieces, out line, out spectrum, out errCode, out description, out actualLen);
            if (retVal == LinesStatus.Success || retVal == LinesStatus.Aborted)
            {
                if (line != null)
                {
                    AddLine(line, spectrum);
                    actualAnalysisLength = actualLen;
                    // The line is always merged into the working line, but it is enqueued only
                    // when TimeToAddLine says the interval has passed.
                    if (TimeToAddLine(out numberNewLines))
                    {
                        SpectrogramLine enqLine = m_lines.Enqueue(CombinedLine);
                        AddLineComplete(enqLine);
                    }
                }
            }
            ReportStatusConditions(retVal, errCode, description, -1.0);
            return retVal;
        }
        
        // Returns false if the collection contains no lines
        private bool GetLineTimestamp(int lineIndex, TimeStamp ts, out bool containsTs, out TimeStamp tsOut)
        {
            bool retVal = false;
            containsTs = false;
            // Timestamp is determined by index. 0 is last element in circular queue which is at count-1
            int index = (m_lines.Count - lineIndex - 1);
            if (index >= 0 && index < m_lines.Count)
            {
                SpectrogramLine line = m_lines[index];
                // The midpoint is returned so the search can compare against one point per line,
                // while ContainsTime checks the whole span.
                tsOut = line.MidLineTimestamp;  // Returns the center time of the line
                containsTs = line.ContainsTime(ts);
                retVal = true;
            }
            else
            {
                tsOut = new TimeStamp(0);
            }
            return retVal;
        }

        // Combines the cached lines that make up a zoomed out line.
        private LinesStatus GetZoomedLine(long lineNumber, out SpectrogramLine line)
        {
            LinesStatus retVal = LinesStatus.Success;
            line = null;
            long latestLine;
            long earliestLine;
            bool lastOfCurrent;
            // earliestLine is the larger queue index, so the loop walks from older to newer cached
            // lines.
            GetZoomedOutLineInfo(lineNumber, out latestLine, out earliestLine, out lastOfCurrent);

            bool linesCombined = false;
            DetectorType detector = Detector;
            for (long i = earliestLine; i >= latestLine; i--)
            {
                // Negative indices mean the zoom window reaches past the newest line, and nothing
                // newer exists.
                if (i < 0)
                {
                    break;
                }
                // Indices past Count fall outside what the queue holds and are skipped, which
                // leaves a partial window at the old end.
                if (i < m_lines.Count)
                {
                    SpectrogramLine cacheLine = m_lines[(int)i];
                    if (cacheLine != null)
                    {
                        if (!linesCombined)
                        {
                            // All zoomed lines are built in one shared buffer, so a returned line
                            // is overwritten by the next GetLine call.
                            m_getZoomedLine.CopyFrom(cacheLine);
                            linesCombined = true;
                        }
                        else
                        {
                            switch (detector)
                            {
                                case DetectorType.MaxHold:
                                    m_getZoomedLine.MaxHoldCombine(cacheLine);
                                    break;
                                case DetectorType.MinHold:
                                    m_getZoomedLine.MinHoldCombine(cacheLine);
                                    break;
                                case DetectorType.VideoAverage:
                                    // The weight is the number of lines already combined; for
                                    // example, at i = earliest - 2 the buffer holds 2 lines before
                                    // this one is averaged in.
                                    m_getZoomedLine.AverageCombine(cacheLine, (int)(earliestLine - i));
                                    break;
                            }
                            line.TimeLength = (double)TimeStamp.Difference(cacheLine.Timestamp, line.Timestamp) + cacheLine.TimeLength;
                        }
                        line = m_getZoomedLine;
                    }
                }
            }
            return retVal;
        }

        private bool TimeToAddLine(out int numberNewLines)
        {
            bool retVal = false;
            numberNewLines = 0;
            if (m_addLineMethod != LineCompressionMethod.None)
            {
                DateTime now = DateTime.Now;
                TimeSpan diff = now.Subtract(m_timeLastLineAdded);
                // A zero interval adds a line on every record, and otherwise a line is added only
                // once more than that many minutes have passed.
                if (m_timeBetweenLines == 0 || diff.TotalMinutes > m_timeBetweenLines)
                {
                    retVal = true;
                    m_timeLastLineAdded = now;
                    numberNewLines = 1;
                }
            }
            else
            {
                retVal = true;
                numberNewLines = 1;
                if (ZoomFactorMode == ZoomMode.Out)
                {
                    // Consider case when zoomed out.  All lines are combined together, we only have 1 line if we haven't
                    // gathered all lines in the zoom out.
                    long last, first;
                    bool lastOfCurrentRecord;
                    GetZoomedOutLineInfo(0, out last, out first, out lastOfCurrentRecord);
                    // While zoomed out, a new display line is reported only once the newest zoom
                    // window is full.
                    if (!lastOfCurrentRecord)
                    {
                        numberNewLines = 0;
                    }
                }
            }
            return retVal;
        }

        private void GetZoomedOutLineInfo(long lineNumber, out long latestLine, out long earliestLine, out bool lastOfCurrent)
        {
            if (SingleAcq)
            {
                int numRecordsCombined;
                GetZoomedOutLineInfoSingleAcq(lineNumber, out latestLine, out earliestLine, out lastOfCurrent, out numRecordsCombined);
            }
            else
            {
                GetZoomedOutLineInfoMultiAcq(lineNumber, out latestLine, out earliestLine, out lastOfCurrent);
            }
        }

        private bool GetZoomedOutLineInfoSingleAcq(long lineNumber, out long latestLine, out long earliestLine, out bool lastOfCurrent, out int n)
        {
            bool retVal;
            int zoomMultiple;
            int framesPerRecord = FramesPerRecord;
            if (GetSingleAcqZoomMultiple(framesPerRecord, out zoomMultiple))
            {
                retVal = true;
                // Whenever frames are combined inside a record, each record ends on a display-line
                // boundary.
                lastOfCurrent = true;  // When combining frames we always add a line after each record
                // This is the number of "lines" the calling app will see per record for the current amount of zoom.
                int numRecordsPerDisplayLine = 0;
                if (zoomMultiple != 0)
                {
                    numRecordsPerDisplayLine = framesPerRecord / zoomMultiple;
                }
                // If we are combining frames on the y dimension there is no guarantee that a line will end up
                // on an even boundary with respect to the records.  This causes a remainder
                // which is less than the number of frames per line after we've computed numRecordsPerDisplayLine.
                int numAdditionalFramesPerRecord = framesPerRecord - numRecordsPerDisplayLine * zoomMultiple;
                n = numRecordsPerDisplayLine;
                long recordNumber = 0;
                if (numRecordsPerDisplayLine != 0)
                {
                    // Display lines are numbered newest first, so this gives the record counted
                    // back from the newest.
                    recordNumber = lineNumber / numRecordsPerDisplayLine;
                }
                // Display lines are numbered from the latest while frames within a record are ordered from the
                // earliest, so the position of the line within its record is reversed.  The first
                // numAdditionalFramesPerRecord lines of a record each take one extra frame.
                int frameReversedListPosition = numRecordsPerDisplayLine - (int)(lineNumber - recordNumber * numRecordsPerDisplayLine) - 1;
                int framesPerLine = zoomMultiple;
                if (frameReversedListPosition < numAdditionalFramesPerRecord)
                {
                    // A line that takes a spare frame spans zoomMultiple + 1 frames, so latestLine
                    // is earliestLine minus zoomMultiple.
                    earliestLine = (recordNumber + 1) * framesPerRecord - frameReversedListPosition * (framesPerLine + 1) - 1;
                    latestLine = earliestLine - zoomMultiple;
                }
                else
                {
                    // Lines past the spare ones span exactly zoomMultiple frames, shifted back by
                    // all the spare frames taken before them.
                    earliestLine = (recordNumber + 1) * framesPerRecord - frameReversedListPosition * framesPerLine - 1 - numAdditionalFramesPerRecord;
                    latestLine = earliestLine - zoomMultiple + 1;
                }
            }
            else
            {
                retVal = false;
                int numExcessFrames = zoomMultiple;
                n = numExcessFrames;
                // Find record info
                GetEarliestLatestLine(framesPerRecord, numExcessFrames, lineNumber, out latestLine, out earliestLine, out lastOfCurrent);
            }
            return retVal;
        }

        // The maximum zoom multiple is what would cause 1 line per record.  This is the default
        private int MaxSingleAcqZoomMultiple(int framesPerRecord)
        {
            return framesPerRecord;
        }

        private bool GetZoomedOutLineInfoMultiAcq(long lineNumber, out long latestLine, out long earliestLine, out bool lastOfCurrent)
        {
            // back up a zoom to get the earliest/latest lines to zoom out on.
            GetEarliestLatestLine(1, GetZoomMultiple(ZoomFactor - 1), lineNumber, out latestLine, out earliestLine, out lastOfCurrent);
            return true;
        }

        private void GetEarliestLatestLine(int framesPerRecord, int recordsPerLine, long lineNumber, out long latestLine, out long earliestLine, out bool lastOfCurrent)
        {
            latestLine = -1;
            earliestLine = -1;
            lastOfCurrent = true;
            if (m_records == null)
            {
                return;
            }

            // top is the highest frame index received so far, counted from the first record, for
            // example 3 frames per record after records 0 to 4 gives 14.
            long top = framesPerRecord * (m_records.LastRecordSet + 1) - 1; // Specifies the topmost zoomed out line with the number at this time
            long span = recordsPerLine * framesPerRecord; // The amount of lines we attempt to zoom out

            long growWindow = 0;
            if (span != 0)
            {
                // For example, with top 14 and a span of 4, growWindow is 2, so the newest window
                // holds only 3 of its 4 frames.
                growWindow = (top) % span; // Determines how many lines we can't zoom out on to get a full "window".
            }
            long fullWindowTop = top - growWindow; // Since we can't get a full window, we shorten the top to the closest full window
            // The window is complete only when the remainder is span - 1, meaning the newest
            // window holds all span frames.
            lastOfCurrent = growWindow == span - 1;  // The last zoomed out window is fully complete when the first line has been received.

            long bottom = fullWindowTop - lineNumber * span; // Based on the topmost line and linenumber, we can determine the bottom
            // Subtracting from top turns the oldest-first frame count back into a newest-first
            // queue index.
            earliestLine = top - bottom; // Determine "earliest" line for zooming out by calculating the difference between top and bottom
            latestLine = earliestLine - (span - 1); // The latest line is the earliest + the distance we skip.
        }

        // True when we don't combine frames from RSA300 to make lines
        private bool SingleAcq
        {
            // Any combining method other than None forces a line per record, so frame-level lines
            // exist only without combining and outside MultiAcq.
            get { return m_addLineMethod == LineCompressionMethod.None && !MultiAcq; }
        }

        // Only returns true if the zoom factor is low enough that all frames are
        // shown individually
        private bool GetSingleAcqZoomMultiple(int framesPerRecord, out int zoomMultiple)
        {
            int maxInternalZoom = MaxSingleAcqZoomMultiple(framesPerRecord);
            // Zoom factor 0 is no zoom, so the multiple comes from the previous zoom factor.
            zoomMultiple = GetZoomMultiple(ZoomFactor - 1);
            if (zoomMultiple <= maxInternalZoom)
            {
                return true;
            }
            else
            {
                // Special case for max external zoom out such that only 1 display line per record is shown.
                int numRecordsPerDisplayBuffer = GetZoomFactor(maxInternalZoom);
                // The zoom steps used inside a record are taken away, so the rest of the zoom
                // groups whole records.
                zoomMultiple = GetZoomMultiple(ZoomFactor - numRecordsPerDisplayBuffer - 1);
                // We still aren't using the zoom multiple of bins combined per line because we are showing
                // 1 line per record and choosing a single bin representative of frames/lines to show
                // for the entire record.
                return false;
            }
        }

        // The frameIndex parameter is 0 for the latest line (entirely within the latest complete frame)
        // maximum value is the number of lines
        private long GetLineNumber(int frameIndex)
        {
            if (SingleAcq)
            {
                return GetSingleAcqLineNumber(frameIndex);
            }
            else
            {
                return GetMultipleAcqLineNumber(frameIndex);
            }
        }

        private long GetSingleAcqLineNumber(int frameIndex)
        {
            long retVal;
            int zoomMultiple;
            int framesPerRecord = FramesPerRecord;
            if (GetSingleAcqZoomMultiple(framesPerRecord, out zoomMultiple))
            {
                // Only show a line for spectrogram lines which contain at least 1 complete record.  This number
                // will be less than the number of records because of frames being combined.
                int numRecordsPerDisplayLine = 0;
                if (zoomMultiple != 0)
                {
                    numRecordsPerDisplayLine = (framesPerRecord / zoomMultiple);
                }
                // Some frames will be unused in a record
                int unusedFramesPerRecord = framesPerRecord - (numRecordsPerDisplayLine * zoomMultiple);
                int recordIndex = 0;
                if (framesPerRecord != 0)
                {
                    recordIndex = frameIndex / framesPerRecord;
                }
                // Change the order because display lines are numbered oldest to newest
                int orderedFrameIndex = framesPerRecord - 1 - (frameIndex - framesPerRecord * recordIndex);
                int numRecordsCombinedPerLine = zoomMultiple;
                // This assumes frames are combined from oldest to latest in time.
                // i.e. if numRecordsCombinedPerLine is 2, 2 lines equates to <frame10,frames0->7><frames11,frames8->9,frame0,1>
                // So in this case partOfRecord is 0 (ordered old->new) for all frames in frames0->9, 1 for the rest.
                // This is for the case when frame0 is oldest relative to the rest on that record (i.e. frame0 was the first frame captured)
                int partOfRecordIndex = 0;
                // The first unused * (multiple + 1) frames belong to the lines that take one extra
                // frame each.
                if (orderedFrameIndex < unusedFramesPerRecord * (numRecordsCombinedPerLine + 1))
                {
                    if (numRecordsCombinedPerLine != -1)
                    {
                        partOfRecordIndex = orderedFrameIndex/(numRecordsCombinedPerLine + 1);
                    }
                }
                else
                {
                    if (numRecordsCombinedPerLine != 0)
                    {
                        partOfRecordIndex = unusedFramesPerRecord + (orderedFrameIndex - unusedFramesPerRecord*(numRecordsCombinedPerLine + 1))/numRecordsCombinedPerLine;
                    }
                }
                // Within each record, line positions are converted back to newest-first display
                // line numbers.
                retVal = recordIndex*numRecordsPerDisplayLine + (numRecordsPerDisplayLine - 1 - partOfRecordIndex);
            }
            else
            {
                return GetLineNumberFromFrameIndex(framesPerRecord, zoomMultiple, frameIndex);
            }
            return retVal;
        }

        private long GetMultipleAcqLineNumber(int frameIndex)
        {
            return GetLineNumberFromFrameIndex(1, GetZoomMultiple(ZoomFactor - 1), frameIndex);
        }

        // Used when zoom is greater than zero, zoom multiple reports the number of frames per line when zoom is 0.
        private long GetLineNumberFromFrameIndex(int framesPerRecord, int zoomMultiple, int frameIndex)
        {
            // The frame index is mirrored to an oldest-first index before it is divided into
            // windows.
            int realLineIndex = m_lines.Count - frameIndex - 1;
            // Depending on zoom factor we combine together multiple frames (with SingleAcq flag) or multiple
            // records to have multiple records on top of each other.  The lines we conceptually send this object
            // has one line per frame or one line per record.  When we combine here we scale our index down
            // to match the lines we really send.
            int combineX = framesPerRecord*zoomMultiple;
            long outputLineIndex = 0;
            if (combineX != 0)
            {
                outputLineIndex = realLineIndex/combineX;
            }
            // The window index counts from the oldest, so it is mirrored against Count to give a
            // newest-first line number.
            long retVal = Count - outputLineIndex - 1;
            return retVal;
        }

        // Returns how many display lines per cached spectrogram line.
        // In SingleAcq this is the number of display lines per frame.
        // In !SingleAcq this is the number of records per line, typically less than 1.
        private double SingleAcqLinesPerFrame
        {
            get
            {
                double retVal = 1;
                // Break into zoomed out and not zoomed out cases
                int linesCombined;
                long latestLine, earliestLine;
                bool lastOfRecord;
                int framesPerRecord = FramesPerRecord;
                if (GetZoomedOutLineInfoSingleAcq(0, out latestLine, out earliestLine, out lastOfRecord, out linesCombined))
                {
                    // Inverse of the logic in GetLineNumber
                    if (framesPerRecord != 0)
                    {
                        // For example, 10 frames per record with 2 display lines per record gives
                        // 0.2 display lines per frame.
                        retVal = (double)linesCombined / framesPerRecord;
                    }
                }
                else if (framesPerRecord != 0 && linesCombined != 0)
                {
                    // When records are grouped, for example 4 records of 10 frames each form one
                    // line, which gives 1/40.
                    retVal = 1.0/(linesCombined * framesPerRecord);
                }
                return retVal;
            }
        }

        // Returns the number of display lines per cached spectrogram line.  Add lines could be combined together
        private double ExternalLinesPerCachedLine
        {
            get
            {
                // Normally we combine multiple records (or records when in MultiAcq) to create each line.
                // If SingleAcq we only combine frames (for each record) so the lines differ.
                if (SingleAcq)
                {
                    return SingleAcqLinesPerFrame;
                }
                else
                {
                    // exactly 1 when there isn't zoom, otherwise less than 1.
                    int numCached = GetZoomMultiple(ZoomFactor - 1);
                    if (numCached != 0)
                    {
                        // For example, a zoom multiple of 4 means four cached lines form one
                        // display line, which gives 0.25.
                        return 1.0 / numCached;
                    }
                    else
                    {
                        return 1;
                    }
                }

            }
        }
    }
}
