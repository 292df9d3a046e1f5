using System;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Called when settings change.
    /// </summary>
    public delegate void SettingsChangeHandler();

    /// <summary>
    /// Acquisition algorithm of a signal path.
    /// </summary>
    public enum SignalPathAlgorithm
    {
        /// <summary>
        /// The name covers both single acquisition and the multiple-acquisition reference case.
        /// </summary>
        SingleAcquisitionMultipleAcquisitionRef,
        MultipleAcquisitionNonReference,
        // Values that no member above stands for.
        Fast,
        SetupNewCache,
        UseExisting,
        Preselect,
        Narrowband,
        Tweak,
    }

    /// <summary>
    /// Kind of signal path object.
    /// </summary>
    [Serializable]
    public enum SignalPathType
    {
        /// <summary>
        /// Serializable, so renaming or reordering members changes what saved states hold or
        /// restore.
        /// </summary>
        Default,
        MinimizeSweep,
        PhaseNoise,
        LowestNoise,
        HighestSFDR,
        ACPR,
        CalNorm,
        // Values that no member above stands for.
        Demodulation,
        Pulse,
        Transient,
        Audio,
        // Other names that callers use for the values above.
        Standard = Default,
        Spectrum = HighestSFDR,
        Highest_SFDR = HighestSFDR,
        Highest_SFDR_and_NF = HighestSFDR,
        MinimizeDistortion = HighestSFDR,
        Highest_NF = LowestNoise,
        MinimizeNoise = LowestNoise,
        Fastest = MinimizeSweep,
        Auto = Default,
        MaximizeDynamicRange = HighestSFDR,
    }

    /// <summary>
    /// Signal path of the RF input source.
    /// </summary>
    public interface IRFInputSourceSignalPath
    {
        /// <summary>
        /// Settable, so the path can be switched between the reference and non-reference algorithms
        /// after creation.
        /// </summary>
        SignalPathAlgorithm SignalPathAlgorithm { get; set; }
        double MeasurementBandwidth { get; set; }
        string Type { get; }
        double MaximumRealtimeSpan { get; }
    }

    /// <summary>
    /// Signal path used for ACPR measurements.
    /// </summary>
    public interface IACPRSignalPath : IRFInputSourceSignalPath
    {
        /// <summary>
        /// Write-only properties configure the path; their current values cannot be read back
        /// through this interface.
        /// </summary>
        bool UseNoiseCorrection { set; }
        bool ConfigureToAcquireNoise { set; }
        bool OptimizeDynamicRange { set; }
        bool NeedsWidebandAcq { set; }
    }

    /// <summary>
    /// Signal path used for phase noise measurements.
    /// </summary>
    public interface IPhaseNoiseSignalPath : IRFInputSourceSignalPath
    {
        /// <summary>
        /// Write-only offset; TuningRequirements below is the read side derived from the
        /// configuration.
        /// </summary>
        double Offset { set; }
        bool OptimizeDynamicRange { set; }
        PhaseNoiseTuningRequirement[] TuningRequirements { get; }
        double CarrierSearchBandwidth { get; }
    }

    /// <summary>
    /// Signal path that reports settings changes.
    /// </summary>
    public interface IInteractiveSignalPath
    {
        /// <summary>
        /// Write-only; the owner supplies the callback that the path invokes on settings changes.
        /// </summary>
        SettingsChangeHandler SettingsChangeFunction { set; }
    }

    /// <summary>
    /// Settings of the highest SFDR signal path.
    /// </summary>
    public interface IRFInputSourceSignalPathHighestSFDRSettings
    {
        double NoiseFloorImprovement { get; set; }
        bool IsSignalModulated { get; set; }
    }
}
