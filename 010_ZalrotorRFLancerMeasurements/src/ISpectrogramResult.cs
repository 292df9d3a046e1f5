using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Public interface for Spectrogram measurement time domain buffers
    /// </summary>
    public interface ISpectrogramResult : IResult, IDisposed2
    {
        #region Public Result Properties
        /// <summary>
        /// The line number of the first trigger after device started aquiring IQ data
        /// </summary>
        long TriggerLineNumber { get; }
        /// <summary>
        /// The unique line number ID of the selected line
        /// Auto incrementing ID, never repeats
        /// </summary>
        /// value set to -1 if invalid
        long SelectedLineNumber { get; set; }
        /// <summary>
        /// The time of the selected line
        /// </summary>
        /// value set to negative min value if invalid
        decimal SelectedLineNumberTime { get; }
        /// <summary>
        /// The range of line ids currently in memory
        /// </summary>
        LineRange RangeOfLines { get; }
        /// <summary>
        /// The time of the oldest to the newest line in the memory
        /// </summary>
        /// Time is seconds
        decimal ValidTimeRange { get; }
        /// <summary>
        /// The time of the oldest to the newest line in memory
        /// </summary>
        /// Formatted String
        string ValidTimeRangeAsString { get; }

        /// <summary>
        /// Returned as preformatted text, like ValidTimeRangeAsString, so callers cannot compute
        /// with it.
        /// </summary>
        string BottomOfTraceTime { get; }
        /// <summary>
        /// The number of lines per record.
        /// </summary>
        int NumberOfLinesPerRecord { get; }

        TimeStamp ReferenceTimestamp { get; }
        int CurrentRecordSetId { get; }

        /// <summary>
        /// Takes a unique line ID from RangeOfLines, not a position in a buffer.
        /// </summary>
        SpectrogramLine GetLine(long lineNumber);
        string[] RelativeTimeString(SpectrogramLine line);
        #endregion

        /// <summary>
        /// Settable flag that an auto scale is pending for this result.
        /// </summary>
        bool OutstandingRequestAutoScale { get; set; }

        event EventHandler TriggerLineNumberChanged;
        event EventHandler SelectedLineNumberChanged;
        event EventHandler SelectedLineNumberTimeChanged;
        event EventHandler RangeOfLinesChanged;
        event EventHandler ValidTimeRangeChanged;
        event EventHandler NewLines;
        event EventHandler ValueChanged;
        /// <summary>
        /// Separate from NewLines so that handlers can tell data restored by a recall apart from
        /// live insertion.
        /// </summary>
        event EventHandler Recalled;
    }

    /// <summary>
    /// Internal plugin interface
    /// </summary>
    public interface ISpectrogramResultInternal : ISpectrogramResult, IResult, IDisposed2
    {
        #region Private Result Setter Methods
        /// <summary>
        /// Setter half of the contract; only the owning plug-in should call these members, while
        /// views use ISpectrogramResult.
        /// </summary>
        void ResetNumberLines(bool silentClear);
        void SetNumberOfLinesPerRecord(int numLinesPerRecord);
        void SetTriggerLineNumber(long lineNumber);
        /// <summary>
        /// Returns an IDisposable scope, so InsertLine calls belong inside a using block that this
        /// call opens.
        /// </summary>
        IDisposable BeginInsertLine(TimeStamp referenceTimestamp, TimeStamp earliestTime, TimeStamp latestTime, AcquisitionTimeSpan timeSpan);
        void InsertLine(SpectrogramLine line);
        void SetCurrentRecordSetId(int id);
        #endregion

        #region RequestedRange
        /// <summary>
        /// The currently requested range based on the displayed range and the scale requested.  
        /// </summary>
        /// <remarks>Set internally from the presenter</remarks>
        LineRange RequestedValidRange { get; }
        /// <summary>
        /// Scoped like BeginInsertLine; fill the range with SetRequestedLineInRange before the
        /// scope is disposed.
        /// </summary>
        IDisposable BeginSetRequestedRange(TimeStamp referenceTimeStamp, TimeStamp earliestTime, TimeStamp latestTime, LineRange newRange);
        /// <summary>
        /// Reports its outcome as a SetVal for each line, so a caller can check each line inside
        /// the range.
        /// </summary>
        SetVal SetRequestedLineInRange(long lineNumber, SpectrogramLine line);
        #endregion

        #region Marker Lines
        IMarkerLineInternal[] MarkerLines { get; }
        /// <summary>
        /// Opens a scope for one or more SetMarkerLine calls.
        /// </summary>
        IDisposable BeginSetMarkerLine();
        /// <summary>
        /// The marker number indexes MarkerLines.
        /// </summary>
        SetVal SetMarkerLine(int markerNumber, long lineNumber, SpectrogramLine line);
        #endregion

        #region SelectedLine
        void SetSelectedLine(long lineNumber, SpectrogramLine line);
        #endregion

        void SetReferenceTimestamp(TimeStamp reference);

        /// <summary>
        /// While true, stored lines are held as they are; check it before inserting new lines.
        /// </summary>
        bool Frozen { get; }
        bool LineValid(long lineNumber);
        void Clear(bool silent);

        /// <summary>
        /// Returns a SetVal; when silent is true, change events are meant to be held back.
        /// </summary>
        SetVal ResetRangeOfLines(bool silent);
        #region Request Range Of Lines
        /// <summary>
        /// Outstanding Request to Update the Range Of Lines
        /// Set to True from analysis.  Could be this is a single
        /// or combination of reasons to update
        /// </summary>
        bool OutstandingRequestRangeOfLinesRequest { get; set; }
        #endregion

        #region Request Marker Line
        /// <summary>
        /// Outstanding request to set a marker line
        /// </summary>
        bool OutstandingRequestMarkerLineRequest { get; set; }
        #endregion

        #region Clear
        /// <summary>
        /// Request that the Clear be preformed for this measurement
        /// </summary>
        /// <remarks>This is reset durring WriteIQAcqFrame</remarks>
        bool OutstandingRequestClear { get; set; }
        /// <summary>
        /// Distinct from RequestedValidRange, which follows the displayed range and scale.
        /// </summary>
        LineRange ValidRange { get; }

        /// <summary>
        /// Reads and clears the changed flag in one call, so a second call returns false until the
        /// range changes again.
        /// </summary>
        bool CheckAndResetRequestedRangeChanged();
        void RequestedRangeInProcess();
        void AppearChanged();
        #endregion

        #region Refresh 
        bool OutstandingSelectedLineNumberChangedRequest { get; set; }
        /// <summary>
        /// Raised to ask the analysis to supply the lines for the requested range.
        /// </summary>
        event EventHandler RequestRangeOfLines;
        event EventHandler RequestMarkerLine;
        #endregion
    }
}
