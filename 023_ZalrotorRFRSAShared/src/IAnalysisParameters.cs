using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// IAnalysisParameters
	/// </summary>
	public interface IAnalysisParameters
	{
		/// <summary>
		/// Run
		/// </summary>
		IBooleanParameter Run { get; }
		
		/// <summary>
		/// Suspend
		/// </summary>
		IBooleanParameter Suspend { get; }

		/// <summary>
		/// Resume
		/// </summary>
		IBooleanParameter Resume { get; }

		/// <summary>
		/// Abort
		/// </summary>
		IBooleanParameter Abort { get; }

		/// <summary>
		/// Refresh hardware settings
		/// </summary>
		IBooleanParameter RefreshHardwareSettings { get; }

		/// <summary>
		/// ReAnalyse.
		/// </summary>
		void ReAnalyze(ReanalysisSelection which);

		/// <summary>
		/// Reanalyze the specified measurement.
		/// </summary>
		/// <param name="which">The type of reanalysis to be performed</param>
		/// <param name="measurementId">The measurement to reanalyze</param>
		void ReAnalyze(ReanalysisSelection which, string measurementId);

		/// <summary>
		/// Reanalysing.
		/// </summary>
		IReadOnlyBooleanSetting Reanalysing { get; }

		/// <summary>
		/// Free run.
		/// </summary>
		IBooleanParameter FreeRun { get; }
		
		/// <summary>
		/// A collection of ResultsCollection parameters that represent the 
		/// which reside in the analysis display settings.
		/// </summary>
		IResultsCollectionParameter[] ResultsConsumedParameters { get; }

		/// <summary>
		/// Gets the collection of makers.
		/// </summary>
		IMarkers Markers { get; }

		/// <summary>
		/// Gets the status manager
		/// </summary>
		IStatusConditionsManager StatusManager { get; }
	}
}
