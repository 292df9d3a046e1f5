/*
 * Stored values are indexes 0 to 4 while the ValueDescription strings give the point counts, so
 * Points2401 is stored as 1.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    [Serializable]
    public enum SpectrumTracePoints
    {
        [ValueDescription("801")]
        Points801 = 0,

        [ValueDescription("2401")]
        Points2401 = 1,

        [ValueDescription("4001")]
        Points4001 = 2,

        [ValueDescription("8001")]
        Points8001 = 3,

        [ValueDescription("10401")]
        Points10401 = 4,
    }
}
