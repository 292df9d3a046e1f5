using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// This interface is used to represent a single <em>floating point value analysis result</em> to and between an analysis and its
    /// client.  It defines a value field, with allowed range of values encapsulated in the interface object, which can be manipulated
    /// directly in the analysis, without requiring cross-process communication.  Allowed units are always <em>base units</em> for
    /// scalar results only, and are generally supplied as a convenience to provide special information for special analyses.
    /// 
    /// <note>Scalar results are generally used to connect analyses to the client graphical user interface, and typically are used to
    /// show <em>measured results</em>.</note>
    /// </summary>
    public interface IScalarResult : IResult
    {
        /// <summary>
        /// Provides the value in terms of the base units.  This value is clipped to the range
        /// specified by the units.
        /// </summary>
        double Value { get; }

        /// <summary>
        /// Gets the base units of the instance, which also defines the range.
        /// </summary>
        /// <see cref="UnitsType"/>
        UnitsType BaseUnits { get; }

        /// <summary>
        /// Accepts a value for the amplitude result in the current release cycle.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="timeSpan">
        /// Indicates the time range in the acquisition source that this result represents.
        /// This is informational, only, and purely for reporting purposes when used by the
        /// search engine.
        /// </param>
        SetVal SetValue(double val, AcquisitionTimeSpan timeSpan);

        /// <summary>
        /// Accepts a value for the analysis result in the current release cycle, expressed in the units
        /// provided.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="timeSpan">
        /// Indicates the time range in the acquisition source that this result represents.
        /// This is informational, only, and purely for reporting purposes when used by the
        /// search engine.
        /// </param>
        /// <param name="units"></param>
        SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units);

        /// <summary>
        /// Accepts a value for the amplitude result in the current release cycle.  This allows the programmer to simultaneously
        /// alert the interface that the receiver may need full results, e.g. vector information, rather
        /// than simply the common simple or complex information.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="timeSpan">
        /// Indicates the time range in the acquisition source that this result represents.
        /// This is informational, only, and purely for reporting purposes when used by the
        /// search engine.
        /// </param>
        /// <param name="fullResults">Indicate whether the full results are desired.</param>
        SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, bool fullResults);

        /// <summary>
        /// Accepts a value for the analysis result in the current release cycle, expressed in the units
        /// provided.  This allows the programmer to simultaneously
        /// alert the interface that the receiver may need full results, e.g. vector information, rather
        /// than simply the common simple or complex information.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="timeSpan">
        /// Indicates the time range in the acquisition source that this result represents.
        /// This is informational, only, and purely for reporting purposes when used by the
        /// search engine.
        /// </param>
        /// <param name="units"></param>
        /// <param name="fullResults">Indicate whether the full results are desired.</param>
        SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units, bool fullResults);

        /// <summary>
        /// Gets the value in the units provided.
        /// </summary>
        double GetValue(
            UnitsType units
        );

        /// <summary>
        /// Converts the internal value of the method to the appropriate string.
        /// The returned string is appropriate for display.  Internally (within
        /// the results system), there is a preference for referring to attributes
        /// by their 'what' settings, as in MEAN or MAXIMUM.
        /// </summary>
        string[] ToStrings();

        /// <summary>
        /// Converts as above to a string representation including units and all specified forms.
        /// </summary>
        string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits);

        /// <summary>
        /// Converts the value to a string of suitable representation, where the metric
        /// prefix is not specified, but the number of digits is.
        /// </summary>
        string[] ToStrings(RoundMode mode, int numDigits);

        /// <summary>
        /// Converts a value in the domain <c>fromUnits</c> to the corresponding value
        /// in the domain <c>toUnits</c>.
        /// </summary>
        double Convert(double val, UnitsType fromUnits, UnitsType toUnits);

        /// <summary>
        /// Used to inform clients of the Value property has changed.
        /// </summary>
        event EventHandler ValueChanged;

        /// <summary>
        /// Used to inform clients the BaseUnits of the control have changed.
        /// </summary>
        event EventHandler BaseUnitsChanged;
    }
}
