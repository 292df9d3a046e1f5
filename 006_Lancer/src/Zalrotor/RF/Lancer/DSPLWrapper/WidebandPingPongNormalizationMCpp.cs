/*
 * Holds native pointers to a wideband ping-pong normalization object and its vectors:
 * coefficients, real samples for two channels, two complex sets per channel, and averaged and
 * per-set frequency responses. Save and load both pass that object pointer to NativeModule, and
 * disposal hands release to ReleaseNative.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.Lancer.DSPLWrapper { 
	public partial class WidebandPingPongNormalizationMCpp : IDisposable {
	
	private bool m_disposed;
	private unsafe DspLibrary.WidebandPingPongNormalization* m_pDspl;
	private unsafe DspLibrary.VecUInt32* m_vectorCoeff;
	private unsafe DspLibrary.VecReal32* m_vectorChanAData;
	private unsafe DspLibrary.VecReal32* m_vectorChanBData;
	private unsafe DspLibrary.VecCplx64* m_vectorChanA1;
	private unsafe DspLibrary.VecCplx64* m_vectorChanB1;
	private unsafe DspLibrary.VecCplx64* m_vectorChanA2;
	private unsafe DspLibrary.VecCplx64* m_vectorChanB2;
	private unsafe DspLibrary.VecReal64* m_responseFreq;
	private unsafe DspLibrary.VecReal64* m_responseAvgMag;
	private unsafe DspLibrary.VecReal64* m_responseAvgPha;
	private unsafe DspLibrary.VecReal64* m_responseMag1;
	private unsafe DspLibrary.VecReal64* m_responsePha1;
	private unsafe DspLibrary.VecReal64* m_responseMag2;
	private unsafe DspLibrary.VecReal64* m_responsePha2;

	/// <summary>
	/// Forwards to the five-argument overload with both trailing doubles set to 0.0.
	/// </summary>
	public void Apply(int[] coeff, int dataBits, int filterTaps) {
		this.Apply(coeff, dataBits, filterTaps, 0.0, 0.0);
	}

	public unsafe void SaveChannelResp() {
		NativeModule.SaveChannelResponse(this.m_pDspl);
	}

	public unsafe void LoadChannelResp() {
		NativeModule.LoadChannelResponse(this.m_pDspl);
	}

	/// <summary>
	/// Only a true argument calls ReleaseNative; false is a no-op.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool e) {
		if (e) {
			this.ReleaseNative();
			return;
		}
	}

	/// <summary>
	/// SuppressFinalize runs after release so the GC skips finalization of this object.
	/// </summary>
	public void Dispose() {
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}}
