using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

#pragma warning disable 693, 1591

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    ///   The main class - this wraps the Cpp DigitalSource object. Manages input and output memory, and dll interface produces wrappers for return values.
    /// </summary>
    public partial class DigitalSourceMCpp : IDisposable
    {
        #region Private Member Variables and Data Members

        /// <summary>
        /// These saved values are compared on later calls to decide whether the native filter must
        /// be rebuilt.
        /// </summary>
        private double m_origSpan;          // Original span used, needs to be saved to check if re-init needed     
        private int m_reqSize;                          // Needs to check if re-init is needed
        private bool m_disposed;                        // Dispose flag
        private bool m_initialized;                     // Create object flag

        /*
         * C++ Objects
         */
        private unsafe DspLibrary.DigitalSource* pDS;           // Pointer to the Cpp DigitalSource object
        private unsafe DspLibrary.VecCplx32* m_inBuf;       /// Input buffer from native modules IQStream
        private unsafe DspLibrary.VecCplx32* m_outBuf;      /// Output buffer for (IQStream)


        #endregion


        #region Constructors
        public DigitalSourceMCpp()
        {
            // Negative start values that no real span or request size takes, so the first
            // comparison sees a change.
            this.m_origSpan = -1.0;
            this.m_reqSize = -Int32.MaxValue;
            this.m_disposed = false;
            this.m_initialized = false;
        }

        #endregion

        #region Methods - Public Interface Methods

        /// <summary>DigitalSource filter</summary>
        /// <param name="iqIn">Input IQ data</param>
        /// <param name="iqOut">Output IQ data</param>
        /// <returns>Output IQ data</returns>
        public IQArray Apply(IQArray iqIn, IQArray iqOut)
        {
            IQArray rt;

            // Processes the whole input from offset 0. A null iqIn throws here, on the Count
            // access.
            rt = this.Apply(iqIn, iqOut, 0, iqIn.Count);

            return rt;
        }

        /// <summary>DigitalSource filter</summary>
        /// <param name="iqIn">Input IQ data</param>
        /// <returns>Output IQ data</returns>
        public IQArray Apply(IQArray iqIn)
        {
            IQArray rt;

            rt = this.Apply(iqIn, 0, iqIn.Count);

            return rt;
        }


        /// <summary>DigitalSource filter</summary>
        /// <param name="iqIn">Input IQ data</param>
        /// <param name="inOffset">Starting offset for input IQ data</param>
        /// <param name="inCount">Number of elements to process</param>
        /// <returns>Output IQ data</returns>
        public IQArray Apply(IQArray iqIn, int inOffset, int inCount)
        {
            IQArray rt;

            // Passes null as iqOut to the four-argument form.
            rt = this.Apply(iqIn, null, inOffset, inCount);

            return rt;
        }



        #endregion

        #region Dispose - free memory

        /// <summary>Free memory and resources associated with the object</summary>
        /// <param name="disposing">Whether or not managed code should be freed.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Native filter and buffers are released only on the disposing path.
                this.CleanUpCpp();
            }
        }

        /// <summary>
        /// Free memory and resources associated with the
        /// <see cref="Zalrotor.RF.Lancer.DSPLWrapper.DigitalSourceMCpp">DigitalSourceMCpp</see> object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

    }
}
