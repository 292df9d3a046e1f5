/*
 * Explicitly numbered selector values 0 to 4; RBW is the only member without a ValueDescription
 * attribute, unlike the four length and offset choices.
 */
using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    [Serializable]
    public enum OverviewControl
    {
        [ValueDescription("Analysis Length")]
        AnalysisLength = 0,
        [ValueDescription("Analysis Offset")]
        AnalysisOffset = 1,
        [ValueDescription("Spectrum Length")]
        SpectrumLength = 2,
        [ValueDescription("Spectrum Offset")]
        SpectrumOffset = 3,
        RBW = 4,
    }
}
