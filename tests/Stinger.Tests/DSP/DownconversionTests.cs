/*
 * Checks the digital IQ downconverter and the digital retuning source on synthetic tones whose
 * frequency and amplitude are known in advance. Each test builds its samples with exact
 * trigonometry, runs them through a DSPL wrapper object held in a using block, and then measures
 * the output with two local helpers. Frequency gives the tone's frequency from its mean phase step
 * and Amplitude gives its IQ magnitude. For the downconverter the calls run in a fixed order:
 * SetParameters, then Flush, then Apply once per input block, with each block appending at the
 * count the previous block returned.
 */
using System;
using Xunit;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Stinger.Tests.DSP
{
    public class DownconversionTests
    {
        /// <summary>Frequency of a complex tone from its mean phase step.</summary>
        static double Frequency(IQArray iq, int from, int count, double fs)
        {
            // Averages the wrapped phase difference between consecutive samples over count
            // samples. The result is independent of the start phase and of small amplitude ripple,
            // and a pure tone gives a steady step.
            double sum = 0;
            for (int i = from + 1; i < from + count; i++)
            {
                // Atan2 returns angles in [-π, π], so a raw difference can jump by nearly 2π
                // whenever the phase wraps from one sample to the next.
                double d = Math.Atan2(iq[i].Q, iq[i].I) - Math.Atan2(iq[i - 1].Q, iq[i - 1].I);
                // IEEERemainder with 2π folds each step back into [-π, π]. This keeps negative
                // frequencies negative and makes the helper unambiguous only while |f| < fs/2.
                sum += Math.IEEERemainder(d, 2 * Math.PI);
            }
            // Converts radians per sample to Hz. For example, 1 MHz at 12.5 MS/s is a step of
            // 2π·0.08 ≈ 0.503 rad, and 0.503 / 2π · 12.5e6 gives 1e6. A count below 2 would divide
            // by zero.
            return sum / (count - 1) / (2 * Math.PI) * fs;
        }

        static double Amplitude(IQArray iq, int i)
        {
            return Math.Sqrt(iq[i].I * iq[i].I + iq[i].Q * iq[i].Q);
        }

        [Fact]
        public void RealToneComesOutAsIQAtItsOffsetFromTheCenter()
        {
            using (DigitalIQDownconverterDSP dif = new DigitalIQDownconverterDSP())
            {
                double iqRate, preCharge;
                int srcSamples;
                // 100 MS/s digitizer data, 10 MHz band centered on 25 MHz, 1000 IQ samples wanted
                dif.SetParameters(25e6, 100e6, 10e6, 1000, true, out iqRate, out srcSamples, out preCharge);
                // The IQ rate must come back as exactly 12.5 MS/s for a 10 MHz band, which is the
                // 100 MS/s input divided by 8.
                Assert.Equal(12.5e6, iqRate);

                // a 0.2 V tone at 26 MHz, fed in two blocks
                float[] tone = new float[srcSamples];
                for (int i = 0; i < srcSamples; i++)
                {
                    tone[i] = (float)(0.2 * Math.Cos(2 * Math.PI * 26e6 * i / 100e6));
                }
                // Splitting the record into two blocks checks that filter and mixer state carry
                // over between Apply calls, so the join does not disturb the tone.
                int half = srcSamples / 2;
                FloatArray block1 = new FloatArray(new float[half]), block2 = new FloatArray(new float[srcSamples - half]);
                for (int i = 0; i < srcSamples; i++)
                {
                    if (i < half) block1[i] = tone[i]; else block2[i - half] = tone[i];
                }
                IQArray iq = new IQArray();
                int n1, n2;
                // Flush clears any leftover state before the first block, so the output starts at
                // index 0.
                dif.Flush();
                Assert.Equal(DSPLErrorCode.DSPLSuccess, dif.Apply(block1, iq, 0, out n1));
                // The second block writes from index n1, which is where the first block stopped.
                Assert.Equal(DSPLErrorCode.DSPLSuccess, dif.Apply(block2, iq, n1, out n2));

                Assert.Equal(1000, n1 + n2);
                // The tone at 26 MHz sits 1 MHz above the 25 MHz center. Precision 0 rounds to
                // whole Hz, so the mean offset must be 1e6 within about half a hertz.
                Assert.Equal(1e6, Frequency(iq, 0, 1000, iqRate), 0);
                // A real cosine of peak 0.2 splits into two complex halves of 0.1. The assertion
                // therefore requires the downconverter to restore the real tone's peak. Sample 500
                // sits mid-record, well away from both ends.
                Assert.Equal(0.2, Amplitude(iq, 500), 2);

                int expected;
                // GetIQSamples maps the source length back to the output count and has to agree
                // with the 1000 that was asked for originally.
                dif.GetIQSamples(25e6, 100e6, 10e6, srcSamples, out expected);
                Assert.Equal(1000, expected);
            }
        }

        [Fact]
        public void AbortStopsTheNextBlock()
        {
            using (DigitalIQDownconverterDSP dif = new DigitalIQDownconverterDSP())
            {
                double iqRate, preCharge;
                int srcSamples, count;
                dif.SetParameters(25e6, 100e6, 10e6, 10, true, out iqRate, out srcSamples, out preCharge);
                // Abort is called before any data arrives, so the next Apply must return DSPLAbort
                // and produce no samples.
                dif.Abort();
                FloatArray src = new FloatArray(new float[srcSamples]);
                Assert.Equal(DSPLErrorCode.DSPLAbort, dif.Apply(src, new IQArray(), 0, out count));
                Assert.Equal(0, count);
            }
        }

        [Fact]
        public void BandOutsideTheFirstNyquistZoneIsRefused()
        {
            using (DigitalIQDownconverterDSP dif = new DigitalIQDownconverterDSP())
            {
                double iqRate, preCharge;
                int srcSamples;
                // A 10 MHz band around 48 MHz would reach 53 MHz, which is past the 50 MHz Nyquist
                // limit of 100 MS/s. SetParameters must throw instead of accepting it.
                Assert.Throws<DSPLWrapperException>(() =>
                    dif.SetParameters(48e6, 100e6, 10e6, 10, true, out iqRate, out srcSamples, out preCharge));
            }
        }

        [Fact]
        public void DigitalSourceRetunesAWideRecordToANarrowerSpan()
        {
            const double fs = 10e6;
            // 8 MHz around 1 GHz holding 0.1 V at +2 MHz and 0.3 V at -3 MHz
            IQArray wide = new IQArray(20000);
            // The constructor argument only reserves room, so Count has to be set before the
            // indexer can write all 20000 samples.
            wide.Count = 20000;
            for (int i = 0; i < wide.Count; i++)
            {
                // The two tones turn in opposite directions, which gives +2 MHz and -3 MHz about
                // the record's 1 GHz center.
                double a = 2 * Math.PI * 2e6 * i / fs, b = -2 * Math.PI * 3e6 * i / fs;
                wide[i] = new IQ
                {
                    I = (float)(0.1 * Math.Cos(a) + 0.3 * Math.Cos(b)),
                    Q = (float)(0.1 * Math.Sin(a) + 0.3 * Math.Sin(b))
                };
            }

            using (DigitalSourceMCpp source = new DigitalSourceMCpp())
            {
                source.Initialize();
                source.SetSource(1e9, 8e6, fs);
                // The new center is 1.0025 GHz with a 1 MHz span. The +2 MHz tone at 1.002 GHz
                // lands at -0.5 MHz. The -3 MHz tone lands 5.5 MHz away, outside the span.
                source.SetParameters(1.0025e9, 1e6);

                double outRate;
                int outCount;
                source.GetOutputParameters(wide.Count, out outRate, out outCount);
                // 1.25 MS/s is the 10 MS/s input divided by 8, and GetMaxspan reports 1 MHz usable
                // at that rate.
                Assert.Equal(1.25e6, outRate);
                Assert.Equal(1e6, source.GetMaxspan(outRate));

                IQArray narrow = source.Apply(wide, null, 0, wide.Count);
                Assert.Equal(outCount, narrow.Count);
                // the record holds exactly enough input for those outputs and not for one more
                Assert.InRange(source.GetRequiredOrigDataLen(outCount), 0, wide.Count);
                // Together these two checks make GetRequiredOrigDataLen the exact inverse of the
                // output count for this record length.
                Assert.True(source.GetRequiredOrigDataLen(outCount + 1) > wide.Count);

                // the +2 MHz tone is now 500 kHz below the new center, alone and at full size
                Assert.Equal(-0.5e6, Frequency(narrow, 0, narrow.Count, outRate), 0);
                // Checking every 97th sample, starting at 0, covers many phases. It also requires
                // the first output samples to be settled already. Precision 3 leaves little room
                // for any residue of the 0.3 V tone.
                for (int i = 0; i < narrow.Count; i += 97)
                {
                    Assert.Equal(0.1, Amplitude(narrow, i), 3);
                }
            }
        }
    }
}
