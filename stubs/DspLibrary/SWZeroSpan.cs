// Stand-in for the maker's native DSP library (DspLibrary / DSPL): zero span (power versus time).
// Without an RBW the power of each IQ sample is given; with one, the IQ is filtered by a Gaussian
// RBW filter, decimated by a power of two that keeps the sample rate at least four RBWs, and the
// power of each output sample is given.
using System;
using System.Numerics;

public unsafe partial class DspLibrary
{
    public struct SWZeroSpan
    {
        private int m_handle;

        /// <summary>Lowest sample rate over RBW the Gaussian filter needs to stay free of aliasing.</summary>
        public const double RateOverRBW = 4.0;

        public static double GetMaxRBW(double sampleFreq, double maxSampleFreq)
        {
            return Math.Min(sampleFreq, maxSampleFreq) / RateOverRBW;
        }

        public static double GetMaxRBW(double maxSampleFreq)
        {
            return maxSampleFreq / RateOverRBW;
        }

        /// <summary>
        /// The largest power-of-two decimation of maxSampleFreq that keeps four samples per RBW, the
        /// sample rate it gives, and the span that rate carries (no more than span).
        /// </summary>
        public static void GetDecimationRate(double maxSampleFreq, double span, double rbw, out int decimation, out double sampleRate, out double spanForSampleRate)
        {
            if (maxSampleFreq <= 0 || rbw <= 0)
            {
                throw new Error(ErrorInputParameters, "Invalid zero span parameters");
            }
            decimation = 1;
            while (maxSampleFreq / (decimation * 2) >= RateOverRBW * rbw)
            {
                decimation *= 2;
            }
            sampleRate = maxSampleFreq / decimation;
            spanForSampleRate = Math.Min(span, sampleRate / DspMath.SpanFactor);
        }

        /// <summary>A zero span without RBW filter: the power of every sample.</summary>
        public static SWZeroSpan* Create()
        {
            SWZeroSpan* p = (SWZeroSpan*)malloc((uint)sizeof(SWZeroSpan));
            p->m_handle = Handles.Add(new ZeroSpanEngine(null, 1));
            return p;
        }

        /// <summary>
        /// A zero span with a Gaussian RBW filter for data at maxSampleFreq / hwDecimation; gives the
        /// output sample rate and the input samples the filter needs before its first full output.
        /// </summary>
        public static SWZeroSpan* Create(double maxSpan, double maxSampleFreq, double rbw, long hwDecimation, out double sampleRate, out int preChargeSamples)
        {
            if (maxSpan <= 0 || maxSampleFreq <= 0 || rbw <= 0 || hwDecimation < 1)
            {
                throw new Error(ErrorInputParameters, "Invalid zero span parameters");
            }
            double inRate = maxSampleFreq / hwDecimation;
            int decimation = 1;
            while (inRate / (decimation * 2) >= RateOverRBW * rbw)
            {
                decimation *= 2;
            }
            double[] h = DspMath.GaussianFilter(rbw, inRate);
            sampleRate = inRate / decimation;
            preChargeSamples = (h.Length - 1) / 2;
            SWZeroSpan* p = (SWZeroSpan*)malloc((uint)sizeof(SWZeroSpan));
            p->m_handle = Handles.Add(new ZeroSpanEngine(h, decimation));
            return p;
        }

        public static void Destroy(SWZeroSpan* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }

        public static void Apply(SWZeroSpan* p, VecCplx32* input, VecReal32* output, PowerUnit unit)
        {
            double[] r = Handles.Get<ZeroSpanEngine>(p->m_handle).Apply(DspMath.ReadCplx32(input), unit);
            DspMath.WriteReal32(output, r, r.Length);
        }
    }
}

internal class ZeroSpanEngine
{
    private readonly double[] m_filter;
    private readonly int m_decimation;

    public ZeroSpanEngine(double[] filter, int decimation)
    {
        m_filter = filter;
        m_decimation = decimation;
    }

    public double[] Apply(Complex[] x, DspLibrary.PowerUnit unit)
    {
        int n = (x.Length + m_decimation - 1) / m_decimation;
        double[] r = new double[n];
        int half = m_filter == null ? 0 : (m_filter.Length - 1) / 2;
        for (int k = 0; k < n; k++)
        {
            int c = k * m_decimation;
            Complex y;
            if (m_filter == null)
            {
                y = x[c];
            }
            else
            {
                // centred filter; at the record's edges the taps that fall outside are dropped and
                // the rest renormalised
                y = Complex.Zero;
                double g = 0;
                for (int j = -half; j <= half; j++)
                {
                    int i = c + j;
                    if (i >= 0 && i < x.Length)
                    {
                        y += x[i] * m_filter[j + half];
                        g += m_filter[j + half];
                    }
                }
                y /= g;
            }
            r[k] = DspMath.Convert(DspMath.PowerW(y.Real, y.Imaginary), unit);
        }
        return r;
    }
}
