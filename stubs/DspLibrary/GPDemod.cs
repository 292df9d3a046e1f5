// Stand-in for the maker's native DSP library (DspLibrary / DSPL): the general purpose digital
// demodulator behind 006's GPDemodulation. Plain textbook form: the measurement filter on the
// received record and the reference filter on the ideal symbols, symbol timing by the smallest error
// over fractional offsets (band-limited interpolation between samples), carrier frequency by the
// M-th power law (or the user's value), carrier phase by the M-th power, nearest-point symbol
// decisions, then a least-squares fit of the complex gain and the origin (IQ) offset, refined by a
// linear fit of the residual phase. Results: EVM,
// magnitude and phase error (per symbol and per result point), rho, MER, IQ imbalance, decoded
// symbols (Gray labels, differential where the modulation is) and the sync word position.
// Modulation codes are the library's: 0 QPSK, 1 8PSK, 2 D8PSK, 3 DQPSK, 4 pi/4 DQPSK, 5 BPSK,
// 7..11 16/32/64/128/256QAM, 12 MSK. Filter codes: 0 none, 1 root raised cosine, 2 raised cosine
// (roll-off: the filter parameter), 3 Gaussian (BT: the filter parameter), 4 rectangular (one
// symbol), 6 and 7 the IS-95 measurement filters, matched to the IS-95 transmit filter (taken as
// flat to 590 kHz and a cosine down to 740 kHz at 1.2288 Mchip/s; it has no phase equalizer to
// undo, so 7 is 6), 8 the IS-95 reference (transmit filter then matched filter, as RC is RRC twice),
// 9 optimum: the filter matched to the reference, the root of its response (RRC for RC).
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;

public unsafe partial class DspLibrary
{
    /// <summary>Settings of one demodulation.</summary>
    public struct GPDemodSetup
    {
        public double SamplingInterval;
        public double SymbolRate;
        public int Modulation;
        public int PointsPerSymbol;
        public int Differential;
        public int FrequencyErrorMode;      // 0 estimated, 1 manual
        public double FrequencyError;
        public int SwapIQ;
        public int EVMReference;            // 0 max symbol magnitude, 1 RMS symbol magnitude
        public int AnalysisStart;
        public int AnalysisLength;
        public int Symbols;
        public int BurstMode;               // 0 detect bursts, 1 off
        public float BurstThreshold;        // absolute power in dBm
        public int MeasurementFilter;
        public int ReferenceFilter;
        public float FilterParameter;
        public int ChannelFilter;
        public double ChannelBandwidth;
        public int AutoDump;
    }

    public const int GPDemodSuccess = 0;
    public const int GPDemodAbort = 1;
    public const int GPDemodBurstNotDetected = 8009;

    public partial struct GPDemodInterface
    {
        /// <summary>Symbols the analysis holds at most, and by default.</summary>
        public const int MaxSymbols = 5000;
        public const int DefaultSymbols = 1000;

        private static GPDemodEngine Engine(GPDemodInterface* p)
        {
            return Handles.Get<GPDemodEngine>(p->m_handle);
        }

        public static GPDemodInterface* Create()
        {
            GPDemodInterface* p = (GPDemodInterface*)malloc((uint)sizeof(GPDemodInterface));
            p->m_handle = Handles.Add(new GPDemodEngine());
            return p;
        }

        /// <summary>Demodulates iq; returns a GPDD error code (0 success).</summary>
        public static int Analyze(GPDemodInterface* p, GPDemodSetup* setup, VecCplx32* iq, VecInt16* syncWord, GPDemodResults* results)
        {
            short[] sync = new short[syncWord == null ? 0 : syncWord->m_count];
            for (int i = 0; i < sync.Length; i++)
            {
                sync[i] = syncWord->m_data[i];
            }
            return Engine(p).Analyze(*setup, DspMath.ReadCplx32(iq), sync, results);
        }

        public static void Abort(GPDemodInterface* p)
        {
            Engine(p).Aborted = true;
        }

        /// <summary>Writes the settings and the IQ of the last analysis to a text file in the temp folder.</summary>
        public static void Dump(GPDemodInterface* p)
        {
            Engine(p).Dump();
        }

        /// <summary>Roll-off of a filter (RC/RRC: its parameter; others: 1).</summary>
        private static double Rolloff(int filter, float parameter)
        {
            return (filter == 1 || filter == 2) ? parameter : 1.0;
        }

        /// <summary>Samples a filter of the given kind needs before the first analysed symbol.</summary>
        public static int MinimumWindowStart(double samplingInterval, double symbolRate, int filter, float parameter)
        {
            if (filter == 0 || filter == 4 || symbolRate <= 0)
            {
                return 0;
            }
            // a shaping filter spans 16 symbols, half of it before the symbol
            return (int)Math.Ceiling(8.0 / (samplingInterval * symbolRate));
        }

