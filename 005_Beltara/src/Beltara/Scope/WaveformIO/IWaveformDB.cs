using System.Runtime.Serialization;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Waveform database, that is 2D only.  This is an object
    /// which represents collected data that has been collected
    /// over precise vertical and horizontal bin divisions, as
    /// in a spectrum or spectrogram/histogram type of analyses.
    /// </summary>
    public interface IWaveformDB : ISerializable
    {
        /// <summary>
        /// Both axes share IWaveformDBDirection.
        /// </summary>
        IWaveformDBDirection Horizontal { get; }
        IWaveformDBDirection Vertical { get; }

        /// <summary>
        /// The vertical index comes first, then the horizontal index.
        /// </summary>
        ulong this[long vIndex, long hIndex] { get; set; }

        /// <summary>
        /// string name of the source / description of how the data
        /// in this waveform database object is obtained
        /// </summary>
        string SourceName { get; set; }

        /// <summary>
        /// The number of times the data for this file has been
        /// written to.
        /// </summary>
        ulong WriteCount { get; set; }
    }
}
