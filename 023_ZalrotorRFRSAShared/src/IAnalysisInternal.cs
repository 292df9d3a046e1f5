using System;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// IAnalysis, IAnalysisParameters.
	/// </summary>
	[Savable]
	public interface IAnalysisInternal : IAnalysis, IDisposable
	{
		/// <summary>
		/// Gets or sets whether or not this is the primary Analysis.
		/// </summary>
		bool PrimaryAnalysis { set; get;}

		/// <summary>
		/// Gets the Measurements currently associated with this Analysis.  
		/// If only one Measurement is supported (not multiple), than the 
		/// first item in the array will be the only one with data.
		/// </summary>
		IMeasurementInternal[] Measurements { get; }
		
		/// <summary>
		/// Gets an identifier string that indicates which measurement is considered the primary measurement.
		/// </summary>
		string PrimaryMeasurement { get; }

		/// <summary>
		/// Gets or sets whether or not this Analysis is being disposed.
		/// </summary>
		bool Disposing { set; get;}
		
		/// <summary>
		/// Sets the Identifier for this Analysis.
		/// </summary>
		/// <param name="id"></param>
		void SetIdentifier(Identifier id);

		/// <summary>
		/// Sets the index for this Analysis (used to create plugin name).
		/// </summary>
		/// <param name="index"></param>
		void SetIndex(int index);

		/// <summary>
		/// Provides the Analysis with an interface to use to revert from operation states
		/// (ex going from run to idle)
		/// </summary>
		/// <param name="sysParameters"></param>
		void SetSystemParameters(IAnalysisParameters sysParameters);

		/// <summary>
		/// Tells the Analysis to complete it's initialize state.
		/// For accumulated initialization when more than one
		/// applies.
		/// </summary>
		void Initialize();

		/// <summary>
		/// Tells Analysis that creation is complete and AnalysisSystem will initialize it now
		/// </summary>
		void CreationComplete();

		/// <summary>
		/// Connects the specified AcquisitionSource to this Analysis (in essense, it
		/// gives the analysis access to the Source so it can use its data)
		/// </summary>
		/// <param name="src"></param>
		void ConnectAcquisitionSource(IAcquisitionSourceInternal src);

		/// <summary>
		/// Disconnects the specified AcquisitionSource from this Analysis
		/// </summary>
		/// <param name="src"></param>
		void DisconnectAcquisitionSource(IAcquisitionSourceInternal src);

		/// <summary>
		/// Add the given measurement to the analysis.
		/// </summary>
		/// <param name="measurement"></param>
		/// <param name="finishCreateDelegate"></param>
		/// <param name="makePrimary"></param>
		/// <param name="defaulting"></param>
		void AddMeasurement(IMeasurementInternal measurement, AddRemoveMeasurement finishCreateDelegate, bool makePrimary, bool defaulting);

		/// <summary>
		/// Tells the Analysis to remove a Measurement.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="finishRemoveDelegate"></param>
		void RemoveMeasurement(MeasurementAddRemoveRequest request, AddRemoveMeasurement finishRemoveDelegate);

		/// <summary>
		/// Sets which measurement is the "primary" measurement.  Only the primary measurement can 
		/// be linked to other analysis.
		/// </summary>
		/// <param name="measurementIdentifier"></param>
		void SetPrimaryMeasurement(string measurementIdentifier);

		/// <summary>
		/// Gets the measurement associated with the specified identifier
		/// </summary>
		/// <param name="measurementIdentifier"></param>
		/// <returns></returns>
		IMeasurementInternal GetMeasurement(string measurementIdentifier);

		/// <summary>
		/// Add configuration info.
		/// </summary>
		/// <param name="writer">XMLTextWriter</param>
		/// <param name="saveWhat">What to save</param>
		void Save(System.Xml.XmlWriter writer, SaveSubset saveWhat);

		/// <summary>
		/// Restore from configuration info.
		/// </summary>
		/// <param name="reader">XMLTextReader</param>
		/// <param name="restoreWhat">What to restore</param>
		void Restore(System.Xml.XmlReader reader, SaveSubset restoreWhat);

		/// <summary>
		/// Default.
		/// </summary>
		/// <param name="defaultWhat">What to default</param>
		void Default(SaveSubset defaultWhat);

		/// <summary>
		/// fired when the value of PrimaryAnalysis is changed
		/// </summary>
		event EventHandler PrimaryAnalysisChanged;
	}
}
