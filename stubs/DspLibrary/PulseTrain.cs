// Stand-in for the maker's native DSP library (DspLibrary / DSPL): pulse train analysis. IQ arrives
// in fragments; each is optionally Gaussian filtered, pulses are found where the power rises above a
// threshold (dB below the peak seen so far) and falls below it again, gaps shorter than the
// minimum OFF time are bridged, and each complete pulse is measured in plain textbook form: top
// (100 %) level from the middle of the pulse, 50 % crossings, low/high level crossings for rise and
// fall, peak and average ON power, droop and ripple over the top, carrier frequency and phase from
// the instantaneous phase. When the analysis finishes, repetition, duty factor, average transmitted
// power and pulse-to-pulse frequency and phase differences are worked out across the train.
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.InteropServices;

public unsafe partial class DspLibrary
{
    /// <summary>State of one result of a pulse; Valid is 2.</summary>
    public enum SinglePulseResultStateTag
    {
        Incomplete = 0,
        Invalid = 1,
        Valid = 2
    }

    /// <summary>
    /// One pulse's measurements. Positions (x...) are in samples relative to Index (the rise
    /// sample in its fragment); levels are in the intensity unit of the 50 % level (volts or watts);
    /// powers in watts, times in seconds, frequencies in Hz, phases in radians.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 512)]
    public struct SinglePulse
    {
        [FieldOffset(0)] public int Timing;
        [FieldOffset(4)] public int RiseIndex;
        [FieldOffset(8)] public int FallIndex;
        [FieldOffset(12)] public int Repetition;
        [FieldOffset(16)] public int Frequency;
        [FieldOffset(20)] public int Phase;
        [FieldOffset(24)] public int Top;
        /// <summary>Average-reference state: Valid when the train average 100 % level is known.</summary>
        [FieldOffset(28)] public int AverageRefState;
        [FieldOffset(32)] public float AverageRef;
        [FieldOffset(36)] public float XRise50;
        [FieldOffset(40)] public float XFall50;
        [FieldOffset(44)] public float XRiseLow;
        [FieldOffset(48)] public float XRiseHigh;
        [FieldOffset(52)] public float XFallHigh;
        [FieldOffset(56)] public float XFallLow;
        [FieldOffset(60)] public float XPeak;
        [FieldOffset(64)] public float XPhase;
        [FieldOffset(68)] public float PeakPower;
        [FieldOffset(72)] public float OnPower;
        [FieldOffset(76)] public float AvgTxPower;
        [FieldOffset(80)] public float Width;
        [FieldOffset(84)] public float RiseTime;
        [FieldOffset(88)] public float FallTime;
        [FieldOffset(92)] public float RepInterval;
        [FieldOffset(96)] public float Droop;
        [FieldOffset(100)] public float RippleW;
        [FieldOffset(104)] public float RippleV;
        [FieldOffset(108)] public float CarrierFreq;
        [FieldOffset(112)] public float CarrierPhase;
        [FieldOffset(116)] public float PpPhase;
        [FieldOffset(120)] public float PpFreq;
        [FieldOffset(124)] public float RmsFreqErr;
        [FieldOffset(128)] public float PkFreqErr;
        [FieldOffset(132)] public float RmsPhaseErr;
        [FieldOffset(136)] public float PkPhaseErr;
        [FieldOffset(140)] public float FreqDev;
        [FieldOffset(144)] public float PhaseDev;
        [FieldOffset(148)] public float XFreqPhaseStart;
        [FieldOffset(152)] public float XFreqPhaseEnd;
        [FieldOffset(156)] public float PosFreqErr;
        [FieldOffset(160)] public float NegFreqErr;
        [FieldOffset(164)] public float XPosFreqErr;
        [FieldOffset(168)] public float XNegFreqErr;
        [FieldOffset(172)] public float PosPhaseErr;
        [FieldOffset(176)] public float NegPhaseErr;
        [FieldOffset(180)] public float XPosPhaseErr;
        [FieldOffset(184)] public float XNegPhaseErr;
        [FieldOffset(188)] public float PosFreqDev;
        [FieldOffset(192)] public float NegFreqDev;
        [FieldOffset(196)] public float PosPhaseDev;
        [FieldOffset(200)] public float NegPhaseDev;
        [FieldOffset(204)] public float RippleU;
        [FieldOffset(208)] public float RippleL;
        [FieldOffset(212)] public float XRippleU;
        [FieldOffset(216)] public float XRippleL;
        [FieldOffset(220)] public float TopLevel;
        [FieldOffset(224)] public int Duty;
        [FieldOffset(232)] public long AbsoluteIndex;
        [FieldOffset(240)] public VecReal32* FreqDeviationVector;
        [FieldOffset(248)] public VecReal32* PhaseDeviationVector;
        [FieldOffset(256)] public VecReal32* FreqErrorVector;
        [FieldOffset(264)] public VecReal32* PhaseErrorVector;
        [FieldOffset(272)] public float DutyRatio;
        /// <summary>Energy of the pulse (J), from the low level on the rise to the low level on the fall.</summary>
        [FieldOffset(276)] public float Energy;
        /// <summary>The sample (in its fragment) the pulse's positions are measured from.</summary>
        [FieldOffset(392)] public int Index;
        /// <summary>Non-zero when the pulse's own 100 % levels below are known.</summary>
        [FieldOffset(400)] public byte IndividualRefValid;
        [FieldOffset(448)] public float RiseRef;
        [FieldOffset(456)] public float FallRef;
    }

