namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// An x value of a marker in one domain.
	/// </summary>
	public interface IMarkerXValue
	{
		/// <summary>
		/// Gets the domain description.
		/// </summary>
		IXDomainDescription Info { get; }

		/// <summary>
		/// Gets/sets the x value.
		/// </summary>
		double XValue { get; set; }

		/// <summary>
		/// Gets/sets whether the x value is valid.
		/// </summary>
		bool Valid { get; set; }
	}
}
