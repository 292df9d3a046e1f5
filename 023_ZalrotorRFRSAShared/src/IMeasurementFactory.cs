using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Creates/destroys new instances of a measurement.
	/// </summary>
	public interface IMeasurementFactory : IDisposable
	{
		/// <summary>
		/// Query the supported measurement views.
		/// </summary>
		IMeasurementViewInformation[] SupportedMeasurementViews { get; }

		/// <summary>
		/// The name of this measurement.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Creates the state for the specified analysis id.
		/// </summary>
		/// <param name="analysisId"></param>
		void CreateState(Identifier analysisId);

		/// <summary>
		/// Creates the state for the specified analysis id.
		/// </summary>
		/// <param name="analysisId"></param>
		void DisposeState(Identifier analysisId);

		/// <summary>
		/// Initializes the factory.
		/// </summary>
		/// <param name="system"></param>
		void Initialize(IRSASystem system);

		/// <summary>
		/// Creates a new plugin
		/// </summary>
		/// <param name="analysis">The owner of the measurement.</param>
		/// <param name="measurementIdentifier">The identifier of this measurement.</param>
		/// <returns>The new measurement instance.</returns>
		IMeasurementInternal CreateMeasurement(IAnalysis analysis, string measurementIdentifier);

		/// <summary>
		/// Creates a new measurement view for the given view id.
		/// </summary>
		/// <param name="measurement">The owner of the measurement view.</param>
		/// <param name="viewIdentifier">The identifier of this view.</param>
		/// <returns>The new measurement view instance.</returns>
		RSAView CreateMeasurementView(IMeasurement measurement, int viewIdentifier);

		/// <summary>
		/// Adds configuration info.
		/// </summary>
		/// <param name="analysisId">The identifier of the analysis object.</param>
		/// <param name="writer">XMLTextWriter.</param>
		/// <param name="saveWhat">What to save.</param>
		void Save(Identifier analysisId, System.Xml.XmlWriter writer, SaveSubset saveWhat);

		/// <summary>
		/// Restore from configuration info.
		/// </summary>
		/// <param name="analysisId">The identifier of the analysis object.</param>
		/// <param name="reader">XMLTextReader.</param>
		/// <param name="restoreWhat">What to restore.</param>
		void Restore(Identifier analysisId, System.Xml.XmlReader reader, SaveSubset restoreWhat);

		/// <summary>
		/// Default.
		/// </summary>
		/// <param name="analysisId">The identifier of the analysis object.</param>
		/// <param name="defaultWhat">What to default.</param>
		void Default(Identifier analysisId, SaveSubset defaultWhat);
	}
}
