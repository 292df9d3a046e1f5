/*
 * Publishes the acquisition parameters of a digitizer source as cells in the instrument state
 * database, behind IAcquisitionParametersInternal. The constructor builds all cells inside an
 * implicit transaction, and CreateDependencies then links each derived cell to the cells and RF
 * input settings it reads, and subscribes to the digitizer's max-record-length event. Each update
 * function recomputes its cell only when one of its inputs changed with a Touch reason. The
 * acquisition control mode (Auto, BWLength or BWSamples) decides which of length, samples and span
 * are derived and which are user-set within a range. Memory figures form a chain from digitizer
 * capacity to capacity samples, capacity seconds and used percent.
 */
using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.DigitizerSource
{
    public class AcquisitionSettings : SettingsBase, IAcquisitionParametersInternal
    {
        /// <summary>
        /// RF input settings that supply span, center frequency, bandwidth, digitizer sampling
        /// frequency, pre/post acquisition length and the Auto-mode acquisition length; the helpers
        /// also ask them for sampling frequency and span limits.
        /// </summary>
        IRFInputSourceSettingsInternal m_settings;

        /// <summary>
        /// Mode cell: in Auto the length, samples and span are all derived; in BWLength the length
        /// is user-set and samples follow; in BWSamples the samples are user-set and length
        /// follows.
        /// </summary>
        EnumCell<AcqControl> m_acqControl;
        NumericCell m_acqLength;
        NumericCell m_acqSamples; // Samples
        NumericCell m_acqSpan;
        NumericCell m_samplingRate;
        NumericCell m_samplingInterval;

        /// <summary>
        /// Memory figures are derived read-only values: none are savable or defaultable, and all
        /// have NotifyParent turned off.
        /// </summary>
        NumericCell m_memoryCapacitySeconds;
        NumericCell m_memoryCapacitySamples;
        NumericCell m_memoryUsedPercent;
        NumericCell m_memoryUsedSamples;
        NumericCell m_digitizerMemoryCapacitySamples;
        NumericCell m_transferProgress;

        /// <summary>
        /// Starts as Stopped; nothing in this class writes it after that, so it is set from outside
        /// through AcqState.
        /// </summary>
        EnumCell<AcquisitionState> m_acqState;

        /// <summary>
        /// Each control flag, and the reset trigger below, depends on itself so that setting it
        /// runs UpdateInternalParameter.
        /// </summary>
        BooleanCell m_controlSF;
        BooleanCell m_controlVertParams;
        BooleanCell m_controlAcqParams;
        TriggerCell m_resetDigitizerToDefaults;

        /// <summary>
        /// Digitizer result cells; this class only creates and exposes them and never writes their
        /// values.
        /// </summary>
        ScalarResultCell m_digitizerSF;
        ScalarResultCell m_digitizerRecordLength;
        ScalarResultCell m_digitizerMinLF;

        /// <summary>
        /// The group joins the System save subset, and all children are created inside one implicit
        /// database transaction.
        /// </summary>
        public AcquisitionSettings(InstrumentStateDatabase db, String name, IAcqSource src, IRFInputSourceSettingsInternal settings) :
            base(db, name, "IAcquisitionParametersInternal", src)
        {
            m_settings = settings;
            SaveSubsetMembership |= SaveSubset.System;

            using (ISDB.BeginImplicitTransaction())
            {
                CreateChildren();
            }
        }

        /// <summary>
        /// Every cell is configured fully (display, increments, limits, update function) before
        /// AddChild attaches it to this group.
        /// </summary>
        public override void CreateChildren()
        {
            base.CreateChildren();

            // Created with Auto for both value arguments; its update function only forwards to
            // UpdateInternalParameter.
            m_acqControl = new EnumCell<AcqControl>(ISDB, "acqCtrl", AcqControl.Auto, AcqControl.Auto);
            m_acqControl.UpdateFunction = UpdateAcquisitionControl;
            m_acqControl.SaveSubsetMembership |= SaveSubset.System;
            AddChild(m_acqControl);

            // Length in seconds with a floor of 0; the fine increment is proportional to the value
            // with factor 0.1. It is not defaultable because its value comes from the mode logic
            // in UpdateAcquisitionLength.
            m_acqLength = new NumericCell(ISDB, "acqLen");
            m_acqLength.SetDisplayAttributes(DisplayAttributes.GetDefault(String.Empty, UnitsType.s));
            m_acqLength.InitIncrementPolicy(IncrementPolicySet.Normal, IncrPolicy.ProportionalToValue);
            m_acqLength.InitProportionalIncrementPolicy(IncrementPolicySet.Fine, 0.1m);
            m_acqLength.SetMinimum(0.0);
            m_acqLength.Defaultable = false;
            m_acqLength.UpdateFunction = UpdateAcquisitionLength;
            m_acqLength.SaveSubsetMembership |= SaveSubset.System;
            AddChild(m_acqLength);

            // Sample count is held as an integer; the fine increment is a fixed step of 1 sample.
            m_acqSamples = new NumericCell(ISDB, "acqSamp");
            m_acqSamples.SetDisplayAttributes(new DisplayAttributes("Acquisition Samples", UnitsType.None, MetricPrefix.None, RoundMode.Significant, 3));
            m_acqSamples.IntegerMode = true;
            m_acqSamples.InitIncrementPolicy(IncrementPolicySet.Normal, IncrPolicy.Standard122);
            m_acqSamples.InitFixedIncrementPolicy(IncrementPolicySet.Fine, 1);
            m_acqSamples.Defaultable = false;
            m_acqSamples.UpdateFunction = UpdateAcquisitionSamples;
            m_acqSamples.SaveSubsetMembership |= SaveSubset.System;
            AddChild(m_acqSamples);

            // Span belongs to both the Cal and System save subsets, since both flags are ORed in.
            m_acqSpan = new NumericCell(ISDB, "acqSpan");
            m_acqSpan.SetNumericDisplayAttributes(UnitsType.Hz, MetricPrefix.None, RoundMode.Decimal, 2);
            m_acqSpan.SaveSubsetMembership |= SaveSubset.Cal;
            m_acqSpan.InitIncrementPolicy(IncrementPolicySet.Normal, IncrPolicy.ProportionalToValue);
            m_acqSpan.InitProportionalIncrementPolicy(IncrementPolicySet.Fine, 0.1m);
            m_acqSpan.Defaultable = false;
            m_acqSpan.UpdateFunction = UpdateAcquisitionSpan;
            m_acqSpan.SaveSubsetMembership |= SaveSubset.System;
            AddChild(m_acqSpan);

            // Sampling rate and interval are not savable or defaultable: they are recomputed from
            // the RF settings and the acquisition span whenever those change.
            m_samplingRate = new NumericCell(ISDB, "sf");
            m_samplingRate.Savable = false;
            m_samplingRate.Defaultable = false;
            m_samplingRate.SetDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.SamplesPerSecord, MetricPrefix.None, RoundMode.Significant, 3));
            m_samplingRate.UpdateFunction = UpdateSamplingRate;
            m_samplingRate.NotifyParent = false;
            AddChild(m_samplingRate);

            m_samplingInterval = new NumericCell(ISDB, "si");
            m_samplingInterval.Savable = false;
            m_samplingInterval.Defaultable = false;
            m_samplingInterval.SetDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.SecordsPerSample, MetricPrefix.None, RoundMode.Significant, 3));
            m_samplingInterval.UpdateFunction=UpdateSamplingInterval;
            m_samplingInterval.NotifyParent = false;
            AddChild(m_samplingInterval);

            m_memoryCapacitySeconds = new NumericCell(ISDB, "memCapSec");
            m_memoryCapacitySeconds.Savable = false;
            m_memoryCapacitySeconds.Defaultable = false;
            m_memoryCapacitySeconds.SetDisplayAttributes(DisplayAttributes.GetDefault(string.Empty, UnitsType.s));
            m_memoryCapacitySeconds.UpdateFunction = UpdateMemoryCapacitySeconds;
            m_memoryCapacitySeconds.NotifyParent = false;
            AddChild(m_memoryCapacitySeconds);

            m_memoryCapacitySamples = new NumericCell(ISDB, "memCapSamp");
            m_memoryCapacitySamples.Savable = false;
            m_memoryCapacitySamples.Defaultable = false;
            m_memoryCapacitySamples.SetDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.None, MetricPrefix.None, RoundMode.Significant, 3));
            m_memoryCapacitySamples.UpdateFunction = UpdateMemoryCapacitySamples;
            m_memoryCapacitySamples.NotifyParent = false;
            AddChild(m_memoryCapacitySamples);

            m_memoryUsedPercent = new NumericCell(ISDB, "memUsedPercent");
            m_memoryUsedPercent.Savable = false;
            m_memoryUsedPercent.Defaultable = false;
            m_memoryUsedPercent.SetDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.Percent, MetricPrefix.Auto, RoundMode.Decimal, 1));
            m_memoryUsedPercent.UpdateFunction = UpdateMemoryUsedPercent;
            m_memoryUsedPercent.NotifyParent = false;
            AddChild(m_memoryUsedPercent);

            m_memoryUsedSamples = new NumericCell(ISDB, "memUsedSamp");
            m_memoryUsedSamples.Savable = false;
            m_memoryUsedSamples.Defaultable = false;
            m_memoryUsedSamples.SetDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.None, MetricPrefix.None, RoundMode.Significant, 3));
            m_memoryUsedSamples.UpdateFunction = UpdateMemoryUsedSamples;
            m_memoryUsedSamples.NotifyParent = false;
            AddChild(m_memoryUsedSamples);

            // Has no update function; only OnDigitizerMaxRecordLengthChanged writes it, from the
            // digitizer's max record length.
            m_digitizerMemoryCapacitySamples = new NumericCell(ISDB, "digCapSamp");
            m_digitizerMemoryCapacitySamples.Savable = false;
            m_digitizerMemoryCapacitySamples.Defaultable = false;
            m_digitizerMemoryCapacitySamples.SetDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.None, MetricPrefix.None, RoundMode.Significant, 3));
            m_digitizerMemoryCapacitySamples.NotifyParent = false;
            AddChild(m_digitizerMemoryCapacitySamples);

            // Transfer progress and acquisition state are not touchable, so edits do not start a
            // dependency update through them.
            m_transferProgress = new NumericCell(ISDB, "tp");
            m_transferProgress.Savable = false;
            m_transferProgress.Defaultable = false;
            m_transferProgress.Touchable = false;
            m_transferProgress.NotifyParent = false;
            m_transferProgress.SetDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.Percent, MetricPrefix.Auto, RoundMode.Decimal, 0));
            AddChild(m_transferProgress);

            m_acqState = new EnumCell<AcquisitionState>(ISDB, "as", AcquisitionState.Stopped);
            m_acqState.Savable = false;
            m_acqState.Defaultable = false;
            m_acqState.Touchable = false;
            m_acqState.NotifyParent = false;
            AddChild(m_acqState);

            // Self-dependency is what makes a change to this flag reach its update function.
            m_controlSF = new BooleanCell(ISDB, "ctrl_sf", true, true);
            m_controlSF.UpdateFunction = UpdateInternalParameter;
            m_controlSF.MakeDependentOn(m_controlSF);
            m_controlSF.SaveSubsetMembership |= SaveSubset.System;
            AddChild(m_controlSF);

            m_controlVertParams = new BooleanCell(ISDB, "ctrl_vert", true, true);
            m_controlVertParams.UpdateFunction = UpdateInternalParameter;
            m_controlVertParams.MakeDependentOn(m_controlVertParams);
            m_controlVertParams.SaveSubsetMembership |= SaveSubset.System;
            AddChild(m_controlVertParams);

            m_controlAcqParams = new BooleanCell(ISDB, "ctrl_acq", true, true);
            m_controlAcqParams.UpdateFunction = UpdateInternalParameter;
            m_controlAcqParams.MakeDependentOn(m_controlAcqParams);
            m_controlAcqParams.SaveSubsetMembership |= SaveSubset.System;
            AddChild(m_controlAcqParams);

            // Trigger cell with notifications to the parent off; like the flags, a trigger runs
            // UpdateInternalParameter through its self-dependency.
            m_resetDigitizerToDefaults = new TriggerCell(ISDB, "digReset");
            m_resetDigitizerToDefaults.NotifyParent = false;
            m_resetDigitizerToDefaults.Touchable = false;
            m_resetDigitizerToDefaults.Defaultable = false;
            m_resetDigitizerToDefaults.UpdateFunction = UpdateInternalParameter;
            m_resetDigitizerToDefaults.MakeDependentOn(m_resetDigitizerToDefaults);
            AddChild(m_resetDigitizerToDefaults);

            m_digitizerSF = new ScalarResultCell(ISDB, "digSF");
            m_digitizerSF.Savable = false;
            m_digitizerSF.Defaultable = false;
            m_digitizerSF.SetDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.SamplesPerSecord, MetricPrefix.None, RoundMode.Decimal, 3));
            m_digitizerSF.NotifyParent = false;
            AddChild(m_digitizerSF);

            m_digitizerRecordLength = new ScalarResultCell(ISDB, "digRL");
            m_digitizerRecordLength.Savable = false;
            m_digitizerRecordLength.Defaultable = false;
            m_digitizerRecordLength.SetDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.None, MetricPrefix.None, RoundMode.None, 0));
            m_digitizerRecordLength.NotifyParent = false;
            AddChild(m_digitizerRecordLength);

            m_digitizerMinLF = new ScalarResultCell(ISDB, "digMinLF");
            m_digitizerMinLF.Savable = false;
            m_digitizerMinLF.Defaultable = false;
            m_digitizerMinLF.SetDisplayAttributes(DisplayAttributes.GetDefault(String.Empty, UnitsType.Hz));
            m_digitizerMinLF.NotifyParent = false;
            AddChild(m_digitizerMinLF);
        }

        /// <summary>
        /// Each dependency listed here matches an input that the matching update function tests for
        /// a Touch reason, so adding an input to an update function needs a dependency here too.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Self-dependency so that changing the mode runs UpdateAcquisitionControl.
            m_acqControl.MakeDependentOn(m_acqControl);

            // The length depends on itself as well, so a user edit reaches UpdateAcquisitionLength
            // and, outside Auto, UpdateInternalParameter.
            m_acqLength.MakeDependentOn(m_acqControl);
            m_acqLength.MakeDependentOn(m_acqSpan);
            m_acqLength.MakeDependentOn(m_acqSamples);
            m_acqLength.MakeDependentOn(m_settings.AcqLength);
            m_acqLength.MakeDependentOn(m_memoryCapacitySeconds);
            m_acqLength.MakeDependentOn(m_settings.CenterFrequency);
            m_acqLength.MakeDependentOn(m_acqLength);

            // Samples have no self-dependency; SamplingRate is the read-only view of
            // m_samplingRate.
            m_acqSamples.MakeDependentOn(m_acqControl);
            m_acqSamples.MakeDependentOn(m_acqSpan);
            m_acqSamples.MakeDependentOn(m_acqLength);
            m_acqSamples.MakeDependentOn(SamplingRate);
            m_acqSamples.MakeDependentOn(m_memoryCapacitySamples);
            m_acqSamples.MakeDependentOn(m_settings.CenterFrequency);

            m_acqSpan.MakeDependentOn(m_acqControl);
            m_acqSpan.MakeDependentOn(m_settings.Span);
            m_acqSpan.MakeDependentOn(m_settings.CenterFrequency);
            m_acqSpan.MakeDependentOn(m_acqSpan);

            // The sampling rate follows the same inputs that UpdateSamplingRate tests before
            // asking the parent for a new rate.
            m_samplingRate.MakeDependentOn(m_settings.DigitizerSamplingFrequency);
            m_samplingRate.MakeDependentOn(m_settings.Bandwidth);
            m_samplingRate.MakeDependentOn(m_acqSpan);
            m_samplingRate.MakeDependentOn(m_settings.CenterFrequency);

            // The interval is recomputed only from the sampling rate, as its reciprocal.
            m_samplingInterval.MakeDependentOn(SamplingRate);

            // Subscribe first, then call the handler once by hand so the digitizer capacity holds
            // the current max record length before any change event arrives.
            this.Parent.AcqControl.MaxRecordLengthChanged += OnDigitizerMaxRecordLengthChanged;
            OnDigitizerMaxRecordLengthChanged(this.Parent.AcqControl, EventArgs.Empty);

            // Capacity samples read the digitizer capacity, sampling figures, span, pre/post
            // lengths and mode, since Auto mode subtracts the pre/post time.
            m_memoryCapacitySamples.MakeDependentOn(m_digitizerMemoryCapacitySamples);
            m_memoryCapacitySamples.MakeDependentOn(m_settings.DigitizerSamplingFrequency);
            m_memoryCapacitySamples.MakeDependentOn(m_settings.Span);
            m_memoryCapacitySamples.MakeDependentOn(SamplingRate);
            m_memoryCapacitySamples.MakeDependentOn(m_settings.PreAcqLength);
            m_memoryCapacitySamples.MakeDependentOn(m_settings.PostAcqLength);
            m_memoryCapacitySamples.MakeDependentOn(m_acqControl);

            // Capacity seconds, used samples and used percent sit further down the chain and read
            // only already-derived cells.
            m_memoryCapacitySeconds.MakeDependentOn(m_memoryCapacitySamples);
            m_memoryCapacitySeconds.MakeDependentOn(SamplingRate);

            m_memoryUsedSamples.MakeDependentOn(m_acqLength);
            m_memoryUsedSamples.MakeDependentOn(SamplingRate);

            m_memoryUsedPercent.MakeDependentOn(m_memoryCapacitySeconds);
            m_memoryUsedPercent.MakeDependentOn(m_acqLength);
        }

        /// <summary>
        /// Mode changes add no logic of their own and go straight to UpdateInternalParameter.
        /// </summary>
        private void UpdateAcquisitionControl(Cell _this)
        {
            UpdateInternalParameter(_this);
        }

        /// <summary>
        /// The range is reset before the mode is checked, so a range left by an earlier BWLength
        /// setting does not hold in the other modes.
        /// </summary>
        private void UpdateAcquisitionLength(Cell _this)
        {
            if ((ISDB.CellChangeReasonIncludes(m_acqControl, ChangeReason.Touch)) ||
                (ISDB.CellChangeReasonIncludes(m_acqSpan, ChangeReason.Touch)) ||
                (ISDB.CellChangeReasonIncludes(m_acqSamples, ChangeReason.Touch)) ||
                (ISDB.ParameterChangeReasonIncludes(m_settings.AcqLength, ChangeReason.Touch)) ||
                (ISDB.CellChangeReasonIncludes(m_memoryCapacitySeconds, ChangeReason.Touch)) ||
                (ISDB.ParameterChangeReasonIncludes(m_settings.CenterFrequency, ChangeReason.Touch)))
            {
                m_acqLength.InternalResetRange();

                // Auto copies the settings' length; BWLength keeps the user's value but limits it
                // to 0 up to the memory capacity in seconds; BWSamples derives it, for example
                // 1000 samples at 1e6 S/s gives 0.001 s.
                switch (m_acqControl.Value)
                {
                    case AcqControl.Auto:
                        m_acqLength.Value = m_settings.AcqLength.Value;
                        break;
                    case AcqControl.BWLength:
                        m_acqLength.Minimum = 0.0;
                        m_acqLength.Maximum = m_memoryCapacitySeconds.Value;
                        break;
                    case AcqControl.BWSamples:
                        m_acqLength.Value = ComputeLength(m_acqSpan.Value, (double)m_acqSamples.Value, m_settings.CenterFrequency.Value);
                        break;
                }
            }

            // Outside Auto every call reaches UpdateInternalParameter, whether or not an input was
            // touched; in Auto it does not.
            if (m_acqControl.Value != AcqControl.Auto)
            {
                UpdateInternalParameter(_this);
            }
        }
        /// <summary>
        /// Same pattern as the length: reset the range, then let the mode choose between deriving a
        /// value and setting a range.
        /// </summary>
        private void UpdateAcquisitionSamples(Cell _this)
        {
            if ((ISDB.CellChangeReasonIncludes(m_acqControl, ChangeReason.Touch)) ||
                (ISDB.CellChangeReasonIncludes(m_acqSpan, ChangeReason.Touch)) ||
                (ISDB.CellChangeReasonIncludes(m_acqLength, ChangeReason.Touch)) ||
                (ISDB.ParameterChangeReasonIncludes(SamplingRate, ChangeReason.Touch)) ||
                (ISDB.CellChangeReasonIncludes(m_memoryCapacitySamples, ChangeReason.Touch)) ||
                (ISDB.ParameterChangeReasonIncludes(m_settings.CenterFrequency, ChangeReason.Touch)))
            {
                m_acqSamples.InternalResetRange();

                // Auto rounds length times the sampling rate cell, e.g. 0.002 s at 5e6 S/s gives
                // 10000; BWLength uses ComputeSamples, which rounds up, e.g. 1000.1 becomes 1001.
                switch (m_acqControl.Value)
                {
                    case AcqControl.Auto:
                        m_acqSamples.ValueDecimal = RSA.Shared.RSAMath.SafeConvert(RSA.Shared.RSAMath.Round(m_acqLength.Value * SamplingRate.Value));
                        break;
                    case AcqControl.BWLength:
                        m_acqSamples.ValueDecimal = ComputeSamples(m_acqSpan.Value, m_acqLength.Value, m_settings.CenterFrequency.Value);
                        break;
                    case AcqControl.BWSamples:
                        // Only BWSamples sets a range here; the other modes assign a value instead
                        // and keep the range reset above.
                        m_acqSamples.Minimum = 0.0;
                        m_acqSamples.Maximum = m_memoryCapacitySamples.Value;
                        break;
                }
            }
        }
        /// <summary>
        /// Besides Touch, an Initialize of the settings' span also counts, so the acquisition span
        /// is set when the settings are first initialized.
        /// </summary>
        private void UpdateAcquisitionSpan(Cell _this)
        {
            if ((ISDB.CellChangeReasonIncludes(m_acqControl, ChangeReason.Touch)) ||
                (ISDB.ParameterChangeReasonIncludes(m_settings.Span, ChangeReason.Touch)) ||
                (ISDB.ParameterChangeReasonIncludes(m_settings.Span, ChangeReason.Initialize)) ||
                (ISDB.ParameterChangeReasonIncludes(m_settings.CenterFrequency, ChangeReason.Touch)))
            {
                // Auto takes the span limit that the settings report for their span and center
                // frequency; both manual modes keep the user's span and copy the settings span's
                // range onto it.
                switch (m_acqControl.Value)
                {
                    case AcqControl.Auto:
                        m_acqSpan.Value = ComputeSpan(m_settings.Span.Value, m_settings.CenterFrequency.Value);
                        break;
                    case AcqControl.BWSamples:
                    case AcqControl.BWLength:
                        SetSpanRange(m_settings.Span);
                        break;
                }
            }

            // As with the length, manual modes send every update on to UpdateInternalParameter.
            if (m_acqControl.Value != AcqControl.Auto)
            {
                UpdateInternalParameter(_this);
            }
        }

        /// <summary>
        /// The parent returns a sampling frequency, a span limit and a minimum frequency for the
        /// acquisition span and center frequency; only the sampling frequency is kept.
        /// </summary>
        private void UpdateSamplingRate(Cell _this)
        {
            if ((ISDB.ParameterChangeReasonIncludes(m_settings.DigitizerSamplingFrequency, ChangeReason.Touch)) ||
                (ISDB.ParameterChangeReasonIncludes(m_settings.Bandwidth, ChangeReason.Touch)) ||
                (ISDB.CellChangeReasonIncludes(m_acqSpan, ChangeReason.Touch)) ||
                (ISDB.ParameterChangeReasonIncludes(m_settings.CenterFrequency, ChangeReason.Touch)))
            {
                double samplingFrequency, span, minSF;
                Parent.GetSampleFreqAndSpanLimit(m_acqSpan.Value, m_settings.CenterFrequency.Value, out samplingFrequency, out span, out minSF);
                m_samplingRate.Value = samplingFrequency;
            }
        }

        /// <summary>
        /// Interval is the reciprocal of the rate, e.g. 5e6 S/s gives 2e-7 s; a rate of 0 would
        /// give infinity in double arithmetic, not an exception.
        /// </summary>
        private void UpdateSamplingInterval(Cell _this)
        {
            if (ISDB.ParameterChangeReasonIncludes(SamplingRate, ChangeReason.Touch))
            {
                m_samplingInterval.Value = 1.0 / SamplingRate.Value;
            }
        }

        /// <summary>
        /// The parent's max IQ record length, less the samples reserved for pre and post
        /// acquisition time, gives the samples available to the acquisition.
        /// </summary>
        private void UpdateMemoryCapacitySamples(Cell _this)
        {
            if (ISDB.CellChangeReasonIncludes(m_digitizerMemoryCapacitySamples, ChangeReason.Touch) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.DigitizerSamplingFrequency, ChangeReason.Touch) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.Span, ChangeReason.Touch) ||
                ISDB.ParameterChangeReasonIncludes(SamplingRate, ChangeReason.Touch) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.PreAcqLength, ChangeReason.Touch) ||
                ISDB.ParameterChangeReasonIncludes(m_settings.PostAcqLength, ChangeReason.Touch) ||
                ISDB.CellChangeReasonIncludes(m_acqControl, ChangeReason.Touch))
            {
                // Only Auto reserves pre/post time; the manual modes subtract nothing and get the
                // full record length.
                double preAcqLength = 0.0;

                if (m_acqControl.Value == AcqControl.Auto)
                {
                    preAcqLength = m_settings.PreAcqLength.Value + m_settings.PostAcqLength.Value;
                }

                // Time becomes samples at the current rate, e.g. 0.01 s pre plus 0.01 s post at
                // 5e6 S/s gives 100000 samples, so 1000000 max leaves 900000.
                var preAcqSamples = preAcqLength * SamplingRate.Value;

                var centerFrequency = m_settings.CenterFrequency.Value;
                var span = m_settings.Span.Value;
                var digitizerSF = m_settings.DigitizerSamplingFrequency.Value;
                // The cast to int drops any fractional part of the digitizer capacity before the
                // parent call.
                var digtizerMemCapSamp = (int)m_digitizerMemoryCapacitySamples.Value;

                m_memoryCapacitySamples.Value = Parent.GetMaxIQRecordLength(centerFrequency, span, digitizerSF, digtizerMemCapSamp) - preAcqSamples;
            }
        }

        /// <summary>
        /// Capacity in seconds is capacity samples over the rate, e.g. 900000 at 5e6 S/s gives 0.18
        /// s; BWLength uses this as the length maximum.
        /// </summary>
        private void UpdateMemoryCapacitySeconds(Cell _this)
        {
            if (ISDB.CellChangeReasonIncludes(m_memoryCapacitySamples, ChangeReason.Touch) || ISDB.ParameterChangeReasonIncludes(SamplingRate, ChangeReason.Touch))
            {
                m_memoryCapacitySeconds.Value = m_memoryCapacitySamples.Value / SamplingRate.Value;
            }
        }

        /// <summary>
        /// Used samples is length times rate with no rounding, unlike the Auto-mode sample count.
        /// </summary>
        private void UpdateMemoryUsedSamples(Cell _this)
        {
            if (ISDB.CellChangeReasonIncludes(m_acqLength, ChangeReason.Touch) || ISDB.ParameterChangeReasonIncludes(SamplingRate, ChangeReason.Touch))
            {
                m_memoryUsedSamples.Value = m_acqLength.Value * SamplingRate.Value;
            }
        }

        /// <summary>
        /// Used percent is length over capacity seconds, e.g. 0.09 s of 0.18 s gives 50; it can
        /// pass 100 if the length exceeds capacity.
        /// </summary>
        private void UpdateMemoryUsedPercent(Cell _this)
        {
            if (ISDB.CellChangeReasonIncludes(m_memoryCapacitySeconds, ChangeReason.Touch) || ISDB.CellChangeReasonIncludes(m_acqLength, ChangeReason.Touch))
            {
                m_memoryUsedPercent.Value = m_acqLength.Value / m_memoryCapacitySeconds.Value * 100.0;
            }
        }

        /// <summary>
        /// Runs once from CreateDependencies and again on each change event, copying the
        /// digitizer's max record length into the capacity cell that starts the memory chain.
        /// </summary>
        private void OnDigitizerMaxRecordLengthChanged(object sender, EventArgs e)
        {
            m_digitizerMemoryCapacitySamples.Value = Parent.AcqControl.MaxRecordLength;
        }

        #region IAcquisitionParameters Members

        /// <summary>
        /// Passed straight through from the parent's acquisition control, not stored here.
        /// </summary>
        public String DigitizerType { get { return Parent.AcqControl.DigitizerType; } }

        public IEnumParameter<AcqControl> AcquisitionControl
        {
            get { return m_acqControl; }
        }

        public RSA.Shared.INumericParameter AcquisitionLength
        {
            get { return m_acqLength; }
        }

        public RSA.Shared.INumericParameter AcquisitionSamples
        {
            get { return m_acqSamples; }  // Samples
        }

        public RSA.Shared.INumericParameter AcquisitionSpan
        {
            get { return m_acqSpan; }
        }

        public RSA.Shared.IReadOnlyNumericSetting SamplingRate
        {
            get { return m_samplingRate; }
        }

        public RSA.Shared.IReadOnlyNumericSetting SamplingInterval
        {
            get { return m_samplingInterval; }
        }

        public RSA.Shared.IReadOnlyNumericSetting MemoryCapacitySeconds
        {
            get { return m_memoryCapacitySeconds; }
        }

        public RSA.Shared.IReadOnlyNumericSetting MemoryCapacitySamples
        {
            get { return m_memoryCapacitySamples; }
        }

        public RSA.Shared.IReadOnlyNumericSetting MemoryUsedPercent
        {
            get { return m_memoryUsedPercent; }
        }

        /// <summary>
        /// Used seconds is the acquisition length cell itself, so the two always show the same
        /// value.
        /// </summary>
        public RSA.Shared.IReadOnlyNumericSetting MemoryUsedSeconds
        {
            get { return m_acqLength; }
        }

        public RSA.Shared.IReadOnlyNumericSetting MemoryUsedSamples
        {
            get { return m_memoryUsedSamples; }
        }

        public RSA.Shared.IReadOnlyNumericSetting DigitizerMemoryCapacitySamples
        {
            get { return m_digitizerMemoryCapacitySamples; }
        }

        /// <summary>
        /// Exposed through the numeric parameter interface, though the cell was made not touchable.
        /// </summary>
        public RSA.Shared.INumericParameter TransferProgress
        {
            get { return m_transferProgress; }
        }

        public IEnumParameter<AcquisitionState> AcqState
        {
            get { return m_acqState; }
        }

        public RSA.Shared.IBooleanParameter ControlSampleRate
        {
            get { return m_controlSF; }
        }

        public RSA.Shared.IBooleanParameter ControlVerticalParameters
        {
            get { return m_controlVertParams; }
        }

        public RSA.Shared.IBooleanParameter ControlAcquisitionParameters
        {
            get { return m_controlAcqParams; }
        }

        public IBooleanParameter ResetDigitizerToDefaults
        {
            get { return m_resetDigitizerToDefaults; }
        }

        public RSA.Shared.IScalarResult DigitizerDataSampleRate
        {
            get { return m_digitizerSF; }
        }

        public RSA.Shared.IScalarResult DigitizerDataRecordLength
        {
            get { return m_digitizerRecordLength; }
        }

        public IScalarResult DigitizerMinLF
        {
            get { return m_digitizerMinLF; }
        }

        #endregion

        // Helpers
        void SetSpanRange(INumericSetting span)
        {
            // Copies the given setting's current minimum and maximum onto the acquisition span;
            // the value itself is left for the range to limit.
            double min, max;
            span.GetRange(out min, out max);

            m_acqSpan.Minimum = min;
            m_acqSpan.Maximum = max;
        }

        /// <summary>
        /// Length is samples over the sampling frequency for that span and center frequency, e.g.
        /// 2000 samples at 4e6 S/s gives 0.0005 s.
        /// </summary>
        double ComputeLength(double acqSpan, double acqSamples, double cf)
        {
            double sf = GetSamplingFrequency(acqSpan, cf);
            return acqSamples / sf;
        }

        /// <summary>
        /// Rounds up so the sample count always covers the whole length, then converts to decimal
        /// for ValueDecimal.
        /// </summary>
        decimal ComputeSamples(double acqSpan, double acqLen, double cf)
        {
            double sf = GetSamplingFrequency(acqSpan, cf);
            return (decimal) Math.Ceiling(acqLen * sf);
        }

        /// <summary>
        /// Keeps only the span limit from the settings' query and discards the sampling frequency
        /// and minimum frequency.
        /// </summary>
        double ComputeSpan(double span, double cf)
        {
            double sf, mspn, mnSF;
            m_settings.GetSampleFreqAndSpanLimit(span, cf, out sf, out mspn, out mnSF);
            return mspn;
        }

        /// <summary>
        /// Asks the RF settings, not the parent as UpdateSamplingRate does, and keeps only the
        /// sampling frequency.
        /// </summary>
        double GetSamplingFrequency(double span, double cf)
        {
            double sf, msp, mpSF;
            m_settings.GetSampleFreqAndSpanLimit(span, cf, out sf, out msp, out mpSF);
            return sf;
        }
    }
}
