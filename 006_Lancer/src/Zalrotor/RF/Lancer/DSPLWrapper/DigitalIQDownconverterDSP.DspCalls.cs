using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class DigitalIQDownconverterDSP
    {
        public unsafe DigitalIQDownconverterDSP()
        {
            m_pDSP = DspLibrary.DigitalIQDownconverter.Create();
            m_IQData = DspLibrary.VecCplx32_New(0);
            m_realData = DspLibrary.VecReal32_New(0);
            m_disposed = false;
        }

        /// <summary>
        /// Sets the band [cf - span/2, cf + span/2] of the digitizer data at srcSampleRate that is
        /// brought to IQ. With validate, a band outside the first Nyquist zone throws. Gives the IQ
        /// sample rate, the digitizer samples needed for destSamples IQ samples and the filter's
        /// pre-charge in digitizer samples.
        /// </summary>
        public unsafe void SetParameters(double cf, double srcSampleRate, double span, int destSamples, [MarshalAs(UnmanagedType.U1)] bool validate, out double destSampleRate, out int srcSamples, out double srcPreChargeSamples)
        {
            try
            {
                DspLibrary.DigitalIQDownconverter.SetParameters(m_pDSP, cf, srcSampleRate, span, destSamples, validate, out destSampleRate, out srcSamples, out srcPreChargeSamples);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
        }

        /// <summary>IQ samples a record of digitizerSamples gives for this band.</summary>
        public unsafe void GetIQSamples(double cf, double srcSampleRate, double span, int digitizerSamples, out int iqSamples)
        {
            try
            {
                iqSamples = DspLibrary.DigitalIQDownconverter.GetIQSamples(m_pDSP, cf, srcSampleRate, span, digitizerSamples);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
        }

        /// <summary>
        /// Down-converts a block of digitizer samples, continuing from the blocks before it since the
        /// last Flush; the IQ samples it completes are written to dest from destOffset on.
        /// </summary>
        public unsafe DSPLErrorCode Apply(FloatArray src, IQArray dest, int destOffset, out int iqCount)
        {
            int status;
            Helper.CopyFloat(src, m_realData);
            try
            {
                status = DspLibrary.DigitalIQDownconverter.Apply(m_pDSP, m_realData, m_IQData);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }

            iqCount = DspLibrary.VecCplx32_Count(m_IQData);
            if (dest.Count < destOffset + iqCount)
            {
                dest.Count = destOffset + iqCount;
            }
            IQ iq = new IQ();
            for (int i = 0; i < iqCount; i++)
            {
                iq.I = *(float*) DspLibrary.VecCplx32_IInPtr(m_IQData, i);
                iq.Q = *(float*) ((IntPtr) DspLibrary.VecCplx32_IInPtr(m_IQData, i) + 4);
                dest[destOffset + i] = iq;
            }
            return (DSPLErrorCode) status;
        }

        /// <summary>Forgets the digitizer samples held from earlier blocks, and a pending abort.</summary>
        public unsafe void Flush()
        {
            DspLibrary.DigitalIQDownconverter.Flush(m_pDSP);
        }

        /// <summary>Makes the next Apply stop with DSPLAbort.</summary>
        public unsafe void Abort()
        {
            if (m_pDSP != null)
            {
                DspLibrary.DigitalIQDownconverter.Abort(m_pDSP);
            }
        }

        private unsafe void CleanUpCpp()
        {
            if (!m_disposed)
            {
                DspLibrary.DigitalIQDownconverter.Destroy(m_pDSP);
                DspLibrary.VecCplx32_Delete(m_IQData);
                DspLibrary.VecReal32_Delete(m_realData);
                m_pDSP = null;
                m_IQData = null;
                m_realData = null;
                m_disposed = true;
            }
        }
    }
}
