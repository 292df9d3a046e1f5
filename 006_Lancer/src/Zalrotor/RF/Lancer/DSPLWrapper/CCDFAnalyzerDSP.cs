using System;
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class CCDFAnalyzerDSP
    {
        /// <summary>
        /// Probabilities, in percent, of the six factory-selected points, in the order of
        /// CCDFSixFactoryPointInPercent (the measurement's 10 % to 0.0001 % results).
        /// </summary>
        private static readonly float[] s_sixFactoryPointsInPercent = { 10.0f, 1.0f, 0.1f, 0.01f, 0.001f, 0.0001f };

        /// <summary>
        /// Copies the last CCDF into results: average power and its probability, peak-to-average
        /// ratio, the curve (dB above average against percent) and, in tabularResults, the dB at
        /// each of the six factory-selected probabilities.
        /// </summary>
        public virtual unsafe void GetCCDFResults(CCDFResultsBlk results)
        {
            if (results == null)
            {
                Debug.Assert(false);
                throw new System.ArgumentNullException();
            }

            if (m_CCDFResults == null || m_vectorOne == null || m_vectorTwo == null)
            {
                throw new InvalidOperationException("No CCDF has been computed");
            }

            results.avePwr = m_CCDFResults->AveragePower;
            results.avePwrProb = m_CCDFResults->AveragePowerProbability;
            results.peak2AveRatio = m_CCDFResults->PeakToAverageRatio;

            Helper.CopyFloat(m_vectorOne, results.xData);
            Helper.CopyFloat(m_vectorTwo, results.yData);

            // The curve falls as dB rises; each factory point is read between the two curve points
            // whose probabilities enclose it, else it is -999, the results' "no value".
            results.tabularResults.Count = s_sixFactoryPointsInPercent.Length;
            for (int p = 0; p < s_sixFactoryPointsInPercent.Length; p++)
            {
                float percent = s_sixFactoryPointsInPercent[p];
                float dB = -999.0f;
                for (int i = 1; i < results.yData.Count; i++)
                {
                    float y0 = results.yData[i - 1], y1 = results.yData[i];
                    if (y0 >= percent && y1 <= percent && y0 != y1)
                    {
                        float x0 = results.xData[i - 1], x1 = results.xData[i];
                        dB = x0 + (x1 - x0) * (y0 - percent) / (y0 - y1);
                        break;
                    }
                }
                results.tabularResults[p] = dB;
            }
        }

        /// <summary>
        /// Sets up the CCDF for the acquisition (center, sampling rate, span) and the measurement
        /// bandwidth, creating the native object and its buffers on first use, and starts a new
        /// accumulation. filterChargeTime receives the samples the bandwidth filter needs to settle.
        /// </summary>
        public unsafe DSPLCcdfSetupReturn Init(double centerFreq, double sampleRate, double span, double measBW, ref int filterChargeTime)
        {
            if (m_pDemod == null)
            {
                m_pDemod = DspLibrary.CCDF.Create();
                m_CCDFResults = (DspLibrary.CCDFResults*) DspLibrary.malloc((uint) sizeof(DspLibrary.CCDFResults));
                m_CCDFParameters = (DspLibrary.CCDFParameters*) DspLibrary.malloc((uint) sizeof(DspLibrary.CCDFParameters));
                m_xDataGaussRef = DspLibrary.VecReal32_New(0);
                m_yDataGaussRef = DspLibrary.VecReal32_New(0);
                m_vectorOne = DspLibrary.VecReal32_New(0);
                m_vectorTwo = DspLibrary.VecReal32_New(0);
                m_cplxVector = DspLibrary.VecCplx32_New(0);
            }

            // A bandwidth wider than the span or than the sampling rate gives is out of range.
            if (measBW > span * 1.000001 || measBW > sampleRate || sampleRate <= 0.0)
            {
                return DSPLCcdfSetupReturn.OutOfRange;
            }

            m_centerFreq = centerFreq;
            m_sampleRate = sampleRate;
            m_span = span;
            m_measBW = measBW;
            m_CCDFParameters->CenterFrequency = centerFreq;
            m_CCDFParameters->SampleRate = sampleRate;
            m_CCDFParameters->Span = span;
            m_CCDFParameters->MeasurementBandwidth = measBW;
            try
            {
                filterChargeTime = DspLibrary.CCDF.Setup(m_pDemod, m_CCDFParameters);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            return DSPLCcdfSetupReturn.Success;
        }

        /// <summary>
        /// Adds the IQ samples to the accumulated CCDF; the results then hold everything accumulated
        /// since Init or Reset.
        /// </summary>
        public unsafe void Apply(IQArray iq)
        {
            if (m_pDemod == null)
            {
                throw new InvalidOperationException("CCDF not initialized");
            }
            Helper.CopyIQ32(iq, m_cplxVector);
            try
            {
                DspLibrary.CCDF.Apply(m_pDemod, m_cplxVector, m_CCDFResults, m_vectorOne, m_vectorTwo);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
        }

        /// <summary>Computes the Gaussian reference curve that GetGaussRefResults copies out.</summary>
        public unsafe void GetGaussianReference()
        {
            if (m_pDemod == null)
            {
                throw new InvalidOperationException("CCDF not initialized");
            }
            DspLibrary.CCDF.GaussianReference(m_pDemod, m_xDataGaussRef, m_yDataGaussRef);
        }

        /// <summary>Starts a new accumulation.</summary>
        public unsafe void Reset()
        {
            if (m_pDemod != null)
            {
                DspLibrary.CCDF.Reset(m_pDemod);
            }
        }

        private unsafe void CleanUpCpp()
        {
            if (!m_disposed)
            {
                DspLibrary.CCDF.Destroy(m_pDemod);
                DspLibrary.free(m_CCDFResults);
                DspLibrary.free(m_CCDFParameters);
                DspLibrary.VecReal32_Delete(m_xDataGaussRef);
                DspLibrary.VecReal32_Delete(m_yDataGaussRef);
                DspLibrary.VecReal32_Delete(m_vectorOne);
                DspLibrary.VecReal32_Delete(m_vectorTwo);
                DspLibrary.VecCplx32_Delete(m_cplxVector);
                m_pDemod = null;
                m_CCDFResults = null;
                m_CCDFParameters = null;
                m_xDataGaussRef = null;
                m_yDataGaussRef = null;
                m_vectorOne = null;
                m_vectorTwo = null;
                m_cplxVector = null;
                m_disposed = true;
            }
        }
    }
}
