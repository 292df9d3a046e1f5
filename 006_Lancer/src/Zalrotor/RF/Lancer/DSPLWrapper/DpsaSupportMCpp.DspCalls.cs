/*
 * Destroys the native DPSA support object and its real and imaginary integer buffers once. It
 * nulls them, clears the initialized and ready flags and sets m_disposed.
 */
using System;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class DpsaSupportMCpp
    {
        private unsafe void CleanUpCpp()
        {
            if (!m_disposed)
            {
                DspLibrary.LancerDpsaSupport.Destroy(m_pDpsaSupport);
                DspLibrary.VecInt32_Delete(m_realBuf);
                DspLibrary.VecInt32_Delete(m_imagBuf);
                m_pDpsaSupport = null;
                m_realBuf = null;
                m_imagBuf = null;
                m_initialized = false;
                m_ready = false;
                m_disposed = true;
            }
        }
    }
}
