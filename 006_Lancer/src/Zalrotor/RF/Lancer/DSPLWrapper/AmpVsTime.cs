using System;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public unsafe partial class AmpVsTime : IDisposable
    {
        DspLibrary.SWZeroSpan* m_meas;

        DspLibrary.VecCplx32* m_input;
        DspLibrary.VecReal32* m_output;

        double m_maxSpan;                 // maximum allowed span of the sample data
        double m_maxSampleFreq;        // maximum input sample rate

        double m_outFreq;                 // Sample rate of the iq data
        int m_filterPreCharge;          //number of samples to successfully charge filter DSP
        double m_reqFilBW;                //requested filter BW (1/rbw)

        int m_decimationFactor;         //Value of decimation Factor (User Setting)

        /// <summary>
        /// Both overloads forward to the native library. The two-argument form also takes the
        /// current sample rate along with the maximum input rate.
        /// </summary>
        public static double GetMaxRBW(double sampleFreq, double maxSampleFreq)
        {
            double retVal = DspLibrary.SWZeroSpan.GetMaxRBW(sampleFreq, maxSampleFreq);
            return retVal;
        }
        public static double GetMaxRBW(double maxSampleFrequency)
        {
            double retVal = DspLibrary.SWZeroSpan.GetMaxRBW(maxSampleFrequency);
            return retVal;
        }

        /// <summary>
        /// Native resources are released through Destroy only when disposing is true, meaning on an
        /// explicit Dispose call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
