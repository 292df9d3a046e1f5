/*
 * Explicit values 0 to 6 keep each window type's number fixed under reordering; CISPR and Hanning
 * are the only members without a ValueDescription attribute.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    [Serializable]
    public enum RBW_WindowType
    {
        [ValueDescription("Kaiser (RBW)")]
        Kaiser = 0,
        [ValueDescription("-6dB RBW (MIL)")]
        MIL6dB = 1,
        CISPR = 2,
        [ValueDescription("Blackman-Harris 4B")]
        BlackmanHarris_4B = 3,
        [ValueDescription("Uniform (none)")]
        Uniform = 4,
        [ValueDescription("Flat-Top (CW ampl)")]
        Flattop = 5,
        Hanning = 6
    }
}
