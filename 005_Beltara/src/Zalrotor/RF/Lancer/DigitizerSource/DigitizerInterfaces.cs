using System;
using Beltara.Scope.WaveformIO;
using Zalrotor.Data;
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.Sources;
using Zalrotor.RF.RSA.Options;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    /// <summary>
    /// Implemented by an acquisition control, when the 
    /// Acquisition control is configured as a Digitizer.
    /// </summary>
    public interface IAcqControl
    {
        #region Properties

        /// <summary>
        /// Identifies the digitizer model; IAcquisitionParametersInternal exposes a matching
        /// DigitizerType string.
        /// </summary>
        string DigitizerType { get; }

        /// <summary>
        /// Setting this raises SamplingFrequencyChanged; the max and min limits have their own
        /// events, since they can move without the value being set.
        /// </summary>
        double SamplingFrequency { get; set; }
        double MaxSamplingFrequency { get; }
        double MinSamplingFrequency { get; }
        event EventHandler SamplingFrequencyChanged;
        event EventHandler MaxSamplingFrequencyChanged;
        event EventHandler MinSamplingFrequencyChanged;

        /// <summary>
        /// The record length is a long while GetMaxIQRecordLength takes and returns an int, so
        /// callers that pass it on must keep it within int range.
        /// </summary>
        long RecordLength { get; set; }
        long MaxRecordLength { get; }
        long MinRecordLength { get; }
        event EventHandler RecordLengthChanged;
        event EventHandler MaxRecordLengthChanged;
        event EventHandler MinRecordLengthChanged;

        /// <summary>
        /// Run is write-only; read the actual state from Running, which may lag the request and
        /// signals through RunningChanged.
        /// </summary>
        bool Run { set; }
        bool Running { get; }
        event EventHandler RunningChanged;

        /// <summary>
        /// If the control is single input, this property
        /// provides a description of the input. For multi-input
        /// instruments, the value of this property is the
        /// empty string "".
        /// </summary>
        /// <seealso cref="IAcqControl.InputSelected"/>
        /// <seealso cref="IAcqControl.InputsAvailable"/>
        string InputDescription { get; }

        /// <summary>
        /// Provides a description of each of the instrument's
        /// set of available inputs. For single input instruments,
        /// the array length will be one.
        /// </summary>
        /// <seealso cref="IAcqControl.InputDescription"/>
        /// <seealso cref="IAcqControl.InputSelected"/>
        ISourceOfData[] InputsAvailable { get; }

        /// <summary>
        /// For instruments that have multiple inputs, the property
        /// returns the index into the InputsAvailable property that
        /// identifies the currently selected input. For single
        /// input instruments this property always returns zero.
        /// </summary>
        /// <seealso cref="IAcqControl.InputsAvailable"/>
        int InputSelected { get; }

        /// <summary>
        /// Method to set the selected input. 
        /// </summary>
        /// <param name="index">Index to the new input.
        /// This index must be some value between zero
        /// and InputsAvailable.Length-1</param>
        /// <param name="controlVert">Whether we are controlling Vertical or not.  
        /// If not, we are just controlling the Input Select</param>
        /// <seealso cref="IAcqControl.InputsAvailable"/>
        void SetInputSelected(int index, bool controlVert);

        /// <summary>
        /// Bandwidth is read-only here and is followed through BandwidthChanged rather than set
        /// directly.
        /// </summary>
        double Bandwidth { get; }
        double MaximumBandwidth { get; }
        event EventHandler BandwidthChanged;
        event EventHandler MaxBandwidthChanged;

        /// <summary>
        /// Pairs with GetVerticalScaleMargin; IRFInputSourceSignalPathInternal converts between
        /// this scale and a reference level.
        /// </summary>
        double VerticalScale { get; set; }

        /// <summary>
        /// Coupling is a free string here, not an enum, so compare it as text.
        /// </summary>
        string Coupling { get; }

        event EventHandler CouplingChanged;

        /// <summary>
        /// Get or set the input impedance.
        /// </summary>
        InputTermination Termination { get; set; }

        /// <summary>
        /// Return the supported input impedances.
        /// </summary>
        InputTermination[] SupportedTerminations { get; }

        /// <summary>
        /// This event signals a change in the supported input impedances.
        /// This can happen when the span changes to enable/disable options.
        /// </summary>
        event EventHandler SupportedTerminationsChanged;

        /// <summary>
        /// Raised when Termination changes; a change of the allowed set raises
        /// SupportedTerminationsChanged instead.
        /// </summary>
        event EventHandler TerminationChanged;

        /// <summary>
        /// Get the trigger position as a percentage.
        ///	100% = first sample, 0% = last sample
        /// </summary>
        double TriggerPositionPercent { get; }

        /// <summary>
        /// The percent runs in reverse, so 100 means the first sample and 0 the last;
        /// IQDataHeader.TriggerPosition uses a 0 to 1 fraction.
        /// </summary>
        event EventHandler TriggerPositionPercentChanged;

        /// <summary>
        /// When set, signals that an internal parameter may have changed.
        /// Note: Can be triggered by a setting change, a hardware status change
        /// or an external change triggerred by another source.
        /// </summary>
        event EventHandler InternalParameterChanged;

        #endregion

        /// <summary>
        /// Indication from an acquisition source that setup changes
        /// is complete and the control needed to sync itself.
        /// </summary>
        /// <param name="controlSF">true if changing the sample rate.</param>
        /// <param name="controlAcq">true if changing the acquisition length or samples.</param>
        /// <param name="controlVert">true if changing the vertical parameters.</param>
        /// <remarks>
        /// This replaces the push setup changes code, and is used for push and non-push.
        /// </remarks>
        void FinishedWithSetupChanges(bool controlSF, bool controlAcq, bool controlVert);

        /// <summary>
        /// Wait for the digitizer control to initialize its state.
        /// </summary>
        /// <remarks>
        /// This is intended to name a particular scenario with
        /// regards to the Synthetic Instrument Control source:
        ///
        ///	Before the control supports the IAcqControl interface
        ///	and exposes any of these methods or properties, the
        ///	SI source has no way of knowing if the control has
        ///	been created or if it's not sufficiently initialized
        ///	for the source to work properly. Use of this property
        ///	is intended to clarify this state and ensure that the
        ///	SI source can safely use the control.
        ///
        /// The implication of this statement is that this process
        /// firstly ensures that the control is sufficiently created,
        /// then once created, it then ensures that it is sufficiently
        /// setup and initialized to work properly.
        /// </remarks>
        bool WaitForStartup();

        /// <summary>
        /// Sync with hardware values
        /// </summary>
        void Initialize();

        /// <summary>
        /// Set any parameters to their default settings
        /// </summary>
        void SetToDefaultSettings();

        /// <summary>
        /// Get configuration details of the digitizer
        /// </summary>
        /// <param name="nomenclature">
        ///	instrument nomenclature like "RSA5106B"	 
        /// </param>
        /// <param name="sn">
        /// Instrument's serial number
        /// </param>
        /// <param name="optionMask">
        /// Instrument's option mask property
        /// </param>
        /// <returns>
        /// true if the data was subject to uncertainty.
        ///	In some uses, this information is unknown to the control
        ///	and so this function will assign typical values.  When this
        ///	happens, the function returns true.
        /// </returns>
        bool GetConfiguration(out string nomenclature, out string sn, out OptionMaskWrapper optionMask);

        /// <summary>
        /// The margin applied around VerticalScale; its units follow VerticalScale.
        /// </summary>
        double GetVerticalScaleMargin();

        /// <summary>
        /// Declared directly rather than through IDisposable, so a using statement cannot be
        /// applied to an IAcqControl.
        /// </summary>
        void Dispose();
    }

    /// <summary>
    /// Acquisition Source Interface
    /// </summary>
    public interface IAcqSource : IAcquisitionSourceInternal, IDisposable
    {
        /// <summary>
        /// The settings object for this source; SettingsVersion tracks its changes.
        /// </summary>
        IRFInputSourceSettingsInternal Settings { get; }
        int SettingsVersion { get; }

        /// <summary>
        /// Null until a control is attached; see IAcqControl.WaitForStartup for the startup order.
        /// </summary>
        IAcqControl AcqControl { get; }
        ITimeData DataObject { get; }

        /// <summary>
        /// Both spans are outputs; maxBoardSpan is the hardware limit and maxSpan the limit at the
        /// chosen sample rate.
        /// </summary>
        void GetSampleFreqAndSpanLimit(double desiredSpan,
            double desiredCenterFreq, out double sampleFreq,
            out double maxSpan, out double maxBoardSpan);

        /// <summary>
        /// Gives the maximum sampling rate together with the span it allows for the requested span.
        /// </summary>
        void GetMaxSamplingInfo(double span, out double maxSamplingFrequency, out double maxSpan);
        /// <summary>
        /// Returns the user-usable length, which is smaller than maxDigitizerRecord once the pre
        /// and post samples are taken off, as the note below says.
        /// </summary>
        int GetMaxIQRecordLength(double cf,
            double span, double digitizer_sf, int maxDigitizerRecord);
        //When acquiring the digitizer will also acquire a number of samples before 
        //and after the acquisition period in order to allow sampling rate conversion 
        //to produce accurate values at near the edges of the acquisition period.  
        //The class built into hardware and in FRS is DigitizerClass. 
        //This also includes a function GetMaxIQRecordLength. 
        //The number of pre and post acquisition samples needs to be subtracted from 
        //Max digitizer record length to determine the maximum length of the user’s acquisition.  
        //In most cases, these calculations will already have been performed and exposed at an UI level.

        IDataSource DataSrc { get; }
        /// <summary>
        /// The analysis registered with this source; ITimeData.Analysis holds the data side of it.
        /// </summary>
        IAnalysis RegisteredAnalysis { get; }

        #region IRFSourceInternal
        //New in PCS2017.1
        /// <summary>
        /// Sets up the IQ-to-Digital-IF bridge for digital output data bypassing IQ processing in FRS.
        /// In DigitalIF mode, the acquisition system (DPX, IQ Spectrum, Spectrogram, traces, etc.) will be bypassed, and the R3610A bridge will be setup for digital output. 
        /// As a result, the acquisition settings (frequency, span, reference level, acquisition bandwidth, and acquisition length) will be inactive. 
        /// To acquire the digital data, click Settings > Hardware > Digital IF; this will enable the R3610A bridge for digital output. 
        /// The next step is configure the Input/Output > Digital I/F Out connector to send the R310A output to connector A or B.
        /// See Digital IF Output in the RSA OpenIQ Tutorial for more details.
        /// </summary>
        void SetupDigitalIF();
        //New in PCS2017.1
        bool Restoring { get; set; }

        #endregion
    }

    /// <summary>
    /// Acquisition settings as seen by the scripting and UI layers; memory values are read-only
    /// reports.
    /// </summary>
    public interface IAcquisitionParametersInternal : ISourceSettingsBase
    {
        /// <summary>
        /// Chooses which pair of length, samples and span the user drives; Auto lets the source
        /// pick all of them.
        /// </summary>
        IEnumParameter<AcqControl> AcquisitionControl { get; }
        INumericParameter AcquisitionLength { get; }
        INumericParameter AcquisitionSamples { get; }
        INumericParameter AcquisitionSpan { get; }

        /// <summary>
        /// Read-only results that follow from the parameters above rather than inputs.
        /// </summary>
        IReadOnlyNumericSetting SamplingRate { get; }
        IReadOnlyNumericSetting SamplingInterval { get; }
        IReadOnlyNumericSetting MemoryCapacitySeconds { get; } // * in the scripting spec as properties Acq by Duration and Acq by Samples
        IReadOnlyNumericSetting MemoryCapacitySamples { get; }
        IReadOnlyNumericSetting MemoryUsedPercent { get; }
        IReadOnlyNumericSetting MemoryUsedSeconds { get; }
        IReadOnlyNumericSetting MemoryUsedSamples { get; }
        string DigitizerType { get; }
        IReadOnlyNumericSetting DigitizerMemoryCapacitySamples { get; }
        /// <summary>
        /// Exposed as a numeric parameter so the UI can show transfer progress while AcqState is
        /// Transferring.
        /// </summary>
        INumericParameter TransferProgress { get; }
        IEnumParameter<AcquisitionState> AcqState { get; }
        /// <summary>
        /// These Control flags match the controlSF, controlVert and controlAcq arguments of
        /// FinishedWithSetupChanges.
        /// </summary>
        IBooleanParameter ControlSampleRate { get; }
        IBooleanParameter ControlVerticalParameters { get; }
        IBooleanParameter ControlAcquisitionParameters { get; }
        /// <summary>
        /// A boolean trigger that maps onto IAcqControl.SetToDefaultSettings.
        /// </summary>
        IBooleanParameter ResetDigitizerToDefaults { get; }

        //Scripting Spec things
        IScalarResult DigitizerDataSampleRate { get; }
        /// <summary>
        /// Scripting results that report back what the digitizer actually used.
        /// </summary>
        IScalarResult DigitizerDataRecordLength { get; }
        IScalarResult DigitizerMinLF { get; }

    }

    /// <summary>
    /// RFInputSourceSettings interface
    /// </summary>
    public interface IRFInputSourceSettingsInternal : IRFInputSourceSettings
    {
        /// <summary>
        /// String and enum forms of IAcqControl.Coupling and Termination.
        /// </summary>
        IStringParameter Coupling { get; }
        IEnumParameter<InputTermination> Termination { get; }
        IReadOnlyNumericSetting DigitizerSamplingFrequency { get; }

        /// <summary>
        /// Input names; SelectedInput is an index into this list, from 0 to Length-1.
        /// </summary>
        IArrayParameter<string> Inputs { get; }
        IStringParameter InputsName { get; }
        INumericParameter SelectedInput { get; }
        /// <summary>
        /// Mirrors ISourceOfData.IsHardwareSource of the selected input.
        /// </summary>
        IBooleanParameter SelectedInputIsHardware { get; }
        IStringParameter SelectedInputID { get; }

        //Bandwidth goes here
        IReadOnlyNumericSetting Bandwidth { get; }

        //For Iterative push changes only, a sequence of setting is able to be sent in order to prevent
        //timing out of messages being processed.  This option causes the setting packet to be sent 
        //as it's being built instead of accumulating all the settings before pushing to the digitizer.
        IBooleanParameter SendDigitizerSettingsNow { get; }

        /// <summary>
        /// The pre and post lengths are the padding around AcqLength that sample-rate conversion
        /// needs at the edges.
        /// </summary>
        INumericParameter AcqLength { get; }
        INumericParameter PreAcqLength { get; }
        INumericParameter PostAcqLength { get; }
        IAcquisitionParametersInternal AcquisitionSettings { get; }
        /// <summary>
        /// Raises SettingsChanged without a value change so listeners refresh.
        /// </summary>
        void AppearChanged();
        event EventHandler SettingsChanged;
    }

    /// <summary>
    /// Rf Input Source Control Interface
    /// </summary>
    public interface IRFInputSourceSignalPathInternal : IRFInputSourceSignalPath
    {
        /// <summary>
        /// The inverse of GetReferenceLevel; a round trip should return the original value.
        /// </summary>
        double GetVerticalScale(double referenceLevel);
        double GetReferenceLevel(double verticalScale);
    }

    /// <summary>
    /// IQ Data Source interface
    /// </summary>
    public interface ITimeData
    {
        /// <summary>
        /// InitClass sets up the class state and Initialize the instance state; call InitClass
        /// first.
        /// </summary>
        void InitClass();

        void Initialize();

        #region Properties

        /// <summary>
        /// Unlike IAcqControl.Run, this one can be read back.
        /// </summary>
        bool Run { get; set; }

        IAnalysis Analysis { get; set; }

        /// <summary>
        /// Write-only; supply the control before setting Run.
        /// </summary>
        IAcqControl Control { set; }

        string DataSource { get; set; }

        /// <summary>
        /// The largest length one GetData call can serve.
        /// </summary>
        int MaximumDataWindow { get; }
        
        long Count { get; }

        TimeStamp Timestamp { get; }

        /// <summary>
        /// Raised with a dataId; pass that id back to FinishedWithData once the record is consumed.
        /// </summary>
        event DataAvailableDelegate DataAvailable;

        #endregion

        void FinishedWithData(long dataID);

        /// <summary>
        /// Offset and length are in samples of the current data.
        /// </summary>
        ITimeDataRecord GetData(long offset, long length);

        void Abort();

        void Dispose();
    }

    public interface ITimeDataRecord
    {
        double this[long index] { get; }
        double SamplingInterval { get; }
        /// <summary>
        /// Zero here can mean either a trigger at the start or no offset known.
        /// </summary>
        double TriggerPosition { get; } //IF TriggerOffset cannot be calculated, return 0
        long Count { get; }
    }
    /// <summary>
    /// numSamples is the size of the block named by dataId.
    /// </summary>
    public delegate void DataAvailableDelegate(long dataId, long numSamples);

    [Serializable]
    public enum AcqControl
    {
        /// <summary>
        /// The description strings are shown to users; the enum order is the serialized value, so
        /// append new members only.
        /// </summary>
        [ValueDescription("All Auto (recommended)")]
        Auto,

        [ValueDescription("Acq BW, Acq Samples")]
        BWSamples,

        [ValueDescription("Acq BW, Acq Length")]
        BWLength
    }

    /// <summary>
    /// Serializable, so do not reorder; Undefined is last.
    /// </summary>
    [Serializable]
    public enum InputTermination
    {
        FiftyOhms,
        OneMegOhms,
        SeventyFiveOhms,
        Other,
        Undefined
    };

    /// <summary>
    /// Serialized order matters; appending is the only change that keeps stored values.
    /// </summary>
    [Serializable]
    public enum AcquisitionState
    {
        Acquiring,
        Transferring,
        WaitingForAnalysis,
        Stopped,
    }

    /// <summary>
    /// One entry of IAcqControl.InputsAvailable; ID identifies it where Description is for display.
    /// </summary>
    public interface ISourceOfData
    {
        string Description { get; }
        string ID { get; }
        bool IsHardwareSource { get; }
    }

    /// <summary>
    /// Two overloads, one per file writer; both take the recordset ranges to save.
    /// </summary>
    internal interface ISaveIQData
    {
        void Save(RSA6100DataFile dataFile,
             DataFile.SaveFormat format, Zalrotor.RF.RSA.Shared.SourceRecordsetRange[] sources);
        void Save(VSAFileWriterWrapper dataFile,
             DataFile.SaveFormat format, SourceRecordsetRange[] sources);
    }
    /// <summary>
    /// Restore reads from a file or from a normalized vector, the same pairs as ISaveIQData.
    /// </summary>
    internal interface IRestoreIQData
    {
        void Restore(RSA6100DataFile dataFile,
            DataFile.SaveFormat format, Zalrotor.RF.RSA.Shared.SourceRecordsetRange[] sources);
        void Restore(INormalizedVector vector, SourceRecordsetRange[] sources);
    }
}
