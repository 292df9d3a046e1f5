using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Trace for spectrum corresponding to PXI.  The trace lies over a 
    /// range of selected frequencies, tested for acquisitions that are contiguous
    /// or not.  (An acquisition consists of a set of spectrum and time domain data 
    /// using the same center frequency and span.)
    /// </summary>
    public interface IExplicitFrequencySpectrumTrace : ISpectrumTrace
    {
        /// <summary>
        /// Do nothing reset.  NO-OP.
        /// </summary>
        void Reset();

        /// <summary>
        /// Resets the trace with a certain number of points.
        /// </summary>
        /// <param name="points">number of points in the trace.</param>
        void Reset(int points);

        /// <summary>
        /// Adds a spectrum to an existing trace with a non-specificed start and stop frequencies.
        /// The reset(points) method called in AddSpectrum will have been initialized with defaults.
        /// </summary>
        /// <param name="spectrum">spectrum data to be processed.</param>
        /// <param name="offset">offset within the spectrum data to be processed.</param>
        /// <param name="timeSpan">time span of spectrum block.</param>
        /// <param name="start">start frequency of spectrum block.  This must lie within the
        /// start and stop frequencies of the trace, which are specified in the reset method above.</param>
        /// <param name="stop">stop frequency of the spectrum block.  This must lie within the
        /// start and stop frequencies of the trace, which are specified in the reset method above.</param>
        void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, double start, double stop);
        
        /// <summary>
        /// Adds a spectrum to an existing trace with a non-specified start and stop frequencies.
        /// The reset(points) method called in AddSpectrum will have been initialized with defaults
        /// </summary>
        /// <param name="spectrum">spectrum data to be processed.</param>
        /// <param name="offset">offset within the spectrum data to be processed.</param>
        /// <param name="timeSpan">time span of spectrum block.</param>
        /// <param name="start">start frequency of spectrum block.  This must lie within the
        /// start and stop frequencies of the trace, which are specified in the reset method above.</param>
        /// <param name="stop">stop frequency of the spectrum block.  This must lie within the
        /// start and stop frequencies of the trace, which are specified in the reset method above.</param>
        /// <param name="fullResult">Whether or not the trace could possibly be full.</param>
        void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, double start, double stop,
            bool fullResult);

        /// <summary>
        /// Adds a spectrum to an existing trace  with a non-specified start and stop frequencies.
        /// The reset(points) method called in AddSpectrum will have been initialized with defaults
        /// </summary>
        /// <param name="spectrum">spectrum data to be processeed.</param>
        /// <param name="offset">offset within the spectrum data to be processed.</param>
        /// <param name="timeSpan">time span of spectrum block.</param>
        /// <param name="start">start frequency of spectrum block.  This must lie within the
        /// start and stop frequencies of the trace, which are specified in the reset method above.</param>
        /// <param name="stop">stop frequency of the spectrum block.  This must lie within the
        /// start and stop frequencies of the trace, which are specified in the reset method above.</param>
        /// <param name="fullResult">Whether or not the trace could possibly be full.</param>
        /// <param name="notContiguous">true if acquisitions aren't contiguous, false otherwise.</param>
        void AddSpectrum(FloatArray spectrum, int offset, AcquisitionTimeSpan timeSpan, double start, double stop,
            bool fullResult, bool notContiguous);
    }
}
