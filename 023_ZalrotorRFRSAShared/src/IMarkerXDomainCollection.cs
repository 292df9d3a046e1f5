using System.Collections;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface describing a collection of x axis values for a marker.
	/// </summary>
	public interface IMarkerXDomainCollection : IEnumerable
	{
		/// <summary>
		/// Retrieves the marker x domain object for the associated domain.
		/// </summary>
		IMarkerXDomain this[IXDomainDescription domain]
		{
			// Looked up by domain description rather than by position.
			get;
		}

		/// <summary>
		/// Returns the number of axis values within the collection.
		/// </summary>
		int Count
		{
			// Number of domains held for this marker, not necessarily every domain the marker
			// system knows.
			get;
		}
	}
}
