/*
 * Gives the top-level settings of a spurious measurement. WhichRanges chooses between several
 * ranges and a single one, and SelectSingleRange picks the single range by frequency. The other
 * settings cover carrier detection, reference power, signal path, trace points, limit display and
 * graph, scale and trace options. Ranges holds the per-range settings. ISpuriousResults returns
 * the waveform, the spur collection, the limit pass/fail result and the measured reference power.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using System;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious {

    [Serializable]
    public enum FrequencyRangeSelection
    {
        Multi,
        Single
    }

    public interface ISpuriousParameters : IDefaultable
    {
        IEnumParameter<FrequencyRangeSelection> WhichRanges {get;}
        
        /// <summary>
        /// Chooses the single range from a frequency value, not from a range name.
        /// </summary>
        void SelectSingleRange(double frequency);
        IEnumParameter<SpursSelection> IncludeSpurs { get; }
        IEnumParameter<PowerReferenceSelection> PowerReference { get; }
        INumericParameter ReferencePowerLevel { get; }
        INumericParameter CarrierFrequency { get; }
        INumericParameter CarrierIntegrationBandwidth { get; }
        INumericParameter CarrierResolutionBandwidth { get; }
        IEnumParameter<DetectorType> CarrierDetector { get; }
        INumericParameter CarrierThreshold { get; }
        INumericParameter CarrierChannelWidth { get; }
        IEnumParameter<SignalPathSelection> SignalPath { get; }
        IGraphParameters Graph { get; }
        ITraceParametersCollection Traces { get; }
        ISpuriousTraceParameters TraceParameters { get; }
        ISpuriousScaleParameters Scale { get; }
        IEnumParameter<TracePoints> NumberTracePoints {get;}
        IEnumParameter<LimitsAppearance> ShowLimits { get; }
        ISpuriousMeasurementRangeCollection Ranges { get; }
        INumericParameter SpurNumber { get; }
        IStringParameter SelectedSingleRange { get; }
        /// <summary>
        /// Reset is a boolean parameter, not a method call.
        /// </summary>
        IBooleanParameter Reset { get; }        
        IStringParameter RangeSelectedForEditing { get; }
    }

    public interface ISpuriousResults : IResultCollection
    {
        IWaveformResult Waveform { get; }
        ISpurii SpurCollection { get; }
        IPassFailResult LimitTestResult { get; }
        IScalarResult ReferencePower { get; }
    }

}
