using System;
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public partial class CCDFAnalyzerDSP
    {
        /// <summary>
        /// Probabilities, in percent, of the six factory-selected points, in the order of
        /// CCDFSixFactoryPointInPercent.
        /// </summary>
        private static readonly float[] s_sixFactoryPointsInPercent = { 1.0f, 0.1f, 0.01f, 0.001f, 0.0001f, 0.00001f };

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
            // whose probabilities enclose it.
            results.tabularResults.Count = s_sixFactoryPointsInPercent.Length;
            for (int p = 0; p < s_sixFactoryPointsInPercent.Length; p++)
            {
                float percent = s_sixFactoryPointsInPercent[p];
                float dB = Module1.NotANumber;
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
