namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR {
	using System;
	using System.IO;
	using Zalrotor.RF.Lancer.DSPLWrapper;
	using Zalrotor.RF.RSA.Shared;

	unsafe public class ACPRDSP : IDisposable
	{
		sbyte* filename;
		DspLibrary.ACLR *pAcprDsp = null;
		DspLibrary.VecCplx32* vecCplx32 = null;
		DspLibrary.VecReal32* vecReal32 = null;

		/// <summary>
		/// The pointer is set to null after Destroy, so a second Dispose call skips Destroy and
		/// never releases the native object twice.
		/// </summary>
		void ShutDown() 
		{
            if (pAcprDsp != null)
            {
                DspLibrary.ACLR.Destroy(pAcprDsp);
                DspLibrary.VecCplx32_Delete(vecCplx32);
                DspLibrary.VecReal32_Delete(vecReal32);
                pAcprDsp = null;
                vecCplx32 = null;
                vecReal32 = null;
            }
		}
		/// <summary>
		/// The native object is made with the wrapper, so the guard factor can be read before the first
		/// Initialize.
		/// </summary>
		public ACPRDSP()
		{
			pAcprDsp = DspLibrary.ACLR.Create();
			vecCplx32 = DspLibrary.VecCplx32_New(0);
			vecReal32 = DspLibrary.VecReal32_New(0);
		}

		/// <summary>
		/// Plans the measurement for the channels (offsets from center, bandwidths, per-channel RBW,
		/// VBW (0 when off), filter, chip rate, roll-off and status 1 active / 0 inactive) and the
		/// trace of tracePoints from start to stop, acquired in segments no wider than maxSpan at
		/// 1/sampleTime; dataSamples receives the IQ samples of one block.
		/// </summary>
		public ACPRSegment[] Initialize(FloatArray offsets, FloatArray bandwidths, FloatArray rbws, FloatArray vbws,
			ACPRFilterType[] filters, FloatArray chipRates, FloatArray rrcRolloffs, ShortArray channelStatuses,
			double center, float sampleTime, float maxSpan, double start, double stop, int tracePoints,
			int averages, int impedance, out int dataSamples)
		{
			int n = offsets.Count;
			DspLibrary.VecReal32* vOffsets = DspLibrary.VecReal32_New(0);
			DspLibrary.VecReal32* vBandwidths = DspLibrary.VecReal32_New(0);
			DspLibrary.VecReal32* vRbws = DspLibrary.VecReal32_New(0);
			DspLibrary.VecReal32* vVbws = DspLibrary.VecReal32_New(0);
			DspLibrary.VecInt32* vFilters = DspLibrary.VecInt32_New(n);
			DspLibrary.VecReal32* vChipRates = DspLibrary.VecReal32_New(0);
			DspLibrary.VecReal32* vRolloffs = DspLibrary.VecReal32_New(0);
			DspLibrary.VecInt16* vStatuses = DspLibrary.VecInt16_New(0);
			try
			{
				Helper.CopyFloat(offsets, vOffsets);
				Helper.CopyFloat(bandwidths, vBandwidths);
				Helper.CopyFloat(rbws, vRbws);
				Helper.CopyFloat(vbws, vVbws);
				Helper.CopyFloat(chipRates, vChipRates);
				Helper.CopyFloat(rrcRolloffs, vRolloffs);
				Helper.CopyShort(channelStatuses, vStatuses);
				DspLibrary.VecInt32_Zero(vFilters, n);
				for (int i = 0; i < n; i++)
				{
					*DspLibrary.VecInt32_Ptr(vFilters, i) = (int) filters[i];
				}

				int count = DspLibrary.ACLR.Initialize(pAcprDsp, vOffsets, vBandwidths, vRbws, vVbws, vFilters, vChipRates,
					vRolloffs, vStatuses, center, sampleTime, maxSpan, start, stop, tracePoints, averages, impedance, out dataSamples);
				ACPRSegment[] segments = new ACPRSegment[count];
				for (int i = 0; i < count; i++)
				{
					ACPRSegment segment = new ACPRSegment();
					DspLibrary.ACLR.GetSegment(pAcprDsp, i, out segment.center, out segment.samples, out segment.points, out segment.offset);
					segments[i] = segment;
				}
				return segments;
			}
			catch (Exception e)
			{
				throw DSPLException.Wrap(e);
			}
			finally
			{
				DspLibrary.VecReal32_Delete(vOffsets);
				DspLibrary.VecReal32_Delete(vBandwidths);
				DspLibrary.VecReal32_Delete(vRbws);
				DspLibrary.VecReal32_Delete(vVbws);
				DspLibrary.VecInt32_Delete(vFilters);
				DspLibrary.VecReal32_Delete(vChipRates);
				DspLibrary.VecReal32_Delete(vRolloffs);
				DspLibrary.VecInt16_Delete(vStatuses);
			}
		}

		/// <summary>Adds one acquisition of the segment, taken with the input off, to its noise floor.</summary>
		public void SetNoiseVector(int segment, IQArray iq)
		{
			Helper.CopyIQ32(iq, vecCplx32);
			try
			{
				DspLibrary.ACLR.SetNoiseVector(pAcprDsp, segment, vecCplx32);
			}
			catch (Exception e)
			{
				throw DSPLException.Wrap(e);
			}
		}

		/// <summary>Adds one block of the segment to its average; true once the average is complete.</summary>
		public bool AddData(int segment, IQArray iq)
		{
			Helper.CopyIQ32(iq, vecCplx32);
			try
			{
				return DspLibrary.ACLR.AddData(pAcprDsp, segment, vecCplx32);
			}
			catch (Exception e)
			{
				throw DSPLException.Wrap(e);
			}
		}

		/// <summary>The segment's trace points in dBm.</summary>
		public void GetSpectrum(int segment, FloatArray spectrum)
		{
			try
			{
				DspLibrary.ACLR.GetSpectrum(pAcprDsp, segment, vecReal32);
			}
			catch (Exception e)
			{
				throw DSPLException.Wrap(e);
			}
			Helper.CopyFloat(vecReal32, spectrum);
		}

		/// <summary>Each channel's power in watts, in the order of Initialize's channels.</summary>
		public void GetPower(FloatArray power)
		{
			try
			{
				DspLibrary.ACLR.GetPower(pAcprDsp, vecReal32);
			}
			catch (Exception e)
			{
				throw DSPLException.Wrap(e);
			}
			Helper.CopyFloat(vecReal32, power);
		}

		public void SetAverageCount(int n)
		{
			DspLibrary.ACLR.SetAverageCount(pAcprDsp, n);
		}

		public void ResetAveraging()
		{
            // The null check lets averaging be reset before the native object exists, or after
            // shutdown, without calling into the library.
            if (pAcprDsp != null)
            {
                DspLibrary.ACLR.ResetAveraging(pAcprDsp);
            }
		}
		
		public float GetRBWGuardFactor()
		{
			float retVal = DspLibrary.ACLR.GetRBWGuardFactor(pAcprDsp);
			return retVal;
		}
		void ClearLog()
		{
			FileInfo fi = null;
			fi = new FileInfo(new string(filename));
			fi.Delete();
		}
		void LogCommand(sbyte* command)
		{
			StreamWriter sw = null;
			sw = new StreamWriter(new string(filename),true);
			sw.WriteLine(new string(command));
			sw.Close();
		}
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ShutDown();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
	}
}
