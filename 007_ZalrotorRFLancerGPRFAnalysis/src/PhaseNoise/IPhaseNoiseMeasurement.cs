using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// The phase noise measurement, exposing its parameters and results.
    /// </summary>
    public interface IPhaseNoiseMeasurement : IMeasurement
	{
		IPhaseNoiseParameters Parameters { get; }
		IPhaseNoiseResults Results { get; }
	}

	/// <summary>
	/// Contains the Phase Noise analysis parameters.
	/// </summary>
    public interface IPhaseNoiseParameters : IDefaultable
	{
		/// <summary>
		/// Gets the carrier frequency.
		/// </summary>
		INumericParameter MeasurementFrequency { get; }

		/// <summary>
		/// Gets the start of the carrier frequency measurement range.
		/// </summary>
		INumericParameter MeasurementFrequencyStart { get; }

		/// <summary>
		/// Gets the stop of the carrier frequency measurement range.
		/// </summary>
		INumericParameter MeasurementFrequencyStop { get; }

		/// <summary>
		/// Gets the start of the phase noise integration range.
		/// </summary>
		INumericParameter IntegrationFrequencyStart { get; }

		/// <summary>
		/// Gets the stop of the phase noise integration range.
		/// </summary>
		INumericParameter IntegrationFrequencyStop { get; }

		/// <summary>
		/// Gets the percent of full scale that the measurement algorithm will use to detect the carrier.
		/// </summary>
		INumericParameter CarrierThreshold { get; }

		/// <summary>
		/// This flag controls whether or not the carrier frequency will be expected to drift over time.
		/// </summary>
		IBooleanParameter TrackCarrierFrequency { get; }

		/// <summary>
		/// Gets the optimization flag, which controls the type of acquisition used to perform the phase
		/// noise measurement.
		/// </summary>
		IEnumParameter<PhaseNoiseOptimization> Optimization { get; }

		/// <summary>
		/// Gets or Sets the setting that controls what is considered a spur on the phase noise plot.
		/// </summary>
		INumericParameter SpurExcursion { get; }

		/// <summary>
		/// Gets or Sets the frequency offset at which the Marker should be placed.
		/// </summary>
		INumericParameter MarkerOffset { get; }
        
        /// <summary>
		/// Gets the phase noise scale parameters.
		/// </summary>
		IPhaseNoiseScaleParameters Scale { get; }

        /// <summary>
		/// Gets the phase noise trace parameters.
		/// </summary>
		IPhaseNoiseTraces Traces { get; }

        /// <summary>
        /// Used to expose the traces collection to other parts of the system.
        /// </summary>
        ITraceParametersCollection GenericTraces { get; }

        /// <summary>
        /// Gets the graph parameters.
        /// </summary>
        IGraphParameters Graph { get; }

		/// <summary>
		/// Gets a value indicating whether is reset or not.
		/// </summary>
		IBooleanParameter Reset { get; }

        /// <summary>
        /// Gets if the result should be averaged over a number of measurements.
        /// </summary>
        IBooleanParameter AveragingEnable { get; }

        /// <summary>
        /// Gets the number of acquisitions to average.
        /// </summary>
        INumericParameter AveragingCount { get; }
	}

	/// <summary>
	/// Contains the Phase Noise scale parameters.
	/// </summary>
	public interface IPhaseNoiseScaleParameters
	{
        /// <summary>
        /// Gets the display start frequency of the analysis.
        /// </summary>
        INumericParameter DisplayStart { get; }

        /// <summary>
        /// Gets the display stop frequency of the analysis.
        /// </summary>
        INumericParameter DisplayStop { get; }

        /// <summary>
        /// Gets if the Horizontal axis should Reset its scale.
        /// </summary>
        IBooleanParameter HorizontalResetScale { get; }

        /// <summary>
        /// Gets if the Horizontal axis is Zoomed.
        /// </summary>
        IBooleanParameter HorizontalZoomed { get; }

        /// <summary>
        /// Gets if the frequency axis is displayed logarithmically.
        /// </summary>
        IBooleanParameter LogFrequencyDisplay { get; }

        /// <summary>
        /// Gets the horizontal axis window.
        /// </summary>
        IAxisWindow HorizontalAxisWindow { get; }

        /// <summary>
        /// Gets a value indicating whether the vertical axis is in autoscale mode.
        /// </summary>
        IBooleanParameter VerticalAutoScale { get; }

        /// <summary>
        /// Gets a value indicating whether to reset the scale.
        /// </summary>
        IBooleanParameter VerticalResetScale { get; }   

        /// <summary>
        /// Gets the top of graph.
        /// </summary>
        INumericParameter TopOfGraph { get; }

        /// <summary>
        /// Gets the bottom of graph.
        /// </summary>
        INumericParameter BottomOfGraph { get; }

        /// <summary>
        /// Gets the dB per div.
        /// </summary>
        INumericParameter dBPerDiv { get; }

        /// <summary>
        /// Gets the vertical scale.
        /// </summary>
        INumericParameter VerticalScale { get; }

        /// <summary>
        /// Gets the vertical Axis window.
        /// </summary>
        IAxisWindow VerticalAxisWindow { get; }
	}
}
