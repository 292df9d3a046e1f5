namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Analysis specific information
	/// </summary>
	public interface IAnalysisMeasurementsInformation : IAnalysisInformation
	{
		/// <summary>
		/// Information about all the supported measurements
		/// </summary>
		IMeasurementViewInformation[] MeasurementViews { get; }
	}
}
