using System;
using System.Collections.Generic;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// IAnalysisPlugins.
	/// </summary>
    [Savable]
	public interface IAnalysisPlugins
	{
		/// <summary>
		/// Creates a new view for the specified measurement of the specified analysis.
		/// Currently support only 1 view type per measurement.  In the future we 
		/// can add other types of views and a viewIdentifier parameter.
		/// </summary>
		/// <param name="analysisIdentifier"></param>
		/// <param name="measurementIdentifier"></param>
		/// <param name="viewIdentifier"></param>
		RSAView CreateMeasurementView(Identifier analysisIdentifier, string measurementIdentifier, int viewIdentifier);

		/// <summary>
		/// Gets a specific analysis instance based on object's internal stored Plugin identifier.
		/// </summary>
		/// <param name="identifier">Plugin Identifier used to create this plugin.</param>
		/// <returns>Plugin object referenced by the specified Plugin identifier.</returns>
		IAnalysis GetAnalysisInstance(Identifier identifier);

		/// <summary>
		/// Gets a specific analysis instance based on object's internal stored Plugin type and 
		/// index in the list of type.
		/// </summary>
		/// <param name="analysisType">Type of plugin.</param>
		/// <param name="indexInType">Index in type list.</param>
		/// <returns>Plugin object referenced using specified type and index.</returns>
		IAnalysis GetAnalysisInstance(string analysisType, int indexInType);

		/// <summary>
		/// Gets the specified measurement from the specified analysis instance.
		/// </summary>
		/// <param name="analysisId"></param>
		/// <param name="measurementId"></param>
		/// <returns></returns>
		IMeasurement GetMeasurement(Identifier analysisId, string measurementId);

		/// <summary>
		/// Gets the specified measurement from the specified analysis instance.
		/// </summary>
		/// <param name="analysisType"></param>
		/// <param name="indexInType"></param>
		/// <param name="measurementId"></param>
		/// <returns></returns>
		IMeasurement GetMeasurement(string analysisType, int indexInType, string measurementId);

		/// <summary>
		/// Gets the "save trace" file extension for the selected measurement.
		/// </summary>
		/// <param name="analysisId">The analysis identifier the selected measurement belongs to.</param>
		/// <param name="measurementId">The selected measurement identifier.</param>
		/// <returns>The trace file extension string.</returns>
		string GetSaveTraceFileExtension(Identifier analysisId, string measurementId);

		/// <summary>
		/// Gets the "recall trace" file extension for the selected analysis.
		/// </summary>
		/// <param name="analysisId">The analysis identifier the selected measurement/view belongs to.</param>
		/// <returns>The trace file extension string.</returns>
		string GetRecallTraceFileExtension(Identifier analysisId);

		/// <summary>
		/// Add configuration information to an XMLTextWriter.
		/// </summary>
		/// <param name="writer">XMLTextWriter.</param>
		/// <param name="saveWhat">What to save</param>
		void Save(System.Xml.XmlWriter writer, SaveSubset saveWhat);

		/// <summary>
		/// Restore configuration information.
		/// </summary>
		/// <param name="reader">XMLTextReader.</param>
		/// <param name="restoreWhat">What to restore.</param>
		void Restore(System.Xml.XmlReader reader, SaveSubset restoreWhat);

		/// <summary>
		/// Default configuration information.
		/// </summary>
		/// <param name="defaultWhat">What to default.</param>
		void Default(SaveSubset defaultWhat);

		/// <summary>
		/// List of all analysis that the PluginManager has loaded.
		/// </summary>
		IAnalysisMeasurementsInformation[] AvailableAnalyses { get; }

		/// <summary>
		/// List of all instantiated analysis sessions.
		/// </summary>
		Identifier[] InstantiatedAnalyses { get; }

		/// <summary>
		/// Gets or sets the active analysis.  An identifier with a null value
		/// indicates that no analysis is currently active.
		/// </summary>
		Identifier ActiveAnalysis { get; set; }

        /// <summary>
        /// Exports data from the selected analysis type to a file (CSV, XML, or CSV_No_Metadata)
        /// </summary>
        /// <param name="fileName">Name of the file</param>
        /// <param name="exportWhat">Boundaries of data to export</param>
        /// <param name="format">The export format.</param>
        void Export(string fileName, SaveSubset exportWhat, ExportFormat format);

		/// <summary>
		/// Run POST on the specified Analysis type
		/// </summary>
		/// <param name="analysisType">The type of analysis to run POST on</param>
		/// <returns>true if POST is successful, false otherwise.</returns>
		bool RunPOST(string analysisType);

		/// <summary>
		/// Gets the static information for the specified analysis
		/// </summary>
		/// <param name="analysisType">The analysis type</param>
		/// <returns>The static information</returns>
		IAnalysisMeasurementsInformation GetAnalysisInformation(string analysisType);
	}
}
