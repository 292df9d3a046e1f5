// Stand-in for the maker's native DSP library (DspLibrary / DSPL): the textbook building blocks its
// engines share (windows, spectra, FIR filters, power units).
using System;
using System.Collections.Generic;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;

internal static unsafe class DspMath
{
    /// <summary>Reference impedance of the IQ data: a sample of amplitude A volts carries A²/(2·50) W.</summary>
    public const double Impedance = 50.0;

    /// <summary>Sampling rate over usable span of a complex record (the library's Nyquist margin).</summary>
    public const double SpanFactor = 1.25;

    public static double PowerW(double i, double q)
    {
        return (i * i + q * q) / (2.0 * Impedance);
    }

    public static double WattsTodBm(double w)
    {
        return w > 0 ? 10.0 * Math.Log10(w * 1000.0) : -400.0;
    }

    public static double Convert(double watts, DspLibrary.PowerUnit unit)
    {
        switch (unit)
        {
            case DspLibrary.PowerUnit.Linear:
                return watts;
            case DspLibrary.PowerUnit.dB:
                return watts > 0 ? 10.0 * Math.Log10(watts) : -400.0;
            default:
                return WattsTodBm(watts);
        }
    }

    /// <summary>The window of the given type and length (symmetric, peak 1).</summary>
    public static double[] Window(DspLibrary.WindowType type, int n)
    {
        double[] w = new double[n];
        if (n == 1)
        {
            w[0] = 1.0;
            return w;
        }
        double m = n - 1;
        for (int i = 0; i < n; i++)
        {
            double x = 2.0 * Math.PI * i / m;
            double v;
            switch (type)
            {
                case DspLibrary.WindowType.BLACKMANHARRIS:
                    v = 0.35875 - 0.48829 * Math.Cos(x) + 0.14128 * Math.Cos(2 * x) - 0.01168 * Math.Cos(3 * x);
                    break;
                case DspLibrary.WindowType.FLATTOP:
                    v = 0.21557895 - 0.41663158 * Math.Cos(x) + 0.277263158 * Math.Cos(2 * x) - 0.083578947 * Math.Cos(3 * x) + 0.006947368 * Math.Cos(4 * x);
                    break;
                case DspLibrary.WindowType.HANN:
                    v = 0.5 - 0.5 * Math.Cos(x);
                    break;
                case DspLibrary.WindowType.HAMMING:
                    v = 0.54 - 0.46 * Math.Cos(x);
                    break;
                case DspLibrary.WindowType.BLACKMAN:
                    v = 0.42 - 0.5 * Math.Cos(x) + 0.08 * Math.Cos(2 * x);
                    break;
                case DspLibrary.WindowType.GAUSSIAN:
                case DspLibrary.WindowType.CISPR:
                case DspLibrary.WindowType.MIL6DB:
                    {
                        // cut at 4 sigma, so the skirts fall as a Gaussian filter's (-88 dB beyond 2.6 RBW)
                        double t = (i - m / 2) / (0.25 * m / 2);
                        v = Math.Exp(-0.5 * t * t);
                    }
                    break;
                case DspLibrary.WindowType.KAISER:
                    {
                        double beta = 8.6;
                        double r = 2.0 * i / m - 1.0;
                        v = BesselI0(beta * Math.Sqrt(Math.Max(0.0, 1 - r * r))) / BesselI0(beta);
                    }
                    break;
                case DspLibrary.WindowType.BARTLETT:
                case DspLibrary.WindowType.TRIANGULAR:
                    v = 1.0 - Math.Abs((i - m / 2) / (m / 2));
                    break;
                case DspLibrary.WindowType.TUKEY:
                    {
                        double a = 0.5;
                        double r = i / m;
                        if (r < a / 2)
                            v = 0.5 * (1 + Math.Cos(2 * Math.PI / a * (r - a / 2)));
                        else if (r > 1 - a / 2)
                            v = 0.5 * (1 + Math.Cos(2 * Math.PI / a * (r - 1 + a / 2)));
                        else
                            v = 1.0;
                    }
                    break;
                default:
                    v = 1.0;
                    break;
            }
            w[i] = v;
        }
        return w;
    }

    private static double BesselI0(double x)
    {
        double sum = 1.0, term = 1.0;
        for (int k = 1; k < 50; k++)
        {
            term *= (x / (2 * k)) * (x / (2 * k));
            sum += term;
        }
        return sum;
    }

    private static readonly Dictionary<DspLibrary.WindowType, double> s_bw3dB = new Dictionary<DspLibrary.WindowType, double>();
    private static readonly Dictionary<DspLibrary.WindowType, double> s_bw6dB = new Dictionary<DspLibrary.WindowType, double>();

    /// <summary>3 dB bandwidth of the window in FFT bins.</summary>
    public static double Bandwidth3dBBins(DspLibrary.WindowType type)
    {
        return BandwidthBins(type, 0.5, s_bw3dB);
    }

    /// <summary>
    /// The window's RBW in FFT bins: its 6 dB bandwidth for the -6 dB (MIL) and CISPR filters, whose bandwidths
    /// are given at -6 dB, its 3 dB bandwidth for the others.
    /// </summary>
    public static double RbwBins(DspLibrary.WindowType type)
    {
        return type == DspLibrary.WindowType.MIL6DB || type == DspLibrary.WindowType.CISPR ? BandwidthBins(type, 0.25, s_bw6dB) : Bandwidth3dBBins(type);
    }

