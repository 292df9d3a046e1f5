using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Interface describing a trace that markers can be placed on.
	/// </summary>
	public interface IMarkerTrace
	{
		/// <summary>
		/// Gets the name of the trace.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Gets which trace this is.
		/// </summary>
		TraceSelection Trace { get; }

		/// <summary>
		/// Gets whether the trace is enabled.
		/// </summary>
		bool TraceEnabled { get; }

		/// <summary>
		/// Gets the units of the y axis.
		/// </summary>
		UnitsType YUnits { get; }

		/// <summary>
		/// Gets the units of each x axis domain.
		/// </summary>
		IMarkerTraceXUnits[] XUnits { get; }

		/// <summary>
		/// Gets the trace value at the given index.
		/// </summary>
		WaveformValue this[long index] { get; }

		/// <summary>
		/// Gets the x axis domains supported by the trace.
		/// </summary>
		IXDomainDescription[] SupportedDomains { get; }

		/// <summary>
		/// Gets the x value at the given trace index.
		/// </summary>
		void GetXValue(int markerNumber, long traceIndex, IMarkerXValue val);

		/// <summary>
		/// Gets the trace value and index at the given x values.
		/// </summary>
		void GetValue(int markerNumber, IMarkerXValue[] xValues, out WaveformValue val, out long traceIndex);

		/// <summary>
		/// Searches for a peak within the given width around the current position.
		/// </summary>
		bool LocalPeakSearch(int markerNumber, IMarkerXValue[] currentXValues, double searchWidth, IMarkerXValue[] newXValues);

		/// <summary>
		/// Searches for the highest peak.
		/// </summary>
		bool PeakSearch(int markerNumber, IMarkerXValue[] currentXValues, IMarkerXValue[] newXValues);

		/// <summary>
		/// Searches for the next peak in the given direction.
		/// </summary>
		bool NextPeak(int markerNumber, MarkerNextPeakMode mode, IMarkerXValue[] currentXValues, IMarkerXValue[] newXValues);

		/// <summary>
		/// Sets the x values.
		/// </summary>
		bool SetXValue(int markerNumber, IMarkerXValue[] proposedNewValues, IMarkerXValue[] newXValues, out bool quantized);

		/// <summary>
		/// Increments the x values by the given amount.
		/// </summary>
		IMarkerXValue[] IncrementXValue(int markerNumber, long incrementAmount, IXDomainDescription domain, IMarkerXValue[] currentXValues);

		/// <summary>
		/// Decrements the x values by the given amount.
		/// </summary>
		IMarkerXValue[] DecrementXValue(int markerNumber, long decrementAmount, IXDomainDescription domain, IMarkerXValue[] currentXValues);

		/// <summary>
		/// Retrieves a string representation of the value.
		/// </summary>
		string[] ToStrings(int markerNumber, double val, MarkerAttribute attribute);

		/// <summary>
		/// Retrieves a string representation of the x value.
		/// </summary>
		string[] ToStrings(int markerNumber, IMarkerXValue val, MarkerAttribute attribute);

		/// <summary>
		/// Converts an x value from trace units.
		/// </summary>
		double ConvertXFromTrace(int markerNumber, IMarkerXValue x, UnitsType toUnits);

		/// <summary>
		/// Converts an x value to trace units.
		/// </summary>
		double ConvertXToTrace(int markerNumber, IMarkerXValue x, UnitsType fromUnits);

		/// <summary>
		/// Converts an x value between units.
		/// </summary>
		double ConvertX(int markerNumber, IMarkerXValue x, UnitsType fromUnits, UnitsType toUnits);

		/// <summary>
		/// Fires when the trace values change.
		/// </summary>
		event System.EventHandler ValueChanged;

		/// <summary>
		/// Fires when the x units change.
		/// </summary>
		event System.EventHandler XUnitsChanged2;

		/// <summary>
		/// Fires when the TraceEnabled property changes.
		/// </summary>
		event System.EventHandler TraceEnabledChanged;
	}
}
