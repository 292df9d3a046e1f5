/*
 * Measurement conditions numbered from 1000 in declaration order. Each equals the LancerPIErrors
 * member of the same name. For example, PulseAcqBWGTChirpBW is the twentieth member, so 1000 + 19
 * = 1019, as in LancerPIErrors. Inserting or reordering members shifts every later value and
 * breaks that match.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum MeasurementCondition {
        TDBWActual = 1000,
        AvgTxNotValidForVoltsUnits,
        RBWIncreased,
        RBWDecreased,
        RBWUnachievable,
        PulseAmbiguousPulseShape,
        PulsePhaseMeasLocErr,
        PulseNoPulseFound,
        PulseNoFFT,
        DemodNoBurst,
        MeasuringNoise,
        AudioDemodDisabled,
        AudioDemodSweptMode,
        AudioDemodTriggerInUse,
        AudioDemodTunedOutOfRange,
        CalibrationError,
        OBWAcqBWTooSmallRBW,
        OBWAcqBWTooSmall,
        OBWxdBBWGreaterMeasBW,
        PulseAcqBWGTChirpBW,
        PulseFFTNotEnoughPulses,
        MaxSamplesReached,
        PulseReachedTimeLimit,
        PulseOutOfMemory,
        BWLimitedByAcqBW,
        FastFrameInUse,
        AnalysisLengthNotAuto,
        CarrierNotFound,
        CISPRProgressMessage,
        InsufficientCISPRPieces,
        AcqBWTooLargeForRBW_CISPRMode,
        CISPR_FastFrameInUseByOtherMeasurement,
        VBW_AnalysisLengthTooShort,
        VBW_AnalysisLengthTooLong
    }
}
