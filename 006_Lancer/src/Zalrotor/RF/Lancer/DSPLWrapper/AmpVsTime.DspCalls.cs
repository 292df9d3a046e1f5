using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public unsafe partial class AmpVsTime
    {
        /// <summary>
        /// The power-of-two decimation of maxSampleFreq that keeps the RBW filter free of aliasing,
        /// the sample rate it gives and the span that rate carries (no more than span).
        /// </summary>
        public static void GetDecimationRate(double maxSampleFreq, double span, double rbw, out int decimationFactor, out double actualSampleRate, out double spanForSampleRate)
        {
            try
            {
                DspLibrary.SWZeroSpan.GetDecimationRate(maxSampleFreq, span, rbw, out decimationFactor, out actualSampleRate, out spanForSampleRate);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
        }

        /// <summary>
        /// A zero span over the entire span: no RBW filter, the power of every sample.
        /// </summary>
        public void createSWZeroSpan()
        {
            Destroy();
            m_meas = DspLibrary.SWZeroSpan.Create();
            m_input = DspLibrary.VecCplx32_New(0);
            m_output = DspLibrary.VecReal32_New(0);
            m_outFreq = 0;
            m_filterPreCharge = 0;
            m_reqFilBW = 0;
            m_decimationFactor = 1;
        }

        /// <summary>
        /// A zero span with an RBW filter for data sampled at maxSampleFreq / decimationFactor;
        /// gives the output sample rate and the samples the filter needs to charge.
        /// </summary>
        public void createSWZeroSpan(double maxSpan, double maxSampleFreq, double rbw, long decimationFactor, out double sampleRate, out int preChargeSamples)
        {
            Destroy();
            try
            {
                m_meas = DspLibrary.SWZeroSpan.Create(maxSpan, maxSampleFreq, rbw, decimationFactor, out sampleRate, out preChargeSamples);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            m_input = DspLibrary.VecCplx32_New(0);
            m_output = DspLibrary.VecReal32_New(0);
            m_maxSpan = maxSpan;
            m_maxSampleFreq = maxSampleFreq;
            m_outFreq = sampleRate;
            m_filterPreCharge = preChargeSamples;
            m_reqFilBW = rbw;
            m_decimationFactor = (int) decimationFactor;
        }

        /// <summary>
        /// Power versus time of the IQ data into result, in the given unit (watts, dB or dBm), by
        /// the zero span last created for the mode (entire span, or swept with an RBW filter).
        /// </summary>
        public void Apply(SpanSelectMode mode, FloatArray result, IQArray data, PowerUnit unit)
        {
            if (m_meas == null)
            {
                throw new InvalidOperationException("No zero span has been created");
            }
            Helper.CopyIQ32(data, m_input);
            try
            {
                DspLibrary.SWZeroSpan.Apply(m_meas, m_input, m_output, ToNative(unit));
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            Helper.CopyFloat(m_output, result);
        }

        private static DspLibrary.PowerUnit ToNative(PowerUnit unit)
        {
            switch (unit)
            {
                case PowerUnit.PowerUnitIndB:
                    return DspLibrary.PowerUnit.dB;
                case PowerUnit.PowerUnitIndBm:
                    return DspLibrary.PowerUnit.dBm;
                default:
                    return DspLibrary.PowerUnit.Linear;
            }
        }

        public void Destroy()
        {
            if (m_meas != null)
            {
                DspLibrary.SWZeroSpan.Destroy(m_meas);
                m_meas = null;
            }
            DspLibrary.VecCplx32_Delete(m_input);
            DspLibrary.VecReal32_Delete(m_output);
            m_input = null;
            m_output = null;
        }
    }
}
