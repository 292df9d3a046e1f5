// Stand-in for the maker's native DSP library (DspLibrary / DSPL): the stepped spectrum engine.
// A span wider than one acquisition is cut into steps; each step's IQ record is windowed and
// transformed (one FFT per record length, zero-padded to the trace's point spacing, records of a
// longer chunk averaged), and its bins are reduced to trace points by a detector. Records of several views or CISPR pieces are combined per
// trace until the trace is finalized.
using System;
using System.Collections.Generic;
using System.Numerics;

public unsafe partial class DspLibrary
{
    public struct SteppedSpectrum
    {
        private int m_handle;

        private static SteppedSpectrumEngine Engine(SteppedSpectrum* p)
        {
            return Handles.Get<SteppedSpectrumEngine>(p->m_handle);
        }

        public static SteppedSpectrum* Create()
        {
            SteppedSpectrum* p = (SteppedSpectrum*)malloc((uint)sizeof(SteppedSpectrum));
            p->m_handle = Handles.Add(new SteppedSpectrumEngine());
            return p;
        }

        public static void Destroy(SteppedSpectrum* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }

        /// <summary>Plans the steps; returns how many there are.</summary>
        public static int Plan(SteppedSpectrum* p, double center, double span, double rbw, WindowType window, int tracePoints,
            double acqSpan, double sampleRate, DetectorType detector, int samplesPerTune, int cisprAcqs,
            bool vbwEnabled, double vbw, out double actualRBW)
        {
            return Engine(p).Plan(center, span, rbw, window, tracePoints, acqSpan, sampleRate, detector, samplesPerTune, cisprAcqs, vbwEnabled, vbw, out actualRBW);
        }

        public static void GetSegment(SteppedSpectrum* p, int index, out double center, out double span, out int samples, out int points, out int offset)
        {
            SteppedSpectrumEngine.Segment s = Engine(p).Segments[index];
            center = s.Center;
            span = s.Span;
            samples = s.Samples;
            points = s.Points;
            offset = s.Offset;
        }

        /// <summary>Transforms one view (chunk) of a step and keeps its bins; returns the RBW it gives.</summary>
        public static void ComputeView(SteppedSpectrum* p, int step, int view, VecCplx32* iq, out double rbwProduced)
        {
            Engine(p).ComputeView(step, view, DspMath.ReadCplx32(iq), out rbwProduced);
        }

        /// <summary>Detects the kept view into the step's points, adds it to the trace's records and writes the result so far (dBm).</summary>
        public static void DetectView(SteppedSpectrum* p, int step, int view, int trace, int dataSet, DetectorType detector, VecReal32* output)
        {
            double[] r = Engine(p).DetectView(step, view, trace, dataSet, detector);
            WritedBm(output, r);
        }

        /// <summary>Writes the trace's combined result (dBm) and starts it afresh.</summary>
        public static void FinalizeTrace(SteppedSpectrum* p, int step, int trace, DetectorType detector, VecReal32* output)
        {
            double[] r = Engine(p).FinalizeTrace(step, trace, detector);
            WritedBm(output, r);
        }

        /// <summary>One record, the planned detector, straight to points (dBm).</summary>
        public static void Compute(SteppedSpectrum* p, int step, VecCplx32* iq, VecReal32* output, out double noiseCorrection)
        {
            SteppedSpectrumEngine e = Engine(p);
            double rbw;
            e.ComputeView(step, -1, DspMath.ReadCplx32(iq), out rbw);
            WritedBm(output, e.Detect(step, e.Detector));
            noiseCorrection = e.NoiseMarkerCorrection;
        }

        /// <summary>dB to add to a marker reading for noise density in dBm/Hz.</summary>
        public static double NoiseMarkerCorrection(SteppedSpectrum* p)
        {
            return Engine(p).NoiseMarkerCorrection;
        }

        private static void WritedBm(VecReal32* output, double[] watts)
        {
            VecReal32_Zero(output, watts.Length);
            for (int i = 0; i < watts.Length; i++)
            {
                output->m_data[i] = (float)DspMath.WattsTodBm(watts[i]);
            }
        }
    }
}

internal class SteppedSpectrumEngine
{
    public class Segment
    {
        public double Center, Span;
        public int Samples, Points, Offset;
    }

    private class Records
    {
        public double[] Values;
        public int Count;
    }

    public Segment[] Segments = new Segment[0];
    public DspLibrary.DetectorType Detector;

    private double m_span, m_center, m_rbw, m_fs, m_acqSpan, m_vbw, m_pointSpacing;
    private int m_tracePoints, m_samplesPerTune, m_samplesRequired;
    private bool m_vbwEnabled;
    private DspLibrary.WindowType m_window;
    private double m_noiseBandwidth;

    private int m_viewStep = -1, m_view = int.MinValue;
    private double[] m_bins;
    private double m_binWidth;
    private readonly Dictionary<long, Records> m_records = new Dictionary<long, Records>();
    private readonly Dictionary<int, Records> m_video = new Dictionary<int, Records>();

