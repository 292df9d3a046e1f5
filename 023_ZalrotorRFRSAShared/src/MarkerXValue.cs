using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// The x value starts invalid and becomes valid only when XValue is assigned; setting Valid
	/// false afterwards keeps the number but marks it unusable.
	/// </summary>
	[Serializable]
	public class MarkerXValue : IMarkerXValue
	{
		#region Data Members
		IXDomainDescription m_domain;
		double m_value;
		bool m_valid;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes an instance of the MarkerXValue class to the specified domain and an invalid x value.
		/// </summary>
		/// <param name="domain"></param>
		public MarkerXValue(IXDomainDescription domain)
		{
			m_domain = domain;
			m_valid = false;
		}
		/// <summary>
		/// Initializes an instance of the MarkerXValue class with the specified domain and value.
		/// </summary>
		/// <param name="domain"></param>
		/// <param name="val"></param>
		public MarkerXValue(IMarkerXDomain domain)
		{
			m_domain = domain.Info;
			// Goes through the XValue setter, so this instance is always marked valid whatever the
			// validity of the source domain.
			XValue = domain.XValue;
		}
		/// <summary>
		/// Initializes an instance of the MarkerXValue class with the specified domain and value.
		/// </summary>
		/// <param name="domain"></param>
		/// <param name="val"></param>
		public MarkerXValue(IXDomainDescription domain, double val)
		{
			m_domain = domain;
			// Assigning through the property marks the value valid.
			XValue = val;
		}
		#endregion

		#region IMarkerXValue Members
		/// <summary>
		/// Identifies the type of x domain the x value represents.
		/// </summary>
		public IXDomainDescription Info { get { return m_domain; } set { m_domain = value; } }

		/// <summary>
		/// True if the x value contains a valid value.
		/// </summary>
		public bool Valid { get { return m_valid; } set { m_valid = value; } }

		/// <summary>
		/// Gets or sets the x value.
		/// </summary>
		public double XValue { get { return m_value; } set { m_value = value; m_valid = true; } }
		#endregion
	}
}
