using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface describing a measurement marker x domain.
	/// </summary>
	public interface IMeasurementMarkerXDomain : IMarkerXDomain, IDisposable
	{
		/// <summary>
		/// Gets the units being used by this marker's trace.
		/// </summary>
		UnitsType TraceUnits { get; }

		/// <summary>
		/// Attempts to set the X domain value.
		/// </summary>
		/// <param name="x">The new value in the associated trace's units.</param>
		/// <returns>
		/// The set result.  If the set value could not be obtained and/or
		/// the marker position is not tracking the sweep, then 
		/// SetVal.NoAction will be returned.  Otherwise SetVal.Success or
		/// SetValue.Coerced are returned based on the result.  Coerced indicates
		/// that a different value was obtained from what was present in the parameters.
		/// </returns>
		SetVal SetValue(double x);

		/// <summary>
		/// Attempts to set the delta X domain value.
		/// </summary>
		/// <param name="x">The new delta value in the associated trace's units.</param>
		/// <returns>
		/// The set result.  If the set value could not be obtained and/or
		/// the marker position is not tracking the sweep, then 
		/// SetVal.NoAction will be returned.  Otherwise SetVal.Success or
		/// SetValue.Coerced are returned based on the result.  Coerced indicates
		/// that a different value was obtained from what was present in the parameters.
		/// </returns>
		SetVal SetDeltaValue(double x);

		/// <summary>
		/// Decrements the X position by the given amount and move the associated trace
		/// cursor to the next period.
		/// </summary>
		/// <param name="policySet">The increment policy set to use.</param>
		/// <param name="decrementAmount">The amount to move.  Units are in trace "amount".
		/// For freq domain that means Hz, for time domain, its seconds, channel is
		/// interpreted in number of individual channels, and symbol interprets the 
		/// value in terms of symbols rather than frequency or time.</param>
		/// <returns>
		/// SetVal.Success or SetValue.Coerced if the operation is
		/// successful.  SetValue.NoAction is returned in the case that
		/// the marker cannot be moved.
		/// </returns>
		SetVal Decrement(IncrementPolicySet policySet, long decrementAmount);

		/// <summary>
		/// Increments the X position by the given amount and move the associated trace.
		/// </summary>
		/// <param name="policySet">The increment policy set to use.</param>
		/// <param name="incrementAmount">The amount to move.  Units are in trace "amount".
		/// For freq domain that means Hz, for time domain, its seconds, channel is
		/// interpreted in number of individual channels, and symbol interprets the 
		/// value in terms of symbols rather than frequency or time.</param>
		/// <returns>
		/// SetVal.Success or SetValue.Coerced if the operation is
		/// successful.  SetValue.NoAction is returned in the case that
		/// the marker cannot be moved.
		/// </returns>
		SetVal Increment(IncrementPolicySet policySet, long incrementAmount);

		/// <summary>
		/// Takes a value in the passed in units and converts it appropriately for any trace units
		/// in from this marker.
		/// </summary>
		/// <param name="x">The new value in the passed in trace's units.</param>
		/// <param name="fromUnits">The units to use as the source of the conversion</param>
		/// <returns>The converted value</returns>
		double ConvertToTrace(double x, UnitsType fromUnits);

		/// <summary>
		/// Takes a value in trace units and converts it appropriately for units specified in toUnits.
		/// </summary>
		/// <param name="x">The new value in the passed in trace's units.</param>
		/// <param name="toUnits">The units to convert to.</param>
		/// <returns>The converted value.</returns>
		double ConvertFromTrace(double x, UnitsType toUnits);

		/// <summary>
		/// Takes a value in the passed in units and converts it for dependant trace cursors.
		/// </summary>
		/// <param name="x">The new value in the passed in trace's units.</param>
		/// <param name="fromUnits">The units to use as the source of the conversion</param>
		/// <param name="toUnits">The units to convert to.</param>
		/// <returns>The converted value.</returns>
		double Convert(double x, UnitsType fromUnits, UnitsType toUnits);
	}
}
