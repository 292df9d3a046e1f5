/*
 * Names each pulse measurement that callers pass to the result interfaces, such as GetResult,
 * GetFFTTraceResult, GetArrayResult and AverageTxInvalid, to choose which value to fetch. The
 * attributes on each value hold the text shown for it, with a full description and, for most
 * values, a shorter abbreviation.
 */
using System;
using Zalrotor.RF.RSA.Shared;


namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The values take implicit numbers from zero in declared order, so inserting or reordering
    /// members changes the number that any stored or serialized value maps to.
    /// </summary>
    [Serializable]
    public enum PulseResultType
    {
        [ValueAbbreviation("Avg ON")]
        [ValueDescription("Average ON Power")]
        AvgON,
        [ValueAbbreviation("Peak")]
        [ValueDescription("Peak Power")]
        PkPower,
        [ValueAbbreviation("Avg Tx")]
        [ValueDescription("Average Transmitted Power")]
        AvgTx,
        [ValueDescription("Pulse Width")]
        [ValueAbbreviation("Width")]
        Width,
        [ValueDescription("Rise Time")]
        [ValueAbbreviation("Rise")]
        Rise,
        [ValueAbbreviation("Fall")]
        [ValueDescription("Fall Time")]
        Fall,
        [ValueAbbreviation("Rep Int")]
        [ValueDescription("Repetition Interval (Sec)")]
        RepInt,
        [ValueAbbreviation("Rep Rate")]
        [ValueDescription("Repetition Rate (Hz)")]
        RepRate,
        [ValueDescription("Duty Factor (%)")]
        [ValueAbbreviation("Duty %")]
        DutyPct,  // percent duty factor 0-100.0
        [ValueAbbreviation("Duty")]
        [ValueDescription("Duty Factor (Ratio)")]
        DutyRatio,   // ratio duty factor 0-1.0
        /// <summary>
        /// Ripple and Droop have no ValueAbbreviation. The internal interface also reads ripple
        /// through GetResultRipple and GetArrayResultRipple, which take a units argument.
        /// </summary>
        [ValueDescription("Ripple")]
        Ripple,
        [ValueDescription("Droop")]
        Droop,
        [ValueDescription("Pulse-Pulse Phase Difference")]
        [ValueAbbreviation("Ø Diff")]
        PpPhase,
        [ValueAbbreviation("F Diff")]
        [ValueDescription("Pulse-Pulse Freq Difference")]
        PpFreq,
        [ValueDescription("RMS Freq Error")]
        [ValueAbbreviation("F Err RMS")]
        RMSFreqErr,
        [ValueAbbreviation("F Err Max")]
        [ValueDescription("Max Freq Error")]
        PkFreqErr,
        [ValueDescription("RMS Phase Error")]
        [ValueAbbreviation("Ø Err RMS")]
        RMSPhaseErr,
        [ValueAbbreviation("Ø Err Max")]
        [ValueDescription("Max Phase Error")]
        PkPhaseErr,
        [ValueDescription("Freq Deviation")]
        [ValueAbbreviation("Freq Dev")]
        FreqDev,
        [ValueDescription("Phase Deviation")]
        [ValueAbbreviation("Ø Dev")]
        PhaseDev,
        /// <summary>
        /// Time is last, so adding a value after it keeps every existing number unchanged.
        /// </summary>
        [ValueDescription("Time")]
        [ValueAbbreviation("Time")]
        Time,
    }
}
