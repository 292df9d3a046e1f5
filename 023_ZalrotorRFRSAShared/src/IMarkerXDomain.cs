using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface describing a marker x domain.
	/// </summary>
	public interface IMarkerXDomain : IDisposable
	{
		/// <summary>
		/// Gets the domain description.
		/// </summary>
		IXDomainDescription Info { get; }

		/// <summary>
		/// Gets the x value.
		/// </summary>
		double XValue { get; }

		/// <summary>
		/// Gets whether the x value is valid.
		/// </summary>
		bool XValueValid { get; }

		/// <summary>
		/// Gets the difference in x value to the reference marker.
		/// </summary>
		double DeltaXValue { get; }

		/// <summary>
		/// Gets whether the delta x value is valid.
		/// </summary>
		bool DeltaXValueValid { get; }

		/// <summary>
		/// Sets the increment size for the given policy set.
		/// </summary>
		SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize);

		/// <summary>
		/// Gets the increment size for the given policy set.
		/// </summary>
		double GetIncrementSize(IncrementPolicySet policySet);

		/// <summary>
		/// Retrieves a string representation of the x value.
		/// </summary>
		string[] ToStrings(MarkerAttribute attribute);

		/// <summary>
		/// Retrieves a string representation of the given x value.
		/// </summary>
		string[] ToStrings(IMarkerXValue val, MarkerAttribute attribute);
	}
}