    /// <summary>
    /// A magnitude spectrum: its bins as a VecReal32 (first, so a pointer to one is a pointer to the
    /// other) and the length of the transform that gave them.
    /// </summary>
    public struct SpectrumData
    {
        public VecReal32 Bins;
        public int TransformLength;

        public static SpectrumData* New()
        {
            return (SpectrumData*)malloc((uint)sizeof(SpectrumData));
        }

        public static void Delete(SpectrumData* p)
        {
            if (p != null)
            {
                VecReal32_Free(&p->Bins);
                free(p);
            }
        }

        /// <summary>
        /// Magnitude spectrum of a sequence with its mean removed, zero padded to a power of two
        /// (at least 2); bins 0..N/2 are kept.
        /// </summary>
        public static void Compute(SpectrumData* p, double[] x, int count)
        {
            int n = 2;
            while (n < count)
            {
                n *= 2;
            }
            double mean = 0;
            for (int i = 0; i < count; i++)
            {
                mean += x[i];
            }
            mean = count > 0 ? mean / count : 0;
            Complex[] c = new Complex[n];
            for (int i = 0; i < count; i++)
            {
                c[i] = new Complex(x[i] - mean, 0);
            }
            MathNet.Numerics.IntegralTransforms.Fourier.Forward(c, MathNet.Numerics.IntegralTransforms.FourierOptions.NoScaling);
            int bins = n / 2 + 1;
            VecReal32_Zero(&p->Bins, bins);
            for (int k = 0; k < bins; k++)
            {
                p->Bins.m_data[k] = (float)(count > 0 ? c[k].Magnitude / count : 0);
            }
            p->TransformLength = n;
        }
    }

    /// <summary>How the search continues after a fragment.</summary>
    public enum PulseNextStatus
    {
        NoMoreData = 0,
        MaxPulses = 1,
        Continue = 2
    }

    public struct PulseTrain
    {
        private int m_handle;

        /// <summary>Samples kept free at each side of an analysis window (filter settling).</summary>
        public const int MinOffset = 12;

        /// <summary>Largest fragment the engine takes in one call.</summary>
        public const int MaxSamples = 1 << 20;

        public static PulseTrain* Create()
        {
            PulseTrain* p = (PulseTrain*)malloc((uint)sizeof(PulseTrain));
            p->m_handle = Handles.Add(new PulseTrainEngine());
            return p;
        }

        public static void Destroy(PulseTrain* p)
        {
            if (p != null)
            {
                Handles.Get<PulseTrainEngine>(p->m_handle).Clear();
                Handles.Remove(p->m_handle);
                free(p);
            }
        }

        internal static PulseTrainEngine E(PulseTrain* p)
        {
            return Handles.Get<PulseTrainEngine>(p->m_handle);
        }

