using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis
{
    /// <summary>
    /// PI error numbers the GPRF plug-in reports with Error: the system's file errors
    /// (LancerPIErrors) for a ranges file that cannot be written or read.
    /// </summary>
    public static class StatusCode
    {
        public const int ErrorWritingFile = (int)LancerPIErrors.SaveError;
        public const int ErrorReadingFile = (int)LancerPIErrors.RestoreError;
    }
}
