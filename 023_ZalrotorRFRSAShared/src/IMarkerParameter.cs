using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface describing a the markers across within all analyses.
	/// </summary>
	public interface IMarkerParameter : IParameter, IDisposed2, IDefaultable
	{
		/// <summary>
		/// Retrieves the measurement marker for the specified view.
		/// </summary>
		/// <param name="measurementViewIdentifier">The view to retrieve the marker.</param>
		/// <returns>The measurement view marker</returns>
		IMeasurementMarkerParameter GetMeasurementMarker(string measurementViewIdentifier);

		/// <summary>
		/// Makes this marker the active marker.
		/// </summary>
		void Activate();
		
		/// <summary>
		/// Gets whether this marker is currently the active marker.
		/// </summary>
		bool Active{ get; }
		
		/// <summary>
		/// Gets/sets whether or not the marker is enabled.
		/// </summary>
		bool Enabled { get; set; }

		/// <summary>
		/// Gets/sets whether or not this marker is the reference marker.
		/// </summary>
		bool Reference { get; }

		/// <summary>
		/// Gets wether or not this is a delta marker.
		/// </summary>
		bool Delta { get; }

		/// <summary>
		/// Gets the marker number (1 through N).
		/// </summary>
		int MarkerNumber { get; }
		
		/// <summary>
		/// Gets the marker label to be used instead of the marker number.
		/// </summary>
		string MarkerLabel { get; }

		/// <summary>
		/// Gets the collection of X-Axis values
		/// </summary>
		IMarkerXDomainCollection Xs { get; }

		/// <summary>
		/// Gets the parent collection.
		/// </summary>
		IMarkers ParentCollection { get; }

		/// <summary>
		/// Fires when the active state has changed.
		/// </summary>
		event System.EventHandler ActiveChanged;

		/// <summary>
		/// Fires when the enabled state has changed.
		/// </summary>
		event System.EventHandler EnabledChanged;

		/// <summary>
		/// Fires when the X value changes.
		/// </summary>
		event System.EventHandler XValueChanged;

		/// <summary>
		/// Fires when the tracking reference has changed, marker will possibly jump to max/min.
		/// </summary>
		event System.EventHandler TrackReferenceChanged;
	}
}
