using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class DigitalSourceMCpp
    {
        private double m_origCenter;        // Center used with m_origSpan for the current filter

        /// <summary>Creates the native filter object and its buffers.</summary>
        public unsafe void Initialize()
        {
            if (!m_initialized)
            {
                pDS = DspLibrary.DigitalSource.Create();
                m_inBuf = DspLibrary.VecCplx32_New(0);
                m_outBuf = DspLibrary.VecCplx32_New(0);
                m_initialized = true;
            }
        }

        /// <summary>Describes the band of the IQ records that will be given to Apply.</summary>
        public unsafe void SetSource(double centerFreq, double span, double samplingFreq)
        {
            CheckInitialized();
            try
            {
                DspLibrary.DigitalSource.SetSource(pDS, centerFreq, span, samplingFreq);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            // a new source invalidates the filter made for the last requested band
            m_origSpan = -1.0;
        }

        /// <summary>
        /// Sets the band wanted out of the source; the filter is rebuilt only when the span changed
        /// or the centre moved.
        /// </summary>
        public unsafe void SetParameters(double centerFreq, double span)
        {
            CheckInitialized();
            if (span != m_origSpan || centerFreq != m_origCenter)
            {
                try
                {
                    DspLibrary.DigitalSource.SetParameters(pDS, centerFreq, span);
                }
                catch (Exception e)
                {
                    throw DSPLException.Wrap(e);
                }
                m_origSpan = span;
                m_origCenter = centerFreq;
            }
        }

        /// <summary>
        /// The output sample rate, and how many output samples an input of inputLength gives.
        /// </summary>
        public unsafe void GetOutputParameters(int inputLength, out double samplingFreq, out int outputLength)
        {
            CheckInitialized();
            DspLibrary.DigitalSource.GetOutputParameters(pDS, inputLength, out samplingFreq, out outputLength);
        }

        /// <summary>The widest span data at this sampling frequency carries.</summary>
        public unsafe double GetMaxspan(double samplingFreq)
        {
            CheckInitialized();
            return DspLibrary.DigitalSource.GetMaxSpan(pDS, samplingFreq);
        }

        /// <summary>
        /// Input samples needed for outputLength output samples; for 0, the filter's settling length.
        /// </summary>
        public unsafe int GetRequiredOrigDataLen(int outputLength)
        {
            CheckInitialized();
            return DspLibrary.DigitalSource.GetRequiredInputLength(pDS, outputLength);
        }

        /// <summary>Input samples of the settling length that lie before the first output sample.</summary>
        public unsafe int GetPreChargeSamples()
        {
            CheckInitialized();
            return DspLibrary.DigitalSource.GetPreChargeSamples(pDS);
        }

        /// <summary>DigitalSource filter</summary>
        /// <param name="iqIn">Input IQ data</param>
        /// <param name="iqOut">Output IQ data; a new array when null</param>
        /// <param name="inOffset">Starting offset for input IQ data</param>
        /// <param name="inCount">Number of elements to process</param>
        /// <returns>Output IQ data</returns>
        public unsafe IQArray Apply(IQArray iqIn, IQArray iqOut, int inOffset, int inCount)
        {
            CheckInitialized();
            if (iqOut == null)
            {
                iqOut = new IQArray();
            }
            Helper.CopyIQ32(iqIn, m_inBuf, inOffset, inCount);
            try
            {
                DspLibrary.DigitalSource.Apply(pDS, m_inBuf, m_outBuf);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            Helper.CopyIQ32(m_outBuf, iqOut);
            return iqOut;
        }

        private void CheckInitialized()
        {
            if (!m_initialized)
            {
                throw new InvalidOperationException("DigitalSourceMCpp is not initialized");
            }
        }

        private unsafe void CleanUpCpp()
        {
            if (!m_disposed)
            {
                DspLibrary.DigitalSource.Destroy(pDS);
                DspLibrary.VecCplx32_Delete(m_inBuf);
                DspLibrary.VecCplx32_Delete(m_outBuf);
                pDS = null;
                m_inBuf = null;
                m_outBuf = null;
                m_initialized = false;
                m_disposed = true;
            }
        }
    }
}
