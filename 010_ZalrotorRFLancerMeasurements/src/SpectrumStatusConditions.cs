/*
 * Status codes are numbered explicitly from 100, so default(SpectrumStatusConditions), which is
 * zero, names no member.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public enum SpectrumStatusConditions
    {
        None = 100,
        AnalysisFailure = 101,
        RBWRestricted = 102
    }
}
