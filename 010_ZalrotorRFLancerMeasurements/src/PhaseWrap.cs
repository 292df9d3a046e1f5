/*
 * Two phase display choices with implicit values, so ModuloPi is 0 and the default.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    [Serializable]
    public enum PhaseWrap
    {
        [ValueDescription("Modulo +/-PI (wrapped)")]
        ModuloPi,
        [ValueDescription("Continuous (unwrapped)")]
        Continuous
    }
}
