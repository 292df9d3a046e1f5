using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Represents the type of STATUS output that the source may generate.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.Naming",
        "CA1717:OnlyFlagsEnumsShouldHavePluralNames",
        MessageId = "Conditions")]
    [Serializable()]
    public enum SourceCondition
    {
        /// <summary>
        /// Data collected for this result is overranged
        /// </summary>
        DataFromRFADCOverrange = 2000,

        /// <summary>
        /// Data is from the simulation ADC and is overranged
        /// </summary>
        SIM_ADCOverrange = 2001,

        /// <summary>
        /// Data is from the simulation ADC and is overranged
        /// </summary>
        DataFromSimADCOverrange = 2002,

        /// <summary>
        /// Frequency is above 3.0 GHz; Preamp switching occured
        /// </summary>
        PreampGT3GHz = 2003,

        /// <summary>
        /// Data acquired above 3.0 GHz caused preamp switching
        /// </summary>
        DataFromPreampGT3GHz = 2004,

        /// <summary>
        /// Aligning
        /// </summary>
        Aligning = 2005,

        /// <summary>
        /// Listens for Unaligned Source Condition
        /// </summary>
        Unaligned = 2006,

        /// <summary>
        /// Data should have been aligned, but some part of the alignment failed
        /// </summary>
        DataFromUnaligned = 2007,

        /// <summary>
        /// Listens for Uncalibrated Source Condition
        /// </summary>
        Uncalibrated = 2008,

        /// <summary>
        /// Data should have been calibrated, but was not
        /// </summary>
        DataFromUncalibrated = 2009,

        /// <summary>
        /// Listens for Manual Dither Condition
        /// </summary>
        ManualDither = 2010,

        /// <summary>
        /// Listens for HWFailure Condition
        /// </summary>
        HWFailure = 2011,

        /// <summary>
        /// Data from HW Failure
        /// </summary>
        DataFromHWFailure = 2012,

        /// <summary>
        /// Hardware failed self diagnostic testing
        /// </summary>
        DiagnosticsHWFailure = 2013,

        /// <summary>
        /// The RF Digital Gain is set to too high of a value for the base level.  There is a chance that data overfilled the 16 bit word
        /// </summary>
        DataFromRFDigitalGainOverflow = 2014,

        /// <summary>
        /// Hardware is in the process of locking to external reference
        /// </summary>
        LockingToExternalRef = 2015,

        /// <summary>
        /// Hardware has successfully locked to external reference
        /// </summary>
        LockedToExternalRef = 2016,

        /// <summary>
        /// No RF Deck is connected to the PC
        /// </summary>
        NoRFDeckMode = 2017,

        /// <summary>
        /// Manual Attenuator switch is currently set to FALSE
        /// </summary>
        ManualAttenuator = 2018,

        /// <summary>
        /// (DEPRECATED - DO NOT USE) System is currently saving a campaign
        /// </summary>
        SavingData = 2019,

        /// <summary>
        /// (DEPRECATED - DO NOT USE) System is currently opening/restoring a campaign
        /// </summary>
        RestoringData = 2020,

        /// <summary>
        /// The system is simulating data.
        /// </summary>
        SimulatedData = 2021,

        /// <summary>
        /// (DEPRECATED - DO NOT USE) System is setup in Multi Acquisition mode. No trigger setups allowed.
        /// </summary>
        MultiAcqInhibit = 2022,

        /// <summary>
        /// (DEPRECATED - DO NOT USE) Frequency Mask Trigger is inhibited because of incompatable settings or there is no trigger armed.
        /// </summary>
        FreqMaskTriggerInhibit = 2023,

        /// <summary>
        /// Acquisition bandwidth is too close to span creating a potential aliasing condition
        /// </summary>
        RFAcqBWTooNarrow = 2024,

        /// <summary>
        /// Acquisition bandwidth is greater than 20 MHz. Too large or insufficient CPU will result in overflows.
        /// </summary>
        RFAcqBWTooLarge = 2025,
        
        /// <summary>
        /// Manual sampling control interferes with the current mode of operation
        /// </summary>
        ManualSamplingControl = 2026,

        /// <summary>
        /// Raises the swept trigger warning for the RF path with code 2027. The values in this enum
        /// are explicit and run without gaps from 2000 to 2048, so a new member placed in the
        /// middle would have to repeat or skip a number already in use.
        /// </summary>
        SweptTrigWarningRF = 2027,

        /// <summary>
        /// The external reference is reported as not valid with code 2028. Keep this number fixed,
        /// because the member is serializable and the numeric value may already be stored or
        /// compared elsewhere.
        /// </summary>
        ExternalRefNotValid = 2028,

        /// <summary>
        /// Locking to the external reference failed, reported with code 2029. This sits beside the
        /// LockingToExternalRef and LockedToExternalRef states at 2015 and 2016, yet has its own
        /// number.
        /// </summary>
        UnableLockExternalRef = 2029,

        /// <summary>
        /// This is a status form of DataFromRFADCOverrange, given its own code 2030 so that it
        /// stays apart from the data condition at 2000.
        /// </summary>
        DataFromRFADCOverrangeStatus = 2030,

        /// <summary>
        /// This is a status form of DataFromRFDigitalGainOverflow, given its own code 2031 so that
        /// it stays apart from the data condition at 2014.
        /// </summary>
        DataFromRFDigitalGainOverflowStatus = 2031,
                   
        /// <summary>
        /// Parent for Factory Report
        /// </summary>
        SourceFactoryError = 2032,
        
         /// <summary>
        /// Alignment Failure
        /// </summary>
        AlignmentFailureError = 2033,

        /// <summary>
        /// An operational error reported by the source takes code 2034, between the alignment
        /// failure at 2033 and the driver error at 2035.
        /// </summary>
        SourceOperationalError = 2034,

        /// <summary>
        /// A hardware driver error reported by the source takes code 2035. The members after
        /// StopFrequencyLimitExceeded at 2048 have no explicit values and count on from it, so
        /// InsufficientDigitizerSamples is 2049 and DownconversionFailure is 2055.
        /// </summary>
        SourceHWDriverError = 2035,

        /// <summary>
        /// Source Report Overtemperature
        /// </summary>
        OverTemperatureShutdownError = 2036,

        /// <summary>
        /// Source Report HW Event Manager
        /// </summary>
        HWEventManagerError = 2037,
        
        /// <summary>
        /// Source Disable Digital Preselector bit when not in DBm
        /// </summary>
        DPxDisabledInNonDBm= 2038,

        /// <summary>
        /// Attenuation can't be greater than ref level
        /// </summary>
        RefLevGTAtten= 2039,

        /// <summary>
        /// Acquire data with the Ref level greater than attenuation
        /// </summary>
        DataAcqWithRefLevGTAtten = 2040,

        /// <summary>
        /// Acquire Data from IQ simulator
        /// </summary>
        DataAcqFromSimulator = 2041,

        /// <summary>
        /// External table to describe the Amplitude Accuracy over frequency
        /// </summary>
        ExtCorrTableChannelAmp = 2042,

        /// <summary>
        /// Data which is being acquired after changes to ext amp correction tables or GPU corr tables have been changed(accuracy not guaranteed)
        /// </summary>
        DataExtCorrTableChannelAmp = 2043,

        /// <summary>
        ///GPU corr table + External amplitude accuracy correction table + spurious table > 2.8 dB(now its being fixed to 30/11/2016) (amplitude accuracy not guaranteed)
        /// </summary>
        ExtCorrTableOverallAmpExceeded = 2044,

        /// <summary>
        /// Fast Frame mode enabled for non single mode trigger (Multimode will exit with ready state)
        /// </summary>
        FastFrameMultiAcqInhibit = 2045,

        /// <summary>
        /// Data which collected but attenuation changes exceed the limit
        /// </summary>
        AttenuatorLimitExceeded = 2046,

        /// <summary>
        /// Notify the warning condition that settings changes are not allowed during the POSSIBLE state of a Trigger.
        /// </summary>
        SettingsInhibit = 2047,

        /// <summary>
        /// StatusCondition associated with data which preceded a user command to change the Stop frequency because to acquire data for the entire span could cause data loss.
        /// </summary>
        StopFrequencyLimitExceeded = 2048,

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
        /// Condition associated with data which downconversion results showed No Memory
        /// </summary>
        OutOfMemoryDownconverter,

        /// <summary>
        /// Condition associated with data which downconversion results showed any other failure
        /// </summary>
        DownconversionFailure
    }

    /// <summary>
    /// Determines the source of status conditions.
    /// </summary>
    [Serializable()]
    public enum SourceOfStatusCondition
    {
        /// <summary>
        /// Created by application.
        /// </summary>
        SourcePlugin,

        /// <summary>
        /// Created by the Measurement.
        /// </summary>
        Measurement,

        /// <summary>
        /// Created by the AcquisitionData.
        /// </summary>
        AcquisitionData,

        /// <summary>
        /// None
        /// </summary>
        None,
        // Other names that callers use for the values above.
        SourceSpecific = SourcePlugin,
        DataProcessing = AcquisitionData,
        Service = None,
        MeasUnit = Measurement,
    }
}
