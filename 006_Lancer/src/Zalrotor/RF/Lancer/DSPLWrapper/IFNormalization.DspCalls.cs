using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class IFNormalization
    {
        /// <summary>
        /// Set the freq, magnitude (dB) and phase (degrees) response of the trigger source;
        /// magOffset dB is added to the magnitude and delay seconds taken out of the phase.
        /// </summary>
        public unsafe void SetSourceResp(DoubleArray normSrcFreq, DoubleArray normSrcMag, DoubleArray normSrcPha, double magOffset, double delay)
        {
            CopyResponse(normSrcFreq, normSrcMag, normSrcPha);
            try
            {
                DspLibrary.IFNormalization.SetSourceResponse(m_pDspl, m_rfFreq, m_rfMag, m_rfPha, magOffset, delay);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
        }

        /// <summary>
        /// Set the freq, magnitude (dB) and phase (degrees) response of the down converter in a band.
        /// </summary>
        public unsafe void SetRFCalResp(FreqBandNo band, DoubleArray rfFreq, DoubleArray rfMag, DoubleArray rfPha, double magOffset, double delay)
        {
            CopyResponse(rfFreq, rfMag, rfPha);
            try
            {
                DspLibrary.IFNormalization.SetRFCalResponse(m_pDspl, (int) band, m_rfFreq, m_rfMag, m_rfPha, magOffset, delay);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
        }

        /// <summary>
        /// Gets the gain (dB) and group delay (s) of the normalization filter last designed.
        /// </summary>
        public virtual unsafe void GetFilterProperties(out double gain, out double groupDelay)
        {
            DspLibrary.IFNormalization.GetFilterProperties(m_pDspl, out gain, out groupDelay);
        }

        private unsafe void CopyResponse(DoubleArray freq, DoubleArray mag, DoubleArray pha)
        {
            if (m_rfFreq == null)
            {
                m_rfFreq = DspLibrary.VecReal64_New(0);
                m_rfMag = DspLibrary.VecReal64_New(0);
                m_rfPha = DspLibrary.VecReal64_New(0);
            }
            Helper.CopyDouble(freq, m_rfFreq);
            Helper.CopyDouble(mag, m_rfMag);
            Helper.CopyDouble(pha, m_rfPha);
        }

        /// <summary>
        /// Frees this wrapper's buffers; the native object belongs to the class that made it.
        /// </summary>
        private unsafe void CleanUpCpp()
        {
            if (!m_disposed)
            {
                DspLibrary.VecReal64_Delete(m_rfFreq);
                DspLibrary.VecReal64_Delete(m_rfMag);
                DspLibrary.VecReal64_Delete(m_rfPha);
                m_rfFreq = null;
                m_rfMag = null;
                m_rfPha = null;
                m_pDspl = null;
                m_disposed = true;
            }
        }
    }
}
