/*
 * Releases the native amplitude estimator and its two native vectors once. It then nulls the
 * pointers and sets m_disposed, so any later call does nothing.
 */
using System;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class CWSignalAmplitudeEstimatorMCpp
    {
        private unsafe void CleanUpCpp()
        {
            if (!m_disposed)
            {
                DspLibrary.CWSignalAmplitudeEstimator.Destroy(m_pDspl);
                DspLibrary.VecCplx32_Delete(m_vectorSrc);
                DspLibrary.VecReal32_Delete(m_vectorReal32Src);
                m_pDspl = null;
                m_vectorSrc = null;
                m_vectorReal32Src = null;
                m_disposed = true;
            }
        }
    }
}