        public static int MaximumWindowLength(double samplingInterval, double symbolRate, int minimumStart)
        {
            return (int)(MaxSymbols / (samplingInterval * symbolRate)) + 2 * minimumStart;
        }

        public static int DefaultWindowLength(double samplingInterval, double symbolRate)
        {
            return (int)Math.Ceiling(DefaultSymbols / (samplingInterval * symbolRate));
        }

        /// <summary>The fastest symbol rate whose occupied bandwidth, rate·(1+roll-off), fits the sampled band.</summary>
        public static double MaxSymbolRate(double samplingInterval, int filter, float parameter)
        {
            return 1.0 / samplingInterval / (1.0 + Rolloff(filter, parameter));
        }

        /// <summary>Acquisition bandwidth for a symbol rate: the occupied bandwidth with a quarter more.</summary>
        public static double RecommendedBandwidth(double symbolRate, int filter, float parameter)
        {
            return symbolRate * (1.0 + Rolloff(filter, parameter)) * 1.25;
        }
    }
}

internal unsafe class GPDemodEngine
{
    public volatile bool Aborted;
    private DspLibrary.GPDemodSetup m_setup;
    private double[] m_reference;       // the reference filter's impulse response, null for none
    private int m_grid;                 // its points per symbol
    private const int ReferenceSpan = 16;   // symbols it spans
    private Complex[] m_lastIq = new Complex[0];

    /// <summary>The constellation of a modulation: its points (RMS 1, MSK on the axes), labels and symmetry.</summary>
    private class Constellation
    {
        public Complex[] Points;
        public int[] Labels;
        public int Power;               // M of the power law
        public bool NegatePower;        // the M-th power of the points is -1
        public int Rotations;           // phase ambiguity resolved by the sync word
        public int DifferentialKind;    // 0 none, 1 PSK, 2 pi/4 DQPSK, 3 MSK
    }

    private static Constellation Build(int modulation, bool differential)
    {
        Constellation c = new Constellation();
        switch (modulation)
        {
            case 5:
                c.Points = Psk(2, 0);
                c.Labels = new[] { 0, 1 };
                c.Power = 2;
                c.Rotations = 2;
                break;
            case 0:
            case 3:
                c.Points = Psk(4, Math.PI / 4);
                c.Labels = new[] { 0, 1, 3, 2 };
                c.Power = 4;
                c.NegatePower = true;
                c.Rotations = 4;
                differential |= modulation == 3;
                break;
            case 1:
            case 2:
                c.Points = Psk(8, 0);
                c.Labels = new[] { 0, 1, 3, 2, 6, 7, 5, 4 };
                c.Power = 8;
                c.Rotations = 8;
                differential |= modulation == 2;
                break;
            case 4:
                c.Points = Psk(8, 0);
                c.Labels = new[] { 0, 1, 2, 3, 4, 5, 6, 7 };
                c.Power = 8;
                c.Rotations = 1;
                c.DifferentialKind = 2;
                return c;
            case 12:
                c.Points = Psk(4, 0);
                c.Labels = new[] { 0, 1, 2, 3 };
                c.Power = 4;
                c.Rotations = 1;
                c.DifferentialKind = 3;
                return c;
            default:
                int m = modulation == 7 ? 16 : modulation == 8 ? 32 : modulation == 9 ? 64 : modulation == 10 ? 128 : 256;
                Qam(m, c);
                c.Power = 4;
                c.NegatePower = true;
                c.Rotations = 4;
                break;
        }
        if (differential && c.Points.Length <= 8)
        {
            c.DifferentialKind = 1;
            c.Rotations = 1;
        }
        return c;
    }

    private static Complex[] Psk(int m, double phase0)
    {
        Complex[] p = new Complex[m];
        for (int i = 0; i < m; i++)
        {
            p[i] = Complex.FromPolarCoordinates(1.0, phase0 + 2 * Math.PI * i / m);
        }
        return p;
    }

