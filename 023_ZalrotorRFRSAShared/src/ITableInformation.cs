namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Describes the layout and limits of an editable table.
    /// </summary>
    public interface ITableInformation
    {
        /// <summary>
        /// Whether the number of segments is limited, by MaxNumberSegments.
        /// </summary>
        bool LimitSegments { get; }

        /// <summary>
        /// Whether relative values are allowed.
        /// </summary>
        bool SupportRelative { get; }

        /// <summary>
        /// Number of value columns, up to three.
        /// </summary>
        int NumberColumns { get; }

        /// <summary>
        /// Upper bound on the number of points.
        /// </summary>
        int MaxNumberPoints { get; }

        /// <summary>
        /// Lower bound on the number of points.
        /// </summary>
        int MinNumberPoints { get; }

        /// <summary>
        /// Upper bound on the number of segments.
        /// </summary>
        int MaxNumberSegments { get; }

        /// <summary>
        /// Rules for the first column.
        /// </summary>
        IValueInformation Val1Information { get; }

        /// <summary>
        /// Rules for the second column.
        /// </summary>
        IValueInformation Val2Information { get; }

        /// <summary>
        /// Rules for the third column; used only when there are three columns.
        /// </summary>
        IValueInformation Val3Information { get; }
    }
}
