using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Public interface to an analysis plugin.
	/// </summary>
	[Savable]
	public interface IMeasurement : IDisposable
	{
		/// <summary>
		/// Gets the unique ID for this plugin.
		/// </summary>
		Identifier ID { get; }

		/// <summary>
		/// Gets the View information for this measurement.
		/// </summary>
		IMeasurementViewInformation Type { get; }

		/// <summary>
		/// Gets the analysis object that owns this.
		/// </summary>
		IAnalysis Analysis { get; }

		/// <summary>
		/// Gets/sets the data pipeline index.
		/// </summary>
		int DataStreamIndex { get; set; }
		
		/// <summary>
		/// Gets whether the measurement is optimized for speed.  Note that
		/// this property only applies to looping analyses.
		/// </summary>
		bool Optimized { get; }

		/// <summary>
		/// Fired when the measurement is disposed.
		/// </summary>
		event EventHandler Disposed;

		/// <summary>
		/// The event for changes in optimized state.
		/// </summary>
		event EventHandler OptimizedChanged;

		/// <summary>
		/// True if this measurement supports overview view.
		/// </summary>
		bool IsOverview { get; }
        
		/// <summary>
		/// Properties specific to the most recent set of acquired data.
		/// </summary>
		IAcquisitionDataProperties AcquisitionDataProperties { get;}
	}
}
