/*
 * Catalog of status and error conditions. Each has a PIError attribute whose first argument is the
 * message text; line breaks are embedded as \n. The remaining arguments are numbers, bools, a
 * Severity or a PIStatusRegister, depending on the constructor form. Values are explicit, so
 * declaration order is free. Every number from 100 to 130, from 1000 to 1033 and from 2000 to 2055
 * appears exactly once. In every entry, the last argument is 0 exactly where a false comes just
 * before it.
 */
using System;

namespace Zalrotor.RF.RSA.Shared {
    [Serializable]
    public enum LancerPIErrors {
        /// <summary>
        /// In the 100 block, each nonzero last argument is 2800 plus the value. For example,
        /// SetupFailure = 100 passes 2900 and OutOfMemory = 127 passes 2927.
        /// </summary>
        [PIError("Setup error", 27, 2900)]
        SetupFailure = 100,
        [PIError("Disabled: data is from swept acquisition", 18, 2901)]
        PrimaryMultiAcq = 101,
        [PIError("Needs swept acq or larger Acq BW -\nAcquire data while display is selected", 16, 2902)]
        MultiAcqRequiresPrimary = 102,
        /// <summary>
        /// Five-argument form: the message, two integers, a bool and the last number. The form
        /// above passes only the message, one integer and the last number.
        /// </summary>
        [PIError("Acq BW too small for current setup", 22, 1, true, 2903)]
        AcquisitionBandwidthTooSmall = 103,
        [PIError("Can't get acquisition data record", 11, 2904)]
        CantGetAcquisitionData = 104,
        /// <summary>
        /// Entries with a Severity in second place pass no other integer there. Severity.High is 3.
        /// </summary>
        [PIError("Can't open the requested display", Severity.High, 2905)]
        CantCreateMeasurement = 105,
        [PIError("Analysis failure", 31, 2906)]
        AnalysisFailure = 106,
        /// <summary>
        /// 127 and 128 are declared among the 106-range entries. Their place changes no value,
        /// because every value is explicit.
        /// </summary>
        [PIError("Not enough virtual memory for measurement", 39, 2927)]
        OutOfMemory = 127,
        [PIError("Incomplete analysis", 38, 2928)]
        EarlyAnalysisTermination = 128,
        /// <summary>
        /// Entries ending in false, 0 have no 29xx partner. AnalysisLengthTooLong = 107 therefore
        /// leaves 2907 unused.
        /// </summary>
        [PIError("Analysis Length was limited", 71, false, 0)]
        AnalysisLengthTooLong = 107,
        [PIError("Analysis length too small\nfor current setup", 28, false, 0)]
        InsufficientAnalysisLength = 108,
        /// <summary>
        /// The two Math trace entries differ in second argument (62 and 63). Their last arguments
        /// are 2909 and 2926, each the value plus 2800.
        /// </summary>
        [PIError("No Math trace: unmatched trace lengths", 62, 2909)]
        MathTraceCountMismatch = 109,
        [PIError("No Math trace: unmatched trace X range", 63, 2926)]
        MathTraceXRangeMismatch = 126,
        [PIError("Analysis time was adjusted", 72, false, 0)]
        AnalysisTimeAdjusted = 110,
        /// <summary>
        /// The two AcqDataTooShort entries share the same message and second argument 19. They
        /// differ only in value (111 vs 129) and last argument (2911 vs 2929).
        /// </summary>
        [PIError("Not enough samples for current setup", 19, 2911)]
        AcqDataTooShort = 111,
        [PIError("Not enough samples for current setup", 19, 2929)]
        AcqDataTooShort2 = 129,
        [PIError("Can't replay data from swept acq.", 6, 2912)]
        ReanalysisOnRTData = 112,
        [PIError("Can't replay. Live data \nneeded for swept settings.", 7, 2913)]
        ReanalysisInRTMode = 113,
        /// <summary>
        /// All four search entries pass 87. The first two pass 2920 and 2921; the two ending in
        /// false, 0 pass 0.
        /// </summary>
        [PIError("Search condition for this result is already defined.", 87, 2920)]
        SearchDefinitionAddNode = 120,
        [PIError("Search condition for this result was not found.", 87, 2921)]
        SearchDefinitionRemoveNode = 121,
        [PIError("Search result not enabled.", 87, false, 0)]
        SearchResultNotEnabled = 122,
        [PIError("Search result no longer available.", 87, false, 0)]
        SearchResultNotValid = 123,

