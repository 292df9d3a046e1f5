/*
 * Writes IQ samples to a file through a native writer object. The constructor opens the writer on
 * the file name and allocates one empty native complex-float vector. Each WriteFile refills that
 * vector with a slice of the caller's samples and passes it to the writer. ReleaseNative destroys
 * both native objects.
 */
using System;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper {
	public partial class VSAFileWriterWrapper {

	public unsafe VSAFileWriterWrapper(string fileName) {
		this.m_meas = DspLibrary.VSAFileWriter.Create(fileName);
		this.m_input = DspLibrary.VecCplx32_New(0);
	}

	/// <summary>
	/// Writes count samples of data from start, with their center and sampling frequencies.
	/// </summary>
	public unsafe void WriteFile(double centerFreq, double samplingFreq, IQArray data, int start, int count) {
		// Copies count samples starting at start into the same native vector on every call,
		// replacing the previous call's contents.
		Helper.CopyIQ32(data, this.m_input, start, count);
		try {
			DspLibrary.VSAFileWriter.Write(this.m_meas, centerFreq, samplingFreq, this.m_input);
		}
		catch (Exception e) {
			throw DSPLException.Wrap(e);
		}
	}

	private unsafe void ReleaseNative() {
		DspLibrary.VSAFileWriter.Destroy(this.m_meas);
		DspLibrary.VecCplx32_Delete(this.m_input);
		// Both handles are nulled after release so no stale native pointer stays in the fields.
		this.m_meas = null;
		this.m_input = null;
	}
}}
