// Stand-in for the maker's native DSP library (DspLibrary / DSPL): the adjacent channel leakage
// ratio (ACPR / MCPR) engine. The trace from start to stop is cut into segments no wider than one
// acquisition; each segment's IQ blocks are windowed, transformed and power-averaged, a measured
// noise floor is subtracted, and each channel's power is the sum of its bins (weighted by the
// root-raised-cosine response where that filter is chosen) over the window's noise bandwidth.
using System;
using System.Numerics;

public unsafe partial class DspLibrary
{
    /// <summary>Adjacent channel leakage ratio measurement.</summary>
    public struct ACLR
    {
        internal int m_handle;

        private static AclrEngine Engine(ACLR* p)
        {
            return Handles.Get<AclrEngine>(p->m_handle);
        }

        public static ACLR* Create()
        {
            ACLR* p = (ACLR*)malloc((uint)sizeof(ACLR));
            p->m_handle = Handles.Add(new AclrEngine());
            return p;
        }

        public static void Destroy(ACLR* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }

        /// <summary>How many spectra are averaged.</summary>
        public static void SetAverageCount(ACLR* p, int n)
        {
            Engine(p).AverageCount = Math.Max(1, n);
        }

        /// <summary>Starts the average afresh.</summary>
        public static void ResetAveraging(ACLR* p)
        {
            Engine(p).ResetAveraging();
        }

        /// <summary>RBWs kept clear of a channel edge: the RBW window's main lobe half width over its 3 dB width.</summary>
        public static float GetRBWGuardFactor(ACLR* p)
        {
            AclrEngine e = Engine(p);
            return (float)(e.MainLobeHalfWidthBins / DspMath.Bandwidth3dBBins(e.Window));
        }

        /// <summary>
        /// Plans the segments for the channels (offsets from center, bandwidths, filters 0 none /
        /// 1 root-raised cosine with chip rate and roll-off; the status, 1 carrier / 0 no carrier,
        /// leaves every channel measured) and the trace from start to stop; returns the number of
        /// segments and the samples per block.
        /// </summary>
        public static int Initialize(ACLR* p, VecReal32* offsets, VecReal32* bandwidths, VecReal32* rbws, VecReal32* vbws,
            VecInt32* filters, VecReal32* chipRates, VecReal32* rolloffs, VecInt16* statuses, double center, float sampleTime,
            float maxSpan, double start, double stop, int tracePoints, int averages, int impedance, out int dataSamples)
        {
            int n = offsets->m_count;
            AclrEngine.Channel[] channels = new AclrEngine.Channel[n];
            for (int i = 0; i < n; i++)
            {
                channels[i] = new AclrEngine.Channel
                {
                    Frequency = center + offsets->m_data[i],
                    Bandwidth = bandwidths->m_data[i],
                    RootRaisedCosine = filters->m_data[i] == 1,
                    ChipRate = chipRates->m_data[i],
                    Rolloff = rolloffs->m_data[i]
                };
            }
            return Engine(p).Initialize(channels, n > 0 ? rbws->m_data[0] : 0, n > 0 ? vbws->m_data[0] : 0, 1.0 / sampleTime, maxSpan,
                start, stop, tracePoints, averages, impedance, out dataSamples);
        }

        public static void GetSegment(ACLR* p, int index, out double center, out int samples, out int points, out int offset)
        {
            AclrEngine.Segment s = Engine(p).SegmentAt(index);
            center = s.Center;
            samples = s.Samples;
            points = s.Points;
            offset = s.Offset;
        }

        /// <summary>Adds one noise block of a segment to its noise floor.</summary>
        public static void SetNoiseVector(ACLR* p, int segment, VecCplx32* iq)
        {
            Engine(p).AddNoise(segment, DspMath.ReadCplx32(iq));
        }

        /// <summary>Adds one block to the segment's average; true once the average is complete.</summary>
        public static bool AddData(ACLR* p, int segment, VecCplx32* iq)
        {
            return Engine(p).AddData(segment, DspMath.ReadCplx32(iq));
        }

