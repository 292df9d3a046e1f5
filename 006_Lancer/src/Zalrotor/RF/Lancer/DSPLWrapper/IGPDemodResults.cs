using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DSPLWrapper
{
	/// <summary>
	/// Interface to retrieve results of a General Purpose demodulation
	/// </summary>
	public interface IGPDemodResults
	{        
		/// <summary>
		/// Retrieves the Scalar Results of the Demodulation operation
		/// </summary>
		void GetScalarResults(GPDemodScalarResults scalarResults);

		/// <summary>
		/// Retrieves the I/Q data at the result points for the General Purpose demodulation Operation
		/// </summary>
		/// <param name="iqOut">The array that contains the Complex I/Q Data Returned</param>
		void GetIQAtResultPoints(IQArray iqOut);

		/// <summary>
		/// Retrieves the Reference I/Q data at the result points for the General Purpose demodulation Operation
		/// </summary>
		/// <param name="iqOut">The array that contains the Complex I/Q Data Returned</param>
		void GetRefIQAtResultPoints(IQArray iqOut);

		/// <summary>
		/// Retrieves the EVM results at the Symbols of the General Purpose demodulation Operation at the resolution
		/// of 1 sample per symbol
		/// </summary>
		/// <param name="out">The data containing the EVM results measured at Symbols</param>
		void GetEVMAtSamples(FloatArray @out);

		/// <summary>
		/// Retrieves the Magnitude Error results at the Symbols of the General Purpose demodulation Operation at the resolution
		/// of 1 sample per symbol
		/// </summary>
		/// <param name="out">The data containing the Magnitude Error measured at Symbols</param>
		void GetMagErrorAtSamples(FloatArray @out);

		/// <summary>
		/// Retrieves the Phase Error results at the Symbols of the General Purpose demodulation Operation at the resolution
		/// of 1 sample per symbol
		/// </summary>
		/// <param name="out">The data containing the Phase Error measured at Symbols</param>
		void GetPhaseErrorAtSamples(FloatArray @out);

		/// <summary>
		/// Retrieves the Symbols Decoded by the General Purpose demodulation Operation
		/// </summary>
		/// <param name="symbolsOut">The container to hold the decoded symbols</param>
		void GetDecodedSymbols(ShortArray symbolsOut);

        /// <summary>
        /// Retrieves the Time Offset in seconds as a result of the demodulation
        /// </summary>
        /// <returns>Returns the Time Offset in seconds</returns>
        double GetTimeOffsetSeconds();
	} 
}
