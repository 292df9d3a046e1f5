/*
 * Frees the native dither detector and its ADC data vector on the first call only, then nulls both
 * and marks the object disposed.
 */
using System;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class DitherSignalDetectorMCpp
    {
        private unsafe void CleanUpCpp()
        {
            if (!m_disposed)
            {
                DspLibrary.DitherSignalDetector.Destroy(m_pDspl);
                DspLibrary.VecReal32_Delete(m_adcData);
                m_pDspl = null;
                m_adcData = null;
                m_disposed = true;
            }
        }
    }
}
