namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// The units used by a trace for one x axis domain.
	/// </summary>
	public interface IMarkerTraceXUnits
	{
		/// <summary>
		/// Gets the domain description.
		/// </summary>
		IXDomainDescription Info { get; }

		/// <summary>
		/// Gets the units.
		/// </summary>
		UnitsType Units { get; }
	}
}