    public double NoiseMarkerCorrection
    {
        get
        {
            if (m_noiseBandwidth <= 0)
            {
                throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "No spectrum computed");
            }
            return -10.0 * Math.Log10(m_noiseBandwidth);
        }
    }

    public int Plan(double center, double span, double rbw, DspLibrary.WindowType window, int tracePoints,
        double acqSpan, double fs, DspLibrary.DetectorType detector, int samplesPerTune, int cisprAcqs,
        bool vbwEnabled, double vbw, out double actualRBW)
    {
        if (span <= 0 || rbw <= 0 || fs <= 0 || acqSpan <= 0 || tracePoints < 2)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Invalid spectrum parameters");
        }
        bool changed = center != m_center || span != m_span || rbw != m_rbw || window != m_window || tracePoints != m_tracePoints
            || acqSpan != m_acqSpan || fs != m_fs || vbwEnabled != m_vbwEnabled || vbw != m_vbw;
        m_center = center;
        m_span = span;
        m_rbw = rbw;
        m_window = window;
        m_tracePoints = tracePoints;
        m_acqSpan = acqSpan;
        m_fs = fs;
        m_vbwEnabled = vbwEnabled;
        m_vbw = vbw;
        m_samplesPerTune = samplesPerTune;
        Detector = detector;

        double bw = DspMath.RbwBins(window);
        m_samplesRequired = Math.Max(16, (int)Math.Ceiling(bw * fs / rbw));
        int samples = samplesPerTune > 0 ? Math.Min(samplesPerTune, m_samplesRequired) : m_samplesRequired;
        actualRBW = bw * fs / samples;

        int steps = span <= acqSpan ? 1 : (int)Math.Ceiling(span / acqSpan);
        steps = Math.Min(steps, tracePoints);
        m_pointSpacing = span / (tracePoints - 1);
        Segment[] segs = new Segment[steps];
        int offset = 0;
        for (int s = 0; s < steps; s++)
        {
            int points = tracePoints / steps + (s < tracePoints % steps ? 1 : 0);
            double first = center - span / 2 + offset * m_pointSpacing;
            double last = first + (points - 1) * m_pointSpacing;
            segs[s] = new Segment
            {
                Center = steps == 1 ? center : (first + last) / 2,
                Span = steps == 1 ? span : points * m_pointSpacing,
                Samples = samples,
                Points = points,
                Offset = offset
            };
            offset += points;
        }
        Segments = segs;
        if (changed)
        {
            m_records.Clear();
            m_video.Clear();
            m_viewStep = -1;
        }
        return steps;
    }

    public void ComputeView(int step, int view, Complex[] iq, out double rbwProduced)
    {
        Segment seg = SegmentAt(step);
        int n = Math.Min(iq.Length, m_samplesRequired);
        if (n < 16)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputDataTooShort, "Input data too short");
        }
        double[] w = DspMath.Window(m_window, n);
        // each record is zero-padded until the bins are no wider than the trace points, so every
        // point reads the spectrum at its own frequency
        int nfft = n;
        while (nfft * m_pointSpacing < m_fs)
        {
            nfft *= 2;
        }
        double[] wp = new double[nfft];
        Array.Copy(w, wp, n);
        // a chunk longer than one record is cut into records whose power spectra are averaged
        int records = iq.Length / n;
        double[] sum = new double[nfft];
        Complex[] rec = new Complex[nfft];
        for (int r = 0; r < records; r++)
        {
            Array.Copy(iq, r * n, rec, 0, n);
            double[] p = DspMath.PowerSpectrum(rec, wp);
            for (int k = 0; k < nfft; k++)
            {
                sum[k] += p[k] / records;
            }
        }
        // the video filter smooths each bin over the step's successive views, so noise settles while
        // a steady tone keeps its level and width
        Records video;
        if (m_vbwEnabled && m_vbw > 0 && m_vbw < m_rbw)
        {
            if (!m_video.TryGetValue(step, out video))
                m_video[step] = video = new Records();
            video.Values = VideoFilter(video.Values, sum, m_vbw, m_rbw, ref video.Count);
        }
        m_bins = sum;
        m_binWidth = m_fs / nfft;
        m_viewStep = step;
        m_view = view;
        m_noiseBandwidth = DspMath.NoiseBandwidthBins(w) * m_fs / n;
        rbwProduced = DspMath.RbwBins(m_window) * m_fs / n;
    }

    /// <summary>
    /// The video filter: smooths the bins p in place over the earlier spectra (video, null to start afresh; count,
    /// how many it holds) with weight VBW/RBW, or 1/count while that is larger, so it starts as the average of the
    /// spectra since its start; noise settles while a steady tone keeps its level and width. Returns the state to keep.
    /// </summary>
    internal static double[] VideoFilter(double[] video, double[] p, double vbw, double rbw, ref int count)
    {
        count = video != null && video.Length == p.Length ? count + 1 : 1;
        if (count > 1)
            for (int k = 0; k < p.Length; k++)
                p[k] = video[k] + (p[k] - video[k]) * Math.Max(vbw / rbw, 1.0 / count);
        return (double[])p.Clone();
    }

    public double[] DetectView(int step, int view, int trace, int dataSet, DspLibrary.DetectorType detector)
    {
        if (step != m_viewStep || view != m_view)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "No spectrum computed for this view");
        }
        double[] d = Detect(step, detector);
        long key = ((long)step << 32) | (uint)trace;
        Records rec;
        if (!m_records.TryGetValue(key, out rec) || rec.Values.Length != d.Length)
        {
            rec = new Records { Values = (double[])d.Clone(), Count = 1 };
            m_records[key] = rec;
        }
        else
        {
            rec.Count++;
            for (int i = 0; i < d.Length; i++)
            {
                rec.Values[i] = Combine(detector, i, rec.Values[i], d[i], rec.Count);
            }
        }
        return (double[])rec.Values.Clone();
    }

    public double[] FinalizeTrace(int step, int trace, DspLibrary.DetectorType detector)
    {
        long key = ((long)step << 32) | (uint)trace;
        Records rec;
        if (!m_records.TryGetValue(key, out rec))
        {
            // nothing was detected for this trace since its last result: an empty result
            return new double[0];
        }
        m_records.Remove(key);
        return rec.Values;
    }

    /// <summary>Combines a new record's point into the records so far.</summary>
    private static double Combine(DspLibrary.DetectorType detector, int point, double old, double value, int count)
    {
        switch (detector)
        {
            case DspLibrary.DetectorType.Max:
            case DspLibrary.DetectorType.CISPRPk:
            case DspLibrary.DetectorType.CISPRQPk:
                return Math.Max(old, value);
            case DspLibrary.DetectorType.Min:
                return Math.Min(old, value);
            case DspLibrary.DetectorType.MaxMin:
                return point % 2 == 0 ? Math.Max(old, value) : Math.Min(old, value);
            case DspLibrary.DetectorType.Sample:
                return value;
            default:
                return old + (value - old) / count;
        }
    }

    /// <summary>Reduces the kept bins to the step's trace points (watts).</summary>
    public double[] Detect(int step, DspLibrary.DetectorType detector)
    {
        Segment seg = SegmentAt(step);
        if (m_bins == null || step != m_viewStep)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "No spectrum computed for this step");
        }
        int n = m_bins.Length;
        double[] result = new double[seg.Points];
        double firstPoint = (m_center - m_span / 2 + seg.Offset * m_pointSpacing) - seg.Center;
        for (int i = 0; i < seg.Points; i++)
        {
            double f = firstPoint + i * m_pointSpacing;
            int lo = (int)Math.Ceiling((f - m_pointSpacing / 2) / m_binWidth + n / 2);
            int hi = (int)Math.Ceiling((f + m_pointSpacing / 2) / m_binWidth + n / 2) - 1;
            int nearest = (int)Math.Round(f / m_binWidth + n / 2);
            lo = Math.Max(lo, 0);
            hi = Math.Min(hi, n - 1);
            nearest = Math.Min(Math.Max(nearest, 0), n - 1);
            if (hi < lo || detector == DspLibrary.DetectorType.Sample)
            {
                result[i] = m_bins[nearest];
                continue;
            }
            double max = double.MinValue, min = double.MaxValue, sum = 0, sumAmp = 0;
            for (int k = lo; k <= hi; k++)
            {
                double v = m_bins[k];
                max = Math.Max(max, v);
                min = Math.Min(min, v);
                sum += v;
                sumAmp += Math.Sqrt(v);
            }
            int c = hi - lo + 1;
            switch (detector)
            {
                case DspLibrary.DetectorType.Max:
                case DspLibrary.DetectorType.CISPRPk:
                case DspLibrary.DetectorType.CISPRQPk:
                    result[i] = max;
                    break;
                case DspLibrary.DetectorType.Min:
                    result[i] = min;
                    break;
                case DspLibrary.DetectorType.MaxMin:
                    result[i] = i % 2 == 0 ? max : min;
                    break;
                case DspLibrary.DetectorType.RMS:
                    result[i] = sum / c;
                    break;
                case DspLibrary.DetectorType.Average:
                case DspLibrary.DetectorType.CISPRAvg:
                    result[i] = (sumAmp / c) * (sumAmp / c);
                    break;
                default:
                    throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Unknown detector");
            }
        }
        return result;
    }

    /// <summary>
    /// Power (watts) of the bins of the last view from low to high (absolute frequencies), over the
    /// window's noise bandwidth, and the highest bin among them.
    /// </summary>
    public void BandPower(double low, double high, out double power, out double peak)
    {
        Segment seg = SegmentAt(m_viewStep);
        int n = m_bins.Length;
        double enbw = m_noiseBandwidth / m_binWidth;
        power = 0;
        peak = 0;
        for (int k = 0; k < n; k++)
        {
            double f = seg.Center + (k - n / 2) * m_binWidth;
            if (f >= low && f <= high)
            {
                power += m_bins[k];
                peak = Math.Max(peak, m_bins[k]);
            }
        }
        power /= enbw;
    }

    private Segment SegmentAt(int step)
    {
        if (step < 0 || step >= Segments.Length)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Step index out of range");
        }
        return Segments[step];
    }
}
