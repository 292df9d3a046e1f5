/*
 * Calls the native normalization designer held by this class and frees its native state. Apply
 * passes the class's averaged response vectors (frequency, magnitude and phase) to the designer.
 * The designer fills a native unsigned 32-bit vector with the coefficients, which are then copied
 * into the caller's integer array. ReleaseNative frees every native object and vector once,
 * guarded by m_disposed, and nulls all the handles.
 */
using System;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.Lancer.DSPLWrapper {
	public partial class WidebandPingPongNormalizationMCpp {

	/// <summary>
	/// Designs the normalization filter for the averaged channel response into coeff (filterTaps
	/// signed dataBits-bit integers); magOffset dB is added to the response and delay seconds taken
	/// out of its phase.
	/// </summary>
	public unsafe void Apply(int[] coeff, int dataBits, int filterTaps, double magOffset, double delay) {
		try {
			DspLibrary.WidebandPingPongNormalization.Design(this.m_pDspl, this.m_vectorCoeff, dataBits, filterTaps,
				this.m_responseFreq, this.m_responseAvgMag, this.m_responseAvgPha, magOffset, delay);
		}
		catch (Exception e) {
			throw DSPLException.Wrap(e);
		}
		// Copies only as many coefficients as both the native vector and coeff hold. For example,
		// 64 designed taps into a 32-element array copies 32, and elements beyond the copied count
		// keep their old values.
		int n = Math.Min(coeff.Length, DspLibrary.VecUInt32_Count(this.m_vectorCoeff));
		for (int i = 0; i < n; i++) {
			// unchecked reinterprets the 32-bit pattern without an overflow check, so 0xFFFFFFFF
			// becomes -1. This turns the native unsigned values back into signed coefficients.
			coeff[i] = unchecked((int)DspLibrary.VecUInt32_Item(this.m_vectorCoeff, i));
		}
	}

	private unsafe void ReleaseNative() {
		// The flag makes a repeated release do nothing, so no native object is destroyed twice.
		if (!this.m_disposed) {
			DspLibrary.WidebandPingPongNormalization.Destroy(this.m_pDspl);
			DspLibrary.VecUInt32_Delete(this.m_vectorCoeff);
			DspLibrary.VecReal32_Delete(this.m_vectorChanAData);
			DspLibrary.VecReal32_Delete(this.m_vectorChanBData);
			DspLibrary.VecCplx64_Delete(this.m_vectorChanA1);
			DspLibrary.VecCplx64_Delete(this.m_vectorChanB1);
			DspLibrary.VecCplx64_Delete(this.m_vectorChanA2);
			DspLibrary.VecCplx64_Delete(this.m_vectorChanB2);
			DspLibrary.VecReal64_Delete(this.m_responseFreq);
			DspLibrary.VecReal64_Delete(this.m_responseAvgMag);
			DspLibrary.VecReal64_Delete(this.m_responseAvgPha);
			DspLibrary.VecReal64_Delete(this.m_responseMag1);
			DspLibrary.VecReal64_Delete(this.m_responsePha1);
			DspLibrary.VecReal64_Delete(this.m_responseMag2);
			DspLibrary.VecReal64_Delete(this.m_responsePha2);
			this.m_pDspl = null;
			this.m_vectorCoeff = null;
			this.m_vectorChanAData = this.m_vectorChanBData = null;
			this.m_vectorChanA1 = this.m_vectorChanB1 = this.m_vectorChanA2 = this.m_vectorChanB2 = null;
			this.m_responseFreq = this.m_responseAvgMag = this.m_responseAvgPha = null;
			this.m_responseMag1 = this.m_responsePha1 = this.m_responseMag2 = this.m_responsePha2 = null;
			this.m_disposed = true;
		}
	}
}}