    /// <summary>Square QAM with Gray-coded levels per axis; 32 and 128 as crosses labelled row by row.</summary>
    private static void Qam(int m, Constellation c)
    {
        List<Complex> points = new List<Complex>();
        List<int> labels = new List<int>();
        if (m == 32 || m == 128)
        {
            int side = m == 32 ? 6 : 12;
            int corner = m == 32 ? 1 : 2;
            for (int q = side - 1; q >= 0; q--)
            {
                for (int i = 0; i < side; i++)
                {
                    bool inCornerI = i < corner || i >= side - corner;
                    bool inCornerQ = q < corner || q >= side - corner;
                    if (!(inCornerI && inCornerQ))
                    {
                        labels.Add(points.Count);
                        points.Add(new Complex(2 * i - (side - 1), 2 * q - (side - 1)));
                    }
                }
            }
        }
        else
        {
            int levels = (int)Math.Round(Math.Sqrt(m));
            int bits = (int)Math.Round(Math.Log(levels, 2));
            for (int i = 0; i < levels; i++)
            {
                for (int q = 0; q < levels; q++)
                {
                    points.Add(new Complex(2 * i - (levels - 1), 2 * q - (levels - 1)));
                    labels.Add(((i ^ (i >> 1)) << bits) | (q ^ (q >> 1)));
                }
            }
        }
        double power = 0;
        foreach (Complex p in points)
        {
            power += p.Magnitude * p.Magnitude;
        }
        double scale = Math.Sqrt(power / points.Count);
        c.Points = new Complex[points.Count];
        for (int i = 0; i < c.Points.Length; i++)
        {
            c.Points[i] = points[i] / scale;
        }
        c.Labels = labels.ToArray();
    }

    private static int Nearest(Constellation c, Complex z)
    {
        int best = 0;
        double bestDistance = double.MaxValue;
        for (int i = 0; i < c.Points.Length; i++)
        {
            double d = (z - c.Points[i]).Magnitude;
            if (d < bestDistance)
            {
                bestDistance = d;
                best = i;
            }
        }
        return best;
    }

    /// <summary>Decoded symbol values of a sequence of constellation point indices.</summary>
    private static short[] Decode(Constellation c, int[] index)
    {
        int m = c.Points.Length;
        short[] symbols = new short[index.Length];
        for (int k = 0; k < index.Length; k++)
        {
            int step = k == 0 ? index[0] : ((index[k] - index[k - 1]) % m + m) % m;
            switch (c.DifferentialKind)
            {
                case 0:
                    symbols[k] = (short)c.Labels[index[k]];
                    break;
                case 1:
                    symbols[k] = (short)c.Labels[step];
                    break;
                case 2:
                    // phase steps of 45, 135, -135, -45 degrees
                    symbols[k] = (short)(step == 3 ? 1 : step == 5 ? 3 : step == 7 ? 2 : 0);
                    break;
                default:
                    // MSK: +90 degrees is a one, -90 a zero
                    symbols[k] = (short)(k > 0 && step == 1 ? 1 : 0);
                    break;
            }
        }
        return symbols;
    }

    /// <summary>One fit of symbols to the constellation.</summary>
    private class Fit
    {
        public double Frequency;        // Hz
        public Complex Gain;
        public Complex Origin;
        public int[] Index;
        public Complex[] Derotated;     // symbols with the frequency error removed
        public Complex[] Ideal;         // the decided points through the reference filter
        public double ErrorPower;
    }

    private void SetIdeal(Constellation c, Fit f)
    {
        f.Ideal = new Complex[f.Index.Length];
        for (int k = 0; k < f.Ideal.Length; k++)
        {
            f.Ideal[k] = Ideal(c, f.Index, k);
        }
    }

    /// <summary>The ideal signal t symbols from the first: the decided points through the reference
    /// filter, or, with none, the points joined by straight lines.</summary>
    private Complex Ideal(Constellation c, int[] index, double t)
    {
        int k = Math.Min(index.Length - 1, (int)Math.Floor(t));
        if (m_reference == null)
        {
            double frac = t - k;
            return k + 1 < index.Length ? c.Points[index[k]] * (1 - frac) + c.Points[index[k + 1]] * frac : c.Points[index[k]];
        }
        Complex sum = Complex.Zero;
        for (int m = Math.Max(0, k - ReferenceSpan / 2); m <= Math.Min(index.Length - 1, k + ReferenceSpan / 2); m++)
        {
            int i = m_reference.Length / 2 + (int)Math.Round((t - m) * m_grid);
            if (i >= 0 && i < m_reference.Length)
            {
                sum += c.Points[index[m]] * m_reference[i];
            }
        }
        return sum;
    }

    private static Complex Rotation(double frequency, double t)
    {
        return Complex.FromPolarCoordinates(1.0, -2 * Math.PI * frequency * t);
    }

