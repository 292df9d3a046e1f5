namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// An interface for accessing analysis features related to diagnostics.
	/// </summary>
	public interface IDiagnosticsAnalysisSupport
	{
		/// <summary>
		/// Run POST on the specified Analysis type
		/// </summary>
		/// <param name="analysisType">The type of analysis to run POST on</param>
		/// <returns>true if POST is successful, false otherwise.</returns>
		bool RunPOST(string analysisType);
	}
}
