using System;

namespace Beltara.Scope.WaveformIO
{
    /// <summary>
    /// Disposable; the owning vector receives it through ReadVector.
    /// </summary>
    public interface IReadWaveformData : IDisposable
    {
        /// <summary>
        /// Read some part of the vector into the buffer.  The number
        /// of read/need elements is returned
        /// </summary>
        /// <param name="offset">starting place in stored waveform data.  This does
        /// not include any pre-charge or post-charge padding samples</param>
        /// <param name="length">Length of the buffer.  The number of samples to be read</param>
        /// <returns>number of elements processed</returns>
        long Read(long offset, long length, double[] buf);
    }
}
