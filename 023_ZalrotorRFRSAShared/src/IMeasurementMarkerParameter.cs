using System;
using System.Collections.Generic;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface describing a measurement marker.
	/// </summary>
	public interface IMeasurementMarkerParameter : IMarkerParameter
	{
		/// <summary>
		/// Gets the collection of measurement x-axis values.
		/// </summary>
		IMeasurementMarkerXDomainCollection X { get; }

		/// <summary>
		/// Gets the y-axis value associated with this marker.
		/// </summary>
		double YValue { get; }
		
		/// <summary>
		/// Gets the difference in the associated y-axis values between this marker and the reference marker.
		/// </summary>
		double DeltaYValue { get; }
		
		/// <summary>
		/// Gets the index into the trace connection.
		/// </summary>
		long TracePointIndex { get; }

		/// <summary>
		/// Gets/sets which if any traces that this marker is displaying.
		/// </summary>
		TraceSelection TraceConnection { get; set; }
		
		/// <summary>
		/// Gets the valid trace connection options for this marker.
		/// </summary>
		TraceSelection[] SupportedTraceConnections { get; }

		/// <summary>
		/// Gets the measurement this marker is associated with.
		/// </summary>
		string Measurement { get; }
		
		/// <summary>
		/// Gets the units the marked trace is using (for the y axis).
		/// </summary>
		UnitsType YUnits { get; }
		
		/// <summary>
		/// Gets/sets the parameters to be used for extended marker result information.
		/// </summary>
		IMeasurementMarkerParameterExtension Extension { get; set; }
		
		/// <summary>
		/// Gets the reference to the parent collection.
		/// </summary>
		IMarkerParameter MarkerParent { get; }
		
		/// <summary>
		/// Returns whether or not the TraceConnection is valid.
		/// </summary>
		bool TraceEnabled { get; }

		/// <summary>
		/// A collection of capabilities (ie domains) this marker supports.
		/// </summary>
		IEnumSetting<AvailableMarkerCapabilities> Capabilities { get; }

		/// <summary>
		/// Gets/sets the width of the area that local peak search operates in.  Note that local peak
		/// search operates on the values of the trace to the left and right
		/// of the marker's position by the specified width/2 in Hz.  The value
		/// is interpreted as a full/peak to peak value.
		/// </summary>
		double LocalPeakSearchWidth { set; }

		/// <summary>
		/// Gets the domains of all the traces connected to this marker.
		/// </summary>
		IXDomainDescription[] ConnectedTraceDomains { get; }

		/// <summary>
		/// True when the Y value has changed.
		/// </summary>
		event System.EventHandler YValueChanged;

		/// <summary>
		/// True when the trace connection has changed.
		/// </summary>
		event System.EventHandler TraceConnectionChanged;

		/// <summary>
		/// True when the TraceEnabled property has changed.
		/// </summary>
		event System.EventHandler TraceEnabledChanged;

		/// <summary>
		/// Retrieves a string representation of the marker values.
		/// </summary>
		/// <param name="attribute">Specifies which attribute to retrieve (description, value, units) or all.</param>
		/// <returns>
		/// The string representation of the marker.  Returns an empty array if
		/// the marker is not enabled.
		/// </returns>
		string[] ToStrings(MarkerAttribute attribute);

		/// <summary>
		/// Retrieves a string representation of the values.
		/// </summary>
		/// <param name="val">Values to convert.</param>
		/// <param name="attribute">Specifies which attribute to retrieve (description, value, units) or all.</param>
		/// <returns>
		/// The string representation of the marker.
		/// </returns>
		string[] ToStrings(double val, MarkerAttribute attribute);

		/// <summary>
		/// Gets the trace value at the current marker positions.
		/// </summary>
		/// <param name="pointValue">the value of the marker</param>
		void GetValue(out WaveformValue pointValue);

		// Added in an attempt to generalize functionality between FM and FFT measurements.
		/// <summary>
		/// Sets the X values using the given search mode.
		/// </summary>
		/// <param name="mode">Type of search to do.</param>
		/// <param name="xValues">The suggestion of new X values.</param>
		/// <returns>
		/// The SetVal result.  If the result is <code>Success</code>, the X values
		/// were changed as requested.  If the result is <code>Coerced</code>, the
		/// X values were changed, but not as requested (IE coerced).  If result
		/// was <code>NoOp</code> then no values were changed.  <code>NoOp</code>
		/// would be returned in the case where the last peak could not be found.
		/// </returns>
		SetVal SetXValues(SearchMode mode, params IMarkerXValue[] xValues);

		// Added in an attempt to generalize functionality between FM and FFT measurements.
		/// <summary>
		/// Sets the delta X values using the given search mode.
		/// </summary>
		/// <param name="mode">Type of search to do.</param>
		/// <param name="deltaXValues">The suggestion of new delta X values.</param>
		/// <returns>
		/// The SetVal result.  If the result is <code>Success</code>, the delta X values
		/// were changed as requested.  If the result is <code>Coerced</code>, the
		/// delta X values were changed, but not as requested (IE coerced).  If result
		/// was <code>NoOp</code> then no values were changed.  <code>NoOp</code>
		/// would be returned in the case where the last peak could not be found.
		/// </returns>
		SetVal SetDeltaXValues(SearchMode mode, params IMarkerXValue[] deltaXValues);
	}

	/// <summary>
	/// The interface which allows customization of the markers table.
	/// </summary>
	public interface IMeasurementMarkerParameterExtension : IDisposable
	{
		/// <summary>
		/// The measurement marker to set on the extension.
		/// </summary>
		IMeasurementMarkerParameter MeasurementMarker { set; }

		/// <summary>
		/// List of extended results of a measurement when a marker is readout.
		/// </summary>
		IExtendedMarkerResult[] ExtendedResults { get; }

		/// <summary>
		/// Retrieve the extended result item specified by name
		/// </summary>
		/// <param name="name">The name of the desired result</param>
		/// <returns>The result</returns>
		IExtendedMarkerResult GetExtendedResult(string name);

		/// <summary>
		/// Return true if the extension completely overrides the builtin built in marker results.
		/// </summary>
		bool IgnoreBuiltinResults { get; }

		/// <summary>
		/// The vendor extended result currently selected for display in the control panel.
		/// </summary>
		IExtendedMarkerResult SelectedExtendedResults { get; }
	}
}
