using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// The record sets held by a source, with the means to save, restore and export them.
    /// </summary>
    public interface IRecordSetCollection : IDisposable
    {
        /// <summary>
        /// Number of record sets held.
        /// </summary>
        int NumRecordSets { get; }

        /// <summary>
        /// Number of the first record set held.
        /// </summary>
        int FirstRecordSet { get; }

        /// <summary>
        /// Number of the last record set held.
        /// </summary>
        int LastRecordSet { get; }

        /// <summary>
        /// Returns the set with the given number, from FirstRecordSet through LastRecordSet.
        /// </summary>
        IRecordSet GetRecordSet(int recordSetNumber);

        /// <summary>
        /// Returns the most recent set.
        /// </summary>
        IRecordSet GetLatestRecordSet();

        /// <summary>
        /// Loads sets from a file; returns false on failure.
        /// </summary>
        bool Restore(string fileName);

        /// <summary>
        /// Saves the sets in the given inclusive number range; returns false on failure.
        /// </summary>
        bool Save(string fileName, int startRecordSetNumber, int endRecordSetNumber);

        /// <summary>
        /// Exports the sets in the given range; returns false on failure.
        /// </summary>
        bool Export(string fileName, int startRecordSetNumber, int endRecordSetNumber);
    }
}
