/*
 * Declares three condition enums whose values are implicit and sequential. ConditionPriority lists
 * conditions in priority order and numbers them from 0, so a member's value is its position.
 * GlobalCondition starts at 100 and GlobalPINum at 2900, and both have 31 members that line up
 * slot for slot, so a GlobalCondition value plus 2800 gives the GlobalPINum member in the same
 * slot. Because values come from position, inserting or removing a member shifts every later
 * value, and integers kept from before would then name a different condition.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
   /// <summary>
   /// Conditions in order of priority.
   /// </summary>
   [Serializable]
   public enum ConditionPriority
   {
      /// <summary>
      /// Aligning is 0, and each member below is one more than the one above it.
      /// </summary>
      Aligning,
      SavingData,
      RestoringData,
      DataAcqFromSimulator,
      LockingToExternalRef,
      FreqMaskTriggerInhibit,
      ReanalysisOnRTData,
      ReanalysisInRTMode,
      StopFrequencyLimitExceeded,
      StartFrequencyLimitExceeded,
      InsufficientDigitizerSamples,
      CantGetAcquisitionData,
      MultiAcqInhibit,
      FastFrameInUse,
      FastFrameMultiAcqInhibit,
      SettingsInhibit,
      MultiAcqRequiresPrimary,
      DPxDisabledInNonDBm,
      PrimaryMultiAcq,
      AcqDataTooShort,
      DecimationRateTooHigh,
      MultiAcqNotSupported,
      AcquisitionBandwidthTooSmall,
      BWLimitedByAcqBW,
      AcqBWTooLargeForRBW_CISPRMode,
      RFAcqBWTooNarrow,
      RFAcqBWTooLarge,
      /// <summary>
      /// SetupFailure is 27 here but 100 in GlobalCondition, so casting through an integer does not
      /// carry a condition from one enum to the other; only the names match.
      /// </summary>
      SetupFailure,
      InsufficientAnalysisLength,
      RBWUnachievable,
      MeasuringNoise,
      AnalysisFailure,
      DownconversionFailure,
      InsufficientCISPRPieces,
      CISPR_FastFrameInUseByOtherMeasurement,
      CarrierNotFound,
      AnalysisLengthNotAuto,
      CISPRProgressMessage,
      EarlyAnalysisTermination,
      OutOfMemory,
      OutOfMemoryDownconverter,
      PulsePhaseMeasLocErr,
      PulseAmbiguousPulseShape,
      DataFromRFADCOverrange,
      DataFromRFADCOverrangeStatus,
      DataFromSimADCOverrange,
      SIM_ADCOverrange,
      DataFromRFDigitalGainOverflow,
      DataFromRFDigitalGainOverflowStatus,
      DataAcqWithRefLevGTAtten,
      DataExtCorrTableChannelAmp,
      DataFromHWFailure,
      ExtCorrTableChannelAmp,
      HWFailure,
      DiagnosticsHWFailure,
      SimulatedData,
      Unaligned,
      RefLevGTAtten,
      Uncalibrated,
      PulseNoFFT,
      PulseAcqBWGTChirpBW,
      DemodNoBurst,
      MathTraceCountMismatch,
      MathTraceXRangeMismatch,
      RBWIncreased,
      RBWDecreased,
      VBW_AnalysisLengthTooShort,
      VBW_AnalysisLengthTooLong,
      TDBWActual,
      MaxSamplesReached,
      PulseReachedTimeLimit,
      AnalysisLengthTooLong,
      AnalysisTimeAdjusted,
      PulseNoPulseFound,
      AudioDemod,
      OBW,
      AvgTxNotValidForVoltsUnits,
      SweptTrigWarningRF,
      PreampGT3GHz,
      DataFromPreampGT3GHz,
      DataFromUnaligned,
      DataFromUncalibrated,
      ManualSamplingControl,
      ManualDither,
      ManualAttenuator,
      NoRFDeckMode,
      LockedToExternalRef,
      /// <summary>
      /// SearchDefinition is the last member, at 87, so every ConditionPriority value stays below
      /// GlobalCondition's first value of 100.
      /// </summary>
      SearchDefinition,
   }

   /// <summary>
   /// Conditions that apply to the whole system.
   /// </summary>
   [Serializable]
   public enum GlobalCondition
   {
      /// <summary>
      /// The explicit 100 sets the base, and the members after it count up from there, ending with
      /// AutoMaskError at 130.
      /// </summary>
      SetupFailure = 100,
      PrimaryMultiAcq,
      MultiAcqRequiresPrimary,
      AcquisitionBandwidthTooSmall,
      CantGetAcquisitionData,
      CantCreateMeasurement,
      AnalysisFailure,
      AnalysisLengthTooLong,
      InsufficientAnalysisLength,
      MathTraceCountMismatch,
      AnalysisTimeAdjusted,
      AcqDataTooShort,
      ReanalysisOnRTData,
      ReanalysisInRTMode,
      SetupRestoreError,
      RestoreError,
      SaveError,
      FatalError,
      ExportError,
      ExportOpenError,
      SearchDefinitionAddNode,
      SearchDefinitionRemoveNode,
      SearchResultNotEnabled,
      SearchResultNotValid,
      LoadError,
      StoreError,
      MathTraceXRangeMismatch,
      OutOfMemory,
      EarlyAnalysisTermination,
      AcqDataTooShort2,
      AutoMaskError,
   }

   /// <summary>
   /// Numbers of the system-wide conditions.
   /// </summary>
   [Serializable]
   public enum GlobalPINum
   {
      /// <summary>
      /// The explicit 2900 sets the base, and the members after it count up to AutoMaskError at
      /// 2930.
      /// </summary>
      SetupFailure = 2900,
      PrimaryMultiAcq,
      MultiAcqRequiresPrimary,
      AcquisitionBandwidthTooSmall,
      CantGetAcquisitionData,
      CantCreateMeasurement,
      AnalysisFailure,
      /// <summary>
      /// Unused1 is 2907, which is the slot where GlobalCondition has AnalysisLengthTooLong (107).
      /// In the same way, Unused2 through Unused5 sit where GlobalCondition has
      /// InsufficientAnalysisLength, AnalysisTimeAdjusted, SearchResultNotEnabled and
      /// SearchResultNotValid, so those five names have no GlobalPINum counterpart.
      /// </summary>
      Unused1,
      Unused2,
      MathTraceCountMismatch,
      Unused3,
      AcqDataTooShort,
      ReanalysisOnRTData,
      ReanalysisInRTMode,
      SetupRestoreError,
      RestoreError,
      SaveError,
      FatalError,
      ExportError,
      ExportOpenError,
      SearchDefinitionAddNode,
      SearchDefinitionRemoveNode,
      Unused4,
      Unused5,
      LoadError,
      StoreError,
      MathTraceXRangeMismatch,
      OutOfMemory,
      EarlyAnalysisTermination,
      AcqDataTooShort2,
      AutoMaskError,
   }
}