    /// <summary>
    /// Bandwidth of the window in FFT bins where its response falls to the given fraction of its peak power, measured
    /// on the window's own zero-padded spectrum.
    /// </summary>
    private static double BandwidthBins(DspLibrary.WindowType type, double level, Dictionary<DspLibrary.WindowType, double> known)
    {
        lock (known)
        {
            double bins;
            if (known.TryGetValue(type, out bins))
            {
                return bins;
            }
            const int n = 256, pad = 32;
            double[] w = Window(type, n);
            Complex[] x = new Complex[n * pad];
            double sum = 0;
            for (int i = 0; i < n; i++)
            {
                x[i] = w[i];
                sum += w[i];
            }
            Fourier.Forward(x, FourierOptions.Matlab);
            double edge = sum * sum * level;
            int k = 0;
            while (k < x.Length / 2 && x[k].Magnitude * x[k].Magnitude >= edge)
            {
                k++;
            }
            // linear interpolation between the last bin above and the first below the level
            double p0 = x[k - 1].Magnitude * x[k - 1].Magnitude, p1 = x[k].Magnitude * x[k].Magnitude;
            double frac = (p0 - edge) / (p0 - p1);
            bins = 2.0 * (k - 1 + frac) / pad;
            known[type] = bins;
            return bins;
        }
    }

    /// <summary>Equivalent noise bandwidth of a window in bins: N·Σw²/(Σw)².</summary>
    public static double NoiseBandwidthBins(double[] w)
    {
        double s1 = 0, s2 = 0;
        foreach (double v in w)
        {
            s1 += v;
            s2 += v * v;
        }
        return w.Length * s2 / (s1 * s1);
    }

    /// <summary>
    /// Power spectrum in watts of n complex samples, window applied, ordered from the lowest
    /// frequency (bin k is at (k - n/2)·fs/n from the centre). A tone at a bin centre reads its power.
    /// </summary>
    public static double[] PowerSpectrum(Complex[] samples, double[] window)
    {
        int n = samples.Length;
        Complex[] x = new Complex[n];
        double sum = 0;
        for (int i = 0; i < n; i++)
        {
            x[i] = samples[i] * window[i];
            sum += window[i];
        }
        Fourier.Forward(x, FourierOptions.Matlab);
        double[] p = new double[n];
        int shift = n / 2;
        for (int k = 0; k < n; k++)
        {
            Complex c = x[(k + n - shift) % n] / sum;
            p[k] = PowerW(c.Real, c.Imaginary);
        }
        return p;
    }

    /// <summary>Windowed-sinc (Blackman) low-pass taps with unity gain at DC; length is odd.</summary>
    public static double[] LowPass(double cutoff, double transition, double fs)
    {
        int len = (int)Math.Ceiling(5.5 * fs / transition);
        len = Math.Max(3, len | 1);
        double[] h = new double[len];
        double m = len - 1;
        double fc = cutoff / fs;
        double sum = 0;
        for (int i = 0; i < len; i++)
        {
            double t = i - m / 2;
            double sinc = t == 0 ? 2 * fc : Math.Sin(2 * Math.PI * fc * t) / (Math.PI * t);
            double x = 2.0 * Math.PI * i / m;
            h[i] = sinc * (0.42 - 0.5 * Math.Cos(x) + 0.08 * Math.Cos(2 * x));
            sum += h[i];
        }
        for (int i = 0; i < len; i++)
        {
            h[i] /= sum;
        }
        return h;
    }

    /// <summary>The samples through odd, symmetric taps, centred so that the output is not delayed.</summary>
    public static Complex[] FilterCentred(Complex[] x, double[] h)
    {
        int half = h.Length / 2;
        Complex[] y = new Complex[x.Length];
        for (int n = 0; n < x.Length; n++)
        {
            Complex s = Complex.Zero;
            for (int k = 0; k < h.Length; k++)
            {
                int m = n + k - half;
                if (m >= 0 && m < x.Length)
                {
                    s += h[k] * x[m];
                }
            }
            y[n] = s;
        }
        return y;
    }

    /// <summary>Gaussian low-pass taps with the given 3 dB bandwidth, unity gain at DC; length is odd.</summary>
    public static double[] GaussianFilter(double bw3dB, double fs)
    {
        double sigma = Math.Sqrt(Math.Log(2.0)) / (Math.PI * bw3dB) * fs;
        int half = Math.Max(1, (int)Math.Ceiling(4.0 * sigma));
        double[] h = new double[2 * half + 1];
        double sum = 0;
        for (int i = 0; i < h.Length; i++)
        {
            double t = (i - half) / sigma;
            h[i] = Math.Exp(-0.5 * t * t);
            sum += h[i];
        }
        for (int i = 0; i < h.Length; i++)
        {
            h[i] /= sum;
        }
        return h;
    }

    public static Complex[] ReadCplx32(DspLibrary.VecCplx32* v)
    {
        int n = v->m_count;
        Complex[] x = new Complex[n];
        for (int i = 0; i < n; i++)
        {
            x[i] = new Complex(v->m_data[2 * i], v->m_data[2 * i + 1]);
        }
        return x;
    }

    public static void WriteCplx32(DspLibrary.VecCplx32* v, Complex[] x, int count)
    {
        DspLibrary.VecCplx32_Zero(v, count);
        for (int i = 0; i < count; i++)
        {
            v->m_data[2 * i] = (float)x[i].Real;
            v->m_data[2 * i + 1] = (float)x[i].Imaginary;
        }
    }

    public static double[] ReadReal32(DspLibrary.VecReal32* v)
    {
        double[] x = new double[v->m_count];
        for (int i = 0; i < x.Length; i++)
        {
            x[i] = v->m_data[i];
        }
        return x;
    }

    public static void WriteReal32(DspLibrary.VecReal32* v, double[] x, int count)
    {
        DspLibrary.VecReal32_Zero(v, count);
        for (int i = 0; i < count; i++)
        {
            v->m_data[i] = (float)x[i];
        }
    }
}
