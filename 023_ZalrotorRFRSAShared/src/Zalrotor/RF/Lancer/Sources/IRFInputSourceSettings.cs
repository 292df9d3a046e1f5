/*
 * Declares the types used for RF input acquisition: a three-state dither request, a read-only
 * snapshot of the values an acquisition was set up with, and the source settings interface. That
 * interface exposes adjustable values as setting objects, alongside trigger, audio demodulation
 * and signal path objects. One method builds a signal path for a given SignalPathType and another
 * takes one in.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Sources
{
    /// <summary>
    /// Dither request.
    /// </summary>
    [Serializable]
    public enum DitherControl
    {
        /// <summary>
        /// DoNotCare is 0, so it is the value of any DitherControl that was never assigned.
        /// </summary>
        DoNotCare,
        On,
        Off,
    }

    /// <summary>
    /// Settings used to acquire RF input data.
    /// </summary>
    public interface IRFInputDataSettings
    {
        bool ValidSettings { get; }
        uint AcquisitionSamples { get; }
        uint PreAcquisitionSamples { get; }
        uint PostAcquisitionSamples { get; }
        double Attenuation { get; }
        double CenterFrequency { get; }
        double AcquisitionCenterFrequency { get; }
        bool DitherOn { get; }
        bool Preamp { get; }
        double ReferenceLevel { get; }
        double Span { get; }
        double SamplingFrequency { get; }
        double AcquisitionBandwidth { get; }
        /// <summary>
        /// These board limits are read-only here; GetBoardSamplingInfo returns the same kind of
        /// pair for a given span.
        /// </summary>
        double MaxBoardSamplingFrequency { get; }
        double MaxBoardSpan { get; }
        bool MultipleAcquisitions { get; }
    }

    /// <summary>
    /// Settings of the RF input acquisition source.
    /// </summary>
    public interface IRFInputSourceSettings : ISourceSettings, ISourceSettingsBase
    {
        INumericSetting CenterFrequency { get; }
        INumericSetting NextCenterFrequencyHint { get; }
        IEnumSetting<DitherControl> DitherControl { get; }
        INumericSetting ReferenceLevel { get; }
        INumericSetting Span { get; }
        IRFInputSourceSignalPath SignalPathObject { get; }
        ITriggerSettings TriggerSettings { get; }
        IAudioDemodSettings AudioDemodSettings { get; }
        double MaximumRealtimeSpan { get; }

        /// <summary>
        /// Raised when an alignment has completed.
        /// </summary>
        event EventHandler AlignmentCompleted;

        /// <summary>
        /// Both results come back only through out parameters.
        /// </summary>
        void GetBoardSamplingInfo(double span, out double maxBoardSampleFreq, out double maxBoardSpan);
        void GetSampleFreqAndSpanLimit(double desiredSpan, double desiredCenterFreq, out double sampleFreq, out double maxSpan, out double maxBoardSpan);
        void SetSignalPathObject(IRFInputSourceSignalPath sigPathObj);
        /// <summary>
        /// Because Standard and Auto are aliases of Default, and Spectrum and MinimizeDistortion
        /// are aliases of HighestSFDR, a request made with one of these names cannot be told apart
        /// from a request made with the value it aliases.
        /// </summary>
        IRFInputSourceSignalPath CreateSignalPathObject(SignalPathType type);
    }
}