        /// <summary>The segment's trace points, in dBm.</summary>
        public static void GetSpectrum(ACLR* p, int segment, VecReal32* output)
        {
            double[] s = Engine(p).Spectrum(segment);
            DspMath.WriteReal32(output, s, s.Length);
        }

        /// <summary>Each channel's power in watts (0 for an inactive channel).</summary>
        public static void GetPower(ACLR* p, VecReal32* output)
        {
            double[] pw = Engine(p).Powers();
            DspMath.WriteReal32(output, pw, pw.Length);
        }
    }
}

internal class AclrEngine
{
    public class Channel
    {
        public double Frequency, Bandwidth, ChipRate, Rolloff;
        public bool RootRaisedCosine;
    }

    public class Segment
    {
        public double Center;
        public int Samples, Points, Offset;
        public double[] Average, Noise, Video;
        public int Averaged, NoiseBlocks, Videos;
    }

    public int AverageCount = 1;
    public DspLibrary.WindowType Window = DspLibrary.WindowType.BLACKMANHARRIS;
    public double MainLobeHalfWidthBins = 4.0;

    private Channel[] m_channels = new Channel[0];
    private Segment[] m_segments = new Segment[0];
    private double m_fs, m_rbw, m_vbw, m_start, m_spacing, m_impedance = DspMath.Impedance;
    private int m_samples;
    private double[] m_window;

    public int Initialize(Channel[] channels, double rbw, double vbw, double fs, double maxSpan, double start, double stop,
        int tracePoints, int averages, int impedance, out int dataSamples)
    {
        if (channels.Length == 0 || rbw <= 0 || fs <= 0 || maxSpan <= 0 || stop <= start || tracePoints < 2)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Invalid ACLR parameters");
        }
        m_channels = channels;
        m_fs = fs;
        m_rbw = rbw;
        m_vbw = vbw;
        m_start = start;
        m_impedance = impedance > 0 ? impedance : DspMath.Impedance;
        AverageCount = Math.Max(1, averages);
        m_samples = Math.Max(16, (int)Math.Ceiling(DspMath.Bandwidth3dBBins(Window) * fs / rbw));
        m_window = DspMath.Window(Window, m_samples);
        dataSamples = m_samples;

