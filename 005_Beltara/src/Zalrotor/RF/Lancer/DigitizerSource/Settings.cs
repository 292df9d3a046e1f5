/*
 * Models a digitizer-backed RF input source's settings as cells in an instrument state database,
 * mostly mirroring values held by the parent source's AcqControl. The constructor creates the
 * child cells first and then wires dependencies and event handlers, both inside one implicit
 * transaction. While wiring, each digitizer handler except the internal-parameter one is called
 * once by hand so the cells pick up current values before any event fires. Later digitizer events
 * copy values into cells and call FireInternalSettingsChanged. The selected input index drives the
 * input ID and hardware flag through update functions. The trigger position is checked against the
 * analysis timing reference from both Update and the trigger handler.
 */
namespace Zalrotor.RF.Lancer.DigitizerSource
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Zalrotor.RF.RSA.Server;
    using Zalrotor.RF.RSA.Shared;
    using Zalrotor.RF.Lancer.Sources;

    /// <summary>
    /// Most public members hand out the cells created in CreateChildren through narrower interface
    /// types, so callers change state through the cells rather than through this class.
    /// </summary>
    public class Settings : SettingsBase, IRFInputSourceSettingsInternal
    {
        //***********************************************
        #region Private members
        //***********************************************

        private const int settingsVersion = 1;
        /// <summary>
        /// Starts at -1 so that the first OnDigitizerRecordLengthChanged call, made from
        /// CreateDependencies, stores the digitizer's value and fires, unless the digitizer itself
        /// reports -1.
        /// </summary>
        private long recordLength = -1;

        /// <summary>
        /// Backing delegate for AlignmentCompleted; its accessors take the instance lock through
        /// MethodImplOptions.Synchronized.
        /// </summary>
        private EventHandler alignmentCompleted;
        /// <summary>
        /// Backing delegate for TriggerPositionChanged, raised only from
        /// OnDigitizerTriggerPositionChanged and only when the percent actually differs from
        /// triggerPosn.
        /// </summary>
        private EventHandler triggerPositionChanged;

        /// <summary>
        /// Center frequency; bounded in CreateChildren and again by SetMaxCF, and made mutually
        /// dependent with span in CreateDependencies.
        /// </summary>
        private NumericCell cfCell;
        private NumericCell nextCfHintCell;
        private EnumCell<DitherControl> dither;
        private NumericCell refLevel;
        private NumericCell span;
        private IRFInputSourceSignalPath signalPath;
        private TriggerSettings trigger;
        private AudioDemod audioDemod;
        private BooleanCell multiplAcqs;
        private StringCell coupling;
        private EnumCell<InputTermination> termination;
        private StringArrayCell inputs;
        private StringCell inputsName;
        private NumericCell selectedInput;
        private StringCell selectedInputID;
        private NumericCell bandwidth;
        /// <summary>
        /// Exposed as SendDigitizerSettingsNow; its update runs through UpdateInternalParameter
        /// like termination and selectedInput.
        /// </summary>
        private TriggerCell sendDigitizerSettings;
        private NumericCell samplingFrequency;
        private NumericCell acqLen;
        private AcquisitionSettings acqSettings;
        private NumericCell preAcq;
        private NumericCell postAcq;
        private BooleanCell selectedInputIsHW;

        /// <summary>
        /// Only stored and returned by the Reanalysis property; nothing else here reads it.
        /// </summary>
        private ReanalysisState reanState;

        /// <summary>
        /// Snapshot taken once in SetupInputs; GetSelectedInputSource reads the live
        /// InputsAvailable array instead, not this field.
        /// </summary>
        private ISourceOfData[] availableInputs;

        /// <summary>
        /// Last trigger position percent seen from the digitizer; starts at 0.0 and is compared
        /// exactly in OnDigitizerTriggerPositionChanged.
        /// </summary>
        private double triggerPosn;

        private const decimal minSpan = 100e3M; // unlikely to hit this min value; but in case there are
        // CF changes (to DOWNconvert signal), maintain this minimum span.

        private ILancerAnalysisParameters sysParams;

        //***********************************************
        #endregion

        #region Constructors
        //***********************************************

        public Settings(InstrumentStateDatabase db, string name, AcqSource parent)
            : base(db, name, typeof(IRFInputSourceSettings).Name, parent)
        {
            // Grouping both steps in one transaction covers the cell values set by the handlers
            // that CreateDependencies calls directly.
            using (db.BeginImplicitTransaction())
            {
                // Must run before CreateDependencies, which dereferences the cell fields assigned
                // here and would throw NullReferenceException on them otherwise.
                this.CreateChildren();
                this.CreateDependencies();
            }
        }

        public override void CreateChildren()
        {
            // Base children are created first, and the Parent used below must already be set by
            // the base constructor.
            base.CreateChildren();

            // Highest usable frequency is the digitizer's maximum sampling frequency divided by
            // NyquistPlus, converted to decimal; for example, if that quotient is 40 MHz, it sets
            // the cf and span values below.
            decimal maxCF_Hz = RSAMath.SafeConvert(this.Parent.AcqControl.MaxSamplingFrequency / AcqSource.NyquistPlus);

            // Center frequency starts at half the maximum, 20 MHz in the 40 MHz example.
            this.cfCell = new NumericCell(this.ISDB, "cf", maxCF_Hz / 2, maxCF_Hz / 2);
            // Keeps 10 kHz clear at the bottom and 50 kHz at the top (39.95 MHz in the example);
            // SetMaxCF later replaces the maximum with the full quotient, without the 50 kHz
            // margin.
            this.cfCell.InitRange(10e3M, maxCF_Hz - 50e3M);
            // Savable, Defaultable and Touchable are all cleared here and on ncf, dither, rl,
            // span, multipleAcq, inputs, inName, selInputId, isHW and acqLen; the other cells keep
            // some of these flags.
            this.cfCell.Savable = false;
            this.cfCell.Defaultable = false;
            this.cfCell.Touchable = false;
            this.AddChild(this.cfCell);

            this.nextCfHintCell = new NumericCell(this.ISDB, "ncf", 0M, maxCF_Hz);
            this.nextCfHintCell.Savable = false;
            this.nextCfHintCell.Defaultable = false;
            this.nextCfHintCell.Touchable = false;
            this.AddChild(this.nextCfHintCell);

            // Dither starts Off and its second value is also Off.
            dither = new EnumCell<DitherControl>(this.ISDB, "dither",
                Sources.DitherControl.Off, Sources.DitherControl.Off);
            dither.Savable = false;
            dither.Defaultable = false;
            dither.Touchable = false;
            this.AddChild(dither);

            // Reference level starts at 0 within a fixed -130 to 20 range.
            this.refLevel = new NumericCell(this.ISDB, "rl", 0, 0);
            this.refLevel.InitRange(-130M, 20M);
            this.refLevel.Savable = false;
            this.refLevel.Defaultable = false;
            this.refLevel.Touchable = false;
            this.AddChild(this.refLevel);

            // Span starts at the full maximum and may not go below minSpan (100 kHz).
            this.span = new NumericCell(this.ISDB, "span", maxCF_Hz, maxCF_Hz);
            this.span.SetDisplayAttributes(DisplayAttributes.GetDefault("span", UnitsType.Hz));
            this.span.InitRange(minSpan, maxCF_Hz);
            this.span.Savable = false;
            this.span.Defaultable = false;
            this.span.Touchable = false;
            this.AddChild(this.span);

            // Trigger and audio demodulation settings are child setting groups built on the same
            // parent source.
            this.trigger = new TriggerSettings(this.ISDB, this.Parent);
            this.AddChild(this.trigger);

            this.audioDemod = new AudioDemod(this.ISDB, this.Parent);
            this.AddChild(this.audioDemod);

            // Multiple acquisitions start off.
            this.multiplAcqs = new BooleanCell(this.ISDB, "multipleAcq", false, false);
            this.multiplAcqs.Savable = false;
            this.multiplAcqs.Defaultable = false;
            this.multiplAcqs.Touchable = false;
            this.AddChild(this.multiplAcqs);

            // Mirrored from the digitizer by OnDigitizerCouplingChanged; assigning
            // SaveSubset.SGLAN with = replaces any subset membership, unlike the |= used for
            // termination and selectedInput.
            this.coupling = new StringCell(this.ISDB, "coupling", string.Empty, string.Empty);
            this.coupling.Defaultable = false;
            this.coupling.SaveSubsetMembership = SaveSubset.SGLAN;
            this.coupling.SetDisplayAttributes("External Input Coupling");
            this.AddChild(this.coupling);

            // Starts at fifty ohms; SetupTerminationRange later limits its range to what the
            // digitizer supports.
            this.termination = new EnumCell<InputTermination>(this.ISDB, "term",
                InputTermination.FiftyOhms, InputTermination.FiftyOhms);
            this.termination.SaveSubsetMembership |= SaveSubset.SGLAN;
            this.termination.SetDisplayAttributes("External Input Termination");
            this.termination.UpdateFunction =
                new Cell.CellUpdateFunction(this.UpdateInternalParameter);
            // The cell is made dependent on itself; the same pattern is used on selectedInput and
            // sendDigitizerSettings, the other cells whose UpdateFunction is
            // UpdateInternalParameter.
            this.termination.MakeDependentOn(this.termination);
            this.AddChild(this.termination);

            // Starts null and is filled with input descriptions by SetupInputs.
            this.inputs = new StringArrayCell(this.ISDB, "inputs", null, null);
            this.inputs.Savable = false;
            this.inputs.Touchable = false;
            this.inputs.Defaultable = false;
            this.AddChild(this.inputs);

            this.inputsName = new StringCell(this.ISDB, "inName", string.Empty, string.Empty);
            this.inputsName.Savable = false;
            this.inputsName.Touchable = false;
            this.inputsName.Defaultable = false;
            this.AddChild(this.inputsName);

            // Index into the digitizer's input list; it is rounded to an int and bounds-checked
            // before use in GetSelectedInputSource.
            this.selectedInput = new NumericCell(this.ISDB, "selInput",
                0, 0);
            this.selectedInput.SaveSubsetMembership |= SaveSubset.SGLAN;
            this.selectedInput.SetDisplayAttributes("External Selected Input index");
            this.selectedInput.UpdateFunction =
                new Cell.CellUpdateFunction(this.UpdateInternalParameter);
            this.selectedInput.MakeDependentOn(this.selectedInput);
            this.AddChild(this.selectedInput);

            // Recomputed by UpdateSelectedInputID after CreateDependencies makes it depend on
            // selectedInput.
            this.selectedInputID = new StringCell(this.ISDB, "selInputId",
                string.Empty, string.Empty);
            this.selectedInputID.Savable = false;
            this.selectedInputID.Touchable = false;
            this.selectedInputID.Defaultable = false;
            this.selectedInputID.UpdateFunction =
                new Cell.CellUpdateFunction(this.UpdateSelectedInputID);
            this.AddChild(this.selectedInputID);

            // Recomputed by UpdateSelectedInputIsHardware, with the same dependency on
            // selectedInput.
            this.selectedInputIsHW = new BooleanCell(this.ISDB, "isHW",
                false, false);
            this.selectedInputIsHW.Savable = false;
            this.selectedInputIsHW.Touchable = false;
            this.selectedInputIsHW.Defaultable = false;
            this.selectedInputIsHW.UpdateFunction =
                new Cell.CellUpdateFunction(this.UpdateSelectedInputIsHardware);
            this.AddChild(this.selectedInputIsHW);

            // Mirrored from AcqControl.Bandwidth in OnDigitizerBandwidthChanged and exposed only
            // through a read-only interface.
            this.bandwidth = new NumericCell(this.ISDB, "bw", 0, 0);
            this.bandwidth.SetDisplayAttributes(
                DisplayAttributes.GetDefault("External Bandwidth", UnitsType.Hz));
            this.bandwidth.SaveSubsetMembership = SaveSubset.SGLAN;
            this.bandwidth.Defaultable = false;

            this.AddChild(this.bandwidth);

            // Exposed as a boolean parameter named SendDigitizerSettingsNow.
            this.sendDigitizerSettings = new TriggerCell(this.ISDB, "sendSettings");
            this.sendDigitizerSettings.Touchable = false;
            this.sendDigitizerSettings.Defaultable = false;
            this.sendDigitizerSettings.UpdateFunction =
                new Cell.CellUpdateFunction(this.UpdateInternalParameter);
            this.sendDigitizerSettings.MakeDependentOn(this.sendDigitizerSettings);
            this.AddChild(this.sendDigitizerSettings);

            // Mirrored from AcqControl.SamplingFrequency and exposed through a read-only
            // interface.
            this.samplingFrequency = new NumericCell(this.ISDB, "sf", 0, 0);
            this.samplingFrequency.SaveSubsetMembership = SaveSubset.SGLAN;
            this.samplingFrequency.SetDisplayAttributes(
                DisplayAttributes.GetDefault("External Sampling Frequency",
                UnitsType.Hz));
            this.samplingFrequency.Defaultable = false;
            this.AddChild(this.samplingFrequency);

            // acqLen, preAcq and postAcq are exposed both as double properties and as parameter
            // objects; both routes read and write the same cells.
            this.acqLen = new NumericCell(this.ISDB, "acqLen", 0, 0);
            this.acqLen.Savable = false;
            this.acqLen.Defaultable = false;
            this.acqLen.Touchable = false;
            this.AddChild(this.acqLen);

            this.preAcq = new NumericCell(this.ISDB, "preacq", 0, 0);
            this.preAcq.Savable = false;
            this.preAcq.Defaultable = false;
            this.AddChild(this.preAcq);

            this.postAcq = new NumericCell(this.ISDB, "postAcq", 0, 0);
            this.postAcq.Savable = false;
            this.postAcq.Defaultable = false;
            this.AddChild(this.postAcq);

            // Receives this object as well as the parent; its InternalSettingsChanged event is
            // forwarded as this object's own internal-settings change.
            this.acqSettings = new AcquisitionSettings(this.ISDB, "acqSet",
                this.Parent, this);
            this.acqSettings.InternalSettingsChanged +=
                this.OnAcquisitionSettingsInternalSettingsChanged;
            this.AddChild(this.acqSettings);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Center frequency and span are made dependent on each other; MaximumRealtimeSpan
            // shows how the reachable span depends on cf.
            this.cfCell.MakeDependentOn(this.span);
            this.span.MakeDependentOn(this.cfCell);

            // Both derived cells depend on selectedInput; their update functions only act when
            // selectedInput's change reason includes Value.
            this.selectedInputIsHW.MakeDependentOn(this.selectedInput);
            this.selectedInputID.MakeDependentOn(this.selectedInput);

            // Each digitizer handler is subscribed and then called once with a null sender so the
            // cell reflects the digitizer's current state; the same subscribe-then-call pattern is
            // used for the next three events.
            this.Parent.AcqControl.CouplingChanged +=
                new EventHandler(this.OnDigitizerCouplingChanged);
            this.OnDigitizerCouplingChanged(null, EventArgs.Empty);

            this.Parent.AcqControl.SamplingFrequencyChanged +=
                new EventHandler(this.OnDigitizerSamplingFrequencyChanged);
            this.OnDigitizerSamplingFrequencyChanged(null, EventArgs.Empty);

            this.Parent.AcqControl.RecordLengthChanged +=
                new EventHandler(this.OnDigitizerRecordLengthChanged);
            this.OnDigitizerRecordLengthChanged(null, EventArgs.Empty);

            this.Parent.AcqControl.TriggerPositionPercentChanged +=
                this.OnDigitizerTriggerPositionChanged;
            this.OnDigitizerTriggerPositionChanged(null, EventArgs.Empty);

            // This handler is only subscribed, not called, because it just fires an
            // internal-settings change.
            this.Parent.AcqControl.InternalParameterChanged +=
            new EventHandler(this.OnDigitizerInternalParameterChanged);

            // Input descriptions and supported terminations are read once here; no handler in this
            // class refreshes them.
            this.SetupInputs();
            this.SetupTerminationRange();
        }

        //***********************************************
        #endregion
        //***********************************************

        #region Public
        /// <summary>
        /// Frees used resources and detaches from all events.
        /// </summary>
        public override void Dispose()
        {
            // don't forget to call base.Dispose()
            base.Dispose();

            // Detaches each of the five AcqControl handlers attached in CreateDependencies, after
            // base disposal.
            this.Parent.AcqControl.CouplingChanged -=
                this.OnDigitizerCouplingChanged;

            this.Parent.AcqControl.SamplingFrequencyChanged -=
                this.OnDigitizerSamplingFrequencyChanged;

            this.Parent.AcqControl.RecordLengthChanged -=
                this.OnDigitizerRecordLengthChanged;

            this.Parent.AcqControl.TriggerPositionPercentChanged -=
                this.OnDigitizerTriggerPositionChanged;

            this.Parent.AcqControl.InternalParameterChanged -=
                this.OnDigitizerInternalParameterChanged;
        }

        /// <summary>
        /// Completes any incomplete current business.
        /// </summary>
        public override void Update()
        {
            // After base work, the trigger position is rechecked only if the watched start
            // reference changed its value in this update.
            base.Update();

            // Without SystemParameters set there is no timing reference to compare against, so
            // nothing is checked.
            if (this.sysParams != null && this.ISDB.ParameterChangeReasonIncludes(
                this.sysParams.AnalysisTiming.StartReference,
                ChangeReason.Value))
            {
                this.VerifyTriggerPosition();
            }
        }

        /// <summary>
        /// Version of the settings layout.
        /// </summary>
        public int SettingsVersion
        {
            // Constant layout version, currently 1.
            get { return settingsVersion; }
        }

        /// <summary>
        /// Analysis parameters whose timing reference is watched.
        /// </summary>
        public ILancerAnalysisParameters SystemParameters
        {
            set
            {
                // The dependency change and the field assignment happen in one implicit
                // transaction.
                using (this.ISDB.BeginImplicitTransaction())
                {
                    // A non-null value adds a dependency on its StartReference, which is what
                    // makes the change-reason check in Update apply; a null value removes the
                    // dependency held by the previous parameters, if any.
                    if (value != null)
                    {
                        this.MakeDependentOn(value.AnalysisTiming.StartReference);
                    }
                    else if (this.sysParams != null)
                    {
                        this.RemoveDependencyOn(this.sysParams.AnalysisTiming.StartReference);
                    }

                    this.sysParams = value;
                }
            }
        }

        /// <summary>
        /// Both accessors are synchronized on the instance, like those of TriggerPositionChanged.
        /// </summary>
        public event EventHandler AlignmentCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.alignmentCompleted += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.alignmentCompleted -= value; }
        }

        /// <summary>
        /// Widest span reachable around the current center frequency.
        /// </summary>
        public double MaximumRealtimeSpan
        {
            get
            {
                // Uses the same upper frequency as CreateChildren, as a double.
                double maxCF = this.Parent.AcqControl.MaxSamplingFrequency / AcqSource.NyquistPlus;
                double cf = this.cfCell.Value;
                // The span must fit symmetrically between zero and the maximum and can never
                // exceed the maximum: with maxCF 40 MHz, cf 30 MHz gives min(60, min(40, 20)) = 20
                // MHz, cf 5 MHz gives 10 MHz, and cf 20 MHz gives 40 MHz.
                return Math.Min(cf * 2, Math.Min(maxCF, (maxCF - cf) * 2));
            }
        }

        public INumericSetting CenterFrequency
        {
            get { return this.cfCell; }
        }

        public INumericSetting NextCenterFrequencyHint
        {
            get { return this.nextCfHintCell; }
        }

        public IEnumSetting<DitherControl> DitherControl
        {
            get { return this.dither; }
        }

        public INumericSetting ReferenceLevel
        {
            get { return this.refLevel; }
        }

        public INumericSetting Span
        {
            get { return this.span; }
        }

        public IRFInputSourceSignalPath SignalPathObject
        {
            get
            {
                // Created lazily as the Standard path on first read unless SetSignalPathObject
                // assigned one; assigning null makes the next read create a new one.
                if (this.signalPath == null)
                {
                    this.signalPath = this.CreateSignalPathObject(SignalPathType.Standard);
                }

                return this.signalPath;
            }
        }

        public ITriggerSettings TriggerSettings
        {
            get { return this.trigger; }
        }

        public IAudioDemodSettings AudioDemodSettings
        {
            get { return this.audioDemod; }
        }

        /// <summary>
        /// Passes straight through to the parent source's sampling calculation.
        /// </summary>
        public void GetBoardSamplingInfo(double span, out double maxBoardSampleFreq, out double maxBoardSpan)
        {
            this.Parent.GetMaxSamplingInfo(span, out maxBoardSampleFreq, out maxBoardSpan);
        }

        /// <summary>
        /// Passes straight through to the parent, which fills all three outputs.
        /// </summary>
        public void GetSampleFreqAndSpanLimit(double desiredSpan, double desiredCenterFreq,
            out double sampleFreq, out double maxSpan, out double maxBoardSpan)
        {
            this.Parent.GetSampleFreqAndSpanLimit(desiredSpan, desiredCenterFreq,
                out sampleFreq, out maxSpan, out maxBoardSpan);
        }

        public void SetSignalPathObject(IRFInputSourceSignalPath sigPathObj)
        {
            this.signalPath = sigPathObj;
        }

        public IRFInputSourceSignalPath CreateSignalPathObject(SignalPathType type)
        {
            IRFInputSourceSignalPath path = null;

            // ACPR and phase noise have their own paths, the other types share the plain RF path;
            // a type not listed yields null.
            switch (type)
            {
                case SignalPathType.Standard:
                case SignalPathType.Spectrum:
                case SignalPathType.Demodulation:
                case SignalPathType.Pulse:
                case SignalPathType.Transient:
                case SignalPathType.Audio:
                case SignalPathType.MinimizeSweep:
                case SignalPathType.LowestNoise:
                    path = new RFSignalPath(this.Parent);
                    break;
                case SignalPathType.ACPR:
                    path = new ACPRSignalPath(this.Parent);
                    break;
                case SignalPathType.PhaseNoise:
                    path = new PhaseNoiseSignalPath(this.Parent);
                    break;
            }

            // Returns null for any SignalPathType outside the switch.
            return path;
        }

        public IBooleanSetting MultipleAcquisitions
        {
            get { return this.multiplAcqs; }
        }

        public double AcquisitionLength
        {
            get { return this.acqLen.Value; }
            set { this.acqLen.Value = value; }
        }

        public double PreAcquisitionLength
        {
            get { return this.preAcq.Value; }
            set { this.preAcq.Value = value; }
        }

        public double PostAcquisitionLength
        {
            get { return this.postAcq.Value; }
            set { this.postAcq.Value = value; }
        }

        public double MaxAcquisitionLength
        {
            // Reads the memory capacity in seconds from the acquisition settings child;
            // MaxAcquisitionLengthChanged is wired to that same cell.
            get { return this.acqSettings.MemoryCapacitySeconds.Value; }
        }

        public ReanalysisState Reanalysis
        {
            get { return this.reanState; }
            set { this.reanState = value; }
        }

        public double TriggerPosition
        {
            // Reads the live digitizer value, not the cached triggerPosn.
            get { return this.Parent.AcqControl.TriggerPositionPercent; }
        }

        public event EventHandler MaxAcquisitionLengthChanged
        {
            // Subscribers are attached directly to the capacity cell's ValueChanged, so this class
            // does not raise the event itself.
            add { this.acqSettings.MemoryCapacitySeconds.ValueChanged += value; }
            remove { this.acqSettings.MemoryCapacitySeconds.ValueChanged -= value; }
        }

        public event EventHandler TriggerPositionChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.triggerPositionChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.triggerPositionChanged -= value; }
        }

        public IStringParameter Coupling
        {
            get { return this.coupling; }
        }

        public IEnumParameter<InputTermination> Termination
        {
            get { return this.termination; }
        }

        public IArrayParameter<string> Inputs
        {
            get { return this.inputs; }
        }

        public IStringParameter InputsName
        {
            get { return this.inputsName; }
        }

        public INumericParameter SelectedInput
        {
            get { return this.selectedInput; }
        }

        public IBooleanParameter SelectedInputIsHardware
        {
            get { return this.selectedInputIsHW; }
        }

        public IStringParameter SelectedInputID
        {
            get { return this.selectedInputID; }
        }

        public IReadOnlyNumericSetting Bandwidth
        {
            get { return this.bandwidth; }
        }

        public IBooleanParameter SendDigitizerSettingsNow
        {
            get { return this.sendDigitizerSettings; }
        }

        public IReadOnlyNumericSetting DigitizerSamplingFrequency
        {
            get { return this.samplingFrequency; }
        }

        public INumericParameter AcqLength
        {
            get { return this.acqLen; }
        }

        public INumericParameter PreAcqLength
        {
            get { return this.preAcq; }
        }

        public INumericParameter PostAcqLength
        {
            get { return this.postAcq; }
        }

        public IAcquisitionParametersInternal AcquisitionSettings
        {
            get { return this.acqSettings; }
        }

        //***********************************************
        #endregion

        #region Protected

        protected override void OnDigitizerBandwidthChanged(object sender, EventArgs e)
        {
            base.OnDigitizerBandwidthChanged(sender, e);

            // The cell is only written, and listeners notified, when the digitizer value actually
            // differs.
            if (this.bandwidth.Value != this.Parent.AcqControl.Bandwidth)
            {
                this.bandwidth.Value = this.Parent.AcqControl.Bandwidth;
                this.FireInternalSettingsChanged();
            }
        }

        protected override void OnDigitizerMaxSamplingFrequencyChanged(object sender, EventArgs e)
        {
            base.OnDigitizerMaxSamplingFrequencyChanged(sender, e);

            // Both maxima follow the new digitizer maximum; the cells' current values are not
            // touched here.
            this.SetMaxCF();
            this.SetMaxSpan();
        }


        //***********************************************
        #endregion
        //***********************************************

        #region Private methods
        //***********************************************

        private void UpdateSelectedInputIsHardware(Cell _this)
        {
            // only when the device selection is updated
            if (this.ISDB.CellChangeReasonIncludes(this.selectedInput, ChangeReason.Value))
            {
                // The rounded index is checked against the digitizer's current input list;
                // an index outside it or an entry that is null leaves the previous value in place.
                ISourceOfData dev = this.GetSelectedInputSource();

                // A null source, from an out-of-range index or a null list entry, leaves the
                // previous flag in place.
                if (dev != null)
                {
                    this.selectedInputIsHW.Value = dev.IsHardwareSource;
                }
            }
        }

        private ISourceOfData GetSelectedInputSource()
        {
            ISourceOfData[] devs = this.Parent.AcqControl.InputsAvailable;
            // Rounds the numeric cell value to an int; with three inputs, index 3 or -1 returns
            // null instead of throwing IndexOutOfRangeException.
            int index = RSAMath.RoundInt(this.selectedInput.Value);
            return (index >= 0 && index < devs.Length) ? devs[index] : null;
        }

        private void UpdateSelectedInputID(Cell _this)
        {
            // only when the device selection is updated
            if (this.ISDB.CellChangeReasonIncludes(this.selectedInput, ChangeReason.Value))
            {
                ISourceOfData dev = this.GetSelectedInputSource();

                if (dev != null)
                {
                    // A null source leaves the previous ID unchanged, as in the hardware flag
                    // update.
                    this.selectedInputID.Value = dev.ID;
                }
            }
        }


        //***********************************************
        #endregion
        //***********************************************

        #region Private eventhandlers
        //***********************************************

        private void OnDigitizerCouplingChanged(object sender, EventArgs e)
        {
            // Copied without comparison and without firing an internal-settings change.
            this.coupling.Value = this.Parent.AcqControl.Coupling;
        }

        private void OnDigitizerSamplingFrequencyChanged(object sender, EventArgs e)
        {
            // Unlike record length, the value is not compared first, so every event fires an
            // internal-settings change.
            this.samplingFrequency.Value = this.Parent.AcqControl.SamplingFrequency;
            this.FireInternalSettingsChanged();
        }

        private void OnAcquisitionSettingsInternalSettingsChanged(object sender, EventArgs e)
        {
            this.FireInternalSettingsChanged();
        }

        private void OnDigitizerRecordLengthChanged(object sender, EventArgs e)
        {
            // Compared against the cached length so repeated events with the same length do not
            // fire.
            if (this.Parent.AcqControl.RecordLength != this.recordLength)
            {
                this.recordLength = this.Parent.AcqControl.RecordLength;
                this.FireInternalSettingsChanged();
            }
        }

        private void OnDigitizerTriggerPositionChanged(object sender, EventArgs e)
        {
            // Exact double comparison with the cache; the cache must be updated before
            // VerifyTriggerPosition, which reads triggerPosn.
            if (this.Parent.AcqControl.TriggerPositionPercent != this.triggerPosn)
            {
                this.triggerPosn = this.Parent.AcqControl.TriggerPositionPercent;
                this.VerifyTriggerPosition();

                // Local subscribers are notified before the wider internal-settings change is
                // fired.
                if (this.triggerPositionChanged != null)
                {
                    this.triggerPositionChanged(this, EventArgs.Empty);
                }

                this.FireInternalSettingsChanged();
            }
        }

        private void OnDigitizerInternalParameterChanged(object sender, EventArgs e)
        {
            this.FireInternalSettingsChanged();
        }

        //***********************************************
        #endregion
        //***********************************************

        #region Setup stuff methods

        private void SetMaxCF()
        {
            this.cfCell.Maximum =
                this.Parent.AcqControl.MaxSamplingFrequency / AcqSource.NyquistPlus;
        }

        private void SetMaxSpan()
        {
            this.span.Maximum =
                this.Parent.AcqControl.MaxSamplingFrequency / AcqSource.NyquistPlus;
        }

        private void SetupInputs()
        {
            // Order is preserved, so an index into inputs matches the selectedInput index used by
            // GetSelectedInputSource while the digitizer list stays the same.
            this.availableInputs = this.Parent.AcqControl.InputsAvailable;

            // just want the descriptions for now
            List<string> desc = new List<string>();
            for (int i = 0; i < this.availableInputs.Length; i++)
            {
                desc.Add(this.availableInputs[i].Description);
            }

            this.inputs.SetValue(desc.ToArray());

            // Label for the input list, taken from the digitizer's input description.
            this.inputsName.Value = this.Parent.AcqControl.InputDescription;
        }

        private void SetupTerminationRange()
        {
            // Limits the termination choices to those the digitizer reports.
            this.termination.Range = this.Parent.AcqControl.SupportedTerminations;
        }

        private void VerifyTriggerPosition()
        {
            // Only with a TriggerPoint start reference is the position limited to 1 through 99
            // percent; 0.5 or 99.5 raises the error, while exactly 1 or 99 does not.
            if (this.sysParams != null &&
                (this.sysParams.AnalysisTiming.StartReference.Value == TimingReference.TriggerPoint &&
                (this.triggerPosn < 1 || this.triggerPosn > 99)))
            {
                // Raised but not thrown, so the trigger position and reference stay as they are.
                new Error(Errors.TriggerPositionNotSupportedDueToReanalysis).Fire();
            }
        }

        //***********************************************
        #endregion
        //***********************************************
    }
}
