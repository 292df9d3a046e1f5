// Stand-in for the maker's native DSP library (DspLibrary / DSPL): the phase noise engine. The
// carrier is found as the peak of a windowed spectrum; each offset band's IQ (tuned at the carrier
// or at an offset from it) gives an averaged power spectrum whose bins, over the window's noise
// bandwidth and relative to the carrier power, are the single-sideband noise L(f) in dBc/Hz at
// log-spaced offsets. Integrating L(f) gives the RMS phase noise, the jitter and the residual FM.
using System;
using System.Collections.Generic;
using System.Numerics;

public unsafe partial class DspLibrary
{
    public struct PhaseNoise
    {
        internal int m_handle;

        internal static PhaseNoiseEngine Engine(PhaseNoise* p)
        {
            return Handles.Get<PhaseNoiseEngine>(p->m_handle);
        }

        public static PhaseNoise* Create()
        {
            PhaseNoise* p = (PhaseNoise*)malloc((uint)sizeof(PhaseNoise));
            p->m_handle = Handles.Add(new PhaseNoiseEngine());
            return p;
        }

        public static void Destroy(PhaseNoise* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }

        public static void SetAverageCount(PhaseNoise* p, int n) { Engine(p).AverageCount = Math.Max(1, n); }
        public static void SetTraceBandwidth(PhaseNoise* p, double start, double stop) { Engine(p).SetTrace(start, stop); }
        public static void SetIntegrationBandwidth(PhaseNoise* p, double start, double stop) { Engine(p).IntegrationStart = start; Engine(p).IntegrationStop = stop; }
        public static void SetTracePointsPerDecade(PhaseNoise* p, int n) { Engine(p).PointsPerDecade = Math.Max(1, n); }

        /// <summary>Plans one band (offsets start to stop, acquired over span at fs); returns its index.</summary>
        public static int AddBand(PhaseNoise* p, double start, double stop, double span, double fs, bool tunedAtCarrier, bool last,
            out double offset, out int samples, out int traceOffset, out int points, out double traceStart, out double traceStop)
        {
            return Engine(p).AddBand(start, stop, span, fs, tunedAtCarrier, last, out offset, out samples, out traceOffset, out points, out traceStart, out traceStop);
        }

        public static void ClearBands(PhaseNoise* p) { Engine(p).ClearBands(); }

        /// <summary>Sets up the carrier search; returns its sample count.</summary>
        public static int SetCarrier(PhaseNoise* p, double frequency, double fs, double thresholddBm)
        {
            return Engine(p).SetCarrier(frequency, fs, thresholddBm);
        }

        /// <summary>Finds the carrier; false when it is below the threshold.</summary>
        public static bool MeasureCarrier(PhaseNoise* p, VecCplx32* iq, double fs, out double frequencyError, out double powerWatts)
        {
            return Engine(p).MeasureCarrier(DspMath.ReadCplx32(iq), fs, out frequencyError, out powerWatts);
        }

        public static void BeginSweep(PhaseNoise* p) { Engine(p).BeginSweep(); }
        public static void AddData(PhaseNoise* p, VecCplx32* iq, double fs, int band) { Engine(p).AddData(DspMath.ReadCplx32(iq), fs, band); }

        /// <summary>The band's trace points in dBc/Hz (peak or average of the bins in each point).</summary>
        public static void GetBandTrace(PhaseNoise* p, int band, DetectorType detector, VecReal32* output)
        {
            double[] t = Engine(p).BandTrace(band, detector);
            DspMath.WriteReal32(output, t, t.Length);
        }

        public static void EndSweep(PhaseNoise* p) { Engine(p).EndSweep(); }

