namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Used to convey info about measurement results recordsets
    /// </summary>
    public class RecordSetInformation
    {
        /// <summary>
        /// The unique identifier of the measurement that the recordset is associated with
        /// </summary>
        public string MeasurementId;
        /// <summary>
        /// The size of the recordset if the measurement is record, or the maximum record size it could be
        /// </summary>
        public int RecordSetSize;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="measurementId">The unique identifier of the measurement that the recordset is associated with</param>
        /// <param name="recordSetSize">The size of the recordset if the measurement is record, or the maximum record size it could be</param>
        public RecordSetInformation(string measurementId, int recordSetSize)
        {
            // Both values are stored as given; no check is made on the identifier or the size.
            MeasurementId = measurementId;
            RecordSetSize = recordSetSize;
        }
    }
}
