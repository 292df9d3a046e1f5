// Stand-in for the maker's native DSP library (DspLibrary / DSPL): re-tuning of an IQ record to a
// narrower band (frequency shift, low-pass FIR, decimation by powers of two) and the real-to-IQ digital down
// converter for digitizer data (mix, low-pass, decimate, streamed across calls).
using System;
using System.Collections.Generic;
using System.Numerics;

public unsafe partial class DspLibrary
{
    public struct DigitalSource
    {
        private int m_handle;

        private static Retuner Engine(DigitalSource* p)
        {
            return Handles.Get<Retuner>(p->m_handle);
        }

        public static DigitalSource* Create()
        {
            DigitalSource* p = (DigitalSource*)malloc((uint)sizeof(DigitalSource));
            p->m_handle = Handles.Add(new Retuner());
            return p;
        }

        public static void Destroy(DigitalSource* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }

        /// <summary>The band of the records that will come in.</summary>
        public static void SetSource(DigitalSource* p, double centerFreq, double span, double sampleFreq)
        {
            Engine(p).SetSource(centerFreq, span, sampleFreq);
        }

        /// <summary>The band wanted out; designs the filter.</summary>
        public static void SetParameters(DigitalSource* p, double centerFreq, double span)
        {
            Engine(p).SetOutput(centerFreq, span);
        }

        public static void GetOutputParameters(DigitalSource* p, int inputLength, out double sampleFreq, out int outputLength)
        {
            Retuner e = Engine(p);
            sampleFreq = e.OutputRate;
            outputLength = e.OutputLength(inputLength);
        }

        public static double GetMaxSpan(DigitalSource* p, double sampleFreq)
        {
            return sampleFreq / DspMath.SpanFactor;
        }

        public static int GetRequiredInputLength(DigitalSource* p, int outputLength)
        {
            return Engine(p).InputLength(outputLength);
        }

        public static int GetPreChargeSamples(DigitalSource* p)
        {
            return Engine(p).PreCharge;
        }

        public static void Apply(DigitalSource* p, VecCplx32* input, VecCplx32* output)
        {
            Retuner e = Engine(p);
            Complex[] y = e.Apply(DspMath.ReadCplx32(input));
            DspMath.WriteCplx32(output, y, y.Length);
        }
    }

    public struct DigitalIQDownconverter
    {
        private int m_handle;

        private static Downconverter Engine(DigitalIQDownconverter* p)
        {
            return Handles.Get<Downconverter>(p->m_handle);
        }

        public static DigitalIQDownconverter* Create()
        {
            DigitalIQDownconverter* p = (DigitalIQDownconverter*)malloc((uint)sizeof(DigitalIQDownconverter));
            p->m_handle = Handles.Add(new Downconverter());
            return p;
        }

        public static void Destroy(DigitalIQDownconverter* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }

        /// <summary>
        /// Sets the band [cf - span/2, cf + span/2] of real data at srcSampleRate to bring to IQ; with
        /// validate, a band outside the first Nyquist zone is refused. Gives the IQ rate, the real
        /// samples needed for destSamples IQ samples and the filter's pre-charge.
        /// </summary>
        public static void SetParameters(DigitalIQDownconverter* p, double cf, double srcSampleRate, double span, int destSamples, bool validate,
            out double destSampleRate, out int srcSamples, out double srcPreChargeSamples)
        {
            Downconverter e = Engine(p);
            e.Set(cf, srcSampleRate, span, validate);
            destSampleRate = e.Retuner.OutputRate;
            srcSamples = e.Retuner.InputLength(destSamples);
            srcPreChargeSamples = e.Retuner.PreCharge;
        }

        /// <summary>IQ samples a record of digitizerSamples real samples gives with these settings.</summary>
        public static int GetIQSamples(DigitalIQDownconverter* p, double cf, double srcSampleRate, double span, int digitizerSamples)
        {
            Downconverter e = new Downconverter();
            e.Set(cf, srcSampleRate, span, true);
            return e.Retuner.OutputLength(digitizerSamples);
        }

        /// <summary>Appends the IQ samples this block of real samples completes; returns 1 when aborted.</summary>
        public static int Apply(DigitalIQDownconverter* p, VecReal32* input, VecCplx32* output)
        {
            Downconverter e = Engine(p);
            if (e.Aborted)
            {
                e.Aborted = false;
                VecCplx32_Zero(output, 0);
                return 1;
            }
            Complex[] y = e.Apply(DspMath.ReadReal32(input));
            DspMath.WriteCplx32(output, y, y.Length);
            return 0;
        }

        /// <summary>Forgets the samples held from earlier blocks and a pending abort.</summary>
        public static void Flush(DigitalIQDownconverter* p)
        {
            Engine(p).Flush();
        }

        public static void Abort(DigitalIQDownconverter* p)
        {
            Engine(p).Aborted = true;
        }
    }
}

/// <summary>Frequency shift, low-pass and decimation of complex samples.</summary>
internal class Retuner
{
    private double m_inCenter, m_inSpan, m_inRate;
    private double m_outCenter, m_outSpan;
    private double[] m_filter = new double[] { 1.0 };
    private int m_decimation = 1;

