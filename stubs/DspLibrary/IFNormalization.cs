// Stand-in for the maker's native DSP library (DspLibrary / DSPL): IF normalization. The IF path's
// response is measured from the IQ record of a calibration source of known response, and an FIR
// equalizer with the inverse response (including the RF down converter's calibrated response) is
// designed by frequency sampling and quantized to the hardware's coefficient width. The high
// resolution IF works on records at HiResSampleRate.
using System;
using System.Collections.Generic;
using System.Numerics;

public unsafe partial class DspLibrary
{
    public struct IFNormalization
    {
        internal int m_handle;

        internal static IFNormalizationEngine Engine(IFNormalization* p)
        {
            return Handles.Get<IFNormalizationEngine>(p->m_handle);
        }

        public static void Destroy(IFNormalization* p)
        {
            if (p != null)
            {
                Handles.Remove(p->m_handle);
                free(p);
            }
        }

        /// <summary>
        /// The calibration source's response (Hz, dB, degrees); magOffset dB is added and a delay
        /// of delay seconds taken out of the phase.
        /// </summary>
        public static void SetSourceResponse(IFNormalization* p, VecReal64* freq, VecReal64* mag, VecReal64* pha, double magOffset, double delay)
        {
            Engine(p).Source = IFNormalizationEngine.Response.From(freq, mag, pha, magOffset, delay);
        }

        /// <summary>The RF down converter's calibrated response in one band.</summary>
        public static void SetRFCalResponse(IFNormalization* p, int band, VecReal64* freq, VecReal64* mag, VecReal64* pha, double magOffset, double delay)
        {
            Engine(p).RFCal[band] = IFNormalizationEngine.Response.From(freq, mag, pha, magOffset, delay);
        }

        /// <summary>Gain (dB, at the IF centre) and group delay (s) of the last designed equalizer.</summary>
        public static void GetFilterProperties(IFNormalization* p, out double gain, out double groupDelay)
        {
            IFNormalizationEngine e = Engine(p);
            gain = e.Gain;
            groupDelay = e.GroupDelay;
        }
    }

    public struct HiResIFNormalization
    {
        internal int m_handle;

        public const double HiResSampleRate = 102400.0;

        public static HiResIFNormalization* Create()
        {
            HiResIFNormalization* p = (HiResIFNormalization*)malloc((uint)sizeof(HiResIFNormalization));
            p->m_handle = Handles.Add(new IFNormalizationEngine(HiResSampleRate));
            return p;
        }

        public static void Destroy(HiResIFNormalization* p)
        {
            IFNormalization.Destroy((IFNormalization*)p);
        }

        /// <summary>
        /// Measures the IF response at the frequencies in freq (absolute, Hz) from an IQ record of the
        /// calibration source tuned to tuneFreq with the NCO at ncoFreq; writes it to mag (dB) and
        /// pha (degrees) relative to the source's own response.
        /// </summary>
        public static void Measure(HiResIFNormalization* p, VecReal64* freq, VecReal64* mag, VecReal64* pha, VecCplx32* iq, double tuneFreq, double ncoFreq, double magOffset, double delay)
        {
            IFNormalizationEngine e = Handles.Get<IFNormalizationEngine>(p->m_handle);
            double[] f = IFNormalizationEngine.Read(freq);
            double[] m, ph;
            e.Measure(f, DspMath.ReadCplx32(iq), tuneFreq, ncoFreq, magOffset, delay, out m, out ph);
            IFNormalizationEngine.Write(mag, m);
            IFNormalizationEngine.Write(pha, ph);
        }

        /// <summary>
        /// Designs the equalizer of taps coefficients, each a signed dataBits integer, for the
        /// measured response (freq, mag, pha) and the band's RF calibration; scaling is the factor
        /// from the integers back to the filter.
        /// </summary>
        public static void Design(HiResIFNormalization* p, VecUInt32* coeff, double* scaling, int dataBits, int taps, double ncoFreq,
            VecReal64* freq, VecReal64* mag, VecReal64* pha, double tuneFreq, int band)
        {
            IFNormalizationEngine e = Handles.Get<IFNormalizationEngine>(p->m_handle);
            int[] c = e.Design(dataBits, taps, ncoFreq, IFNormalizationEngine.Read(freq), IFNormalizationEngine.Read(mag), IFNormalizationEngine.Read(pha), tuneFreq, band, out *scaling);
            VecUInt32_Zero(coeff, c.Length);
            for (int i = 0; i < c.Length; i++)
            {
                coeff->m_data[i] = unchecked((uint)c[i]);
            }
        }
    }
}

internal unsafe class IFNormalizationEngine
{
    public class Response
    {
        public double[] Freq, Mag, Pha;

        public static Response From(DspLibrary.VecReal64* freq, DspLibrary.VecReal64* mag, DspLibrary.VecReal64* pha, double magOffset, double delay)
        {
            Response r = new Response { Freq = Read(freq), Mag = Read(mag), Pha = Read(pha) };
            if (r.Mag.Length != r.Freq.Length || r.Pha.Length != r.Freq.Length)
            {
                throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Response arrays differ in length");
            }
            for (int i = 0; i < r.Freq.Length; i++)
            {
                r.Mag[i] += magOffset;
                r.Pha[i] += 360.0 * r.Freq[i] * delay;
            }
            return r;
        }

