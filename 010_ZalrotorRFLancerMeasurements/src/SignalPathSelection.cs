/*
 * Explicitly numbered 0 to 3 with Auto first, so default(SignalPathSelection) is Auto; Auto has no
 * ValueDescription attribute.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    [Serializable]
    public enum SignalPathSelection
    {
        Auto = 0,
        [ValueDescription("Minimize Sweep Time")]
        MinimizeSweep = 1,
        [ValueDescription("Maximize Dynamic Range")]
        MaximizeDynamicRange = 2,
        [ValueDescription("Minimize Noise")]
        MinimizeNoise = 3
    }
}
