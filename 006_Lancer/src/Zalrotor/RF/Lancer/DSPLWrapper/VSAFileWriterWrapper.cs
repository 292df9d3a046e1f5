/*
 * Wraps native pointers to a VSA file writer and a complex input vector, and hands their release
 * to ReleaseNative on dispose.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Zalrotor.RF.Lancer.DSPLWrapper { 
	public partial class VSAFileWriterWrapper : IDisposable {
	
	private unsafe DspLibrary.VSAFileWriter* m_meas;
	private unsafe DspLibrary.VecCplx32* m_input;

	/// <summary>
	/// Passing false does nothing here.
	/// </summary>
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool e) {
		if (e) {
			this.ReleaseNative();
			return;
		}
	}

	public void Dispose() {
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}}
