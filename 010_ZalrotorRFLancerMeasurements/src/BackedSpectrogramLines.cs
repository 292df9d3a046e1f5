using System;
using System.Collections.Generic;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Spectrogram uses this class to get information about the follow data structures:
    /// 
    /// Records -     Data from an acquisition period. A record corresponds to a period of time (e.g. 4 ms)
    ///               that contains a fixed amount of data samples (e.g. 10,000). The acquisition thread
    ///               pushes new records into the DataRecords
    ///               Records are identified by a RecordSetID. The IRecordSet interface is used
    ///               to access the Records data.
    ///               
    /// Lines -       The fixed zoom out spectrogram line, is composed of many Records.  On time window
    ///               changes the current Records data is processed to create a the new Lines data.
    /// </summary>
    public class BackedSpectrogramLines : SpectrogramLineCollection
    {
        /// <summary>
        /// Used as the search callback by FindContainingTimestamp. It is created once in Initialize
        /// so each search does not allocate a new delegate.
        /// </summary>
        private GetTimestamp m_getRecordSetTimestampDelegate;
        private IRecordSet m_recordSet;
        /// <summary>
        /// Returned by every timestamp query that cannot resolve a record, so callers get this
        /// sentinel instead of null.
        /// </summary>
        TimeStamp m_invalidTimestamp = new TimeStamp(0);
        /// <summary>
        /// Record-set IDs in the order they were added. Index 0 is the oldest. Pruning only ever
        /// inspects the front, so IDs must arrive in ascending order for stale entries to be
        /// removed.
        /// </summary>
        List<int> m_availableRecordSets = new List<int>();
        
        public BackedSpectrogramLines()
            : base()
        {
            Initialize();
        }

        /// <summary>
        /// Count of zoomed in lines that are available from the recorded data.
        /// </summary>
        public override long Count
        {
            get
            {
                // Both factors are widened to long before multiplying so that many records times
                // thousands of lines per record cannot overflow int.
                return (long)m_availableRecordSets.Count * (long)NumberLinesPerRecord;
            }
        }

        /// <summary>
        /// Maximum count of lines that this can hold given the buffer size (max total samples).
        /// </summary>
        public override long MaxCount
        {
            get
            {
                return (long)MaxNumberFrames * NumberLinesPerRecord;
            }
        }

        /// <summary>
        /// Maximum allowed number of times that we can zoom-in. Overlap FrameLength of 100 24400 126488 10
        ///               Overlap FrameLength of 50 24400 131160 10
        ///               Overlap FrameLength of 5 24400 139184 100
        ///               No Overlap FrameLength of 100 24400  14640 1
        ///               No Overlap FrameLength of 50 24400  23440 1
        ///               No Overlap FrameLength of 5 24400 131160 10 Ex mathcad calcs
        ///            Overlap AL 24400 FL 100 BF 131160 Zoom 10   - BF/((((AL-FL)/(FL/Zoom))+1)*FL) Underlimit
        ///            Overlap AL 24400 FL 50 BF 131160 Zoom 10    - BF/((((AL-FL)/(FL/Zoom))+1)*FL) Overlimit
        ///            Overlap AL 24400 FL 5 BF 131160 Zoom 100    - Looks Underlimit BF/((((AL-FL)/(FL/Zoom))+1)*FL)
        ///            No Overlap AL 24400 FL 100 BF 14640 Zoom 1  - BF/((((AL-FL)/(FL))+1)*FL) Underlimit
        ///            No Overlap AL 24400 FL 50 BF 23440 Zoom 1   - BF/((((AL-FL)/(FL))+1)*FL) Underlimit
        ///            No Overlap AL 24400 FL 5 BF 131160 Zoom 10  - Looks Underlimit BF/((((AL-FL)/(FL))+1)*FL)
        /// </summary>
        public override int MaxZoomIn
        {
            get
            {
                int maxZoom;
                // With overlap, a frame can slide inside the analysis window, so zoom is limited
                // by how many frames fit. Without overlap, no zoom-in beyond 1 is offered.
                if (OverlapEnable == true)
                {
                    if ((AnalysisLength < 0) || (FrameLength < 0))
                    {
                        // A negative length is treated as unknown, and zoom is then left
                        // unlimited.
                        maxZoom = int.MaxValue;
                    }
                    else
                    {
                        // Integer arithmetic. For example, FrameLength 100 needs AnalysisLength
                        // above 150 before more than one zoom step is allowed.
                        if ((AnalysisLength) > ((3 * FrameLength) / 2))
                        {
                            maxZoom = GetZoomFactor(FrameLength) + 1;
                        }
                        else
                        {
                            maxZoom = 1;
                        }
                    }
                }
                else
                {
                    maxZoom = 1;
                }

                return maxZoom;
            }
        }

        /// <summary>
        /// This class can only zoom in.
        /// </summary>
        public override int MaxZoomOut
        {
            get
            {
                return 1;
            }
        }

        public override double OverlapAmount
        {
            get
            {
                double overlapAmount = 0.0;
                int numLines;
                int offsetStep;
                int length;

                GetLinesStatusInfo(AnalysisLength, FrameLength, out numLines, out offsetStep, out length);

                // A single line has no neighbour to overlap. The length check guards the division.
                if ((numLines > 1) && (length != 0))
                {
                    // Percentage of each frame shared with the next one. For example, length 100
                    // and step 10 give 100 * 90 / 100 = 90%.
                    overlapAmount = 100 * ((double)(length - offsetStep) / (double)length);
                }

                return overlapAmount;
            }
        }

        public override int NumberLinesPerRecord
        {
            get
            {
                int numLines = 0;
                
                // Outside zoom-in mode this collection produces no lines, so Count and MaxCount
                // become 0.
                if (ZoomFactorMode == ZoomMode.In)
                {
                    int offsetStep;
                    int length;

                    GetLinesStatusInfo(AnalysisLength, FrameLength, out numLines, out offsetStep, out length);
                }

                return numLines;
            }
        }

        /// <summary>
        /// Called by SpectrogramFixed when a new record is passed to it. The new record is placed
        /// into this classes DataRecords object as well. 
        /// 
        /// The zoomed in lines are generated for each new record.
        /// </summary>
        public override LinesStatus NewRecord(IIQData record, int segmentIndex, bool segmentValid, int cisprPieceIndex, int numCisprPieces, out int numberNewLines, out int actualAnalysisLength)
        {
            LinesStatus linesStatus = LinesStatus.Failure;
            numberNewLines = 0;
            actualAnalysisLength = 0;

            //m_records is limited to the maximum number of records that NextDataAcquisition can hold.
            //Use a smaller buffer to schedule the order that the records should be processed.

            //Add the record id to the processing schedule
            m_availableRecordSets.Add(((IRecord)record).RecordSetID);

            //Then remove recordsets that are no longer available.
            while ((m_availableRecordSets.Count > 0) && ((m_availableRecordSets[0] < m_records.FirstRecordSet) || (m_availableRecordSets[0] > m_records.LastRecordSet)))
            {
                m_availableRecordSets.RemoveAt(0);
            }

            if (ZoomFactorMode == ZoomMode.In)
            {
                int length;
                int offsetStep;
                int numLines;
                int zoomIndex;
                int analysisStart;
                int analysisLength;
                int latestAnalysisStart;
                int latestAnalysisLength;
                bool lastInRecord;
                bool firstInRecord;

                //GetZoomedInLineInfo does not reference the processed records.
                GetLinesStatusInfo(AnalysisLength, FrameLength, out numLines, out offsetStep, out length);
                numberNewLines = numLines;

                // Line numbers count backward from the newest line (0). This call finds the start
                // of the earliest line that fits in one record's worth of lines. The next call
                // finds where line 0 starts and ends.
                GetZoomedInLineInfo((long)(numberNewLines - 1), out zoomIndex, out analysisStart, out analysisLength, out firstInRecord, out lastInRecord);
                GetZoomedInLineInfo(0, out zoomIndex, out latestAnalysisStart, out latestAnalysisLength, out firstInRecord, out lastInRecord);
                // Inclusive span in samples. For example, with a first start of 0, a latest start
                // of 24300 and a length of 100, the result is 24399.
                actualAnalysisLength = (latestAnalysisStart + latestAnalysisLength - 1) - analysisStart;

                linesStatus = LinesStatus.Success;
            }

            return linesStatus;
        }

        public override SpectrogramLine GetIncompleteLatestLine()
        {
            //Not supported in this implementation.
            return null;
        }

        public override LinesStatus SetLineRange(LineRange lineRange, AbortPrepare abortDelegate)
        {
            // Overlap and zoom range are refreshed from the current settings before the range is
            // stored, so later GetLine calls use matching line geometry.
            SetOverlapAmount();
            SetZoomFactorRange();

            m_lineRange = lineRange;
            return LinesStatus.Success;
        }

        /// <summary>
        /// Creates the zoomed in line that corresponds to the provided lineNumber. 
        /// </summary>
        public override LinesStatus GetLine(long lineNumber, out SpectrogramLine line)
        {
            //for lineNumber , the number of lines available = m_availableRecordSets * NumberLinesPerRecord.

            line = null;
            LinesStatus linesStatus = LinesStatus.Success;

            // A negative line number yields a null line with Success, and AddLineComplete is not
            // called.
            if (lineNumber < 0)
            {
                return linesStatus;
            }

            if (ZoomFactorMode == ZoomMode.In)
            {
                IRecord record = null;
                int errorCode;
                double rbw = 0;
                string errorMessage;
                int analysisStart;
                int actualAnalysisLength;
                bool lastLineFromRecordSet;

                //Creates the current working line based on the provided information.
                //In the creation the working line can be aborted.
                linesStatus = CreateZoomInLine(lineNumber, ref record, out line, out errorCode, out errorMessage, out rbw, out analysisStart, out actualAnalysisLength, out lastLineFromRecordSet);

                ReportStatusConditions(linesStatus, errorCode, errorMessage, rbw);
            }

            // Runs after every non-negative request, including when no line was created or
            // creation failed.
            AddLineComplete(null);
            return linesStatus;
        }

        /// <summary>
        /// Returns the number of the line that contains the given timestamp.
        /// </summary>
        public override long GetLineNumber(TimeStamp timestamp)
        {
            //m_records is limited to the maximum number of records that NextDataAcquisition can hold.
            //The m_availableRecordSets should be more limited.
            int recordSetCount = m_availableRecordSets.Count;
            // The binary search starts at the middle of the available record sets, with a first
            // step of a quarter of the count. For example, 9 sets start at index 4 with step 2.
            return FindLineContainingTimestamp(RSAMath.RoundInt((recordSetCount - 1) / 2.0), timestamp, RSAMath.RoundInt(recordSetCount / 4.0));
        }

        public override void Clear()
        {
            m_workingLine = null;
            m_unusedLines.Clear();

            // The zoom range is reset while the record list still reflects the old state. The
            // schedule is then emptied, so Count becomes 0.
            SetZoomFactorRange();
            m_availableRecordSets.Clear();
        }

        public override TimeStamp LatestTimestamp
        {
            get
            {
                TimeStamp timestamp = m_invalidTimestamp;
                if (m_availableRecordSets.Count == 0)
                {
                    return timestamp;
                }
                int lastRecordSetNum = m_availableRecordSets[m_availableRecordSets.Count - 1];
                IRecordSet recordSet = m_records.GetRecordSet(lastRecordSetNum);
                if (recordSet != null)
                {
                    IRecord record = recordSet.GetRecord(0);
                    if (record != null)
                    {
                        // The end of the analysed window within the newest record is its start
                        // plus (AnalysisStart + AnalysisLength) / SamplingFrequency. For example,
                        // 0 + 24400 samples at 1e6 Hz gives 24.4 ms.
                        timestamp = new TimeStamp(record.Timestamp, (decimal)((AnalysisStart + AnalysisLength) / SamplingFrequency));
                    }
                }

                return timestamp;
            }
        }

        public override TimeStamp EarliestTimestamp
        {
            get
            {
                TimeStamp timestamp = m_invalidTimestamp;
                // When nothing is available, -1 is passed to the record store, which is expected
                // to return null. The invalid timestamp then results.
                int recordSetNum = -1;
                if (m_availableRecordSets.Count > 0)
                {
                    recordSetNum = m_availableRecordSets[0];
                }
                IRecordSet recordSet = null;
                if (m_records != null)
                {
                    recordSet = m_records.GetRecordSet(recordSetNum);
                }
                if (recordSet != null)
                {
                    var record = recordSet.GetRecord(0);
                    if (record != null)
                    {
                        // Only the analysis start offset is added here, because the earliest line
                        // begins where analysis begins in the oldest record.
                        timestamp = new TimeStamp(record.Timestamp, (decimal)(AnalysisStart / SamplingFrequency));
                    }
                }

                return timestamp;
            }
        }

        public override void Dispose()
        {
        }

        public override int GetAutoScaleZoomOut(int numberLines)
        {
            return 1;
        }

        private void Initialize()
        {
            m_getRecordSetTimestampDelegate = new GetTimestamp(GetRecordsetTimestamp);
            m_addLineCombiner = new MaxHoldLineCompression();
        }

        private long FindLineContainingTimestamp(int recordSetNum, TimeStamp ts, int recordSetStep)
        {
            //Binary search for the recordset which contains the given timestamp
            //recordSetNum is a relative index in m_availableRecordSets
            //Start at the middle of the range of available recordsets
            //m_records is limited to the maximum number of records that NextDataAcquisition can hold.
            //Use a smaller buffer to schedule the order that the records should be processed.

            if (m_records == null)
            {
                return -1;
            }

            if (m_availableRecordSets.Count == 0)
            {
                return -1;
            }

            // Zero lengths would make the line geometry meaningless, so no line is reported.
            if ((AnalysisLength == 0) || (FrameLength == 0))
            {
                return -1;
            }

            int recordSetID;
            int zoomIndex;
            int totalAvailableRecordSets = m_availableRecordSets.Count;
            
            zoomIndex = FindContainingTimestamp(recordSetNum, ts, recordSetStep, totalAvailableRecordSets - 1, m_getRecordSetTimestampDelegate);
            // The search result is an index into m_availableRecordSets, not a record-set ID, so it
            // is range-checked against that list.
            if (zoomIndex < 0 || zoomIndex >= m_availableRecordSets.Count)
            {
                return -1;
            }

            //History mode
            //offset of when the timestamp was requested minus timestamp probably will not match
            //we will be off 1-2 ms and we will be between line => line -1 = index+1

            //zoomIndex is the recordset that contains the requested timestamp
            recordSetID = m_availableRecordSets[zoomIndex];

            m_recordSet = m_records.GetRecordSet(recordSetID);
            if (m_recordSet == null)
            {
                return -1;
            }

            int recordIndex = 0;
            int offsetStep;
            int length;
            int totalLines;
            
            GetLinesStatusInfo(AnalysisLength, FrameLength, out totalLines, out offsetStep, out length);

            long totalAvailableLines = this.Count;
            int lineOffset = zoomIndex;

            if (ZoomFactorMode == ZoomMode.In)
            {
                IRecord record = m_recordSet.GetRecord(recordIndex);

                //Compute the time difference between the time period covered
                //by the record containing timestamp and timestamp.
                long index;
                try
                {
                    // Converts the time offset into the record into a sample index. If the
                    // difference cannot be converted, it saturates to int.MaxValue. That value is
                    // clipped below to the last line of the record.
                    index = (long)(TimeStamp.Difference(ts, record.Timestamp) * (decimal)SamplingFrequency);
                }
                catch
                {
                    index = int.MaxValue;
                }
                int numberActiveLines = 0;
                if (offsetStep != 0)
                {
                    // Lines are matched on frame centres, hence the half-frame subtraction. For
                    // example, with index 5050, AnalysisStart 0, FrameLength 100 and step 10,
                    // (5050 - 0 - 50) / 10 gives line 500.
                    numberActiveLines = (int)((index - AnalysisStart - FrameLength / 2) / offsetStep);
                }

                //Clip to the actual range (to avoid roundoff error)
                numberActiveLines = Math.Max(0, numberActiveLines);
                numberActiveLines = Math.Min(totalLines - 1, numberActiveLines);

                // Lines before this record set, counted from the oldest available record.
                long offsetNumberLines = (long)lineOffset * (long)totalLines;

                totalAvailableLines = offsetNumberLines + numberActiveLines;

            }

            // Converts the oldest-first position into the newest-first line number used by
            // GetLine.
            return (this.Count) - totalAvailableLines - 1;
        }

        /// <summary>
        /// This function takes a recordset index, which is an index into the list of available recordsets.
        /// </summary>
        private bool GetRecordsetTimestamp(int recordSetIndex, TimeStamp ts, out bool containsTs, out TimeStamp tsOut)
        {
            bool success = false;
            containsTs = false;
            tsOut = m_invalidTimestamp;

            if (m_records == null)
            {
                return success;
            }

            if (m_availableRecordSets.Count == 0)
            {
                return success;
            }

            if ((recordSetIndex >= 0) && (recordSetIndex < m_availableRecordSets.Count))
            {
                int recordSetNum = m_availableRecordSets[recordSetIndex];
                IRecordSet recordSet = m_records.GetRecordSet(recordSetNum);
                if (recordSet != null)
                {
                    IRecord record = recordSet.GetRecord(0);
                    if (record != null)
                    {
                        tsOut = record.Timestamp;
                        // The timestamp is inside the record when its Seconds value falls between
                        // the record start and the start plus the record length.
                        containsTs = (tsOut.Seconds <= ts.Seconds) && (tsOut.Seconds + RSAMath.SafeConvert(record.Length) >= ts.Seconds);
                        success = true;
                    }
                }
            }

            return success;
        }

        private void GetLinesStatusInfo(int analysisLength, int frameLength, out int numLines, out int offsetStep, out int length)
        {
            numLines = 0;
            // These defaults are returned unchanged outside zoom-in mode, with numLines 0.
            offsetStep = analysisLength;
            length = analysisLength;

            if (ZoomFactorMode == ZoomMode.In)
            {
                // ZoomFactor is one-based here, while GetZoomMultiple takes a zero-based index.
                int zoomMultipleDefault = GetZoomMultiple(ZoomFactor - 1);

                if (OverlapEnable == true)
                {
                    length = frameLength;
                    offsetStep = frameLength / zoomMultipleDefault;

                    if ((analysisLength >= frameLength) && (offsetStep != 0))
                    {
                        // Sliding frames. For example, AnalysisLength 24400, FrameLength 100 and a
                        // multiple of 10 give step 10 and (24300 / 10) + 1 = 2431 lines.
                        numLines = (analysisLength - frameLength) / offsetStep + 1;
                    }
                    else
                    {
                        numLines = 0;
                    }
                }
                else
                {
                    if ((zoomMultipleDefault != 0) && ((frameLength / zoomMultipleDefault) != 0))
                    {
                        // Without overlap, the analysis length is cut into back-to-back pieces.
                        // For example, FrameLength 100 with a multiple of 1 gives 24400 / 100 =
                        // 244 lines.
                        length = frameLength / zoomMultipleDefault;
                        offsetStep = length;
                        numLines = analysisLength / length;
                    }
                }

                numLines = Math.Max(0, numLines);
            }
        }

        private bool GetZoomedInLineInfo(long lineNumber, out int recordSetId,
            out int analysisStart, out int analysisLength, out bool firstInRecord, out bool lastInRecord)
        {
            recordSetId = -1;
            analysisStart = -1;
            analysisLength = -1;
            firstInRecord = false;
            lastInRecord = false;

            //Compute the corresponding record and record position.
            long position = (Count) - lineNumber - 1;
            if ((position < 0) || (position > Count - 1))
            {
                return false;
            }

            int linesPerRecord = 0;
            int offsetStep;
            int length;

            GetLinesStatusInfo(AnalysisLength, FrameLength, out linesPerRecord, out offsetStep, out length);

            long recordIndex = 0;
            
            if (linesPerRecord != 0)
            {
                recordIndex = (position) / linesPerRecord;
            }
            
            // Reached even when linesPerRecord is 0, because Count is then 0 and the check above
            // has already returned.
            lastInRecord = (position % linesPerRecord) == (linesPerRecord - 1);

            if ((recordIndex >= 0) && (recordIndex < m_availableRecordSets.Count))
            {
                recordSetId = m_availableRecordSets[(int)recordIndex];
            }

            int lineInRecord = (int)(position - recordIndex * linesPerRecord);
            firstInRecord = (lineInRecord == 0);

            analysisLength = length;
            // Each line is offset within its record by whole steps from the common analysis start.
            analysisStart = AnalysisStart + lineInRecord * offsetStep;

            return true;
        }

        private LinesStatus CreateZoomInLine(long lineNumber, ref IRecord record,
            out SpectrogramLine line, out int errorCode, out string errorMessage, out double rbw,
            out int analysisStart, out int actualAnalysisLength, out bool lastLineFromRecordSet)
        {
            LinesStatus linesStatus = LinesStatus.Success;
            
            line = null;
            errorCode = -1;
            errorMessage = string.Empty;
            rbw = 0;
            analysisStart = 0;
            actualAnalysisLength = 0;
            lastLineFromRecordSet = false;

            int recordSetId;
            int analysisLength;
            bool firstInRecord;

            if (linesStatus == LinesStatus.Success &&
                GetZoomedInLineInfo(lineNumber, out recordSetId, out analysisStart, out analysisLength, out firstInRecord, out lastLineFromRecordSet))
            {
                // The caller's record is reused when it already belongs to the needed record set,
                // which avoids another store lookup.
                if (record == null || record.RecordSetID != recordSetId)
                {
                    record = null;
                    int recordNumberIndex = 0;
                    IRecordSet recordSet = null;
                    if (m_records != null)
                    {
                        recordSet = m_records.GetRecordSet(recordSetId);
                    }
                    if (recordSet != null)
                    {
                        record = recordSet.GetRecord(recordNumberIndex);
                    }
                }
                
                if (record != null)
                {
                    SpectrogramLine averageLine;

                    int actualAnalysisLength1;
                    FloatArray kLineData;
                    linesStatus = ComputeLine(record as IIQData, 0, true, analysisStart, analysisLength, SamplingFrequency, 0, 1, out averageLine, out kLineData, out errorCode, out errorMessage, out actualAnalysisLength1);
                    
                    // An aborted computation that still produced a line is added as well, so
                    // partial work reaches the combined output.
                    if (linesStatus == LinesStatus.Success || linesStatus == LinesStatus.Aborted)
                    {
                        if (averageLine != null)
                        {
                            averageLine.FirstInRecord = firstInRecord;
                            AddLine(averageLine, kLineData);
                            // The caller receives the combined line produced by the max-hold
                            // combiner, not the single computed line.
                            line = CombinedLine;
                            rbw = averageLine.ResolutionBandwidth;
                            actualAnalysisLength = actualAnalysisLength1;
                        }
                    }
                }
            }

            return linesStatus;
        }

    }
}
