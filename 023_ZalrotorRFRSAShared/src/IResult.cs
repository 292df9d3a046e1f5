/*
 * Base for analysis results, each carrying the acquisition time span it covers and a status, and
 * both raise change events.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Base interface of analysis results.
    /// </summary>
    public interface IResult : IDisposed2
    {
        ResultLimitInformation ResultInformation { get; }

        AcquisitionTimeSpan TimeSpan { get; }

        ResultStatus Status { get; }

        ulong NewValueCount { get; }

        void Invalidate();

        event EventHandler TimeSpanChanged;

        event EventHandler StatusChanged;
    }
}
