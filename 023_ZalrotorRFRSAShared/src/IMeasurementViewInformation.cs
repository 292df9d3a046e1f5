namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Information about a specific view within a measurement.
	/// </summary>
	public interface IMeasurementViewInformation
	{
		/// <summary>
		/// The identifier of the measurement.
		/// </summary>
		string MeasurementIdentifier { get; }

		/// <summary>
		/// The view identifier within the measurement.
		/// </summary>
		int ViewIdentifier { get; }

		/// <summary>
		/// The name to display to the user.
		/// </summary>
		string DisplayName { get; }

		/// <summary>
		/// An icon for this measurement view.
		/// </summary>
		System.Drawing.Icon DisplayIcon { get; }

		/// <summary>
		/// The category this view belongs in.
		/// </summary>
		string Category { get; }

		/// <summary>
		/// True if this is the default view.
		/// </summary>
		bool Default { get; }
	}
}
