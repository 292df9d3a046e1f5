/*
 * Declares the settings of one spurious frequency range and the collection that holds these
 * ranges. Each range has its own filter, video bandwidth, spur detection thresholds, detector,
 * limits and CISPR mode. The collection adds a conflict check and an event that reports limit
 * changes.
 */
using System;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    public interface ISpuriousMeasurementRange : IMeasurementRange
    {
        IEnumParameter<Filter> FilterShape { get; }
        INumericParameter FilterBandwidth { get; }
        IBooleanParameter VideoBandwidthEnable { get; }
        INumericParameter VideoBandwidth { get; }
        INumericParameter SpurAbsoluteThreshold { get; }
        INumericParameter SpurExcursion { get; }
        IEnumParameter<DetectorType> Detector { get; }
        /// <summary>
        /// Absolute and relative limits each have a start and a stop value and a flag that marks
        /// the two values as equal.
        /// </summary>
        INumericParameter AbsoluteLimitStart { get; }
        INumericParameter AbsoluteLimitStop { get; }
        IBooleanParameter AbsoluteLimitsEqual { get; }
        INumericParameter RelativeLimitStart { get; }
        INumericParameter RelativeLimitStop { get; }
        IBooleanParameter RelativeLimitsEqual { get; }
        IEnumParameter<LimitType> LimitTypeSelection { get; }
        IBooleanParameter CISPRMode { get; }
    }

    public interface ISpuriousMeasurementRangeCollection : IMeasurementRangesParameters<ISpuriousMeasurementRange>
    {
        /// <summary>
        /// Returns an int array for the ranges in conflict. A conflict with the carrier is reported
        /// separately through the out flag.
        /// </summary>
        int[] CheckForFrequencyConflicts(out bool carrierConflict);
        event EventHandler LimitsChanged;
    }
}
