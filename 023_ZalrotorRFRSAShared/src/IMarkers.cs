using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface describing a collection of markers across within one analysis.
	/// </summary>
	public interface IMarkers : IParameter, IDisposed2, IDefaultable
	{
		/// <summary>
		/// Gets the array of X-axis domains.
		/// </summary>
		IXDomainDescription[] XDomains
		{ get; }
				
		/// <summary>
		/// Gets the reference marker.
		/// </summary>
		IMarkerParameter ReferenceMarker {get;}

		/// <summary>
		/// Gets the active marker.
		/// </summary>
		IMarkerParameter ActiveMarker {get;}

		/// <summary>
		/// Gets the number of markers.
		/// </summary>
		int Count 
		{
			// Total markers, enabled or not; see EnabledMarkerCount.
			get;
		}

		/// <summary>
		/// Gets all markers.
		/// </summary>
		IMarkerParameter[] Markers
		{
			get;
		}

		/// <summary>
		/// Gets the active marker mode.
		/// </summary>
		IEnumParameter<MarkerMode> Mode
		{
			get;
		}

		/// <summary>
		/// Gets/sets the peak threshold.
		/// </summary>
		INumericParameter PeakThreshold
		{
			get;
		}

		/// <summary>
		/// Gets/sets the peak excursion.
		/// </summary>
		INumericParameter PeakExcursion
		{
			get;
		}

		/// <summary>
		/// Gets/sets the delta peak threshold.
		/// </summary>
		INumericParameter DPxThreshold
		{
			get;
		}

		/// <summary>
		/// Gets/sets the delta peak excursion.
		/// </summary>
		INumericParameter DPxExcursion
		{
			get;
		}

		/// <summary>
		/// Gets/sets the delta peak smoothing.
		/// </summary>
		INumericParameter DPxSmoothing
		{
			get;
		}

		/// <summary>
		/// Retrieves a list of measurements
		/// </summary>
		string[] Measurements
		{
			get;
		}

		/// <summary>
		/// Count of enabled markers
		/// </summary>
		int EnabledMarkerCount
		{
			get;
		}

		/// <summary>
		/// Adds a measurement view identifier.
		/// </summary>
		/// <param name="measurementIdentifier">The measurement view identifier.</param>
		/// <param name="traces">The traces associated with the view</param>
		void AddMeasurement(string measurementIdentifier, IMarkerTrace[] traces);

		/// <summary>
		/// Removes a measurement view identifier.
		/// </summary>
		/// <param name="measurementIdentifier">The measurement view identifier.</param>
		void RemoveMeasurement(string measurementIdentifier);

		/// <summary>
		/// Gets a marker at the given index.
		/// </summary>
		/// <param name="index">The index of the marker.</param>
		IMarkerParameter GetMarker(int index);

		/// <summary>
		/// Sets which domains current measurements support, completely overrides 
		/// the current settings on a per-measurement basis.
		/// </summary>
		/// <param name="measurementIdentifier">The measurement which is setting the domain.</param>
		/// <param name="enabledModes">The array of domains supported.</param>
		void SetAvailableMarkerCapabilities(string measurementIdentifier, AvailableMarkerCapabilities enabledModes);

		/// <summary>
		/// Enables the next marker after those already enabled.
		/// </summary>
		void EnableNextMarker();

		/// <summary>
		/// Disables the most recently enabled marker.
		/// </summary>
		void DisableLastMarker();

		/// <summary>
		/// Turns off every marker; the count of enabled markers afterwards is zero.
		/// </summary>
		void DisableAllMarkers();

		/// <summary>
		/// Fires when the active marker changes.
		/// </summary>
		event System.EventHandler ActiveMarkerChanged;

		/// <summary>
		/// Fires when markers are added.
		/// </summary>
		event System.EventHandler MarkersAdded;

		/// <summary>
		/// Fires when markers are removed.
		/// </summary>
		event System.EventHandler MarkersRemoved;
	}
}