        /// <summary>RMS phase noise (degrees), total and random jitter (s), residual FM (Hz).</summary>
        public static void GetResults(PhaseNoise* p, out double phaseNoise, out double totalJitter, out double randomJitter, out double residualFM)
        {
            PhaseNoiseEngine e = Engine(p);
            phaseNoise = e.PhaseNoiseDegrees;
            totalJitter = e.TotalJitter;
            randomJitter = e.RandomJitter;
            residualFM = e.ResidualFM;
        }

        public static void ResetAveraging(PhaseNoise* p) { Engine(p).ResetAveraging(); }
    }
}

internal class PhaseNoiseEngine
{
    private class Band
    {
        public double Offset, Fs;
        public int Samples, First, Points;
        public double[] Average, Peak;
        public int Averaged;
    }

    private const DspLibrary.WindowType Window = DspLibrary.WindowType.BLACKMANHARRIS;

    public int AverageCount = 1, PointsPerDecade = 10;
    public double IntegrationStart, IntegrationStop;
    public double PhaseNoiseDegrees = double.NaN, TotalJitter = double.NaN, RandomJitter = double.NaN, ResidualFM = double.NaN;

    private double m_traceStart = 1e3, m_traceStop = 1e6;
    private readonly List<Band> m_bands = new List<Band>();
    private double m_carrierFrequency, m_carrierFs, m_threshold, m_carrierWatts;
    private int m_carrierSamples;

