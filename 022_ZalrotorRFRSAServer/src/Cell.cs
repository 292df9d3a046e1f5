using System;

#region Hookup to parameters package

using Zalrotor.RF.RSA.Shared;

#endregion


namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Supplies the result limits a search can draw its sources from.
    /// </summary>
    public delegate ResultLimitInformation[] SearchSourcesDelegate();

    /// <summary>
    /// Indicates why a CellChanged notification was fired.
    /// </summary>
    [Flags]
    public enum ChangeReason
    {
        /// <summary>
        /// Nothing funny happened, all the same or 
        /// incorrect change was made.
        /// </summary>
        NoChange = 1,
        /// <summary>
        /// The cell value changed.
        /// </summary>
        ValueChanged = (1 << 1),
        /// <summary>
        /// The default value changed.
        /// </summary>
        DefaultChanged = (1 << 2),
        /// <summary>
        /// A child cell changed
        /// </summary>
        ChildChanged = (1 << 3),
        /// <summary>
        /// The cell is being disposed.
        /// </summary>
        Disposed = (1 << 4),
        /// <summary>
        /// These are for allowing cells to create their
        /// own change reasons
        /// 
        /// i.e.
        /// 
        /// public static ChangeReason OpenFileChanged = ChangeReason.Change1;
        /// </summary>
        Change1 = (1 << 5),
        /// <summary>
        /// Change1 through Change19 occupy bits 5 to 23 and are free for cell-specific reasons.
        /// </summary>
        Change2 = (1 << 6),
        Change3 = (1 << 7),
        Change4 = (1 << 8),
        Change5 = (1 << 9),
        Change6 = (1 << 10),
        Change7 = (1 << 11),
        Change8 = (1 << 12),
        Change9 = (1 << 13),
        Change10 = (1 << 14),
        Change11 = (1 << 15),
        Change12 = (1 << 16),
        Change13 = (1 << 17),
        Change14 = (1 << 18),
        Change15 = (1 << 19),
        Change16 = (1 << 20),
        Change17 = (1 << 21),
        Change18 = (1 << 22),
        Change19 = (1 << 23),

        /// <summary>
        /// Bit 24 is the highest reason defined here.
        /// </summary>
        Incremented = (1 << 24)

    }

    /// <summary>
    /// Priority level of Cell change events
    /// </summary>
    public enum NotifyPriority : int
    {
        /// <summary>
        /// A Cell internal to the library - use discouraged
        /// </summary>
        StatePriority = 150,
        /// <summary>
        /// Priority for timed-out or cancelled operations.
        /// </summary>
        CutoffPriority = 100,
        /// <summary>
        /// Priority for a UI event
        /// </summary>
        UIPriority = 50,
        /// <summary>
        /// The maximum priority value
        /// </summary>
        MaxPriority = 200,
        /// <summary>
        /// The minimum priority value
        /// </summary>
        MinPriority = 1,
        /// <summary>
        /// The default priority for a state event - use discouraged
        /// </summary>
        UseDefaultStatePriority = 150,
        /// <summary>
        /// The default priority for a UI event
        /// </summary>
        UseDefaultUIPriority = 50,
    }

    /// <summary>
    /// Notification scheduling Policy for Cell change events.
    /// </summary>
    public enum NotifyPolicy : int
    {
        /// <summary>
        /// No events are notified - Not part of future state
        /// </summary>
        NotifyNone = 0,
        /// <summary>
        /// Events are notified to all listeners immediately (upon change).
        /// Part of future state.
        /// </summary>
        NotifyImmediate = 1,
        /// <summary>
        /// Events are queued and notified all at once by the server - This is key to future state
        /// </summary>
        NotifyAll = 2,
    };

    /// <summary>
    /// Dump reason
    /// </summary>
    public enum DumpReason
    {
        /// <summary>
        /// Dumping out dependent cells
        /// </summary>
        DumpDependents,
        /// <summary>
        /// Dumping out depent cells
        /// </summary>
        DumpDependees,
        /// <summary>
        /// Dumping out the contents of the cell
        /// </summary>
        DumpContents,
        /// <summary>
        /// Dumping out the hierarchies 
        /// </summary>
        DumpHierarchy
    };

    /// <summary>
    /// Collection change notification cell Notification policy
    /// </summary>
    public enum CollectionNotifyPolicy : int
    {
        /// <summary>
        /// A Notification request will be sent when a cell is added or deleted.
        /// </summary>
        AddDeleteNotify = 0,

        /// <summary>
        /// A Notification request will be sent when a cell is Added or Deleted, along with
        /// all of its child cells (if any).
        /// </summary>
        AllNotify = 1
    };



}