    public double OutputRate
    {
        get { return m_inRate / m_decimation; }
    }

    public int Decimation
    {
        get { return m_decimation; }
    }

    public double Shift
    {
        get { return m_outCenter - m_inCenter; }
    }

    public double InputRate
    {
        get { return m_inRate; }
    }

    public int FilterLength
    {
        get { return m_filter.Length; }
    }

    /// <summary>Input samples before the first output's centre.</summary>
    public int PreCharge
    {
        get { return (m_filter.Length - 1) / 2; }
    }

    public void SetSource(double center, double span, double rate)
    {
        if (rate <= 0 || span <= 0)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Invalid source parameters");
        }
        m_inCenter = center;
        m_inSpan = span;
        m_inRate = rate;
        SetOutput(center, span);
    }

    public void SetOutput(double center, double span)
    {
        if (m_inRate <= 0 || span <= 0)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Invalid output parameters");
        }
        m_outCenter = center;
        m_outSpan = span;
        // decimation in stages of two, so that a band re-tuned from a wider acquisition comes at
        // the rate an acquisition of that band alone gives
        m_decimation = 1;
        while (m_inRate / (2 * m_decimation) >= span * DspMath.SpanFactor * (1 - 1e-9))
        {
            m_decimation *= 2;
        }
        if (span >= m_inSpan && center == m_inCenter && m_decimation == 1)
        {
            m_filter = new double[] { 1.0 };
            return;
        }
        // pass band to span/2, stop band from where the decimated rate would alias into the span
        double outRate = m_inRate / m_decimation;
        double edge = Math.Min(outRate - span / 2, m_inRate / 2);
        double transition = Math.Max(edge - span / 2, span * 0.05);
        m_filter = DspMath.LowPass(span / 2 + transition / 2, transition, m_inRate);
    }

    /// <summary>Outputs an input record of this length gives (0 when shorter than the filter).</summary>
    public int OutputLength(int inputLength)
    {
        int settle = m_filter.Length - 1;
        return Math.Max(0, (inputLength - settle) / m_decimation);
    }

    /// <summary>Input needed for the given outputs; for none, the filter's settling length.</summary>
    public int InputLength(int outputLength)
    {
        return m_filter.Length - 1 + Math.Max(0, outputLength) * m_decimation;
    }

    public Complex[] Apply(Complex[] x)
    {
        int n = OutputLength(x.Length);
        Complex[] y = new Complex[n];
        double w = -2.0 * Math.PI * Shift / m_inRate;
        int len = m_filter.Length;
        if (Shift == 0)
        {
            for (int k = 0; k < n; k++)
            {
                int start = k * m_decimation;
                Complex acc = Complex.Zero;
                for (int j = 0; j < len; j++)
                {
                    acc += x[start + j] * m_filter[j];
                }
                y[k] = acc;
            }
            return y;
        }
        // the record is shifted by the difference of centres (phase from its first sample), then filtered
        for (int k = 0; k < n; k++)
        {
            int start = k * m_decimation;
            Complex acc = Complex.Zero;
            for (int j = 0; j < len; j++)
            {
                int i = start + j;
                acc += x[i] * Complex.FromPolarCoordinates(m_filter[j], w * i);
            }
            y[k] = acc;
        }
        return y;
    }
}

/// <summary>Real digitizer samples to IQ: mixing by the band centre, then the retuner, streamed.</summary>
internal class Downconverter
{
    public Retuner Retuner = new Retuner();
    public bool Aborted;

    private double m_cf, m_rate;
    private long m_inputIndex;
    private readonly List<Complex> m_held = new List<Complex>();

    public void Set(double cf, double rate, double span, bool validate)
    {
        if (rate <= 0 || span <= 0)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Invalid down converter parameters");
        }
        if (validate && (cf - span / 2 < 0 || cf + span / 2 > rate / 2))
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Band outside the first Nyquist zone");
        }
        bool changed = cf != m_cf || rate != m_rate;
        m_cf = cf;
        m_rate = rate;
        Retuner.SetSource(0.0, rate, rate);
        Retuner.SetOutput(0.0, span);
        if (changed)
        {
            Flush();
        }
    }

    /// <summary>Forgets the held samples and any abort: the next block starts a new record.</summary>
    public void Flush()
    {
        m_held.Clear();
        m_inputIndex = 0;
        Aborted = false;
    }

    public Complex[] Apply(double[] x)
    {
        // the real signal times 2·e^(-jωt): its band at cf comes down to 0 Hz at full amplitude
        double w = -2.0 * Math.PI * m_cf / m_rate;
        for (int i = 0; i < x.Length; i++, m_inputIndex++)
        {
            double ph = w * m_inputIndex;
            m_held.Add(Complex.FromPolarCoordinates(2.0 * x[i], ph));
        }
        Complex[] y = Retuner.Apply(m_held.ToArray());
        int used = y.Length * Retuner.Decimation;
        m_held.RemoveRange(0, Math.Min(used, m_held.Count));
        return y;
    }
}
