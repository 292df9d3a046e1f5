using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// Measurement status conditions raised by the shared measurement helpers.
    /// </summary>
    public static class MeasErrorCode
    {
        public const int VBWLengthTooShort = (int)LancerPIErrors.VBW_AnalysisLengthTooShort;
        public const int VBWLengthTooLong = (int)LancerPIErrors.VBW_AnalysisLengthTooLong;
    }
}
