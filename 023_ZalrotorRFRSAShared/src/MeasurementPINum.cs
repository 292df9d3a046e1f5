/*
 * Explicit numbers from 2940 to 2974. Each named member equals the last PIError argument of the
 * same-named LancerPIErrors entry; for example, CarrierNotFound = 2967.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum MeasurementPINum {
        TDBWActual = 2940,
        /// <summary>
        /// The UnusedN names hold the numbers in the run that no named member takes. Their suffixes
        /// are not in numeric order: Unused9 is 2949 and Unused6 is 2960.
        /// </summary>
        Unused1 = 2941,
        RBWIncreased = 2942,
        RBWDecreased = 2943,
        RBWUnachievable = 2944,
        Unused2 = 2945,
        Unused3 = 2946,
        Unused4 = 2947,
        Unused5 = 2948,
        Unused9 = 2949,
        Unused10 = 2950,
        AudioDemodDisabled = 2951,
        AudioDemodSweptMode = 2952,
        AudioDemodTriggerInUse = 2953,
        AudioDemodTunedOutOfRange = 2954,
        CalibrationError = 2955,
        OBWAcqBWTooSmallRBW = 2956,
        OBWAcqBWTooSmall = 2957,
        OBWxdBBWGreaterMeasBW = 2958,
        PulseAcqBWGTChirpBW = 2959,
        Unused6 = 2960,
        Unused7 = 2961,
        Unused8 = 2962,
        PulseOutOfMemory = 2963,
        BWLimitedByAcqBW = 2964,
        FastFrameInUse = 2965,
        AnalysisLengthNotAuto = 2966,
        CarrierNotFound = 2967,
        Unused11 = 2968,
        InsufficientCISPRPieces = 2969,
        AcqBWTooLargeForRBW_CISPRMode = 2970,
        CISPR_FastFrameInUseByOtherMeasurement = 2971,
        VBW_AnalysisLengthTooShort = 2972,
        VBW_AnalysisLengthTooLong = 2973,
        MaxSamplesReached = 2974
    }
}
