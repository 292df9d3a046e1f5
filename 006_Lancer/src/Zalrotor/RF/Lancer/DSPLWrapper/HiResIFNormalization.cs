using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// C# wrapper around the C++ hi res IF normalization class.
    /// This class is special in that one of the methods (Apply1) is unique compared to the
    /// base class.
    /// </summary>
    public partial class HiResIFNormalization : IFNormalization
    {
        private bool m_disposed;
        private unsafe DSPL.HiResIFNormalization* m_pDspl;
        private unsafe DSPL.VecUInt32* m_vectorCoeff;
        private unsafe DSPL.VecCplx32* m_iqData;
        private unsafe DSPL.VecReal64* m_ifFreq;
        private unsafe DSPL.VecReal64* m_ifMag;
        private unsafe DSPL.VecReal64* m_ifPha;

        /// <summary>
        /// Constructor to create the high resolution IF normalization object.
        /// </summary>
        public HiResIFNormalization() 
        {
            // This flag becomes true only after Init returns; if Init throws, the finally block
            // disposes the base before the exception leaves the constructor, because the caller
            // never receives an object to dispose.
            bool disposing = false;
            try
            {
                Init();
                disposing = true;
            }
            finally
            {
                if (disposing == false)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Applies correction 1 iteration.
        /// </summary>
        /// <param name="freq">The frequency.</param>
        /// <param name="mag">The magnitude.</param>
        /// <param name="pha">The phase.</param>
        /// <param name="iqData">The iq data.</param>
        /// <param name="tuneFreq">The tune freq.</param>
        /// <param name="ncoFreq">The NCO freq.</param>
        public void Apply1(DoubleArray freq, DoubleArray mag, DoubleArray pha, 
            IQArray iqData, double tuneFreq, double ncoFreq)
        {
            // Forwards to the eight-argument overload, passing 0.0 for both trailing values.
            Apply1(freq, mag, pha, iqData, tuneFreq, ncoFreq, 0.0, 0.0);
        }
  		  
        /// <summary>
        /// Applies the specified coefficient to the IF normalization.
        /// </summary>
        /// <param name="coeff">The coefficient.</param>
        /// <param name="filterDataBits">The filter data bits.</param>
        /// <param name="filterTaps">The filter taps.</param>
        /// <param name="ncoFreq">The NCO freq.</param>
        /// <param name="freq">The frequency.</param>
        /// <param name="mag">The mag.</param>
        /// <param name="pha">The pha.</param>
        /// <param name="tuneFreq">The tune freq.</param>
        /// <param name="band">The band.</param>
        public void Apply3(int[] coeff, int filterDataBits, int filterTaps, 
            double ncoFreq, DoubleArray freq, DoubleArray mag, DoubleArray pha, 
            double tuneFreq, FreqBandNo band) 
        {
            double outScaling;

            // The scaling factor produced by the full overload is discarded here; callers that
            // need it must use that overload.
            Apply3(coeff, out outScaling, filterDataBits, filterTaps, ncoFreq,
                freq, mag, pha, tuneFreq, band);
        }
	  
        // Extend GetFilterPoposerties to correct for
        // HiResIF Blob.  Adds 6dB.
        /// <summary>
        /// Gets the filter gain and group delay.
        /// </summary>
        /// <param name="gain">The gain.</param>
        /// <param name="groupDelay">The group delay.</param>
        public override void GetFilterProperties(out double gain, out double groupDelay)
        {
   		    // The added 6.0206 dB equals 20·log10(2), so the reported gain is the base gain with
   		    // the amplitude doubled; a base gain of -3.0 dB is reported as about 3.02 dB.
   		    base.GetFilterProperties(out gain, out groupDelay);
            // HiResIF 102400Hz data  ~= base value + 6 dB
            gain += 6.02059991327962;
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The native object is deleted before the base is disposed, and base disposal
                    // sits in a finally block so that it still runs if the delete throws.
                    DeleteHiResIFNormalization();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // The finalizer path passes false to the base and does not call
                // DeleteHiResIFNormalization.
                base.Dispose(false);
            }
        }
    }
}
