// Stand-in for the maker's native DSP library (DspLibrary / DSPL): the occupied bandwidth engine.
// Each window of IQ gives a windowed power spectrum; the windows of one record are power-averaged
// and the record's spectrum joins the history (running average or max hold). Over the measurement
// bandwidth the occupied bandwidth holds the given percentage of the power, split evenly between
// the two sides; the x dB bandwidth runs out from the peak to the first bins x dB below it.
using System;
using System.Numerics;

public unsafe partial class DspLibrary
{
    public const int ErrorXdBBWLeftRightSearch = 8049;
    public const int ErrorXdBBWRightLeftSearch = 8050;

    public struct OBW
    {
        internal int m_handle;

        private static ObwEngine Engine(OBW* p)
        {
            return Handles.Get<ObwEngine>(p->m_handle);
        }

        public static OBW* Create()
        {
            OBW* p = (OBW*)malloc((uint)sizeof(OBW));
            p->m_handle = Handles.Add(new ObwEngine());
            return p;
        }

        public static void Destroy(OBW* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }

        /// <summary>Sets up the measurement; returns the window length and gives the RBW it reaches.</summary>
        public static int Init(OBW* p, double centerFrequency, double sampleRate, double measurementBandwidth, double acqSpan,
            double rbw, bool vbwEnabled, double vbw, float percent, float xdB, bool averaging, int averages, bool maxHold,
            out double actualRBW)
        {
            return Engine(p).Init(centerFrequency, sampleRate, measurementBandwidth, acqSpan, rbw, vbwEnabled, vbw, percent, xdB,
                averaging, averages, maxHold, out actualRBW);
        }

        public static void ClearHistory(OBW* p)
        {
            Engine(p).ClearHistory();
        }

        public static void AddData(OBW* p, VecCplx32* iq)
        {
            Engine(p).AddData(DspMath.ReadCplx32(iq));
        }

        /// <summary>Ends the record and computes the results; returns 0 or the x dB search error.</summary>
        public static int AddDataEnd(OBW* p)
        {
            return Engine(p).AddDataEnd();
        }

        /// <summary>Bins within the acquired span, in dBm.</summary>
        public static void GetSpectrum(OBW* p, VecReal32* output)
        {
            double[] s = Engine(p).Spectrum();
            DspMath.WriteReal32(output, s, s.Length);
        }

        /// <summary>Bandwidth (Hz), total power (dBm), edge frequencies (Hz) and edge levels (dBm).</summary>
        public static void GetOBWResults(OBW* p, out float bandwidth, out float power, out float leftFrequency, out float leftPower,
            out float rightFrequency, out float rightPower)
        {
            ObwEngine e = Engine(p);
            bandwidth = (float)(e.ObwRight - e.ObwLeft);
            power = (float)e.TotalPowerdBm;
            leftFrequency = (float)e.ObwLeft;
            rightFrequency = (float)e.ObwRight;
            leftPower = (float)e.LevelAt(e.ObwLeft);
            rightPower = (float)e.LevelAt(e.ObwRight);
        }

        /// <summary>Bandwidth (Hz), peak level (dBm) and edge frequencies (Hz) x dB below the peak.</summary>
        public static void GetXdBBWResults(OBW* p, out float bandwidth, out float peak, out float leftFrequency, out float rightFrequency)
        {
            ObwEngine e = Engine(p);
            bandwidth = (float)(e.XdBRight - e.XdBLeft);
            peak = (float)e.PeakdBm;
            leftFrequency = (float)e.XdBLeft;
            rightFrequency = (float)e.XdBRight;
        }

        /// <summary>Offset of the occupied band's centre from the centre frequency (Hz).</summary>
        public static float GetFrequencyError(OBW* p)
        {
            ObwEngine e = Engine(p);
            return (float)((e.ObwLeft + e.ObwRight) / 2 - e.Center);
        }