    private Fit FitSymbols(Constellation c, Complex[] s, double symbolTime)
    {
        Fit f = new Fit();
        int n = s.Length;
        if (m_setup.FrequencyErrorMode == 1)
        {
            f.Frequency = m_setup.FrequencyError;
        }
        else
        {
            // M-th power law: the symbols raised to M lose their modulation and leave a line at M
            // times the frequency error; its peak in a zero-padded FFT gives the error
            int size = 1024;
            while (size < 8 * n)
            {
                size *= 2;
            }
            Complex[] u = new Complex[size];
            for (int k = 0; k < n; k++)
            {
                double magnitude = s[k].Magnitude;
                u[k] = magnitude == 0 ? Complex.Zero : c.NegatePower && c.Points.Length > 4 ? Complex.Pow(s[k], c.Power) : Complex.Pow(s[k] / magnitude, c.Power);
            }
            Fourier.Forward(u, FourierOptions.Matlab);
            int peak = 0;
            for (int i = 1; i < size; i++)
            {
                if (u[i].Magnitude > u[peak].Magnitude)
                {
                    peak = i;
                }
            }
            double cycles = (peak < size / 2 ? peak : peak - size) / (double)size;
            f.Frequency = cycles / (c.Power * symbolTime);
        }

        for (int pass = 0; pass < 3; pass++)
        {
            f.Derotated = new Complex[n];
            for (int k = 0; k < n; k++)
            {
                f.Derotated[k] = s[k] * Rotation(f.Frequency, k * symbolTime);
            }
            if (pass == 0)
            {
                // carrier phase by the M-th power, amplitude by the RMS
                Complex sum = Complex.Zero;
                double power = 0;
                for (int k = 0; k < n; k++)
                {
                    sum += Complex.Pow(f.Derotated[k], c.Power);
                    power += f.Derotated[k].Magnitude * f.Derotated[k].Magnitude;
                }
                if (c.NegatePower)
                {
                    sum = -sum;
                }
                f.Gain = Complex.FromPolarCoordinates(Math.Sqrt(power / Math.Max(1, n)), Math.Atan2(sum.Imaginary, sum.Real) / c.Power);
                f.Origin = Complex.Zero;
            }
            f.Index = new int[n];
            for (int k = 0; k < n; k++)
            {
                f.Index[k] = Nearest(c, f.Gain == Complex.Zero ? Complex.Zero : (f.Derotated[k] - f.Origin) / f.Gain);
            }
            SetIdeal(c, f);
            SolveGainAndOrigin(f);
            if (m_setup.FrequencyErrorMode != 1 && pass < 2)
            {
                // the residual phase grows linearly with a remaining frequency error
                double sumK = 0, sumP = 0, sumKK = 0, sumKP = 0;
                for (int k = 0; k < n; k++)
                {
                    Complex r = (f.Derotated[k] - f.Origin) * Complex.Conjugate(f.Gain * f.Ideal[k]);
                    double phase = Math.Atan2(r.Imaginary, r.Real);
                    sumK += k;
                    sumP += phase;
                    sumKK += (double)k * k;
                    sumKP += k * phase;
                }
                double den = n * sumKK - sumK * sumK;
                if (den > 0)
                {
                    f.Frequency += (n * sumKP - sumK * sumP) / den / (2 * Math.PI * symbolTime);
                }
            }
        }
        return f;
    }

    /// <summary>Least squares of derotated = gain·ideal + origin.</summary>
    private static void SolveGainAndOrigin(Fit f)
    {
        int n = f.Derotated.Length;
        Complex a = Complex.Zero, r = Complex.Zero, x = Complex.Zero;
        double p = 0;
        for (int k = 0; k < n; k++)
        {
            Complex ideal = f.Ideal[k];
            a += ideal;
            p += ideal.Magnitude * ideal.Magnitude;
            r += f.Derotated[k];
            x += f.Derotated[k] * Complex.Conjugate(ideal);
        }
        Complex det = p * n - a * Complex.Conjugate(a);
        if (det.Magnitude > 1e-12)
        {
            f.Gain = (x * n - Complex.Conjugate(a) * r) / det;
            f.Origin = (r * p - a * x) / det;
        }
        else if (p > 0)
        {
            f.Gain = x / p;
            f.Origin = Complex.Zero;
        }
        f.ErrorPower = 0;
        for (int k = 0; k < n; k++)
        {
            f.ErrorPower += (f.Derotated[k] - f.Origin - f.Gain * f.Ideal[k]).Magnitude;
        }
    }

