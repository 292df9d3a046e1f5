namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A description of how to process a number value in a table.
    /// </summary>
    public interface IValueInformation
    {
        /// <summary>
        /// True when values are absolute; false means relative, which
        /// ITableInformation.SupportRelative governs.
        /// </summary>
        bool Absolute { get; set; }

        /// <summary>
        /// Column heading shown for this value.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// True when the table is sorted on this value.
        /// </summary>
        bool Sort { get; }

        /// <summary>
        /// Lowest allowed entry, in Units.
        /// </summary>
        double Minimum { get; }

        /// <summary>
        /// Highest allowed entry, in Units.
        /// </summary>
        double Maximum { get;}

        /// <summary>
        /// Units of the entries, Minimum and Maximum.
        /// </summary>
        UnitsType Units { get; }

        /// <summary>
        /// Metric prefix used when displaying entries.
        /// </summary>
        MetricPrefix UnitsPrefix { get; }

        /// <summary>
        /// Rounding applied for display.
        /// </summary>
        RoundMode RoundingMode { get; }

        /// <summary>
        /// Number of digits displayed.
        /// </summary>
        int NumberDigits { get; }

        /// <summary>
        /// Whether equal entries may appear in this column.
        /// </summary>
        bool DuplicatesAllowed { get; }
    }
}
