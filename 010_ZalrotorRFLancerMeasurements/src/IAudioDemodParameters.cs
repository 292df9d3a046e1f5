/*
 * Defines the audio demodulation choices and the parameter contract for them. The ValueDescription
 * attributes supply the display text for frequency-control and marker choices.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    [Serializable]
    public enum AudioDemodType
    {
        AM,
        FM
    }

    [Serializable]
    public enum FrequencyControlsType
    {
        [ValueDescription("Center, Span")]
        CenterSpan,
        [ValueDescription("Start, Stop")]
        StartStop
    }

    [Serializable]
    public enum AudioDemodFrequencyControl
    {
        /// <summary>
        /// Marker0 is shown as MR and Marker1 to Marker4 as M1 to M4.
        /// </summary>
        [ValueDescription("Marker MR")]
        Marker0,
        [ValueDescription("Marker M1")]
        Marker1,

        [ValueDescription("Marker M2")]
        Marker2,

        [ValueDescription("Marker M3")]
        Marker3,

        [ValueDescription("Marker M4")]
        Marker4,

        [ValueDescription("Selected Marker")]
        SelectedMarker,

        /// <summary>
        /// The frequency comes from the measurement's own frequency control rather than from any
        /// marker.
        /// </summary>
        [ValueDescription("Freq control")]
        MeasFreq
    }

    public interface IAudioDemodParameters
    {
        IBooleanParameter Enabled { get; }
        IEnumParameter<AudioDemodType> DemodType { get; }
        INumericParameter Gain { get; }
        IEnumParameter<AudioDemodFrequencyControl> FreqControl { get; }
        /// <summary>
        /// This is read-only, unlike the other members, and is exposed as a setting that callers
        /// cannot change.
        /// </summary>
        IReadOnlyNumericSetting MeasurementFreq { get; }
        INumericParameter IFBandwidth { get; }
    }
}
