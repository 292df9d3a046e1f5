/*
 * Defines the pulse-analysis settings as a tree of ISDB-backed cells and exposes them through
 * IPulseParameters. CreateChildren builds each cell with its key, default, range, increment steps
 * and display attributes, and attaches update functions. CreateDependencies dereferences those
 * cells, so it must run after CreateChildren; it wires further dependencies between the cells and
 * registers the ones whose changes count as settings changes. The update functions keep linked
 * cells in step: the bandwidth auto flags follow the measurement filter, the frequency reference
 * cells follow offset type and signal type, and the one-based and zero-based pulse numbers mirror
 * each other. GetVerticalScaling is a stateless lookup of axis limits and formatting for each
 * result type.
 */
using System;
using System.Collections.Generic;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{

/// <summary>
/// The public cell fields hold nothing until CreateChildren runs, and the interface accessors below
/// return those same fields, so reading either before creation yields null. The m_restoreInProgress
/// flag is the only mutable state shared between the Restore and Touch overrides and the update
/// functions.
/// </summary>
public class PulseParameterCells : ParameterCellsBase, IPulseParameters, IDefaultable
{
    ///////////////////////////////////////
    // Scaling limits

    private static readonly decimal maxTimeScale = 5000000m;
    /// <summary>
    /// These bounds hold the same values as the literals in the time-based case of
    /// GetVerticalScaling: 1 ns minimum and 5,000,000 s maximum per scale step.
    /// </summary>
    private static readonly decimal minTimeScale = 0.000000001m;

    /// <summary>
    /// These bounds hold the same values as the frequency cases of GetVerticalScaling, where the
    /// bottom limit is plus or minus half of this maximum scale (±15 GHz against a 30 GHz maximum).
    /// </summary>
    private static readonly decimal maxFrequencyScale = 30000000000m;
    private static readonly decimal minFrequencyScale = 0.1m;

    /// <summary>
    /// This field is a mutable static, not readonly, and CreateChildren reads it as the upper limit
    /// of MaxNumberOfPulses. A change therefore affects only instances whose cells are created
    /// after the change.
    /// </summary>
    public static int MaxNumberPulses = 10000;

    ///////////////////////////////////////
    // Cells

    public NumericCell PowerThreshold;
    /// <summary>
    /// Each field below is assigned in CreateChildren and added as a child cell, except PowerUnits.
    /// PowerUnits is borrowed from the analysis parameters and is never added as a child here.
    /// </summary>
    public NumericCell TimeThreshold;
    public EnumCell<PulseMeasurementFilter> MeasurementFilter;
    public NumericCell MeasurementBW;
    public NumericCell MeasurementFilterBW;
    public BooleanCell EnableMaxNumberOfPulses;
    public NumericCell MaxNumberOfPulses;
    public EnumCell<PulseFrequencyOffsetType> FrequencyOffsetType;
    public BooleanCell FrequencyOffsetAuto;
    public NumericCell ManualFrequencyOffset;
    public NumericCell FrequencyError;
    public EnumCell<PulseSignalType> SignalType;
    public EnumCell<PulseFiftyPercentLevel> FiftyPercentLevel;
    public EnumCell<PulseRiseFall> RiseFall;
    public NumericCell PhaseMeasurementLocation;
    public NumericCell RipplePortionOfPulseTop;
    public EnumCell<PulsePointLocationMethod> PointLocationMethod;
    public EnumCell<PulseResultType> ResultType;
    public NumericCell PulseNumber;
    public NumericCell ZeroBasedPulseNumber;
    public BooleanCell AllPulses;
    public BooleanCell TrainResults;
    public IEnumParameter<AnalysisPowerUnits> PowerUnits;
    public NumericCell ChirpBandwidth;
    public BooleanCell AutoFreqPhaseMeasurementTime;
    public NumericCell FreqPhaseMeasurementTimeStart;
    public NumericCell FreqPhaseMeasurementTimeStop;

    /// <summary>
    /// Initializes a new instance of the <see cref="PulseParameterCells"/> class.
    /// </summary>
    /// <param name="ISDB">An <see cref="InstrumentStateDatabase"/></param>
    /// <param name="name">Name to be used as a prefix for the Cell's ISDB key and display name.</param>
    /// <param name="analysis">An <see cref="IAnalysis"/>. Must not be null.</param>
    public PulseParameterCells(InstrumentStateDatabase ISDB, string name, IAnalysis analysis) 
    : base(ISDB, name, analysis)
    {}

    ///////////////////////////////////////
    // Property accessors for IPulseParameters

    INumericParameter IPulseParameters.PowerThreshold { get { return this.PowerThreshold; } }

    /// <summary>
    /// Each explicit accessor returns the concrete cell typed as the narrower parameter interface.
    /// Consumers that hold only IPulseParameters see the same cell instances that the update
    /// functions modify.
    /// </summary>
    INumericParameter IPulseParameters.TimeThreshold { get { return this.TimeThreshold; } }

    IEnumParameter<PulseMeasurementFilter> IPulseParameters.MeasurementFilter { get { return this.MeasurementFilter; } }

    INumericParameter IPulseParameters.MeasurementBW { get { return this.MeasurementBW; } }

    INumericParameter IPulseParameters.MeasurementFilterBW { get { return this.MeasurementFilterBW; } }

    IBooleanParameter IPulseParameters.EnableMaxNumberOfPulses { get { return this.EnableMaxNumberOfPulses; } }

    INumericParameter IPulseParameters.MaxNumberOfPulses { get { return this.MaxNumberOfPulses; } }

    // Pulse frequency reference
    IEnumParameter<PulseFrequencyOffsetType> IPulseParameters.FrequencyOffsetType { get { return this.FrequencyOffsetType; } }
    /// <summary>
    /// FrequencyOffsetAuto is exposed only as a read-only setting because its value is computed by
    /// UpdateFrequencyOffsetAuto from offset type and signal type. Interface consumers observe it
    /// but do not set it.
    /// </summary>
    IReadOnlyBooleanSetting IPulseParameters.FrequencyOffsetAuto { get { return this.FrequencyOffsetAuto; } }
    INumericParameter IPulseParameters.ManualFrequencyOffset { get { return this.ManualFrequencyOffset; } }
    /// <summary>
    /// FrequencyError is non-savable and, while the reference is manual, is driven from
    /// ManualFrequencyOffset by UpdateFrequencyError.
    /// </summary>
    INumericParameter IPulseParameters.FrequencyError { get { return this.FrequencyError; } }

    IEnumParameter<PulseSignalType> IPulseParameters.SignalType { get { return this.SignalType; } }

    IEnumParameter<PulseFiftyPercentLevel> IPulseParameters.FiftyPercentLevel { get { return this.FiftyPercentLevel; } }
    IEnumParameter<PulseRiseFall> IPulseParameters.RiseFall { get { return this.RiseFall; } }

    INumericParameter IPulseParameters.PhaseMeasurementLocation { get { return this.PhaseMeasurementLocation; } }
    INumericParameter IPulseParameters.RipplePortionOfPulseTop { get { return this.RipplePortionOfPulseTop; } }

    IEnumParameter<PulsePointLocationMethod> IPulseParameters.PointLocationMethod { get { return this.PointLocationMethod; } }

    IEnumParameter<PulseResultType> IPulseParameters.ResultType { get { return this.ResultType; } }

    INumericParameter IPulseParameters.PulseNumber { get { return this.PulseNumber; } }
    /// <summary>
    /// ZeroBasedPulseNumber is the same selection as PulseNumber shifted to start at 0. The two
    /// update functions keep the pair consistent in both directions.
    /// </summary>
    INumericParameter IPulseParameters.ZeroBasedPulseNumber { get { return this.ZeroBasedPulseNumber; } }

    INumericParameter IPulseParameters.ChirpBandwidth { get { return this.ChirpBandwidth; } }

    IBooleanParameter IPulseParameters.AutoFreqPhaseMeasurementTime { get { return this.AutoFreqPhaseMeasurementTime; } }
    INumericParameter IPulseParameters.FreqPhaseMeasurementTimeStart { get { return this.FreqPhaseMeasurementTimeStart; } }
    INumericParameter IPulseParameters.FreqPhaseMeasurementTimeStop { get { return this.FreqPhaseMeasurementTimeStop; } }

    // Implements IPulseParameters
    public void GetVerticalScaling(PulseResultType resultType, out decimal minBottom, out decimal maxBottom, out decimal minScale, out decimal maxScale, out MetricPrefix prefix, out UnitsType units, out RoundMode rounding, out int numDigits, out OffsetMode offsetMode)
    {
        // initialize output parameters in case no match is found.
        minBottom = 0m;
        // Every out parameter gets a value here first, so the method can return normally for any
        // result type. The switch below overwrites only the values that differ for matched types.
        maxBottom = 0m;
        minScale = 0m;
        maxScale = 0m;
        prefix = MetricPrefix.None;
        units = UnitsType.None;
        rounding = RoundMode.Significant;
        numDigits = 0;
        offsetMode = OffsetMode.AlwaysDigitWide;

        // Result types without a case leave these zeroed defaults in place. That includes AvgON,
        // the default of ResultType, which comes back with a zero scale range, no units and no
        // prefix.
        switch (resultType)
        {
            // Droop allows a bottom from -100 % to +100 % and a scale up to 200 %, so a full span
            // from -100 % to +100 % fits in one scale step.
            case PulseResultType.Droop:
            {
                minBottom = -100m;
                maxBottom = 100m;
                minScale = 0.01m;
                maxScale = 200m;

                prefix = MetricPrefix.None;
                units = UnitsType.Percent;
                rounding = RoundMode.Significant;
                numDigits = 3;
                break;
            }

            // Duty cycle as a percentage can only lie between 0 and 100, so both the bottom range
            // and the maximum scale stop at 100.
            case PulseResultType.DutyPct:
            {
                minBottom = 0m;
                maxBottom = 100m;
                minScale = 0.01m;
                maxScale = 100m;

                prefix = MetricPrefix.None;
                units = UnitsType.Percent;
                rounding = RoundMode.Significant;
                numDigits = 3;
                break;
            }

            // The ratio form of duty cycle is the one case that uses Fixed rounding with a
            // negative digit count. The others use Significant rounding with 3 digits.
            case PulseResultType.DutyRatio:
            {
                minBottom = 0m;
                maxBottom = 1m;
                minScale = 0.0001m;
                maxScale = 1;

                prefix = MetricPrefix.None;
                units = UnitsType.None;
                rounding = RoundMode.Fixed;
                numDigits = -4;
                break;
            }
            // All five time results share one scaling. The bottom runs from 0 to 5,000,000 s, the
            // scale runs from 1 ns up to the same maximum, and the display defaults to the nano
            // prefix.
            case PulseResultType.Width:
            case PulseResultType.RepInt:
            case PulseResultType.Rise:
            case PulseResultType.Fall:
            case PulseResultType.Time:
            {
                minBottom = 0m;
                maxBottom = 5000000m;
                minScale = 0.000000001m;
                maxScale = 5000000m;

                prefix = MetricPrefix.n; // s
                units = UnitsType.s;
                rounding = RoundMode.Significant;
                numDigits = 3;
                break;
            }

            // Peak-to-peak and error frequency results allow a bottom anywhere in ±15 GHz and a
            // scale from 0.1 Hz to 30 GHz. They use the wider offset mode, which they share with
            // the phase, deviation and ripple cases.
            case PulseResultType.PpFreq:
            case PulseResultType.RMSFreqErr:
            case PulseResultType.PkFreqErr:
            {
                minBottom = -15000000000m;
                maxBottom = 15000000000m;
                minScale = 0.1m;
                maxScale = 30000000000m;

                prefix = MetricPrefix.G; // GHz
                units = UnitsType.Hz;
                rounding = RoundMode.Significant;
                numDigits = 3;
                offsetMode = OffsetMode.AlwaysDigitWidePlus;
                break;
            }

            // Phase results are limited to radians with a 0.01 minimum scale. Their bottom and
            // maximum-scale bounds are very large decimals, so those two bounds do not restrict
            // the value in practice.
            case PulseResultType.PpPhase:
            case PulseResultType.RMSPhaseErr:
            case PulseResultType.PkPhaseErr:
            case PulseResultType.PhaseDev:
            {
                minBottom = -7922816251426433759354395034m;
                maxBottom = 7922816251426433759354395034m;

                minScale = 0.01m;
                maxScale = 7922816251426433759354395034m;
                
                prefix = MetricPrefix.None;
                units = UnitsType.Radians;
                rounding = RoundMode.Significant;
                numDigits = 3;
                offsetMode = OffsetMode.AlwaysDigitWidePlus;
                break;
            }

            // Frequency deviation and repetition rate use the same limits and formatting as the
            // frequency error group above. They are listed separately, so a change to one group
            // does not carry over to the other.
            case PulseResultType.FreqDev:
            case PulseResultType.RepRate:
            {
                minBottom = -15000000000m;
                maxBottom = 15000000000m;
                minScale = 0.1m;
                maxScale = 30000000000m;
                prefix = MetricPrefix.G; // GHz
                units = UnitsType.Hz;
                rounding = RoundMode.Significant;
                numDigits = 3;
                offsetMode = OffsetMode.AlwaysDigitWidePlus;
                break;
            }
            // Ripple allows a bottom of ±180 and a scale of up to 360 in radian units, so one
            // scale step can span the full bottom range.
            case PulseResultType.Ripple:
            {
                minBottom = -180m;
                maxBottom = 180m;
                minScale = 0.01m;
                maxScale = 360m;

                prefix = MetricPrefix.None;
                units = UnitsType.Radians;
                rounding = RoundMode.Significant;
                numDigits = 3;
                offsetMode = OffsetMode.AlwaysDigitWidePlus;
                break;
            }
            // Unmatched result types return the defaults assigned before the switch.
            default:
            {
                break;
            }
        }
    }

    #region Cell creation/update

    /// <summary>
    /// Base children are created first. The cells below are then built in an order that matters for
    /// dependencies: a cell can be made dependent only on a cell object that already exists, which
    /// is why the PulseNumber-on-ZeroBasedPulseNumber link is made at the end.
    /// </summary>
    public override void CreateChildren()
    {
        base.CreateChildren();

        // MeasurementFilter is created before the two bandwidth cells because both call
        // MakeDependentOn with it. Gaussian is both the initial value and the default.
        MeasurementFilter = new EnumCell<PulseMeasurementFilter>(
            ISDB,
            "measurementFilter",
            PulseMeasurementFilter.Gaussian,
            PulseMeasurementFilter.Gaussian); // mimic test20
        MeasurementFilter.SetDisplayAttributes("Measurement Filter");
        MeasurementFilter.SaveSubsetMembership |= SaveSubset.Measurement;
        AddChild(MeasurementFilter);

        // MeasurementBW starts with auto on and a 20 MHz value. UpdateMeasurementBW later turns
        // auto off only when the filter changes to NoFilter.
        MeasurementBW = new NumericCell(ISDB, "measurementBW", 20000000, 20000000);
        MeasurementBW.InitializeAuto(true, true);
        MeasurementBW.SetDisplayAttributes(new DisplayAttributes("Measurement Bandwidth", UnitsType.Hz, MetricPrefix.G));
        // test20 limits
        MeasurementBW.InitRange(152m, 110000000);
        // Fixed steps use the default linear-or-log policy, and proportional steps move by 1 % of
        // the value, since the proportion is 0.01.
        MeasurementBW.InitIncrementPolicy(IncrementPolicySet.Fixed, IncrPolicy.DefaultLinearOrLogarithmic);
        MeasurementBW.InitIncrementProportion(IncrementPolicySet.Proportional, 0.01m);
        MeasurementBW.UpdateFunction = UpdateMeasurementBW;
        MeasurementBW.MakeDependentOn(MeasurementFilter);
        AddChild(MeasurementBW);

        // The filter bandwidth starts at 20 MHz within a 100 Hz to 55 MHz range.
        MeasurementFilterBW = new NumericCell(ISDB, "measurementFilterBW", 20000000, 20000000);
        // Auto starts off, which matches the Gaussian default filter, because
        // UpdateMeasurementFilterBW sets auto off exactly when the filter is Gaussian.
        MeasurementFilterBW.InitializeAuto(false, false);
        MeasurementFilterBW.SetDisplayAttributes(new DisplayAttributes("Filter Bandwidth", UnitsType.Hz, MetricPrefix.G));
        MeasurementFilterBW.SaveSubsetMembership |= SaveSubset.Measurement;
        // test20 limits
        MeasurementFilterBW.InitRange(100m, 55000000);
        MeasurementFilterBW.InitIncrementPolicy(IncrementPolicySet.Proportional, IncrPolicy.Logarithmic);
        MeasurementFilterBW.InitIncrementProportion(IncrementPolicySet.Proportional, 0.01m);
        MeasurementFilterBW.InitIncrementPolicy(IncrementPolicySet.Fixed, IncrPolicy.DefaultLinearOrLogarithmic);
        MeasurementFilterBW.UpdateFunction = UpdateMeasurementFilterBW;
        MeasurementFilterBW.MakeDependentOn(MeasurementFilter);
        AddChild(MeasurementFilterBW);

        // SignalType feeds UpdateFrequencyOffsetAuto. Choosing Other forces the frequency
        // reference to manual whatever the offset type.
        SignalType = new EnumCell<PulseSignalType>(
            ISDB,
            "signalType",
            PulseSignalType.CWConstantPhase,
            PulseSignalType.CWConstantPhase);
        SignalType.SetDisplayAttributes("Modulation Type");
        SignalType.SaveSubsetMembership |= SaveSubset.Measurement;
        AddChild(SignalType);
        
        // The threshold is in dB, defaults to -10, and is kept between -70 and -3. Proportional
        // steps are 1 dB and fixed steps are 10 dB.
        PowerThreshold = new NumericCell(ISDB, "powerThreshold", -10m, -10m);
        PowerThreshold.SetDisplayAttributes(new DisplayAttributes("Power Threshold", UnitsType.dB));
        PowerThreshold.SaveSubsetMembership |= SaveSubset.Measurement;
        // test20 limits
        PowerThreshold.InitRange(-70m, -3m);
        // Setting only increment sizes, with no policy call, leaves both step sets on whatever
        // policy the cell starts with.
        PowerThreshold.InitIncrementSize(IncrementPolicySet.Proportional, 1m);
        PowerThreshold.InitIncrementSize(IncrementPolicySet.Fixed, 10m);
        AddChild(PowerThreshold);

        // This flag defaults to off. It is kept separately from MaxNumberOfPulses, so the count
        // keeps its value while the limit is disabled.
        EnableMaxNumberOfPulses = new BooleanCell(ISDB, "enableMaxNumberOfPulses", false, false);
        EnableMaxNumberOfPulses.SetDisplayAttributes("Enable Max Pulses");
        EnableMaxNumberOfPulses.SaveSubsetMembership |= SaveSubset.Measurement;
        AddChild(EnableMaxNumberOfPulses);

        // Integer mode keeps the count whole. The default is 100, within the range 1 to
        // MaxNumberPulses, which is 10,000 unless the static was changed before creation.
        MaxNumberOfPulses = new NumericCell(ISDB, "maxNumberOfPulses", 100, 100);
        MaxNumberOfPulses.IntegerMode = true;
        MaxNumberOfPulses.SetDisplayAttributes(new DisplayAttributes("Max Pulses"));
        MaxNumberOfPulses.SaveSubsetMembership |= SaveSubset.Measurement;
        // test20 limits
        MaxNumberOfPulses.InitRange(1, MaxNumberPulses);
        // Steps are 1 pulse for the proportional set and 10 pulses for the fixed set.
        MaxNumberOfPulses.InitIncrementSize(IncrementPolicySet.Proportional, 1);
        MaxNumberOfPulses.InitIncrementSize(IncrementPolicySet.Fixed, 10);
        AddChild(MaxNumberOfPulses);

        // The default sits at the bottom of the 1 ns to 100 ms range. Both step sets are
        // logarithmic, moving by 5 % for proportional steps and 50 % for fixed steps.
        TimeThreshold = new NumericCell(ISDB, "timeThreshold",  0.000000001m, 0.000000001m);
        TimeThreshold.SetDisplayAttributes(new DisplayAttributes("Mimimum OFF time", UnitsType.s, MetricPrefix.n, RoundMode.Decimal, 3));
        TimeThreshold.SaveSubsetMembership |= SaveSubset.Measurement;
        // test20 limits
        TimeThreshold.InitRange(0.000000001m, 0.1m);
        TimeThreshold.InitIncrementPolicy(IncrementPolicySet.Proportional, IncrPolicy.Logarithmic);
        TimeThreshold.InitIncrementProportion(IncrementPolicySet.Proportional, 0.05m);
        TimeThreshold.InitIncrementPolicy(IncrementPolicySet.Fixed, IncrPolicy.Logarithmic);
        TimeThreshold.InitIncrementProportion(IncrementPolicySet.Fixed, 0.5m);
        AddChild(TimeThreshold);

        // The offset type defaults to Auto. It is one of the two inputs to
        // UpdateFrequencyOffsetAuto and is saved with the measurement.
        FrequencyOffsetType = new EnumCell<PulseFrequencyOffsetType>(
            ISDB,
            "frequencyOffsetType",
            PulseFrequencyOffsetType.Auto,
            PulseFrequencyOffsetType.Auto);
        FrequencyOffsetType.SetDisplayAttributes("Pulse Frequency Reference");
        FrequencyOffsetType.SaveSubsetMembership |= SaveSubset.Measurement;
        AddChild(FrequencyOffsetType);

        // This flag is derived, not user state. It is neither saved nor defaulted, and
        // UpdateFrequencyOffsetAuto recomputes it whenever offset type or signal type change
        // value.
        FrequencyOffsetAuto = new BooleanCell(ISDB, "frequencyOffsetAuto", true, true);
        // Not saving the flag means a restore reproduces it from the restored offset type and
        // signal type rather than from a stored copy.
        FrequencyOffsetAuto.Savable = false;
        FrequencyOffsetAuto.Defaultable = false; 
        FrequencyOffsetAuto.UpdateFunction = UpdateFrequencyOffsetAuto;
        AddChild(FrequencyOffsetAuto);

        // This cell simply holds the setting of the frequency offset when it Not Auto
        ManualFrequencyOffset = new NumericCell(ISDB, "manualFrequencyOffset", 0m, 0m, 6);
        // The manual offset starts in auto mode, matching FrequencyOffsetAuto's initial true.
        // UpdateManualFrequencyOffset switches its auto state whenever that flag changes.
        ManualFrequencyOffset.InitializeAuto(true, true); // only displayable regardless of auto setting.
        ManualFrequencyOffset.SetDisplayAttributes(new DisplayAttributes("Pulse Frequency Ref Offset", UnitsType.Hz, MetricPrefix.G, RoundMode.Significant, 4));
        ManualFrequencyOffset.SaveSubsetMembership |= SaveSubset.Measurement;
        ManualFrequencyOffset.InitRange(-50000m, 50000m);
        ManualFrequencyOffset.InitIncrementPolicy(IncrementPolicySet.Proportional, IncrPolicy.Logarithmic);
        ManualFrequencyOffset.InitIncrementProportion(IncrementPolicySet.Proportional, 0.05m);
        ManualFrequencyOffset.InitIncrementPolicy(IncrementPolicySet.Fixed, IncrPolicy.Logarithmic);
        ManualFrequencyOffset.InitIncrementProportion(IncrementPolicySet.Fixed, 0.5m);
        ManualFrequencyOffset.MinimumValueForProportionalIncrement = 20;
        ManualFrequencyOffset.UpdateFunction = UpdateManualFrequencyOffset;
        AddChild(ManualFrequencyOffset);

        // FrequencyError is not saved, so a restore does not bring back a stale error. Its value
        // comes from the manual offset when the reference is manual.
        FrequencyError = new NumericCell(ISDB, "frequencyError", 0m, 0m, 6);
        FrequencyError.Savable = false;
        FrequencyError.SetDisplayAttributes(new DisplayAttributes("Frequency Error", UnitsType.Hz, MetricPrefix.G, RoundMode.Significant, 4));
        FrequencyError.UpdateFunction = UpdateFrequencyError;
        AddChild(FrequencyError);
        
        // The 50 % level defaults to the voltage choice and is saved with the measurement.
        FiftyPercentLevel = new EnumCell<PulseFiftyPercentLevel>(
            ISDB,
            "fiftyPercentLevel",
            PulseFiftyPercentLevel.Voltage,
            PulseFiftyPercentLevel.Voltage);
        FiftyPercentLevel.SetDisplayAttributes("50% Level");
        FiftyPercentLevel.SaveSubsetMembership |= SaveSubset.Measurement;
        AddChild(FiftyPercentLevel);

        // Rise and fall default to the 10 %–90 % choice.
        RiseFall = new EnumCell<PulseRiseFall>(
            ISDB,
            "riseFall",
            PulseRiseFall.TenNinety,
            PulseRiseFall.TenNinety);
        RiseFall.SetDisplayAttributes("Rise/Fall");
        RiseFall.SaveSubsetMembership |= SaveSubset.Measurement;
        AddChild(RiseFall);

        // The portion of the pulse top used for ripple defaults to 50 % and is limited to 10 %–100
        // %, in steps of 1 % or 10 %.
        RipplePortionOfPulseTop = new NumericCell(ISDB, "ripplePortionOfPulseTop", 50m, 50m);
        RipplePortionOfPulseTop.SetDisplayAttributes(new DisplayAttributes("Ripple Portion of Pulse Top", UnitsType.Percent));
        RipplePortionOfPulseTop.SaveSubsetMembership |= SaveSubset.Measurement;
        // test20 limits
        RipplePortionOfPulseTop.InitRange(10m, 100m);
        RipplePortionOfPulseTop.InitIncrementSize(IncrementPolicySet.Proportional, 1m);
        RipplePortionOfPulseTop.InitIncrementSize(IncrementPolicySet.Fixed, 10m);
        AddChild(RipplePortionOfPulseTop);

        // The default of 500 ns lies inside the 5 ns to 100 ms range. It uses the same logarithmic
        // stepping as TimeThreshold.
        PhaseMeasurementLocation = new NumericCell(ISDB, "phaseMeasurementLocation", 0.0000005m, 0.0000005m);
        PhaseMeasurementLocation.SetDisplayAttributes(new DisplayAttributes("Phase Measurement Location", UnitsType.s, MetricPrefix.n, RoundMode.Decimal, 3));
        PhaseMeasurementLocation.SaveSubsetMembership |= SaveSubset.Measurement;
        // test20 limits
        PhaseMeasurementLocation.InitRange(0.000000005m, 0.1m);
        PhaseMeasurementLocation.InitIncrementPolicy(IncrementPolicySet.Proportional, IncrPolicy.Logarithmic);
        PhaseMeasurementLocation.InitIncrementProportion(IncrementPolicySet.Proportional, 0.05m);
        PhaseMeasurementLocation.InitIncrementPolicy(IncrementPolicySet.Fixed, IncrPolicy.Logarithmic);
        PhaseMeasurementLocation.InitIncrementProportion(IncrementPolicySet.Fixed, 0.5m);
        AddChild(PhaseMeasurementLocation);

        // The enum defaults to pulse average amplitude, and the display label calls it the 100 %
        // level.
        PointLocationMethod = new EnumCell<PulsePointLocationMethod>(
            ISDB,
            "pointLocationMethod",
            PulsePointLocationMethod.PulseAverageAmplitude,
            PulsePointLocationMethod.PulseAverageAmplitude);
        PointLocationMethod.SetDisplayAttributes("100% Level");
        PointLocationMethod.SaveSubsetMembership |= SaveSubset.Measurement;
        AddChild(PointLocationMethod);

        // ResultType defaults to AvgON and is excluded from Touch. The lines below assign a fresh
        // array holding the current range members in their existing order.
        ResultType = new EnumCell<PulseResultType>(
            ISDB,
            "resultType",
            PulseResultType.AvgON,
            PulseResultType.AvgON);
            ResultType.SetDisplayAttributes("Selected Result");
            ResultType.SaveSubsetMembership |= SaveSubset.Measurement;
            ResultType.Touchable = false;
            // Copies whichever range has previously been set (i.e., Range or DefaultRange).
            PulseResultType[] defaultRange = ResultType.Range;
            // Each member is copied in turn, so the new range has the same count and order as the
            // range read above.
            List<PulseResultType> theList = new List<PulseResultType>();
            foreach (PulseResultType rt in defaultRange)
            {
                    theList.Add(rt);
            }
            ResultType.Range = theList.ToArray();
            AddChild(ResultType);
        
        // Integer mode with an initial range of 1 to 1 means only pulse 1 is selectable until the
        // cell's limits change. UpdateZeroBasedPulseNumber reacts to that range change.
        PulseNumber = new NumericCell(ISDB, "pulseNumber", 0, 0);
        PulseNumber.IntegerMode = true;
        PulseNumber.SetDisplayAttributes("Pulse Number");
        PulseNumber.SaveSubsetMembership |= SaveSubset.Measurement;
        PulseNumber.InitRange(1, 1);
        PulseNumber.InitIncrementSize(IncrementPolicySet.Proportional, 1);
        PulseNumber.InitIncrementSize(IncrementPolicySet.Fixed, 10);
        // UpdatePulseNumber sets this cell from ZeroBasedPulseNumber. The matching dependency is
        // added at the end of this method, after ZeroBasedPulseNumber exists.
        PulseNumber.UpdateFunction = UpdatePulseNumber;
        AddChild(PulseNumber);

        // This is an index into the pulse results and starts at 0. It is neither saved nor
        // defaulted, because it is always rebuilt from PulseNumber.
        ZeroBasedPulseNumber = new NumericCell(ISDB, "zeroBasedPulseNumber", 0, 0);
        ZeroBasedPulseNumber.IntegerMode = true;
        ZeroBasedPulseNumber.Savable = false;
        ZeroBasedPulseNumber.Defaultable = false;
        // This cell does not display units; it's a counter into an array.
        ZeroBasedPulseNumber.SetDisplayAttributes(new DisplayAttributes("Zero Based Pulse Number"));
        // The initial range of 0 to 0 overlays PulseNumber's initial 1 to 1.
        // UpdateZeroBasedPulseNumber widens it whenever PulseNumber's range changes.
        ZeroBasedPulseNumber.InitRange(0, 0);
        ZeroBasedPulseNumber.InitIncrementSize(IncrementPolicySet.Proportional, 1);
        ZeroBasedPulseNumber.InitIncrementSize(IncrementPolicySet.Fixed, 10);
        ZeroBasedPulseNumber.UpdateFunction = UpdateZeroBasedPulseNumber;
        ZeroBasedPulseNumber.MakeDependentOn(PulseNumber);
        AddChild(ZeroBasedPulseNumber);

        // These two flags are not saved, not defaulted and not touched, so Touch and default
        // restores leave them as they are.
        AllPulses = new BooleanCell(ISDB, "allPls", false, false);
        AllPulses.Savable = false;
        AllPulses.Defaultable = false;
        AllPulses.Touchable = false;
        AddChild(AllPulses);
        
        TrainResults = new BooleanCell(ISDB, "train", false, false);
        TrainResults.Savable = false;
        TrainResults.Defaultable = false;
        TrainResults.Touchable = false;
        AddChild(TrainResults);

        // This needs to be in somewhere since the demodulation params don't have a PulseParameters class.
        PowerUnits = AnalysisParameters.PowerUnits;
        
        // The chirp width defaults to 1 MHz. It gets no range here; CreateDependencies and
        // UpdateChirpBandwidth set the range from the measurement bandwidth.
        ChirpBandwidth = new NumericCell(ISDB, "chirpBW", 1000000m, 1000000m);
        ChirpBandwidth.SetDisplayAttributes("Chirp Width");
        ChirpBandwidth.SaveSubsetMembership |= SaveSubset.Measurement;
        ChirpBandwidth.SetNumericDisplayAttributes(UnitsType.Hz, MetricPrefix.G, RoundMode.Decimal, 3);
        ChirpBandwidth.InitIncrementPolicy(IncrementPolicySet.Proportional, IncrPolicy.Linear);
        // Proportional steps are a linear 1 kHz, and fixed steps follow a 1-2-5 sequence with a
        // floor of 1 Hz.
        ChirpBandwidth.InitIncrementSize(IncrementPolicySet.Proportional, 1000m);
        ChirpBandwidth.InitIncrementPolicy(IncrementPolicySet.Fixed, IncrPolicy.Log125);
        ChirpBandwidth.MinimumLogarithmicIncrementValue = 1m;
        ChirpBandwidth.UpdateFunction = UpdateChirpBandwidth;
        AddChild(ChirpBandwidth);

        // This flag defaults to true and is saved with the measurement. It is listed as a settings
        // change alongside the start and stop times.
        AutoFreqPhaseMeasurementTime = new BooleanCell(ISDB, "autoMeasTime", true, true);
        AutoFreqPhaseMeasurementTime.SetDisplayAttributes("Meas Time Auto");
        AutoFreqPhaseMeasurementTime.SaveSubsetMembership |= SaveSubset.Measurement;
        AddChild(AutoFreqPhaseMeasurementTime);

        // Start and stop times both default to 0 within ±100 ms. Neither has an update function,
        // so nothing in this class changes them.
        FreqPhaseMeasurementTimeStart = new NumericCell(ISDB, "measTimeStart", 0m, 0m);
        // test20 limits
        FreqPhaseMeasurementTimeStart.InitRange(-0.1m, 0.1m);
        FreqPhaseMeasurementTimeStart.SetDisplayAttributes("Meas Time Start");
        FreqPhaseMeasurementTimeStart.SaveSubsetMembership |= SaveSubset.Measurement;
        FreqPhaseMeasurementTimeStart.SetNumericDisplayAttributes(UnitsType.s, MetricPrefix.n, RoundMode.Decimal, 3);
        FreqPhaseMeasurementTimeStart.InitIncrementPolicy(IncrementPolicySet.Proportional, IncrPolicy.Linear);
        FreqPhaseMeasurementTimeStart.InitIncrementSize(IncrementPolicySet.Proportional, 0.000000001m);
        FreqPhaseMeasurementTimeStart.InitIncrementPolicy(IncrementPolicySet.Fixed, IncrPolicy.Log125);
        FreqPhaseMeasurementTimeStart.MinimumLogarithmicIncrementValue = 0.000000001m;
        // no update function; value is received from fake
        AddChild(FreqPhaseMeasurementTimeStart);

        // Stop mirrors the start cell's setup, except that it sets no minimum logarithmic
        // increment.
        FreqPhaseMeasurementTimeStop = new NumericCell(ISDB, "measTimeStop", 0m, 0m);
        // test20 limits
        FreqPhaseMeasurementTimeStop.InitRange(-0.1m, 0.1m);
        FreqPhaseMeasurementTimeStop.SetDisplayAttributes("Meas Time Stop");
        FreqPhaseMeasurementTimeStop.SaveSubsetMembership |= SaveSubset.Measurement;
        FreqPhaseMeasurementTimeStop.SetNumericDisplayAttributes(UnitsType.s, MetricPrefix.n, RoundMode.Decimal, 3);
        FreqPhaseMeasurementTimeStop.InitIncrementPolicy(IncrementPolicySet.Proportional, IncrPolicy.Linear);
        FreqPhaseMeasurementTimeStop.InitIncrementSize(IncrementPolicySet.Proportional, 0.000000001m);
        FreqPhaseMeasurementTimeStop.InitIncrementPolicy(IncrementPolicySet.Fixed, IncrPolicy.Log125);
        // no update function; value is received from fake
        AddChild(FreqPhaseMeasurementTimeStop);

        // This link closes the two-way relationship between the pulse numbers. It is made only
        // here because ZeroBasedPulseNumber was still null when PulseNumber was configured.
        PulseNumber.MakeDependentOn(ZeroBasedPulseNumber);
    }
    
    /// <summary>
    /// Tell the Creator about our cells.
    /// </summary>
    public override void CreateDependencies()
    {
        // Base dependencies are created first, then the frequency reference chain is wired from
        // its inputs to its outputs.
        base.CreateDependencies();

        // The manual offset and the error both depend on the auto flag, and the error also depends
        // on the manual offset. A change of offset type therefore flows through the flag, then the
        // offset, then the error.
        ManualFrequencyOffset.MakeDependentOn(FrequencyOffsetAuto);
        FrequencyError.MakeDependentOn(FrequencyOffsetAuto);
        FrequencyError.MakeDependentOn(ManualFrequencyOffset);
        // The auto flag depends on both inputs that UpdateFrequencyOffsetAuto reads.
        FrequencyOffsetAuto.MakeDependentOn(FrequencyOffsetType);
        // Signal type "Other" needs to allow the reference parameter to stick.
        FrequencyOffsetAuto.MakeDependentOn(SignalType);

        // Since these parameters (in the Lancer implementation), and this package are
        // both in SystemWide, this dependency would be OK and would still work for new
        // measurements. However, there is no guarantee that will always be the case.
        ILancerAnalysisParameters sysParms =
            Analysis.SystemParameters as ILancerAnalysisParameters;
        // When the system parameters do not implement ILancerAnalysisParameters, m_measBw stays
        // null. The chirp range is then never set, and UpdateChirpBandwidth returns without
        // acting.
        if (sysParms != null)
        {
            // The measurement bandwidth is kept in a field so UpdateChirpBandwidth can check its
            // limit changes later.
            m_measBw = sysParms.MeasurementBandwidth;
            // Depending on the measurement bandwidth makes UpdateChirpBandwidth run when that
            // parameter changes. The range set on the next line gives a symmetric span: a 40 MHz
            // maximum yields -40 MHz to +40 MHz.
            ChirpBandwidth.MakeDependentOn(m_measBw);
            // The range is set once directly so the chirp range matches the measurement bandwidth.
            // Otherwise the range would only be set on the next limit change.
            ChirpBandwidth.SetRangeDecimal(-m_measBw.MaximumDecimal, m_measBw.MaximumDecimal);
        }

        // Add parameters whose changes should trigger a spectrum trace update.
        AddParameterForSettingsChange(MeasurementFilter);
        // Derived cells such as FrequencyOffsetAuto, FrequencyError and the pulse number pair are
        // not registered here, so changes to them do not count as settings changes.
        AddParameterForSettingsChange(MeasurementBW);
        AddParameterForSettingsChange(MeasurementFilterBW);
        
        AddParameterForSettingsChange(PowerThreshold);
        AddParameterForSettingsChange(TimeThreshold);
        AddParameterForSettingsChange(EnableMaxNumberOfPulses);
        AddParameterForSettingsChange(MaxNumberOfPulses);

        AddParameterForSettingsChange(FrequencyOffsetType);
        AddParameterForSettingsChange(ManualFrequencyOffset);
        AddParameterForSettingsChange(SignalType);
        
        AddParameterForSettingsChange(FiftyPercentLevel);
        AddParameterForSettingsChange(RiseFall);
        AddParameterForSettingsChange(PhaseMeasurementLocation);
        AddParameterForSettingsChange(RipplePortionOfPulseTop);
        AddParameterForSettingsChange(PointLocationMethod);

        AddParameterForSettingsChange(ChirpBandwidth);
        
        AddParameterForSettingsChange(AutoFreqPhaseMeasurementTime);
        AddParameterForSettingsChange(FreqPhaseMeasurementTimeStart);
        AddParameterForSettingsChange(FreqPhaseMeasurementTimeStop);
    }

    /// <summary>
    /// Copies pending values to the current values in preparation for user interaction, regardless
    /// of restore state.
    /// </summary>
    public override void MakeDefaultCurrent()
    {
        // MeasFilterBW/MeasBW "Defaultables" are defined by the measurement filter; each defined as a
        // function of modulation type and symbol rate. AMPulse Default cells are equal to those.
        // While the measurement is inactive, there is no filter to measure those bandwidths, so apply
        // the defaults. Otherwise, the cell's value could be stuck at its last measured value.
        if (Defaultable)
        {
            // InternalSetValue pushes each cell back to its default, and this happens before
            // base.MakeDefaultCurrent runs. MaxNumberOfPulses is reset along with the two
            // bandwidths.
            MeasurementBW.InternalSetValue(MeasurementBW.DefaultValueDecimal);
            MeasurementFilterBW.InternalSetValue(MeasurementFilterBW.DefaultValueDecimal);
            MaxNumberOfPulses.InternalSetValue(MaxNumberOfPulses.DefaultValueDecimal);
        }
        // Base handling runs last, after the three cells above already hold their defaults.
        base.MakeDefaultCurrent();
    }

    // Allow update functions to behave specially during a restore from an archive.
    private bool m_restoreInProgress = false;

    /// <summary>
    /// This field is set only in CreateDependencies, and only when the system parameters implement
    /// ILancerAnalysisParameters. A null value disables chirp range tracking.
    /// </summary>
    private INumericParameter m_measBw;

    /// <summary>
    /// Restore all cells.  Includes master cells.
    /// </summary>
    /// <param name="archive">CellArchive to use for restore </param>
    /// <param name="restoreWhat">Restore only cells which are member of this subset.</param>
    public override void Restore(CellArchive archive, SaveSubset restoreWhat)
    {
        // When the auto-measurement filter is on, the Bandwidth should be slaved to the filter's
        // default measurement BW. However, if restoring a trace file, the saved measurement
        // BW should be preserved. This is controlled by the auto parameter in the archive.

        // Too many switches - there needs to be a new way to ignore a dependency without changing the
        // parameters.
        m_restoreInProgress = true; // for use by UpdateMeasurementBW
        // The flag is true only for the duration of the base restore. During that time
        // UpdateManualFrequencyOffset keeps the restored manual offset instead of copying in
        // FrequencyError.
        base.Restore(archive, restoreWhat);
        m_restoreInProgress = false;
    }

    /// <summary>
    /// Touch 'em all
    /// </summary>
    public override void Touch()
    {
        // We're not changing anything, but for the purpose of updating UpdateFunctions:
        m_restoreInProgress = true; // for use by UpdateMeasurementBW
        // Touch reruns the update functions with the same flag raised, so a touch also leaves the
        // manual offset's value unchanged.
        base.Touch();
        m_restoreInProgress = false; // for use by UpdateMeasurementBW
    }

    /// <summary>
    /// When no filter is used, turn automatic BW measurement off.
    /// </summary>
    /// <param name="_cell"><see cref="Cell"/></param>
    private void UpdateMeasurementBW(Cell _cell)
    {
        // Auto is recomputed only when the filter's value changed. Other change reasons, and
        // direct edits of the bandwidth, leave the user's auto choice alone.
        if (ISDB.CellChangeReasonIncludes(MeasurementFilter, ChangeReason.Value))
        {
            if (MeasurementFilter.Value == PulseMeasurementFilter.NoFilter)
            {
                MeasurementBW.Auto = false;
            }
            else
            {
                MeasurementBW.Auto = true;
            }
        }

    }

    /// <summary>
    /// This mirrors UpdateMeasurementBW with the opposite rule: a Gaussian filter turns
    /// filter-bandwidth auto off, and any other filter turns it on.
    /// </summary>
    private void UpdateMeasurementFilterBW(Cell _cell)
    {
        if (ISDB.CellChangeReasonIncludes(MeasurementFilter, ChangeReason.Value))
        {
            if (MeasurementFilter.Value == PulseMeasurementFilter.Gaussian)
            {
                MeasurementFilterBW.Auto = false;
            }
            else
            {
                MeasurementFilterBW.Auto = true;
            }
        }
    }

    /// <summary>
    /// This runs only when the auto flag's value changed. Going to manual turns the offset's auto
    /// off and, outside restore or touch, seeds it with the current measured error.
    /// </summary>
    private void UpdateManualFrequencyOffset(Cell _cell)
    {
        if (ISDB.CellChangeReasonIncludes(FrequencyOffsetAuto, ChangeReason.Value))
        {
            if (!FrequencyOffsetAuto.Value)
            {
                // Because of this seeding, switching to a manual reference starts from the last
                // measured error rather than the previous manual value. During a restore the
                // archived manual offset wins.
                if (!m_restoreInProgress)
                    ManualFrequencyOffset.ValueDecimal = FrequencyError.ValueDecimal;
                ManualFrequencyOffset.Auto = false;
            }
            else
            {
                ManualFrequencyOffset.Auto = true;
            }
        }
    }

    /// <summary>
    /// The error copies the manual offset only when that offset's value changed while the reference
    /// is manual. In auto mode the error is left to whatever else sets it.
    /// </summary>
    private void UpdateFrequencyError(Cell _cell)
    {
        if (ISDB.CellChangeReasonIncludes(ManualFrequencyOffset, ChangeReason.Value) && !FrequencyOffsetAuto.Value)
        {
            FrequencyError.ValueDecimal = ManualFrequencyOffset.ValueDecimal;
        }
    }
    
    /// <summary>
    /// Update function for Pulse Number to update Zero Based Pulse Number.
    /// </summary>
    /// <param name="_cell"><see cref="Cell"/>.</param>
    private void UpdatePulseNumber(Cell _cell)
    {
        // This converts the zero-based index back to one-based by adding PulseNumber's minimum.
        // With minimum 1 and zero-based 4, PulseNumber becomes 5.
        if (ISDB.CellChangeReasonIncludes(ZeroBasedPulseNumber, ChangeReason.Value))
        {
            PulseNumber.ValueDecimal = ZeroBasedPulseNumber.ValueDecimal + PulseNumber.MinimumDecimal;
        }
    }

     
    /// <summary>
    /// Update function for Zero Based Pulse Number to update Pulse Number 
    /// </summary>
    /// <param name="_cell"><see cref="Cell"/>.</param>
    private void UpdateZeroBasedPulseNumber(Cell _cell)
    {
        // When PulseNumber's range changes, the zero-based range is resized to span the same
        // count. For example, a range of 1 to 20 gives 0 to 19, and the index is recomputed from
        // the current pulse number.
        if (ISDB.CellChangeReasonIncludes(PulseNumber, ChangeReason.Range))
        {
            // make range of ZeroBasedPulseNumber overlay the PulseNumber
            ZeroBasedPulseNumber.SetRangeDecimal(0, PulseNumber.MaximumDecimal - PulseNumber.MinimumDecimal);
            // set value of ZeroBasedPulseNumber so that PulseNumber moves to remain in the same relative position
            ZeroBasedPulseNumber.ValueDecimal = PulseNumber.ValueDecimal - PulseNumber.MinimumDecimal;
        }
        // A value change of PulseNumber is mapped down by subtracting its minimum. Pulse 5 with
        // minimum 1 gives index 4, the inverse of UpdatePulseNumber.
        if (ISDB.CellChangeReasonIncludes(PulseNumber, ChangeReason.Value))
        {
            ZeroBasedPulseNumber.ValueDecimal = PulseNumber.ValueDecimal - PulseNumber.MinimumDecimal;
        }
    }

    /// <summary>
    /// When freq offset type is Auto and not Other, turn Auto.
    /// </summary>
    /// <param name="_cell"><see cref="Cell"/>.</param>
    private void UpdateFrequencyOffsetAuto(Cell _cell)
    {
        // Either input changing value triggers a recompute. A change to any other cell leaves the
        // flag as it is.
        if (ISDB.CellChangeReasonIncludes(FrequencyOffsetType, ChangeReason.Value) ||
            ISDB.CellChangeReasonIncludes(SignalType, ChangeReason.Value))
        {
            // The flag is true only for offset type Auto combined with a signal type other than
            // Other. Auto with Other yields false, so the manual reference sticks.
            FrequencyOffsetAuto.Value = (FrequencyOffsetType.Value == PulseFrequencyOffsetType.Auto)
                && (!(SignalType.Value == PulseSignalType.Other));
        }
    }

    /// <summary>
    /// Update function to update the chirp bandwidth range.
    /// </summary>
    /// <param name="_cell"><see cref="Cell"/>.</param>
    private void UpdateChirpBandwidth(Cell _cell)
    {
        // This acts only on a limits change of the measurement bandwidth, so value changes of that
        // cell leave the chirp range untouched.
        if (m_measBw != null && ISDB.ParameterChangeReasonIncludes(m_measBw, ChangeReason.Limits))
        {
            // Keep the chirp bandwidth range in step with the maximum of the measurement bandwidth.
            decimal bw = m_measBw.MaximumDecimal;
            // The range is symmetric about zero at plus or minus the current maximum. It repeats
            // the initial setting made in CreateDependencies, so later limit changes keep the two
            // in step.
            ChirpBandwidth.SetRangeDecimal(-bw, bw);
        }
    }

    #endregion
}

}
