/*
 * Declares the settings of a spectrogram measurement as read-only references to parameter objects.
 * The groups are frequency, horizontal scale, resolution and video bandwidth, advanced signal
 * path, display, and trace points. Values are read and changed through the returned objects rather
 * than through setters here. The only settable members are the pivot line number and its validity
 * flag. The interface inherits IDefaultable, and many of its members match
 * ISpectrumAnalyzerParameters by name and type.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ISpectrogramParameters : IDefaultable
    {
        #region Frequency

        INumericParameter StartFrequency { get; }
        INumericParameter StopFrequency { get; }
        INumericParameter CenterFrequency { get; }
        /// <summary>
        /// Span, FrequencyScale and ResolutionBandwidth are the three members here typed as
        /// INumericParameterEx rather than INumericParameter.
        /// </summary>
        INumericParameterEx Span { get; }

        IAxisWindow FrequencyAxisWindow { get; }

        INumericParameter FrequencyOffset { get; }
        INumericParameterEx FrequencyScale { get; }

        IBooleanParameter FrequencyAutoScale { get; }
        IBooleanParameter FrequencyResetScale { get; }
        IBooleanParameter FrequencyZoomed { get; }
        #endregion

        #region HorizontalScale

        IAxisWindow HorizontalAxisWindow { get; }
        IBooleanParameter SetMaxSpan { get; }
        INumericParameter StepSize { get; }

        #endregion

        #region BW

        INumericParameterEx ResolutionBandwidth { get; }

        INumericParameter SpanToRBWRatio { get; }

        IEnumParameter<RBW_WindowType> ResolutionBandwidthWindowType { get; }

        IBooleanParameter ResolutionBandwidthMode { get; }

        #endregion

        #region VideoBW

        IBooleanParameter VideoBandwidthEnable { get; }
        INumericParameter VideoBandwidth { get; }

        #endregion

        #region Advanced

        IEnumParameter<SignalPathSelection> SignalPath { get; }
        IBooleanParameter CISPRMode { get; }
        IBooleanParameter CISPRPeakOnly { get; }

        #endregion

        #region Spectrogram Display Settings

        ISpectrogramTraces Traces { get; }
        IGraphParameters Graph { get; }
        ITraceParametersCollection GenericTraces { get; }

        INumericParameter ColorMappingMinY { get; }
        INumericParameter ColorMappingMaxY { get; }
        INumericParameter VerticalScale { get; }

        /// <summary>
        /// A plain settable long, not a parameter object; its validity is a separate bool, so this
        /// interface gives no link between setting the line and setting the flag.
        /// </summary>
        long VerticalPivotLine { get; set; }
        bool VerticalPivotLineValid { get; set; }
        INumericParameter VerticalOffset { get; }
        IBooleanParameter VerticalAutoScale { get; }
        IAxisWindow VerticalZoomWindow { get; }
        INumericParameter VerticalRange { get; }
        IBooleanParameter OverlapEnable { get; }
        INumericParameter OverlapAmount { get; }
        INumericParameter SelectedLineNumber { get; }
        IBooleanParameter DisableSpectrogramTrace { get; }
        IStringParameter SelectedSpectrogramTraceInformation { get; }
        IStringParameter SelectedLineTime { get; }
        ISavableTraceParameters SelectedSpectrogramTraceParameters { get; }
        #endregion

        #region Trace

        /// <summary>
        /// Holds an enum index, not a point count: Points801 is stored as 0 and Points10401 as 4.
        /// </summary>
        IEnumParameter<SpectrumTracePoints> NumberSpectrumTracePoints { get; }
        #endregion
    }
}