        /// <summary>The IQ bandwidth a Gaussian measurement filter of bw needs (its -40 dB width).</summary>
        public static double RecommendedBW(int filterType, double bw)
        {
            return filterType == 0 ? bw : bw * Math.Sqrt(40.0 / 3.0);
        }

        /// <summary>The widest Gaussian filter an acquisition bandwidth carries.</summary>
        public static double RecommendedFilterBW(int filterType, double acqBW)
        {
            return filterType == 0 ? acqBW : acqBW / Math.Sqrt(40.0 / 3.0);
        }

        public static void SetSamplingRate(PulseTrain* p, double fs) { E(p).Fs = fs; }
        public static void SetThreshold(PulseTrain* p, double dBc) { E(p).ThresholddBc = dBc; }
        public static void SetMaxDipTime(PulseTrain* p, double s) { E(p).MaxDip = s; }
        public static void SetFilter(PulseTrain* p, int type, double bw) { E(p).FilterType = type; E(p).FilterBW = bw; }
        public static void SetManualFrequencyError(PulseTrain* p, bool manual, double hz) { E(p).ManualFreq = manual; E(p).ManualFreqErr = hz; }
        public static void SetCarrierType(PulseTrain* p, int type) { E(p).Carrier = type; }
        public static void SetVoltageLevels(PulseTrain* p, bool voltage) { E(p).Voltage = voltage; }
        public static void SetLevelRatios(PulseTrain* p, double high, double low) { E(p).High = high; E(p).Low = low; }
        public static void SetPhasePoint(PulseTrain* p, double s) { E(p).PhasePoint = s; }
        public static void SetReferenceMode(PulseTrain* p, int mode) { E(p).AverageRef = mode != 0; }
        public static void SetRipplePortion(PulseTrain* p, double f) { E(p).Ripple = f; }
        public static void SetMaxPulses(PulseTrain* p, int n) { E(p).MaxPulses = n; }
        public static void SetChirpBW(PulseTrain* p, double bw) { E(p).ChirpBW = bw; }
        public static void SetPhaseFreqWindow(PulseTrain* p, double start, double stop) { E(p).WinStart = start; E(p).WinStop = stop; }
        public static void Abort(PulseTrain* p) { E(p).Aborted = true; }

        /// <summary>A new acquisition; the first of an analysis clears the train.</summary>
        public static void NewAcquisition(PulseTrain* p, bool first)
        {
            if (first)
            {
                E(p).Clear();
            }
            E(p).Aborted = false;
        }

        /// <summary>
        /// Analyses one fragment whose first sample is absolute sample start of the analysis; pulses
        /// are looked for inside [winStart, winStart + winLength) of the fragment. Gives the number
        /// of new pulses.
        /// </summary>
        public static int Analyze(PulseTrain* p, VecCplx32* iq, long start, int winStart, int winLength)
        {
            return E(p).Analyze(DspMath.ReadCplx32(iq), start, winStart, winLength);
        }

        public static PulseNextStatus Next(PulseTrain* p, long dataEnd, out long index, out int length, out int winStart, out int winLength)
        {
            return E(p).Next(dataEnd, out index, out length, out winStart, out winLength);
        }

        public static void Finish(PulseTrain* p, long timeReference)
        {
            E(p).Finish(timeReference);
        }

        public static int Count(PulseTrain* p) { return E(p).Pulses.Count; }
        public static int NewInFragment(PulseTrain* p) { return E(p).NewPulses; }
        public static SinglePulse* Pulse(PulseTrain* p, int i) { return (SinglePulse*)E(p).Pulses[i]; }
        /// <summary>Intensity (power, W) of every sample of the last fragment.</summary>
        public static float[] Intensity(PulseTrain* p) { return E(p).IntensityW; }
        public static double ThresholdW(PulseTrain* p) { return E(p).ThresholdW; }
        public static double TrainFrequencyError(PulseTrain* p) { return E(p).TrainFreq; }
    }

