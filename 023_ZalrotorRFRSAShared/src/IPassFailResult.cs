/*
 * Declares a result holding a pass/fail value, always set together with the acquisition time span
 * it covers.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A result holding a pass/fail value.
    /// </summary>
    public interface IPassFailResult : IResult
    {
        PassFail Value { get; }

        SetVal SetValue(PassFail val, AcquisitionTimeSpan timeSpan);

        /// <summary>
        /// Same as above, plus a full-results flag.
        /// </summary>
        SetVal SetValue(PassFail val, AcquisitionTimeSpan timeSpan, bool fullResults);

        string[] ToStrings();

        event EventHandler ValueChanged;
    }
}
