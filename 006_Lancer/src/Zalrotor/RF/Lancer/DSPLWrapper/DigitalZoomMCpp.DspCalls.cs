/*
 * Releases the native digital zoom object and its data and spectrum buffers once. It nulls them
 * and clears m_initialized as well as setting m_disposed.
 */
using System;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class DigitalZoomMCpp
    {
        private unsafe void CleanUpCpp()
        {
            if (!m_disposed)
            {
                DspLibrary.DigitalZoom.Destroy(pDZ);
                DspLibrary.VecCplx32_Delete(m_dataBuf);
                DspLibrary.VecReal32_Delete(m_specBuf);
                pDZ = null;
                m_dataBuf = null;
                m_specBuf = null;
                m_initialized = false;
                m_disposed = true;
            }
        }
    }
}
