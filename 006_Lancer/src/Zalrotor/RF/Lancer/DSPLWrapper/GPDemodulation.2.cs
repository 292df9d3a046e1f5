using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class GPDemodulation
    {
        /// <summary>
        /// The native results of the most recent demodulation.
        /// </summary>
        public unsafe DspLibrary.GPDemodResults* GetResults()
        {
            if (m_pResults == null)
            {
                throw new InvalidOperationException("No demodulation results");
            }
            return m_pResults;
        }

        private unsafe void CleanUpCpp()
        {
            if (!m_disposed)
            {
                DspLibrary.GPDemodInterface.Destroy(m_pDemod);
                if (m_pResults != null)
                {
                    DspLibrary.VecCplx32_Free(&m_pResults->m_iq);
                    DspLibrary.VecCplx32_Free(&m_pResults->m_inputIqWithOffsetsRemoved);
                    DspLibrary.VecReal32_Free(&m_pResults->m_EVMSamples);
                    DspLibrary.VecReal32_Free(&m_pResults->m_magErrorAtSamples);
                    DspLibrary.VecReal32_Free(&m_pResults->m_phaseErrorSamples);
                    DspLibrary.VecInt16_Free(&m_pResults->m_decodedSymbols);
                    DspLibrary.free(m_pResults);
                }
                DspLibrary.VecReal32_Delete(m_vectorOne);
                DspLibrary.VecReal32_Delete(m_vectorTwo);
                DspLibrary.VecCplx32_Delete(m_cplxVector);
                DspLibrary.VecInt16_Delete(m_intVector);
                m_pDemod = null;
                m_pResults = null;
                m_vectorOne = null;
                m_vectorTwo = null;
                m_cplxVector = null;
                m_intVector = null;
                m_disposed = true;
            }
        }
    }
}
