using System.Collections;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface describing a collection of x axis values for a measurement marker.
	/// </summary>
	public interface IMeasurementMarkerXDomainCollection : IEnumerable
	{
		/// <summary>
		/// Retrieves the marker x domain object for the associated domain.
		/// </summary>
		IMeasurementMarkerXDomain this[IXDomainDescription domain]
		{
			// Keyed by domain, so a domain not connected to this marker may be absent even if
			// IMarkers.XDomains lists it.
			get;
		}

		/// <summary>
		/// Returns the number of axis values within the collection.
		/// Note that the number of domains in the IMarkers.XDomains property
		/// may not be the same as the number of domains connected to this object.
		/// </summary>
		int Count
		{
			// May be smaller than the number of IMarkers.XDomains, so do not index one by the
			// other's count.
			get;
		}
	}
}
