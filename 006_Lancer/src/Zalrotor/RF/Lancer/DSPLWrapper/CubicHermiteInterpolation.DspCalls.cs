/*
 * Wraps the native cubic Hermite interpolator for double and float arrays. Each Interpolate call
 * creates the native object on first use and creates its four native vectors once per precision.
 * It then copies the inputs and the output X in, runs the interpolation and copies Y back out,
 * optionally dropping the end points. Native failures are rethrown wrapped, and once CleanUpCpp
 * has released everything, further calls throw ObjectDisposedException.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class CubicHermiteInterpolation
    {
        /// <summary>
        /// Apply the cubic Hermite interpolation: outY at each outX from the curve through (inX, inY).
        /// With removeEndPoints the first and last output points are dropped, so outY holds
        /// outX.Count - 2 values for outX[1] .. outX[Count - 2]. inY and outY may be the same array.
        /// </summary>
        /// <returns>The number of values in outY.</returns>
        public unsafe int Interpolate(DoubleArray inX, DoubleArray inY, DoubleArray outX, DoubleArray outY, [MarshalAs(UnmanagedType.U1)] bool removeEndPoints)
        {
            // Throws once disposed, and creates the shared native interpolator on the first call
            // of either precision.
            CreateNative();
            // The four double vectors are created together, so checking one covers all of them;
            // they are kept and reused by later calls.
            if (m_vecReal64XIn == null)
            {
                m_vecReal64XIn = DspLibrary.VecReal64_New(0);
                m_vecReal64YIn = DspLibrary.VecReal64_New(0);
                m_vecReal64XOut = DspLibrary.VecReal64_New(0);
                m_vecReal64YOut = DspLibrary.VecReal64_New(0);
            }
            Helper.CopyDouble(inX, m_vecReal64XIn);
            Helper.CopyDouble(inY, m_vecReal64YIn);
            // The output X positions are copied in as input to the native call; outY's old
            // contents are never sent.
            Helper.CopyDouble(outX, m_vecReal64XOut);
            try
            {
                DspLibrary.CubicHermiteInterpolation.Apply(m_pDspl, m_vecReal64XIn, m_vecReal64YIn, m_vecReal64XOut, m_vecReal64YOut);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            if (removeEndPoints)
            {
                // Drops the first and last value. With 5 output X the native call gives 5 Y
                // values, and Y[1] to Y[3] are copied, 3 in all. With fewer than 2 points nothing
                // is copied.
                int count = Math.Max(0, DspLibrary.VecReal64_Count(m_vecReal64YOut) - 2);
                Helper.CopyDouble(m_vecReal64YOut, outY, 1, count);
            }
            else
            {
                Helper.CopyDouble(m_vecReal64YOut, outY);
            }
            // Returns outY's count after the copy, not the native vector's count.
            return outY.Count;
        }

        /// <summary>
        /// The float form of the interpolation; see the DoubleArray form.
        /// </summary>
        public unsafe int Interpolate(FloatArray inX, FloatArray inY, FloatArray outX, FloatArray outY, [MarshalAs(UnmanagedType.U1)] bool removeEndPoints)
        {
            CreateNative();
            // The float vectors are separate from the double ones, so the two forms never share
            // buffers.
            if (m_vecReal32XIn == null)
            {
                m_vecReal32XIn = DspLibrary.VecReal32_New(0);
                m_vecReal32YIn = DspLibrary.VecReal32_New(0);
                m_vecReal32XOut = DspLibrary.VecReal32_New(0);
                m_vecReal32YOut = DspLibrary.VecReal32_New(0);
            }
            Helper.CopyFloat(inX, m_vecReal32XIn);
            Helper.CopyFloat(inY, m_vecReal32YIn);
            Helper.CopyFloat(outX, m_vecReal32XOut);
            try
            {
                DspLibrary.CubicHermiteInterpolation.Apply(m_pDspl, m_vecReal32XIn, m_vecReal32YIn, m_vecReal32XOut, m_vecReal32YOut);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            if (removeEndPoints)
            {
                // Same trimming as the double form, so 4 output X give 2 values.
                int count = Math.Max(0, DspLibrary.VecReal32_Count(m_vecReal32YOut) - 2);
                Helper.CopyFloat(m_vecReal32YOut, outY, 1, count);
            }
            else
            {
                Helper.CopyFloat(m_vecReal32YOut, outY);
            }
            return outY.Count;
        }

        private unsafe void CreateNative()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException("CubicHermiteInterpolation");
            }
            if (m_pDspl == null)
            {
                m_pDspl = DspLibrary.CubicHermiteInterpolation.Create();
            }
        }

        private unsafe void CleanUpCpp()
        {
            // The flag makes cleanup run once. Cleanup releases the interpolator and all eight
            // vectors of both precisions, then nulls them.
            if (!m_disposed)
            {
                DspLibrary.CubicHermiteInterpolation.Destroy(m_pDspl);
                DspLibrary.VecReal32_Delete(m_vecReal32XIn);
                DspLibrary.VecReal32_Delete(m_vecReal32YIn);
                DspLibrary.VecReal32_Delete(m_vecReal32XOut);
                DspLibrary.VecReal32_Delete(m_vecReal32YOut);
                DspLibrary.VecReal64_Delete(m_vecReal64XIn);
                DspLibrary.VecReal64_Delete(m_vecReal64YIn);
                DspLibrary.VecReal64_Delete(m_vecReal64XOut);
                DspLibrary.VecReal64_Delete(m_vecReal64YOut);
                m_pDspl = null;
                m_vecReal32XIn = m_vecReal32YIn = m_vecReal32XOut = m_vecReal32YOut = null;
                m_vecReal64XIn = m_vecReal64YIn = m_vecReal64XOut = m_vecReal64YOut = null;
                m_disposed = true;
            }
        }
    }
}