    internal class PulseTrainEngine
    {
        public double Fs = 1;
        public double ThresholddBc = -10;
        public double MaxDip;
        public int FilterType;
        public double FilterBW;
        public bool ManualFreq;
        public double ManualFreqErr;
        public int Carrier;
        public bool Voltage;
        public double High = 0.9;
        public double Low = 0.1;
        public double PhasePoint;
        public bool AverageRef;
        public double Ripple = 0.5;
        public int MaxPulses = int.MaxValue;
        public double ChirpBW;
        public double WinStart;
        public double WinStop;
        public bool Aborted;

        public readonly List<IntPtr> Pulses = new List<IntPtr>();
        public int NewPulses;
        public float[] IntensityW = new float[0];
        public double PeakW;
        public double ThresholdW;
        public double TrainFreq;
        private long m_lastEndAbs = -1;
        private long m_fragStart;
        private int m_fragLength;
        private int m_winStart;
        private int m_winLength;

        public void Clear()
        {
            foreach (IntPtr ip in Pulses)
            {
                SinglePulse* sp = (SinglePulse*)ip;
                DspLibrary.VecReal32_Delete(sp->FreqDeviationVector);
                DspLibrary.VecReal32_Delete(sp->PhaseDeviationVector);
                DspLibrary.VecReal32_Delete(sp->FreqErrorVector);
                DspLibrary.VecReal32_Delete(sp->PhaseErrorVector);
                DspLibrary.free(sp);
            }
            Pulses.Clear();
            NewPulses = 0;
            PeakW = 0;
            TrainFreq = 0;
            m_lastEndAbs = -1;
        }

        private Complex[] Filter(Complex[] x)
        {
            if (FilterType == 0 || FilterBW <= 0 || FilterBW >= Fs)
            {
                return x;
            }
            return DspMath.FilterCentred(x, DspMath.GaussianFilter(FilterBW, Fs));
        }

        public int Analyze(Complex[] raw, long start, int winStart, int winLength)
        {
            if (Aborted)
            {
                throw new DspLibrary.Error(1, "Pulse analysis aborted");
            }
            if (raw.Length < 2 || winLength < 2 || winStart < 0 || winStart + winLength > raw.Length)
            {
                throw new DspLibrary.Error(DspLibrary.ErrorInputDataTooShort, "Pulse analysis window outside the data");
            }
            m_fragStart = start;
            m_fragLength = raw.Length;
            m_winStart = winStart;
            m_winLength = winLength;
            NewPulses = 0;
            Complex[] x = Filter(raw);
            int n = x.Length;
            double[] pw = new double[n];
            IntensityW = new float[n];
            for (int i = 0; i < n; i++)
            {
                pw[i] = DspMath.PowerW(x[i].Real, x[i].Imaginary);
                IntensityW[i] = (float)pw[i];
            }
            int w0 = winStart;
            int w1 = winStart + winLength;
            for (int i = w0; i < w1; i++)
            {
                PeakW = Math.Max(PeakW, pw[i]);
            }
            ThresholdW = PeakW * Math.Pow(10.0, ThresholddBc / 10.0);
            int maxDip = (int)Math.Floor(MaxDip * Fs);

            // runs above the threshold, bridging short dips
            int iS = w0;
            // a pulse already on at the window start has no rise: skip it
            while (iS < w1 && pw[iS] >= ThresholdW)
            {
                iS++;
            }
            while (iS < w1 && Pulses.Count < MaxPulses)
            {
                while (iS < w1 && pw[iS] < ThresholdW)
                {
                    iS++;
                }
                if (iS >= w1)
                {
                    break;
                }
                int on = iS;
                int off = -1;
                int j = on;
                while (j < w1)
                {
                    if (pw[j] < ThresholdW)
                    {
                        int k = j;
                        while (k < w1 && pw[k] < ThresholdW)
                        {
                            k++;
                        }
                        if (k >= w1 || k - j > maxDip)
                        {
                            off = j;
                            break;
                        }
                        j = k;
                    }
                    else
                    {
                        j++;
                    }
                }
                if (off < 0)
                {
                    break; // pulse not complete in this window
                }
                iS = off;
                if (start + on <= m_lastEndAbs)
                {
                    continue; // found in an earlier fragment
                }
                SinglePulse* sp = (SinglePulse*)DspLibrary.malloc((uint)sizeof(SinglePulse));
                Measure(sp, x, pw, on, off, w0, w1);
                sp->AbsoluteIndex = start + sp->Index;
                Pulses.Add((IntPtr)sp);
                NewPulses++;
                m_lastEndAbs = start + off;
            }
            return NewPulses;
        }

