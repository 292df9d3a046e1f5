using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
	/// <summary>
	/// Base class for the MakerExtensions used by measurements and analysis options.
	/// Derived classes create the specific elements displayed in the top of the Marker
	/// display UI table. They override <see cref="ExtendedResults"/> to
	/// customize these elements
	/// </summary>
	public class MeasurementMarkerExtensionBase : RemotableObject, IMeasurementMarkerParameterExtension
	{
		#region Private Data 

		/// <summary>
		/// Holds the marker this extension augments; assigned by the owner after construction.
		/// </summary>
		IMeasurementMarkerParameter m_measurementMarker;
		IExtendedMarkerResult[] m_extendedResults;
		IExtendedMarkerResult m_selectedExtendedResults;
		bool m_ignoreBuiltinResults = false;

		#endregion


		public MeasurementMarkerExtensionBase(bool ignoreBuiltinResults)
		{
			this.m_ignoreBuiltinResults = ignoreBuiltinResults;
		}

		#region Public Methods

		public IMeasurementMarkerParameter MeasurementMarker
		{
			get
			{
				return m_measurementMarker;
			}
			set
			{
				m_measurementMarker = value;
			}
		}

		public IExtendedMarkerResult[] ExtendedResults
		{
			get { return m_extendedResults; }
		}

		public IExtendedMarkerResult SelectedExtendedResults
		{
			get { return m_selectedExtendedResults; }
		}

		/// <summary>
		/// Returns the first result with a matching name, or null when none matches. Throws if
		/// results were never set.
		/// </summary>
		public IExtendedMarkerResult GetExtendedResult(string name)
		{
			IExtendedMarkerResult result = null;
			foreach (IExtendedMarkerResult eventResult in m_extendedResults)
			{
				if( eventResult.Name == name)
				{
					result = eventResult;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// By default, builtin markers will also be shown along with the extended markers.
		/// Setting this to true keeps this from happening.
		/// </summary>
		public virtual bool IgnoreBuiltinResults
		{
			get { return m_ignoreBuiltinResults; }
		}

		/// <summary>
		/// Disposes every extended result, so results passed to SetExtendedResults are owned by
		/// this object.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			if (m_extendedResults != null)
			{
				foreach (IExtendedMarkerResult ur in m_extendedResults)
				{
					ur.Dispose();
				}
			}
		}

		#endregion Public Methods

		#region Protected Methods

		/// <summary>
		/// Replaces the arrays without disposing the old results; the selected result is expected
		/// to be one of the results.
		/// </summary>
		protected void SetExtendedResults(IExtendedMarkerResult[] results, IExtendedMarkerResult selectedResult)
		{
			m_extendedResults = results;
			m_selectedExtendedResults  = selectedResult;
		}
		#endregion
	}
}