    /// <summary>The signal between samples: band-limited (Hann-windowed sinc) interpolation.</summary>
    private static Complex Sample(Complex[] x, double t)
    {
        const int half = 8;
        int i = (int)Math.Floor(t);
        if (i < 0)
        {
            return x[0];
        }
        if (i >= x.Length - 1)
        {
            return x[x.Length - 1];
        }
        if (t == i)
        {
            return x[i];
        }
        Complex sum = Complex.Zero;
        for (int j = Math.Max(0, i - half + 1); j <= Math.Min(x.Length - 1, i + half); j++)
        {
            double d = t - j;
            double sinc = Math.Abs(d) < 1e-12 ? 1.0 : Math.Sin(Math.PI * d) / (Math.PI * d);
            sum += x[j] * (sinc * (0.5 + 0.5 * Math.Cos(Math.PI * d / half)));
        }
        return sum;
    }

    public int Analyze(DspLibrary.GPDemodSetup setup, Complex[] iq, short[] syncWord, DspLibrary.GPDemodResults* results)
    {
        Aborted = false;
        m_setup = setup;
        m_lastIq = iq;
        if (setup.AutoDump != 0)
        {
            Dump();
        }
        if (setup.SamplingInterval <= 0 || setup.SymbolRate <= 0)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputParameters, "Symbol rate or sampling interval out of range");
        }
        double sps = 1.0 / (setup.SamplingInterval * setup.SymbolRate);
        double symbolTime = 1.0 / setup.SymbolRate;
        int start = Math.Max(0, Math.Min(setup.AnalysisStart, iq.Length));
        int length = Math.Min(setup.AnalysisLength > 0 ? setup.AnalysisLength : iq.Length - start, iq.Length - start);

        // the filters on the whole record, so that the samples around the analysis window settle
        // them, and the symbols near its edges are read between samples on both sides
        Complex[] all = new Complex[iq.Length];
        for (int i = 0; i < iq.Length; i++)
        {
            all[i] = setup.SwapIQ != 0 ? new Complex(iq[i].Imaginary, iq[i].Real) : iq[i];
        }
        if (setup.MeasurementFilter != 0)
        {
            all = Filter(all, setup.MeasurementFilter, setup.FilterParameter, setup.ReferenceFilter, sps);
        }
        if (setup.ChannelFilter != 0 && setup.ChannelBandwidth > 0 && setup.ChannelBandwidth * setup.SamplingInterval < 1.0)
        {
            all = LowPass(all, setup.ChannelBandwidth, setup.SamplingInterval);
        }
        Complex[] x = new Complex[length];
        Array.Copy(all, start, x, 0, length);
        m_grid = 32 * Math.Max(1, setup.PointsPerSymbol);
        m_reference = setup.ReferenceFilter == 0 ? null : Impulse(setup.ReferenceFilter, setup.FilterParameter, m_grid);

        Constellation c = Build(setup.Modulation, setup.Differential != 0);

        // burst detection: the stretch where the sample power (dBm, 50 ohm) is above the threshold;
        // the burst's own edges in it, past the shaping filter's rise and fall, are where the power
        // comes to half the amplitude of its weakest point (the stretch's median power scaled from
        // the constellation's mean point power to its weakest)
        int burstStart = 0;
        int burstEnd = length;
        double weakest = double.MaxValue, mean = 0;
        foreach (Complex point in c.Points)
        {
            weakest = Math.Min(weakest, point.Magnitude * point.Magnitude);
            mean += point.Magnitude * point.Magnitude / c.Points.Length;
        }
        if (setup.BurstMode == 0 && length > 0)
        {
            double[] p = Array.ConvertAll(x, v => DspMath.WattsTodBm(DspMath.PowerW(v.Real, v.Imaginary)));
            burstStart = Array.FindIndex(p, v => v >= setup.BurstThreshold);
            if (burstStart < 0)
            {
                return DspLibrary.GPDemodBurstNotDetected;
            }
            burstEnd = Array.FindLastIndex(p, v => v >= setup.BurstThreshold) + 1;
            double[] above = new double[burstEnd - burstStart];
            Array.Copy(p, burstStart, above, 0, above.Length);
            Array.Sort(above);
            double level = Math.Max(setup.BurstThreshold, above[above.Length / 2] + 10 * Math.Log10(weakest / mean / 4));
            burstStart = Array.FindIndex(p, burstStart, v => v >= level);
            burstEnd = Array.FindLastIndex(p, burstEnd - 1, v => v >= level) + 1;
        }

        // a burst takes one symbol more, so that its last is in at every offset (one past it is on its
        // fall, and left out below)
        int symbols = (int)Math.Floor((burstEnd - burstStart - 1) / sps) + (setup.BurstMode == 0 ? 1 : 0);
        if (setup.Symbols > 0)
        {
            symbols = Math.Min(symbols, setup.Symbols);
        }
        if (symbols < 2)
        {
            throw new DspLibrary.Error(DspLibrary.ErrorInputDataTooShort, "Input data too short");
        }

        // symbol timing: the fractional offset whose symbols fit the constellation best, searched
        // over the symbol and then again, finer, around the best offset
        int offsets = Math.Max(1, Math.Min(16, (int)Math.Ceiling(sps * 4)));
        Fit best = null;
        double bestTau = 0, coarseTau = 0;
        for (int m = 0; m < 2 * offsets; m++)
        {
            if (Aborted)
            {
                return DspLibrary.GPDemodAbort;
            }
            double step = sps / offsets;
            coarseTau = m == offsets ? bestTau : coarseTau;
            double tau = m < offsets ? burstStart + m * step : coarseTau + ((m - offsets + 0.5) / offsets - 0.5) * step;
            if (tau < burstStart)
            {
                tau += sps;
            }
            Complex[] s = new Complex[symbols];
            for (int k = 0; k < symbols; k++)
            {
                s[k] = Sample(all, start + tau + k * sps);
            }
            Fit f = FitSymbols(c, s, symbolTime);
            if (best == null || f.ErrorPower < best.ErrorPower - 1e-9 * Math.Max(1e-30, best.ErrorPower))
            {
                best = f;
                bestTau = tau;
            }
        }

        // a symbol at either end of a burst that lies nearer the origin than half the weakest point
        // is on its rise or fall, not its own: it is left out
        Func<int, bool> ramp = k => setup.BurstMode == 0 && ((best.Derotated[k] - best.Origin) / best.Gain).Magnitude < Math.Sqrt(weakest) / 2;
        int first = ramp(0) ? 1 : 0;
        int kept = symbols - first - (ramp(symbols - 1) ? 1 : 0);
        if (kept < symbols && kept >= 2)
        {
            bestTau += first * sps;
            symbols = kept;
            Complex[] s = new Complex[symbols];
            for (int k = 0; k < symbols; k++)
            {
                s[k] = Sample(all, start + bestTau + k * sps);
            }
            best = FitSymbols(c, s, symbolTime);
        }

        // the sync word settles the phase ambiguity: the rotation and position where it is found
        short[] decoded = Decode(c, best.Index);
        int syncPosition = syncWord.Length > 0 ? -1 : 0;
        double syncAngle = 0;
        for (int q = 0; q < c.Rotations && syncWord.Length > 0 && syncPosition < 0; q++)
        {
            Complex turn = Complex.FromPolarCoordinates(1.0, 2 * Math.PI * q / c.Rotations);
            int[] rotated = new int[best.Index.Length];
            for (int k = 0; k < rotated.Length; k++)
            {
                rotated[k] = Nearest(c, c.Points[best.Index[k]] * turn);
            }
            short[] candidate = Decode(c, rotated);
            for (int pos = 0; pos + syncWord.Length <= candidate.Length && syncPosition < 0; pos++)
            {
                bool match = true;
                for (int j = 0; j < syncWord.Length && match; j++)
                {
                    match = candidate[pos + j] == syncWord[j];
                }
                if (match)
                {
                    syncPosition = pos;
                    syncAngle = 360.0 * q / c.Rotations;
                    best.Index = rotated;
                    decoded = candidate;
                    SetIdeal(c, best);
                    SolveGainAndOrigin(best);
                }
            }
        }

        WriteResults(c, best, all, start + bestTau, sps, symbols, decoded, syncPosition, syncAngle, results);
        return DspLibrary.GPDemodSuccess;
    }

    private void WriteResults(Constellation c, Fit f, Complex[] x, double tau, double sps, int symbols, short[] decoded, int syncPosition, double syncAngle, DspLibrary.GPDemodResults* r)
    {
        double symbolTime = 1.0 / m_setup.SymbolRate;
        Complex unitGain = f.Gain / f.Gain.Magnitude;
        double norm = 0;
        foreach (Complex p in c.Points)
        {
            norm = m_setup.EVMReference == 0 ? Math.Max(norm, p.Magnitude) : norm + p.Magnitude * p.Magnitude / c.Points.Length;
        }
        norm = m_setup.EVMReference == 0 ? norm : Math.Sqrt(norm);

        // scalar results over the symbol points
        double sumE = 0, sumMag = 0, sumPhase = 0, sumRef = 0;
        double peakE = 0, peakMag = 0, peakPhase = 0;
        int peakEIndex = 0, peakMagIndex = 0, peakPhaseIndex = 0;
        Complex corr = Complex.Zero;
        double powerZ = 0;
        double gI = 0, gQ = 0, refI = 0, refQ = 0, crossQ = 0;
        for (int k = 0; k < symbols; k++)
        {
            Complex ideal = f.Ideal[k];
            Complex z = (f.Derotated[k] - f.Origin) / f.Gain;
            double e = (z - ideal).Magnitude / norm * 100;
            double mag = (z.Magnitude - ideal.Magnitude) / norm * 100;
            double phase = PhaseDegrees(z, ideal);
            sumE += e * e;
            sumMag += mag * mag;
            sumPhase += phase * phase;
            sumRef += ideal.Magnitude * ideal.Magnitude;
            if (e > peakE) { peakE = e; peakEIndex = k; }
            if (Math.Abs(mag) > Math.Abs(peakMag)) { peakMag = mag; peakMagIndex = k; }
            if (Math.Abs(phase) > Math.Abs(peakPhase)) { peakPhase = phase; peakPhaseIndex = k; }
            corr += z * Complex.Conjugate(ideal);
            powerZ += z.Magnitude * z.Magnitude;
            gI += z.Real * ideal.Real;
            gQ += z.Imaginary * ideal.Imaginary;
            refI += ideal.Real * ideal.Real;
            refQ += ideal.Imaginary * ideal.Imaginary;
            crossQ += (z.Imaginary - ideal.Imaginary) * ideal.Real + (z.Real - ideal.Real) * ideal.Imaginary;
        }
        double errorPower = sumE / 10000 * norm * norm;

        r->m_frequencyOffsetInHertz = (float)f.Frequency;
        r->m_phaseOffsetInDegrees = (float)(Math.Atan2(f.Gain.Imaginary, f.Gain.Real) * 180 / Math.PI);
        r->m_symbolOriginMagnitude = (float)f.Gain.Magnitude;
        r->m_dataLength = symbols;
        r->m_originOffsetIAmplitude = (float)(f.Origin.Real / f.Gain.Magnitude);
        r->m_originOffsetQAmplitude = (float)(f.Origin.Imaginary / f.Gain.Magnitude);
        r->m_originOffsetIndB = (float)(20 * Math.Log10(f.Origin.Magnitude / f.Gain.Magnitude));
        r->m_iQGainImbalance = (refI > 0 && refQ > 0 && gQ != 0) ? (float)(20 * Math.Log10(Math.Abs((gI / refI) / (gQ / refQ)))) : 0f;
        r->m_iQQuadratureError = refI > 0 ? (float)(Math.Atan(crossQ / refI) * 180 / Math.PI) : 0f;
        r->m_RMSEVMInPercent = (float)Math.Sqrt(sumE / symbols);
        r->m_peakEVMInPercent = (float)peakE;
        r->m_peakEVMIndex = peakEIndex;
        r->m_magErrorRMSInPercent = (float)Math.Sqrt(sumMag / symbols);
        r->m_magErrorPeakInPercent = (float)peakMag;
        r->m_peakMagErrorPointIndex = peakMagIndex;
        r->m_phaseErrorRMS = (float)Math.Sqrt(sumPhase / symbols);
        r->m_phaseOffsetPeakInDegrees = (float)peakPhase;
        r->m_peakPhaseErrorPointIndex = peakPhaseIndex;
        r->m_correlationCoefficient = (float)(corr.Magnitude * corr.Magnitude / (powerZ * sumRef));
        r->m_modulationErrorRatioInDB = (float)(10 * Math.Log10(sumRef / errorPower));
        r->m_loStartAt = syncPosition;
        r->m_syncAngle = (float)syncAngle;
        r->m_sampleTimeOffsetAtResult = tau * m_setup.SamplingInterval;

        // traces at the result points: the measured signal with the offsets removed (in input units,
        // turned to the reference phase), the reference, and the errors between them
        int pps = Math.Max(1, m_setup.PointsPerSymbol);
        int points = (symbols - 1) * pps + 1;
        Complex[] measured = new Complex[points];
        Complex[] reference = new Complex[points];
        double[] evm = new double[points];
        double[] magError = new double[points];
        double[] phaseError = new double[points];
        for (int j = 0; j < points; j++)
        {
            double symbol = (double)j / pps;
            Complex ideal = Ideal(c, f.Index, symbol);
            Complex z = (Sample(x, tau + symbol * sps) * Rotation(f.Frequency, symbol * symbolTime) - f.Origin) / f.Gain;
            measured[j] = z * f.Gain.Magnitude;
            reference[j] = ideal * f.Gain.Magnitude;
            evm[j] = (z - ideal).Magnitude / norm * 100;
            magError[j] = (z.Magnitude - ideal.Magnitude) / norm * 100;
            phaseError[j] = PhaseDegrees(z, ideal);
        }
        DspMath.WriteCplx32(&r->m_iq, measured, points);
        DspMath.WriteCplx32(&r->m_inputIqWithOffsetsRemoved, reference, points);
        DspMath.WriteReal32(&r->m_EVMSamples, evm, points);
        DspMath.WriteReal32(&r->m_magErrorAtSamples, magError, points);
        DspMath.WriteReal32(&r->m_phaseErrorSamples, phaseError, points);
        DspLibrary.VecInt16_Zero(&r->m_decodedSymbols, decoded.Length);
        for (int k = 0; k < decoded.Length; k++)
        {
            r->m_decodedSymbols.m_data[k] = decoded[k];
        }
    }

    private static double PhaseDegrees(Complex z, Complex ideal)
    {
        if (ideal.Magnitude == 0 || z.Magnitude == 0)
        {
            return 0;
        }
        Complex d = z * Complex.Conjugate(ideal);
        return Math.Atan2(d.Imaginary, d.Real) * 180 / Math.PI;
    }

    /// <summary>The response of a filter (codes as at the top) at f symbol rates, zero phase;
    /// reference is the reference filter, which the optimum filter is matched to.</summary>
    private static double Response(int filter, double f, double parameter, int reference)
    {
        f = Math.Abs(f);
        switch (filter)
        {
            case 1:
                return Math.Sqrt(Response(2, f, parameter, 0));
            case 2:
                double alpha = Math.Max(1e-6, parameter);
                return f <= (1 - alpha) / 2 ? 1.0 : f >= (1 + alpha) / 2 ? 0.0 : 0.5 * (1 + Math.Cos(Math.PI / alpha * (f - (1 - alpha) / 2)));
            case 3:
                return Math.Exp(-Math.Log(2) / 2 * (f / parameter) * (f / parameter));
            case 4:
                return f == 0 ? 1.0 : Math.Sin(Math.PI * f) / (Math.PI * f);
            case 6:
            case 7:
                const double pass = 590e3 / 1.2288e6, stop = 740e3 / 1.2288e6;
                return f <= pass ? 1.0 : f >= stop ? 0.0 : 0.5 * (1 + Math.Cos(Math.PI * (f - pass) / (stop - pass)));
            case 8:
                return Math.Pow(Response(6, f, parameter, 0), 2);
            case 9:
                return reference == 9 ? 1.0 : Math.Sqrt(Math.Abs(Response(reference, f, parameter, 0)));
            default:
                return 1.0;
        }
    }

    /// <summary>x through a filter, by the FFT of the record padded with zeros (sps samples a symbol).</summary>
    private static Complex[] Filter(Complex[] x, int filter, double parameter, int reference, double sps)
    {
        int size = 1024;
        while (size < x.Length + ReferenceSpan * sps)
        {
            size *= 2;
        }
        Complex[] y = new Complex[size];
        Array.Copy(x, y, x.Length);
        Fourier.Forward(y, FourierOptions.Matlab);
        for (int i = 0; i < size; i++)
        {
            y[i] *= Response(filter, (i < size / 2 ? i : i - size) * sps / size, parameter, reference);
        }
        Fourier.Inverse(y, FourierOptions.Matlab);
        Array.Resize(ref y, x.Length);
        return y;
    }

    /// <summary>A filter's impulse response to one symbol, at grid points a symbol over ReferenceSpan
    /// symbols, its peak in the middle (1 for a raised cosine).</summary>
    private static double[] Impulse(int filter, double parameter, int grid)
    {
        int n = ReferenceSpan * grid;
        Complex[] h = new Complex[n];
        for (int i = 0; i < n; i++)
        {
            h[i] = Response(filter, (i < n / 2 ? i : i - n) / (double)ReferenceSpan, parameter, 0);
        }
        Fourier.Inverse(h, FourierOptions.Matlab);
        double[] r = new double[n];
        for (int i = 0; i < n; i++)
        {
            r[(i + n / 2) % n] = h[i].Real * grid;
        }
        return r;
    }

    private static Complex[] LowPass(Complex[] x, double bandwidth, double samplingInterval)
    {
        double fs = 1.0 / samplingInterval;
        return DspMath.FilterCentred(x, DspMath.LowPass(bandwidth / 2, bandwidth * 0.1, fs));
    }

    public void Dump()
    {
        string path = Path.Combine(Path.GetTempPath(), "GPDemodDump.txt");
        using (StreamWriter w = new StreamWriter(path))
        {
            foreach (System.Reflection.FieldInfo field in typeof(DspLibrary.GPDemodSetup).GetFields())
            {
                w.WriteLine(field.Name + "=" + field.GetValue(m_setup));
            }
            foreach (Complex v in m_lastIq)
            {
                w.WriteLine(v.Real.ToString("R") + "," + v.Imaginary.ToString("R"));
            }
        }
    }
}