        /// <summary>Linear interpolation in dB and degrees; flat beyond the ends; none is 0 dB, 0°.</summary>
        public void At(double f, out double mag, out double pha)
        {
            mag = pha = 0;
            if (Freq == null || Freq.Length == 0)
            {
                return;
            }
            int n = Freq.Length;
            if (f <= Freq[0] || n == 1)
            {
                mag = Mag[0];
                pha = Pha[0];
                return;
            }
            if (f >= Freq[n - 1])
            {
                mag = Mag[n - 1];
                pha = Pha[n - 1];
                return;
            }
            int k = 1;
            while (Freq[k] < f)
            {
                k++;
            }
            double t = (f - Freq[k - 1]) / (Freq[k] - Freq[k - 1]);
            mag = Mag[k - 1] + t * (Mag[k] - Mag[k - 1]);
            pha = Pha[k - 1] + t * (Pha[k] - Pha[k - 1]);
        }
    }

    public Response Source = new Response();
    public readonly Dictionary<int, Response> RFCal = new Dictionary<int, Response>();
    public double Gain, GroupDelay;
    private readonly double m_sampleRate;

    public IFNormalizationEngine(double sampleRate)
    {
        m_sampleRate = sampleRate;
    }

    public void Measure(double[] freq, Complex[] iq, double tuneFreq, double ncoFreq, double magOffset, double delay, out double[] mag, out double[] pha)
    {
        if (iq.Length < 2)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputDataTooShort, "Input data too short");
        }
        double[] w = DspMath.Window(DspLibrary.WindowType.HANN, iq.Length);
        double wsum = 0;
        foreach (double v in w)
        {
            wsum += v;
        }
        mag = new double[freq.Length];
        pha = new double[freq.Length];
        for (int i = 0; i < freq.Length; i++)
        {
            // the DFT of the record at the point's baseband frequency
            double fb = freq[i] - tuneFreq - ncoFreq;
            Complex acc = Complex.Zero;
            for (int n = 0; n < iq.Length; n++)
            {
                acc += iq[n] * w[n] * Complex.FromPolarCoordinates(1.0, -2.0 * Math.PI * fb * n / m_sampleRate);
            }
            acc /= wsum;
            double sm, sp;
            Source.At(freq[i], out sm, out sp);
            mag[i] = 20.0 * Math.Log10(Math.Max(acc.Magnitude, 1e-30)) - sm + magOffset;
            pha[i] = acc.Phase * 180.0 / Math.PI - sp + 360.0 * freq[i] * delay;
        }
    }

    public int[] Design(int dataBits, int taps, double ncoFreq, double[] freq, double[] mag, double[] pha, double tuneFreq, int band, out double scaling)
    {
        if (taps < 1 || dataBits < 2 || dataBits > 32 || freq.Length == 0 || mag.Length != freq.Length || pha.Length != freq.Length)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Invalid normalization parameters");
        }
        Response measured = new Response { Freq = freq, Mag = mag, Pha = pha };
        Response rf;
        RFCal.TryGetValue(band, out rf);
        // the inverse of the measured path (IF and RF) sampled on the filter's own frequency grid
        Complex[] h = new Complex[taps];
        for (int k = 0; k < taps; k++)
        {
            double fb = (k <= taps / 2 ? k : k - taps) * m_sampleRate / taps;
            double f = tuneFreq + ncoFreq + fb;
            double mm, mp, rm = 0, rp = 0;
            measured.At(f, out mm, out mp);
            if (rf != null)
            {
                rf.At(f, out rm, out rp);
            }
            // linear phase: the taps' centre delay is kept so the impulse response is causal
            double linear = -2.0 * Math.PI * fb * ((taps - 1) / 2.0) / m_sampleRate;
            h[k] = Complex.FromPolarCoordinates(Math.Pow(10.0, -(mm + rm) / 20.0), -(mp + rp) * Math.PI / 180.0 + linear);
        }
        MathNet.Numerics.IntegralTransforms.Fourier.Inverse(h, MathNet.Numerics.IntegralTransforms.FourierOptions.Matlab);
        double[] win = DspMath.Window(DspLibrary.WindowType.HANN, taps + 2);
        double peak = 0;
        for (int i = 0; i < taps; i++)
        {
            h[i] *= win[i + 1];
            peak = Math.Max(peak, Math.Max(Math.Abs(h[i].Real), Math.Abs(h[i].Imaginary)));
        }
        double full = Math.Pow(2.0, dataBits - 1) - 1;
        scaling = peak > 0 ? peak / full : 1.0;
        int[] c = new int[taps];
        Complex dc = Complex.Zero;
        for (int i = 0; i < taps; i++)
        {
            c[i] = (int)Math.Round(h[i].Real / scaling);
            dc += h[i];
        }
        Gain = 20.0 * Math.Log10(Math.Max(dc.Magnitude, 1e-30));
        GroupDelay = (taps - 1) / 2.0 / m_sampleRate;
        return c;
    }

    public static double[] Read(DspLibrary.VecReal64* v)
    {
        double[] x = new double[v->m_count];
        for (int i = 0; i < x.Length; i++)
        {
            x[i] = v->m_data[i];
        }
        return x;
    }

    public static void Write(DspLibrary.VecReal64* v, double[] x)
    {
        DspLibrary.VecReal64_Zero(v, x.Length);
        for (int i = 0; i < x.Length; i++)
        {
            v->m_data[i] = x[i];
        }
    }
}
