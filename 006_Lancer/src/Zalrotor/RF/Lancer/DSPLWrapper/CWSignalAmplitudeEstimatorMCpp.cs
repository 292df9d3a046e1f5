using System;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class CWSignalAmplitudeEstimatorMCpp : IDisposable
    {
        #region Private Member Variables and Data Members

        private bool m_disposed;                // Dispose flag
        private unsafe DspLibrary.CWSignalAmplitudeEstimator* m_pDspl;           // Pointer to the C++ class

        /*
         * C++ Data Structures
         */
        private unsafe DspLibrary.VecCplx32* m_vectorSrc;   /// Source vector (IQ)
        private unsafe DspLibrary.VecReal32* m_vectorReal32Src;

        #endregion

        #region Dispose

        /// <summary>Free memory and resources associated with the object</summary>
        /// <param name="disposing">Whether or not managed code should be freed.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native estimator memory is released only on the disposing path.
            if (disposing)
            {
                this.CleanUpCpp();
            }
        }

        /// <summary>
        /// Free memory and resources associated with the
        /// <see cref="Zalrotor.RF.Lancer.DSPLWrapper.CWSignalAmplitudeEstimatorMCpp">CWSignalAmplitudeEstimatorMCpp</see> object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
