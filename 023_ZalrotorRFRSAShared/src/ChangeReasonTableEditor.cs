using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Represents the reasons reported when the table editor value changes
    /// </summary>
    [Flags]
    public enum changeReasonTableEditor
    {
        /// <summary>
        /// Notified when mark values change
        /// </summary>
        ValueChanged = 0,
        /// <summary>
        /// Notified when mark values change in real time
        /// </summary>
        RealTimeValueChanged,
        /// <summary>
        /// Notified when segment selection changes
        /// </summary>
        SelectedIndexChanged,
        /// <summary>
        /// Notified when selected item is changed like X, Uplimit amplitude,Lowerlimit amplitude.
        /// </summary>
        SelectedSubitemPosChanged,
        /// <summary>
        /// Notified when selected segment is changed like segment 1, segment2.....
        /// </summary>
        SelectedSegmentIndexChanged,
        /// <summary>
        /// Notified when InsertMode is selected or deselected.
        /// </summary>
        InsertModeChecked,
        /// <summary>
        /// notified when SelectedLimitType is changed.
        /// </summary>
        SelectedLimitTypeChanged,
        /// <summary>
        /// Notified when all points are selected.
        /// </summary>
        SegemntIsFullPoints,
        /// <summary>
        /// Notified when only one point is seleted.
        /// </summary>
        SegmentIsFewToDeletePoint,
        /// <summary>
        /// Notified when the total point number is changed.
        /// </summary>
        PointsNumChanged,
        /// <summary>
        /// Notify that there are too many points.
        /// </summary>
        TooManyPoints,
        /// <summary>
        /// Notify that there is something to undo.
        /// </summary>
        UndoAvailableChanged,
        /// <summary>
        /// Notify that clipped value is out of range.
        /// </summary>
        ClippedValueOutOfRange,
        /// <summary>
        /// Notify that detected value is out of range.
        /// </summary>
        DetectedValueOutOfRange,
        /// <summary>
        /// Notify that the table is edited and needs to refresh the display.
        /// </summary>
        EditDoneToRefreshDisplay,
        /// <summary>
        /// Notify that the key value is duplicated with the neighbour.
        /// </summary>
        SortKeyValIsDuplicated,
        /// <summary>
        /// Notify that the key value is duplicated with the neighbour after adjusting.
        /// </summary>
        SortKeyValIsDuplicatedAfterAdjusted
    }
}
