/*
 * Declares the settings of a spectrum analyzer measurement as parameter objects grouped into
 * vertical scale, frequency, horizontal step, resolution and video bandwidth, advanced options and
 * traces. Values are read and changed through the returned objects. SourceSettings is the only
 * member with a setter, so the whole RF input settings object can be swapped. The bandwidth and
 * video bandwidth groups match ISpectrogramParameters by name and type, and many frequency and
 * advanced members also appear there.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
    public interface ISpectrumAnalyzerParameters : IDefaultable
    {
        #region Vertical
        INumericParameter ReferenceLevel { get; }
        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }

        IBooleanParameter VerticalAutoScale { get; }
        IBooleanParameter VerticalResetScale { get; }
        INumericParameter TopOfGraph { get; }
        INumericParameter BottomOfGraph { get; }
        INumericParameter dBPerDiv { get; }
        INumericParameter VertScale { get; }

        IAxisWindow VerticalAxisWindow { get; }
        #endregion

        #region Frequency
        INumericParameter StartFrequency { get; }
        INumericParameter StopFrequency { get; }
        INumericParameter CenterFrequency { get; }
        /// <summary>
        /// Span, FrequencyScale and ResolutionBandwidth are the only INumericParameterEx members
        /// here; the other numeric settings use INumericParameter.
        /// </summary>
        INumericParameterEx Span { get; }

        INumericParameter FrequencyOffset { get; }
        INumericParameterEx FrequencyScale { get; }

        INumericParameter FrequencyDisplayStart { get; }
        INumericParameter FrequencyDisplayStop { get; }

        IBooleanParameter FrequencyAutoScale { get; }
        IBooleanParameter FrequencyResetScale { get; }
        IBooleanParameter FrequencyZoomed { get; }
        IEnumParameter<FrequencyControlsType> FrequencyAxisControlsSelection { get; }
        IBooleanParameter LogFrequencyDisplay { get; }

        /// <summary>
        /// Separate axis windows are declared for the Lin and Log frequency displays and for the
        /// frequency controls.
        /// </summary>
        IAxisWindow LinFrequencyDisplayAxisWindow { get; }
        IAxisWindow LogFrequencyDisplayAxisWindow { get; }
        IAxisWindow FrequencyControlAxisWindow { get; }

        #endregion

        #region HorizontalScale
        INumericParameter StepSize { get; }
        IBooleanParameter SetMaxSpan { get; }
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
        IBooleanParameter MarkerNoiseMode { get; }
        IBooleanParameter DisableSpectrogramTrace { get; }
        IStringParameter SelectedSpectrogramTraceInformation { get; }
        #endregion

        #region Trace
        ISpectrumAnalyzerTraces Traces { get; }
        IGraphParameters Graph { get; }
        ITraceParametersCollection GenericTraces { get; }
        #endregion

        /// <summary>
        /// The only settable member, so the RF input settings object can be replaced as a whole,
        /// while every other member is get-only and hands back a parameter object.
        /// </summary>
        IRFInputSourceSettings SourceSettings { get; set; }
    }
}
