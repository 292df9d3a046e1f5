/*
 * Settings for a spurious search, covering range type, detector and filter, with display text on
 * several members. UserSpecified aliases Spurious.
 */
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    public enum RangeType
    {
        Reference,
        Spurious,
        UserSpecified = Spurious
    }

    /// <summary>
    /// Numbers match the wrapper's DetectorType where both exist: Average 0, RMS 4, 6 CISPRQPk, 7
    /// CISPRAvg, 8 CISPRPk, and PlusPeak at 1 like Max. A numeric cast between them keeps that
    /// meaning.
    /// </summary>
    public enum DetectorType
    {
		Average = 0,
        [ValueDescription("+Peak")]
        PlusPeak = 1,
		[ValueDescription("CISPR QPk")]
		QuasiPeak = 6,
		[ValueDescription("CISPR Avg")]
		CISPRAvg = 7,
		[ValueDescription("CISPR +Pk")]
		CISPRPeak = 8,
        RMS = 4,
    }

    public enum Filter
    {
        [ValueDescription("RBW")]
        RBW,
        [ValueDescription("-6dB RBW (MIL)")]
        MIL6dB,
		CISPR
    }
}
