using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    /// <summary>
    /// Instantaneous frequency and phase of IQ samples, one result point per sample of the
    /// analysed range. Phase is in degrees, frequency in Hz.
    /// </summary>
    public class InstantaneousVectorMeasurements : IDisposable
    {
        private const double DegreesPerRadian = 180.0 / Math.PI;

        /// <summary>
        /// Instantaneous frequency: the sample-to-sample phase step times the sample rate over
        /// 2 pi. The first point repeats the first step.
        /// </summary>
        public void Frequency(FloatArray result, IQArray data, float sampleRate, int start, int length)
        {
            result.Count = length;
            double scale = sampleRate / (2.0 * Math.PI);
            for (int i = 1; i < length; i++)
            {
                result[i] = (float)(PhaseStep(data[start + i - 1], data[start + i]) * scale);
            }
            if (length > 1)
            {
                result[0] = result[1];
            }
            else if (length == 1)
            {
                result[0] = 0f;
            }
        }

        /// <summary>
        /// Phase wrapped to +/-180 degrees, relative to the phase at the reference time.
        /// </summary>
        public void Phase(FloatArray result, IQArray data, int start, int length,
            double timeStart, double timeLength, double phaseRefTime)
        {
            result.Count = length;
            double reference = ReferencePhase(data, start, length, timeStart, timeLength, phaseRefTime);
            for (int i = 0; i < length; i++)
            {
                result[i] = (float)(Wrap(Angle(data[start + i]) - reference) * DegreesPerRadian);
            }
        }

        /// <summary>
        /// Continuous (unwrapped) phase, zero at the reference time.
        /// </summary>
        public void PhaseUnwrapped(FloatArray result, IQArray data, int start, int length,
            double timeStart, double timeLength, double phaseRefTime)
        {
            result.Count = length;
            if (length == 0)
            {
                return;
            }
            double[] phase = new double[length];
            phase[0] = Angle(data[start]);
            for (int i = 1; i < length; i++)
            {
                phase[i] = phase[i - 1] + PhaseStep(data[start + i - 1], data[start + i]);
            }
            double reference = phase[ReferenceIndex(length, timeStart, timeLength, phaseRefTime)];
            for (int i = 0; i < length; i++)
            {
                result[i] = (float)((phase[i] - reference) * DegreesPerRadian);
            }
        }

        public void Dispose()
        {
        }

        private static double Angle(IQ iq)
        {
            return Math.Atan2(iq.Q, iq.I);
        }

        /// <summary>Phase of b relative to a, in (-pi, pi].</summary>
        private static double PhaseStep(IQ a, IQ b)
        {
            double re = (double)b.I * a.I + (double)b.Q * a.Q;
            double im = (double)b.Q * a.I - (double)b.I * a.Q;
            return Math.Atan2(im, re);
        }

        private static double Wrap(double radians)
        {
            return Math.Atan2(Math.Sin(radians), Math.Cos(radians));
        }

        /// <summary>The sample nearest the reference time, within the analysed range.</summary>
        private static int ReferenceIndex(int length, double timeStart, double timeLength, double phaseRefTime)
        {
            int index = 0;
            if (timeLength > 0 && length > 0)
            {
                index = (int)Math.Round((phaseRefTime - timeStart) / timeLength * length);
            }
            return Math.Max(0, Math.Min(length - 1, index));
        }

        private static double ReferencePhase(IQArray data, int start, int length,
            double timeStart, double timeLength, double phaseRefTime)
        {
            if (length == 0)
            {
                return 0;
            }
            return Angle(data[start + ReferenceIndex(length, timeStart, timeLength, phaseRefTime)]);
        }
    }
}
