namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Internal use only interface with which to interact with the parameters
	/// held by an analysis object.
	/// </summary>
	public interface IAnalysisParametersInternal
	{
		/// <summary>
		/// Sets the controlling IDataSource object for the Run/Suspend/Resume/Abort parameters.
		/// NOTE: Calling this method with a null argument will leave the analysis in a state
		/// where it will not be possible to execute any of the above state commands and will
		/// result in an exception.
		/// </summary>
		/// <param name="source"></param>
		void SetDataSource(IDataSource source);

		/// <summary>
		/// Add the given measurement to this analysis' parameters.
		/// </summary>
		/// <param name="measurement"></param>
		void AddMeasurement(IMeasurementInternal measurement);

		/// <summary>
		/// Remove the given measurement from this analysis' parameters.
		/// </summary>
		/// <param name="measurement"></param>
		void RemoveMeasurement(IMeasurementInternal measurement);

		/// <summary>
		/// Sets the primary measurement.
		/// </summary>
		/// <param name="primaryMeasurement"></param>
		void PrimaryMeasurementChanged(IMeasurementInternal primaryMeasurement);
	}
}
