using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// The measurement status conditions that MeasurementBase raises and clears itself while it
    /// fetches records and sets up the analysis window; each is the PI error that the status
    /// system shows for it.
    /// </summary>
    public enum StatusConditionMessage
    {
        /// <summary>A record set was skipped because the measurement needs more than one acquisition.</summary>
        MultiAcquisition = (int)LancerPIErrors.MultiAcqRequiresPrimary,
        /// <summary>The record does not cover the span the measurement needs.</summary>
        InsufficientSpan = (int)LancerPIErrors.AcquisitionBandwidthTooSmall,
        /// <summary>No record could be had.</summary>
        NoData = (int)LancerPIErrors.CantGetAcquisitionData,
        /// <summary>The record set asked for in a reanalysis comes from a multi-acquisition.</summary>
        ErrorsInRecord = (int)LancerPIErrors.ReanalysisOnRTData,
        /// <summary>The record is not from a real-time acquisition (or a set holds several records).</summary>
        ModeChanged = (int)LancerPIErrors.PrimaryMultiAcq,
        /// <summary>The analysis window was cut to fit the record.</summary>
        TruncatedAnalysis = (int)LancerPIErrors.AnalysisLengthTooLong,
        /// <summary>Too few samples are left for the analysis.</summary>
        InsufficientMargin = (int)LancerPIErrors.InsufficientAnalysisLength,
    }
}
