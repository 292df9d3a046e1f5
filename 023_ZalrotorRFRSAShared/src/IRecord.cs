/*
 * Describes one acquired record, identified within its record set, with its timing, status
 * conditions and place in a FastFrame group; it is disposable.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A single acquired record.
    /// </summary>
    public interface IRecord : IDisposable
    {
        /// <summary>
        /// ID and RecordSetID both have setters, unlike the rest, so a holder can renumber the
        /// record.
        /// </summary>
        int ID { get; set; }

        int RecordSetID { get; set; }

        IStatusCondition[] StatusConditions { get; }

        object GetDataSettingsObject();

        double Length { get; }

        double PreAcquisitionLength { get; }

        double PostAcquisitionLength { get; }

        decimal TriggerPosition { get; }

        TimeStamp Timestamp { get; }

        int RecordGroup { get; }

        int FastFrameID { get; }

        int NumberRecordsInFastFrame { get; }

        int FastFrameRecordID { get; }

        bool RealTime { get; }
    }
}
