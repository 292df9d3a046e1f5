/*
 * Declares the option enums and result contracts of a spurious measurement. ISpurii gives a
 * read-only, indexed view of the found spurs and raises ValueChanged. ISpuriiInternal adds the
 * calls that fill it: Clear, SetSpurs for one named range at a time, and ResultsChanged.
 * ISpuriousMeasurement joins the parameters to the results and is disposable.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    [Serializable]
    public enum SpursSelection
    {
        All,
        OverLimitOnly
    }

    [Serializable]
    public enum LimitsAppearance
    {
        Shaded,
        [ValueDescription("Line only")]
        Line,
        Off
    }

    [Serializable]
    public enum PowerReferenceSelection
    {
        Carrier,
        [ValueDescription("Manual level")]
        Manual,
        [ValueDescription("No reference")]
        None,
    }

    [Serializable]
    public enum SignalPathSelection
    {
        Auto,
        [ValueDescription("Minimize Sweep Time")]
        MinimizeSweep,
        [ValueDescription("Maximize Dynamic Range")]
        MaximizeDynamicRange,
        [ValueDescription("Minimize Noise")]
        MinimizeNoise
    }

    /// <summary>
    /// The members are listed from fewest to most points, so their underlying integer values rise
    /// with the point count: Points801 is 0 and Points10401 is 4.
    /// </summary>
    [Serializable]
    public enum TracePoints
    {
        [ValueDescription("801")]
        Points801,
        [ValueDescription("2401")]
        Points2401,
        [ValueDescription("4001")]
        Points4001,
        [ValueDescription("8001")]
        Points8001,
        [ValueDescription("10401")]
        Points10401
    }

    /// <summary>
    /// Holds one spur's results. Limit violation is reported as an overall flag and as separate
    /// absolute and relative flags, each with the matching peak amplitude and the limit at that
    /// peak. Range is the only member that can be set.
    /// </summary>
    public interface ISpurious
    {
        string Range { get; set; }
        bool ViolatesLimits { get; }
        bool ViolatesAbsoluteLimits { get; }
        bool ViolatesRelativeLimits { get; }
        IScalarResult Frequency { get; }
        IScalarResult RelativeFrequency { get; }
        IScalarResult PeakAbsoluteAmplitude { get; }
        IScalarResult LimitAtPeakAbsolute { get; }
        IScalarResult PeakRelativeAmplitude { get; }
        IScalarResult LimitAtPeakRelative { get; }
    }

    /// <summary>
    /// Describes the reference power passed to SetSpurs: no reference, not yet measured, or valid.
    /// </summary>
    [Serializable]
    public enum ReferencePowerStatus
    {
        NoReference,
        NotMeasured,
        Valid
    }

    public interface ISpurii
    {
        int Count { get;}
        ISpurious this[int index] { get;}

        event EventHandler ValueChanged;
    }
    public interface ISpuriiInternal : ISpurii
    {
        void Clear();
        /// <summary>
        /// Takes the name of one range and its spurs, together with the reference power level, its
        /// status and the acquisition time span they belong to.
        /// </summary>
        void SetSpurs( string range, Spur[] spurs, double referencePower, ReferencePowerStatus referencePowerStatus, AcquisitionTimeSpan timeSpan );
        int TotalCount { get; }
        ISpurious GetSpur( int index );
        void ResultsChanged();
        /// <summary>
        /// AllPass is read-only, so its value depends on the spurs that were last given to
        /// SetSpurs.
        /// </summary>
        bool AllPass { get; }
    }

    public interface ISpuriousMeasurement : IMeasurement, IDisposable
    {
        ISpuriousParameters Parameters { get; }
        ISpuriousResults Results { get; }
    }
}
