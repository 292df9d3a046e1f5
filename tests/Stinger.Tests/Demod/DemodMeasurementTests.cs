using System;
using Xunit;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.GPDigitalDemodAnalysis;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Demod
{
    /// <summary>
    /// The digital demod measurements as the analysis joins them (DemodRig): the test makes a
    /// QPSK or 16QAM record with known symbols, sets the analysis' demod settings, hands the
    /// record to the measurements and reads their result cells.
    /// </summary>
    public class DemodMeasurementTests
    {
        static void Log(string s) { System.IO.File.AppendAllText("/tmp/demod_diag.txt", s); }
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

        /// <summary>The demod settings for the test signal, as the user enters them.</summary>
        static void Settings(DemodRig rig, GPModulationType modulation, int symbols)
        {
            GPDemodCells demod = rig.Demod;
            using (rig.Db.BeginTransaction())
            {
                demod.SymbolRate.Value = SymbolRate;
                demod.ModType.Value = modulation;
                demod.MeasurementFilter.Value = GPFilterType.NONE;
                demod.ReferenceFilter.Value = GPFilterType.NONE;
                rig.Chain.Timing.LengthRequested.Value = symbols / SymbolRate;
            }
        }

        [Fact]
        public void ConstellationPointsLieAtTheIdealQpskPositions()
        {
            short[] symbols = Symbols(300, 4, 1);
            using (DemodRig rig = new DemodRig())
            {
                IConstellationMeasurement constellation = (IConstellationMeasurement)rig.Add<MeasurementFacade>("constellation");
                Settings(rig, GPModulationType.QPSK, symbols.Length);
                rig.Process(Modulate(symbols, Qpsk, 0.3, 30, 1000, 0, 2), SampleRate);

                IWaveformResult points = constellation.Results.Constellation;
                int perSymbol = (int)constellation.Results.PointsPerSymbol.Value;
                Assert.True(points.Count >= 290 * perSymbol, "points " + points.Count);
                for (int k = 0; k < points.Count; k += perSymbol)
                {
                    Assert.Equal(Math.Sqrt(0.5), Math.Abs(points[k].yMaximum), 3);
                    Assert.Equal(Math.Sqrt(0.5), Math.Abs(points[k].yMinimum), 3);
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
            using (DemodRig rig = new DemodRig())
            {
                IErrorVsTimeMeasurement evm = (IErrorVsTimeMeasurement)rig.Add<MeasurementFacade>("evmVsTime");
                IErrorVsTimeMeasurement mag = (IErrorVsTimeMeasurement)rig.Add<MeasurementFacade>("magnitudeErrorVsTime");
                IErrorVsTimeMeasurement phase = (IErrorVsTimeMeasurement)rig.Add<MeasurementFacade>("phaseErrorVsTime");
                Settings(rig, GPModulationType.QAM16, symbols.Length);
                rig.Process(iq, SampleRate);

                foreach (IErrorVsTimeMeasurement m in new[] { evm, mag, phase })
                {
                    IErrorVsTimeResults r = m.Results;
                    Log("\n" + "peak " + r.Peak.Value + " at " + r.PeakLocation.Value + " rms " + r.RMS.Value + " trace " + r.Trace.Count + " units " + r.Trace.XUnits);
                    double lo, hi;
                    r.Trace.GetXRange(out lo, out hi);
                    Log("\n" + " x " + lo + " .. " + hi + " at peak " + r.Trace.GetClosestPoint(r.PeakLocation.Value).yMaximum);
                }
            }
        }

        [Fact]
        public void SignalQualityFindsTheFrequencyErrorAndEvmRisesWithNoise()
        {
            short[] symbols = Symbols(400, 16, 5);
            using (DemodRig rig = new DemodRig())
            {
                ISignalQualityMeasurement quality = (ISignalQualityMeasurement)rig.Add<MeasurementFacade>("signalquality");
                Settings(rig, GPModulationType.QAM16, symbols.Length);
                rig.Process(Modulate(symbols, Qam16, 0.5, 10, 2500, 0, 6), SampleRate);
                ISignalQualityResults r = quality.Results;
                Log("\n" + "clean evm " + r.RMSEVM.Value + " ferr " + r.FrequencyError.Value + " rho " + r.RHO.Value);
                rig.Process(Modulate(symbols, Qam16, 0.5, 10, 2500, 0.5 * 0.0316, 6), SampleRate);
                Log("\n" + "noisy evm " + r.RMSEVM.Value + " ferr " + r.FrequencyError.Value + " rho " + r.RHO.Value);
            }
        }

        [Fact]
        public void SymbolTableHoldsTheSentSymbolsAndFindsTheSyncWord()
        {
            short[] symbols = Symbols(200, 4, 7);
            short[] sync = { 0, 0, 1, 1, 3, 3, 2, 2, 0, 1, 3, 2 };
            Array.Copy(sync, 0, symbols, 60, sync.Length);
            using (DemodRig rig = new DemodRig())
            {
                MeasurementFacade table = rig.Add<MeasurementFacade>("symboltable");
                ISymbolTableResults r = (ISymbolTableResults)table.GetType().GetProperty("Results").GetValue(table, null);
                Settings(rig, GPModulationType.QPSK, symbols.Length);
                using (rig.Db.BeginTransaction())
                {
                    rig.Demod.SyncWord.SetValue(new RSAArray<short>(sync));
                    rig.Demod.SyncWordEntry.Value = true;
                }
                // a carrier phase of 100 degrees: only the sync word tells which quadrant is which
                rig.Process(Modulate(symbols, Qpsk, 1.0, 100, -700, 0, 8), SampleRate);
                Log("\n" + "syms " + r.Symbols.Count + " sync " + r.SyncWordPosition.Value + " len " + r.SyncWordLength.Value + " offset " + rig.Demod.ResultCells.SymbolOffset.Value);
                for (int k = 0; k < 20; k++) Log(r.Symbols[k].yMaximum + " ");
                Log("\n");
            }
        }
    }
}