        private double Level(double pw)
        {
            return Voltage ? Math.Sqrt(pw) : pw;
        }

        /// <summary>Fractional position where lev crosses the level between samples a and b.</summary>
        private static double Cross(double[] lev, int a, int b, double level)
        {
            double d = lev[b] - lev[a];
            return d == 0 ? a : a + (level - lev[a]) / d;
        }

        private double FindRise(double[] lev, int from, int to, double level)
        {
            for (int i = from; i < to; i++)
            {
                if (lev[i + 1] >= level && lev[i] < level)
                {
                    return Cross(lev, i, i + 1, level);
                }
            }
            return double.NaN;
        }

        private double FindFall(double[] lev, int from, int to, double level)
        {
            for (int i = to; i > from; i--)
            {
                if (lev[i - 1] >= level && lev[i] < level)
                {
                    return Cross(lev, i - 1, i, level);
                }
            }
            return double.NaN;
        }

        private void Measure(SinglePulse* sp, Complex[] x, double[] pw, int on, int off, int w0, int w1)
        {
            int n = x.Length;
            double[] lev = new double[n];
            for (int i = 0; i < n; i++)
            {
                lev[i] = Level(pw[i]);
            }
            // 100 % level: mean over the middle half of the threshold crossings
            int len = Math.Max(1, off - on);
            int t0 = on + len / 4;
            int t1 = Math.Max(t0 + 1, off - len / 4);
            double top = 0;
            for (int i = t0; i < t1; i++)
            {
                top += lev[i];
            }
            top /= (t1 - t0);
            int a = Math.Max(w0, on - len);
            int b = Math.Min(w1 - 1, off + len);
            double r50 = FindRise(lev, a, t0, 0.5 * top);
            double f50 = FindFall(lev, t1, b, 0.5 * top);
            double rl = FindRise(lev, a, t0, Low * top);
            double rh = FindRise(lev, a, t0, High * top);
            double fh = FindFall(lev, t1, b, High * top);
            double fl = FindFall(lev, t1, b, Low * top);
            int index = double.IsNaN(r50) ? on : (int)Math.Floor(r50);
            sp->Index = index;
            sp->TopLevel = (float)top;
            sp->IndividualRefValid = 1;
            sp->RiseRef = (float)top;
            sp->FallRef = (float)top;
            sp->XRise50 = (float)(r50 - index);
            sp->XFall50 = (float)(f50 - index);
            sp->XRiseLow = (float)(rl - index);
            sp->XRiseHigh = (float)(rh - index);
            sp->XFallHigh = (float)(fh - index);
            sp->XFallLow = (float)(fl - index);
            sp->RiseIndex = (int)Math.Floor(double.IsNaN(rl) ? on : rl);
            sp->FallIndex = (int)Math.Ceiling(double.IsNaN(fl) ? off : fl);
            bool timing = !double.IsNaN(r50) && !double.IsNaN(f50) && !double.IsNaN(rl) && !double.IsNaN(rh) && !double.IsNaN(fh) && !double.IsNaN(fl);
            sp->Timing = (int)(timing ? DspLibrary.SinglePulseResultStateTag.Valid : DspLibrary.SinglePulseResultStateTag.Invalid);
            double dt = 1.0 / Fs;
            sp->Width = (float)((f50 - r50) * dt);
            sp->RiseTime = (float)((rh - rl) * dt);
            sp->FallTime = (float)((fl - fh) * dt);

            // peak and average ON power between the 50 % points
            int p0 = double.IsNaN(r50) ? on : (int)Math.Ceiling(r50);
            int p1 = double.IsNaN(f50) ? off : (int)Math.Floor(f50);
            p1 = Math.Max(p0 + 1, p1);
            double peak = 0;
            int xPeak = p0;
            double sum = 0;
            for (int i = p0; i < p1; i++)
            {
                sum += pw[i];
                if (pw[i] > peak)
                {
                    peak = pw[i];
                    xPeak = i;
                }
            }
            sp->PeakPower = (float)peak;
            sp->XPeak = xPeak - index;
            sp->OnPower = (float)(sum / (p1 - p0));
            double energy = 0;
            for (int i = sp->RiseIndex; i <= sp->FallIndex && i < n; i++)
            {
                energy += pw[i];
            }
            sp->Energy = (float)(energy * dt);

            // top: from the high level on the rise to the high level on the fall
            int q0 = double.IsNaN(rh) ? t0 : (int)Math.Ceiling(rh);
            int q1 = double.IsNaN(fh) ? t1 : (int)Math.Floor(fh);
            q1 = Math.Max(q0 + 2, q1);
            sp->Top = (int)(timing ? DspLibrary.SinglePulseResultStateTag.Valid : DspLibrary.SinglePulseResultStateTag.Invalid);
            // droop: least-squares line over the top, drop from start to end relative to the top
            double sx = 0, sy = 0, sxx = 0, sxy = 0;
            int m = q1 - q0;
            for (int i = q0; i < q1; i++)
            {
                sx += i; sy += lev[i]; sxx += (double)i * i; sxy += i * lev[i];
            }
            double slope = (m * sxy - sx * sy) / Math.Max(1e-30, m * sxx - sx * sx);
            sp->Droop = (float)(top > 0 ? -slope * (m - 1) / top * 100.0 : 0);
            // ripple over the middle portion of the top
            int rPortion = Math.Max(1, (int)(m * Ripple));
            int r0 = q0 + (m - rPortion) / 2;
            int r1 = r0 + rPortion;
            double up = double.MinValue, lo = double.MaxValue;
            int xu = r0, xl = r0;
            for (int i = r0; i < r1 && i < n; i++)
            {
                if (lev[i] > up) { up = lev[i]; xu = i; }
                if (lev[i] < lo) { lo = lev[i]; xl = i; }
            }
            sp->RippleU = (float)up;
            sp->RippleL = (float)lo;
            sp->XRippleU = xu - index;
            sp->XRippleL = xl - index;
            double upV = Voltage ? up : Math.Sqrt(up), loV = Voltage ? lo : Math.Sqrt(lo);
            double topV = Voltage ? top : Math.Sqrt(top);
            double upW = upV * upV, loW = loV * loV, topW = topV * topV;
            sp->RippleV = (float)(topV > 0 ? (upV - loV) / topV * 100.0 : 0);
            sp->RippleW = (float)(topW > 0 ? (upW - loW) / topW * 100.0 : 0);

            // frequency and phase over the measurement window (default: the top)
            int v0 = q0, v1 = q1;
            if (WinStop > WinStart && !double.IsNaN(r50))
            {
                v0 = Math.Max(0, (int)Math.Round(r50 + WinStart * Fs));
                v1 = Math.Min(n, (int)Math.Round(r50 + WinStop * Fs));
            }
            if (v1 - v0 < 3)
            {
                sp->Frequency = sp->Phase = (int)DspLibrary.SinglePulseResultStateTag.Invalid;
                return;
            }
            sp->XFreqPhaseStart = v0 - index;
            sp->XFreqPhaseEnd = v1 - index;
            int cnt = v1 - v0;
            double[] ph = new double[cnt];
            double prev = 0;
            for (int i = 0; i < cnt; i++)
            {
                double a2 = x[v0 + i].Phase;
                if (i > 0)
                {
                    double d = a2 - prev;
                    while (d > Math.PI) { a2 -= 2 * Math.PI; d -= 2 * Math.PI; }
                    while (d < -Math.PI) { a2 += 2 * Math.PI; d += 2 * Math.PI; }
                }
                ph[i] = a2;
                prev = a2;
            }
            // least-squares line through the phase: its slope is the carrier frequency
            sx = sy = sxx = sxy = 0;
            for (int i = 0; i < cnt; i++)
            {
                sx += i; sy += ph[i]; sxx += (double)i * i; sxy += i * ph[i];
            }
            double ps = (cnt * sxy - sx * sy) / (cnt * sxx - sx * sx);
            double pi0 = (sy - ps * sx) / cnt;
            double freq = ps * Fs / (2 * Math.PI);
            sp->CarrierFreq = (float)freq;
            // carrier phase at the phase measurement point, from the fitted line
            double xPh = double.IsNaN(r50) ? v0 : r50 + PhasePoint * Fs;
            sp->XPhase = (float)(xPh - index);
            sp->CarrierPhase = (float)(pi0 + ps * (xPh - v0));
            float[] fd = new float[cnt - 1];
            float[] fe = new float[cnt - 1];
            float[] pd = new float[cnt];
            float[] pe = new float[cnt];
            double fmax = double.MinValue, fmin = double.MaxValue, f2 = 0;
            double emax = double.MinValue, emin = double.MaxValue, e2 = 0;
            double dmax = double.MinValue, dmin = double.MaxValue;
            int xfmax = 0, xfmin = 0, xemax = 0, xemin = 0;
            for (int i = 0; i < cnt; i++)
            {
                double dev = ph[i] - ph[0];
                double err = ph[i] - (pi0 + ps * i);
                pd[i] = (float)dev;
                pe[i] = (float)err;
                dmax = Math.Max(dmax, dev); dmin = Math.Min(dmin, dev);
                e2 += err * err;
                if (err > emax) { emax = err; xemax = i; }
                if (err < emin) { emin = err; xemin = i; }
                if (i > 0)
                {
                    double f = (ph[i] - ph[i - 1]) * Fs / (2 * Math.PI);
                    fd[i - 1] = (float)f;
                    fe[i - 1] = (float)(f - freq);
                    f2 += (f - freq) * (f - freq);
                    if (f - freq > fmax) { fmax = f - freq; xfmax = i; }
                    if (f - freq < fmin) { fmin = f - freq; xfmin = i; }
                }
            }
            sp->Frequency = sp->Phase = (int)DspLibrary.SinglePulseResultStateTag.Valid;
            sp->RmsFreqErr = (float)Math.Sqrt(f2 / (cnt - 1));
            sp->PkFreqErr = (float)Math.Max(fmax, -fmin);
            sp->PosFreqErr = (float)fmax;
            sp->NegFreqErr = (float)fmin;
            sp->XPosFreqErr = v0 + xfmax - index;
            sp->XNegFreqErr = v0 + xfmin - index;
            sp->RmsPhaseErr = (float)Math.Sqrt(e2 / cnt);
            sp->PkPhaseErr = (float)Math.Max(emax, -emin);
            sp->PosPhaseErr = (float)emax;
            sp->NegPhaseErr = (float)emin;
            sp->XPosPhaseErr = v0 + xemax - index;
            sp->XNegPhaseErr = v0 + xemin - index;
            double fdMax = double.MinValue, fdMin = double.MaxValue;
            foreach (float f in fd)
            {
                fdMax = Math.Max(fdMax, f); fdMin = Math.Min(fdMin, f);
            }
            sp->PosFreqDev = (float)fdMax;
            sp->NegFreqDev = (float)fdMin;
            sp->FreqDev = (float)(fdMax - fdMin);
            sp->PosPhaseDev = (float)dmax;
            sp->NegPhaseDev = (float)dmin;
            sp->PhaseDev = (float)(dmax - dmin);
            sp->FreqDeviationVector = Vector(fd);
            sp->FreqErrorVector = Vector(fe);
            sp->PhaseDeviationVector = Vector(pd);
            sp->PhaseErrorVector = Vector(pe);
        }

