/*
 * Exposes calibration and diagnostics as optional analyses, each reporting its enabled state and
 * analysis type, alongside the enabled and full option sets and two flags.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
    public interface IRSAOptions : IDisposable
    {
        IOptionalAnalysis Calibration { get; }

        IOptionalAnalysis Diagnostics { get; }

        IEnabledOptions EnabledOptions { get; }

        IAllOptions AllOptions { get; }

        bool DebuggingEnabled { get; }

        bool StartupAlignmentDisable { get; }
    }

    public interface IOptionalAnalysis
    {
        bool Enabled { get; }

        string AnalysisType { get; }
    }
}
