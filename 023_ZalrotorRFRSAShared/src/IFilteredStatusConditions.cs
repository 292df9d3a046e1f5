using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Represents a subset of the current measurement status conditions.
	/// </summary>
	public interface IFilteredStatusConditions : IDisposable
	{
		/// <summary>
		/// Gets the current conditions.
		/// </summary>
		IStatusCondition[] CurrentConditions { get; }

		/// <summary>
		/// Gets the current conditions as a summary condition.
		/// </summary>
		IStatusCondition CurrentCondition{ get; }

		/// <summary>
		/// Sets a measurement filter app_scpi_status__meas_24may06_a1.doc::15.06.01
		/// </summary>
		/// <param name="measurementId"></param>
		void SetMeasurementFilter(string measurementId);

		/// <summary>
		/// Sets the source filter app_scpi_status__meas_24may06_a1.doc::15.06.01
		/// </summary>
		/// <param name="sourceId"></param>
		void SetSourceFilter(Identifier sourceId);

		/// <summary>
		/// Sets the group filter.
		/// </summary>
		/// <param name="minGroupNumber"></param>
		/// <param name="maxGroupNumber"></param>
		void SetGroupFilter(int minGroupNumber, int maxGroupNumber);

		/// <summary>
		/// Fired when the CurrentConditions property changes.
		/// </summary>
		event EventHandler CurrentConditionsChanged;

		/// <summary>
		/// Fired when the CurrentCondition property changes.
		/// </summary>
		event EventHandler CurrentConditionChanged;
	}
}