        private static DspLibrary.VecReal32* Vector(float[] v)
        {
            DspLibrary.VecReal32* p = DspLibrary.VecReal32_New(v.Length);
            for (int i = 0; i < v.Length; i++)
            {
                *DspLibrary.VecReal32_Ptr(p, i) = v[i];
            }
            return p;
        }

        /// <summary>
        /// The next fragment starts just after the last pulse found (or half a window on when none
        /// was found) and runs to the end of the data or the largest fragment.
        /// </summary>
        public DspLibrary.PulseNextStatus Next(long dataEnd, out long index, out int length, out int winStart, out int winLength)
        {
            index = -1;
            length = winStart = winLength = 0;
            if (Pulses.Count >= MaxPulses)
            {
                return DspLibrary.PulseNextStatus.MaxPulses;
            }
            long windowEnd = m_fragStart + m_winStart + m_winLength;
            long next = m_lastEndAbs >= m_fragStart + m_winStart ? m_lastEndAbs + 1 : m_fragStart + m_winStart + m_winLength / 2;
            if (windowEnd + DspLibrary.PulseTrain.MinOffset >= dataEnd)
            {
                return DspLibrary.PulseNextStatus.NoMoreData;
            }
            index = next - DspLibrary.PulseTrain.MinOffset;
            length = (int)Math.Min(DspLibrary.PulseTrain.MaxSamples, dataEnd - index);
            winStart = DspLibrary.PulseTrain.MinOffset;
            winLength = length - 2 * DspLibrary.PulseTrain.MinOffset;
            if (winLength < 2)
            {
                index = -1;
                return DspLibrary.PulseNextStatus.NoMoreData;
            }
            return DspLibrary.PulseNextStatus.Continue;
        }

