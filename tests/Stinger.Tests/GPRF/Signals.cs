using System;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.GPRF
{
    /// <summary>IQ test signals: sums of tones at absolute frequencies, seen from a tuning.</summary>
    static class Signals
    {
        /// <summary>
        /// n samples at fs, tuned to 'center', of tones at the given absolute frequencies with the
        /// given amplitudes (volts) and phases.
        /// </summary>
        public static IQArray Tones(double center, double fs, int n, double[] freqs, double[] amps, double[] phases)
        {
            IQ[] iq = new IQ[n];
            for (int k = 0; k < freqs.Length; k++)
            {
                double w = 2 * Math.PI * (freqs[k] - center) / fs;
                if (Math.Abs(freqs[k] - center) >= fs / 2)
                {
                    continue;
                }
                for (int i = 0; i < n; i++)
                {
                    iq[i].I += (float)(amps[k] * Math.Cos(w * i + phases[k]));
                    iq[i].Q += (float)(amps[k] * Math.Sin(w * i + phases[k]));
                }
            }
            return new IQArray(iq);
        }

        /// <summary>A noise-like band: equal tones every 'step' Hz from low to high with random phases.</summary>
        public static void Band(double low, double high, double step, double amp, Random r,
            out double[] freqs, out double[] amps, out double[] phases)
        {
            int n = (int)Math.Round((high - low) / step) + 1;
            freqs = new double[n];
            amps = new double[n];
            phases = new double[n];
            for (int k = 0; k < n; k++)
            {
                freqs[k] = low + k * step;
                amps[k] = amp;
                phases[k] = 2 * Math.PI * r.NextDouble();
            }
        }

        /// <summary>Power in watts of tones of amplitude a volts into 50 ohm.</summary>
        public static double Watts(int tones, double a)
        {
            return tones * a * a / 100;
        }

        public static double dBm(double watts)
        {
            return 10 * Math.Log10(watts * 1000);
        }
    }
}
