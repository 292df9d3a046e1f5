/*
 * Serializable trace-point caps numbered 0 to 4 explicitly; the stored value is this index, so
 * TenK is 1, not 10000.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    [Serializable]
    public enum MaxTracePoints
    {
        [ValueDescription("1K")]
        OneK = 0,
        [ValueDescription("10K")]
        TenK = 1,
        [ValueDescription("100K")]
        OneHundredK = 2,
        [ValueDescription("1M")]
        OneM = 3,
        [ValueDescription("Never decimate")]
        NoLimit = 4, 
    }
}
