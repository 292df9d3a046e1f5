using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;
using SpuriousDetectorType = Zalrotor.RF.Lancer.GPRFAnalysis.Spurious.DetectorType;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
    public unsafe partial class CISPRWrapper
    {
        public CISPRWrapper()
        {
            m_dspl = DspLibrary.CISPRDetector.Create();
            m_simulation = InSimulationMode();
        }

        /// <summary>
        /// The CISPR band's 6 dB bandwidth at the center frequency for the detector (autoValue) and
        /// the range of bandwidths allowed with it.
        /// </summary>
        public static void Get6dBBW(double centerFreq, DetectorType detector, out double autoValue, out double min, out double max)
        {
            DspLibrary.CISPRDetector.Get6dBBW(centerFreq, (DspLibrary.DetectorType) detector, out autoValue, out min, out max);
        }

        /// <summary>
        /// The spurious measurement's detectors share the CISPR detectors' values.
        /// </summary>
        public static void Get6dBBW(double centerFreq, SpuriousDetectorType detector, out double autoValue, out double min, out double max)
        {
            Get6dBBW(centerFreq, (DetectorType) detector, out autoValue, out min, out max);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsCISPRDetector(SpuriousDetectorType detector)
        {
            return IsCISPRDetector((DetectorType) detector);
        }

        /// <summary>
        /// The observation time of one CISPR acquisition (t2) and how many acquisitions are needed
        /// at this center frequency and RBW; in simulation, the registry's acquisition count.
        /// </summary>
        public void GetAcqParameters(double centerFreq, double rbw, out double t2, out int numberAcqs)
        {
            try
            {
                DspLibrary.CISPRDetector.GetAcqParameters(m_dspl, centerFreq, rbw, out t2, out numberAcqs);
            }
            catch (Exception e)
            {
                throw DSPLException.Wrap(e);
            }
            if (m_simulation)
            {
                numberAcqs = m_simAcqs;
            }
        }

        public void ReleaseNativeResources()
        {
            if (m_dspl != null)
            {
                DspLibrary.CISPRDetector.Destroy(m_dspl);
                m_dspl = null;
            }
        }
    }
}