        /// <summary>
        /// Every entry in this group uses a Severity: High, except FatalError, which uses Fatal
        /// (1).
        /// </summary>
        [PIError("Recall failed: Setup not completely restored", Severity.High, 2914)]
        SetupRestoreError = 114,
        [PIError("Recall failed: problem with file or file contents", Severity.High, 2915)]
        RestoreError = 115,
        [PIError("Save failed: file not saved", Severity.High, 2916)]
        SaveError = 116,
        [PIError("Unexpected software error. Please cycle power and try again.\nIf the problem persists, contact your Zalrotor Service Center.", Severity.Fatal, 2917)]
        FatalError = 117,
        [PIError("Export failed: file not saved", Severity.High, 2918)]
        ExportError = 118,
        [PIError("Export failed: unable to open results file \nfor export. File not saved.", Severity.High, 2919)]
        ExportOpenError = 119,
        /// <summary>
        /// The LoadError and AutoMaskError messages end in a colon and a space, so the text reads
        /// as the start of a longer message.
        /// </summary>
        [PIError("Load failed: ", Severity.High, 2924)]
        LoadError = 124,
        [PIError("StoreError: File not saved.", Severity.High, 2925)]
        StoreError = 125,
        [PIError("Mask creation error: ", Severity.High, 2930)]
        AutoMaskError = 130,

        /// <summary>
        /// Values 1000 to 1033 equal the MeasurementCondition members of the same names. Each
        /// nonzero last argument equals the same-named MeasurementPINum value; for example,
        /// TDBWActual = 1000 passes 2940.
        /// </summary>
        [PIError("TDBW actual", 68, true, true, 2940)]
        TDBWActual = 1000,
        [PIError("Avg Tx only available in power units", 76, false, 0)]
        AvgTxNotValidForVoltsUnits = 1001,
        [PIError("RBW increased to", 64, true, true, 2942)]
        RBWIncreased = 1002,
        [PIError("RBW limited by Acq BW to", 65, true, true, 2943)]
        RBWDecreased = 1003,
        [PIError("RBW conflict - Increase Span \nor Analysis Length", 29, 2944)]
        RBWUnachievable = 1004,
        [PIError("Pulse detection error", 42, false, 0)]
        PulseAmbiguousPulseShape = 1005,
        [PIError("Setup error: Define > Measurement Point is too late", 41, false, 0)]
        PulsePhaseMeasLocErr = 1006,
        [PIError("No pulses found", 59, false, 0)]
        PulseNoPulseFound = 1007,
        [PIError("No FFT (not all pulses have results)", 59, false, 0)]
        PulseNoFFT = 1008,
        /// <summary>
        /// PulseFFTNotEnoughPulses is valued 1020 but declared among the 1000s. Here it shares
        /// second argument 59 with PulseNoPulseFound and PulseNoFFT.
        /// </summary>
        [PIError("No FFT (not enough pulses)", 59, false, 0)]
        PulseFFTNotEnoughPulses = 1020,
        [PIError("AcqBW too low for current Chirp BW setting", 60, true, 2959)]
        PulseAcqBWGTChirpBW = 1019,
        [PIError("Analysis time was adjusted - reached time limit", 70, false, 0)]
        PulseReachedTimeLimit = 1022,
        [PIError("Not enough memory for measurement", 39, 2963)]
        PulseOutOfMemory = 1023,

        [PIError("No burst detected", 61, false, 0)]
        DemodNoBurst = 1009,
        [PIError("Measuring Noise", 30, false, 0)]
        MeasuringNoise = 1010,
        /// <summary>
        /// The four audio entries share second argument 74 and pass 2951 to 2954.
        /// AudioDemodTunedOutOfRange is 1014 with 2954, though it is declared before 1012 and 1013.
        /// </summary>
        [PIError("Audio disabled: configuration problem", 74, true, 2951)]
        AudioDemodDisabled = 1011,
        [PIError("Audio disabled: IF band outside Acq BW", 74, true, 2954)]
        AudioDemodTunedOutOfRange = 1014,
        [PIError("Audio Demod disabled: swept acquisition", 74, true, 2952)]
        AudioDemodSweptMode = 1012,
        [PIError("Audio Demod disabled: trigger in use", 74, true, 2953)]
        AudioDemodTriggerInUse = 1013,