        double span = stop - start;
        int steps = span <= maxSpan ? 1 : (int)Math.Ceiling(span / maxSpan);
        steps = Math.Min(steps, tracePoints);
        m_spacing = span / (tracePoints - 1);
        m_segments = new Segment[steps];
        int offset = 0;
        for (int s = 0; s < steps; s++)
        {
            int points = tracePoints / steps + (s < tracePoints % steps ? 1 : 0);
            double first = start + offset * m_spacing;
            double last = first + (points - 1) * m_spacing;
            m_segments[s] = new Segment { Center = (first + last) / 2, Samples = m_samples, Points = points, Offset = offset };
            offset += points;
        }
        return steps;
    }

    public Segment SegmentAt(int index)
    {
        if (index < 0 || index >= m_segments.Length)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Segment index out of range");
        }
        return m_segments[index];
    }

    public void ResetAveraging()
    {
        foreach (Segment s in m_segments)
        {
            s.Average = null;
            s.Averaged = 0;
        }
    }

    private double[] Block(Complex[] iq)
    {
        if (iq.Length < m_samples)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputDataTooShort, "Input data too short");
        }
        Complex[] x = new Complex[m_samples];
        Array.Copy(iq, x, m_samples);
        double[] p = DspMath.PowerSpectrum(x, m_window);
        if (m_impedance != DspMath.Impedance)
        {
            for (int k = 0; k < p.Length; k++)
            {
                p[k] *= DspMath.Impedance / m_impedance;
            }
        }
        return p;
    }

    public void AddNoise(int segment, Complex[] iq)
    {
        Segment s = SegmentAt(segment);
        double[] p = Block(iq);
        s.NoiseBlocks++;
        if (s.Noise == null)
        {
            s.Noise = p;
            return;
        }
        for (int k = 0; k < p.Length; k++)
        {
            s.Noise[k] += (p[k] - s.Noise[k]) / s.NoiseBlocks;
        }
    }

    public bool AddData(int segment, Complex[] iq)
    {
        Segment s = SegmentAt(segment);
        double[] p = Block(iq);
        if (m_vbw > 0 && m_vbw < m_rbw)
        {
            s.Video = SteppedSpectrumEngine.VideoFilter(s.Video, p, m_vbw, m_rbw, ref s.Videos);
        }
        // a running average over the last AverageCount blocks once it is full
        s.Averaged = Math.Min(s.Averaged + 1, AverageCount);
        if (s.Average == null)
        {
            s.Average = p;
        }
        else
        {
            for (int k = 0; k < p.Length; k++)
            {
                s.Average[k] += (p[k] - s.Average[k]) / s.Averaged;
            }
        }
        return s.Averaged >= AverageCount;
    }

    /// <summary>The segment's averaged bins less its noise floor (watts).</summary>
    private double[] Bins(Segment s)
    {
        if (s.Average == null)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "No data for this segment");
        }
        double[] b = (double[])s.Average.Clone();
        if (s.Noise != null)
        {
            for (int k = 0; k < b.Length; k++)
            {
                b[k] = Math.Max(b[k] - s.Noise[k], 0.0);
            }
        }
        return b;
    }

    public double[] Spectrum(int segment)
    {
        Segment s = SegmentAt(segment);
        double[] b = Bins(s);
        double binWidth = m_fs / m_samples;
        double[] trace = new double[s.Points];
        for (int i = 0; i < s.Points; i++)
        {
            double f = m_start + (s.Offset + i) * m_spacing - s.Center;
            int lo = Math.Max(0, (int)Math.Ceiling((f - m_spacing / 2) / binWidth + m_samples / 2));
            int hi = Math.Min(m_samples - 1, (int)Math.Ceiling((f + m_spacing / 2) / binWidth + m_samples / 2) - 1);
            double w;
            if (hi < lo)
            {
                w = b[Math.Min(Math.Max((int)Math.Round(f / binWidth + m_samples / 2), 0), m_samples - 1)];
            }
            else
            {
                w = 0;
                for (int k = lo; k <= hi; k++)
                {
                    w += b[k];
                }
                w /= hi - lo + 1;
            }
            trace[i] = DspMath.WattsTodBm(w);
        }
        return trace;
    }

    /// <summary>
    /// Channel powers: every segment adds the bins inside the channel that fall in its own part of
    /// the trace, so a channel across a segment edge is counted once.
    /// </summary>
    public double[] Powers()
    {
        double binWidth = m_fs / m_samples;
        double enbw = DspMath.NoiseBandwidthBins(m_window);
        double[] result = new double[m_channels.Length];
        foreach (Segment s in m_segments)
        {
            double[] b = Bins(s);
            double low = m_start + (s.Offset - 0.5) * m_spacing;
            double high = m_start + (s.Offset + s.Points - 0.5) * m_spacing;
            for (int c = 0; c < m_channels.Length; c++)
            {
                Channel ch = m_channels[c];
                double sum = 0;
                for (int k = 0; k < m_samples; k++)
                {
                    double f = s.Center + (k - m_samples / 2) * binWidth;
                    double d = f - ch.Frequency;
                    if (f < low || f >= high || Math.Abs(d) > ch.Bandwidth / 2)
                    {
                        continue;
                    }
                    sum += b[k] * (ch.RootRaisedCosine ? RootRaisedCosinePower(d, ch.ChipRate, ch.Rolloff) : 1.0);
                }
                result[c] += sum / enbw;
            }
        }
        return result;
    }

    /// <summary>Power response |H(f)|² of a root-raised-cosine filter: the raised-cosine response.</summary>
    private static double RootRaisedCosinePower(double f, double chipRate, double rolloff)
    {
        double a = Math.Abs(f), t = 1.0 / chipRate;
        double f1 = (1 - rolloff) / (2 * t), f2 = (1 + rolloff) / (2 * t);
        if (a <= f1)
        {
            return 1.0;
        }
        if (a > f2 || rolloff <= 0)
        {
            return 0.0;
        }
        return 0.5 * (1 + Math.Cos(Math.PI * t / rolloff * (a - f1)));
    }
}
