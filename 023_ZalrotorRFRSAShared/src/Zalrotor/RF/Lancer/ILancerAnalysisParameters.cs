/*
 * Declares the contracts through which an analysis exposes its settings, each as a parameter
 * object rather than a plain value, together with global save, display and GPIB settings.
 * ILancerAnalysisParameters is the hub: it hands out the timing group through AnalysisTiming and
 * the mask-editor group through AnalysisHIParameters. The enums at the end are serializable and
 * numbered implicitly from 0 in declaration order.
 */
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    #region Interfaces
    #region IAnalysisHIParameters
    public interface IAnalysisHIParameters
    {
        /// <summary>
        /// Takes units and a range for both x and y in one call; it is the only method of this
        /// interface, and the two margins are read-only properties.
        /// </summary>
        void SetMaskEditorMarginUnits(UnitsType xUnits, double xRange, UnitsType yUnits, double yRange);
        INumericParameter MaskEditorXMargin { get; }
        INumericParameter MaskEditorYMargin { get; }
    }
    #endregion
    #region IAnalysisTimingParameters
    public interface IAnalysisTimingParameters
    {
        INumericParameter Offset { get; }
        INumericParameter Stop { get; }
        INumericParameter LengthRequested { get; }
        INumericParameter LengthActual { get; }

        /// <summary>
        /// A second set of offset, stop and length parameters, paired with SpectrumMode, whose enum
        /// offers Common or Independent.
        /// </summary>
        INumericParameter SpectrumOffset { get; }
        INumericParameter SpectrumStop { get; }
        INumericParameter SpectrumLengthRequested { get; }
        INumericParameter SpectrumLengthActual { get; }
        IEnumParameter<SpectrumAnalysisTimeMode> SpectrumMode { get; }

        IEnumParameter<TimingReference> StartReference { get; }
        INumericParameter AcquisitionLengthRequested { get; }

        /// <summary>
        /// ITimeWindowResult pairs a TimeWindow value with a ValueChanged event, so a change can be
        /// observed as well as read.
        /// </summary>
        ITimeWindowResult PrimaryMeasurementResultsTimeWindow { get; }
    }
    #endregion
    #region ILancerAnalysisParameters
    public interface ILancerAnalysisParameters : IAnalysisParameters
    {
        INumericParameter MeasurementFrequency { get; }
        /// <summary>
        /// The only member of this interface with a setter; every other member is a read-only
        /// property.
        /// </summary>
        bool EnableMeasurementFrequenciesStepsize { get; set; }

        INumericParameterEx MeasurementBandwidth { get; }

        IBooleanParameter SetMaximumRealtimeBandwidth { get; }

        INumericParameter MeasurementStartFrequency { get; }
        INumericParameter MeasurementStopFrequency { get; }
        INumericParameter MeasurementFrequencyStepSize { get; }

        INumericParameter RFReferenceLevel { get; }

        INumericParameter TimeAxisOffset { get;}
        INumericParameter TimeAxisScale { get; }
        IBooleanParameter ResetTimeScale { get; }
        IAxisWindow TimeAxisWindow { get; }

        IEnumParameter<AnalysisPowerUnits> PowerUnits { get; }
        IEnumParameter<AnalysisPhaseUnits> PhaseUnits { get; }
        IAnalysisTimingParameters AnalysisTiming { get; }
        IAnalysisHIParameters AnalysisHIParameters { get; }

        IBooleanParameter IQAutoSave { get; }
        IBooleanParameter DumpParametersAndData { get; }

        ISearchSystem SearchSystem { get; }
    }
    #endregion
    #region IGlobalHIParameters
    public interface IGlobalHIParameters
    {
        IEnumParameter<SaveAction> DefaultSaveAction { get; }
        IStringParameter DefaultSaveFileExtension { get; }

        IBooleanParameter GeneratedSaveFilenameEnable { get; }
        IStringParameter GeneratedSaveFilenameBase { get; }
        IStringParameter GeneratedSaveFilenameFolder { get; }

        IEnumParameter<ImageFileFormat> DefaultImageFileFormat { get; }

        IEnumParameter<IntensityColor> IntensityColorGradient { get; }

        IBooleanParameter HideSensitiveInformation { get; }

        IEnumParameter<ColorSchemeSelection> ColorScheme { get; }
    }
    #endregion
    #region IGlobalPIParameters
    public interface IGlobalPIParameters
    {
        INumericParameter GPIBPrimaryAddress { get; }
    }
    #endregion
    #region ITimeWindowResult
    public interface ITimeWindowResult
    {
        TimeWindow Value { get;set; }
        event System.EventHandler ValueChanged;
    }
    #endregion
    #endregion
    #region Enums
    #region SpectrumAnalysisTimeMode
    /// <summary>
    /// Implicit values 0 and 1, so reordering the members changes any stored numeric value.
    /// </summary>
    [System.Serializable]
    public enum SpectrumAnalysisTimeMode
    {
        Common,
        Independent
    }
    #endregion
    #region TimingReference
    /// <summary>
    /// Numbered from 0 in declaration order, so inserting a member shifts the value of every member
    /// after it.
    /// </summary>
    [System.Serializable]
    public enum TimingReference
    {
        /// <summary>
        /// Only the first two members carry ValueDescriptionAttribute text.
        /// </summary>
        [ValueDescriptionAttribute("Acquisition Start")]
        AcquisitionStart,
        [ValueDescriptionAttribute("Trigger")]
        TriggerPoint,
        EXT2RisingEdge,
        // Values that no member above stands for.
        Auto,
        TriggerPosition,
        StartOfRecord,
        MostRecent,
        PeriodicTimer,
        TriggerFrameStart,
        TriggerToPre,
        PreToTrigger,
        TriggerToPost
    }
    #endregion
    #endregion
}
