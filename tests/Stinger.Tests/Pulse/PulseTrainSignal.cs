using System;
using Zalrotor.RF.RSA.Shared;

namespace Stinger.Tests.Pulse
{
    /// <summary>
    /// A pulse train with known timing: trapezoid envelope (linear ramps), constant-phase carrier at
    /// an offset from the centre, the first rise at Delay.
    /// </summary>
    static class PulseTrainSignal
    {
        public const double Fs = 100e6;
        public const double Ramp = 50e-9;      // 0-100 % ramp: 10-90 % rise and fall 40 ns
        public const double Top = 950e-9;      // flat top: 50 % width 1 µs
        public const double Width = Top + Ramp;
        public const double Period = 5e-6;
        public const double Delay = 1e-6;
        public const double Carrier = 1e6;
        public const double Amplitude = 1.0;   // volts: 0.01 W into 50 ohm

        public static IQArray Make(int pulses)
        {
            return Make(pulses, p => 0.0);
        }

        /// <summary>The same train with the flat top of pulse p lengthened by longer(p) seconds.</summary>
        public static IQArray Make(int pulses, Func<int, double> longer)
        {
            int n = (int)((Delay + pulses * Period) * Fs);
            IQ[] iq = new IQ[n];
            for (int i = 0; i < n; i++)
            {
                double t = i / Fs;
                double tp = t - Delay;
                double a = 0;
                if (tp >= 0 && tp < pulses * Period)
                {
                    double u = tp % Period;
                    double top = Top + longer((int)(tp / Period));
                    if (u < Ramp) a = u / Ramp;
                    else if (u < Ramp + top) a = 1;
                    else if (u < 2 * Ramp + top) a = 1 - (u - Ramp - top) / Ramp;
                }
                double ph = 2 * Math.PI * Carrier * t;
                iq[i].I = (float)(Amplitude * a * Math.Cos(ph));
                iq[i].Q = (float)(Amplitude * a * Math.Sin(ph));
            }
            return new IQArray(iq);
        }
    }
}
