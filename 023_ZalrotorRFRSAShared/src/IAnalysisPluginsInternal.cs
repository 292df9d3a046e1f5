using System;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface to the internals of the analysis plugin.
	/// </summary>
	/// <remarks>
	/// The plugin system maintains a list of all available plugins and current
	/// sessions. The plugin system will create and delete plugins as requested.
	/// The startup code will open the first analysis. Each analysis has its own
	/// GUI pages. Each acquisition source has its own GUI pages. The acquisition
	/// source GUI pages are displayed on either the analysis or system GUI pages.
	/// The PA Control will define the possible acquisition sources and the maximum
	/// number of open analysis sessions. PA Control will also determine the place
	/// where the acquisition source GUI pages are displayed.
	/// NOTE: Although each analysis session will control its own GUI pages, ALL GUI
	/// pages can can to Analysis system pages. This enables acquisition sources to
	/// display some of their information on the System GUI pages.
	/// </remarks>
	[Savable]
	public interface IAnalysisPluginsInternal : IAnalysisPlugins
	{
		/// <summary>
		/// Creates an analysis
		/// </summary>
		/// <param name="analysisType">Type of analysis</param>
		/// <param name="identifier">Analysis Identifier</param>
		/// <param name="index">The analysis index</param>
		/// <param name="restoreInstructions"></param>
		/// <param name="initParam">The initialization parameter string.</param>
		/// <returns></returns>
		IAnalysisInternal CreateAnalysis(string analysisType, Identifier identifier, int index, RestoreInstructions restoreInstructions, string initParam);

		/// <summary>
		/// Do Nothing if the PluginState is not defined, else call it's CreateAnalysisFinish method
		/// </summary>
		/// <param name="identifier"></param>
		/// <param name="restoreInstructions"></param>
		/// <returns></returns>
		bool FinishCreateAnalysis(Identifier identifier, RestoreInstructions restoreInstructions);
		

		/// <summary>
		/// Remove the specified analysis.
		/// </summary>
		/// <param name="identifier">Identifier of the measurement to remove</param>
		/// <param name="saveType"></param>
		void RemoveAnalysis(Identifier identifier, SaveType saveType);

		/// <summary>
		/// Connects the specified acquisition source to the specified analysis.
		/// </summary>
		/// <param name="analysisId"></param>
		/// <param name="src"></param>
		void ConnectAcquisitionSource(Identifier analysisId, IAcquisitionSourceInternal src);

		/// <summary>
		/// Disconnects the specified acquisition source to the specified analysis.
		/// </summary>
		/// <param name="analysisId"></param>
		/// <param name="src"></param>
		void DisconnectAcquisitionSource(Identifier analysisId, IAcquisitionSourceInternal src);

		/// <summary>
		/// Adds the specified measurement to the specified analysis.
		/// </summary>
		/// <param name="analysisId">The analysis to modify.</param>
		/// <param name="request">The measurement to add.</param>
		/// <param name="makePrimary">Determines if the measurement becomes the primary measurement.</param>
		/// <returns>The id of the measurement added.</returns>
		Identifier AddMeasurement(Identifier analysisId, MeasurementAddRemoveRequest request, bool makePrimary);

		/// <summary>
		/// Removes the specified measurement from the specified analysis.
		/// </summary>
		/// <param name="analysisId">The analysis to modify.</param>
		/// <param name="request">The measurement to remove.</param>
		/// <returns>A possibly new primary measurment id.</returns>
		Identifier RemoveMeasurement(Identifier analysisId, MeasurementAddRemoveRequest request);

		/// <summary>
		/// Sets which measurement is the "primary" measurement.  Only the primary measurement can 
		/// be linked to other analysis.
		/// </summary>
		/// <param name="analysisId">The analysis to act on.</param>
		/// <param name="primaryMeasurementIdentifier">The measurement to make primary.</param>
		void NewPrimaryMeasurement(Identifier analysisId, string primaryMeasurementIdentifier);

		/// <summary>
		/// This should only be called by the app class.
		/// </summary>
		AnalysisPluginStateCreateDelegate PluginStateCreate { set; }

		/// <summary>
		/// Get the configuration information for the specified analysis
		/// </summary>
		/// <param name="analysisType"></param>
		/// <returns></returns>
		IAnalysisConfiguration GetConfiguration(string analysisType);
	}
}