        [PIError("Calibration error.\nSee Windows Event Viewer for error detail.", Severity.High, 2955)]
        CalibrationError = 1015,
        /// <summary>
        /// The three OBW entries share second argument 75 and pass 2956 to 2958 in value order.
        /// </summary>
        [PIError("Analysis Failure: AcqBW < MeasBW + (5 x RBW)", 75, true, 2956)]
        OBWAcqBWTooSmallRBW = 1016,
        [PIError("Analysis Failure: AcqBW must be 10kHz or more", 75, true, 2957)]
        OBWAcqBWTooSmall = 1017,
        [PIError("x dB BW > Meas BW", 75, true, 2958)]
        OBWxdBBWGreaterMeasBW = 1018,
        [PIError("BW actual (limited by Acq BW)", 23, true, true, 2964)]
        BWLimitedByAcqBW = 1024,

        [PIError("CISPR not available in FastFrame. Uncheck FastFrame in the Acquire panel.", 13, true, true, 2965)]
        FastFrameInUse = 1025,
        [PIError("Analysis length must be in auto", 36, true, 2966)]
        AnalysisLengthNotAuto = 1026,
        [PIError("Carrier not found", 35, 2967)]
        CarrierNotFound = 1027,
        /// <summary>
        /// This entry ends in false, 0, and it sits between CarrierNotFound (2967) and
        /// InsufficientCISPRPieces (2969). At 2968, MeasurementPINum has only Unused11.
        /// </summary>
        [PIError("CISPR:", 37, false, 0)]
        CISPRProgressMessage = 1028,
        [PIError("CISPR accuracy limited by acq memory.\nAdjust RBW or freq range", 33, true, 2969)]
        InsufficientCISPRPieces = 1029,
        [PIError("CISPR: Acq BW too small for RBW.\nTry increasing span or freq range", 24, true, true, 2970)]
        AcqBWTooLargeForRBW_CISPRMode = 1030,
        [PIError("Insufficient data for CISPR.\nAcquire while display is selected.", 34, true, 2971)]
        CISPR_FastFrameInUseByOtherMeasurement = 1031,

        [PIError("VBW increased - Analysis Length too short", 66, true, 2972)]
        VBW_AnalysisLengthTooShort = 1032,
        [PIError("VBW does not use full \nAnalysis Length", 67, true, 2973)]
        VBW_AnalysisLengthTooLong = 1033,

        /// <summary>
        /// Valued 1021, but it passes 2974, the highest MeasurementPINum value, instead of a number
        /// next to its neighbours.
        /// </summary>
        [PIError("Analysis time was adjusted\nReached sample limit of", 69, true, 2974)]
        MaxSamplesReached = 1021,

