using System;
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Stinger.Tests.Demod
{
    /// <summary>
    /// The digital demod jobs through the demodulator the GPDemod measurement drives (006's
    /// GPDemodulation, set up as GPDigitalDemodMeasurement.SetupDSPL does). The measurement plug-in
    /// itself waits for the core's result cells, so the jobs are run on the demodulator directly.
    /// </summary>
    public class GPDemodulationTests
    {
        const double SymbolRate = 100e3;
        const int SamplesPerSymbol = 4;
        const double SampleRate = SymbolRate * SamplesPerSymbol;

        /// <summary>QPSK labels 0,1,3,2 counterclockwise from 45 degrees.</summary>
        static double[] Qpsk(int symbol)
        {
            int position = new[] { 0, 1, 3, 2 }[symbol];
            double a = Math.PI / 4 + position * Math.PI / 2;
            return new[] { Math.Cos(a), Math.Sin(a) };
        }

        /// <summary>16QAM: Gray-coded levels -3,-1,1,3 per axis (I the high bits), RMS 1.</summary>
        static double[] Qam16(int symbol)
        {
            int[] level = { -3, -1, 3, 1 };  // Gray code 00, 01, 10, 11
            return new[] { level[symbol >> 2] / Math.Sqrt(10), level[symbol & 3] / Math.Sqrt(10) };
        }

        static short[] Symbols(int count, int alphabet, int seed)
        {
            Random r = new Random(seed);
            short[] s = new short[count];
            for (int i = 0; i < count; i++)
            {
                s[i] = (short)r.Next(alphabet);
            }
            return s;
        }

        /// <summary>Rectangular symbols at 4 samples each, with gain, carrier phase and frequency offset and noise.</summary>
        static IQArray Modulate(short[] symbols, Func<int, double[]> map, double amplitude, double phaseDeg, double offsetHz, double noiseRms, int seed)
        {
            Random r = new Random(seed);
            IQ[] iq = new IQ[symbols.Length * SamplesPerSymbol];
            for (int n = 0; n < iq.Length; n++)
            {
                double[] p = map(symbols[n / SamplesPerSymbol]);
                double a = phaseDeg * Math.PI / 180 + 2 * Math.PI * offsetHz * n / SampleRate;
                double i = amplitude * (p[0] * Math.Cos(a) - p[1] * Math.Sin(a));
                double q = amplitude * (p[0] * Math.Sin(a) + p[1] * Math.Cos(a));
                i += noiseRms * Math.Sqrt(-Math.Log(1 - r.NextDouble())) * Math.Cos(2 * Math.PI * r.NextDouble());
                q += noiseRms * Math.Sqrt(-Math.Log(1 - r.NextDouble())) * Math.Sin(2 * Math.PI * r.NextDouble());
                iq[n] = new IQ { I = (float)i, Q = (float)q };
            }
            return new IQArray(iq);
        }

        static GPDemodulation Demodulator(GPModulationType modulation, short[] syncWord)
        {
            GPDemodulation demod = new GPDemodulation();
            demod.SetSamplingInterval(1.0 / SampleRate);
            demod.SetSymbolRate(SymbolRate);
            demod.SetModulationType(modulation);
            demod.SetSyncWord(syncWord == null ? null : new ShortArray(syncWord));
            demod.SetDifferentialCoding(false);
            demod.SetSamplesPerSymbol(1);
            demod.SetFrequencyError(GPFrequencyErrorType.Estimated, 0, SampleRate);
            demod.SetBurstDetectionThreshold(-20);
            demod.SetBurstDetectionMode(GPBurstMode.IGNORE);
            demod.SetIQSwap(false);
            demod.SetEVMReferenceType(GPEVMNormalization.RMSSymbolMagnitude);
            demod.SetMeasurementFilter(GPFilterType.NONE, 0.35f);
            demod.SetReferenceFilter(GPFilterType.NONE, 0.35f);
            return demod;
        }

        static GPDemodScalarResults Analyze(GPDemodulation demod, IQArray iq, int symbols)
        {
            demod.SetNofAnalysisSymbols(symbols - 1);
            demod.SetAnalysisWindow(0, iq.Count);
            Assert.Equal(GPDDErrorCode.NO_ERROR, demod.Analyze(iq));
            GPDemodScalarResults results = new GPDemodScalarResults();
            demod.GetScalarResults(results);
            return results;
        }

        [Fact]
        public void ConstellationPointsLieAtTheIdealQpskPositions()
        {
            short[] symbols = Symbols(300, 4, 1);
            using (GPDemodulation demod = Demodulator(GPModulationType.QPSK, null))
            {
                GPDemodScalarResults results = Analyze(demod, Modulate(symbols, Qpsk, 0.3, 30, 1000, 0, 2), symbols.Length);
                IQArray points = new IQArray();
                demod.GetIQAtResultPoints(points);

                Assert.True(points.Count >= 290);
                Assert.Equal(0.3, results.SymbolAmplitude, 3);
                for (int k = 0; k < points.Count; k++)
                {
                    // the constellation plot divides by the symbol amplitude
                    Assert.Equal(Math.Sqrt(0.5), Math.Abs(points[k].I / results.SymbolAmplitude), 3);
                    Assert.Equal(Math.Sqrt(0.5), Math.Abs(points[k].Q / results.SymbolAmplitude), 3);
                }
            }
        }

        [Fact]
        public void ErrorVsTimeShowsTheDistortedSymbolInEvmMagnitudeAndPhase()
        {
            short[] symbols = Symbols(300, 16, 3);
            symbols[100] = 0;   // a corner point, made 10 % larger and turned by 5 degrees
            IQArray iq = Modulate(symbols, Qam16, 1.0, 0, 0, 0, 4);
            for (int n = 100 * SamplesPerSymbol; n < 101 * SamplesPerSymbol; n++)
            {
                double a = 5 * Math.PI / 180;
                IQ v = iq[n];
                iq[n] = new IQ { I = (float)(1.1 * (v.I * Math.Cos(a) - v.Q * Math.Sin(a))), Q = (float)(1.1 * (v.I * Math.Sin(a) + v.Q * Math.Cos(a))) };
            }
            using (GPDemodulation demod = Demodulator(GPModulationType.QAM16, null))
            {
                GPDemodScalarResults results = Analyze(demod, iq, symbols.Length);
                FloatArray evm = new FloatArray(), mag = new FloatArray(), phase = new FloatArray();
                demod.GetEVMAtSamples(evm);
                demod.GetMagErrorAtSamples(mag);
                demod.GetPhaseErrorAtSamples(phase);

                int k = 100 - (int)Math.Round(demod.GetTimeOffsetSeconds() * SymbolRate);
                Assert.Equal(k, results.PeakEVMIndex);
                Assert.Equal(k, results.PeakMagIndex);
                Assert.Equal(k, results.PeakPhaseIndex);
                // corner magnitude is sqrt(18/10); 10 % of it, in percent of RMS 1
                Assert.InRange(mag[k], 0.95 * 10 * Math.Sqrt(1.8), 1.05 * 10 * Math.Sqrt(1.8));
                Assert.InRange(phase[k], 4.8, 5.2);
                Assert.Equal(results.PeakEVM, evm[k], 3);
                Assert.True(evm[k + 1] < 0.5 && Math.Abs(mag[k - 1]) < 0.5 && Math.Abs(phase[k + 2]) < 0.1);
            }
        }

        [Fact]
        public void SignalQualityFindsTheFrequencyErrorAndEvmRisesWithNoise()
        {
            short[] symbols = Symbols(400, 16, 5);
            using (GPDemodulation demod = Demodulator(GPModulationType.QAM16, null))
            {
                GPDemodScalarResults clean = Analyze(demod, Modulate(symbols, Qam16, 0.5, 10, 2500, 0, 6), symbols.Length);
                Assert.Equal(2500, clean.FrequencyError, 0);
                Assert.True(clean.RmsEVM < 0.1, "clean EVM " + clean.RmsEVM);
                Assert.Equal(1.0, clean.Rho, 4);

                // noise 30 dB below the signal: about 3 % EVM
                GPDemodScalarResults noisy = Analyze(demod, Modulate(symbols, Qam16, 0.5, 10, 2500, 0.5 * 0.0316, 6), symbols.Length);
                Assert.InRange(noisy.RmsEVM, 2.0, 4.5);
                Assert.True(noisy.Rho < clean.Rho);
                Assert.InRange(noisy.FrequencyError, 2480, 2520);
            }
        }

        [Fact]
        public void SymbolTableHoldsTheSentSymbolsAndFindsTheSyncWord()
        {
            short[] symbols = Symbols(200, 4, 7);
            short[] sync = { 0, 0, 1, 1, 3, 3, 2, 2, 0, 1, 3, 2 };
            Array.Copy(sync, 0, symbols, 60, sync.Length);
            using (GPDemodulation demod = Demodulator(GPModulationType.QPSK, sync))
            {
                // a carrier phase of 100 degrees: only the sync word tells which quadrant is which
                GPDemodScalarResults results = Analyze(demod, Modulate(symbols, Qpsk, 1.0, 100, -700, 0, 8), symbols.Length);
                ShortArray decoded = new ShortArray();
                demod.GetDecodedSymbols(decoded);

                int first = (int)Math.Round(demod.GetTimeOffsetSeconds() * SymbolRate);
                Assert.Equal(60 - first, results.SyncPosition);
                Assert.Equal(sync.Length, results.SyncLength);
                Assert.True(decoded.Count >= 190);
                for (int k = 0; k < decoded.Count; k++)
                {
                    Assert.Equal(symbols[first + k], decoded[k]);
                }
            }
        }
    }
}
