using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

#pragma warning disable 693

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    ///   The main class - this wraps the Cpp DpsaSupport object. Manages input and output memory, and dll interface produces wrappers for return values.
    /// </summary>
    public partial class DpsaSupportMCpp : IDisposable
    {
        #region result type
        /// <summary>
        /// Result of calling SetParameters()
        /// </summary>
        public enum SetParamResultType : int
        {
            /// <summary>Set Parameter Success</summary>
            Success = 0,
            /// <summary>Set Parameter Failed, Error RBW</summary>
            ErrorRBW,
            /// <summary>Set Parameter Failed, Error WindowType</summary>
            ErrorWindowType,
            /// <summary>Set Parameter Failed, Error Span</summary>
            ErrorSpan,
        }
        #endregion


        #region Private Member Variables and Data Members

        /// <summary>
        /// Rounded up to a power of two and zero-padded, so 801 spectral points give a 1024-point
        /// FFT.
        /// </summary>
        private int m_FFTLength;                // Length of the fft - this may differ from # spectral points, since DSPL 
        // will always do radix 2 FFT, pad w/zeros to 2^n
        private int m_BitmapWidth;              // Width of the bitmap data
        private int m_WaveformPerFrame;         // Number of overlapping waveforms per 'frame', usually given by Span/SweepTime

        private bool m_disposed;                // Dispose flag
        private bool m_initialized;             // Create object flag
        private bool m_ready;                   // Qualifier for when to run algorithm ('data ready')
        /// <summary>
        /// May differ from the requested RBW once constraints are applied. Read this value, not the
        /// request.
        /// </summary>
        private float m_actualRBW;                   // The value actually used, modified after checking constraints
        /*
         * C++ Objects
         */
        private unsafe DspLibrary.VecInt32* m_realBuf;      // Input buffers from the complex input - input for the fft is split by real/imag
        private unsafe DspLibrary.VecInt32* m_imagBuf;
        private unsafe DspLibrary.LancerDpsaSupport* m_pDpsaSupport;  /// Pointer to the Cpp Dpsa object

        #endregion

        #region Dispose

        /// <summary>Free memory and resources associated with the object</summary>
        /// <param name="disposing">Whether or not managed code should be freed.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Native DPSA object and buffers are released only on the disposing path.
                this.CleanUpCpp();
            }
        }
        /// <summary>
        /// Free memory and resources associated with the
        /// <see cref="Zalrotor.RF.Lancer.DSPLWrapper.DpsaSupportMCpp">DpsaSupportMCpp</see> object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

    }
}