        /// <summary>
        /// In the 2000 block, entries named DataFrom or DataAcq pass 1 as third argument. Their
        /// matching condition entries, such as PreampGT3GHz, Unaligned and HWFailure, pass -1.
        /// </summary>
        [PIError("Data acquired during RF ADC overrange", 43, 1, false, 0)]
        DataFromRFADCOverrange = 2000,
        [PIError("Simulated ADC overrange", 46, -1, false, 0)]
        SIM_ADCOverrange = 2001,
        [PIError("Data acquired during simulated RF ADC overrange", 45, 1, false, 0)]
        DataFromSimADCOverrange = 2002,
        [PIError("Preamp not specified for freqs > 3 GHz", 78, -1, false, 0)]
        PreampGT3GHz = 2003,
        [PIError("Data acquired with 3GHz preamp", 79, 1, false, 0)]
        DataFromPreampGT3GHz = 2004,
        /// <summary>
        /// The seven-argument form adds a PIStatusRegister and a number: Aligning passes
        /// OperationRegister with 0, Unaligned QuestionableCalRegister with 14, and
        /// LockedToExternalRef QuestionableFreqRegister with 9. These are the values of the
        /// matching *RegisterBits members.
        /// </summary>
        [PIError("Aligning", 0, 0, PIStatusRegister.OperationRegister, 0, false, 0)]
        Aligning = 2005,
        [PIError("Not aligned", 56, -1, PIStatusRegister.QuestionableCalRegister, 14, false, 0)]
        Unaligned = 2006,
        [PIError("unaligned data", 80, 1, false, 0)]
        DataFromUnaligned = 2007,
        /// <summary>
        /// From 2000 to 2047, each nonzero last argument is the value plus 980. For example,
        /// Uncalibrated = 2008 passes 2988 and AttenuatorLimitExceeded = 2046 passes 3026.
        /// </summary>
        [PIError("Not calibrated", 58, -1, 2988)]
        Uncalibrated = 2008,
        [PIError("Data from uncalibrated instrument", 81, 1, false, 0)]
        DataFromUncalibrated = 2009,
        [PIError("Dither: manual control", 83, -1, false, 0)]
        ManualDither = 2010,
        [PIError("Hardware failure - see Windows Event Viewer", 53, -1, 2991)]
        HWFailure = 2011,
        [PIError("Data acquired during hardware failure", 51, 1, false, 0)]
        DataFromHWFailure = 2012,
        [PIError("Hardware failure detected by Diagnostics", 54, -1, 2993)]
        DiagnosticsHWFailure = 2013,
        [PIError("Data acquired during RF dig gain overflow", 47, 1, false, 0)]
        DataFromRFDigitalGainOverflow = 2014,
        [PIError("Locking to ext freq ref signal...", 4, -1, false, 0)]
        LockingToExternalRef = 2015,
        /// <summary>
        /// This is the only entry whose message is null.
        /// </summary>
        [PIError(null, 86, 1, PIStatusRegister.QuestionableFreqRegister, 9, false, 0)]
        LockedToExternalRef = 2016,
        [PIError("No_RF_Deck mode", 85, false, 0)]
        NoRFDeckMode = 2017,
        [PIError("RF Attenuator: manual control", 84, -1, false, 0)]
        ManualAttenuator = 2018,
        [PIError("Saving acquisition ", 1, -1, false, 0)]
        SavingData = 2019,
        [PIError("Recalling acquisition data ", 2, -1, false, 0)]
        RestoringData = 2020,
        [PIError("Simulated data", 55, -1, false, 0)]
        SimulatedData = 2021,
        [PIError("Disabled: data is from swept acquisition", 12, 1, false, 0)]
        MultiAcqInhibit = 2022,
        [PIError("Disabled: Freq Mask Trigger in use", 5, 1, false, 0)]
        FreqMaskTriggerInhibit = 2023,
        [PIError("RBW too large for current Acq BW", 25, 1, true, 3004)]
        RFAcqBWTooNarrow = 2024,
        [PIError("RBW too small for current Acq BW", 26, 1, true, 3005)]
        RFAcqBWTooLarge = 2025,
        [PIError("Acq Sampling params: manual control", 82, -1, false, 0)]
        ManualSamplingControl = 2026,
        [PIError("Swept: RF Trig invalid for most signals", 77, -1, false, 0)]
        SweptTrigWarningRF = 2027,
        /// <summary>
        /// This form has a Severity and a bool before the last number. Both reference-lock failures
        /// use Severity.Severe (2).
        /// </summary>
        [PIError("External frequency reference signal not valid.\nUsing internal reference.", Severity.Severe, true, 3008)]
        ExternalRefNotValid = 2028,
        [PIError("Unable to lock to external frequency reference.\nUsing internal reference.", Severity.Severe, true, 3009)]
        UnableLockExternalRef = 2029,
        /// <summary>
        /// Same message as DataFromRFADCOverrange, but second argument 44 instead of 43. The two
        /// digital gain overflow entries likewise pass 47 and 48.
        /// </summary>
        [PIError("Data acquired during RF ADC overrange", 44, 1, false, 0)]
        DataFromRFADCOverrangeStatus = 2030,
        [PIError("Data acquired during RF dig gain overflow", 48, 1, false, 0)]
        DataFromRFDigitalGainOverflowStatus = 2031,
        [PIError("Source factory error.", Severity.High, 3012)]
        SourceFactoryError = 2032,
        [PIError("Alignment error.\nPlease run alignment again. If the problem persists, \ncontact your Zalrotor Service Center.", Severity.High, 3013)]
        AlignmentFailureError = 2033,
        [PIError("Operational error: unable to complete operation.\nPlease try again. If the problem persists, \ncontact your Zalrotor Service Center.\nSee Windows Event Viewer for error detail.", Severity.High, 3014)]
        SourceOperationalError = 2034,
        [PIError("Hardware error: unable to configure hardware.\nPlease try again. If the problem persists,\ncontact your Zalrotor Service Center.\nSee Windows Event Viewer for error detail.", Severity.High, 3015)]
        SourceHWDriverError = 2035,
        [PIError("Shutting down - internal temperature is too high.\n\nCheck fans and airflow. If the problem persists,\ncontact your Zalrotor Service Center.", Severity.High, 3016)]
        OverTemperatureShutdownError = 2036,
        [PIError("Hardware error detected.\nTo clear error, exit and restart the application.\nIf the problem persists, contact your Zalrotor Service Center.", Severity.High, 3017)]
        HWEventManagerError = 2037,
        [PIError("Disabled: RefLev too low\nfor Volts/Watts units", 17, 1, true, 3018)]
        DPxDisabledInNonDBm = 2038,
        [PIError("Decrease RefLev or increase\nAtten to prevent data errors", 57, -1, false, 0)]
        RefLevGTAtten = 2039,
        [PIError("Possible data errors - acquired with\nRefLev too much higher than RFAtten", 49, 1, false, 0)]
        DataAcqWithRefLevGTAtten = 2040,
        [PIError("Data acquired from data simulator", 3, 1, false, 0)]
        DataAcqFromSimulator = 2041,
        [PIError("Ext Corr > 20dB pk-pk in acq segment", 52, -1, true, 3022)]
        ExtCorrTableChannelAmp = 2042,
        [PIError("Ext Corr error - tables not applied", 50, 1, false, 0)]
        DataExtCorrTableChannelAmp = 2043,
        [PIError("Combined External Correction tables exceed the 60dB\npeak-to-peak limit. External Correction tables were\ndisabled. Please check table values and try again.", Severity.High, 3024)]
        ExtCorrTableOverallAmpExceeded = 2044,
        [PIError("Disabled: FastFrame doesn't support swept settings", 14, 1, true, 3025)]
        FastFrameMultiAcqInhibit = 2045,
        [PIError("Attenuator use currently exceeds the cautionary limit of\n1200 changes per hour. Operation was stopped to protect\nagainst premature wear-out.\n\nThe monitor function can be temporarily disabled in the\nAmplitude control panel or over the programmatic interface.\nSpecified lifetime for an attenuator is 10,000,000 changes.", Severity.High, 3026)]
        AttenuatorLimitExceeded = 2046,
        [PIError("Disabled: settings conflict with selected measurement", 15, 1, true, 3027)]
        SettingsInhibit = 2047,
        /// <summary>
        /// From 2048 on, last arguments run 2980 to 2987 in value order instead of value plus 980.
        /// For example, 2051 passes 2983 and 2055 passes 2987.
        /// </summary>
        [PIError("Freq/AcqBW exceed digitizer nyquist rate", 8, 1, true, 2980)]
        StopFrequencyLimitExceeded = 2048,
        [PIError("Acq BW contains negative frequencies", 9, 1, true, 2983)]
        StartFrequencyLimitExceeded = 2051,
        [PIError("Insufficient time samples for current setup", 10, 1, true, 2981)]
        InsufficientDigitizerSamples = 2049,
        [PIError("Please enable \"Scope Settings> \nOther acquisition/horizontal settings\"", 21, 1, true, 2984)]
        MultiAcqNotSupported = 2052,
        [PIError("The decimation rate needed for downconversion to IQ is \ntoo high, and not supported", 20, 1, true, 2982)]
        DecimationRateTooHigh = 2050,
        [PIError("Scope Horizontal Position must be from 1 to 99%", Severity.High, 2985)]
        TriggerPositionNotSupported = 2053,
        [PIError("Digital IF downconverter out of virtual memory", Severity.High, 2986)]
        OutOfMemoryDownconverter = 2054,
        [PIError("Downconversion Failure", Severity.High, 2987)]
        DownconversionFailure = 2055,
    }
}
