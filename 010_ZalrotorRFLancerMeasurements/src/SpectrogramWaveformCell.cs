using System;
using System.Collections;
using System.Xml;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>  
    /// Implementation of <see cref="ISpectrogramResult"/>  
    /// </summary>  
    public class SpectrogramWaveformCell : SavableTraceCell, ISpectrogramResultInternal, IMarkerTrace
    {
        /// <summary>
        /// Flags to specify the different changes to the spectrogram
        /// <para>Note: These flags are intentionally masks to allow for
        /// multiple changes at once. <see cref="Changed(ChangeReason)"/></para>
        /// </summary>
        [Flags]
        public enum changeReason
        {
            /// <summary>Indicates that no information about the result changed</summary>
            NoChange = 0x01,
            /// <summary>Indicates that the spectrogram values have chagned</summary>
            ValueChanged = 0x02,
            /// <summary>Indicates that the trigger line number has changed</summary>
            TriggerLineNumberChanged = 0x20,
            /// <summary>Indicates that the range of lines have changed</summary>
            RangeOfLinesChanged = 0x40,
            /// <summary>Indicates that new lines are avaiable</summary>
            NewLines = 0x80,
            /// <summary>Indicates that the selected line number has changed</summary>
            SelectedLineNumberChanged = 0x100,
            /// <summary>Indicates that the time of the selected line has changed</summary>
            SelectedLineNumberTimeChanged = 0x200,
            /// <summary>Indicates that the results should be requested</summary>
            RequestRangeOfLines = 0x400,
            /// <summary>Indicates that a marker trace value has been requested</summary>
            RequestMarkerLine = 0x1000,
            /// <summary>Indicates that the measurement has been queried to see if the trace is enabled.</summary>
            TraceEnabledChanged = 0x2000,
            /// <summary>Indicates that a FrequencySpectrumResult object has been recalled from somewhere</summary>
            Recalled = 0x4000,
            /// <summary>Indicates that the total trace time has changed</summary>
            ValidTimeRangeChanged = 0x8000,
        }

        /// <summary>
        /// This is the queue size used when no capacity is given.
        /// </summary>
        private const int minimumLineRange = 500;

        /// <summary>
        /// Creates the cell with a given queue capacity
        /// </summary>
        /// <param name="db">The instrument state database</param>
        /// <param name="name">The name of the cell</param>
        /// <param name="measId">The measurement id</param>
        /// <param name="trace">The trace parameters</param>
        /// <param name="capacity">The size of the queue</param>
        public SpectrogramWaveformCell(InstrumentStateDatabase db, string name, string measId, IProcessedTraceParameters trace, int capacity)
            : base(db, name, trace, null)
        {
            Initialize(measId, trace, capacity);
        }

        /// <summary>
        /// Creates the cell with the minimum queue capacity
        /// </summary>
        /// <param name="db">The instrument state database</param>
        /// <param name="name">The name of the cell</param>
        /// <param name="measId">The measurement id</param>
        /// <param name="trace">The trace parameters</param>
        public SpectrogramWaveformCell(InstrumentStateDatabase db, string name, string measId, IProcessedTraceParameters trace)
            : base(db, name, trace, null)
        {
            Initialize(measId, trace, minimumLineRange);
        }

        /// <summary>
        /// The shared formatter picks its metric prefix automatically and rounds to four
        /// significant digits. It is used for the bottom time and the valid-range text.
        /// </summary>
        static SpectrogramWaveformCell()
        {
            m_timeFormatter = new FormattedDecimalNumber();
            m_timeFormatter.UnitsPrefix = MetricPrefix.Auto;
            m_timeFormatter.RoundingMode = RoundMode.Significant;
            m_timeFormatter.NumberDigits = 4;
        }

        /// <summary>
        /// This event is fired when the range of lines should be requested
        /// </summary>
        public event EventHandler RequestRangeOfLines
        {
            add { addEvent(value, ChangeReason.RequestRangeOfLines); }
            remove { removeEvent(value, ChangeReason.RequestRangeOfLines); }
        }

        /// <summary>
        /// This event is fired when a marker line should be requested
        /// </summary>
        public event EventHandler RequestMarkerLine
        {
            add { addEvent(value, ChangeReason.RequestMarkerLine); }
            remove { removeEvent(value, ChangeReason.RequestMarkerLine); }
        }

        #region Event Handlers

        /// <summary>
        /// Event Firing override
        /// </summary>
        new public event EventHandler XUnitsChanged2;

        /// <summary>
        /// Event Firing override
        /// </summary>
        public event EventHandler TraceEnabledChanged;
        #endregion

        #region Public functions

        /// <summary>
        /// Sets the range of lines that should be requested
        /// </summary>
        /// <param name="range">The range of lines</param>
        /// <returns>The status of the set</returns>
        public SetVal SetRangeOfLines(LineRange range)
        {
            return SetRangeOfLines(range, false);
        }

        /// <summary>
        /// Sets the range of lines that should be requested
        /// </summary>
        /// <param name="range">The range of lines</param>
        /// <param name="force">True to request the range even if it did not change</param>
        /// <returns>The status of the set</returns>
        public SetVal SetRangeOfLines(LineRange range, bool force)
        {
            return SetRangeOfLinesInternal(range, force, false);
        }

        /// <summary>
        /// Gets the capacity of the line queue
        /// </summary>
        public int Capacity
        {
            get { return m_lines.Capacity; }
        }

        /// <summary>
        /// Sets the markers used by this result
        /// </summary>
        public IMarkers Markers
        {
            set
            {
                m_markers = value;
                if (m_markers != null)
                {
                    int count = m_markers.Markers.Length;
                    m_markerLines = new MarkerLine[count];
                    foreach (IMarkerParameter marker in m_markers.Markers)
                    {
                        IMeasurementMarkerParameter measurementMarker = marker.GetMeasurementMarker(m_measurementId);
                        // Marker lines are indexed by MarkerNumber, so the marker numbers must run
                        // from 0 to Count-1.
                        m_markerLines[marker.MarkerNumber] = new MarkerLine(measurementMarker, this);
                    }
                    // The handler subscribes to ActiveMarkerChanged through m_helper, which
                    // Dispose releases.
                    m_helper.Add((IDisposed2)value, "ActiveMarkerChanged", new EventHandler(OnActiveMarkerChanged), true);
                    m_helper.Initialize();
                }
            }
        }

        /// <summary>
        /// Gets or sets the frequency search helper
        /// </summary>
        public IFeatureSearch FrequencySearchHelper
        {
            get { return m_freqSearchHelper; }
            set { m_freqSearchHelper = value; }
        }

        /// <summary>
        /// Sets the selected line parameter
        /// </summary>
        public INumericParameter SelectedLineParameter
        {
            set { m_selectedLineParameter = value; }
        }

        /// <summary>
        /// Sets the selected line time parameter
        /// </summary>
        public IStringParameter SelectedLineTime
        {
            set { m_selectedLineTimeParameter = value; }
        }

        /// <summary>
        /// Sets the line offset parameter
        /// </summary>
        public INumericParameter LineOffsetParameter
        {
            set { m_lineOffsetParameter = value; }
        }

        /// <summary>
        /// Sets the analysis timing parameters
        /// </summary>
        public IAnalysisTimingParameters TimingParameters
        {
            set
            {
                m_timing = value;
                if (m_timing != null)
                {
                    // The three dependencies are set up in one transaction. A change to any of
                    // them makes Update run the selected-line recalculation.
                    using (ISDB.BeginImplicitTransaction())
                    {
                        MakeDependentOn(m_timing.SpectrumMode);
                        MakeDependentOn(m_timing.SpectrumOffset);
                        MakeDependentOn(m_timing.Offset);
                    }
                }
            }
        }

        #region ISpectrogramResultInternal Members

        /// <summary>
        /// The current range of lines that are being returned
        /// <para>If this value is invalid (less than 0), it is not requested</para>
        /// <para>This value will not change, only the owner is to change the value.</para>
        /// </summary>
        public LineRange RequestedValidRange
        {
            get
            {
                LineRange result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = m_requestedRange;
                }
                return result;
            }
        }

        /// <summary>
        /// List of marker lines
        /// </summary>
        public IMarkerLineInternal[] MarkerLines
        {
            get { return m_markerLines; }
        }
        /// <summary>
        /// Determines if the data has been frozen
        /// </summary>
        public bool Frozen
        {
            get { return m_trace.FreezeInView.Value; }
        }
        /// <summary>
        /// Changes the number of lines per record or the count of how many lines are in a record.
        /// </summary>
        /// <param name="numLinesPerRecord">The number of lines that should be in the record</param>
        public void SetNumberOfLinesPerRecord(int numLinesPerRecord)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_numLinesPerRecord = numLinesPerRecord;
            }
        }
        /// <summary>
        /// Resets the number of lines that are returned and clears the trace.
        /// </summary>
        /// <param name="silentClear">Determines if clearing the trace should change the trace - silently or not.</param>
        public void ResetNumberLines(bool silentClear)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_numLines = 0;
                // Clear is called inside the same transaction, so the reset line count and the
                // cleared lines are seen together.
                Clear(silentClear);
            }
        }

        /// <summary>  
        /// Sets the trigger line Number, this is the line that the data collection was triggered off of.
        /// </summary>  
        /// <param name="lineNumber">The trigger line number</param>  
        public void SetTriggerLineNumber(long lineNumber)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // In a read-only cell the trigger line is never changed and no notice is sent.
                if (!ReadOnly)
                {
                    if (m_triggerLine != lineNumber)
                    {
                        m_triggerLine = lineNumber;
                        Changed(ChangeReason.TriggerLineNumberChanged);
                    }
                }
            }
        }

        /// <summary>  
        /// Inserts a new line of data 
        /// </summary>  
        /// <param name="reference">The reference timestamp</param>  
        /// <param name="earliestTimeAvailable">This is the earliest time avaiable on the data recording board.</param>  
        /// <param name="latestTimeAvailable">This is the latest time available on the data recording board.</param>  
        /// <param name="timeSpan">The timespan of the acquisition</param>  
        /// <returns></returns>  
        public IDisposable BeginInsertLine(TimeStamp reference, TimeStamp earliestTimeAvailable, TimeStamp latestTimeAvailable, AcquisitionTimeSpan timeSpan)
        {
            IDisposable transaction = ISDB.BeginImplicitTransaction();

            if (!ReadOnly)
            {
                m_numberInsertedLines = 0;
                m_referenceTimestamp = reference;
                // The offset timestamp is fixed at the start of each insert batch.
                // InternalInsertLine looks for the line that contains it, and the -1 below means
                // no such line has been found yet.
                m_specanOffsetTimestamp = new TimeStamp(m_referenceTimestamp, GetSpecanOffset());
                m_specanOffsetLine = -1;
                m_earliestTime = earliestTimeAvailable;
                m_latestTime = latestTimeAvailable;
                SetAcquisitionTimeSpan(timeSpan);
                // The returned object runs LineInsertComplete and then closes the transaction when
                // disposed. When the cell is read-only, the bare transaction is returned instead,
                // so callers must dispose the result either way.
                return new InsertLineFinish(this, transaction);
            }
            else
            {
                return transaction;
            }
        }
       /// <summary>
        /// Inserts a line of data
        /// </summary>
        /// <param name="line">Line of data to add</param>
        public void InsertLine(SpectrogramLine line)
        {
            if (ReadOnly)
                return; // do not bother adding the line if it's read only.

            InternalInsertLine(line);
        }  
        /// <summary>  
        /// Sets the curren record set id.
        /// </summary>  
        /// <param name="id">The recordset id to use</param>  
        public void SetCurrentRecordSetId(int id)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_currentRecordsetId = id;
            }
        }
        /// <summary>  
        /// Sets the requested range of lines
        /// </summary>  
        /// <param name="referenceTimestamp">The reference time</param>  
        /// <param name="earliestTime">The earliest time</param>  
        /// <param name="latestTime">The latest time</param>  
        /// <param name="newRange">The range of trace lines</param>  
        /// <returns></returns>  
        public IDisposable BeginSetRequestedRange(TimeStamp referenceTimestamp, TimeStamp earliestTime, TimeStamp latestTime, LineRange newRange)
        {
            IDisposable transaction = ISDB.BeginImplicitTransaction();

            // A zero or negative range is ignored, and only the bare transaction is returned, so
            // the Finish step never runs.
            if (!ReadOnly && newRange.Range > 0)  // check for inserted lines:  if line range is 0, do not add lines
            {
                m_referenceTimestamp = referenceTimestamp;
                m_earliestTime = earliestTime;
                m_latestTime = latestTime;
                m_currentRange = newRange;
                // Requested ranges are always stored starting at queue position 0.
                // SetRequestedRangeComplete then sizes the queue to the range.
                m_lines.SetNewBeginning(0); // the range always starts at 0
                return new SetRequestedRangeFinish(this, transaction);
            }
            else
            {
                return transaction;
            }
        }
        /// <summary>  
        /// Sets the line in its place within the trace if the line is within the current range.
        /// </summary>  
        /// <param name="lineNumber">The line number for the line given</param>  
        /// <param name="newLine">The line of data that will be copied into the existing line</param>  
        /// <returns>Returns true if the line is changed (within range), otherwise returns false</returns>  
        public SetVal SetRequestedLineInRange(long lineNumber, SpectrogramLine newLine)
        {
            SetVal setStatus = SetVal.NoChange;
            if (ReadOnly)
                return setStatus;
            
            // Lines outside the current range are dropped without error and return NoChange.
            if (0 <= lineNumber && m_currentRange.InRange(lineNumber))
            {
                int index = GetLineIndex(lineNumber);
                SpectrogramLine oldLine = GetLineSafe(index);
                // A slot in the range may still be empty. A line is created for it so the incoming
                // data can be copied in, which leaves the caller's object unowned by the queue.
                if (oldLine == null)
                {
                    oldLine = new SpectrogramLine();
                    m_lines[index] = oldLine;
                }
                oldLine.CopyFrom(newLine, m_yUnits);
                setStatus = SetVal.SetWithoutChange;
            }
            return setStatus; // NOT within the line range, do not set anything!
        }

        /// <summary>  
        /// Begin the setting of the marker line
        /// </summary>  
        /// <returns></returns>  
        public IDisposable BeginSetMarkerLine()
        {
            IDisposable transaction = ISDB.BeginImplicitTransaction();
            if (!ReadOnly)
            {
                m_numMarkersLinesSet = 0;
                return new SetMarkerLineFinish(this, transaction);
            }
            return transaction;
        }
        /// <summary>  
        /// Sets a marker line given a line index.  
        /// </summary>  
        /// <param name="markerNumber">The marker number</param>  
        /// <param name="lineNumber">The line number</param>  
        /// <param name="line">The line data of the marker passed</param>  
        /// <returns></returns>  
        public SetVal SetMarkerLine(int markerNumber, long lineNumber, SpectrogramLine line)
        {
            SetVal setStatus = SetVal.NoChange;
            if (ReadOnly || m_markerLines == null)
                return setStatus;
            // Marker numbers outside the marker array are ignored. Only accepted lines add to
            // m_numMarkersLinesSet, which decides whether SetMarkerLineComplete raises the
            // value-changed event.
            if (0 <= markerNumber && markerNumber < m_markerLines.Length)
            {
                // The marker's current time value is stored with the line. GetMarkerLine later
                // reuses the cached line only while the marker's time still equals this value.
                double xvalue = m_markerLines[markerNumber].Marker.Xs[MarkerX.Time].XValue;
                SetMarkerLineInternal(markerNumber, lineNumber, line, xvalue);
                setStatus = SetVal.SetWithoutChange;
                m_numMarkersLinesSet++;
            }
            return setStatus; // setting the marker lines is not allowed until we are part of a specan
        }

        /// <summary>  
        /// Sets the selected line data.
        /// </summary>  
        /// <param name="lineNumber">The line number</param>  
        /// <param name="line">The line data for that number</param>  
        public void SetSelectedLine(long lineNumber, SpectrogramLine line)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (ReadOnly)
                    return; // setting the selected line is not allowed until we are part of a specan

                SetSelectedLineInternal(lineNumber, line);
            } 
        }
        /// <summary>  
        /// Sets the reference timestamp of the run.
        /// </summary>  
        /// <param name="reference">The reference timestamp.</param>  
        public void SetReferenceTimestamp(TimeStamp reference)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (!ReadOnly)
                {
                    m_referenceTimestamp = reference;
                    Changed(ChangeReason.SelectedLineNumberTimeChanged);
                    FireIMarkerTraceValueChanged();
                }
            } 
        }

        /// <summary>  
        /// Given a line number, check if the line number is valid
        /// </summary>  
        /// <param name="lineNumber">The line number to check for validity</param>  
        /// <returns>Returns true if the line number is valid, otherwise returns false</returns>  
        public bool LineValid(long lineNumber)
        {
            bool valid;

            using (ISDB.BeginImplicitTransaction())
            {
                valid = false;
                if (m_currentRange.InRange(lineNumber))
                {
                    SpectrogramLine line = GetLineSafe(GetLineIndex(lineNumber));
                    if (line != null)
                    {
                        valid = line.Valid;
                    }
                }
            }
            return valid;
        }
        /// <summary>
        /// Clears the trace
        /// </summary>
        /// <param name="silent">True if it should clear it silently</param>
        public void Clear(bool silent)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (!ReadOnly)
                {
                    // Clearing also invalidates all marker lines. The silent flag suppresses only
                    // the notices, not the clearing.
                    m_lines.Clear();
                    m_currentRange.First = m_requestedRange.First;
                    m_currentRange.Last = m_requestedRange.First - 1;
                    m_numLines = 0;
                    ClearMarkerLines();

                    if (!silent)
                    {
                        Changed(ChangeReason.ValueChanged);
                        FireIMarkerTraceValueChanged();
                    }
                }
            }
        }

        /// <summary>  
        /// Checks to see if the requested range has changed.  If it has changed, reset the status.
        /// </summary>  
        /// <returns>Returns true if the requested range has changed, otherwise returns false</returns>  
        public bool CheckAndResetRequestedRangeChanged()
        {
            // Exchange reads the counter and zeroes it in one atomic step. Any positive value
            // means at least one IncrementRequestedRangeChanged happened since the last check.
            long newVal = System.Threading.Interlocked.Exchange(ref m_requestedRangeChanged, 0);
            return 0 < newVal;
        }
        /// <summary>  
        /// Notification for the requested range that is has been processed.
        /// </summary>  
        public void RequestedRangeInProcess()
        {
            // This decrement can move the counter below zero after a check has reset it. A later
            // check then reports a change only once increments lift it above zero again.
            System.Threading.Interlocked.Decrement(ref m_requestedRangeChanged);
        }

        /// <summary>  
        /// Resets the set of results
        /// </summary>  
        /// <param name="silent">True to reset it silently</param>  
        /// <returns></returns>  
        public SetVal ResetRangeOfLines(bool silent)
        {
            Clear(silent);
            // The current requested range is asked for again even though it did not change. The
            // silent flag also suppresses the RequestRangeOfLines notice.
            return SetRangeOfLinesInternal(m_requestedRange, true, silent);
        }
        /// <summary>
        /// Notifies the system that the measurement interface has changed
        /// </summary>
        public void AppearChanged()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                Changed(ChangeReason.ValueChanged);
            }
        }

        #region ISpectrogramResult Members
        /// <summary>
        /// Indicates that the RangeOfLines should be requested
        /// </summary>
        public bool OutstandingRequestRangeOfLinesRequest
        {
            get
            {
                bool result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = m_rolRequest;
                }
                return result;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_rolRequest = value;
                }
            }
        }
        /// <summary>
        /// Indicates that the MarkerLines should be requested
        /// </summary>
        public bool OutstandingRequestMarkerLineRequest
        {
            get
            {
                bool result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = m_mlRequest;
                }
                return result;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_mlRequest = value;
                }
            }
        }
        /// <summary>
        /// Indicates that the new status of the selected line has been requested
        /// </summary>
        public bool OutstandingSelectedLineNumberChangedRequest
        {
            get
            {
                bool result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = m_selLineRequest;
                }
                return result;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_selLineRequest = value;
                }
            }
        }
        /// <summary>
        /// Indicates that a clear of the trace has been requested
        /// </summary>
        public bool OutstandingRequestClear
        {
            get
            {
                bool result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = m_clearRequest;
                }
                return result;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_clearRequest = value;
                }
            }
        }
        /// <summary>
        /// Indicates that the autoscale process has been requested
        /// </summary>
        public bool OutstandingRequestAutoScale
        {
            get
            {
                bool result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = m_autoScaleRequest;
                }
                return result;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    m_autoScaleRequest = value;
                }
            }
        }
        /// <summary>  
        /// Gets the reference timestamp of the run.
        /// </summary>  
        public TimeStamp ReferenceTimestamp
        {
            get
            {
                TimeStamp stamp;
                using (ISDB.BeginImplicitTransaction())
                {
                    stamp = m_referenceTimestamp;
                }
                return stamp;
            }
        }
        /// <summary>
        /// Gets the trigger line number.
        /// </summary>
        public long TriggerLineNumber
        {
            get
            {
                long value;
                using (ISDB.BeginImplicitTransaction())
                {
                    value = m_triggerLine;
                }
                return value;
            }
        }

        /// <summary>
        /// Gets or sets the selected line number.  If set invalid, the value will be persisted until set valid.
        /// </summary>
        public long SelectedLineNumber
        {
            get
            {
                long lineNumber;
                using (ISDB.BeginImplicitTransaction())
                {
                    lineNumber = m_selectedLineNumber;
                }
                return lineNumber;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    if (m_selectedLineNumber != value)
                    {
                        m_selectedLineNumber = value;
                        // Both notices are raised together, and the outstanding flag stays set
                        // until the request is taken.
                        Changed(ChangeReason.SelectedLineNumberChanged | ChangeReason.SelectedLineNumberTimeChanged);
                        OutstandingSelectedLineNumberChangedRequest = true;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the time of the selected line number.  If the selected line is invalid, treat it as if it were 0.
        /// </summary>
        public decimal SelectedLineNumberTime
        {
            get
            {
                SpectrogramLine line;
                using (ISDB.BeginImplicitTransaction())
                {
                    line = GetLine(m_selectedLineNumber);
                    if (line != null)
                    {
                        // This returns from inside the using block, so the transaction is still
                        // disposed. A line that cannot be found gives 0.
                        return GetRelativeTime(line);
                    }
                }
                return 0;
            }
        }


        /// <summary>
        /// Gets the valid range of lines.
        /// </summary>
        public LineRange RangeOfLines
        {
            get
            {
                LineRange currentRange;
                using (ISDB.BeginImplicitTransaction())
                {
                    currentRange = m_currentRange;
                }
                return currentRange;
            }
        }
        LineRange ISpectrogramResultInternal.ValidRange
        {
            get { return RangeOfLines; }
        }
        /// <summary>
        /// Gets valid time range.
        /// </summary>
        public decimal ValidTimeRange
        {
            get
            {
                // An invalid range reads as 0 here, but ValidTimeRangeAsString formats the stored
                // range regardless.
                if (m_validTimeRange.Valid)
                {
                    return m_validTimeRange.Range;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the valid time range as a string
        /// </summary>
        public string ValidTimeRangeAsString
        {
            // The number and its metric prefix are joined with a space, and "s" is added for
            // seconds.
            get { return m_timeFormatter.GetNumberString(m_validTimeRange.Range)[0] + " " + m_timeFormatter.GetNumberString(m_validTimeRange.Range)[1] + "s"; }
        }
        /// <summary>
        /// Gets the bottom of the trace time from the reference time stamp
        /// <para>NOTE: If less that zero, returns '--'</para>
        /// </summary>
        public string BottomOfTraceTime
        {
            get { return m_bottomTime; }
        }

        /// <summary>
        /// Gets the number of lines per record.
        /// </summary>
        public int NumberOfLinesPerRecord
        {
            get
            {
                int count;
                using (ISDB.BeginImplicitTransaction())
                {
                    count = m_numLinesPerRecord;
                }
                return count;
            }
        }

        /// <summary>
        /// Gets the recordset id that is currently being processed.
        /// </summary>
        public int CurrentRecordSetId
        {
            get
            {
                int value;
                using (ISDB.BeginImplicitTransaction())
                {
                    value = m_currentRecordsetId;
                }
                return value;
            }
        }

        /// <summary>  
        /// Gets the requested range of line
        /// </summary>  
        /// <param name="lineNumber">The lineNumber to gets its data from</param>  
        /// <returns>Returns the spectrogram line</returns>  
        public SpectrogramLine GetLine(long lineNumber)
        {
            SpectrogramLine result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = null;
                if (m_currentRange.InRange(lineNumber))
                {
                    result = GetLineSafe(GetLineIndex(lineNumber));
                    if (result != null)
                    {
                        // Lines taken from the queue or the cached marker lines are cloned, so
                        // callers cannot change stored data. The sources are tried in this order:
                        // current range, selected line, marker lines.
                        result = result.Clone();
                    }
                }
                else if (m_selectedLine.LineNumber == lineNumber)
                {
                    if (m_selectedLine.Valid && m_selectedLine.Line != null)
                    {
                        result = m_selectedLine.Line.Clone();
                    }
                }
                else if (m_markerLines != null)
                {
                    for (int markerNumber = 0; markerNumber < m_markerLines.Length; markerNumber++)
                    {
                        SpectrogramWaveformCell.MarkerLine markerLine = m_markerLines[markerNumber];
                        if (markerLine != null)
                        {
                            if (markerLine.LineNumber == lineNumber)
                            {
                                // The first marker whose line number matches ends the search, even
                                // if its line is invalid. Later markers with the same number are
                                // not checked.
                                if (!markerLine.Valid || markerLine.Line == null)
                                {
                                    break;
                                }
                                result = markerLine.Line.Clone();
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Given a line, get the relative time as a string
        /// </summary>
        /// <param name="line">The line to use</param>
        /// <returns>Returns the string array</returns>
        public string[] RelativeTimeString(SpectrogramLine line)
        {
            string[] result;
            using (ISDB.BeginImplicitTransaction())
            {
                decimal timeRel = GetRelativeTime(line);
                result = m_timeFormattedNumber.GetNumberString((double)timeRel, UnitsType.s);
            }
            return result;
        }

        /// <summary>
        /// This event is fired when the trigger line number changes
        /// </summary>
        public event EventHandler TriggerLineNumberChanged
        {
            add { addEvent(value, ChangeReason.TriggerLineNumberChanged); }
            remove { removeEvent(value, ChangeReason.TriggerLineNumberChanged); }
        }

        /// <summary>
        /// This event is fired when the SelectedLineNumber changes
        /// </summary>
        public event EventHandler SelectedLineNumberChanged
        {
            add { addEvent(value, ChangeReason.SelectedLineNumberChanged); }
            remove { removeEvent(value, ChangeReason.SelectedLineNumberChanged); }
        }
        /// <summary>
        /// This event is fired when the SelectedLineNumberTime changes
        /// </summary>
        public event EventHandler SelectedLineNumberTimeChanged
        {
            add { addEvent(value, ChangeReason.SelectedLineNumberTimeChanged); }
            remove { removeEvent(value, ChangeReason.SelectedLineNumberTimeChanged); }
        }

        /// <summary>
        /// This event is fired when the set of lines change.
        /// </summary>
        public event EventHandler RangeOfLinesChanged
        {
            add { addEvent(value, ChangeReason.RangeOfLinesChanged); }
            remove { removeEvent(value, ChangeReason.RangeOfLinesChanged); }
        }

        /// <summary>
        /// This event is fired when the valid time range changes.
        /// </summary>
        public event EventHandler ValidTimeRangeChanged
        {
            add { addEvent(value, ChangeReason.ValidTimeRangeChanged); }
            remove { removeEvent(value, ChangeReason.ValidTimeRangeChanged); }
        }

        /// <summary>
        /// This event is fired when new lines are available
        /// <para>This will not fire when the set of lines change.</para>
        /// <para>This event is fired when new lines are avaialble and the lines are in our valid range</para>
        /// </summary>
        public event EventHandler NewLines
        {
            add { addEvent(value, ChangeReason.NewLines); }
            remove { removeEvent(value, ChangeReason.NewLines); }
        }

        /// <summary>
        /// Indicates that the values of the spectrogram have changed
        /// </summary>
        public event EventHandler ValueChanged
        {
            add { addEvent(value, ChangeReason.ValueChanged); }
            remove { removeEvent(value, ChangeReason.ValueChanged); }
        }
        /// <summary>
        /// Indicates that a recall has been performed on the values
        /// </summary>
        public event EventHandler Recalled
        {
            add { addEvent(value, ChangeReason.Recalled); }
            remove { removeEvent(value, ChangeReason.Recalled); }
        }
        #endregion

        #region IMarkerTraceWaveformBase Members

        /// <summary>
        /// Returns the name of the marker trace
        /// </summary>
        string IMarkerTrace.Name
        {
            get { return ShortName; }
        }
        /// <summary>
        /// Returns the Trace associated with this result
        /// </summary>
        public TraceSelection Trace
        {
            get { return m_trace.Trace; }
        }
        /// <summary>
        /// Gets whether or not the trace is enabled or disabled
        /// </summary>
        public bool TraceEnabled
        {
            get { return m_trace.Enable.Value; }
        }
        /// <summary>
        /// Returns the y-unit info that the waveform contains
        /// </summary>
        public UnitsType YUnits
        {
            get { return m_yUnits; }
        }
        /// <summary>
        /// Returns the x-unit info that the waveform contains
        /// </summary>
        public IMarkerTraceXUnits[] XUnits
        {
            get { return s_xUnits; } 
        }
        /// <summary>
        /// Returns the value of the trace at a given point number, or the invalid waveform value if the line is not available.
        /// </summary>
        public WaveformValue this[ long index ]
        {
            get 
            {
                WaveformValue val = new WaveformValue( WaveformValue.InvalidValue );
                SpectrogramLine line;
                long lineNumber;
                bool beforeQueueTime, afterQueueTime;
                // The indexer passes -1 so that reading values never rebinds a marker's line.
                if (GetMarkerLine(-1, index, out line, out lineNumber, out beforeQueueTime, out afterQueueTime))
                {
                    long relpointNumber;
                    int pointIndex;
                    GetLineInfo(index, out relpointNumber, out pointIndex);
                    val.yMaximum = val.yMinimum = line[pointIndex];
                }
                return val;
            }
        }
        /// <summary>
        /// Returns the array of continuous domains supported
        /// </summary>
        public IXDomainDescription[] SupportedDomains
        {
            get 
            {
                IXDomainDescription[] result = new IXDomainDescription[]
                    { MarkerX.Frequency,
                       MarkerX.Time };
                return result;
            }
        }

        /// <summary>  
        /// Returns the X location of a marker at a bin index  
        /// </summary>  
        /// <param name="markerNumber">The marker number that we need its x value from</param>  
        /// <param name="index">The index to find its x value</param>  
        /// <param name="val">The return value that returns a type of IMarkerXValue</param>  
        public void GetXValue(int markerNumber, long index, IMarkerXValue val)
        {
            val.Valid = false;
            if (0 <= index)
            {
                SpectrogramLine line;
                long lineNumber;
                bool beforeQueueTime, afterQueueTime;
                if (GetMarkerLine(markerNumber, index, out line, out lineNumber, out beforeQueueTime, out afterQueueTime))
                {
                    if (val.Info.DomainID == MarkerX.Time.DomainID)
                    {
                        val.XValue = (double)GetRelativeTime(line);
                        return;
                    }
                    else if (val.Info.DomainID == MarkerX.Frequency.DomainID)
                    {
                        long relpointNumber;
                        int pointIndex;
                        GetLineInfo(index, out relpointNumber, out pointIndex);
                        val.XValue = line.XValue(pointIndex);
                        return;
                    }
                }
                else
                {   // issue a line request
                    // A missing line triggers a request, and val stays invalid until the line
                    // arrives.
                    IssueMarkerLineRequest(markerNumber, false);
                }
            }
        }

        /// <summary>  
        /// Returns the value in the trace closest to the specified x-location, includes acquisition domains.  
        /// </summary>  
        /// <param name="markerNumber">The marker number that we need</param>  
        /// <param name="xValues">The given xvalue to use</param>  
        /// <param name="val">The value of the marker determined based on xvalues</param>  
        /// <param name="pointNumber">The point number of where the marker is at</param>  
        public void GetValue(int markerNumber, IMarkerXValue[] xValues, out WaveformValue val, out long pointNumber)
        {
            val = WaveformValue.Invalid;
            pointNumber = -1;
            IMarkerXValue xTime, xFreq;
            GetMarkerXValues(xValues, out xTime, out xFreq);

            SpectrogramLine line;
            long lineNumber;
            bool beforeQueueTime, afterQueueTime;
            bool gotLine = GetMarkerLine(markerNumber, xTime, out line, out lineNumber, out beforeQueueTime, out afterQueueTime);
            if (!gotLine)
            {
                // lineNumber is at least 0 here only when a marker line was looked up. Read-only
                // cells cannot request lines, so they fall back to the nearest end of the range
                // instead.
                if (lineNumber >= 0)
                {
                    if (!ReadOnly)
                    {
                        MarkerGetValueStatus(markerNumber, false);
                        IssueMarkerLineRequest(markerNumber, false);
                    }
                    else
                    {
                        if (beforeQueueTime)
                        {
                            lineNumber = m_currentRange.Last;
                        }
                        else
                        {
                            lineNumber = m_currentRange.First;
                        }
                        line = GetLineSafe(GetLineIndex(lineNumber));
                    }
                }
            }
            if (line != null)
            {
                // Only a frequency that maps to a valid point in the line gives a value. Otherwise
                // the value stays invalid and pointNumber stays -1.
                int pointIndex = line.PointIndex(xFreq.XValue);
                if (0 <= pointIndex)
                {
                    pointNumber = GetPointNumber(lineNumber, pointIndex);
                    val = new WaveformValue(line[pointIndex]);
                    MarkerGetValueStatus(markerNumber, true);
                }
            }
        }

        /// <summary>  
        /// Does a local peak search (within a width of the current location and returns the x-location of the local peak find.  
        /// </summary>  
        /// <param name="markerNumber">The marker number needed to set the value</param>  
        /// <param name="currentXValues">The current xvalue at a specific marker location</param>  
        /// <param name="searchWidth">The search width that we need within the marker location</param>  
        /// <param name="newXValues">The new x values after the marker location has been modified</param>  
        /// <returns>Returns true if the local search has changed the xvalue, otherwise returns false.</returns>  
        public bool LocalPeakSearch( int markerNumber, IMarkerXValue[] currentXValues, double searchWidth, IMarkerXValue[] newXValues)
        {
            bool peakFound = false;
            if (m_freqSearchHelper != null)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    IMarkerXValue xTime, xFreq;
                    GetMarkerXValues(currentXValues, out xTime, out xFreq);

                    IWaveform waveform = GetWaveformAtMarker(markerNumber);
                    if (waveform != null && xFreq.Valid)
                    {
                        double newPos = 0;
                        peakFound = m_freqSearchHelper.LocalPeakSearch(waveform, xFreq.XValue, searchWidth, out newPos);
                        // The new frequency is written back even when no peak was found, using
                        // whatever position the search helper returned.
                        xFreq.XValue = newPos;
                        SetMarkerXValues(newXValues, xTime, xFreq);
                    }
                }
            }
            return peakFound;
        }
        /// <summary>  
        /// Does a peak search on the set of x-locations  
        /// </summary>  
        /// <param name="markerNumber">The marker number that we need to use to determine its value</param>  
        /// <param name="currentXValues">The current xvalues to check against</param>  
        /// <param name="newXValues">The marker's new xvalue</param>  
        /// <returns>Returns true if the xvalue has changed, otherwise returns false</returns>  
        public bool PeakSearch(int markerNumber, IMarkerXValue[] currentXValues, IMarkerXValue[] newXValues)
        {
            bool peakFound = false;
            if (m_freqSearchHelper != null)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    IWaveform waveform = GetWaveformAtMarker(markerNumber);
                    if (waveform != null)
                    {
                        double peakLocation = 0;
                        peakFound = m_freqSearchHelper.PeakSearch(waveform, out peakLocation);
                        // The time is marked invalid and the frequency is always taken from the
                        // search result.
                        SetMarkerXValues(newXValues, 0, false, peakLocation, true);
                    }
                }
            }
            return peakFound;
        }
        /// <summary>  
        /// Moves the marker to the position of the next unique peak in the specified direction  
        /// </summary>  
        /// <param name="markerNumber">The marker number to work with</param>  
        /// <param name="mode">The next peak mode</param>  
        /// <param name="currentXValues">The current x values to check against</param>  
        /// <param name="newXValues">The marker's new x value</param>  
        /// <returns>Returns true if the x value has changed, otherwise returns false</returns>  
        public bool NextPeak(int markerNumber, MarkerNextPeakMode mode, IMarkerXValue[] currentXValues, IMarkerXValue[] newXValues)
        {
            bool peakFound = false;
            IMarkerXValue xTime, xFreq;
            GetMarkerXValues(currentXValues, out xTime, out xFreq);
            using (ISDB.BeginImplicitTransaction())
            {
                switch (mode)
                {
                    case MarkerNextPeakMode.Max:
                    case MarkerNextPeakMode.Trough:
                    case MarkerNextPeakMode.Left:
                    case MarkerNextPeakMode.Right:
                        if (m_freqSearchHelper != null)
                        {
                            IWaveform waveform = GetWaveformAtMarker(markerNumber);
                            if (waveform != null && xFreq.Valid)
                            {
                                double newPos = 0;
                                peakFound = m_freqSearchHelper.NextPeak(mode, waveform, xFreq.XValue, out newPos);
                                xFreq.XValue = newPos;
                            }
                        }
                        break;
                }
                // Modes other than Max, Trough, Left and Right leave the values as they were but
                // still copy them into newXValues.
                SetMarkerXValues(newXValues, xTime, xFreq);
            }
            return peakFound;
        }
        /// <summary>  
        /// Several cases: (want to set Time) (want to set Freq) (want to set both)  
        /// Normalizes the given x-axis domain values to values the resulting trace can handle  
        /// </summary>  
        /// <param name="markerNumber">The marker number that we need to work with</param>  
        /// <param name="proposedNewValues">The proposed new values for the marker</param>  
        /// <param name="newXValues">The new values after the marker has been passed through the normalization</param>  
        /// <param name="quantized">Determines whether or not the values are quantized</param>  
        /// <returns></returns>  
        public bool SetXValue(int markerNumber, IMarkerXValue[] proposedNewValues, IMarkerXValue[] newXValues, out bool quantized)
        {
            quantized = false;
            IMarkerXValue markerTime, markerFreq;
            GetMarkerXValues(proposedNewValues, out markerTime, out markerFreq);

            bool haveLines = false;   // we're moving between lines
            bool adjustedTime = false;
            double adjustedFreq = markerFreq.XValue;     // set to putative value; look for a better fit below
            // The frequency is first snapped to the grid of the newest line. If a line is found at
            // the marker's time, the snap below uses that line instead.
            if (markerFreq.Valid && 0 < m_lines.Count)
            {
                haveLines = m_lines[0].GetNearestXValue(markerFreq.XValue, out adjustedFreq);
            }

            if (markerTime.Valid)
            {
                TimeStamp timeStamp = GetAbsoluteTime(markerTime.XValue);

                bool beforeQueueTime, afterQueueTime;
                bool createTimestamp = true;
                SpectrogramLine line;
                if (TimeWithinRange(timeStamp, out beforeQueueTime, out afterQueueTime) && null != m_markerLines)
                {
                    // Clearing the cached XValue makes GetMarkerLine search by time instead of
                    // reusing the marker's old line.
                    m_markerLines[markerNumber].XValue = double.NaN;
                    long dummy;
                    if (GetMarkerLine(markerNumber, markerTime, out line, out dummy, out beforeQueueTime, out afterQueueTime))
                    {
                        markerTime.XValue = (double)GetRelativeTime(line);
                        if (markerFreq.Valid)
                        {
                            haveLines = line.GetNearestXValue(markerFreq.XValue, out adjustedFreq);
                        }
                        createTimestamp = false;
                    }
                }

                if (createTimestamp)
                {
                    long pointNumber;
                    // A time after the queued data goes to First (the newest line), and any other
                    // time outside the data goes to Last (the oldest line). If that line is not
                    // loaded either, a line request is issued.
                    if (afterQueueTime)
                    {
                        pointNumber = RangeOfLines.First;
                    }
                    else
                    {
                        pointNumber = RangeOfLines.Last;
                    }
                    if (GetMarkerLine(markerNumber, GetPointNumber(pointNumber, 0), out line, out pointNumber, out beforeQueueTime, out afterQueueTime))
                    {
                        markerTime.XValue = (double)GetRelativeTime(line);
                    }
                    else
                    {   // issue a line request
                        IssueMarkerLineRequest(markerNumber, false);
                    }
                }
            }
            if (markerFreq.Valid)
            {
                markerFreq.XValue = adjustedFreq;
            }
            SetMarkerXValues(newXValues, markerTime, markerFreq);
            // The result reports quantized when a line was found to snap the frequency to. The
            // method always returns true.
            quantized = adjustedTime || haveLines;
            return true;
        }

        /// <summary>  
        /// Increment by specified delta value the xvalue at the specified marker.  
        /// </summary>  
        /// <param name="markerNumber">The marker number</param>  
        /// <param name="incrementAmount">The amount to use to increment the value</param>  
        /// <param name="domain">The domain parameter</param>  
        /// <param name="currentXValues">The current x value at each marker</param>  
        /// <returns>Returns the new x value of the marker</returns>  
        public IMarkerXValue[] IncrementXValue(int markerNumber, long incrementAmount, IXDomainDescription domain, IMarkerXValue[] currentXValues)
        {
            // The long step is narrowed to int before use.
            return AdjustXValue(markerNumber, (int)incrementAmount, domain, currentXValues);
        }

        /// <summary>  
        /// Decrement by specified delta value the xvalue at the specified marker  
        /// </summary>  
        /// <param name="markerNumber">The marker number</param>  
        /// <param name="decrementAmount">The value to change the marker's xvalue by</param>  
        /// <param name="domain">The domain type</param>  
        /// <param name="currentXValues">The current x value at the marker</param>  
        /// <returns>Returns the new x value of the marker</returns>  
        public IMarkerXValue[] DecrementXValue(int markerNumber, long decrementAmount, IXDomainDescription domain, IMarkerXValue[] currentXValues)
        {
            return AdjustXValue(markerNumber, (int)-decrementAmount, domain, currentXValues);
        }

        /// <summary>  
        /// Formats the value at the marker to number and unit strings.  
        /// </summary>  
        /// <param name="markerNumber">The marker number is this case not used.</param>  
        /// <param name="val">The value of the trace</param>  
        /// <param name="attribute">The marker attribute</param>  
        /// <returns>Return the value as a string array</returns>  
        string[] IMarkerTrace.ToStrings( int markerNumber, double val, MarkerAttribute attribute ) 
        {
            string[] values = null;
            switch (attribute)
            {
                case MarkerAttribute.Value:
                case MarkerAttribute.Delta:
                    values = m_yFormattedNumber.GetNumberString(val);
                    values[1] += AttributedEnum.ToString(YUnits);
                    break;
            }
            if (values == null)
            {
                values = new string[2];
                // Attributes other than Value and Delta give two empty strings, never null.
                values[0] = values[1] = string.Empty;
            }
            return values;
        }

        /// <summary>
        /// Formats the x value to number and unit strings.
        /// </summary>
        /// <param name="markerNumber">The marker number associated with the value</param>
        /// <param name="xValue">The x value of the marker</param>
        /// <param name="attribute">The marker attributes</param>
        /// <returns>Returns a string array that contains the formatted number</returns>
        public string[] ToStrings(int markerNumber, IMarkerXValue xValue, MarkerAttribute attribute)
        {
            string[] values;
            using (ISDB.BeginImplicitTransaction())
            {
                values = null;
                // Unlike the Y overload, this returns null for attributes or domains it does not
                // handle.
                switch (attribute)
                {
                    case MarkerAttribute.X:
                    case MarkerAttribute.DeltaX:
                        if (MarkerX.Time.DomainID == xValue.Info.DomainID)
                        {
                            values = m_timeFormattedNumber.GetNumberString(xValue.XValue);
                            values[1] += AttributedEnum.ToString(UnitsType.s);
                        }
                        else if (MarkerX.Frequency.DomainID == xValue.Info.DomainID)
                        {
                            values = m_freqFormattedNumber.GetNumberString(xValue.XValue);
                            values[1] += AttributedEnum.ToString(UnitsType.Hz);
                        }
                        break;
                }
            }
            return values;
        }
      
        /// <summary>  
        /// Converts the value at a marker from the Trace's x-unit type to the specified x-unit type.  
        /// </summary>  
        /// <param name="markerNumber">The marker number of the row being queried</param>  
        /// <param name="x">The x-value as it is currently represented</param>  
        /// <param name="toUnits">The type of unit to which x is converted</param>  
        /// <returns>Returns the x value of the marker being examined</returns>  
        public double ConvertXFromTrace( int markerNumber, IMarkerXValue x, UnitsType toUnits )
        {
            // Time and frequency are already in trace units, so no conversion is done.
            return x.XValue;
        }
        /// <summary>  
        /// Converts an x value specified in the units specified to the Trace'x x-unit type  
        /// </summary>  
        /// <param name="markerNumber">The marker number of the row being queried</param>  
        /// <param name="x">The x-value as it is currently represented</param>  
        /// <param name="fromUnits">The type of unit to which x should be converted given that it is currently in the units represented by its MarkerXValue</param>  
        /// <returns>Returns the x value of the marker being examined</returns>  
        public double ConvertXToTrace( int markerNumber, IMarkerXValue x, UnitsType fromUnits )
        {
            return x.XValue;
        }
        /// <summary>
        /// Converts an x value from the specified units to the specified units
        /// </summary>
        /// <param name="markerNumber">The marker number to use this value</param>
        /// <param name="x">The x value of the marker</param>
        /// <param name="fromUnits">What the units used to be</param>
        /// <param name="toUnits">The units that it should go to</param>
        /// <returns>Returns the x value for the marker</returns>
        public double ConvertX( int markerNumber, IMarkerXValue x, UnitsType fromUnits, UnitsType toUnits )
        {
            return x.XValue;
        }

        #region IMarkerTraceWaveform Members

        /// <summary>
        /// Event Firing code to allow IMarkerTrace to succeed
        /// </summary>
        /// <remarks>
        /// Because there is a limitation on syncFire on the Lancer RemotableEvent, 
        /// we will need to seperate out this method to an override removable event
        /// methods.
        /// </remarks>
        event EventHandler IMarkerTrace.ValueChanged
        {
            // IMarkerTrace listeners are kept in a separate delegate and raised only through
            // FireIMarkerTraceValueChanged.
            add { ValueChangedEvent2 += value; }
            remove { ValueChangedEvent2 -= value; }
        }

        #endregion
        #endregion

        #endregion

        #region save/restore  
        /// <summary>  
        /// Saves the data to an archive.  
        /// </summary>  
        /// <param name="archive">The archive used to store the data.  Usually it is an xmlArchive</param>  
        /// <param name="saveWhat">What subset should be saved.</param>  
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);
            XmlArchive xmlArchive = (XmlArchive)archive;
            // A range that holds only one line (Last == First) or none is saved with a line count
            // of 0. In that case the earliest and latest timestamps are written as 0.
            int numLines = (m_currentRange.Last > m_currentRange.First) ? m_numLines : 0;
            xmlArchive.Writer.WriteElementString(currentRangeFirstElementName, XmlConvert.ToString(m_currentRange.First));
            xmlArchive.Writer.WriteElementString(currentRangeLastElementName, XmlConvert.ToString(m_currentRange.Last));
            xmlArchive.Writer.WriteElementString(triggerLineElementName, XmlConvert.ToString(m_triggerLine));
            xmlArchive.Writer.WriteElementString(numLinesElementName, XmlConvert.ToString(numLines));
            xmlArchive.Writer.WriteElementString(refTimestampElementName, XmlConvert.ToString(m_referenceTimestamp.Seconds));

            decimal earlyDiff = 0;
            decimal lateDiff = 0;
            long first = Math.Max(0, m_currentRange.First);
            SpectrogramLine line;
            if (0 != numLines)
            {
                // Index 0 of the queue holds the newest line, so the highest line number in the
                // range (Last) is the oldest. Here the earliest time comes from Last and the
                // latest from first.
                line = GetLineSafe(GetLineIndex(m_currentRange.Last));  // the oldest line in the range
                if (line != null)
                {
                    TimeStamp firstT = line.Timestamp;
                    earlyDiff = firstT.Seconds;
                }
                line = GetLineSafe(GetLineIndex(first));              // the newest line in the range
                if (line != null)
                {
                    lateDiff = line.Timestamp.Seconds;
                }
            }
            xmlArchive.Writer.WriteElementString(earliestTimestampElementName, XmlConvert.ToString(earlyDiff));
            xmlArchive.Writer.WriteElementString(latestTimestampElementName, XmlConvert.ToString(lateDiff));
            xmlArchive.Writer.WriteElementString(currentRecordsetIdElementName, XmlConvert.ToString(m_currentRecordsetId));

            xmlArchive.Writer.WriteStartElement(linesCollectionName);
		    // Lines are written from the oldest (Last) down to the newest (first). Restore inserts
		    // them in the same order, so the queue is rebuilt with the newest line back at index
		    // 0.
		    for(long lineNumber = m_currentRange.Last; lineNumber >= first; lineNumber--)
		    {
                xmlArchive.Writer.WriteStartElement(linesElementName);
			    SpectrogramLine specLine = GetLineSafe(GetLineIndex(lineNumber));
			    specLine.Save(xmlArchive.Writer);
                xmlArchive.Writer.WriteEndElement();
		    }
            xmlArchive.Writer.WriteEndElement();
        }

        /// <summary>  
        /// Restores the data from an archive.  
        /// </summary>  
        /// <param name="archive">The archive that is used to get the data from.  Usually it is an XmlArchive</param>  
        /// <param name="restoreWhat">What subset should be restored.</param>  
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // The range is captured before Clear, because Clear overwrites First with the
            // requested range's First.
            LineRange initRange = m_currentRange;
            Clear(false);
            base.Restore(archive, restoreWhat);
            XmlArchive xmlArchive = (XmlArchive)archive;
            int firstFile = Math.Max(0, XmlConvert.ToInt32(xmlArchive.Reader.ReadElementString(currentRangeFirstElementName)));
            int lastFile = XmlConvert.ToInt32(xmlArchive.Reader.ReadElementString(currentRangeLastElementName));
            m_currentRange.First = initRange.First;
            // The saved range is rebased onto this cell's own First, and only its span is kept. A
            // file saved with 5..14 and restored into a cell whose First is 0 gives 0..9. A
            // negative saved First counts as 0, the same as in GetLineIndex.
            m_currentRange.Last = Math.Max(0, initRange.First) + (lastFile - firstFile);
            m_triggerLine = XmlConvert.ToInt64(xmlArchive.Reader.ReadElementString(triggerLineElementName));
            m_numLines = XmlConvert.ToInt32(xmlArchive.Reader.ReadElementString(numLinesElementName));
            m_referenceTimestamp.Seconds = XmlConvert.ToDecimal(xmlArchive.Reader.ReadElementString(refTimestampElementName));
            m_earliestTime.Seconds = XmlConvert.ToDecimal(xmlArchive.Reader.ReadElementString(earliestTimestampElementName));
            m_latestTime.Seconds = XmlConvert.ToDecimal(xmlArchive.Reader.ReadElementString(latestTimestampElementName));
            // backwards compatibility
            if (xmlArchive.Reader.Name == currentRecordsetIdElementName)
            {
                m_currentRecordsetId = XmlConvert.ToInt32(xmlArchive.Reader.ReadElementString(currentRecordsetIdElementName));
            }
            else
            {
                m_currentRecordsetId = -1;
            }
            SpectrogramLine line = new SpectrogramLine();
            // Line.Restore needs an XmlTextReader, so any other reader type is refused before any
            // lines are read.
            XmlTextReader reader = xmlArchive.Reader as XmlTextReader;
            if ( null == reader )
            {
                throw new InvalidOperationException("Invalid XML reader");
            }
            int numOfLinesPerRecord = 0;
            xmlArchive.Reader.ReadStartElement(linesCollectionName);
            // An empty Lines element has no end tag to consume here, so ReadEndElement runs only
            // when at least one line was read.
            if (xmlArchive.Reader.NodeType != XmlNodeType.EndElement)  // the collection is not empty
            {
                while (XmlHelpers.SkipToNextChildInComplexElement(xmlArchive.Reader, linesCollectionName, linesElementName))
                {
                    xmlArchive.Reader.ReadStartElement(linesElementName);
                    line.Restore(reader);
                    // This counts the lines since the last line flagged FirstInRecord. After the
                    // loop, the count is the length of the last record read, and that becomes the
                    // lines-per-record value. If no line is read it stays 0.
                    if (line.FirstInRecord)
                    {
                        numOfLinesPerRecord = 1;
                    }
                    else
                    {
                        numOfLinesPerRecord++;
                    }
                    InternalInsertLine(line);
                }
                xmlArchive.Reader.ReadEndElement();    // done reading the Lines element
            }
            // The valid time range and bottom time are rebuilt from the restored lines before the
            // change notice goes out, so listeners see consistent values.
            SetTimeRange();
            SetNumberOfLinesPerRecord(numOfLinesPerRecord);
            Changed(ChangeReason.RangeOfLinesChanged | ChangeReason.ValueChanged | ChangeReason.SelectedLineNumberTimeChanged | ChangeReason.TriggerLineNumberChanged | ChangeReason.Recalled);
            UpdateRestoreParameters(archive, restoreWhat);
            FireIMarkerTraceValueChanged();
        }
        #endregion

        #region ICell methods

        /// <summary>
        /// Updates the parameters.
        /// </summary>
        public override void Update()
        {
            // The cell's TraceEnabledChanged notice and the plain TraceEnabledChanged event are
            // both raised for one change of the Enable parameter.
            if (ISDB.ParameterChangeReasonIncludes(m_trace.Enable, ChangeReason.ValueChanged))
            {
                Changed(ChangeReason.TraceEnabledChanged);
                if (TraceEnabledChanged != null)
                {
                    TraceEnabledChanged(this, EventArgs.Empty);
                }
            }
            if (ISDB.ParameterChangeReasonIncludes(m_trace.FreezeInView, ChangeReason.ValueChanged))
            {
                // Unfreezing clears the lines and asks again for the last requested range.
                // Freezing changes nothing here.
                if (!m_trace.FreezeInView.Value)
                {
                    ResetRangeOfLines(false);
                }
            }
            if (m_timing != null)
            {
                if (ISDB.ParameterChangeReasonIncludes(m_timing.SpectrumMode, ChangeReason.ValueChanged) ||
                    ISDB.ParameterChangeReasonIncludes(m_timing.SpectrumOffset, ChangeReason.ValueChanged) ||
                    ISDB.ParameterChangeReasonIncludes(m_timing.Offset, ChangeReason.ValueChanged))
                {
                    // Timing changes move the selected line only when no marker is active.
                    // Otherwise the active marker keeps control of the selection.
                    if (m_activeMarkerNumber < 0)      // don't use the offset when the active marker is a specan marker
                    {
                        // force the offset line recalculation
                        SetSelectedLine();
                    }
                }
            }
            base.Update();
        }

        /// <summary>
        /// Destorys the object.
        /// </summary>
        public override void Dispose()
        {
            // The helper is disposed after the base cell, which also ends the ActiveMarkerChanged
            // subscription.
            base.Dispose();
            // Dispose HIHelper
            m_helper.Dispose();
        }
        #endregion

        #region Private functions
        /// <summary>  
        /// Used for atomic change of RequestRange when SetupOfLinesChanges in the measurement.  
        /// </summary>  
        /// <remarks>  
        /// A NOTE - we don't want to set it to -1 (location 0 is ok!)  
        /// _requestedRangeChanged is used as a flag throughout the system  
        /// </remarks>  
        private void IncrementRequestedRangeChanged()
        {
            // The counter is updated with Interlocked so increments from other threads are not
            // lost between the exchange and the decrement.
            System.Threading.Interlocked.Increment(ref m_requestedRangeChanged);
        }

        /// <summary>  
        /// Initializer.  
        /// </summary>  
        /// <param name="measId"></param>  
        /// <param name="trace">The trace to initialize</param>  
        /// <param name="capacity">The size of the queue</param>  
        void Initialize(string measId, IProcessedTraceParameters trace, int capacity)
        {
            m_cellType = saveType;
            m_trace = trace;
            m_measurementId = measId;
            if (m_trace != null)
            {
                MakeDependentOn(m_trace.Enable);
                MakeDependentOn(m_trace.FreezeInView);
            }
            m_currentRange = new LineRange(0, -1);
            // The queue holds at most capacity lines. Beyond that, Enqueue drops the oldest line,
            // which goes to the reuse pool.
            m_lines = new SpectrogramLineCircularQueue(capacity);
            // The requested range starts empty, so no lines are requested until SetRangeOfLines is
            // given a positive range.
            m_requestedRange = new LineRange(0, 0);
            m_requestedRange.ResetRangeToZero();
            // The shared search waveform has one point per spectrogram line point.
            m_markerSearchWaveform = new ImplicitXSpectrumWaveform(SpectrogramLine.Length, false);
            InternalSetYUnits(UnitsType.dBm);
            m_selectedLine = new MarkerLine(null, this);
        }

        #region Marker Members
        /// <summary>
        /// Method to handle when a marker XValue has changed.
        /// </summary>
        /// <param name="marker">The marker that changed</param>
        private void MarkerXValueChanged(IMarkerParameter marker)
        {
        }
        #endregion
        /// <summary>  
        /// Inserts a line into the line queue, reusing a discarded line where possible.  
        /// </summary>  
        /// <param name="line">The line to add</param>  
        private void InternalInsertLine(SpectrogramLine line)
        {
            SpectrogramLine newLine;
            // Lines evicted from the full circular queue are kept in m_unusedLines and reused
            // here. The incoming line is always copied in, never stored, so the caller keeps
            // ownership of its own object.
            if (0 < m_unusedLines.Count)
            {
                newLine = m_unusedLines[0] as SpectrogramLine;
                m_unusedLines.RemoveAt(0);
            }
            else
            {
                newLine = new SpectrogramLine();
            }

		    newLine.CopyFrom( line, m_yUnits );
	        SpectrogramLine returnedLine = m_lines.Enqueue( newLine );
	        // Enqueue hands back a line only once the queue is full and the oldest entry has been
	        // dropped.
	        if ( null != returnedLine )   // Did we just begin reusing lines?
	        {
                m_unusedLines.Add(returnedLine);    // keep this line around for future use.
	        }

	        // ContainsTime also reports through m_specanOffsetPrecedes whether the offset lies
	        // before this line. The last inserted line therefore decides that flag for
	        // LineInsertComplete.
	        if (line.ContainsTime( m_specanOffsetTimestamp, out m_specanOffsetPrecedes ))
	        {
		        m_specanOffsetLine = m_numberInsertedLines;
	        }

            m_numberInsertedLines++;
        }
        /// <summary>  
        /// Completes a line insertion and notifies about the new lines.  
        /// </summary>  
        private void LineInsertComplete()
        {
            if (ReadOnly)
                return;

            ChangeReason reason = ChangeReason.NewLines | ChangeReason.SelectedLineNumberTimeChanged;
            // m_numLines adds up every inserted line, but the shown range is clamped to the
            // requested range. For example, with First=0, a requested Range of 500 and 520 lines
            // in total, last becomes 499.
            m_numLines += m_numberInsertedLines;
            long first = Math.Max(0, m_currentRange.First);
            long last = ((first + m_numLines) - 1);
            if ((last - m_currentRange.First) + 1 > m_requestedRange.Range)
            {
                last = m_currentRange.First + m_requestedRange.Range - 1;
            }
            // RangeOfLinesChanged is added only when Last actually moves. Plain new lines raise
            // only NewLines and SelectedLineNumberTimeChanged.
            if (last != m_currentRange.Last)
            {
                m_currentRange.Last = last;
                reason |= ChangeReason.RangeOfLinesChanged;
            }

            // The event argument carries the count for this batch only, so it must be read before
            // m_numberInsertedLines is reset below.
            Changed(new NewLinesEventArg(m_numberInsertedLines), reason);
            SetTimeRange();
            if (m_selectedLineParameter != null && m_activeMarkerNumber < 0)      // don't use the offset when the active marker is a specan marker
            {
                // set the selected line, it is important to do this before the FireIMarkerTraceValueChanged
                // as that method is going to time the wrong time domain
                long selectedLine = 0;
                // m_specanOffsetLine is the position, within the batch just inserted, of the line
                // that holds the offset time. The batch is counted in insertion order, while the
                // queue puts the newest line at 0, hence the reversal. With 10 lines inserted and
                // the offset in the 4th (index 3), the selected line is 10-1-3 = 6.
                if (0 <= m_specanOffsetLine)
                {
                    selectedLine = Math.Max(0, m_numberInsertedLines - 1 - m_specanOffsetLine);
                }
                else if (m_specanOffsetPrecedes)
                {
                    selectedLine = m_numberInsertedLines - 1;
                }
                else
                {
                    selectedLine = 0;
                }

                m_selectedLineParameter.Value = selectedLine;
            }
            // The counter is cleared only after the selected line has been computed from it.
            m_numberInsertedLines = 0;
            FireIMarkerTraceValueChanged();
        }
        /// <summary>  
        /// Completes the setting of the requested range.  
        /// </summary>  
        private void SetRequestedRangeComplete()
        {
            if (ReadOnly)
                return;

            // The queue is sized to the current range, and the line count is recomputed from the
            // range rather than from inserted lines.
            m_lines.SetCount((int)m_currentRange.Range);
            long first = Math.Max(0, m_currentRange.First);
            m_numLines = (int)((m_currentRange.Last - first) + 1);
            SetTimeRange();
            ChangeReason reason = ChangeReason.RangeOfLinesChanged | ChangeReason.SelectedLineNumberTimeChanged;
            Changed(reason);
        }
        /// <summary>  
        /// Completes the setting of the marker lines.  
        /// </summary>  
        private void SetMarkerLineComplete()
        {
            if (ReadOnly)
                return;

            // Listeners are notified only when at least one marker line was accepted in this
            // batch.
            if (m_numMarkersLinesSet != 0)
            {
                FireIMarkerTraceValueChanged();
            }
        }
        private void FireIMarkerTraceValueChanged()
        {
            if (ValueChangedEvent2 != null)
            {
                ValueChangedEvent2(this, EventArgs.Empty);
            }
        }
        /// <summary>  
        /// Calculates the lineNumber and pointIndex, given the pointNumber  
        /// </summary>  
        /// <param name="pointNumber"></param>  
        /// <param name="lineNumber">The out line number</param>  
        /// <param name="pointIndex">The out point index </param>  
        private void GetLineInfo(long pointNumber, out long lineNumber, out int pointIndex)
        {
            // A point number packs a line number and a point index into one long, with
            // SpectrogramLine.Length points per line. Writing L for that length, point 5L+3 splits
            // into line 5 and index 3. GetPointNumber is the exact inverse. Negative point numbers
            // do not split cleanly, so callers reject them first.
            lineNumber = pointNumber / SpectrogramLine.Length;
            pointIndex = (int)(pointNumber - (lineNumber * SpectrogramLine.Length));
        }
        private long GetPointNumber(long lineNumber, int pointIndex)
        {
            return (lineNumber * SpectrogramLine.Length) + pointIndex;
        }

        private int GetPointIndex(long pointNumber)
        {
            long lineNumber;
            int pointIndex;

            GetLineInfo(pointNumber, out lineNumber, out pointIndex);
            return pointIndex;
        }

        private int GetLineIndex(long lineNumber)
        {
            // Line numbers are turned into queue indexes relative to Math.Max(0, First), so a
            // negative First is treated as 0. With First=10, line 12 maps to index 2. With
            // First=-3, line 2 maps to index 2. The result can be negative or past the end, and
            // GetLineSafe turns either case into null.
            return (int)(lineNumber - Math.Max(0, m_currentRange.First));
        }
        /// <summary>  
        /// Gets the marker x values based upon the domains needed.  
        /// </summary>  
        /// <param name="xValues">The x values to use.</param>  
        /// <param name="markerTime">The marker time x value.</param>  
        /// <param name="markerFreq">The marker frequency x value.</param>  
        private void GetMarkerXValues(IMarkerXValue[] xValues, out IMarkerXValue markerTime, out IMarkerXValue markerFreq)
        {
            markerTime = null;
            markerFreq = null;
            foreach (IMarkerXValue xValue in xValues)
            {
                if (xValue.Info.DomainID == MarkerX.Frequency.DomainID)
                {
                    markerFreq = xValue;
                }
                else if (xValue.Info.DomainID == MarkerX.Time.DomainID)
                {
                    markerTime = xValue;
                }
            }
        }

        private void SetMarkerXValues(IMarkerXValue[] xValues, IMarkerXValue markerTime, IMarkerXValue markerFreq)
        {
            this.SetMarkerXValues(xValues, markerTime.XValue, markerTime.Valid, markerFreq.XValue, markerFreq.Valid);
        }
        private void SetMarkerXValues(IMarkerXValue[] xValues, double time, bool timeValid, double freq, bool freqValid )
        {
            foreach (IMarkerXValue xValue in xValues)
            {
                if (xValue.Info.DomainID == MarkerX.Frequency.DomainID)
                {
                    xValue.XValue = freq;
                    xValue.Valid = freqValid;
                }
                else if (xValue.Info.DomainID == MarkerX.Time.DomainID)
                {
                    xValue.XValue = time;
                    xValue.Valid = timeValid;
                }
            }
        }
        private IMarkerXValue[] AdjustXValue(int markerNumber, int delta, IXDomainDescription domain, IMarkerXValue[] currentXValues)
        {
            ArrayList newXValues = new ArrayList();

            if (null != m_markerLines)
            {
                MarkerLine markerLine = m_markerLines[markerNumber];

                for (int i = 0; i < currentXValues.Length; i++)
                {
                    IMarkerXValue xValue = currentXValues[i];
                    if (xValue.Info.DomainID == domain.DomainID)
                    {

                        if (xValue.Info.DomainID == MarkerX.Frequency.DomainID)
                        {
                            SpectrogramLine line = markerLine.Line;
                            double newFreq = line.IncrementXValue(xValue.XValue, delta);
                            newXValues.Add(new MarkerXValue(xValue.Info, newFreq));
                        }
                        else if (xValue.Info.DomainID == MarkerX.Time.DomainID)
                        {
                            MarkerXValue newValue = new MarkerXValue(MarkerX.Time, xValue.XValue);
                            // The time step is negated because higher line numbers are older.
                            // Stepping time forward by one therefore moves to a lower line number.
                            MoveMarkerNextLine(markerNumber, newValue, -delta);
                            newXValues.Add(new MarkerXValue(xValue.Info, newValue.XValue));
                        }
                    }
                }
            }
            if (newXValues.Count > 0)
            {
                // Only values in the requested domain are returned, as new objects. If nothing
                // matched, or no markers are set, the input array is returned unchanged.
                return (IMarkerXValue[])newXValues.ToArray(typeof(MarkerXValue));
            }
            return currentXValues;
        }

        private decimal GetRelativeTime(SpectrogramLine line)
        {
            return TimeStamp.Difference(line.MidLineTimestamp, m_referenceTimestamp);
        }

        private TimeStamp GetAbsoluteTime(double relativeTime)
        {
            return new TimeStamp(m_referenceTimestamp, RSAMath.SafeConvert(relativeTime));
        }

        private TimeStamp GetAbsoluteTime(TimeStamp relativeTimestamp)
        {
            decimal relativeSeconds = TimeStamp.Difference(relativeTimestamp, m_referenceTimestamp);
            return new TimeStamp(m_referenceTimestamp, relativeSeconds);
        }

        /// <summary>  
        /// Gets the marker line info only based upon the marker time  
        /// </summary>  
        /// <param name="markerNumber">The marker number to work with.</param>  
        /// <param name="markerTime">The marker time value to use to set the line range.</param>  
        /// <param name="line">The output spectrogram line based upon the x value of the marker</param>  
        /// <param name="lineNumberOut">The line number of the post-conditions</param>  
        /// <param name="beforeQueueTime">Determines whether the time is before the queue time</param>  
        /// <param name="afterQueueTime">Determines whether the time is after the queue time</param>  
        /// <returns>True if the line number is valid/exists.  False if not valid/does not exist.</returns>  
        private bool GetMarkerLine(int markerNumber, IMarkerXValue markerTime, out SpectrogramLine line, out long lineNumberOut, out bool beforeQueueTime, out bool afterQueueTime)
        {
            line = null;
            lineNumberOut = 0;
            beforeQueueTime = afterQueueTime = false;
            if (null == m_markerLines)
            {
                // When no markers are set, this returns true but leaves line null, so callers must
                // check the line itself before using it.
                return true;    // marker is not time domain
            }

            MarkerLine markerLine = m_markerLines[markerNumber];
            // The cached marker line is reused only while its stored XValue equals the requested
            // time exactly. Marking a marker line invalid sets XValue to NaN, and NaN never
            // compares equal, which forces a fresh search.
            if (null != markerLine && markerLine.XValue == markerTime.XValue)
            {
                lineNumberOut = markerLine.LineNumber;
                if (!markerLine.Valid)
                {
                    line = GetLine(markerLine.LineNumber);
                    if (null != line)
                    {
                        SetMarkerLineInternal(markerNumber, lineNumberOut, line, markerTime.XValue);
                    }
                }
                else
                {
                    line = markerLine.Line;
                }
            }
            if (null == line)
            {
                TimeStamp absoluteTime = GetAbsoluteTime(markerTime.XValue);
                // Times outside the valid time range are not searched. The two flags tell the
                // caller which end was passed.
                beforeQueueTime = TimeStamp.Difference(absoluteTime, m_validTimeRange.Beginning) < 0;
                afterQueueTime = TimeStamp.Difference(absoluteTime, m_validTimeRange.End) > 0;
                if (!beforeQueueTime && !afterQueueTime)
                {
                    long first = Math.Max(0, m_currentRange.First);
                    // Lines are scanned from the newest (lowest number) toward older ones. The
                    // first line whose middle time is no later than the target, within
                    // MinimumTimeDifference, stops the scan.
                    for (long lineNumber = first; lineNumber <= m_currentRange.Last; lineNumber++)
                    {
                        SpectrogramLine inspectedLine = GetLineSafe(GetLineIndex(lineNumber));
                        if (inspectedLine != null)
                        {
                            if (TimeStamp.Difference(absoluteTime, inspectedLine.MidLineTimestamp) >= -SpectrogramLine.MinimumTimeDifference)
                            {
                                if (inspectedLine.ContainsTime(absoluteTime))
                                {
                                    line = inspectedLine;
                                    lineNumberOut = lineNumber;
                                }
                                else  // ! ContainsTime( absoluteTime))
                                {
                                    // If that line does not contain the time, the target falls in
                                    // the gap after it, so the next newer line (one number lower)
                                    // is used instead. At the first line this index is -1 and
                                    // gives null.
                                    inspectedLine = GetLineSafe(GetLineIndex(lineNumber - 1));
                                    if (inspectedLine != null)
                                    {
                                        line = inspectedLine;
                                        lineNumberOut = lineNumber - 1;
                                    }
                                }
                                if (null != line)
                                {
                                    // The marker's cached XValue is set to the line's own relative
                                    // time, so the marker snaps to the middle of the line.
                                    SetMarkerLineInternal(markerNumber, lineNumberOut, line, (double)GetRelativeTime(line));
                                }
                                break;
                            }
                        }
                    }
                    // This is a fallback for rounding at the old edge: if nothing matched while
                    // lines exist, the oldest line (Last) is used.
                    if ((null == line) && (0 < m_lines.Count))  // This is an edge - it should have worked - we will probably have rounding error - so fall back to last value
                    {
                        line = GetLineSafe(GetLineIndex(m_currentRange.Last));
                        if (null != line)
                        {
                            lineNumberOut = m_currentRange.Last;
                            SetMarkerLineInternal(markerNumber, lineNumberOut, line, (double)GetRelativeTime(line));
                        }
                    }
                }
            }
            return (null != line);
        }
        /// <summary>  
        /// Gets the marker line and information based upon the pointNumber provide  
        /// </summary>  
        /// <param name="markerNumber">The marker number to work with</param>  
        /// <param name="pointNumber">The point number to use to find the line info</param>  
        /// <param name="line">The output spectrogram line from the pointNumber given.</param>  
        /// <param name="lineNumberOut">The line number that was found</param>  
        /// <param name="beforeQueueTime">Determines if the line number is beyond the queue time</param>  
        /// <param name="afterQueueTime">Determines whether the line number has gone before the queue time or not.</param>  
        /// <returns>Returns true if the point has a valid markerline number.  Otherwise returns false</returns>  
        private bool GetMarkerLine(int markerNumber, long pointNumber, out SpectrogramLine line, out long lineNumberOut, out bool beforeQueueTime, out bool afterQueueTime)
        {
            line = null;
            lineNumberOut = 0;
            beforeQueueTime = afterQueueTime = false;
            if (pointNumber < 0 || m_markerLines == null)
                return false;

            long lineNumber;
            int pointIndex;
            GetLineInfo(pointNumber, out lineNumber, out pointIndex);
            lineNumberOut = lineNumber;
            if (m_currentRange.InRange(lineNumber))
            {
                line = GetLineSafe(GetLineIndex(lineNumber));
                lineNumberOut = lineNumber;

                // A marker number below zero comes from the indexer. It reads lines without
                // binding them to any marker.
                if (0 <= markerNumber)	// Do not want to set the marker line for the tableModel
                {
                    SetMarkerLineInternal(markerNumber, lineNumber, line, (double)m_markerLines[markerNumber].Marker.Xs[MarkerX.Time].XValue);
                }
            }
            else if (markerNumber < 0)
            {
                foreach (MarkerLine markerline in m_markerLines)
                {
                    if (markerline != null)
                    {
                        if (markerline.Valid && markerline.LineNumber == lineNumber)
                        {
                            line = markerline.Line;
                            lineNumberOut = markerline.LineNumber;
                            break;
                        }
                    }
                }
            }
            else
            {
                MarkerLine markerLine = m_markerLines[markerNumber];
                if (markerLine != null)
                {
                    if (markerLine.Valid)
                    {
                        if (markerLine.LineNumber == lineNumber)
                        {
                            line = markerLine.Line;
                            lineNumberOut = markerLine.LineNumber;
                        }
                        else
                        {
                            // Lower line numbers are newer, so a line number below First lies
                            // after the queued time span, and one above Last lies before it.
                            if (lineNumber < RangeOfLines.First)
                            {
                                afterQueueTime = true;
                            }
                            else if (lineNumber > RangeOfLines.Last)
                            {
                                beforeQueueTime = true;
                            }
                            // The marker's cached line is no longer the one asked for, so it is
                            // marked invalid and its XValue cleared. The next lookup by time then
                            // searches again.
                            markerLine.Valid = false;		// Line moved out of view... 
                        }
                    }
                }
            }
            return (null != line);
        }

        /// <summary>  
        /// Sets the Time Ranges, for max and min time  
        /// </summary>  
        private void SetTimeRange()
        {
            // -1 stands for a previous range that was invalid. It never equals a real range, so
            // the first valid range always raises ValidTimeRangeChanged.
            decimal oldRange = m_validTimeRange.Valid ? m_validTimeRange.Range : -1;
            m_validTimeRange.Valid = false;
            if (0 < m_lines.Count)
            {
                SpectrogramLine line = GetLineSafe(GetLineIndex(Math.Max(0, m_currentRange.First)));
                if (null != line && line.Valid)
                {
                    // The range ends at the end of the newest line, meaning its start timestamp
                    // plus its length, and begins at the start of the oldest line (Last).
                    m_validTimeRange.End = new TimeStamp( line.Timestamp, RSAMath.SafeConvert( line.TimeLength ));
                    SpectrogramLine lastLine = GetLineSafe(GetLineIndex(m_currentRange.Last));
                    if (null != lastLine && lastLine.Valid)
                    {
                        m_validTimeRange.Beginning = lastLine.Timestamp;
                        m_validTimeRange.Valid = true;
                    }
                    // A negative First gives "--" as the bottom time. This matches the note on
                    // BottomOfTraceTime.
                    if (0 <= m_currentRange.First)
                    {
                        TimeStamp reference = ReferenceTimestamp;
                        decimal relativeTime = TimeStamp.Difference(line.MidLineTimestamp, reference);

                        m_bottomTime = m_timeFormatter.GetNumberString(relativeTime)[0] + " " + m_timeFormatter.GetNumberString(relativeTime)[1] + "s";
                    }
                    else
                    {
                        m_bottomTime = "--";
                    }
                }

                // ValidTimeRangeChanged is raised only when the queue holds lines and the span
                // really changed. Clearing the queue leaves the old value without a notice.
                if (m_validTimeRange.Range != oldRange)
                {
                    Changed(ChangeReason.ValidTimeRangeChanged);
                }
            }
        }
        /// <summary>
        /// Determines if the time is within a certain time range.
        /// </summary>
        /// <param name="time">The time to check to determine if it's being covered.</param>
        /// <param name="beforeRange">Determines if the time given is before the time stamp of the first time of the data we have.</param>
        /// <param name="afterRange">Determines if the time given is after the time stamp of the second time or the last time stamp of the available data.</param>
        /// <returns>Returns true if the time is between the earliest and latest time, otherwise returns false.</returns>
        private bool TimeWithinRange(TimeStamp time, out bool beforeRange, out bool afterRange)
        {
            bool haveAvailableData = false;
            afterRange = beforeRange = false;
            if (0 < m_lines.Count)
            {
                haveAvailableData = true;
                // The earliest time is inclusive and the latest exclusive: a time equal to
                // m_latestTime counts as after the range. When the queue is empty, the result is
                // always false and neither flag is set.
                if (TimeStamp.Difference(time, m_earliestTime) < 0)
                {
                    beforeRange = true;
                }
                else if (TimeStamp.Difference(time, m_latestTime) >= 0)
                {
                    afterRange = true;
                }
            }
            if (haveAvailableData && !beforeRange)
            {
                return !afterRange;
            }
            return false;
        }
        /// <summary>  
        /// Gets whether or not the marker line was successful when getting the value.  
        /// </summary>  
        /// <param name="markerNumber">The marker number to work with</param>  
        /// <param name="success">Determines whether or not the get was successful, otherwise returns false</param>  
        private void MarkerGetValueStatus(int markerNumber, bool success)
        {
            if (null != m_markerLines)
            {
                if (success)
                {
                    m_markerLines[markerNumber].NumberGetValueFailures = 0;
                }
                else
                {
                    m_markerLines[markerNumber].NumberGetValueFailures++;
                }
            }
        }

        /// <summary>  
        /// Issue a marker line request.  
        /// </summary>  
        /// <param name="markerNumber">The marker number to work with</param>  
        /// <param name="stickOnLinenumber">Determines if the line should be called out based upon the line number</param>  
        private void IssueMarkerLineRequest(int markerNumber, bool stickOnLinenumber)
        {
            if (null == m_markerLines)
                return;

            // Only the first call issues a request. RequestPending blocks repeats until
            // SetMarkerLineInternal clears it.
            MarkerLine line = m_markerLines[markerNumber];  // Line won't be valid, we just requested it
            if (!line.RequestPending)
            {
                // After more than one failed lookup for this marker, no further requests are
                // issued. The counter resets only when a value is read successfully or the marker
                // line is set again.
                if (1 < line.NumberGetValueFailures)
                    return;

                line.RequestPending = true;
                // Valid here follows stickOnLinenumber. MoveMarkerNextLine passes true so the
                // requested line number stays attached to the marker while the request is
                // outstanding.
                line.Valid = stickOnLinenumber;
                using (ISDB.BeginImplicitTransaction())
                {
                    Changed(ChangeReason.RequestMarkerLine);
                    OutstandingRequestMarkerLineRequest = true;
                }
            }
        }
        /// <summary>  
        /// Clears the marker lines and sets all Valid = false  
        /// </summary>  
        private void ClearMarkerLines()
        {
            if (null != m_markerLines)
            {
                foreach (MarkerLine marker in m_markerLines)
                {
                    marker.Valid = false;
                }
            }
        }
        private SetVal SetRangeOfLinesInternal(LineRange range, bool force, bool silent)
        {
            SetVal retVal;
            using (ISDB.BeginImplicitTransaction())
            {
                retVal = SetVal.NoChange;
                if (!ReadOnly && 0 < range.Range)	// check for inserted line
                {
                    retVal = SetVal.SetWithoutChange;
                    // The stored range and the outstanding flag change only when the range is new
                    // or force is set. A read-only cell raises RangeOfLinesChanged on every call
                    // instead.
                    if (force || m_requestedRange != range)
                    {
                        m_requestedRange = range;
                        if (!silent)
                        {
                            Changed(ChangeReason.RequestRangeOfLines);
                        }
                        OutstandingRequestRangeOfLinesRequest = true;
                    }
                }
                if (ReadOnly)
                {
                    Changed(ChangeReason.RangeOfLinesChanged);
                }
            }
            return retVal;
        }

        /// <summary>  
        /// Sets the marker line number  
        /// </summary>  
        /// <param name="markerNumber">The marker number to work with</param>  
        /// <param name="lineNumber">The line number to know where to draw the marker</param>  
        /// <param name="line">The line of the marker to use</param>  
        /// <param name="markerCellXValue">The output markerCellXValue</param>  
        private void SetMarkerLineInternal(int markerNumber, long lineNumber, SpectrogramLine line, double markerCellXValue)
        {
            if (m_markerLines == null)
                return;

            MarkerLine markerLine = m_markerLines[markerNumber];
            // A negative line number only marks the marker invalid. Line number, XValue and
            // pending state are left as they were.
            if (0 <= lineNumber)
            {
                // Lines in the current range are referenced, not copied, so they follow updates to
                // the queue. Lines from elsewhere are copied into the marker's own buffer and
                // converted to the current Y units.
                if (m_currentRange.InRange(lineNumber))
                {
                    markerLine.ReferenceLine(GetLineSafe(GetLineIndex(lineNumber)));
                    markerLine.Valid = true;
                }
                else if (line != null)
                {
                    markerLine.CopyLine(line, m_yUnits);
                    markerLine.Valid = true;
                }
                else
                {
                    markerLine.Valid = false;
                }
                markerLine.LineNumber = lineNumber;
                markerLine.RequestPending = false;
                markerLine.NumberGetValueFailures = 0;
                markerLine.XValue = markerCellXValue;
            }
            else
            {
                markerLine.Valid = false;
            }
            // Moving the active marker also moves the selected line parameter.
            if (markerNumber == m_activeMarkerNumber)
            {
                SetSelectedLine();
            }
        }
        /// <summary>  
        /// The internal method that checks the currentRange based upon the line number, this will be the selectedLine of the spectrogram.  
        /// </summary>  
        /// <param name="lineNumber">Setting the selectedLineNumber is a special case.  We will set this at the time the line is drawn not when a request is made.  In the meantime, keep the line themed.</param>  
        /// <param name="line">The line to get the sample</param>  
        private void SetSelectedLineInternal(long lineNumber, SpectrogramLine line)
        {
            if (0 <= lineNumber)
            {
                if (m_currentRange.InRange(lineNumber))
                {
                    m_selectedLine.ReferenceLine(GetLineSafe(GetLineIndex(lineNumber)));
                    m_selectedLine.Valid = true;
                }
                else if (null != line)
                {
                    m_selectedLine.CopyLine(line, m_yUnits);
                    m_selectedLine.Valid = true;
                }
                else
                {
                    m_selectedLine.Valid = false;
                }
                m_selectedLine.LineNumber = lineNumber;
                m_selectedLine.RequestPending = false;
                m_selectedLine.NumberGetValueFailures = 0;
            }
            else
            {
                m_selectedLine.Valid = false;
            }
            if (null != m_selectedLineTimeParameter)
            {
                SpectrogramLine line2;
                line2 = GetLine(lineNumber);
                // The selected line time is shown as wall-clock time with microseconds and AM/PM,
                // or as "invalid" when no line exists for that number.
                m_selectedLineTimeParameter.Value = (line2 != null) ? line2.MidLineTimestamp.Time.ToString("hh:mm:ss.ffffff tt") : "invalid";
            }
        }
        /// <summary>  
        /// Moves the marker to a specified number of lines ahead.  When we get to the boundaries of the set, clamp to the last/first line.  If the line does not have a line we need to request it  
        /// </summary>  
        /// <param name="markerNumber">The marker number</param>  
        /// <param name="markerTime">The marker time</param>  
        /// <param name="lineNumberStep">The step to go to the next line number.  a delta -1 is the previous line.</param>  
        /// <returns>True if the new line location was the line number we really wanted.  False if we either got a clamped line or are requesting a new set of lines</returns>  
        private bool MoveMarkerNextLine(int markerNumber, IMarkerXValue markerTime, int lineNumberStep)
        {
            bool retVal = false;
            SpectrogramLine line;
            long lineNumber;
            bool beforeQueueTime, afterQueueTime;
            if (!GetMarkerLine(markerNumber, markerTime, out line, out lineNumber, out beforeQueueTime, out afterQueueTime))
            {
                if (beforeQueueTime)
                {
                    lineNumber = RangeOfLines.Last;
                }
                else
                {
                    lineNumber = RangeOfLines.First;
                }
            }
            lineNumber += lineNumberStep;
            // Stepping below line 0 stops at 0.
            lineNumber = Math.Max(0, lineNumber);
            if (GetMarkerLine(markerNumber, GetPointNumber(lineNumber, 0), out line, out lineNumber, out beforeQueueTime, out afterQueueTime))
            {
                markerTime.XValue = (double)GetRelativeTime(line);
                retVal = true;
            }
            else
            {
                // at the edge of the current range of lines
                // bump over to the next batch of lines
                if (afterQueueTime)
                {
                    lineNumber = RangeOfLines.First;
                }
                else
                {
                    lineNumber = RangeOfLines.Last;
                }

                if (GetMarkerLine(markerNumber, GetPointNumber(lineNumber, 0), out line, out lineNumber, out beforeQueueTime, out afterQueueTime))
                {
                    markerTime.XValue = (double)GetRelativeTime(line);
                    retVal = true;
                }
                else 
                {   // issue line request
                    if (m_markerLines != null)
                    {
                        m_markerLines[markerNumber].LineNumber = lineNumber;
                        IssueMarkerLineRequest(markerNumber, true);
                    }
                }
            }
            return retVal;
        }
        /// <summary>  
        /// Gets the waveform at the marker number  
        /// </summary>  
        /// <param name="markerNumber">The marker number to lookup</param>  
        /// <returns>Returns the waveform at the marker.  Otherwise returns null</returns>  
        private IWaveform GetWaveformAtMarker(int markerNumber)
        {
            IWaveform waveform = null;
            if (null == m_markerLines)
                return waveform;

            MarkerLine markerLine = m_markerLines[markerNumber];
            if (markerLine.Valid)
            {
                // The marker's line is copied into one shared waveform, so each search overwrites
                // the previous one.
                markerLine.Line.GetWaveform(m_markerSearchWaveform);
                waveform = m_markerSearchWaveform;
            }
            return waveform;
        }
        /// <summary>  
        /// Handles the case when the active marker changes  
        /// </summary>  
        /// <param name="sender">The sender changing the marker</param>  
        /// <param name="e">The event arugment</param>  
        private void OnActiveMarkerChanged(object sender, EventArgs e)
        {
            // With no markers set, the active marker is always -1, meaning the spectrum offset
            // drives the selection.
            if (m_markers != null) // for testing.
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    IMarkerParameter marker = m_markers.ActiveMarker;
                    if (null != marker)
                    {
                        ActiveMarkerNumber = marker.MarkerNumber;
                    }
                    else
                    {
                        ActiveMarkerNumber = -1;
                    }
                }
            }
            else
            {
                ActiveMarkerNumber = -1;
            }
        }
        /// <summary>  
        /// Active Marker Number Property  
        /// </summary>  
        private int ActiveMarkerNumber
        {
            get { return m_activeMarkerNumber; }
            set
            {
                // The selection is recomputed only when the active marker actually changes.
                if (m_activeMarkerNumber != value)
                {
                    m_activeMarkerNumber = value;
                    SetSelectedLine();
                }
            }
        }
        private void SetSelectedLine()
        {
            if (m_selectedLineParameter != null)
            {
                // An active marker drives the selection. Without one, the spectrum offset line is
                // used. Negative results are shown as line 0.
                long selectedLine = -1;
                if (0 <= m_activeMarkerNumber)
                {
                    selectedLine = GetActiveMarkerLineNumber();
                }
                else
                {
                    selectedLine = GetSpecanOffsetLine();
                    m_specanOffsetLine = selectedLine;
                }
                m_selectedLineParameter.Value = Math.Max(0, selectedLine);
            }
        }
        private long GetActiveMarkerLineNumber()
        {
            long value = -1;
            if (null == m_markerLines)
                return value;

            MarkerLine markerLine = m_markerLines[m_activeMarkerNumber];
            if (null != markerLine)
            {
                value = markerLine.LineNumber;
            }
            return value;
        }
        private long GetSpecanOffsetLine()
        {
            long selectedLine = 0;
            decimal specanOffset = GetSpecanOffset();
            m_specanOffsetTimestamp = new TimeStamp( m_referenceTimestamp, specanOffset );

            long lineIndex = 0;
            // This walks from the newest line toward older ones. It stops at the line containing
            // the offset time, at the first line the offset does not precede, or at a line that
            // starts a record. If it runs out of lines, it returns the last line it visited, or 0
            // when the queue is empty.
            while(true)
            {
                SpectrogramLine line = GetLineSafe( GetLineIndex( lineIndex ));
                if (null == line)
                    break;

                selectedLine = lineIndex;
                bool beforeAfter;
                if ( line.ContainsTime(m_specanOffsetTimestamp, out beforeAfter) ||  
                     ( beforeAfter == false ) || 
                     line.FirstInRecord)
                {
                    break;
                }
                lineIndex++;

            }

	        return selectedLine;
        }

        private decimal GetSpecanOffset()
        {
            decimal specanOffset = 0;
            if ( null != m_timing )
            {
                // In Analysis mode the general offset is used. In any other mode the spectrum
                // offset is used. Without timing parameters the offset is 0.
                if( m_timing.SpectrumMode.Value == SpectrumAnalysisTimeMode.Common )
                {
                    specanOffset = m_timing.Offset.ValueDecimal;
                }
                else
                {
                    specanOffset = m_timing.SpectrumOffset.ValueDecimal;
                }
            }
            return specanOffset;
        }

#endregion
        /// <summary>  
        /// Sets the Y units for the trace.  
        /// </summary>  
        /// <param name="units">The type of units associated with the trace</param>  
        public void InitializeYUnits(UnitsType units)
        {
            InternalSetYUnits(units);
        }
        private void InternalSetYUnits(UnitsType units)
        {
            m_yUnits = units;
            m_markerSearchWaveform.SetYUnits(units);
        }
        /// <summary>  
        /// Internal method for getting the Line of the spectrogrphic waveform cell.  
        /// </summary>  
        /// <param name="index">The index of the trace</param>  
        /// <returns>Returns the line given the index of the trace.  Otherwise returns null.</returns>  
        private SpectrogramLine GetLineSafe(int index)
        {
            SpectrogramLine result = null;
            // Indexes outside the queue, or any exception raised by the queue, give null rather
            // than an error.
            try
            {
                if (0 <= index)
                {
                    result = m_lines[index];
                }
            }
            catch(Exception)
            {	
                result = null;
            }
            return result;
        }
        /// <summary>  
        /// Sets the tiem formattedNumber  
        /// </summary>  
        /// <param name="attributes">the HI attributes that will be used to get the formatted number</param>  
        public void SetTimeDisplayAttributes(DisplayAttributes attributes)
        {
            m_timeFormattedNumber.UnitsPrefix = attributes.UnitsPrefix;
            m_timeFormattedNumber.RoundingMode = attributes.RoundingMode;
            m_timeFormattedNumber.NumberDigits = attributes.NumberRoundingDigits;
        }

        /// <summary>  
        /// Sets the Frequency formattedNumber  
        /// </summary>  
        /// <param name="attributes">the HI attributes that will be used to get the formatted number</param>  
        public void SetFrequencyDisplayAttributes(DisplayAttributes attributes)
        {
            m_freqFormattedNumber.UnitsPrefix = attributes.UnitsPrefix;
            m_freqFormattedNumber.RoundingMode = attributes.RoundingMode;
            m_freqFormattedNumber.NumberDigits = attributes.NumberRoundingDigits;
        }

        /// <summary>  
        /// Sets the Y-axis formattedNumber  
        /// </summary>  
        /// <param name="attributes">The HI attributes that will be used hte format the number</param>  
        public void SetYDisplayAttributes(DisplayAttributes attributes)
        {
            m_yFormattedNumber.UnitsPrefix = attributes.UnitsPrefix;
            m_yFormattedNumber.RoundingMode = attributes.RoundingMode;
            m_yFormattedNumber.NumberDigits = attributes.NumberRoundingDigits;

	        // A change of base units converts every line in the current range and every marker
	        // line to the new units before notifying.
	        if ( m_yUnits != attributes.BaseUnits )
	        {
		        InternalSetYUnits( attributes.BaseUnits );
                // The loop uses the raw First. Negative line numbers give negative indexes, which
                // GetLineSafe skips.
                if (0 < m_currentRange.Range)
                {
                    for (long index = m_currentRange.First; index <= m_currentRange.Last; index++)
                    {
                        SpectrogramLine line = GetLineSafe(GetLineIndex(index));
                        if (line != null)
                        {
                            line.Units = m_yUnits;
                        }
                    }
                    if (m_markerLines != null)
                    {
                        foreach (MarkerLine marker in m_markerLines)
                        {
                            SpectrogramLine line = marker.Line;
                            if (line != null)
                            {
                                line.Units = m_yUnits;
                            }
                        }
                    }
                }
                Changed(ChangeReason.ValueChanged);
                FireIMarkerTraceValueChanged();
	        }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Member Variables
        /// </summary>
        const string saveType = "SpectrogramResult";
        static string currentRangeFirstElementName = "RangeFirst";
        static string currentRangeLastElementName = "RangeLast";
        static string triggerLineElementName = "TriggerLine";
        static string numLinesElementName = "NumLines";
        static string refTimestampElementName = "RefTimestamp";
        static string earliestTimestampElementName = "EarliestTS";
        static string latestTimestampElementName = "LatestTS";
        static string currentRecordsetIdElementName = "CurrentRS";
        static string linesCollectionName = "Lines";
        static string linesElementName = "Line";
        private int m_requestedRangeChanged;
        private SpectrogramLineCircularQueue m_lines;   // use a circular queue as our structure to hold the spectrogram lines
        private ArrayList m_unusedLines = new ArrayList();
        private MarkerLine[] m_markerLines;
        private IMarkers m_markers;
        /// <summary>
        /// -1 means no marker is active, and the spectrum offset then drives the selected line.
        /// </summary>
        private int m_activeMarkerNumber = -1;
        /// <summary>
        /// -1 means the offset time was not found in the current batch of lines.
        /// </summary>
        private long m_specanOffsetLine = -1;
        private int m_numberInsertedLines;
        private int m_numMarkersLinesSet;
        /// <summary>
        /// This value is not written by Save. Restore rebuilds it from the lines' FirstInRecord
        /// flags.
        /// </summary>
        private int m_numLinesPerRecord = 1;    // this member is not saved across plugin switches
        private LineRange m_requestedRange;
        private LineRange m_currentRange;
        private long m_triggerLine;
        private int m_numLines;
        private TimeRange m_validTimeRange = new TimeRange(0);
        private long m_selectedLineNumber;
        private MarkerLine m_selectedLine;
        private TimeStamp m_referenceTimestamp;
        private TimeStamp m_earliestTime;
        private TimeStamp m_latestTime;
        private TimeStamp m_specanOffsetTimestamp;
        private bool m_specanOffsetPrecedes;
        private int m_currentRecordsetId = -1;
        private string m_measurementId;
        private IFeatureSearch m_freqSearchHelper;
        private INumericParameter m_selectedLineParameter;
        private IStringParameter m_selectedLineTimeParameter;
        private INumericParameter m_lineOffsetParameter;
        private IAnalysisTimingParameters m_timing;
        private ImplicitXSpectrumWaveform m_markerSearchWaveform;
        /// <summary>  
        /// The outstanding request flags  
        /// </summary>  
        private bool m_rolRequest, m_mlRequest, m_selLineRequest, m_clearRequest, m_autoScaleRequest;
        private EventHandler ValueChangedEvent2;
        private IProcessedTraceParameters m_trace;  // need a trace object to centralize around

        // These member values aren't too useful on their own.  They are mostly for the UI and aren't saved 
        // with the measurement.
        private UnitsType m_yUnits;
        string m_bottomTime;
        static MarkerTraceXUnits[] s_xUnits = new MarkerTraceXUnits[] { new MarkerTraceXUnits(MarkerX.Frequency), new MarkerTraceXUnits(MarkerX.Time) };
        IsdbNotifyHelper m_helper = new IsdbNotifyHelper();
        /// <summary>  
        /// Formatted numbers  
        /// </summary>  
        FormattedDoubleNumber m_timeFormattedNumber = new FormattedDoubleNumber(), m_freqFormattedNumber = new FormattedDoubleNumber(), m_yFormattedNumber = new FormattedDoubleNumber();
        static FormattedDecimalNumber m_timeFormatter;
        #region Event Members
        /// <summary>
        /// Completes a line insertion and its transaction when disposed
        /// </summary>
        private class InsertLineFinish : IDisposable
        {
            private SpectrogramWaveformCell m_parent = null;
            private IDisposable m_transaction = null;

            public InsertLineFinish(SpectrogramWaveformCell parent, IDisposable transaction)
            {
                m_parent = parent;
                m_transaction = transaction;
            }

            #region IDisposable Members

            /// <summary>
            /// The completion step runs before the transaction is disposed, so its range updates
            /// and change notices happen inside the same transaction as the inserted lines.
            /// </summary>
            public void Dispose()
            {
                m_parent.LineInsertComplete();
                m_transaction.Dispose();
            }

            #endregion
        }
        /// <summary>
        /// Completes the setting of the requested range and its transaction when disposed
        /// </summary>
        private class SetRequestedRangeFinish : IDisposable
        {
            private SpectrogramWaveformCell m_parent = null;
            private IDisposable m_transaction = null;

            public SetRequestedRangeFinish(SpectrogramWaveformCell parent, IDisposable transaction)
            {
                m_parent = parent;
                m_transaction = transaction;
            }

            #region IDisposable Members

            /// <summary>
            /// SetRequestedRangeComplete runs inside the transaction, before it is disposed.
            /// </summary>
            public void Dispose()
            {
                m_parent.SetRequestedRangeComplete();
                m_transaction.Dispose();
            }

            #endregion
        }
        private class SetMarkerLineFinish : IDisposable
        {
            private SpectrogramWaveformCell m_parent = null;
            private IDisposable m_transaction = null;

            public SetMarkerLineFinish(SpectrogramWaveformCell parent, IDisposable transaction)
            {
                m_parent = parent;
                m_transaction = transaction;
            }

            #region IDisposable Members

            /// <summary>
            /// Marker listeners are notified inside the transaction, and only if at least one
            /// marker line was set.
            /// </summary>
            public void Dispose()
            {
                m_parent.SetMarkerLineComplete();
                m_transaction.Dispose();
            }

            #endregion
        }
        #endregion
        #endregion

        #region MarkerLine helper class
        /// <summary>
        /// Class to host the spectrogram line and some associates of the line.
        /// </summary>
        private class MarkerLine : IMarkerLineInternal
        {
            /// <summary>
            /// Constructor for the class that takes a marker argument and a parent cell
            /// </summary>
            /// <param name="marker">The marker that is going to be associated with this marker</param>
            /// <param name="parent">The parent cell that contains this marker</param>
            public MarkerLine(IMeasurementMarkerParameter marker, Cell parent)
            {
                m_marker = marker;
                m_parent = parent;
            }
            /// <summary>
            /// Marker accessor
            /// </summary>
            public IMeasurementMarkerParameter Marker
            {
                get { return m_marker; }
            }
            /// <summary>
            /// Valid mutator/accessor
            /// </summary>
            public bool Valid
            {
                get 
                {
                    bool value;
                    using (m_parent.ISDB.BeginImplicitTransaction())
                    {
                        value = m_valid;
                    }
                    return value;
                }
                set
                {
                    using (m_parent.ISDB.BeginImplicitTransaction())
                    {
                        m_valid = value;
                        // Marking the line invalid also clears XValue, so GetMarkerLine can never
                        // match this entry by time.
                        if (!m_valid)
                        {
                            m_xValue = double.NaN;
                        }
                    }
                }
            }
            /// <summary>
            /// Line number accessor/mutator
            /// </summary>
            public long LineNumber
            {
                get
                {
                    long value;
                    using (m_parent.ISDB.BeginImplicitTransaction())
                    {
                        value = m_lineNumber;
                    }
                    return value;
                }
                set
                {
                    using (m_parent.ISDB.BeginImplicitTransaction())
                    {
                        m_lineNumber = value;
                    }
                }
            }
            /// <summary>
            /// Timestamp accessor
            /// </summary>
            public TimeStamp Timestamp
            {
                get { return m_line.MidLineTimestamp; }
            }
            /// <summary>
            /// Accessor for the line - returns the copied line if there is no referenced line
            /// </summary>
            internal SpectrogramLine Line
            {
                // A referenced line lives in the circular queue and may be reused or marked
                // invalid there. The copied buffer belongs to this marker alone.
                get
                {
                    // NOTE - a reference is a reference to the line in the SpectrogramLineCircularQueue.  Values there may come and go (some will be flagged invalid).
                    if (null != m_lineRef)
                    {
                        return m_lineRef;
                    }
                    return m_line;
                }
            }
            /// <summary>
            /// Sets the line with the line given
            /// </summary>
            /// <param name="line">The line to use for the function</param>
            /// <param name="unitsTo">The unit that we are converting to</param>
            internal void CopyLine(SpectrogramLine line, UnitsType unitsTo)
            {
                m_line.CopyFrom(line, unitsTo);
                m_lineRef = null;
            }

            /// <summary>
            /// Sets the Reference Line
            /// </summary>
            /// <param name="line">The line that is being referenced</param>
            internal void ReferenceLine(SpectrogramLine line) { m_lineRef = line; }
            /// <summary>
            /// XValue Accessor/mutator
            /// </summary>
            internal double XValue
            {
                get { return m_xValue; }
                set { m_xValue = value; }
            }

            /// <summary>
            /// Member Variables
            /// </summary>
            public bool RequestPending;
            /// <summary>
            /// Counts failed value reads. IssueMarkerLineRequest stops requesting after more than
            /// one.
            /// </summary>
            public int NumberGetValueFailures;  // limit the number of requests for a lines that do not exist in our set.

            private Cell m_parent;
            private IMeasurementMarkerParameter m_marker;
            private bool m_valid = false;
            private SpectrogramLine m_line = new SpectrogramLine();
            private SpectrogramLine m_lineRef;
            /// <summary>
            /// -1 means no line has been assigned yet.
            /// </summary>
            private long m_lineNumber = -1;
            private double m_xValue = double.NaN;
        }
        #endregion
    }
}