        public static int GetAverageCount(OBW* p)
        {
            return Engine(p).Averaged;
        }
    }
}

internal class ObwEngine
{
    private const DspLibrary.WindowType Window = DspLibrary.WindowType.BLACKMANHARRIS;

    public double Center;
    public int Averaged;
    public double ObwLeft, ObwRight, XdBLeft, XdBRight, TotalPowerdBm, PeakdBm;

    private double m_fs, m_measBW, m_acqSpan, m_rbw, m_vbw, m_percent, m_xdB;
    private bool m_vbwEnabled, m_averaging, m_maxHold;
    private int m_averages, m_samples;
    private double[] m_window, m_record, m_history, m_video;
    private int m_recordBlocks, m_videos;

    public int Init(double center, double fs, double measBW, double acqSpan, double rbw, bool vbwEnabled, double vbw, float percent,
        float xdB, bool averaging, int averages, bool maxHold, out double actualRBW)
    {
        if (fs <= 0 || rbw <= 0 || measBW <= 0 || acqSpan <= 0 || percent <= 0 || percent >= 100)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Invalid OBW parameters");
        }
        Center = center;
        m_fs = fs;
        m_measBW = Math.Min(measBW, acqSpan);
        m_acqSpan = Math.Min(acqSpan, fs);
        m_rbw = rbw;
        m_vbwEnabled = vbwEnabled;
        m_vbw = vbw;
        m_percent = percent;
        m_xdB = Math.Abs(xdB);
        m_averaging = averaging;
        m_averages = Math.Max(1, averages);
        m_maxHold = maxHold;
        double bw = DspMath.Bandwidth3dBBins(Window);
        m_samples = Math.Max(16, (int)Math.Ceiling(bw * fs / rbw));
        m_window = DspMath.Window(Window, m_samples);
        actualRBW = bw * fs / m_samples;
        ClearHistory();
        return m_samples;
    }

    public void ClearHistory()
    {
        m_history = null;
        m_video = null;
        m_record = null;
        m_recordBlocks = 0;
        Averaged = 0;
    }

    public void AddData(Complex[] iq)
    {
        if (m_window == null)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "OBW not initialized");
        }
        if (iq.Length < m_samples)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputDataTooShort, "Input data too short");
        }
        Complex[] x = new Complex[m_samples];
        Array.Copy(iq, x, m_samples);
        double[] p = DspMath.PowerSpectrum(x, m_window);
        m_recordBlocks++;
        if (m_record == null)
        {
            m_record = p;
            return;
        }
        for (int k = 0; k < p.Length; k++)
        {
            m_record[k] += (p[k] - m_record[k]) / m_recordBlocks;
        }
    }

    public int AddDataEnd()
    {
        if (m_record == null)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputDataTooShort, "No data for this record");
        }
        double[] p = m_record;
        if (m_vbwEnabled && m_vbw > 0 && m_vbw < m_rbw)
        {
            m_video = SteppedSpectrumEngine.VideoFilter(m_video, p, m_vbw, m_rbw, ref m_videos);
        }
        m_record = null;
        m_recordBlocks = 0;
        if (m_history == null || !(m_averaging || m_maxHold))
        {
            m_history = p;
            Averaged = 1;
        }
        else
        {
            Averaged = m_averaging ? Math.Min(Averaged + 1, m_averages) : Averaged + 1;
            for (int k = 0; k < p.Length; k++)
            {
                m_history[k] = m_maxHold ? Math.Max(m_history[k], p[k]) : m_history[k] + (p[k] - m_history[k]) / Averaged;
            }
        }
        return Measure();
    }

    private double BinFrequency(int k)
    {
        return Center + (k - m_samples / 2) * m_fs / m_samples;
    }

    private int FirstBin(double span)
    {
        return Math.Max(0, (int)Math.Ceiling(m_samples / 2 - span / 2 / (m_fs / m_samples)));
    }

    private int LastBin(double span)
    {
        return Math.Min(m_samples - 1, (int)Math.Floor(m_samples / 2 + span / 2 / (m_fs / m_samples)));
    }

    private int Measure()
    {
        double[] p = m_history;
        double binWidth = m_fs / m_samples;
        double enbw = DspMath.NoiseBandwidthBins(m_window);
        int lo = FirstBin(m_measBW), hi = LastBin(m_measBW);
        double total = 0;
        for (int k = lo; k <= hi; k++)
        {
            total += p[k];
        }
        TotalPowerdBm = DspMath.WattsTodBm(total / enbw);

        // each side leaves (100 - percent) / 2 % of the power outside, interpolated within a bin
        double outside = total * (1 - m_percent / 100) / 2;
        ObwLeft = Edge(p, lo, hi, 1, outside, binWidth);
        ObwRight = Edge(p, hi, lo, -1, outside, binWidth);

        int peak = lo;
        for (int k = lo; k <= hi; k++)
        {
            if (p[k] > p[peak])
            {
                peak = k;
            }
        }
        PeakdBm = DspMath.WattsTodBm(p[peak]);
        double threshold = p[peak] * Math.Pow(10, -m_xdB / 10);
        int left = peak, right = peak;
        while (left > lo && p[left] >= threshold)
        {
            left--;
        }
        while (right < hi && p[right] >= threshold)
        {
            right++;
        }
        int code = 0;
        if (p[left] >= threshold)
        {
            code = DspLibrary.ErrorXdBBWLeftRightSearch;
        }
        else if (p[right] >= threshold)
        {
            code = DspLibrary.ErrorXdBBWRightLeftSearch;
        }
        XdBLeft = Crossing(p, left, left + 1, threshold);
        XdBRight = Crossing(p, right, right - 1, threshold);
        return code;
    }

    /// <summary>Frequency at which the power summed from bin 'from' in direction dir reaches 'target'.</summary>
    private double Edge(double[] p, int from, int to, int dir, double target, double binWidth)
    {
        double sum = 0;
        for (int k = from; dir > 0 ? k <= to : k >= to; k += dir)
        {
            if (sum + p[k] >= target)
            {
                double frac = p[k] > 0 ? (target - sum) / p[k] : 0;
                return BinFrequency(k) + dir * (frac - 0.5) * binWidth;
            }
            sum += p[k];
        }
        return BinFrequency(to);
    }

    /// <summary>Frequency between bin 'below' (under the threshold) and bin 'above', interpolated in dB.</summary>
    private double Crossing(double[] p, int below, int above, double threshold)
    {
        double a = 10 * Math.Log10(Math.Max(p[below], 1e-300)), b = 10 * Math.Log10(Math.Max(p[above], 1e-300));
        double t = 10 * Math.Log10(threshold);
        double frac = b != a ? (t - a) / (b - a) : 0;
        frac = Math.Max(0, Math.Min(1, frac));
        return BinFrequency(below) + (BinFrequency(above) - BinFrequency(below)) * frac;
    }

    /// <summary>The spectrum level (dBm) at a frequency, interpolated between bins.</summary>
    public double LevelAt(double f)
    {
        double x = (f - Center) / (m_fs / m_samples) + m_samples / 2;
        int k = Math.Max(0, Math.Min(m_samples - 2, (int)Math.Floor(x)));
        double frac = Math.Max(0, Math.Min(1, x - k));
        return DspMath.WattsTodBm(m_history[k] + (m_history[k + 1] - m_history[k]) * frac);
    }

    public double[] Spectrum()
    {
        if (m_history == null)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "No spectrum computed");
        }
        int lo = FirstBin(m_acqSpan), hi = LastBin(m_acqSpan);
        double[] s = new double[hi - lo + 1];
        for (int k = lo; k <= hi; k++)
        {
            s[k - lo] = DspMath.WattsTodBm(m_history[k]);
        }
        return s;
    }
}
