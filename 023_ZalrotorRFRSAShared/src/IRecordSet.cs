using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A set of acquired records.
    /// </summary>
    public interface IRecordSet : IDisposable
    {
        /// <summary>
        /// Capacity of the set.
        /// </summary>
        int Size { get; }

        /// <summary>
        /// Number of records actually held, which can be below Size.
        /// </summary>
        int NumRecords { get; }

        /// <summary>
        /// Measurement that requested this set.
        /// </summary>
        string MeasurementId { get; }

        /// <summary>
        /// Returns the record with the given number.
        /// </summary>
        IRecord GetRecord(int recordNumber);

        /// <summary>
        /// Returns the most recent record.
        /// </summary>
        IRecord GetLatestRecord();

        /// <summary>
        /// Record set number.
        /// </summary>
        int ID { get; }
    }
}
