using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Identifies the source of ILogMessage objects.
    /// </summary>
    [Serializable]
    public enum SourcePINum
    {
        /// <summary>
        /// Condition associated with data which preceded a user command to change the Stop frequency because to acquire data for the entire span could cause data loss.
        /// </summary>
        StopFrequencyLimitExceeded = 2980,
        /// <summary>
        /// Condition associated with data which preceded a user command to change the digitizer's record length (because to acquire data for the specified span, the acquisition bandwdith, or the decimation ratio) could cause data loss.
        /// <remarks>SetRecordLength() and SetAvgingFactor() can cause this.</remarks>
        /// </summary>
        InsufficientDigitizerSamples,

        /// <summary>
        /// Condition associated with data which preceded a user command to change the span or the acquisition bandwidth because to acquire data for the specified span or the acquisition bandwidth could cause data loss.
        /// <remarks>ConfigureProcessing() and SetSignalPathAcquisitionBandwidth() can cause this.</remarks>
        /// </summary>
        DecimationRateTooHigh,

        /// <summary>
        /// Condition associated with data which preceded a user command to decrease the start frequency because to acquire data for the entire span could cause data loss.
        /// <remarks>ConfigureProcessing() can cause this.</remarks>
        /// </summary>
        StartFrequencyLimitExceeded,

        /// <summary>
        /// Condition associated with data which preceded a user command to enable the MultiAcqez mode because it is not supported for this hardware platform for this span and acquisition bandwidth
        /// </summary>
        MultiAcqNotSupported,

        /// <summary>
        /// Condition associated with data which preceded a user command to reposition the trigger because a pretrigger value v3 was invalid for the configured span and acquisition bandwidth
        /// </summary>
        TriggerPositionNotSupported,

        /// <summary>
        /// Condition associated with data which downconversion results showed No memory
        /// </summary>
        OutOfMemoryDownconverter,

        /// <summary>
        /// Condition associated with data which downconversion results showed any other failure
        /// </summary>
        DownconversionFailure,
        /// <summary>
        /// Condition associated with data which will yield wrong results because power calibration was not performed with the correct frequency or some part of the calibration result is missing.<br/>
        /// This status value is asserted as long as the indicated settings persist.<br/>
        /// </summary>
        Uncalibrated,
        /// <summary>
        /// These placeholders exist only to hold positions. Every member after
        /// StopFrequencyLimitExceeded at 2980 counts up by one from it, so removing or reordering
        /// any Unused entry would shift the value of every member that follows.
        /// </summary>
        Unused9,
        Unused10,

        /// <summary>
        /// Indicates a hardware failure was discovered while the measurement application was running.<br/>
        /// This status condition is cleared when the condition is no longer occurring.<br/>
        /// </summary>
        HWFailure,
        /// <summary>
        /// This placeholder keeps DiagnosticsHWFailure one value after the slot that follows
        /// HWFailure.
        /// </summary>
        Unused11,

        /// <summary>
        /// Notify that the built-in self test failed.
        /// </summary>
        DiagnosticsHWFailure,

        /// <summary>
        /// This run of ten placeholders, Unused12 through Unused21, holds the gap before
        /// RFAcqBWTooNarrow. The position is counted as 2980 plus the number of members before it.
        /// </summary>
        Unused12,
        Unused13,
        Unused14,
        Unused15,
        Unused16,
        Unused17,
        Unused18,
        Unused19,
        Unused20,
        Unused21,
        /// <summary>
        /// Warning that the RF Acquisition bandwidth is within 25 kHz of the measurement span (possible aliasing)
        /// </summary>
        RFAcqBWTooNarrow,

        /// <summary>
        /// Warning that the RF Acquisition has been made too large for proper system operation.  Overflows could happen.
        /// </summary>
        RFAcqBWTooLarge,
        /// <summary>
        /// These two placeholders keep ExternalRefNotValid and UnableLockExternalRef at their
        /// counted positions.
        /// </summary>
        Unused22,
        Unused23,

        /// <summary>
        /// Notify that the external reference is not valid.
        /// </summary>
        ExternalRefNotValid,

        /// <summary>
        /// Notify that cannot lock external reference.
        /// </summary>
        UnableLockExternalRef,
        /// <summary>
        /// These two placeholders keep SourceFactoryError and the error members after it at their
        /// counted positions.
        /// </summary>
        Unused24,
        Unused25,
        /// <summary>
        /// Parent for Factory Report
        /// </summary>
        SourceFactoryError,

        /// <summary>
        /// Alignment Failure
        /// </summary>
        AlignmentFailureError,
        /// <summary>
        /// The operational and driver errors follow AlignmentFailureError in the same order as they
        /// do in SourceCondition. The numbers differ, though, because this enum begins at 2980 and
        /// has its own gaps.
        /// </summary>
        SourceOperationalError,
        SourceHWDriverError,
        /// <summary>
        /// Source Report Overtemperature
        /// </summary>
        OverTemperatureShutdownError,
        /// <summary>
        /// Source Report HW Event Manager
        /// </summary>
        HWEventManagerError,
        /// <summary>
        /// Source Disable Digital Preselector bit when not in DBm
        /// </summary>
        DPxDisabledInNonDBm,
        /// <summary>
        /// These three placeholders keep ExtCorrTableChannelAmp at its counted position.
        /// </summary>
        Unused26,
        Unused27,
        Unused28,

        /// <summary>
        /// External Frequency Correction Table to account for Channel Amp Degradation over Frequency
        /// </summary>
        ExtCorrTableChannelAmp,
        /// <summary>
        /// This placeholder keeps ExtCorrTableOverallAmpExceeded one slot after the position that
        /// follows ExtCorrTableChannelAmp.
        /// </summary>
        Unused29,

        /// <summary>
        ///GPU corr table + External amplitude accuracy correction table + spurious table > 2.8 dB(now its being fixed to 30/11/2016) (amplitude accuracy not guaranteed)
        /// </summary>
        ExtCorrTableOverallAmpExceeded,

        /// <summary>
        /// (FastFrame) Inhibit because of trigger mode is Continuous or Mutlti-Shot Average.
        /// </summary>
        FastFrameMultiAcqInhibit,

        /// <summary>
        /// Attenuation changes exceed the limit
        /// </summary>
        AttenuatorLimitExceeded,

        /// <summary>
        /// Notify the warning condition that settings changes are not allowed during the POSSIBLE state of a Trigger.
        /// </summary>
        SettingsInhibit
        
    }
}
