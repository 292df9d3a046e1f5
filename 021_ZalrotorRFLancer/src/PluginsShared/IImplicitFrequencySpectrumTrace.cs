using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Trace for spectrum corresponding to PXI.  The trace encounters spectrum values for frequencies over
    /// a contiguous range of start and stop frequencies.  It is assumed that for this instance 
    /// of a <see cref="ISpectrumTrace"/> that acquisitions are contiguous.
    /// </summary>
    public interface IImplicitFrequencySpectrumTrace : ISpectrumTrace
    {
        /// <summary>
        /// Reset the processing.
        /// </summary>
        void ResetProcessing();

        /// <summary>
        /// Resets the trace with a number of points, a start frequency and a stop frequency.
        /// </summary>
        /// <param name="points">number of points in the trace.</param>
        /// <param name="start">start frequency of the contiguous spectrum blocks to be added.</param>
        /// <param name="stop">stop frequency of the contiguous spectrum blocks to be added.</param>
        void Reset(int points, double start, double stop);

        /// <summary>
        /// Resets the trace with a number of points, a start frequency and a stop frequency, and units.
        /// </summary>
        /// <param name="points">number of points in the trace.</param>
        /// <param name="start">start frequency of the contiguous spectrum blocks to be added.</param>
        /// <param name="stop">stop frequency of the contiguous spectrum blocks to be added.</param>
        /// <param name="units">units associated with trace amplitude.</param>
        void Reset(int points, double start, double stop, UnitsType units);

        /// <summary>
        /// Add a contiguous spectrum block to the trace result. 
        /// </summary>
        /// <param name="spectrum">data to be added.</param>
        /// <param name="offset">offset into data to start.</param>
        /// <param name="timeSpan">time span of spectrum block.</param>
        void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan);
        
        /// <summary>
        /// Add a contiguous spectrum block to the trace result assuming the acquisition is enabled.
        /// </summary>
        /// <param name="spectrum">data to be added.</param>
        /// <param name="offset">offset into data to start.</param>
        /// <param name="timeSpan">time span of spectrum block.</param>
        /// <param name="enabled">true if acquisition is enabled</param>
        void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, bool enabled);
        
        /// <summary>
        /// Add a contiguous spectrum block to the trace result assuming the acquisition is enabled.
        /// </summary>
        /// <param name="spectrum">data to be added.</param>
        /// <param name="offset">offset into data to start.</param>
        /// <param name="timeSpan">time span of spectrum block.</param>
        /// <param name="enabled">true if acquisition is enabled</param>
        /// <param name="fullResult">true if acquisition is a full result (has processed all traces).</param>
        void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, bool enabled, bool fullResult);
    }
}
