using System;
using System.Runtime.CompilerServices;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// interface to x/y vertical
    /// </summary>
    public interface INormalizedVertical
    {
        /// <summary>
        /// position
        /// </summary>
        double Position
        {
            set;
            get;
        }

        /// <summary>
        /// Units
        /// </summary>
        string Units
        {
            set;
            get;
        }
    }

    /// <summary>
    /// Disposable because it may hold a reader; dispose it when done.
    /// </summary>
    public interface INormalizedVector : IDisposable
    {
        /// <summary>
        /// Vertical portion of a waveform
        /// </summary>
        INormalizedVertical Vertical
        {
            get;
        }

        /// <summary>
        /// Horizontal description of a waveform
        /// </summary>
        INormalizedHorizontal Horizontal
        {
            get;
        }

        /// <summary>
        /// Number of array/vector elements in this waveform
        /// </summary>
        long Count
        {
            get;
            // The count is settable, so a size read before this changes may be out of date.
            set;
        }

        /// <summary>
        /// All elements are scaled into double for normalization
        /// </summary>
        [IndexerName("Data")]
        double this[long index]
        {
            // Named Data to match RawData on the native vector.
            set;
            get;
        }

        /// <summary>
        /// Source name of the data in this waveform
        /// </summary>
        string SourceName
        {
            get;
            set;
        }

        /// <summary>
        /// Determines how many sample must be at least read before starting
        /// re-read from the beginning
        /// </summary>
        int WindowSize
        {
            // Read-only; a reader must take at least this many samples before returning to the
            // start.
            get;
        }

        /// <summary>
        /// Get the implementation for how to read data for this vector
        /// </summary>
        IReadWaveformData ReadVector
        {
            // Write-only; set before reading any element.
            set;
        }
    }
}
