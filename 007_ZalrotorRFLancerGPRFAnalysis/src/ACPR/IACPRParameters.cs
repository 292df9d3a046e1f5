using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public interface IACPRResults
    {
        /// <summary>
        /// Looks up a channel power by channel name. ChannelDefinitionRenderer treats a null return
        /// as "N/A".
        /// </summary>
        IScalarResult GetChannelPower(string name);
        IScalarResult ReferencePower { get;}

        /// <summary>
        /// Gets the spectrum trace of the ACPR measurement. 
        /// </summary>
        IWaveformResult SpectrumTrace { get; }

        /// <summary>
        /// Gets the ActualResolutionBandwidth IScalarResult
        /// </summary>
        IScalarResult ActualResolutionBandwidth { get; }
    }

    /// <summary>
    /// These are the supported averaging modes of ACPR measurement.
    /// </summary>
    [Serializable]
    public enum ACPRAverageMode
    {
        Off = 0,
        [ValueDescription("Time Domain")]
        TimeDomain,
        [ValueDescription("Frequency Domain")]
        FreqDomain
    }

    /// <summary>
    /// These are the supported optimization types of ACPR measurement.
    /// </summary>
    [Serializable]
    public enum ACPROptimization
    {
        [ValueDescription("Realtime BW")]
        OptimizeForRealtimeBW = 0,
        [ValueDescription("Dynamic Range")]
        OptimizeForDynamicRange
    }

    /// <summary>
    /// This interface defines the Parameters on ACPR measurement.
    /// </summary>
    public interface IACPRParameters : IDefaultable
    {
        /// <summary>
        /// Gets the center frequency.
        /// </summary>
        INumericParameter CenterFrequency { get; }

        /// <summary>
        /// Gets the span.
        /// </summary>
        INumericParameterEx Span { get; }

        /// <summary>
        /// Gets the start frequency.
        /// </summary>
        INumericParameter StartFrequency { get; }

        /// <summary>
        /// Gets the stop frequency.
        /// </summary>
        INumericParameter StopFrequency { get; }

        /// <summary>
        /// Gets the step size.
        /// </summary>
        INumericParameter StepSize { get; }

        /// <summary>
        /// Gets the value by which the frequency axis values are offset.
        /// </summary>
        INumericParameter FrequencyOffset { get; }

        /// <summary>
        /// Gets the graticule values for the x-axis in the display.
        /// </summary>
        INumericParameterEx FrequencyScale { get; }

        /// <summary>
        /// Gets whether the frequency axis should automatically change the scaling.
        /// </summary>
        IBooleanParameter FrequencyAutoScale { get; }

        /// <summary>
        /// Gets whether the frequency axis should reset the scaling.
        /// </summary>
        IBooleanParameter FrequencyResetScale { get; }

        /// <summary>
        /// Gets whether the frequency axis is zoomed.
        /// </summary>
        IBooleanParameter FrequencyZoomed { get; }

        /// <summary>
        /// Gets the horizontal axis window.
        /// </summary>
        IAxisWindow HorizontalAxisWindow { get; }

        /// <summary>
        /// Gets the measurement resolution bandwidth to be used.
        /// </summary>
        INumericParameter RBW { get; }

        /// <summary>
        /// Gets whether or not to independently control the video bandwidth.
        /// </summary>
        IBooleanParameter VideoBandwidthEnable { get; }

        /// <summary>
        /// Gets the measurement video bandwidth to be used.
        /// </summary>
        INumericParameter VideoBandwidth { get; }

        /// <summary>
        /// Get the absolute power level that is considered to be at the top of the screen.
        /// </summary>
        INumericParameter ReferenceLevel { get; }

        /// <summary>
        /// Gets the power units (dBm, W, V, etc.)
        /// </summary>
        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }

        /// <summary>
        /// Gets whether or not the vertical axis is in autoscale mode.
        /// </summary>
        IBooleanParameter VerticalAutoScale { get; }

        /// <summary>
        /// Gets whether or not the vertical axis is resetting the scale.
        /// </summary>
        IBooleanParameter VerticalResetScale { get; }

        /// <summary>
        /// Gets the power level represented by the top of the graph.
        /// </summary>
        INumericParameter TopOfGraph { get; }

        /// <summary>
        /// Gets the graticule value at the bottom of the graph.
        /// </summary>
        INumericParameter BottomOfGraph { get; }

        /// <summary>
        /// Gets the step size between horizontal grid lines on the amplitude scale.
        /// </summary>
        INumericParameter dBPerDiv { get; }

        /// <summary>
        /// Gets the amplitude/power value of the top graticule line.
        /// </summary>
        INumericParameter VerticalScale { get; }

        /// <summary>
        /// Gets the vertical axis window settings.
        /// </summary>
        IAxisWindow VerticalAxisWindow { get; }

        /// <summary>
        /// Gets the channel parameters collection.
        /// </summary>
        IACPRChannelParametersCollection ChannelParametersCollection { get; }

        /// <summary>
        /// Gets the reference channel.
        /// </summary>
        INumericParameter ReferenceChannel { get; }

        /// <summary>
        /// A flag that indicates whether specified ACPR channel parameters is reference.
        /// </summary>
        bool IsReferenceChannel(IACPRChannelParameters channel);

        /// <summary>
        /// Gets the average mode.
        /// </summary>
        IEnumParameter<ACPRAverageMode> AverageMode { get; }

        /// <summary>
        /// Gets the averages count.
        /// </summary>
        INumericParameter Averages { get; }

        /// <summary>
        /// Gets the optimization type for the ACPR measurement.
        /// </summary>
        IEnumParameter<ACPROptimization> Optimization { get; }

        /// <summary>
        /// Gets the boolean flag to correct for the noise floor in the ACPR.
        /// </summary>
        IBooleanParameter CorrectForNoiseFloor { get; }

        /// <summary>
        /// Gets or sets the channel filter type.
        /// </summary>
        IEnumParameter<ACPRFilterType> ChannelFilter { get; }

        /// <summary>
        /// Gets or sets the RRCRolloff value.
        /// </summary>
        INumericParameter RRCRolloff { get; }

        /// <summary>
        /// Gets or sets the ChipRate value.
        /// </summary>
        INumericParameter ChipRate { get; }

        /// <summary>
        /// Gets the spectrum trace parameters for this measurement.
        /// </summary>
        IACPRTraceParameters SpectrumTrace { get; }

        /// <summary>
        /// Gets the graph parameters.
        /// </summary>
        IACPRGraphParameters Graph { get; }

        /// <summary>
        /// Used to expose the traces collection to other parts of the system.
        /// </summary>
        ITraceParametersCollection GenericTraces { get; }
    }

    /// <summary>
    /// Spectrum trace settings. MultiTraceProcessing sets how the traces from several acquisitions
    /// are combined.
    /// </summary>
    public interface IACPRTraceParameters : IProcessedTraceParameters, ISavableTraceParameters
    {
        /// <summary>
        /// Gets a TraceProcessing type of enumerated value. This parameter determines how 
        /// the traces from each of the acquisitions are processed.
        /// </summary>
        IEnumParameter<Zalrotor.RF.Lancer.PluginsShared.TraceProcessing> MultiTraceProcessing { get; }
    }
}