    public void SetTrace(double start, double stop)
    {
        if (start <= 0 || stop <= start)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Invalid offset range");
        }
        m_traceStart = start;
        m_traceStop = stop;
    }

    private int TracePoints
    {
        get { return (int)Math.Round(Math.Log10(m_traceStop / m_traceStart)) * PointsPerDecade + 1; }
    }

    private double PointFrequency(int k)
    {
        return m_traceStart * Math.Pow(m_traceStop / m_traceStart, (double)k / (TracePoints - 1));
    }

    public void ClearBands()
    {
        m_bands.Clear();
    }

    public int AddBand(double start, double stop, double span, double fs, bool tunedAtCarrier, bool last,
        out double offset, out int samples, out int traceOffset, out int points, out double traceStart, out double traceStop)
    {
        if (fs <= 0 || span <= 0 || stop <= start)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Invalid phase noise band");
        }
        Band b = new Band { Fs = fs, Offset = tunedAtCarrier ? 0 : (start + stop) / 2 };
        // the carrier's window lobe must lie well inside the lowest offset: 16 bins or more up to it
        int n = 256;
        double lowest = Math.Max(start, m_traceStart);
        while (n < (1 << 22) && fs / n > lowest / 16)
        {
            n *= 2;
        }
        b.Samples = n;
        int first = -1, count = 0;
        for (int k = 0; k < TracePoints; k++)
        {
            double f = PointFrequency(k);
            if (f >= start && (f < stop || (last && f <= stop * 1.000001)))
            {
                if (first < 0)
                {
                    first = k;
                }
                count++;
            }
        }
        b.First = Math.Max(first, 0);
        b.Points = count;
        m_bands.Add(b);
        offset = b.Offset;
        samples = b.Samples;
        traceOffset = b.First;
        points = b.Points;
        traceStart = count > 0 ? PointFrequency(b.First) : start;
        traceStop = count > 0 ? PointFrequency(b.First + count - 1) : stop;
        return m_bands.Count - 1;
    }

    public int SetCarrier(double frequency, double fs, double thresholddBm)
    {
        m_carrierFrequency = frequency;
        m_carrierFs = fs;
        m_threshold = thresholddBm;
        m_carrierSamples = 4096;
        return m_carrierSamples;
    }

    public bool MeasureCarrier(Complex[] iq, double fs, out double frequencyError, out double powerWatts)
    {
        int n = Math.Min(iq.Length, m_carrierSamples);
        if (n < 16)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputDataTooShort, "Input data too short");
        }
        Complex[] x = new Complex[n];
        Array.Copy(iq, x, n);
        double[] w = DspMath.Window(Window, n);
        double[] p = DspMath.PowerSpectrum(x, w);
        int peak = 0;
        for (int k = 1; k < n; k++)
        {
            if (p[k] > p[peak])
            {
                peak = k;
            }
        }
        // parabolic interpolation of the peak in dB, power summed over the main lobe
        double delta = 0;
        if (peak > 0 && peak < n - 1)
        {
            double a = 10 * Math.Log10(p[peak - 1]), b = 10 * Math.Log10(p[peak]), c = 10 * Math.Log10(p[peak + 1]);
            double d = a - 2 * b + c;
            delta = d != 0 ? 0.5 * (a - c) / d : 0;
        }
        frequencyError = (peak - n / 2 + delta) * fs / n;
        double sum = 0;
        for (int k = Math.Max(0, peak - 4); k <= Math.Min(n - 1, peak + 4); k++)
        {
            sum += p[k];
        }
        m_carrierWatts = sum / DspMath.NoiseBandwidthBins(w);
        powerWatts = m_carrierWatts;
        return DspMath.WattsTodBm(m_carrierWatts) >= m_threshold;
    }

    public void BeginSweep()
    {
    }

    public void ResetAveraging()
    {
        foreach (Band b in m_bands)
        {
            b.Average = null;
            b.Peak = null;
            b.Averaged = 0;
        }
    }

    private Band BandAt(int index)
    {
        if (index < 0 || index >= m_bands.Count)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Band index out of range");
        }
        return m_bands[index];
    }

    public void AddData(Complex[] iq, double fs, int band)
    {
        Band b = BandAt(band);
        if (m_carrierWatts <= 0)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "No carrier measured");
        }
        int n = b.Samples;
        if (iq.Length < n)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputDataTooShort, "Input data too short");
        }
        double[] w = DspMath.Window(Window, n);
        int records = iq.Length / n;
        double[] bins = new double[n];
        Complex[] rec = new Complex[n];
        for (int r = 0; r < records; r++)
        {
            Array.Copy(iq, r * n, rec, 0, n);
            double[] ps = DspMath.PowerSpectrum(rec, w);
            for (int k = 0; k < n; k++)
            {
                bins[k] += ps[k] / records;
            }
        }
        double binWidth = fs / n;
        double noiseBandwidth = DspMath.NoiseBandwidthBins(w) * binWidth;
        double[] avg = new double[b.Points], peak = new double[b.Points];
        for (int i = 0; i < b.Points; i++)
        {
            int k = b.First + i;
            double f = PointFrequency(k);
            // the point's share of the offsets: between the geometric midpoints to its neighbours
            double lo = k > 0 ? Math.Sqrt(f * PointFrequency(k - 1)) : f;
            double hi = k < TracePoints - 1 ? Math.Sqrt(f * PointFrequency(k + 1)) : f;
            double sum = 0, max = 0;
            int c = 0;
            foreach (int sign in b.Offset == 0 ? new[] { 1, -1 } : new[] { 1 })
            {
                int k0 = (int)Math.Ceiling((sign * (sign > 0 ? lo : hi) - b.Offset) / binWidth) + n / 2;
                int k1 = (int)Math.Floor((sign * (sign > 0 ? hi : lo) - b.Offset) / binWidth) + n / 2;
                if (k1 < k0)
                {
                    k0 = k1 = (int)Math.Round((sign * f - b.Offset) / binWidth) + n / 2;
                }
                for (int j = Math.Max(0, k0); j <= Math.Min(n - 1, k1); j++, c++)
                {
                    sum += bins[j];
                    max = Math.Max(max, bins[j]);
                }
            }
            double scale = 1.0 / (noiseBandwidth * m_carrierWatts);
            avg[i] = c > 0 ? sum / c * scale : 0;
            peak[i] = max * scale;
        }
        b.Averaged = Math.Min(b.Averaged + 1, AverageCount);
        if (b.Average == null)
        {
            b.Average = avg;
            b.Peak = peak;
            return;
        }
        for (int i = 0; i < b.Points; i++)
        {
            b.Average[i] += (avg[i] - b.Average[i]) / b.Averaged;
            b.Peak[i] += (peak[i] - b.Peak[i]) / b.Averaged;
        }
    }

    public double[] BandTrace(int band, DspLibrary.DetectorType detector)
    {
        Band b = BandAt(band);
        if (b.Average == null)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "No data for this band");
        }
        double[] src = detector == DspLibrary.DetectorType.Max ? b.Peak : b.Average;
        double[] t = new double[src.Length];
        for (int i = 0; i < t.Length; i++)
        {
            t[i] = src[i] > 0 ? 10 * Math.Log10(src[i]) : -400.0;
        }
        return t;
    }

    /// <summary>
    /// Integrates L(f) over the integration band (log-log trapezoids of the averaged trace):
    /// phase variance 2∫L, frequency variance 2∫f²L. Random jitter leaves out spurs: points more
    /// than 10 dB above the median of their neighbours take that median.
    /// </summary>
    public void EndSweep()
    {
        int points = TracePoints;
        double[] l = new double[points];
        bool[] have = new bool[points];
        foreach (Band b in m_bands)
        {
            if (b.Average == null)
            {
                continue;
            }
            for (int i = 0; i < b.Points; i++)
            {
                l[b.First + i] = b.Average[i];
                have[b.First + i] = true;
            }
        }
        double[] smooth = new double[points];
        for (int k = 0; k < points; k++)
        {
            List<double> near = new List<double>();
            for (int j = Math.Max(0, k - 5); j <= Math.Min(points - 1, k + 5); j++)
            {
                if (have[j]) near.Add(l[j]);
            }
            near.Sort();
            double median = near.Count > 0 ? near[near.Count / 2] : 0;
            smooth[k] = l[k] > 10 * median ? median : l[k];
        }
        double phase = 0, randomPhase = 0, freq = 0;
        for (int k = 0; k + 1 < points; k++)
        {
            double f0 = PointFrequency(k), f1 = PointFrequency(k + 1);
            if (!have[k] || !have[k + 1] || f1 <= IntegrationStart || f0 >= IntegrationStop)
            {
                continue;
            }
            double a = Math.Max(f0, IntegrationStart), b = Math.Min(f1, IntegrationStop);
            phase += Segment(f0, f1, l[k], l[k + 1], a, b, 0);
            randomPhase += Segment(f0, f1, smooth[k], smooth[k + 1], a, b, 0);
            freq += Segment(f0, f1, l[k], l[k + 1], a, b, 2);
        }
        double rad = Math.Sqrt(2 * phase);
        PhaseNoiseDegrees = rad * 180 / Math.PI;
        TotalJitter = rad / (2 * Math.PI * m_carrierFrequency);
        RandomJitter = Math.Sqrt(2 * randomPhase) / (2 * Math.PI * m_carrierFrequency);
        ResidualFM = Math.Sqrt(2 * freq);
    }

    /// <summary>∫ f^m L(f) df from a to b, L a power law through (f0, l0) and (f1, l1).</summary>
    private static double Segment(double f0, double f1, double l0, double l1, double a, double b, int m)
    {
        if (l0 <= 0 || l1 <= 0)
        {
            return 0.5 * (l0 + l1) * Math.Pow((a + b) / 2, m) * (b - a);
        }
        // in x = f / f0, so that steep slopes between close points do not overflow
        double slope = Math.Log(l1 / l0) / Math.Log(f1 / f0) + m;
        double c = l0 * Math.Pow(f0, m + 1);
        if (Math.Abs(slope + 1) < 1e-9)
        {
            return c * Math.Log(b / a);
        }
        return c * (Math.Pow(b / f0, slope + 1) - Math.Pow(a / f0, slope + 1)) / (slope + 1);
    }
}