        /// <summary>Train measurements: repetition, duty, average Tx, pulse-to-pulse differences.</summary>
        public void Finish(long timeReference)
        {
            double dt = 1.0 / Fs;
            double avgTop = 0;
            int nTop = 0;
            double fSum = 0;
            int nF = 0;
            foreach (IntPtr ip in Pulses)
            {
                SinglePulse* sp = (SinglePulse*)ip;
                if (sp->Timing == (int)DspLibrary.SinglePulseResultStateTag.Valid)
                {
                    avgTop += sp->TopLevel;
                    nTop++;
                }
                if (sp->Frequency == (int)DspLibrary.SinglePulseResultStateTag.Valid)
                {
                    fSum += sp->CarrierFreq;
                    nF++;
                }
            }
            TrainFreq = ManualFreq ? ManualFreqErr : (nF > 0 ? fSum / nF : 0);
            SinglePulse* first = null;
            for (int i = 0; i < Pulses.Count; i++)
            {
                SinglePulse* sp = (SinglePulse*)Pulses[i];
                sp->AverageRefState = (int)(nTop > 0 ? DspLibrary.SinglePulseResultStateTag.Valid : DspLibrary.SinglePulseResultStateTag.Invalid);
                sp->AverageRef = (float)(nTop > 0 ? avgTop / nTop : 0);
                sp->Repetition = sp->Duty = (int)DspLibrary.SinglePulseResultStateTag.Invalid;
                if (i + 1 < Pulses.Count)
                {
                    SinglePulse* nx = (SinglePulse*)Pulses[i + 1];
                    double t = (nx->AbsoluteIndex + nx->XRise50) - (sp->AbsoluteIndex + sp->XRise50);
                    sp->RepInterval = (float)(t * dt);
                    sp->Repetition = (int)DspLibrary.SinglePulseResultStateTag.Valid;
                    sp->DutyRatio = (float)(sp->Width / sp->RepInterval);
                    sp->AvgTxPower = (float)(sp->Energy / sp->RepInterval);
                    sp->Duty = sp->Timing;
                }
                if (sp->Frequency == (int)DspLibrary.SinglePulseResultStateTag.Valid)
                {
                    if (first == null)
                    {
                        first = sp;
                    }
                    // pulse-to-pulse: frequency difference, and phase difference with the train
                    // frequency's advance between the two phase points removed
                    sp->PpFreq = sp->CarrierFreq - first->CarrierFreq;
                    double tp = ((sp->AbsoluteIndex + sp->XPhase) - (first->AbsoluteIndex + first->XPhase)) * dt;
                    double d = sp->CarrierPhase - first->CarrierPhase - 2 * Math.PI * TrainFreq * tp;
                    d = Math.IEEERemainder(d, 2 * Math.PI);
                    sp->PpPhase = (float)d;
                }
            }
        }
    }
}
