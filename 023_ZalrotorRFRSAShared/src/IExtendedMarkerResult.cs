using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// An extended marker result.
	/// </summary>
	public interface IExtendedMarkerResult : IDisposable
	{
		/// <summary>
		/// The name of this result that will be displayed.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The numeric portion of the result.
		/// </summary>
		double Value { get; }

		/// <summary>
		/// Gets the result.
		/// </summary>
		/// <param name="valid">If the function returns, the valid attribute will be true and val will be set.</param>
		/// <param name="val">Assigned result if the call does not throw an exception.</param>
		void GetValue(out bool valid, out double val);

		/// <summary>
		/// The numeric portion of the result.
		/// </summary>
		double DeltaValue { get; }

		/// <summary>
		/// Gets the delta result.
		/// </summary>
		/// <param name="valid">If the function returns, the valid attribute will be true and val will be set.</param>
		/// <param name="val">Assigned result if the call does not throw an exception.</param>
		void GetDeltaValue(out bool valid, out double val);

		/// <summary>
		/// True if a delta value is computed.
		/// </summary>
		bool SupportsDelta { get; }

		/// <summary>
		/// True if the results should be shown in the table.
		/// </summary>
		bool ShowInTable { get; }

		/// <summary>
		/// Provides a text representation of the item.
		/// </summary>
		string[] ToString(ExtendedMarkerResultAttribute attribute);
	}
}
