using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	public partial class SteppedSpectrumMCpp
	{
		/// <summary>
		/// Plans the steps on the native object (created on first use) and keeps the settings so the
		/// other Initialize forms can replan from them. Buffers are made only for a real measurement,
		/// not for an enquiry.
		/// </summary>
		private unsafe StepSegment[] initialize(double center, double span, double rbw, WindowType window, int tracePoints, double acqSpan, double acqSampleRate, DetectorType detector, int numActualSamplesPerTune, out double actualRBW, [MarshalAs(UnmanagedType.U1)] bool enquiryOnly, [MarshalAs(UnmanagedType.U1)] bool enableVBW, double vbw, int numActualCisprAcqs)
		{
			StepSegment[] rval;
			int count;

			if (pSS == null)
			{
				pSS = DspLibrary.SteppedSpectrum.Create();
				m_instanceNumber = ++m_instanceCounter;
			}

			try
			{
				count = DspLibrary.SteppedSpectrum.Plan(pSS, center, span, rbw, (DspLibrary.WindowType) window, tracePoints, acqSpan, acqSampleRate,
					(DspLibrary.DetectorType) detector, numActualSamplesPerTune, numActualCisprAcqs, enableVBW, vbw, out actualRBW);
			}
			catch (Exception e)
			{
				throw DSPLException.Wrap(e);
			}

			rval = new StepSegment[count];
			for (int i = 0; i < count; i++)
			{
				StepSegment segment = new StepSegment();
				DspLibrary.SteppedSpectrum.GetSegment(pSS, i, out segment.center, out segment.span, out segment.samples, out segment.points, out segment.offset);
				rval[i] = segment;
			}

			m_centerF = center;
			m_span = span;
			m_rbw = rbw;
			m_window = window;
			m_tracePoints = tracePoints;
			m_acqSpan = acqSpan;
			m_acqSampleRate = acqSampleRate;
			m_detector = detector;
			m_numActualSamplesPerTune = numActualSamplesPerTune;
			m_vbwEnabled = enableVBW;
			m_vbw = vbw;
			m_actualRBW = actualRBW;
			m_segments = rval;
			m_initialized = true;

			if (!enquiryOnly && m_vecCplx32 == null)
			{
				m_vecCplx32 = DspLibrary.VecCplx32_New(0);
				m_vecReal32 = DspLibrary.VecReal32_New(0);
				m_vecReal32_2 = DspLibrary.VecReal32_New(0);
			}

			return rval;
		}

		/// <summary>
		/// Spectrum of one step with the planned detector, from iqIn starting at offset, in dBm;
		/// sceFactor is the correction that turns a marker reading into noise density (dBm/Hz).
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool ComputeSpectrumSegment(int index, int offset, IQArray iqIn, FloatArray spectrumOut, out double sceFactor)
		{
			CheckBuffers();
			try
			{
				Helper.CopyIQ32(iqIn, m_vecCplx32, offset, iqIn.Count - offset);
				DspLibrary.SteppedSpectrum.Compute(pSS, index, m_vecCplx32, m_vecReal32, out sceFactor);
			}
			catch (Exception e)
			{
				throw DSPLException.Wrap(e);
			}
			Helper.CopyFloat(m_vecReal32, spectrumOut);
			return true;
		}

		/// <summary>
		/// Transforms one view (chunk) of a step's IQ; the traces then take their points from it with
		/// ComputePartialSpectrumSegmentWithDetector.
		/// </summary>
		public unsafe void ComputeSpectrumSegmentNoDetector(int index, int view, IQArray iqIn, out double rbwProduced)
		{
			CheckBuffers();
			try
			{
				Helper.CopyIQ32(iqIn, m_vecCplx32);
				DspLibrary.SteppedSpectrum.ComputeView(pSS, index, view, m_vecCplx32, out rbwProduced);
			}
			catch (Exception e)
			{
				throw DSPLException.Wrap(e);
			}
		}

		/// <summary>
		/// Detects the view into the step's points for one trace and adds it to that trace's
		/// records (views and CISPR data sets); spectrumOut receives the result so far.
		/// </summary>
		public unsafe void ComputePartialSpectrumSegmentWithDetector(int index, int view, int traceIndex, int cisprDataSetIndex, FloatArray spectrumOut, DetectorType detector)
		{
			CheckBuffers();
			try
			{
				DspLibrary.SteppedSpectrum.DetectView(pSS, index, view, traceIndex, cisprDataSetIndex, (DspLibrary.DetectorType) detector, m_vecReal32);
			}
			catch (Exception e)
			{
				throw DSPLException.Wrap(e);
			}
			Helper.CopyFloat(m_vecReal32, spectrumOut);
		}

		/// <summary>
		/// The trace's combined result over all its records; the next record starts a new result.
		/// The spectrum measurement finalizes even when no chunk of the record could be read: with
		/// no step planned yet there is nothing to finalize, and spectrumOut is left as it is.
		/// </summary>
		public unsafe void FinalizeSpectrumSegmentWithDetector(int index, int traceIndex, FloatArray spectrumOut, DetectorType detector)
		{
			if (pSS == null || m_vecReal32_2 == null)
			{
				return;
			}
			try
			{
				DspLibrary.SteppedSpectrum.FinalizeTrace(pSS, index, traceIndex, (DspLibrary.DetectorType) detector, m_vecReal32_2);
			}
			catch (Exception e)
			{
				throw DSPLException.Wrap(e);
			}
			Helper.CopyFloat(m_vecReal32_2, spectrumOut);
		}

		/// <summary>
		/// dB added to a marker reading to give noise density in dBm/Hz for the last spectrum.
		/// </summary>
		public unsafe double NoiseMarkerCorrection
		{
			get
			{
				if (pSS == null)
				{
					throw new InvalidOperationException("SteppedSpectrumMCpp is not initialized");
				}
				try
				{
					return DspLibrary.SteppedSpectrum.NoiseMarkerCorrection(pSS);
				}
				catch (Exception e)
				{
					throw DSPLException.Wrap(e);
				}
			}
		}

		private unsafe void CheckBuffers()
		{
			if (pSS == null || m_vecCplx32 == null)
			{
				throw new InvalidOperationException("SteppedSpectrumMCpp is not initialized for a measurement");
			}
		}

		public unsafe void ReleaseNativeResources()
		{
			if (!m_disposed)
			{
				DspLibrary.SteppedSpectrum.Destroy(pSS);
				DspLibrary.VecCplx32_Delete(m_vecCplx32);
				DspLibrary.VecReal32_Delete(m_vecReal32);
				DspLibrary.VecReal32_Delete(m_vecReal32_2);
				if (m_vecReal32Array != null)
				{
					DspLibrary.free(m_vecReal32Array);
				}
				pSS = null;
				m_vecCplx32 = null;
				m_vecReal32 = null;
				m_vecReal32_2 = null;
				m_vecReal32Array = null;
				m_initialized = false;
				m_disposed = true;
			}
		}
	}
}
