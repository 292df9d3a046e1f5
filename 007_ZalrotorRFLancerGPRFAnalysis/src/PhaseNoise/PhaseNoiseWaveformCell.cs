/*
 * Phase noise trace result that can apply a moving-average smoothing when read through
 * IWaveformResult. GetValue takes the prefiltered waveform and, if SmoothingEnable is set, smooths
 * it in place with a window of SmoothingCount points on each side. Smoothing averages the maximum
 * and minimum y values separately.
 */
using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Trace results for the PhaseNoise measurement
    /// </summary>
    public class PhaseNoiseWaveformCell : WaveformCell, IWaveformResult
    {
        #region Private Data

        private IPhaseNoiseTraceParameters m_parameters;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PhaseNoiseWaveformCell(InstrumentStateDatabase db, string name, IWaveformInternal initialValue,
            IXDomainDescription xDomain, IPhaseNoiseTraceParameters trace, ResultLimitInformation resultInfo)
            : base(db, name, initialValue, xDomain, trace, resultInfo)
        {
            m_parameters = trace;
        }

        #endregion

        #region IWaveformResult Members

        /// <summary>
        /// Gets the value of the result, smoothed if smoothing is enabled.
        /// </summary>
        IWaveform IWaveformResult.GetValue()
        {
            IWaveform w = this.GetPrefilteredValue();

            if (m_parameters.SmoothingEnable.Value)
            {
                // The cast truncates, so a count of 3.7 becomes 3.
                int smoothingCount = (int)m_parameters.SmoothingCount.Value;
                Smooth(w, smoothingCount);
            }
            return w;
        }

        #endregion

        /// <summary>
        /// Moving average in place over yMaximum and yMinimum. Each window reads the values as they
        /// were before smoothing.
        /// </summary>
        private void Smooth(IWaveform w, int n)
        {
            // Snapshots the values before any are overwritten; without this, each window would
            // read points that were already smoothed.
            int count = w.Count;
            float[] srcMax = new float[count];
            float[] srcMin = new float[count];
            bool[] srcValid = new bool[count];
            for (int k = 0; k < count; k++)
            {
                WaveformPoint q = w[k];
                srcMax[k] = q.yMaximum;
                srcMin[k] = q.yMinimum;
                srcValid[k] = q.IsValid;
            }

            for (int i = 0; i < w.Count; i++)
            {
                WaveformPoint p = w[i];
                // Invalid points keep their values and are never smoothed.
                if (!p.IsValid)
                {
                    continue;
                }

                float raveMax = 0.0f;
                float raveMin = 0.0f;
                int innerLoopCount = 0;

                // Find points before and after - so (n * 2 + 1) loops
                for (int j = i - n; j <= i + n; j++)
                {
                    // Windows are cut at the ends. With n = 2 and valid data, point 0 averages
                    // points 0 to 2 (three values), while an inner point averages five.
                    if (j < 0 || j >= w.Count)
                    {
                        continue;
                    }

                    // Invalid neighbours are left out of both the sum and the count.
                    if (!srcValid[j])
                    {
                        continue;
                    }

                    raveMax += srcMax[j];
                    raveMin += srcMin[j];
                    innerLoopCount++;
                }

                p.yMaximum = raveMax / innerLoopCount;
                p.yMinimum = raveMin / innerLoopCount;
                w.SetPoint(i, p);
            }
        }
    }
}
