using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class HiResIFNormalization
    {
        /// <summary>
        /// Creates the native object and its buffers and glues it to the base class.
        /// </summary>
        private unsafe void Init()
        {
            m_pDspl = DSPL.HiResIFNormalization.Create();
            m_vectorCoeff = DSPL.VecUInt32_New(0);
            m_iqData = DSPL.VecCplx32_New(0);
            m_ifFreq = DSPL.VecReal64_New(0);
            m_ifMag = DSPL.VecReal64_New(0);
            m_ifPha = DSPL.VecReal64_New(0);
            base.Init((DspLibrary.IFNormalization*) m_pDspl);
        }

        /// <summary>
        /// Measures the IF response at the frequencies in freq from iqData (the calibration source
        /// tuned to tuneFreq, NCO at ncoFreq) into mag (dB) and pha (degrees).
        /// </summary>
        public unsafe void Apply1(DoubleArray freq, DoubleArray mag, DoubleArray pha, IQArray iqData, double tuneFreq, double ncoFreq, double magOffset, double delay)
        {
            Helper.CopyDouble(freq, m_ifFreq);
            Helper.CopyIQ32(iqData, m_iqData);
            try
            {
                DSPL.HiResIFNormalization.Measure(m_pDspl, m_ifFreq, m_ifMag, m_ifPha, m_iqData, tuneFreq, ncoFreq, magOffset, delay);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            Helper.CopyDouble(m_ifMag, mag);
            Helper.CopyDouble(m_ifPha, pha);
        }

        /// <summary>
        /// Designs the normalization filter for the measured response and the band's RF calibration;
        /// coeff receives the filterTaps coefficients as filterDataBits-bit integers and outScaling
        /// the factor back to the filter.
        /// </summary>
        public unsafe void Apply3(int[] coeff, out double outScaling, int filterDataBits, int filterTaps, double ncoFreq, DoubleArray freq, DoubleArray mag, DoubleArray pha, double tuneFreq, FreqBandNo band)
        {
            double scaling;
            Helper.CopyDouble(freq, m_ifFreq);
            Helper.CopyDouble(mag, m_ifMag);
            Helper.CopyDouble(pha, m_ifPha);
            try
            {
                DSPL.HiResIFNormalization.Design(m_pDspl, m_vectorCoeff, &scaling, filterDataBits, filterTaps, ncoFreq, m_ifFreq, m_ifMag, m_ifPha, tuneFreq, (int) band);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            outScaling = scaling;
            uint[] raw = new uint[DSPL.VecUInt32_Count(m_vectorCoeff)];
            Helper.CopyUInt32(m_vectorCoeff, raw);
            for (int i = 0; i < raw.Length && i < coeff.Length; i++)
            {
                coeff[i] = unchecked((int) raw[i]);
            }
        }

        private unsafe void DeleteHiResIFNormalization()
        {
            if (!m_disposed)
            {
                DSPL.HiResIFNormalization.Destroy(m_pDspl);
                DSPL.VecUInt32_Delete(m_vectorCoeff);
                DSPL.VecCplx32_Delete(m_iqData);
                DSPL.VecReal64_Delete(m_ifFreq);
                DSPL.VecReal64_Delete(m_ifMag);
                DSPL.VecReal64_Delete(m_ifPha);
                m_pDspl = null;
                m_vectorCoeff = null;
                m_iqData = null;
                m_ifFreq = null;
                m_ifMag = null;
                m_ifPha = null;
                m_disposed = true;
            }
        }
    }
}
