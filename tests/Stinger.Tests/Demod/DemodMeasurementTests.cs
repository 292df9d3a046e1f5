/*
 * Runs the general-purpose digital demod measurements on synthetic QPSK and 16QAM records whose
 * symbols are known. A DemodRig gathers the added measurements and the shared demod cells.
 * Settings writes the symbol rate, modulation, filters, optional sync word and requested length
 * inside one transaction, and Process then runs all the added measurements on a record. Tests read
 * the result cells afterwards, and several call Process more than once on the same rig. The
 * records are built from seeded random symbols, so every run is repeatable. Gain, phase, frequency
 * offset, skew and cut position are added where a test needs them.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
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
        const double SymbolRate = 100e3;
        const int SamplesPerSymbol = 4;
        /// <summary>
        /// 100 ksym/s at 4 samples a symbol gives 400 kS/s for the rectangular records.
        /// </summary>
        const double SampleRate = SymbolRate * SamplesPerSymbol;

        /// <summary>QPSK labels 0,1,3,2 counterclockwise from 45 degrees.</summary>
        static double[] Qpsk(int symbol)
        {
            // Symbol 2 sits at position 3 (315°) and symbol 3 at position 2 (225°), so
            // neighbouring points differ by one bit.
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
            // The fixed seed makes the symbol sequence the same on every run.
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
                // The phase starts at phaseDeg and grows by 2π·offset/SampleRate per sample. Each
                // point is rotated by this angle and then scaled.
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
        static void Settings(DemodRig rig, GPModulationType modulation, int symbols, short[] syncWord)
        {
            GPDemodCells demod = rig.Demod;
            // All the writes are committed together in one transaction.
            using (rig.Db.BeginTransaction())
            {
                demod.SymbolRate.Value = SymbolRate;
                demod.ModType.Value = modulation;
                demod.MeasurementFilter.Value = GPFilterType.None;
                demod.ReferenceFilter.Value = GPFilterType.None;
                if (syncWord != null)
                {
                    demod.SyncWord.SetValue(new RSAArray<short>(syncWord));
                    demod.SyncWordEntry.Value = true;
                }
                // The requested length is in seconds, for example 300 symbols / 100e3 = 3 ms.
                rig.Chain.Timing.LengthRequested.Value = symbols / SymbolRate;
            }
        }

        [Fact]
        public void ErrorVsTimeShowsTheDistortedSymbolInEvmMagnitudeAndPhase()
        {
            short[] symbols = Symbols(300, 16, 3);
            // Symbol 0 is the corner (-3, -3)/√10, whose magnitude √1.8 ≈ 1.342 is the largest in
            // the constellation.
            symbols[100] = 0;   // a corner point, made 10 % larger and turned by 5 degrees
            IQArray iq = Modulate(symbols, Qam16, 1.0, 0, 0, 0, 4);
            // Only the four samples of symbol 100 are scaled by 1.1 and rotated by 5°.
            for (int n = 100 * SamplesPerSymbol; n < 101 * SamplesPerSymbol; n++)
            {
                double a = 5 * Math.PI / 180;
                IQ v = iq[n];
                iq[n] = new IQ { I = (float)(1.1 * (v.I * Math.Cos(a) - v.Q * Math.Sin(a))), Q = (float)(1.1 * (v.I * Math.Sin(a) + v.Q * Math.Cos(a))) };
            }
            using (DemodRig rig = new DemodRig())
            {
                IErrorVsTimeMeasurement evm = (IErrorVsTimeMeasurement)rig.Add("evmVsTime");
                IErrorVsTimeMeasurement mag = (IErrorVsTimeMeasurement)rig.Add("magnitudeErrorVsTime");
                IErrorVsTimeMeasurement phase = (IErrorVsTimeMeasurement)rig.Add("phaseErrorVsTime");
                // Settings is applied after the measurements are added and before Process runs.
                Settings(rig, GPModulationType.QAM16, symbols.Length, null);
                rig.Process(iq, SampleRate);

                // corner magnitude is sqrt(18/10); 10 % of it, in percent of RMS 1
                Assert.InRange(mag.Results.Peak.Value, 0.95 * 10 * Math.Sqrt(1.8), 1.05 * 10 * Math.Sqrt(1.8));
                Assert.InRange(phase.Results.Peak.Value, 4.8, 5.2);
                foreach (IErrorVsTimeMeasurement m in new[] { evm, mag, phase })
                {
                    // the time axis is in symbols from the start of the record
                    IErrorVsTimeResults r = m.Results;
                    // The peak must be reported at symbol 100 to one decimal place.
                    Assert.Equal(100.0, r.PeakLocation.Value, 1);
                    Assert.Equal(r.Peak.Value, Math.Abs(r.Trace.GetClosestPoint(100).yMaximum), 3);
                    // Symbol 50 is undistorted and noise-free, so every error trace must stay
                    // below 0.5 there.
                    Assert.True(Math.Abs(r.Trace.GetClosestPoint(50).yMaximum) < 0.5);
                }
            }
        }

        [Fact]
        public void SymbolTableHoldsTheSentSymbolsAndFindsTheSyncWord()
        {
            short[] symbols = Symbols(200, 4, 7);
            short[] sync = { 0, 0, 1, 1, 3, 3, 2, 2, 0, 1, 3, 2 };
            // The 12-symbol sync word is placed at symbols 60 to 71 of the record.
            Array.Copy(sync, 0, symbols, 60, sync.Length);
            using (DemodRig rig = new DemodRig())
            {
                MeasurementFacade table = rig.Add("symboltable");
                // The results are fetched through reflection on the facade's Results property and
                // cast to the symbol table results interface.
                ISymbolTableResults results = (ISymbolTableResults)table.GetType().GetProperty("Results").GetValue(table, null);
                Settings(rig, GPModulationType.QPSK, symbols.Length, sync);
                // a carrier phase of 100 degrees: only the sync word tells which quadrant is which
                rig.Process(Modulate(symbols, Qpsk, 1.0, 100, -700, 0, 8), SampleRate);

                // the first decision falls within the samples of this symbol
                int first = (int)Math.Floor(rig.Demod.ResultCells.SymbolOffset.Value * SymbolRate);
                // The reported sync position is counted from the first decided symbol, which is
                // why first is subtracted from 60.
                Assert.Equal(60 - first, results.SyncWordPosition.Value);
                Assert.Equal(sync.Length, results.SyncWordLength.Value);
                // At least 190 of the 200 symbols must be decided, allowing for the ones the
                // record's edges cost.
                Assert.True(results.Symbols.Count >= 190);
                for (int k = 0; k < results.Symbols.Count; k++)
                {
                    // Every decided label must equal the sent symbol, so the sync word has to have
                    // resolved the rotated quadrants.
                    Assert.Equal(symbols[first + k], results.Symbols[k].yMaximum);
                }
            }
        }

        [Fact]
        public void EvmStaysSmallWhereverTheRecordCutsTheSymbols()
        {
            // root raised-cosine QPSK (roll-off 0.35) at 3.125 samples a symbol, as the analysis
            // hands the 1 Msym/s carrier on; records cut at 25 start offsets put the first symbol
            // at every 1/25 of a symbol from the first sample, one of them just before it
            const double perSymbol = 3.125;
            short[] symbols = Symbols(300, 4, 11);
            IQ[] signal = new IQ[(int)(symbols.Length * perSymbol)];
            for (int n = 0; n < signal.Length; n++)
            {
                double i = 0, q = 0;
                // Each sample sums the pulses of symbols within 16 symbols of it. Symbol k's pulse
                // is centred at k + 0.5 symbols.
                for (int k = Math.Max(0, (int)(n / perSymbol) - 16); k < Math.Min(symbols.Length, n / perSymbol + 16); k++)
                {
                    double h = Chain.RFViewsTests.RootRaisedCosine(n / perSymbol - k - 0.5);
                    i += Qpsk(symbols[k])[0] * h;
                    q += Qpsk(symbols[k])[1] * h;
                }
                signal[n] = new IQ { I = (float)i, Q = (float)q };
            }
            using (DemodRig rig = new DemodRig())
            {
                ISignalQualityResults quality = ((ISignalQualityMeasurement)rig.Add("signalquality")).Results;
                Settings(rig, GPModulationType.QPSK, 200, null);
                rig.Demod.MeasurementFilter.Value = GPFilterType.RootRaisedCosine;
                rig.Demod.ReferenceFilter.Value = GPFilterType.RaisedCosine;
                rig.Demod.FilterParameter.Value = 0.35;
                for (int offset = 0; offset < 25; offset++)
                {
                    // 625 samples make 200 symbols. Each record starts at sample 150 + offset,
                    // well inside the signal.
                    IQ[] record = new IQ[(int)(200 * perSymbol)];
                    // Each sample step is 0.32 = 8/25 symbol. Because 8 and 25 share no factor,
                    // the 25 offsets reach every multiple of 0.04 symbol as a fractional start.
                    Array.Copy(signal, 150 + offset, record, 0, record.Length);
                    // The sample rate given to Process is 3.125 × 100 ksym/s = 312.5 kS/s.
                    rig.Process(new IQArray(record), SymbolRate * perSymbol);
                    // The RMS EVM must stay under 1 % at every offset. The failure message names
                    // the offset that broke it.
                    Assert.True(quality.RMSEVM.Value < 1, "EVM " + quality.RMSEVM.Value + " % at offset " + offset);
                }
            }
        }

        [Fact]
        public void ABurstFoundBelowItsTopHoldsItsOwnSymbolsOnly()
        {
            // symbols 300..699 of 1000, root raised-cosine QPSK at 3.125 samples a symbol, -10 dBm
            // (50 ohm) over noise of -70 dBm: a threshold at -30 dBm takes the burst's rise too
            const double perSymbol = 3.125;
            short[] symbols = Symbols(1000, 4, 12);
            Random r = new Random(13);
            IQ[] record = new IQ[(int)(symbols.Length * perSymbol)];
            for (int n = 0; n < record.Length; n++)
            {
                // The noise is one complex draw per sample, with magnitude 1e-4 times a
                // Rayleigh-shaped factor and a uniform angle. Against the signal's 0.1, that is 60
                // dB down: -70 dBm against -10 dBm.
                double i = 1e-4 * Math.Sqrt(-Math.Log(1 - r.NextDouble())), a = 2 * Math.PI * r.NextDouble(), q = i * Math.Sin(a);
                i *= Math.Cos(a);
                // Only symbols 300 to 699 contribute, so the burst is 400 symbols long and
                // surrounded by noise.
                for (int k = Math.Max(300, (int)(n / perSymbol) - 16); k < Math.Min(700, n / perSymbol + 16); k++)
                {
                    double h = 0.1 * Chain.RFViewsTests.RootRaisedCosine(n / perSymbol - k - 0.5);
                    i += Qpsk(symbols[k])[0] * h;
                    q += Qpsk(symbols[k])[1] * h;
                }
                record[n] = new IQ { I = (float)i, Q = (float)q };
            }
            using (DemodRig rig = new DemodRig())
            {
                ISignalQualityResults quality = ((ISignalQualityMeasurement)rig.Add("signalquality")).Results;
                MeasurementFacade table = rig.Add("symboltable");
                ISymbolTableResults results = (ISymbolTableResults)table.GetType().GetProperty("Results").GetValue(table, null);
                Settings(rig, GPModulationType.QPSK, symbols.Length, null);
                rig.Demod.MeasurementFilter.Value = GPFilterType.RootRaisedCosine;
                rig.Demod.ReferenceFilter.Value = GPFilterType.RaisedCosine;
                rig.Demod.FilterParameter.Value = 0.35;
                // At -30 dBm the threshold sits 20 dB below the burst's top and 40 dB above the
                // noise.
                rig.Demod.BurstThreshold.Value = -30;
                rig.Process(new IQArray(record), SymbolRate * perSymbol);

                // Exactly 400 symbols must be found, which means none are taken from the noise on
                // either side of the burst.
                Assert.Equal(400, results.Symbols.Count);
                Assert.True(quality.RMSEVM.Value < 1, "EVM " + quality.RMSEVM.Value + " %");
            }
        }

        [Fact]
        public void QuadratureErrorReadsZeroOnACleanSignalAndTheSkewOfTheQBranch()
        {
            short[] symbols = Symbols(300, 4, 5);
            double skew = 2 * Math.PI / 180;
            using (DemodRig rig = new DemodRig())
            {
                ISignalQualityResults quality = ((ISignalQualityMeasurement)rig.Add("signalquality")).Results;
                Settings(rig, GPModulationType.QPSK, symbols.Length, null);
                rig.Process(Modulate(symbols, Qpsk, 1.0, 30, 0, 0, 5), SampleRate);
                // A clean QPSK record at 30° carrier phase must show a quadrature error within
                // ±0.05.
                Assert.InRange(quality.QuadratureError.Value, -0.05, 0.05);

                // the Q branch turned by 2 degrees toward I
                rig.Process(Modulate(symbols, s => new[] { Qpsk(s)[0] + Qpsk(s)[1] * Math.Sin(skew), Qpsk(s)[1] * Math.Cos(skew) }, 1.0, 30, 0, 0, 5), SampleRate);
                // The second Process on the same rig replaces the first result. Moving the Q point
                // from (0, 1) to (sin 2°, cos 2°) must read about 2.
                Assert.InRange(quality.QuadratureError.Value, 1.8, 2.2);
            }
        }

        [Fact]
        public void AMissingSyncWordIsAnAnalysisFailure()
        {
            short[] symbols = Symbols(200, 4, 9);
            using (DemodRig rig = new DemodRig())
            {
                rig.Add("signalquality");
                // The word 0, 1, 2, 3 repeated four times is not placed in the record, so the
                // analysis must fail to find it.
                Settings(rig, GPModulationType.QPSK, symbols.Length, new short[] { 0, 1, 2, 3, 0, 1, 2, 3, 0, 1, 2, 3, 0, 1, 2, 3 });
                rig.Process(Modulate(symbols, Qpsk, 1.0, 0, 0, 0, 10), SampleRate);

                IStatusCondition[] conditions = rig.Chain.StatusManager.GetFilteredConditionsInterface().CurrentConditions;
                // The failure is checked as a status condition whose message contains the text
                // "Synch Word not found".
                Assert.Contains(conditions, c => c.Message.Contains("Synch Word not found"));
            }
        }

        [Fact]
        public void ChoosingSecondsPutsTheAnalysisLengthInSeconds()
        {
            using (DemodRig rig = new DemodRig())
            {
                Settings(rig, GPModulationType.QPSK, 500, null);
                // Right after Settings, the analysis length reads as the requested 500, counted in
                // symbols.
                Assert.Equal(500.0, rig.Demod.AnalysisLengthRequested.Value, 6);
                using (rig.Db.BeginTransaction())
                {
                    rig.Demod.TimeUnits.Value = Zalrotor.RF.Lancer.AnalysisTimeUnits.Seconds;
                }
                // After switching to seconds, the same length reads as 500 / 100e3 = 5 ms.
                Assert.Equal(500 / SymbolRate, rig.Demod.AnalysisLengthRequested.Value, 9);
            }
        }

        [Fact]
        public void ASymbolTypedIntoTheFindTabsTableIsAddedToTheSyncWord()
        {
            using (DemodRig rig = new DemodRig())
            using (FindControl find = new FindControl())
            {
                Settings(rig, GPModulationType.QPSK, 200, null);
                // as on the program's GUI thread: the table hears of the word's changes
                rig.Db.RegisterForNotifies();
                // SetParameters binds the find tab to the rig's demod cells. The notifies
                // registered just above keep the table updated when those cells change.
                find.SetParameters(rig.Demod);
                // The sync-word table is looked up by its control name.
                ListView table = (ListView)find.Controls["synchWordTable"];
                // "10" typed into the table's cell of an empty word, ended with Return
                LabelEditEventArgs edit = new LabelEditEventArgs(table.Items.Count - 1, "10");
                // OnAfterLabelEdit is protected, so reflection calls it with an edit of the
                // table's last row, as if the user had pressed Return.
                typeof(ListView).GetMethod("OnAfterLabelEdit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(table, new object[] { edit });

                // The typed text "10" must be added to the word as the single symbol 2.
                Assert.Equal(new short[] { 2 }, rig.Demod.SyncWord.GetValue().ToArray());
                // The table updates only after the notification arrives, so the test pumps until
                // the first row shows "10", and PumpUntil must report success.
                Assert.True(Server.CellTests.PumpUntil(() => table.Items[0].Text == "10"));
            }
        }
    }
}
