using System;
using System.Runtime.InteropServices;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    ///   Host code wrapper for CubicHermiteInterpolation
    /// </summary>
    public partial class CubicHermiteInterpolation : IDisposable
    {
        #region Private Member Variables, Data Members

        private bool m_disposed;                /// Dispose flag
        /// <summary>
        /// Native interpolator. The float and double overloads each use their own set of input and
        /// output vectors below.
        /// </summary>
        private unsafe DspLibrary.CubicHermiteInterpolation* m_pDspl;   ///Pointer to the C++ object

        /*
         * C++ Internal Data Structures.
         */
        private unsafe DspLibrary.VecReal32* m_vecReal32XIn;
        private unsafe DspLibrary.VecReal32* m_vecReal32YIn;
        private unsafe DspLibrary.VecReal32* m_vecReal32XOut;
        private unsafe DspLibrary.VecReal32* m_vecReal32YOut;

        /// <summary>
        /// Double-precision buffers, used by the DoubleArray overload.
        /// </summary>
        private unsafe DspLibrary.VecReal64* m_vecReal64XIn;
        private unsafe DspLibrary.VecReal64* m_vecReal64YIn;
        private unsafe DspLibrary.VecReal64* m_vecReal64XOut;
        private unsafe DspLibrary.VecReal64* m_vecReal64YOut;

        #endregion

        #region Public Interface Methods


        /// <summary>
        /// Apply the cubic Hermite interpolation, using the currently defined parameters.
        /// </summary>
        /// <param name="inX">Array of x-axis data for the source signal</param>
        /// <param name="inY">Array of y-axis data for the source signal</param>
        /// <param name="outX">Array of x-axis data for the resampled signal</param>
        /// <param name="outY">Array of y-axis data for the resampled signal</param>
        public int Interpolate(DoubleArray inX, DoubleArray inY,
            DoubleArray outX, DoubleArray outY)
        {
            int recordLength;

            // Delegates to the five-argument form with false and returns its record length
            // unchanged. The FloatArray overload does the same.
            recordLength = this.Interpolate(inX, inY, outX, outY, false);

            return recordLength;
        }


        /// <summary>
        /// Apply the cubic Hermite interpolation, using the currently defined parameters.
        /// </summary>
        /// <param name="inX">Array of x-axis data for the source signal</param>
        /// <param name="inY">Array of y-axis data for the source signal</param>
        /// <param name="outX">Array of x-axis data for the resampled signal</param>
        /// <param name="outY">Array of y-axis data for the resampled signal</param>
        public int Interpolate(FloatArray inX, FloatArray inY,
            FloatArray outX, FloatArray outY)
        {
            int recordLength;

            recordLength = this.Interpolate(inX, inY, outX, outY, false);

            return recordLength;
        }

        #endregion

        #region Dispose

        /// <summary>Free memory and resources associated with the object</summary>
        /// <param name="disposing">Whether or not managed code should be freed.</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Native buffers and the interpolator are released only when disposing is true.
            if (disposing)
            {
                this.CleanUpCpp();
            }
        }

        /// <summary>
        /// Free memory and resources associated with the
        /// <see cref="Zalrotor.RF.Lancer.DSPLWrapper.CubicHermiteInterpolation">CubicHermiteInterpolation</see> object.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

    }
}
