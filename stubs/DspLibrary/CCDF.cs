// Stand-in for the maker's native DSP library (DspLibrary / DSPL): the CCDF engine. The IQ is
// band-limited to +-bandwidth/2 at the sample rate given (when the bandwidth is below it), the
// filter's charge samples are dropped, and each sample's power goes into a histogram of 0.01 dB bins
// that accumulates until reset. The curve is the percentage of samples whose power lies at least
// x dB above the average power, from 0 dB up to the peak-to-average ratio, where it ends at 0 %.
using System;
using System.Numerics;

public unsafe partial class DspLibrary
{
    public struct CCDF
    {
        internal int m_handle;

        private static CcdfEngine Engine(CCDF* p)
        {
            return Handles.Get<CcdfEngine>(p->m_handle);
        }

        public static CCDF* Create()
        {
            CCDF* p = (CCDF*)malloc((uint)sizeof(CCDF));
            p->m_handle = Handles.Add(new CcdfEngine());
            return p;
        }

        public static void Destroy(CCDF* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }

        /// <summary>Sets up the measurement; returns the filter's charge time in samples.</summary>
        public static int Setup(CCDF* p, CCDFParameters* parameters)
        {
            return Engine(p).Setup(parameters->CenterFrequency, parameters->SampleRate, parameters->Span, parameters->MeasurementBandwidth);
        }

        /// <summary>Adds the samples to the accumulation and writes the results and curve so far.</summary>
        public static void Apply(CCDF* p, VecCplx32* iq, CCDFResults* results, VecReal32* xData, VecReal32* yData)
        {
            CcdfEngine e = Engine(p);
            e.Add(DspMath.ReadCplx32(iq));
            e.Results(results, xData, yData);
        }

        public static void Reset(CCDF* p)
        {
            Engine(p).Reset();
        }

        /// <summary>The CCDF of Gaussian noise: 100·exp(-10^(x/10)) percent at x dB above average.</summary>
        public static void GaussianReference(CCDF* p, VecReal32* xData, VecReal32* yData)
        {
            int n = (int)Math.Ceiling(CcdfEngine.GaussianLimitdB / CcdfEngine.BinWidthdB) + 1;
            VecReal32_Zero(xData, n);
            VecReal32_Zero(yData, n);
            for (int i = 0; i < n; i++)
            {
                double x = i * CcdfEngine.BinWidthdB;
                xData->m_data[i] = (float)x;
                yData->m_data[i] = (float)(100.0 * Math.Exp(-Math.Pow(10.0, x / 10.0)));
            }
        }
    }
}

internal class CcdfEngine
{
    public const double BinWidthdB = 0.01;
    private const double LowestdBm = -250.0;
    private const double HighestdBm = 100.0;
    /// <summary>x range of the Gaussian reference: there it falls below 0.00001 %.</summary>
    public const double GaussianLimitdB = 11.7;

    private long[] m_histogram = new long[(int)((HighestdBm - LowestdBm) / BinWidthdB) + 1];
    private long m_count;
    private double m_sumWatts;
    private double m_peakWatts;
    private double[] m_filter;

    public int Setup(double centerFrequency, double sampleRate, double span, double bandwidth)
    {
        if (sampleRate <= 0 || span <= 0 || bandwidth <= 0 || bandwidth > sampleRate)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "CCDF bandwidth out of range");
        }
        // the measurement bandwidth is cut out of what the sample rate holds by a low-pass filter
        m_filter = bandwidth < sampleRate ? DspMath.LowPass(bandwidth / 2, bandwidth * 0.1, sampleRate) : null;
        Reset();
        return m_filter == null ? 0 : m_filter.Length - 1;
    }

    public void Reset()
    {
        Array.Clear(m_histogram, 0, m_histogram.Length);
        m_count = 0;
        m_sumWatts = 0;
        m_peakWatts = 0;
    }

    public void Add(Complex[] iq)
    {
        int start = 0;
        if (m_filter != null)
        {
            iq = Filter(iq, m_filter);
            start = m_filter.Length - 1;
        }
        if (iq.Length - start <= 0)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputDataTooShort, "Input data too short");
        }
        for (int i = start; i < iq.Length; i++)
        {
            double w = DspMath.PowerW(iq[i].Real, iq[i].Imaginary);
            m_sumWatts += w;
            m_peakWatts = Math.Max(m_peakWatts, w);
            m_count++;
            m_histogram[Bin(DspMath.WattsTodBm(w))]++;
        }
    }

    private static int Bin(double dBm)
    {
        int b = (int)Math.Floor((dBm - LowestdBm) / BinWidthdB);
        return Math.Max(0, Math.Min(b, (int)((HighestdBm - LowestdBm) / BinWidthdB)));
    }

    private static Complex[] Filter(Complex[] x, double[] h)
    {
        Complex[] y = new Complex[x.Length];
        for (int i = 0; i < x.Length; i++)
        {
            Complex s = Complex.Zero;
            int kmax = Math.Min(h.Length - 1, i);
            for (int k = 0; k <= kmax; k++)
            {
                s += h[k] * x[i - k];
            }
            y[i] = s;
        }
        return y;
    }

    public unsafe void Results(DspLibrary.CCDFResults* results, DspLibrary.VecReal32* xData, DspLibrary.VecReal32* yData)
    {
        if (m_count == 0)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputDataTooShort, "No samples accumulated");
        }
        double average = m_sumWatts / m_count;
        double averagedBm = DspMath.WattsTodBm(average);
        double peakToAverage = 10.0 * Math.Log10(m_peakWatts / average);
        int first = Bin(averagedBm);

        // counts in and above each bin, from the top down
        int points = Math.Max(1, (int)Math.Ceiling(peakToAverage / BinWidthdB));
        DspLibrary.VecReal32_Zero(xData, points + 1);
        DspLibrary.VecReal32_Zero(yData, points + 1);
        long above = 0;
        long[] aboveBin = new long[m_histogram.Length + 1];
        for (int b = m_histogram.Length - 1; b >= 0; b--)
        {
            above += m_histogram[b];
            aboveBin[b] = above;
        }
        for (int i = 0; i < points; i++)
        {
            int b = first + i;
            long n = b < aboveBin.Length ? aboveBin[b] : 0;
            xData->m_data[i] = (float)(i * BinWidthdB);
            yData->m_data[i] = (float)(100.0 * n / m_count);
        }
        // no sample lies above the peak
        xData->m_data[points] = (float)peakToAverage;
        yData->m_data[points] = 0;
        results->AveragePower = (float)averagedBm;
        results->AveragePowerProbability = yData->m_data[0];
        results->PeakToAverageRatio = (float)peakToAverage;
    }
}
