using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Audio demodulation mode.
    /// </summary>
    [Serializable]
    public enum AudioDemodulationMode
    {
        AM,
        FM,
    }

    /// <summary>
    /// State of the audio demodulation, including why it is disabled.
    /// </summary>
    [Serializable]
    public enum AudioDemodulationStatus
    {
        /// <summary>
        /// Enabled is the only active state. Every Disabled* value names the reason, so a new
        /// reason needs its own Disabled* entry.
        /// </summary>
        Disabled,
        DisabledConfigError,
        DisabledIFOutOfAcqBW,
        DisabledPowerTriggerInUse,
        DisabledSweptMode,
        DisabledTriggerInUse,
        DisabledTunedOutOfRange,
        Enabled,
        // Enabled, with a warning about the settings.
        WarningIFBandwidthSetOutsideDemodSpan,
        WarningAudioRateUnusable,
        WarningRequestedIFBandwidthOutsideDemodRange,
        WarningFMDeviationExceedsDemodRange,
        WarningIFBandwidthGreaterThanSampleRate,
        WarningCannotUseOptimalIFBandwidthForDemodType,
    }

    /// <summary>
    /// Audio demodulation settings of an RF input source.
    /// </summary>
    public interface IAudioDemodSettings
    {
        /// <summary>
        /// Writable setting, unlike the status below, which clients read but cannot set.
        /// </summary>
        IEnumSetting<AudioDemodulationMode> AudioDemodulationMode { get; }
        /// <summary>
        /// Reports the outcome of the other settings; a value of Enabled does not by itself mean
        /// Enable is on and valid.
        /// </summary>
        IEnumReadOnlySetting<AudioDemodulationStatus> AudioDemodulationStatus { get; }
        IBooleanSetting Enable { get; }
        /// <summary>
        /// This is a requested value; the status reports when the IF falls outside the acquisition
        /// bandwidth.
        /// </summary>
        INumericSetting RequestedIFBandwidth { get; }
        INumericSetting TuningOffsetFrequency { get; }
        INumericSetting AudioGain { get; }
    }
}
