using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

#pragma warning disable 693, 1591

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    ///   The main class - this wraps the Cpp DigitalZoom object. Manages input and output memory, and dll interface produces wrappers for return values.
    /// </summary>
    public partial class DigitalZoomMCpp : IDisposable
    {
        #region Private Member Variables and Data Members

        /// <summary>
        /// The last center frequency, span and sample frequency are stored as float and compared to
        /// decide re-initialization.
        /// </summary>
        private float origCenterFreq;       // Original center freq used, needs to be saved to check if re-init needed
        private float origSpan;             // Original span used, needs to be saved to check if re-init needed  
        private float origSampFreq;        // Original sample frequency used, needs to be saved to check if re-init needed 
        private bool m_disposed;                // Dispose flag
        private bool m_initialized;                 // Create object flag
        /*
         * C++ Objects
         */
        private unsafe DspLibrary.DigitalZoom* pDZ;       // Pointer to the Cpp DigitalZoom object
        /// <summary>
        /// The input buffer holds complex IQ. The output buffer holds real spectrum values.
        /// </summary>
        private unsafe DspLibrary.VecCplx32* m_dataBuf;   /// Input buffer from native modules IQStream
        private unsafe DspLibrary.VecReal32* m_specBuf;        /// Output buffer from DSP native - will go to IQStream


        #endregion



        #region Dispose

        /// <summary>Free memory and resources associated with the object</summary>
        /// <param name="disposing">Whether or not managed code should be freed.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native zoom object and buffers are released only when disposing is true.
            if (disposing)
            {
                this.CleanUpCpp();
            }
        }
        /// <summary>
        /// Free memory and resources associated with the
        /// <see cref="Zalrotor.RF.Lancer.DSPLWrapper.DigitalZoomMCpp">DigitalZoomMCpp</see> object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

    }
}
