/*
 * Configures a stepped spectrum computation over native vectors and caches its settings so the
 * instance can be reinitialized or cloned from another one. Every Initialize and
 * InitializeEnquiryOnly overload funnels into initialize. They differ only in the detector,
 * samples per tune, the eleventh argument and the CISPR acquisition count they pass. The
 * properties read the cached state, and the segment queries return zero before any segments exist.
 * Native memory is released only on the disposing path of Dispose.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	public partial class SteppedSpectrumMCpp : IDisposable
	{
        private static int m_instanceCounter = 0;

		private unsafe DspLibrary.SteppedSpectrum *pSS;
		private unsafe DspLibrary.VecReal32*       m_vecReal32;		
		private unsafe DspLibrary.VecReal32*       m_vecReal32_2;		
		private unsafe DspLibrary.VecCplx32*       m_vecCplx32;
        private unsafe DspLibrary.VecReal32**      m_vecReal32Array;
        
        private bool		 m_disposed;
		private double       m_centerF;
		private double       m_span;
		private double       m_rbw;
		private WindowType   m_window;
		private double       m_acqSpan;
		private double       m_acqSampleRate;
		private DetectorType m_detector;
		private int          m_tracePoints;
		private int          m_numActualSamplesPerTune;
		private double       m_actualRBW;
		private bool		 m_vbwEnabled;
		private double		 m_vbw;
		private	StepSegment[]m_segments;
		private bool		 m_initialized;
        private int          m_instanceNumber;

        public int m_thisIsNew = 0;

        public StepSegment[] Initialize(double center, double span, double rbw, WindowType window, int tracePoints, double acqSpan, double acqSampleRate, [MarshalAs(UnmanagedType.U1)] bool enableVBW, double vbw)
        {
            double actualRBW;
            // Defaults are the Max detector, zero samples per tune, zero CISPR acquisitions and
            // false as the eleventh argument. The actualRBW that initialize reports is discarded.
            StepSegment[] rval = initialize(center, span, rbw, window, tracePoints, acqSpan, acqSampleRate, DetectorType.Max, 0, out actualRBW, false, enableVBW, vbw, 0);
            return rval;
        }

        
        public StepSegment[] Initialize(double center, double span, double rbw, WindowType window, int tracePoints, double acqSpan, double acqSampleRate)
        {
            StepSegment[] rval;
            // Video bandwidth filtering is disabled and its bandwidth is zero.
            rval = Initialize(center, span, rbw, window, tracePoints, acqSpan, acqSampleRate, false, 0.0);
            return rval;
        }
        
        public StepSegment[] Initialize(SteppedSpectrumMCpp initFrom, DetectorType detector, int numActualSamplesPerTune, int numActualCisprAcqs)
        {
            StepSegment[] rval;
            // Copies every setting of initFrom except the detector and the two counts. If initFrom
            // was never initialized, initialize is not called and an empty array is returned.
            if (initFrom.m_initialized)
            {
                double actualRBW;
                rval = initialize(initFrom.m_centerF, initFrom.m_span, initFrom.m_rbw, initFrom.m_window, initFrom.m_tracePoints, initFrom.m_acqSpan, initFrom.m_acqSampleRate, detector, numActualSamplesPerTune, out actualRBW, false, initFrom.m_vbwEnabled, initFrom.m_vbw, numActualCisprAcqs);
			}
            else
            {
                rval = new StepSegment[0];
            }
            
            return rval;
        }
        
        public StepSegment[] Initialize(int numActualSamplesPerTune, int numActualCisprAcqs)
        {
            StepSegment[] rval;
            // Reruns initialize with this instance's own cached settings and detector, replacing
            // only the per-tune sample count and the CISPR acquisition count.
            if (m_initialized)
            {
                double actualRBW;
                rval = initialize(m_centerF, m_span, m_rbw, m_window, m_tracePoints, m_acqSpan, m_acqSampleRate, m_detector, numActualSamplesPerTune, out actualRBW, false, m_vbwEnabled, m_vbw, numActualCisprAcqs);
			}
            else
            {
                rval = new StepSegment[0];
            }
            return rval;
        }
        
        public StepSegment[] InitializeEnquiryOnly(double center, double span, double rbw, WindowType window, int tracePoints, double acqSpan, double acqSampleRate)
        {
            return InitializeEnquiryOnly(center, span, rbw, window, tracePoints, acqSpan, acqSampleRate, false, 0.0);
        }

		public StepSegment[] InitializeEnquiryOnly(double center, double span, double rbw, WindowType window, int tracePoints, double acqSpan, double acqSampleRate, [MarshalAs(UnmanagedType.U1)] bool enableVBW, double vbw)
		{
			StepSegment[] rval;
			double actualRBW;
			
			// Same defaults as Initialize, except that true is passed as the eleventh argument.
			rval = initialize(center, span, rbw, window, tracePoints, acqSpan, acqSampleRate, DetectorType.Max, 0, out actualRBW, true, enableVBW, vbw, 0);
			
			return rval;
		}

        public StepSegment[] InitializeEnquiryOnly(SteppedSpectrumMCpp initFrom, DetectorType detector)
		{
			StepSegment[] rval;
			double actualRBW;
			
            if (initFrom.m_initialized)
            {
                // Both counts are passed as zero, unlike the matching Initialize overload.
                rval = initialize(initFrom.m_centerF, initFrom.m_span, initFrom.m_rbw, initFrom.m_window, initFrom.m_tracePoints, initFrom.m_acqSpan, initFrom.m_acqSampleRate, detector, 0, out actualRBW, true, initFrom.m_vbwEnabled, initFrom.m_vbw, 0);
			}
            else
            {
                rval = new StepSegment[0];
            }
            return rval;
		}

		public double CenterFrequency
		{
			get { return m_centerF; }
		}

		public double Span
		{
			get { return m_span; }
		}

		public double SamplingFrequency
		{
			get { return m_acqSampleRate; }
		}

		public int SegmentsLength
		{
			// Zero until segments have been assigned.
			get { return (m_segments != null) ? m_segments.Length : 0; }
		}

		public int TracePoints
		{
			get { return m_tracePoints; }
		}

		public double ActualRBW
		{
			get { return m_actualRBW; }
		}

		public double VideoBandwidth
		{
			get { return m_vbw; }
		}

		public int GetSpectrumOffset(int segmentIndex)
		{
			// Once segments exist, an index outside the array throws IndexOutOfRangeException.
			// Before that, any index yields 0.
			return (m_segments != null) ? m_segments[segmentIndex].offset : 0;
		}

		public int GetNumberSamples(int segmentIndex)
		{
			return (m_segments != null) ? m_segments[segmentIndex].samples : 0;
		}

		public int MinimumNumberSpectrumsInLength(int analysisLength)
		{
			int rval;
			double maxLengthPerSpectrum;
			double numRequired;
			
			maxLengthPerSpectrum = 2000000.0;

			// Dividing by a double gives a fractional result before the ceiling. For example,
			// 5,000,000 gives 2.5, which rounds up to 3. A length of 2,000,000 gives exactly 1.
			numRequired = Math.Ceiling(analysisLength / maxLengthPerSpectrum);
			
			// A zero or negative length still requires one spectrum.
			rval = (int) Math.Max(1.0, numRequired);
			
			return rval;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ComputeSpectrumSegment(int index, IQArray iqIn, FloatArray spectrumOut)
		{
            bool rval;
            double sceFactor;
            // Passes 0 as the second argument and discards the sceFactor that the fuller overload
            // returns.
            rval = ComputeSpectrumSegment(index, 0, iqIn, spectrumOut, out sceFactor);
			return rval;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
            // Native resources are freed only when called from Dispose, not from a finalizer path.
            if (disposing)
            {
                this.ReleaseNativeResources();
			}
        }
		
        public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
