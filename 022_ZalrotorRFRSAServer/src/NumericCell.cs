using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A cell of the Instrument State Database that holds a numeric parameter or setting.
    /// </summary>
    public class NumericCell : Cell, INumericParameterEx
    {
        // [Description]
        //
        // This is the Instrument State Database instrumentation.  Each NumericCell
        //  corresponds to a single State Database cell.
        //
        //
        // The NumericCell represents numeric parameters or settings.  As such, it has a value.
        //  The value must be within minimum and maximum bounds (inclusive).  When a setting
        //  is changed, the NumericCell data item value is changed and an indication that the
        //  item has changed is set to indicate to the Instrument State Database cells that
        //  other Instrument State Database cells should be updated.
        // 
        //  A NumericCell also may contain an increment size.  If an increment size is supplied, 
        //  they have to be increments of that size.  For example, if you have a NumericCell
        //  that begins with a value of 0.0 and has an increment size of 10.0, then if the
        //  value is incremented, it will go to 10.0, 20.0, 30.0 and so on.  Decrementing it
        //  would cause it to go to -10.0, -20.0 and so on.
        // 
        //  A NumericCell value item may also have a default set.  Default values may not be
        //  within the bounds defined for the item.  If an attribute outside its minumim or
        //  maximum range or increment boundary is specified as a default value, the bounds
        //  checking applies when the item is assigned to its default value.
        //  

        #region --- Private (non-reentrant) elements ---
        private const string s_autoElementName = "Auto";

        /// <summary>
        /// Signature of ProposedNewValue handlers. Each receives the cell and the value Quantize is
        /// about to accept, and returns the value to use instead. Quantize passes the returned
        /// number through RoundInDecimal but does not clamp it to the minimum and maximum again, so
        /// a handler can place the value outside the range.
        /// </summary>
        public delegate decimal ValidateNewValue(NumericCell cell, decimal newValue);

        /// <summary>
        /// Backing multicast delegate for the ProposedNewValue event. When several handlers are
        /// attached, invoking it runs them all with the same proposed value, and only the last
        /// handler's return value is used.
        /// </summary>
        private ValidateNewValue m_proposedNewValue;
        /// <summary>
        /// Explicit accessors store handlers in m_proposedNewValue, which Quantize invokes.
        /// Handlers are consulted only when the proposed value lies strictly between the minimum
        /// and maximum; a value at or beyond a bound returns the bound without calling them.
        /// </summary>
        public event ValidateNewValue ProposedNewValue
        {
            add
            {
                m_proposedNewValue += value; 
            }
            remove
            {
                m_proposedNewValue -= value;
            }
        }


        /// <summary>
        /// Units that getters and setters without an explicit unit argument use. Numbers are
        /// converted between these and m_internalUnits only when m_unitsConverter is set and the
        /// two differ, so with no converter every unit argument is ignored.
        /// </summary>
        private UnitsType m_baseUnits;

        // data
        private decimal m_value;
        /// <summary>
        /// The stored value (m_value above), the default, the minimum and the maximum are all held
        /// in internal units after round-in. The default is not clamped when stored; clamping
        /// happens only when MakeDefaultCurrent passes it through setValue.
        /// </summary>
        private decimal m_defaultValue;
        /// <summary>
        /// Inclusive bounds. Quantize returns exactly m_minimum for any value at or below it and
        /// m_maximum for any value at or above it. ValidateRange accepts min equal to max, which
        /// pins the value to that single number.
        /// </summary>
        private decimal m_minimum;
        private decimal m_maximum;
        /// <summary>
        /// Per-slot arrays each hold two entries, indexed through GetIndex: 0 for
        /// CurrentIncrementPolicy (and any set GetIndex does not list) and 1 for
        /// MouseIncrementPolicy. Initialize sets both fixed sizes to 1.
        /// </summary>
        private decimal[] m_fixedIncrementSize; // contains subrange fixed incr size
        /// <summary>
        /// Proportion per slot: a fraction that getProportionIncrementAmount multiplies by the
        /// value's power of ten and a 1, 2 or 5 factor. Initialize sets 0.1 for slot 0 and 0.01 for
        /// slot 1.
        /// </summary>
        private decimal[] m_proportionIncrement; // contains subrange increment proportion
        /// <summary>
        /// Derived proportional step per slot, recomputed by getProportionIncrementAmount. It
        /// starts at zero, so it must be computed before QuantizeIncrement runs on a Proportional
        /// slot, because decimal % 0 throws DivideByZeroException.
        /// </summary>
        private decimal[] m_proportionIncrementCurrent; // contains subrange current proportional incr size
        private IncrPolicy[] m_incrementPolicy; // contains subrange incr policy
        /// <summary>
        /// Default Never means Quantize only clamps to the range and never snaps values to an
        /// increment step until this property is changed.
        /// </summary>
        private QuantizeIncrementType m_quantizeIncrement = QuantizeIncrementType.Never;
        /// <summary>
        /// When set, getProportionIncrementAmount sizes the proportional step from this other
        /// cell's value, expressed in this cell's base units, instead of from this cell's own
        /// value.
        /// </summary>
        private NumericCell m_proportionIncrementCell;
        /// <summary>
        /// Floor on the magnitude used to choose the proportional step. A value closer to zero than
        /// this still gets the step that this magnitude would give, so the step does not shrink
        /// toward zero.
        /// </summary>
        private decimal m_minProportionalIncrementValue;
        /// <summary>
        /// When true, RoundInDouble and RoundInDecimal round every incoming number to a whole
        /// number with decimal.Round and skip the digit-based round-in formatters.
        /// </summary>
        private System.Boolean m_integerMode;
        /// <summary>
        /// Nonzero magnitude that HandleNearZero uses for sequence policies: stepping up from zero
        /// jumps to it, and stepping down from at or below it drops to zero. It is treated as an
        /// internal-unit number and converted to base units before use.
        /// </summary>
        public Decimal m_minLogarithmicIncrementingValue;

        // private data
        // Number formatter used to match the rounding and metric prefix.
        FormattedDoubleNumber m_numFormatterDouble; // number formatter for the cell
        /// <summary>
        /// Created only by GetDecimalFormatter, and only once m_toStringsOnlyRounding is false; it
        /// stays null while that flag is true, and RoundInDecimal reads it only in that case.
        /// </summary>
        FormattedDecimalNumber m_numFormatterDecimal; // number formatter for the cell
        /// <summary>
        /// Round-in formatters exist only when a constructor passes fewer than 28 decimal digits.
        /// Constructors without a digit count pass Int32.MaxValue, leaving these null and disabling
        /// digit rounding of incoming numbers.
        /// </summary>
        FormattedDoubleNumber m_roundInDouble; // only for rounding doubles in during sets
        FormattedDecimalNumber m_roundInDecimal; // only for rounding decs in during sets
        /// <summary>
        /// True means the display formatter's rounding affects only ToStrings output. False makes
        /// RoundInDouble and RoundInDecimal also round every incoming number with the display
        /// settings before any digit rounding.
        /// </summary>
        bool m_toStringsOnlyRounding = true;

        private const string s_changingValue = "Changing {0} from {1} to {2}";
        private const string s_quantizingValue = "Quantizing value {0} from {1} to {2}";
        private const string s_maxChanged = "Max changing {0} from {1} to {2}";
        private const string s_minChanged = "Min changing {0} from {1} to {2}";
        private const string s_incrementingValue = "Incrementing {0} from {1} to {2}";
        private const string s_decrementingValue = "Decrementing {0} from {1} to {2}";
        /// <summary>
        /// m_hasAuto gates all auto behaviour: until InitializeAuto sets it, Auto reads false,
        /// SetAuto returns NotApplied, and AutoChanged subscriptions are dropped.
        /// m_autoDefaultValue is what MakeDefaultCurrent restores.
        /// </summary>
        private bool m_hasAuto = false;
        private bool m_autoValue = false;
        private bool m_autoDefaultValue = false;
        /// <summary>
        /// Units in which m_value, the range and the fixed sizes are stored. With m_unitsConverter
        /// null, every ConvertIn, ConvertOut and ConvertTo method returns its input unchanged.
        /// </summary>
        private UnitsType m_internalUnits = UnitsType.None;
        private IUnitsConverter m_unitsConverter = null;
        /// <summary>
        /// Stored and returned by Sensitive only; nothing else in this class reads it.
        /// </summary>
        private bool m_sensitive = true;


        /// <summary>
        /// When it holds a value, auto is pinned. SetAutoInternal refuses any other auto value with
        /// AutoConstraintError, and SetValue and SetValueDecimal refuse to change the value while
        /// it is pinned to true.
        /// </summary>
        private Nullable<bool> m_forcedAutoValue = null;
        /// <summary>
        /// Magnitude of the widest range. Initialize and InternalResetRange use plus and minus this
        /// value, and InternalSetMinimumToMin uses its negative for the minimum only.
        /// </summary>
        private static readonly decimal s_initialRange = 7922816251426433759354395034m;

        /// <summary>
        /// Cell type tag that Initialize assigns to m_cellType.
        /// </summary>
        private const string s_saveType = "NumericParameter";

        /// <summary>
        /// Flags enum separate from the ChangeReason type that Changed takes. In this class only
        /// SetNumericDisplayAttributes uses it, casting its value to ChangeReason before calling
        /// Changed.
        /// </summary>
        [Flags]
        public enum changeReason
        {
            NoChange = 0x00000001,
            ValueChanged = 0x00000002,
            DefaultChanged = 0x00000004,
            MinimumChanged = 0x00000020,
            MaximumChanged = 0x00000040,
            IncrementSizeChanged = 0x00000080,
            RangeChanged = 0x00000100,
            Incremented = 0x01000000,
            BaseUnitsChanged = 0x00000200,
            AutoChanged = 0x00000400,
            IncrementPolicyChanged = 0x00000800,
            IncrementProportionChanged = 0x00001000,
        }
        #endregion


        #region --- Constructors ---
        /// <summary>
        /// Constructor, initializes the range to its widest setting, and default increment
        /// policy to fixed, with increment size of 1.0.
        /// </summary>
        /// <param name="db">The Database to add this cell to.</param>
        /// <param name="name">The name of the cell to add</param>
        /// <param name="initialValue">The initial value of this cell</param>
        /// <param name="defaultValue">The default value of this cell</param>
        /// <param name="numDecimalDigits">The number of digits to round ins to.</param>
        /// <param name="priority">The constraint priority</param>
        public NumericCell(InstrumentStateDatabase db, String name, decimal initialValue, decimal defaultValue, int numDecimalDigits, NotifyPriority priority)
            : base(db, name)
        {  // need call to constructor of the superclass
            // Every constructor calls base(db, name) first and then Initialize. The overloads
            // differ only in the defaults they pass: StatePriority when no priority is given,
            // UnitsType.None when no units are given, and Int32.MaxValue when no digit count is
            // given.
            Initialize(initialValue, defaultValue, priority, numDecimalDigits, UnitsType.None);
        }

        /// <summary>
        /// Constructor, initializes the range to its widest setting, and default increment
        /// policy to fixed, with increment size of 1.0.
        /// </summary>
        /// <param name="db">The Database to add this cell to.</param>
        /// <param name="name">The name of the cell to add</param>
        /// <param name="initialValue">The initial value of this cell</param>
        /// <param name="defaultValue">The default value of this cell</param>
        /// <param name="numDecimalDigits">The number of digits to round ins to.</param>
        /// <param name="priority">The constraint priority</param>
        /// <param name="units">The units</param>
        public NumericCell(InstrumentStateDatabase db, String name, decimal initialValue, decimal defaultValue, int numDecimalDigits, NotifyPriority priority, UnitsType units)
            : base(db, name)
        {  // need call to constructor of the superclass
            Initialize(initialValue, defaultValue, priority, numDecimalDigits, units);
        }

        /// <summary>
        /// Constructor, initializes the range to its widest setting, and default increment
        /// policy to fixed, with increment size of 1.0.
        /// </summary>
        /// <param name="db">The Database to add this cell to.</param>
        /// <param name="name">The name of the cell to add</param>
        /// <param name="initialValue">The initial value of this cell</param>
        /// <param name="defaultValue">The default value of this cell</param>
        /// <param name="priority">The constraint priority</param>
        public NumericCell(InstrumentStateDatabase db, String name, decimal initialValue, decimal defaultValue, NotifyPriority priority)
            : base(db, name)
        {  // need call to constructor of the superclass
            // Int32.MaxValue is not below 28, so Initialize creates no round-in formatters, and
            // incoming numbers are not rounded to a digit count.
            Initialize(initialValue, defaultValue, priority, Int32.MaxValue, UnitsType.None);
        }

        /// <summary>
        /// Constructor, initializes the range to its widest setting, and default increment
        /// policy to fixed, with increment size of 1.0.
        /// </summary>
        /// <param name="db">The Database to add this cell to.</param>
        /// <param name="name">The name of the cell to add</param>
        /// <param name="initialValue">The initial value of this cell</param>
        /// <param name="defaultValue">The default value of this cell</param>
        /// <param name="priority">The constraint priority</param>
        /// <param name="units">The units</param>
        public NumericCell(InstrumentStateDatabase db, String name, decimal initialValue, decimal defaultValue, NotifyPriority priority, UnitsType units)
            : base(db, name)
        {  // need call to constructor of the superclass
            Initialize(initialValue, defaultValue, priority, Int32.MaxValue, units);
        }

        /// <summary>
        /// Constructor, initializes the range to its widest setting, and default increment
        /// policy to fixed, with increment size of 1.0.
        /// </summary>
        /// <param name="db">The Database to add this cell to.</param>
        /// <param name="name">The name of the cell to add</param>
        /// <param name="initialValue">The initial value of this cell</param>
        /// <param name="defaultValue">The default value of this cell</param>
        /// <param name="numDecimalDigits">The number of digits to round ins to.</param>
        public NumericCell(InstrumentStateDatabase db, String name, decimal initialValue, decimal defaultValue, int numDecimalDigits)
            : base(db, name)
        {  // need call to constructor of the superclass
            // Without an explicit priority the cell takes NotifyPriority.StatePriority for
            // constraint resolution.
            Initialize(initialValue, defaultValue, NotifyPriority.StatePriority, numDecimalDigits, UnitsType.None);
        }

        /// <summary>
        /// Constructor, initializes the range to its widest setting, and default increment
        /// policy to fixed, with increment size of 1.0.
        /// </summary>
        /// <param name="db">The Database to add this cell to.</param>
        /// <param name="name">The name of the cell to add</param>
        /// <param name="initialValue">The initial value of this cell</param>
        /// <param name="defaultValue">The default value of this cell</param>
        /// <param name="numDecimalDigits">The number of digits to round ins to.</param>
        /// <param name="units">The units</param>
        public NumericCell(InstrumentStateDatabase db, String name, decimal initialValue, decimal defaultValue, int numDecimalDigits, UnitsType units)
            : base(db, name)
        {  // need call to constructor of the superclass
            Initialize(initialValue, defaultValue, NotifyPriority.StatePriority, numDecimalDigits, units);
        }

        /// <summary>
        /// Constructor, initial and default value 0, the range at its widest setting.
        /// </summary>
        /// <param name="db">The Database to add this cell to.</param>
        /// <param name="name">The name of the cell to add</param>
        public NumericCell(InstrumentStateDatabase db, String name)
            : this(db, name, 0m, 0m)
        {
        }

        /// <summary>
        /// Constructor, initializes the range to its widest setting, and default increment
        /// policy to fixed, with increment size of 1.0.
        /// </summary>
        /// <param name="db">The Database to add this cell to.</param>
        /// <param name="name">The name of the cell to add</param>
        /// <param name="initialValue">The initial value of this cell</param>
        /// <param name="defaultValue">The default value of this cell</param>
        public NumericCell(InstrumentStateDatabase db, String name, decimal initialValue, decimal defaultValue)
            : base(db, name)
        {  // need call to constructor of the superclass
            Initialize(initialValue, defaultValue, NotifyPriority.StatePriority, Int32.MaxValue, UnitsType.None);
        }

        /// <summary>
        /// Constructor, initializes the range to its widest setting, and default increment
        /// policy to fixed, with increment size of 1.0.
        /// </summary>
        /// <param name="db">The Database to add this cell to.</param>
        /// <param name="name">The name of the cell to add</param>
        /// <param name="initialValue">The initial value of this cell</param>
        /// <param name="defaultValue">The default value of this cell</param>
        /// <param name="units">The units</param>
        public NumericCell(InstrumentStateDatabase db, String name, decimal initialValue, decimal defaultValue, UnitsType units)
            : base(db, name)
        {  // need call to constructor of the superclass
            Initialize(initialValue, defaultValue, NotifyPriority.StatePriority, Int32.MaxValue, units);
        }

        #endregion

        #region --- NumericCell Optional Initializers and Functions ---

        /// <summary>
        /// Set the display attributes for this NumericCell
        /// </summary>
        /// <param name="shortName"> The short name.</param>
        /// <param name="longName"> The long name.</param>
        /// <param name="baseUnits"> The base units.</param>
        public void SetDisplayAttributes(
            String shortName,
            String longName,
            UnitsType baseUnits)
        {
            // Names are applied first, then units. SetUnits raises notifications only if the units
            // actually differ.
            SetDisplayAttributes(shortName, longName);
            SetUnits(baseUnits);
        }

        public virtual void SetUnits(UnitsType units)
        {
            // The equality guard means reapplying the same units raises nothing. Otherwise
            // ValueChanged and Change5 are raised together because every getter converts out to
            // base units, so reported numbers can change even though m_value does not.
            if (m_baseUnits != units)
            {
                m_baseUnits = units;
                ChangeReason reason = ChangeReason.ValueChanged| ChangeReason.Change5;
                Changed(reason);
            }
        }

        public void InitializeDynamicUnits(IUnitsConverter unitsConverter, UnitsType internalUnits)
        {
            // Sets the converter and makes base and internal units equal, so no conversion happens
            // until SetUnits later moves the base units. It raises no notification and does not
            // rescale numbers that are already stored.
            m_unitsConverter = unitsConverter;
            m_baseUnits = m_internalUnits = internalUnits;
        }

        /// <summary>
        /// This function sets the value and quantizes it.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="quantizeIncrement"></param>
        public void InternalSetValue(decimal val, bool quantizeIncrement, IncrementPolicySet quantizePolicy)
        {
            // setValue first clamps, quantizes and raises ValueChanged. For the optional step
            // snap, the slot's proportional step is refreshed because QuantizeIncrement divides by
            // it on Proportional slots. m_value is then overwritten directly, so the snap raises
            // no further notification and is not re-clamped; with a fixed size of 10, 37 becomes
            // 30.
            setValue(RoundInDecimal(val));
            if (quantizeIncrement)
            {
                getProportionIncrementAmount(GetIndex(quantizePolicy));
                m_value = QuantizeIncrement(m_value, GetIndex(quantizePolicy));
            }
        }

        public void InternalSetValue(double val, bool quantizeIncrement, IncrementPolicySet quantizePolicy)
        {
            // Same sequence as the decimal overload, but RoundInDouble turns the double into a
            // decimal before setValue.
            setValue(RoundInDouble(val));
            if (quantizeIncrement)
            {
                getProportionIncrementAmount(GetIndex(quantizePolicy));
                m_value = QuantizeIncrement(m_value, GetIndex(quantizePolicy));
            }
        }

        public void InternalSetValue(double val)
        {
            // Convenience overload that sets the value without snapping it to an increment step;
            // the slot argument is then unused.
            InternalSetValue(val, false, IncrementPolicySet.CurrentIncrementPolicy);
        }

        public void InternalSetValue(decimal val)
        {
            InternalSetValue(val, false, IncrementPolicySet.CurrentIncrementPolicy);
        }

#pragma warning disable 3021
        public SetVal InternalSetValueDecimal(decimal val, UnitsType units, bool resetAuto)
        {
            // The previous suspend flag is saved and restored instead of being forced back to
            // false, so a call made while an outer caller has already suspended resolution leaves
            // it suspended.
            bool oldSuspend = ISDB.SuspendConstraintResolution;
            ISDB.SuspendConstraintResolution = true;
            // The value is converted from the given units into internal units and rounded in
            // before setValue; a ReadOnly cell returns SetVal.ReadOnly without change.
            SetVal ret = internalSet(NumericAttribute.Value, ConvertAndScaleInDecimal(val, units), 0);
            // Only an applied or clipped change clears auto, which raises Change6 if auto was on.
            // Rounded, NotApplied and ReadOnly results leave auto as it was.
            if ((resetAuto) && (ret == SetVal.ChangingApplied || ret == SetVal.Clipped))
            {
                SetAuto(false);
            }
            ISDB.SuspendConstraintResolution = oldSuspend;
            return ret;
        }
#pragma warning restore 3021

        public SetVal InternalSetMinimumToMin()
        {
            // Goes through internalSet, so ReadOnly and setMinimum's validation apply. Lowering
            // the minimum cannot move the value, so only Change1 and Change4 are raised.
            return internalSet(NumericAttribute.Minimum, -s_initialRange, 0);
        }

        public void InternalResetRange()
        {
            // Restores the constructor's widest range through internalSetRange, with its
            // validation and change flags.
            setRange(-s_initialRange, s_initialRange);
        }

        public SetVal InternalSetMinimum(decimal min)
        {
            // Skips the ReadOnly check, unit conversion and round-in, but setMinimum still
            // validates the range and re-clamps the value.
            return setMinimum(min);
        }

        public SetVal InternalSetMaximum(decimal max)
        {
            return setMaximum(max);
        }

        #region --- NumericCellEx Interface ---

        public DisplayAttributes GetDisplayAttributes()
        {
            // The snapshot is built from the double display formatter; the decimal formatter's
            // settings are not consulted.
            return new DisplayAttributes(ShortName, LongName, BaseUnits, m_numFormatterDouble.UnitsPrefix,
                m_numFormatterDouble.RoundingMode, m_numFormatterDouble.NumberDigits);
        }

        public void GetRangeDecimal(out decimal minimum, out decimal maximum, UnitsType units)
        {
            // Raw internal bounds are converted to the requested units without the RoundOut hooks,
            // unlike GetRange, which converts to base units and applies them.
            using (ISDB.BeginImplicitTransaction())
            {
                // When accessing the Minimum and Maximum, don't involve the IncrementPolicySet 
                minimum = internalGet(NumericAttribute.Minimum, 0);
                minimum = ConvertOut(minimum, units);
                maximum = internalGet(NumericAttribute.Maximum, 0);
                maximum = ConvertOut(maximum, units);
            }
        }

        public void GetRangeDouble(out double minimum, out double maximum, UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // When accessing the Minimum and Maximum, don't involve the IncrementPolicySet 
                decimal decimalTmp = internalGet(NumericAttribute.Minimum, 0);
                // Converted as decimal first, then cast to double.
                minimum = (double)ConvertOut(decimalTmp, units);
                decimalTmp = internalGet(NumericAttribute.Maximum, 0);
                maximum = (double)ConvertOut(decimalTmp, units);
            }
        }

        public bool IntegerMode
        {
            // Affects only later round-ins; the current value is not re-rounded when the mode
            // changes.
            get { return m_integerMode; }
            set { m_integerMode = value; }
        }

        public QuantizeIncrementType QuantizeValueToIncrementStep
        {
            // Changing the mode does not requantize the current value; it takes effect on the next
            // set, increment or QuantizeCell.
            get { return m_quantizeIncrement; }
            set { m_quantizeIncrement = value; }
        }

        public decimal MinimumLogarithmicIncrementValue
        {
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    // The absolute value is stored, so a negative input gives the same threshold;
                    // HandleNearZero applies it with either sign.
                    m_minLogarithmicIncrementingValue = System.Math.Abs(value);
                }
            }
        }

        public NumericCell ProportionIncrementCell
        {
            set
            {
                // Assigned without a transaction or notification; the link is read on the next
                // proportional step calculation.
                m_proportionIncrementCell = value;
            }
        }

        public decimal MinimumValueForProportionalIncrement
        {
            set
            {
                m_minProportionalIncrementValue = value;
            }
        }


        public decimal GetInternalValue(UnitsType units)
        {
            // Converts the raw m_value to the requested units, with RoundInDecimal applied after
            // conversion, and takes no transaction. getProportionIncrementAmount calls it on the
            // cell linked through ProportionIncrementCell.
            return ConvertToUnits(m_value, units);
        }

        public Nullable<bool> ForcedAutoValue
        {
            get
            {
                Nullable<bool> returnValue;
                using (ISDB.BeginImplicitTransaction())
                {
                    returnValue = m_forcedAutoValue;
                }
                return returnValue;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    // The pin is cleared first so SetAutoInternal does not refuse the change, then
                    // auto is applied and the pin stored. The result of SetAutoInternal is
                    // ignored, and assigning null only removes the pin while leaving auto as it
                    // is.
                    if (value.HasValue)
                    {
                        m_forcedAutoValue = null;
                        SetAutoInternal(value.Value);
                    }
                    m_forcedAutoValue = value;
                }
            }
        }

        public void InitRange(decimal minimum, decimal maximum)
        {
            // The Init methods are for setup: they round and re-clamp the value, but the
            // parameterless QuantizeCell discards the change flags, so no notification is raised
            // and no validation runs. With the value at 50, InitRange(0, 10) silently moves it to
            // 10.
            m_minimum = RoundInDecimal(minimum);
            m_maximum = RoundInDecimal(maximum);
            QuantizeCell();
        }

        public void InitIncrementSize(IncrementPolicySet policySet, decimal fixedIncrementSize)
        {
            // The size is rounded and stored without validation. A fixed size of 0 makes increment
            // return NoChange for that slot.
            m_fixedIncrementSize[GetIndex(policySet)] =
                        RoundInDecimal(fixedIncrementSize);
            QuantizeCell();
        }

        public void InitRangeAndSize(decimal minimum, decimal maximum, IncrementPolicySet policySet, decimal fixedIncrementSize)
        {
            m_minimum = RoundInDecimal(minimum);
            m_maximum = RoundInDecimal(maximum);
            m_fixedIncrementSize[GetIndex(policySet)] =
                        RoundInDecimal(fixedIncrementSize);
            QuantizeCell();
        }

        public virtual void InitIncrementPolicy(IncrementPolicySet policySet, IncrPolicy policy)
        {
            // Stored without ValidateAttributes, then the value is re-clamped through QuantizeCell
            // without notification.
            m_incrementPolicy[GetIndex(policySet)] = policy;
            QuantizeCell();
        }
        public void InitIncrementProportion(IncrementPolicySet policy, decimal val)
        {
            // Unlike setIncrementProportion, this accepts zero or negative values. A zero
            // proportion makes DoProportionIncrement return the current value unchanged.
            m_proportionIncrement[GetIndex(policy)] = val;
            QuantizeCell();
        }
        public void InitializeAuto(bool initialValue, bool defaultValue)
        {
            // Must run before any AutoChanged subscription, because the event's add accessor drops
            // handlers while m_hasAuto is false. No notification is raised.
            m_hasAuto = true;
            m_autoValue = initialValue;
            m_autoDefaultValue = defaultValue;
        }
        public void InitFixedIncrementPolicy(IncrementPolicySet policySet, decimal incrementSize)
        {
            // The policy is set first, then the size; each step re-clamps the value without
            // notification.
            InitIncrementPolicy(policySet, IncrPolicy.Fixed);
            InitIncrementSize(policySet, incrementSize);
        }

        public void InitProportionalIncrementPolicy(IncrementPolicySet policySet, decimal val)
        {
            InitIncrementPolicy(policySet, IncrPolicy.Proportional);
            InitIncrementProportion(policySet, val);
        }

        public double Value
        {
            // The getter converts internal units to base units and applies RoundOutDouble; the
            // setter discards the SetVal status.
            get { return internalGetDouble(NumericAttribute.Value); }
            set { SetValue(value); }
        }

        public decimal ValueDecimal
        {
            get { return internalGetDecimal(NumericAttribute.Value); }
            set { SetValueDecimal(value); }
        }
        public double DefaultValue
        {
            // The default converted to base units; there is no setter, because MakeCurrentDefault
            // is the way to change it.
            get { return internalGetDouble(NumericAttribute.Default); }
        }
        public decimal DefaultValueDecimal
        {
            get { return internalGetDecimal(NumericAttribute.Default); }
        }
        public double Minimum
        {
            get { return internalGetDouble(NumericAttribute.Minimum); }
            set { SetMinimum(value); }
        }
        public decimal MinimumDecimal
        {
            get { return internalGetDecimal(NumericAttribute.Minimum); }
            set { SetMinimumDecimal(value); }
        }
        public double Maximum
        {
            get { return internalGetDouble(NumericAttribute.Maximum); }
            set { SetMaximum(value); }
        }
        public decimal MaximumDecimal
        {
            get { return internalGetDecimal(NumericAttribute.Maximum); }
            set { SetMaximumDecimal(value); }
        }
        public virtual bool Auto
        {
            get
            {
                // A cell without auto always reports false, whatever m_autoValue holds.
                if (m_hasAuto)
                {
                    using (ISDB.BeginImplicitTransaction())
                    {
                        return m_autoValue;
                    }
                }
                return false;
            }
            set
            {
                // The SetVal result is discarded, so a refusal caused by ForcedAutoValue goes
                // unreported here.
                SetAuto(value);
            }
        }
        public bool Sensitive
        {
            get
            {
                return m_sensitive;
            }
            set
            {
                m_sensitive = value;
            }
        }

        public event EventHandler ValueChanged
        {
            // Each event records its handler under a ChangeReason flag through addEvent, and
            // Changed calls carrying that flag notify it. ValueChanged is raised by setValue,
            // increment, Restore, SetUnits and the formatter setters.
            add { addEvent(value, ChangeReason.ValueChanged); }
            remove { removeEvent(value, ChangeReason.ValueChanged); }
        }

        public event EventHandler MinimumChanged
        {
            // Change1 is raised by setMinimum and by internalSetRange when the minimum moves.
            add { addEvent(value, ChangeReason.Change1); }
            remove { removeEvent(value, ChangeReason.Change1); }
        }

        public event EventHandler MaximumChanged
        {
            // Change2 is raised by setMaximum and by internalSetRange when the maximum moves.
            add { addEvent(value, ChangeReason.Change2); }
            remove { removeEvent(value, ChangeReason.Change2); }
        }
        public event EventHandler IncrementSizeChanged
        {
            // Change3 is raised by setIncrementSize.
            add { addEvent(value, ChangeReason.Change3); }
            remove { removeEvent(value, ChangeReason.Change3); }
        }
        public event EventHandler RangeChanged
        {
            // Change4 accompanies every accepted change to either bound.
            add { addEvent(value, ChangeReason.Change4); }
            remove { removeEvent(value, ChangeReason.Change4); }
        }
        public event EventHandler BaseUnitsChanged
        {
            add { addEvent(value, ChangeReason.Change5); }
            // Change5 is raised by SetUnits together with ValueChanged.
            remove { removeEvent(value, ChangeReason.Change5); }
        }
        public event EventHandler AutoChanged
        {
            add
            {
                // Subscriptions made before InitializeAuto are silently dropped; Change6 is raised
                // by SetAutoInternal and Touch.
                if (m_hasAuto)
                {
                    addEvent(value, ChangeReason.Change6);
                }
            }
            remove
            {
                if (m_hasAuto)
                {
                    removeEvent(value, ChangeReason.Change6);
                }
            }
        }

        public SetVal SetValue(double val)
        {
            // Takes the value in the cell's current base units.
            return SetValue(val, BaseUnits);
        }
        public SetVal SetValueDecimal(decimal val)
        {
            return SetValueDecimal(val, BaseUnits);
        }

#pragma warning disable 3021
        public SetVal SetValue(double val, UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Pinned true refuses any new value. Pinned false is allowed, because clearing
                // auto after the set then matches the pin and SetAutoInternal returns NoChange.
                if (m_forcedAutoValue.HasValue && m_forcedAutoValue.Value == true)
                {
                    return SetVal.AutoConstraintError;
                }
                // Same pattern as InternalSetValueDecimal, but the double goes through
                // ConvertAndScaleInDouble. A ChangingApplied or Clipped result clears auto.
                bool oldSuspend = ISDB.SuspendConstraintResolution;
                ISDB.SuspendConstraintResolution = true;
                SetVal ret = internalSet(NumericAttribute.Value, ConvertAndScaleInDouble(val, units), 0);
                if ((ret == SetVal.ChangingApplied || ret == SetVal.Clipped))
                {
                    SetAuto(false);
                }
                ISDB.SuspendConstraintResolution = oldSuspend;
                return ret;
            }
        }
#pragma warning restore 3021

#pragma warning disable 3021
        public SetVal SetValueDecimal(decimal val, UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_forcedAutoValue.HasValue && m_forcedAutoValue.Value == true)
                {
                    return SetVal.AutoConstraintError;
                }
                // resetAuto is true, so a user-facing decimal set that changes or clips the value
                // always turns auto off.
                return InternalSetValueDecimal(val, units, true);
            }
        }
#pragma warning restore 3021

        public double GetValue(UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // When accessing values, don't involve the IncrementPolicySet 
                decimal decimalTmp = internalGet(NumericAttribute.Value, 0);
                // The raw internal value is converted to the requested units without the RoundOut
                // hooks and then cast to double.
                return (double)ConvertOut(decimalTmp, units);
            }
        }
        public decimal GetValueDecimal(UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // When accessing values, don't involve the IncrementPolicySet 
                decimal decimalTmp = internalGet(NumericAttribute.Value, 0);
                return ConvertOut(decimalTmp, units);
            }
        }

        public SetVal SetMinimum(double minimum)
        {
            // The number is taken in base units, converted and rounded in, then passed through
            // internalSet, so ReadOnly and range validation apply.
            return internalSetDouble(NumericAttribute.Minimum, minimum);
        }
        public SetVal SetMinimumDecimal(decimal minimum)
        {
            return internalSetDecimal(NumericAttribute.Minimum, minimum);
        }

#pragma warning disable 3021
        public SetVal SetMinimum(double minimum, UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return internalSet(NumericAttribute.Minimum, ConvertAndScaleInDouble(minimum, units), 0);
            }
        }
#pragma warning restore 3021

#pragma warning disable 3021
        public SetVal SetMinimumDecimal(decimal minimum, UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return internalSet(NumericAttribute.Minimum, ConvertAndScaleInDecimal(minimum, units), 0);
            }
        }
#pragma warning restore 3021

        public SetVal SetMaximum(double maximum)
        {
            return internalSetDouble(NumericAttribute.Maximum, maximum);
        }

        public SetVal SetMaximumDecimal(decimal maximum)
        {
            return internalSetDecimal(NumericAttribute.Maximum, maximum);
        }

#pragma warning disable 3021
        public SetVal SetMaximum(double maximum, UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return internalSet(NumericAttribute.Maximum, ConvertAndScaleInDouble(maximum, units), 0);
            }
        }
#pragma warning restore 3021

#pragma warning disable 3021
        public SetVal SetMaximumDecimal(decimal maximum, UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return internalSet(NumericAttribute.Maximum, ConvertAndScaleInDecimal(maximum, units), 0);
            }
        }
#pragma warning restore 3021

        public double GetIncrementSize(IncrementPolicySet policySet)
        {
            // Returns the slot's fixed size converted to base units; Proportional and sequence
            // policies do not use this size when stepping.
            return internalGetDouble(NumericAttribute.IncrementSize, GetIndex(policySet));
        }
        public decimal GetIncrementSizeDecimal(IncrementPolicySet policySet)
        {
            return internalGetDecimal(NumericAttribute.IncrementSize, GetIndex(policySet));

        }

        public SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize)
        {
            // A size at or below zero becomes 1 in internal units and returns Clipped, unless the
            // size is already 1.
            return internalSetDouble(NumericAttribute.IncrementSize, fixedIncrementSize, GetIndex(policySet));
        }

        public SetVal SetIncrementSizeDecimal(IncrementPolicySet policySet, decimal fixedIncrementSize)
        {
            return internalSetDecimal(NumericAttribute.IncrementSize, fixedIncrementSize, GetIndex(policySet));
        }

#pragma warning disable 3021
        public SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize, UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return internalSet(NumericAttribute.IncrementSize, ConvertAndScaleInDouble(fixedIncrementSize, units), GetIndex(policySet));
            }
        }
#pragma warning restore 3021

#pragma warning disable 3021
        public SetVal SetIncrementSizeDecimal(IncrementPolicySet policySet, decimal fixedIncrementSize, UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return internalSet(NumericAttribute.IncrementSize, ConvertAndScaleInDecimal(fixedIncrementSize, units), GetIndex(policySet));
            }
        }
#pragma warning restore 3021

        public SetVal Decrement(IncrementPolicySet policySet, long decrementAmount)
        {
            // Negating here is enough, because increment flips direction for negative amounts.
            return Increment(policySet, -decrementAmount);
        }

        public SetVal Increment(IncrementPolicySet policySet, long incrementAmount)
        {
            SetVal ret = SetVal.NoChange;
            using (ISDB.BeginImplicitTransaction())
            {
                // Always passes up = true; the direction comes only from the sign of
                // incrementAmount.
                ret = increment(true, incrementAmount, GetIndex(policySet));
            }
            return ret;
        }


        public SetVal SetRange(double minimum, double maximum)
        {
            SetVal retVal = SetVal.NoChange;
            using (ISDB.BeginImplicitTransaction())
            {
                // Both bounds are taken in base units; internalSetRange validates them as a pair
                // and raises the matching change flags.
                retVal = setRange(ConvertAndScaleInDouble(minimum), ConvertAndScaleInDouble(maximum));
            }
            return retVal;
        }

        public SetVal SetRangeDecimal(decimal minimum, decimal maximum)
        {
            SetVal retVal = SetVal.NoChange;
            using (ISDB.BeginImplicitTransaction())
            {
                retVal = setRange(ConvertAndScaleInDecimal(minimum), ConvertAndScaleInDecimal(maximum));
            }
            return retVal;
        }

        public SetVal SetRange(double minimum, double maximum, UnitsType units)
        {
            SetVal retVal = SetVal.NoChange;
            using (ISDB.BeginImplicitTransaction())
            {
                retVal = setRange(ConvertAndScaleInDouble(minimum, units), ConvertAndScaleInDouble(maximum, units));
            }
            return retVal;
        }
        public SetVal SetRangeDecimal(decimal minimum, decimal maximum, UnitsType units)
        {
            SetVal retVal = SetVal.NoChange;
            using (ISDB.BeginImplicitTransaction())
            {
                retVal = setRange(ConvertAndScaleInDecimal(minimum, units), ConvertAndScaleInDecimal(maximum, units));
            }
            return retVal;
        }

        public void GetRange(out double minimum, out double maximum)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // When accessing the Minimum and Maximum, don't involved the IncrementPolicySet
                minimum = internalGetDouble(NumericAttribute.Minimum);
                // Both bounds go through ConvertAndScaleOut, so base units and the RoundOut hooks
                // apply, unlike the overload that takes units.
                maximum = internalGetDouble(NumericAttribute.Maximum);
            }
        }
        public void GetRangeDecimal(out decimal minimum, out decimal maximum)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // When accessing the Minimum and Maximum, don't involved the IncrementPolicySet
                minimum = internalGetDecimal(NumericAttribute.Minimum);
                maximum = internalGetDecimal(NumericAttribute.Maximum);
            }
        }

        public SetVal SetRangeAndSize(double minimum, double maximum, IncrementPolicySet policySet, double fixedIncrementSize)
        {
            SetVal retVal = SetVal.NoChange;
            using (ISDB.BeginImplicitTransaction())
            {
                // All three numbers are converted from base units; setRangeAndSize throws
                // ArgumentException when the converted size is zero.
                retVal = setRangeAndSize(ConvertAndScaleInDouble(minimum), ConvertAndScaleInDouble(maximum), ConvertAndScaleInDouble(fixedIncrementSize), GetIndex(policySet));
            }
            return retVal;
        }

        public SetVal SetRangeAndSizeDecimal(decimal minimum, decimal maximum, IncrementPolicySet policySet, decimal fixedIncrementSize)
        {
            SetVal retVal = SetVal.NoChange;
            using (ISDB.BeginImplicitTransaction())
            {
                retVal = setRangeAndSize(ConvertAndScaleInDecimal(minimum), ConvertAndScaleInDecimal(maximum), ConvertAndScaleInDecimal(fixedIncrementSize), GetIndex(policySet));
            }
            return retVal;
        }
        public SetVal SetRangeAndSize(double minimum, double maximum, IncrementPolicySet policySet, double fixedIncrementSize, UnitsType units)
        {
            SetVal retVal = SetVal.NoChange;
            using (ISDB.BeginImplicitTransaction())
            {
                retVal = setRangeAndSize(ConvertAndScaleInDouble(minimum, units), ConvertAndScaleInDouble(maximum, units), ConvertAndScaleInDouble(fixedIncrementSize, units), GetIndex(policySet));
            }
            return retVal;
        }
        public SetVal SetRangeAndSizeDecimal(decimal minimum, decimal maximum, IncrementPolicySet policySet, decimal fixedIncrementSize, UnitsType units)
        {
            SetVal retVal = SetVal.NoChange;
            using (ISDB.BeginImplicitTransaction())
            {
                retVal = setRangeAndSize(ConvertAndScaleInDecimal(minimum, units), ConvertAndScaleInDecimal(maximum, units), ConvertAndScaleInDecimal(fixedIncrementSize, units), GetIndex(policySet));
            }
            return retVal;
        }

        public virtual SetVal SetAuto(bool auto)
        {
            // A cell without auto returns NotApplied. Otherwise the result is NoChange,
            // ChangingApplied or, when ForcedAutoValue pins another value, AutoConstraintError.
            if (m_hasAuto)
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return SetAutoInternal(auto);
                }
            }
            return SetVal.NotApplied;
        }

        public UnitsType BaseUnits
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_baseUnits;
                }
            }
        }

        public string BaseUnitsString
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return AttributedEnum.ToString(BaseUnits);
                }
            }
        }

        public string[] ToStrings(NumericAttribute whichAttribute)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // When accessing Minimum and Maximum, don't involve the IncrementPolicySet 
                double dVal = internalGetDouble(whichAttribute);
                // The attribute is converted to a base-unit double and formatted with the cell's
                // display formatter.
                string[] retVal = m_numFormatterDouble.GetNumberString(dVal);
                return retVal;
            }
        }

        public override string[] ToStrings()
        {
            return ToStrings(NumericAttribute.Value);
        }

        public string[] ToStrings(double val)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                string[] retVal = m_numFormatterDouble.GetNumberString(val);
                return retVal;
            }
        }

#pragma warning disable 3021
        public string[] ToStrings(NumericAttribute whichAttribute, MetricPrefix prefix, RoundMode mode, int numDigits)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // When accessing Minimum and Maximum, don't involve the IncrementPolicySet 
                double dVal = internalGetDouble(whichAttribute);
                // A temporary formatter is used so the cell's own display settings stay as they
                // were.
                FormattedDoubleNumber numberFormatter = new FormattedDoubleNumber();
                SetupNumFormatterDouble(numberFormatter, prefix, mode, numDigits);
                string[] retVal = numberFormatter.GetNumberString(dVal);
                return retVal;
            }
        }
#pragma warning restore 3021

#pragma warning disable 3021
        public string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits)
        {
            return ToStrings(NumericAttribute.Value, prefix, mode, numDigits);
        }
#pragma warning restore 3021

#pragma warning disable 3021
        public string[] ToStrings(RoundMode mode, int numDigits)
        {
            // Keeps the cell's current metric prefix and overrides only the rounding.
            return ToStrings(NumericAttribute.Value, m_numFormatterDouble.UnitsPrefix, mode, numDigits);
        }
#pragma warning restore 3021

        public event EventHandler IncrementPolicyChanged
        {
            // Change7 is raised by setIncrementPolicy.
            add { addEvent(value, ChangeReason.Change7); }
            remove { removeEvent(value, ChangeReason.Change7); }
        }


        public virtual SetVal SetIncrementPolicy(IncrementPolicySet policySet, IncrPolicy policy)
        {
            SetVal retVal = SetVal.NoChange;
            using (ISDB.BeginImplicitTransaction())
            {
                // The new policy is validated against the slot's current fixed size; a Fixed
                // policy with size 0 is Rejected.
                retVal = setIncrementPolicy(policy, GetIndex(policySet));
            }
            return retVal;
        }

        public IncrPolicy GetIncrementPolicy(IncrementPolicySet policySet)
        {
            IncrPolicy retVal = IncrPolicy.Fixed;
            using (ISDB.BeginImplicitTransaction())
            {
                retVal = m_incrementPolicy[GetIndex(policySet)];
            }
            return retVal;
        }

        public SetVal SetIncrementProportion(IncrementPolicySet policySet, double proportion)
        {
            SetVal retVal;
            using (ISDB.BeginImplicitTransaction())
            {
                // A proportion is unitless, so it is converted to decimal without unit conversion;
                // values at or below zero are Rejected.
                retVal = setIncrementProportion(RSAMath.SafeConvert(proportion), GetIndex(policySet));
            }
            return retVal;
        }

        public SetVal SetIncrementProportionDecimal(IncrementPolicySet policySet, decimal proportion)
        {
            SetVal retVal;
            using (ISDB.BeginImplicitTransaction())
            {
                retVal = setIncrementProportion(proportion, GetIndex(policySet));
            }
            return retVal;
        }

        public double GetIncrementProportion(IncrementPolicySet policySet)
        {
            double retVal;
            using (ISDB.BeginImplicitTransaction())
            {
                // Returns the configured proportion, not the derived step in
                // m_proportionIncrementCurrent.
                retVal = (double)getIncrementProportion(GetIndex(policySet));
            }
            return retVal;
        }


        public decimal GetIncrementProportionDecimal(IncrementPolicySet policySet)
        {
            decimal retVal;
            using (ISDB.BeginImplicitTransaction())
            {
                retVal = getIncrementProportion(GetIndex(policySet));
            }
            return retVal;
        }
        #endregion

        /// <summary>
        /// Make the default values of a cell the current values of the cell.
        /// </summary>
        public override void MakeDefaultCurrent()
        {
            if (Defaultable)
            {
                // When the cell has auto and the default auto is on, the numeric value is left as
                // it is and only the auto flag is restored. Otherwise setValue clamps the default
                // into the current range, and SetAutoInternal may then be refused by
                // ForcedAutoValue.
                if (!m_hasAuto || m_autoDefaultValue == false)
                {
                    setValue(m_defaultValue);
                }
                SetAutoInternal(m_autoDefaultValue);
            }
        }

        /// <summary>
        /// Make the current value of a cell the default values of the cell.
        /// </summary>
        public override void MakeCurrentDefault()
        {
            // Raw internal numbers are copied with no validation, and only DefaultChanged is
            // raised.
            m_defaultValue = m_value;
            m_autoDefaultValue = m_autoValue;
            Changed(ChangeReason.DefaultChanged);
        }

        /// <summary>
        /// Set the Display attributes on thie numeric cell.
        /// </summary>
        /// <param name="attributes"></param>
        public override void SetDisplayAttributes(DisplayAttributes attributes)
        {
            if (attributes != null)
            {
                // A null argument is ignored. Names and units are applied first, then both
                // formatters; the decimal formatter is updated only if it exists.
                SetDisplayAttributes(attributes.ShortName, attributes.LongName, attributes.BaseUnits);
                SetupNumFormatterDouble(m_numFormatterDouble, attributes.UnitsPrefix, attributes.RoundingMode, attributes.NumberRoundingDigits);
                SetupNumFormatterDecimal(attributes.UnitsPrefix, attributes.RoundingMode, attributes.NumberRoundingDigits);
            }
        }

        /// <summary>
        ///  Set the units and the numeric display attributes of the cell.
        /// </summary>
        /// <param name="units"></param>
        /// <param name="prefix"></param>
        /// <param name="mode"></param>
        /// <param name="digits"></param>
        public void SetNumericDisplayAttributes( 
            UnitsType units, 
            MetricPrefix prefix,
            RoundMode mode,
            int digits)
        {
            // The comparison must run before the formatters are reconfigured, because afterwards
            // it would always find them equal and no change would be reported.
            changeReason reason = changeReason.NoChange;
            // Test for attribute change.
            if (prefix != m_numFormatterDouble.UnitsPrefix ||
                mode != m_numFormatterDouble.RoundingMode ||
                digits != m_numFormatterDouble.NumberDigits)
                reason = changeReason.ValueChanged;
                
            // SetUnits raises its own ValueChanged and Change5 if the units differ, separately
            // from the formatting notification below.
            SetUnits(units);
            SetupNumFormatterDouble(m_numFormatterDouble, prefix, mode, digits);
            SetupNumFormatterDecimal(prefix, mode, digits);

            // The nested flag value is cast to ChangeReason for Changed.
            if (reason != changeReason.NoChange)
                Changed((ChangeReason) reason);
        }

        /// <summary>
        /// Set the units prefix of the numeric cell.
        /// </summary>
        /// <param name="prefix"></param>
        public override void SetUnitsPrefix(MetricPrefix prefix)
        {
            // The decimal formatter receives the prefix too, which affects incoming numbers when
            // ToStrings-only rounding is off. ValueChanged is raised so displays refresh, although
            // the stored number is unchanged.
            if (m_numFormatterDouble.UnitsPrefix != prefix)
            {
                m_numFormatterDouble.UnitsPrefix = prefix;

                // Set the number prefix, affects this cell only.
                SetupNumFormatterDecimal(prefix);

                this.Changed(ChangeReason.ValueChanged);
            }
        }

        /// <summary>
        /// Set the round mode. 
        /// </summary>
        /// <param name="mode"></param>
        public override void SetRoundMode(RoundMode mode)
        {
            if (m_numFormatterDouble.RoundingMode != mode)
            {
                m_numFormatterDouble.RoundingMode = mode;

                // Same pattern as SetUnitsPrefix: the decimal formatter follows the mode if it
                // exists, and the stored value is not re-rounded.
                SetupNumFormatterDecimal(mode);
                this.Changed(ChangeReason.ValueChanged);
            }
        }

        /// <summary>
        /// Set the number of digits for the number formatter.  This is not the number of
        ///  digits to round value ins to. 
        /// </summary>
        /// <param name="numDigits"></param>
        public override void SetNumberRoundingDigits(int numDigits)
        {
            if (m_numFormatterDouble.NumberDigits != numDigits)
            {
                m_numFormatterDouble.NumberDigits = numDigits;

                // The decimal formatter follows the digit count if it exists, and ValueChanged
                // tells displays to refresh.
                SetupNumFormatterDecimal(numDigits);

                this.Changed(ChangeReason.ValueChanged);
            }
        }
        /// <summary>
        /// Options are Round or Simplest rounding only. Simple round only rounds when converting the
        /// number into strings using ToStrings <see cref="T:NumericCell"/>. Round tries to make numbers into 
        /// easier to manipulate in the UI numbers that ends in 000's.
        /// </summary>
        /// <param name="round"></param>
        public override void SetToStringsOnlyRounding(bool round)
        {
            // The flag is set before the formatter setup, because GetDecimalFormatter creates the
            // decimal formatter only while the flag is false; this order ensures RoundInDecimal
            // finds it. The current value is not re-rounded and no notification is raised.
            m_toStringsOnlyRounding = round;
            SetupNumFormatterDecimal(m_numFormatterDouble.UnitsPrefix,
                m_numFormatterDouble.RoundingMode,
                m_numFormatterDouble.NumberDigits);
        }


        /// <summary>
        /// Convert this object to a string.  This function never changes the cell,
        ///  because it never sets an Implicit OR Explicit Transaction.  
        ///  Assumes units are to be set to BaseUnits.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // No need to take an implicit transaction to get a string, because
            //  if those transactions change infrastructure pieces, this function
            //  will return a out of date string
            string[] strings = ToStrings();
            // Joins the first two formatter strings with a space and appends the base units text
            // directly after the second.
            return strings[0] + " " + strings[1] + BaseUnitsString;
        }

        /// <summary>
        /// This function saves the state of the NumericCell into an XML memory stream
        /// in a cell archive.
        /// </summary>
        /// <param name="archive"></param>
        /// <param name="saveWhat"></param>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            // The base class writes its elements first. This method then appends value, auto and
            // units in the order that Restore reads them back.
            base.Save(archive, saveWhat);

            string units;

            // A UserState save writes the Value getter, a base-unit double that XmlConvert may put
            // in exponent form; any other subset writes the raw internal decimal. The units
            // element records which of the two was used.
            if ((saveWhat & SaveSubset.UserState) != 0) // save the value in the Base Units.
            {
                archive.Writer.WriteElementString(ValueElementName, XmlConvert.ToString(Value));
                units = BaseUnits.ToString();
            }
            else // save the value in the Internal Units.
            {
                archive.Writer.WriteElementString(ValueElementName, XmlConvert.ToString(m_value));
                units = m_internalUnits.ToString();
            }
            // The auto flag is written even for a cell without auto, so every archive has the same
            // element sequence.
            archive.Writer.WriteElementString(s_autoElementName, XmlConvert.ToString(m_autoValue));
            archive.Writer.WriteElementString(UnitsElementName, units);
        }

        /// <summary>
        /// This function restores the state of the NumericCell.
        /// </summary>
        /// <param name="archive"></param>
        /// <param name="restoreWhat"></param>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            // from the archive, get a value. A UserState save writes a double, which can be in
            // exponent notation (1E-09), so the exponent is allowed.
            decimal val = RoundInDecimal(decimal.Parse(archive.Reader.ReadElementString(ValueElementName),
                NumberStyles.Float, CultureInfo.InvariantCulture));
            // Elements are read in the order Save wrote them: value, auto, units; an unrecognised
            // units name falls back to UnitsType.None.
            bool auto = XmlConvert.ToBoolean(archive.Reader.ReadElementString(s_autoElementName));
            UnitsType units = RestoreUnitsHelper(archive.Reader, UnitsElementName);
            // The archived number is compared with m_value before conversion. When they differ, it
            // is converted from the archived units and stored directly, without clamping,
            // quantizing or ProposedNewValue, and then ValueChanged is raised.
            if (val != m_value)
            {
                m_value = ConvertIn(val, units);
                Changed(ChangeReason.ValueChanged);
            }
            // Auto goes through SetAutoInternal, so a ForcedAutoValue pin can refuse it, and a
            // cell without auto ignores it.
            SetAutoInternal(auto);
        }

        /// <summary>
        /// This function is provided to aid debugging.  It displays the contents of the 
        /// NumericCell to an output stream.  The behaviour depends on the 
        /// DumpReason parameter.  If the DumpReason.DumpContents is passed then
        /// the value and default value are output as well.
        /// </summary>
        /// <param name="o">a System.IO.StreamWriter to output to</param>
        /// <param name="reason">the reason for the output</param>
        /// <param name="level">inner level of data to output - recursion</param> 
        public override void Dump(StreamWriter o, DumpReason reason, int level)
        {
            // The value and the default are printed only for DumpContents, before the base class
            // output.
            if (reason == DumpReason.DumpContents)
                o.WriteLine("Value = {0} Default = {1}", m_value, m_defaultValue);
            base.Dump(o, reason, level);
        }

        /// <summary>
        /// This function updates a cell that has not changed but needs to be 
        /// </summary>
        public override void Touch()
        {
            base.Touch();
            // Adds a Change6 notification for cells with auto, so AutoChanged subscribers refresh
            // along with the base class's touch.
            if (m_hasAuto && Touchable)
            {
                Changed(ChangeReason.Change6);
            }
        }
        /// <summary>
        /// Sets the value from a string holding the value and optional units, space delimited.
        /// </summary>
        public override void RestoreValue(string val)
        {
            decimal dVal = 0;
            // The first token is parsed as an XML double and rounded in; "1.5" sets 1.5 in base
            // units. SetValueDecimal then converts and clamps the number, clears auto on change,
            // and honours a forced-auto pin; its status is discarded.
            string[] ss = val.Split(' ');
            if (ss.Length > 0)
            {
                dVal = RoundInDouble(XmlConvert.ToDouble(ss[0]));
            }
            else
            {
                return;
            }
            if (ss.Length > 1)
            {
                // A second token is read as a units name, and SetValueDecimal converts the number
                // from those units into internal units.
                UnitsType units = (UnitsType)AttributedEnum.Parse(typeof(UnitsType), ss[1], true);
                SetValueDecimal(dVal, units);
            }
            else
            {
                SetValueDecimal(dVal);
            }

        }
        /// <summary>
        /// Returns the value and units as a space delimited string.
        /// </summary>
        /// <returns></returns>
        public override string SaveValue()
        {
            // Writes the base-unit value and units name separated by one space, the layout
            // RestoreValue splits.
            return XmlConvert.ToString(Value) + " " + BaseUnits.ToString();
        }
        #endregion


        #region --- Protected ---
        /// <summary>
        /// This function determines how a value is quantized.  An example of where 
        /// it will be useful to override this would be in the case of a slider that 
        /// should be snapped to a set of buttons.
        /// </summary>
        /// <param name="val"></param>
        /// <param name="policySetIndex"></param>
        /// <returns></returns>
        protected virtual decimal QuantizeIncrement(decimal val, int policySetIndex)
        {
            // Snaps toward zero to a multiple of the step. With a fixed size of 10, 37 minus 37 %
            // 10 gives 30, and -37 plus |-37 % 10| gives -30. Proportional slots do the same with
            // the derived step, and every other policy goes to QuantizeOtherIncrement.
            if (m_incrementPolicy[policySetIndex] == IncrPolicy.Fixed)
            {
                if (val >= 0)
                {
                    return val - (val % m_fixedIncrementSize[policySetIndex]);
                }

                return val + Math.Abs(val % m_fixedIncrementSize[policySetIndex]);
            }
            else if (m_incrementPolicy[policySetIndex] == IncrPolicy.Proportional)
            {
                if (val >= 0)
                {
                    return val - (val % m_proportionIncrementCurrent[policySetIndex]);
                }
                return val + Math.Abs(val % m_proportionIncrementCurrent[policySetIndex]);
            }
            else
            {
                return QuantizeOtherIncrement(m_incrementPolicy[policySetIndex], val);
            }
        }


        /// <summary>
        /// Snaps a magnitude down onto the policy's sequence. The value is split into a mantissa in
        /// [1, 10) and a power of ten; the mantissa's leading digit is mapped to a sequence member,
        /// scaled back and given the original sign. With OneTwoFive, 370 becomes 3.7 with exponent
        /// 2, then digit 3, then 2, then 200; zero is returned unchanged.
        /// </summary>
        private decimal QuantizeOtherIncrement(IncrPolicy incrPolicy, decimal val)
        {
            // deal with zero
            if (val == 0)
            {
                return val;
            }

            // save the sign
            decimal absVal = Math.Abs(val);

            /*
             * Let x = mantissa and e = exponent such that :
             * val = x * (10 ^ e) and 1 <= x < 10.
             * For example : 23456 = 2.3456 * 10 ^ 4 and 0.0089 = 8.9 * 10 ^ -3.
             */

            int e = 0;	// the exponent

            // Values below 1 are multiplied by 10 until they reach [1, 10): 0.0047 becomes 4.7
            // with exponent -3. Larger values are divided down the same way, and values already in
            // [1, 10) keep exponent 0.
            if ((absVal < 1) && (absVal > 0))
            {
                // move left
                while (absVal < 1)
                {
                    absVal *= 10;
                    e--;
                }
            }
            else
            {
                // assume that it is bigger than 10 or zero
                while (absVal >= 10)
                {
                    absVal *= .1m;
                    e++;
                }
            }

            // Quantize to the nearest 1, 2, 5
            long quant = (long)absVal;

            if (incrPolicy == IncrPolicy.OneTwoFive)
            {
                // Each branch maps the digit down to the largest member not above it. OneTwoFive
                // sends 3 and 4 to 2 and 6 to 9 to 5; OneTwoFour sends 3 to 2 and 5 to 9 to 4;
                // OneTwoThreeFive sends 4 to 3 and 6 to 9 to 5; Decade always gives 1. Any other
                // policy keeps the truncated digit.
                if ((quant != 1) && (quant != 2) && (quant != 5))
                {
                    if (quant < 5)
                        quant = (quant < 2) ? 1 : 2;
                    else
                        quant = 5;
                }
            }
            else if (incrPolicy == IncrPolicy.OneTwoFour)
            {
                if ((quant != 1) && (quant != 2) && (quant != 4))
                {
                    if (quant < 4)
                        quant = (quant < 2) ? 1 : 2;
                    else
                        quant = 4;
                }
            }
            else if (incrPolicy == IncrPolicy.OneTwoThreeFive)
            {
                if ((quant != 1) && (quant != 2) && (quant != 3) && (quant != 5))
                {
                    if (quant < 5)
                        quant = quant < 3 ? 2 : 3;
                    else
                        quant = 5;
                }
            }
            else if (incrPolicy == IncrPolicy.Decade)
            {
                quant = 1;
            }

            absVal = quant;

            //Multiple exponent
            if (e > 0) // move right
            {
                // The power is restored by repeated decimal multiplication by 10 or 0.1, which
                // stays exact in decimal. OneTwoThreeFive on 0.0047 gives 3 times 0.001, which is
                // 0.003.
                for (int i = 0; i < e; i++)
                {
                    absVal *= 10;
                }
            }
            else if (e < 0) // move left
            {
                for (int i = 0; i > e; i--)
                {
                    absVal *= .1m;
                }
            }

            // restore sign
            if (val < 0)
            {
                return -absVal;
            }
            else
            {
                return absVal;
            }
        }


        /// <summary>
        /// This function quantizes a new value to make sure that it is in the correct
        /// range and in the correct number of increments.
        /// </summary>
        /// <param name="val"></param>
        protected decimal Quantize(decimal val)
        {
            return Quantize(val, false, 0);
        }

        protected decimal Quantize(decimal val, bool increment, int policySetIndex)
        {
            // Bounds are checked first, so an out-of-range value returns the exact bound, skipping
            // step quantization and ProposedNewValue. With the range 0 to 100, -5 gives 0 and 140
            // gives 100.
            if (val <= m_minimum)
                return m_minimum;
            if (val >= m_maximum)
                return m_maximum;
            decimal newval = val;

            // Never skips step snapping entirely. Always snaps every value except on Proportional
            // slots, whose step may be stale. OnIncrementOnly snaps only when increment is true;
            // with Always and a fixed size of 10, 37 becomes 30.
            bool nu = (QuantizeValueToIncrementStep == QuantizeIncrementType.Never);
            bool alw = ((QuantizeValueToIncrementStep == QuantizeIncrementType.Always) &&
                    (m_incrementPolicy[policySetIndex] != IncrPolicy.Proportional));

            if (!nu)
            {
                if (increment || alw)
                {
                    newval = QuantizeIncrement(val, policySetIndex);
                }
            }

            // The handler sees the already snapped value, and its result is rounded in but not
            // clamped to the range.
            if (m_proposedNewValue != null)
            {
                decimal uqTmpVal = this.m_proposedNewValue(this, newval);
                newval = RoundInDecimal(uqTmpVal);
            }
            return newval;
        }

        /// <summary>
        /// This function quantizes the cell and adds change flags based on what has changed.
        /// </summary>
        protected void QuantizeCell()
        {
            // The returned flags are discarded, so callers of this overload, the Init methods,
            // raise no change notification.
            ChangeReason reason = ChangeReason.NoChange;
            QuantizeCell(reason);
        }

        /// <summary>
        /// This function quantizes the cell and adds change flags based on what has changed.
        /// </summary>
        protected ChangeReason QuantizeCell(ChangeReason reason)
        {
            // Re-clamps and requantizes with slot 0 after a range or increment change, adding
            // ValueChanged to the caller's flags only if the value moved.
            decimal oldValue = m_value;
            m_value = Quantize(m_value);
            if (oldValue != m_value)
            {
                reason |= ChangeReason.ValueChanged;
            }
            return reason;
        }

        /// <summary>
        /// This function verifies that the minumum, maximum and each of the fixed increment policy
        /// combinations give valid results
        /// </summary>
        /// <param name="minimum">the minimum value to validate</param>
        /// <param name="maximum">the maximum value to validate</param>
        protected bool ValidateAttributes(decimal minimum, decimal maximum, bool checkMin, bool checkMax)
        {
            // The range is checked first, then every slot. Because of this, changing either bound
            // is refused while any slot has the Fixed policy with a fixed size of zero.
            if (!ValidateRange(minimum, maximum))
                return false;
            // validate each fixed increment policy with proposed minimum, maximum and increment size
            for (int index = 0; index < m_fixedIncrementSize.Length; ++index)
            {
                if (!ValidateIncrement(minimum, maximum, m_fixedIncrementSize[index], m_incrementPolicy[index], checkMin))
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// This function verifies that the minumum, maximum and the given increment policy
        /// combination give valid results
        /// </summary>
        /// <param name="minimum">the minimum value to validate</param>
        /// <param name="maximum">the maximum value to validate</param>
        protected bool ValidateAttributes(decimal minimum, decimal maximum, decimal fixedIncrementSize, IncrPolicy incrPolicy)
        {
            if (!ValidateRange(minimum, maximum))
                return false;

            // Only the single slot being changed is checked here, with the proposed size and
            // policy.
            return ValidateIncrement(minimum, maximum, fixedIncrementSize, incrPolicy, true);
        }

        protected int GetIndex(IncrementPolicySet policySet)
        {
            // Any policy set not listed maps to slot 0.
            int retVal = 0;
            switch (policySet)
            {
                case IncrementPolicySet.CurrentIncrementPolicy:
                    retVal = 0;
                    break;
                case IncrementPolicySet.MouseIncrementPolicy:
                    retVal = 1;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Output rounding hooks that return their input here; derived cells may override them.
        /// ConvertAndScaleOutDouble and ConvertAndScaleOutDecimal apply them on every getter path.
        /// </summary>
        protected virtual double RoundOutDouble(double val)
        {
            return val;
        }
        protected virtual decimal RoundOutDecimal(decimal val)
        {
            return val;
        }

        protected virtual SetVal setValue(decimal val)
        {
            SetVal retVal = SetVal.NotApplied;
            decimal oldValue = m_value;
            // Under Always, the slot-0 proportional step is refreshed before quantizing, so it
            // matches the current value.
            if (QuantizeValueToIncrementStep == QuantizeIncrementType.Always)
                getProportionIncrementAmount();
            decimal qVal = Quantize(val);
            // AlwaysChanged forces the notification and a ChangingApplied status even when the
            // quantized value equals the old one.
            if ((qVal != oldValue)|| this.AlwaysChanged)
            {
                m_value = qVal;
                ChangeReason reason = ChangeReason.ValueChanged;
                Changed(reason);
                retVal = SetVal.ChangingApplied;
            }
            // Status table with the range 0 to 10 and the value 5: setting 7 gives
            // ChangingApplied, setting 12 stores 10 and gives Clipped, setting 12 again gives
            // Rounded, and setting 10 gives NotApplied.
            if (qVal != val)
            {
                if (qVal != oldValue)
                {
                    retVal = SetVal.Clipped;
                }
                else
                {
                    retVal = SetVal.Rounded;
                }
            }
            return retVal;
        }

        private SetVal setMinimum(decimal val)
        {
            // Equality is tested on the raw internal number. A rejected minimum leaves the cell
            // untouched, and an accepted one raises Change1 and Change4, plus ValueChanged if the
            // value had to rise to the new minimum.
            if (m_minimum == val) return SetVal.NoChange;
            if (!ValidateAttributes(val, m_maximum, true, false))
                return SetVal.Rejected;
            ChangeReason reason = ChangeReason.Change1 | ChangeReason.Change4;
            m_minimum = val;
            reason = QuantizeCell(reason);

            Changed(reason);
            return SetVal.ChangingApplied;
        }

        private SetVal setMaximum(decimal val)
        {
            // Mirror of setMinimum: with the value at 50, a new maximum of 40 pulls the value to
            // 40, and Change2, Change4 and ValueChanged are raised together.
            if (m_maximum == val) return SetVal.NoChange;
            if (!ValidateAttributes(m_minimum, val, false, true))
                return SetVal.Rejected;
            ChangeReason reason = ChangeReason.Change2 | ChangeReason.Change4;
            m_maximum = val;
            reason = QuantizeCell(reason);
            Changed(reason);
            return SetVal.ChangingApplied;
        }

        private SetVal setIncrementSize(decimal val, int policySetIndex)
        {
            SetVal retVal = SetVal.ChangingApplied;

            // Non-positive sizes are replaced by 1 and reported as Clipped: -5 and 0 both store 1.
            // If the size is already 1 the call returns NoChange instead.
            if (val <= 0)
            {
                val = 1;
                retVal = SetVal.Clipped;
            }
            if (m_fixedIncrementSize[policySetIndex] == val)
                return SetVal.NoChange;
            // The new size is validated against the slot's own policy only; a rejection leaves the
            // size and value as they were.
            if (!ValidateAttributes(m_minimum, m_maximum, val, m_incrementPolicy[policySetIndex]))
                return SetVal.Rejected;
            ChangeReason reason = ChangeReason.Change3;
            m_fixedIncrementSize[policySetIndex] = val;
            reason = QuantizeCell(reason);
            Changed(reason);
            return retVal;
        }

#pragma warning disable 3021
        private SetVal setIncrementProportion(decimal val, int policySetIndex)
        {
            SetVal retVal = SetVal.ChangingApplied;
            // The proportion must be positive; zero or negative values are Rejected without any
            // change.
            if (val <= 0)
            {
                retVal = SetVal.Rejected;
                return retVal;
            }

            if (m_proportionIncrement[policySetIndex] == val)
                return SetVal.NoChange;

            // Change8 is raised; QuantizeCell re-clamps with slot 0 and never applies a
            // proportional snap.
            ChangeReason reason = ChangeReason.Change8;
            m_proportionIncrement[policySetIndex] = val;
            reason = QuantizeCell(reason);
            Changed(reason);
            return retVal;
        }
#pragma warning restore 3021

        private decimal getIncrementProportion(int policySetIndex)
        {
           return m_proportionIncrement[policySetIndex];
        }

        private SetVal setRange(decimal minimum, decimal maximum)
        {
            return internalSetRange(minimum, maximum);
        }

        private SetVal setRangeAndSize(decimal minimum, decimal maximum, decimal fixedIncrementSize, int policySetIndex)
        {
            // A zero size throws ArgumentException instead of being clipped to 1 as
            // setIncrementSize would do.
            if (fixedIncrementSize == 0)
                throw new ArgumentException();

            if (m_minimum == minimum && m_maximum == maximum && m_fixedIncrementSize[policySetIndex] == fixedIncrementSize)
                return SetVal.NoChange;

            // The new range and size are validated together for the slot's policy before anything
            // is stored.
            if (!ValidateAttributes(minimum, maximum, fixedIncrementSize, m_incrementPolicy[policySetIndex]))
                return SetVal.Rejected;

            // Two separate calls, each raising its own Changed. This method returns
            // ChangingApplied even when one of them reports NoChange or a size clip.
            internalSetRange(minimum, maximum);
            setIncrementSize(fixedIncrementSize, policySetIndex);

            return SetVal.ChangingApplied;
        }

#pragma warning disable 3021
        private SetVal internalSetRange(decimal minimum, decimal maximum)
        {
            // Each bound's change is tracked separately, so only the matching Change1 or Change2
            // flag joins Change4.
            bool minChanged = m_minimum != minimum;
            bool maxChanged = m_maximum != maximum;

            if (!minChanged && !maxChanged)
                return SetVal.NoChange;

            // Both bounds and every slot's fixed size are validated before either bound is stored,
            // so a rejection changes nothing.
            if (!ValidateAttributes(minimum, maximum, true, true))
                return SetVal.Rejected;

            ChangeReason reason = ChangeReason.Change4;
            if (minChanged)
                reason = reason | ChangeReason.Change1;
            if (maxChanged)
                reason = reason | ChangeReason.Change2;

            m_minimum = minimum;
            m_maximum = maximum;

            reason = QuantizeCell(reason);
            Changed(reason);
            return SetVal.ChangingApplied;
        }
#pragma warning restore 3021

        /// <summary>
        /// Steps the value incrAmount times according to the slot's policy, then clamps the result
        /// through Quantize with snapping enabled. Fixed slots add incrAmount times the size,
        /// Proportional slots use DoProportionIncrement, and sequence policies use
        /// DoOtherIncrement. A change raises ValueChanged with Incremented and turns auto off.
        /// </summary>
        protected virtual SetVal increment(bool up, long incrAmount, int policySetIndex)
        {
#pragma warning disable 0612
            // Constraint resolution is suspended for the whole step and restored on every return
            // path below.
            bool oldSuspend = ISDB.SuspendConstraintResolution;
            ISDB.SuspendConstraintResolution = true;
#pragma warning restore 0612
            SetVal retVal = SetVal.NoChange;

            if (incrAmount == 0)
            {
                ISDB.SuspendConstraintResolution = oldSuspend;
                return retVal;
            }

            // A negative amount flips the direction, so Increment(set, -2) behaves like stepping
            // down twice.
            if (incrAmount < 0)
            {
                up = !up;
                incrAmount = -incrAmount;
            }

            decimal oldValue = m_value;
            decimal newVal = m_value;
            bool reachedLimit = false;

            switch (m_incrementPolicy[policySetIndex])
            {
                case IncrPolicy.Fixed:
                    // A zero fixed size would not move the value, so the method returns NoChange
                    // at once.
                    if (0 == m_fixedIncrementSize[policySetIndex])
                    {
                        ISDB.SuspendConstraintResolution = oldSuspend;
                        return SetVal.NoChange;
                    }
                    if (up)
                    {
                        // With size 10 and the value at 95, stepping up 1 proposes 105; with a
                        // maximum of 100, Quantize stores 100 and the result is Clipped.
                        newVal = m_value + (incrAmount * m_fixedIncrementSize[policySetIndex]);
                    }
                    else
                    {
                        newVal = m_value - (incrAmount * m_fixedIncrementSize[policySetIndex]);
                    }
                    break;
                case IncrPolicy.Proportional:
                    newVal = DoProportionIncrement(policySetIndex, incrAmount, up);
                    break;
                default:
                    newVal = DoOtherIncrement(m_incrementPolicy[policySetIndex], policySetIndex, incrAmount, up, out reachedLimit);
                    break;
            }

            // Quantize runs with increment true, so under OnIncrementOnly or Always the result is
            // also snapped to the slot's step.
            m_value = Quantize(newVal, true, policySetIndex);
            if (m_value != oldValue)
            {
                // A change that was clamped or snapped, or that hit the sequence limit, is
                // Clipped; otherwise it is ChangingApplied. An unchanged value is Rounded or
                // NoChange by the same test.
                if (m_value != newVal || reachedLimit)
                {
                    retVal = SetVal.Clipped;
                }
                else
                {
                    retVal = SetVal.ChangingApplied;
                }
                Changed(ChangeReason.ValueChanged | ChangeReason.Incremented);
                // Auto is cleared only when the value actually moved, after ValueChanged has been
                // raised.
                SetAuto(false);
            }
            else
            {
                if (m_value != newVal || reachedLimit)
                {
                    retVal = SetVal.Rounded;
                }
                else
                {
                    retVal = SetVal.NoChange;
                }
            }
#pragma warning disable 0612
            ISDB.SuspendConstraintResolution = oldSuspend;
#pragma warning restore 0612
            return retVal;
        }

        /// <summary>
        /// Validates the new policy against the slot's current fixed size, then stores it,
        /// re-clamps with slot 0 and raises Change7.
        /// </summary>
        private SetVal setIncrementPolicy(IncrPolicy val, int policySetIndex)
        {
            if (m_incrementPolicy[policySetIndex] == val)
                return SetVal.NoChange;
            if (!ValidateAttributes(m_minimum, m_maximum, m_fixedIncrementSize[policySetIndex], val))
                return SetVal.Rejected;
            ChangeReason reason = ChangeReason.Change7;
            m_incrementPolicy[policySetIndex] = val;
            reason = QuantizeCell(reason);
            Changed(reason);
            return SetVal.ChangingApplied;
        }

        /// <summary>
        /// When a pin exists, a matching request returns NoChange and a different one returns
        /// AutoConstraintError. Without a pin, auto changes only when the cell has auto and the
        /// value differs, raising Change6.
        /// </summary>
        private SetVal SetAutoInternal(bool auto)
        {
            if (m_forcedAutoValue.HasValue)
            {
                if (m_forcedAutoValue.Value != auto)
                {
                    return SetVal.AutoConstraintError;
                }
                return SetVal.NoChange;
            }
            SetVal retVal = SetVal.NoChange;
            if (m_hasAuto && auto != m_autoValue)
            {
                m_autoValue = auto;
                Changed(ChangeReason.Change6);
                retVal = SetVal.ChangingApplied;
            }
            return retVal;
        }

        /// <summary>
        /// Only the four sequence policies move the value; any other policy returns m_value
        /// unchanged with reachedLimit false.
        /// </summary>
        private decimal DoOtherIncrement(IncrPolicy incrementPolicy, int policySetIndex, long incrAmount, bool up, out bool reachedLimit)
        {
            decimal newVal = m_value;
            reachedLimit = false;

            switch (incrementPolicy)
            {
                case IncrPolicy.OneTwoThreeFive:
                case IncrPolicy.OneTwoFive:
                case IncrPolicy.OneTwoFour:
                case IncrPolicy.Decade:
                    if (up)
                    {
                        reachedLimit = NextInSequence(incrAmount, ref newVal, policySetIndex);
                    }
                    else
                    {
                        reachedLimit = PreviousInSequence(incrAmount, ref newVal, policySetIndex);
                    }
                    break;
            }
            return newVal;
        }


        /// <summary>
        /// Reads the units element and falls back to UnitsType.None when GetEnumFromString returns
        /// null.
        /// </summary>
        private UnitsType RestoreUnitsHelper(XmlReader reader, string elementName)
        {
            string ss = reader.ReadElementString(elementName);
            object o = ISDBHelpers.GetEnumFromString(typeof(UnitsType), ss);
            if (o != null)
                return (UnitsType)o;
            return UnitsType.None;
        }

        /// <summary>
        /// Sets up the formatters before any value is stored, because RoundInDecimal reads
        /// m_toStringsOnlyRounding, m_roundInDecimal and m_integerMode when the initial and default
        /// values are rounded below.
        /// </summary>
        private void Initialize(decimal initialValue, decimal defaultValue, NotifyPriority priority, int numDecimalDigits, UnitsType units)
        {
            m_cellType = s_saveType;
            m_toStringsOnlyRounding = true;

            m_numFormatterDouble = new FormattedDoubleNumber();
            SetupNumFormatterDouble(m_numFormatterDouble, MetricPrefix.None, RoundMode.None, 0);
            SetupNumFormatterDecimal(m_numFormatterDouble.UnitsPrefix, m_numFormatterDouble.RoundingMode, m_numFormatterDouble.NumberDigits);

            // Fewer than 28 digits enables digit rounding of incoming numbers; larger counts leave
            // both round-in formatters null.
            if (numDecimalDigits < 28)
            {

                m_roundInDouble = new FormattedDoubleNumber();
                m_roundInDouble.RoundingMode = RoundMode.Decimal;
                m_roundInDouble.NumberDigits = numDecimalDigits;

                m_roundInDecimal = new FormattedDecimalNumber();
                m_roundInDecimal.RoundingMode = RoundMode.Decimal;
                m_roundInDecimal.NumberDigits = numDecimalDigits;
            }

            ConstraintPriority = priority;
            // The range starts at plus and minus s_initialRange. The initial and default values
            // are only rounded, not clamped, since no narrower range exists yet.
            m_minimum = -s_initialRange;
            m_maximum = s_initialRange;
            m_value = RoundInDecimal(initialValue);
            m_defaultValue = RoundInDecimal(defaultValue);
            // Both slots start as Fixed with size 1, so stepping adds or subtracts whole units
            // until configured otherwise.
            m_incrementPolicy = new IncrPolicy[2];
            for (int i = 0; i < m_incrementPolicy.Length; ++i)
                m_incrementPolicy[i] = IncrPolicy.Fixed;
            m_fixedIncrementSize = new decimal[2];
            for (int i = 0; i < m_fixedIncrementSize.Length; ++i)
                m_fixedIncrementSize[i] = RoundInDecimal(1);
            m_proportionIncrement = new decimal[2];
            m_proportionIncrement[0] = .1m;
            m_proportionIncrement[1] = .01m;
            // The derived steps stay zero until getProportionIncrementAmount first runs for each
            // slot.
            m_proportionIncrementCurrent = new decimal[2];
            m_baseUnits = m_internalUnits = units;
            m_hasAuto = false;
            m_unitsConverter = null;
        }


#pragma warning disable 3021
        private decimal internalGetDecimal(NumericAttribute attr)
        {
            return internalGetDecimal(attr, 0);
        }

        private decimal internalGetDecimal(NumericAttribute attr, int policySetIndex)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Getters read the raw attribute and convert it to base units with the RoundOut
                // hook.
                return ConvertAndScaleOutDecimal(internalGet(attr, policySetIndex));
            }
        }

        private SetVal internalSetDecimal(NumericAttribute attr, decimal val)
        {
            return internalSetDecimal(attr, val, 0);
        }

        private SetVal internalSetDecimal(NumericAttribute attr, decimal val, int policySetIndex)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Setters take numbers in base units, convert them to internal units and round
                // them in before internalSet.
                return internalSet(attr, ConvertAndScaleInDecimal(val), policySetIndex);
            }

        }
#pragma warning restore 3021

#pragma warning disable 3021
        private double internalGetDouble(NumericAttribute attr)
        {
            return internalGetDouble(attr, 0);
        }

        private double internalGetDouble(NumericAttribute attr, int policySetIndex)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return ConvertAndScaleOutDouble(internalGet(attr, policySetIndex));
            }
        }

        private SetVal internalSetDouble(NumericAttribute attr, double val)
        {
            return internalSetDouble(attr, val, 0);
        }

        private SetVal internalSetDouble(NumericAttribute attr, double val, int policySetIndex)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return internalSet(attr, ConvertAndScaleInDouble(val), policySetIndex);
            }
        }
#pragma warning restore 3021

        /// <summary>
        /// Returns the raw internal number; IncrementSize reads the given slot, and any attribute
        /// not listed returns 0.
        /// </summary>
        private decimal internalGet(NumericAttribute attr, int policySetIndex)
        {
            decimal retVal = 0;
            switch (attr)
            {
                case NumericAttribute.Value:
                    retVal = m_value;
                    break;
                case NumericAttribute.Default:
                    retVal = m_defaultValue;
                    break;
                case NumericAttribute.Minimum:
                    retVal = m_minimum;
                    break;
                case NumericAttribute.Maximum:
                    retVal = m_maximum;
                    break;
                case NumericAttribute.IncrementSize:
                    retVal = m_fixedIncrementSize[policySetIndex];
                    break;
            }
            return retVal;
        }

        private SetVal internalSet(NumericAttribute attr, decimal newVal, int policySetIndex)
        {
            // A read-only cell refuses every attribute change before any conversion result is
            // used.
            if (ReadOnly)
            {
                return SetVal.ReadOnly;
            }
            SetVal retVal = SetVal.NoChange;
            switch (attr)
            {
                // Default is not handled here, so a set of it returns NoChange; defaults change
                // only through MakeCurrentDefault.
                case NumericAttribute.Value:
                    retVal = setValue(newVal); 
                    break;
                case NumericAttribute.Minimum:
                    retVal = setMinimum(newVal);
                    break;
                case NumericAttribute.Maximum:
                    retVal = setMaximum(newVal);
                    break;
                case NumericAttribute.IncrementSize:
                    retVal = setIncrementSize(newVal, policySetIndex);
                    break;
                    
            }
            return retVal;
        }

        /// <summary>
        /// Steps up a sequence in base units. Negative values are mirrored: stepping up from -20 is
        /// stepping down from 20, giving -10. The start is snapped onto the sequence first, so with
        /// OneTwoFive 37 snaps to 20 and one step gives 50, and two steps from 20 give 50 then 100.
        /// </summary>
        private bool NextInSequence(long incrAmount, ref decimal newVal, int policySetIndex)
        {
            if (newVal < 0)
            {
                decimal negVal = -newVal;
                bool retVal = PreviousInSequence(incrAmount, ref negVal, policySetIndex);
                newVal = -negVal;
                return retVal;
            }
            bool returnVal = false;
            decimal newValBaseUnits = ConvertToBaseUnits(newVal);
            decimal maxValBaseUnits = ConvertToBaseUnits(m_maximum);
            decimal minValBaseUnits = ConvertToBaseUnits(m_minimum);
            // Snapping is done in base units, so the sequence members are round numbers in the
            // units the user sees.
            newValBaseUnits = QuantizeIncrement(newValBaseUnits, policySetIndex);

            // If HandleNearZero moved the value onto the threshold, that jump replaces every step
            // for this call.
            if (!HandleNearZero(ref newValBaseUnits, true))
            {
                for (long ii = incrAmount; ii >= 1; ii--)
                {
                    decimal nst = newValBaseUnits;
                    decimal absVal = Math.Abs(nst);

                    while ((absVal < 1) && (absVal > 0))
                    {
                        absVal *= 10;
                    }
                    while (absVal >= 10)
                    {
                        absVal *= .1m;
                    }

                    // The mantissa digit selects the multiplier. OneTwoFive uses x2 from 1 or 5
                    // and x2.5 from 2. OneTwoFour uses x2 from 1 or 2 and x2.5 from 4.
                    // OneTwoThreeFive uses x2, x1.5, x5/3 and x2 from 1, 2, 3 and 5. A zero value
                    // has digit 0 and stays 0.
                    long quant = (long)absVal;

                    if (m_incrementPolicy[policySetIndex] == IncrPolicy.OneTwoFive)
                    {
                        switch (quant)
                        {
                            case 1:
                            case 5:
                                nst = 2 * nst;
                                break;
                            case 2:
                                nst = 2.5m * nst;
                                break;
                        }
                    }
                    else if (m_incrementPolicy[policySetIndex] == IncrPolicy.OneTwoFour)
                    {
                        switch (quant)
                        {
                            case 1:
                            case 2:
                                nst = 2 * nst;
                                break;
                            case 4:
                                nst = 2.5m * nst;
                                break;
                        }
                    }
                    else if (m_incrementPolicy[policySetIndex] == IncrPolicy.OneTwoThreeFive)
                    {
                        switch (quant)
                        {
                            case 1:
                            case 5:
                                nst = 2 * nst;
                                break;
                            case 2:
                                nst = 1.5m * nst;
                                break;
                            case 3:
                                nst = nst * 5 / 3;
                                break;
                        }
                    }
                    else if (m_incrementPolicy[policySetIndex] == IncrPolicy.Decade)
                    {
                        // Decade simply multiplies by 10 on each step.
                        nst = 10 * nst;
                    }
                    newValBaseUnits = nst;
                }
            }
            // No range check runs inside the loop; an overshoot is clamped by Quantize after
            // converting back to internal units.
            newVal = Quantize(ConvertToInternalUnits(newValBaseUnits));

            return returnVal;
        }

        /// <summary>
        /// Steps down a sequence in base units, mirroring negative values through NextInSequence.
        /// With OneTwoFive, stepping down twice from 50 gives 20 then 10. Stepping stops before
        /// leaving the range, and the method returns true when steps beyond the current one were
        /// left unused.
        /// </summary>
        private bool PreviousInSequence(long incrAmount, ref decimal newVal, int policySetIndex)
        {
            if (newVal < 0)
            {
                decimal negVal = -newVal;
                bool retVal = NextInSequence(incrAmount, ref negVal, policySetIndex);
                newVal = -negVal;
                return retVal;
            }

            bool returnVal = false;
            decimal newValBaseUnits = ConvertToBaseUnits(newVal);
            decimal maxValBaseUnits = ConvertToBaseUnits(m_maximum);
            decimal minValBaseUnits = ConvertToBaseUnits(m_minimum);
            decimal quantVal = QuantizeIncrement(newValBaseUnits, policySetIndex);
            // put the prequantized value in if there is one.
            if (quantVal < newValBaseUnits)
            {
                newValBaseUnits = quantVal;
                incrAmount -= 1;
            }

            if (!HandleNearZero(ref newValBaseUnits, false))
            {
                for (long ii = incrAmount; ii >= 1; --ii)
                {
                    decimal nst = newValBaseUnits;
                    decimal absVal = Math.Abs(nst);

                    if ((absVal < 1) && (absVal > 0))
                    {
                        while (absVal < 1.0m)
                        {
                            absVal *= 10.0m;
                        }
                    }
                    else
                    {
                        // assume that it is bigger than 10 or zero
                        while (absVal >= 10.0m)
                        {
                            absVal *= .1m;
                        }
                    }

                    long quant = (long)absVal;

                    // The divisors invert NextInSequence. OneTwoFive halves from 1 or 2 and uses
                    // x0.4 from 5. OneTwoFour uses x0.4 from 1 and halves from 2 or 4.
                    // OneTwoThreeFive halves from 1 or 2, uses x2/3 from 3 and x3/5 from 5; Decade
                    // divides by 10.
                    if (m_incrementPolicy[policySetIndex] == IncrPolicy.OneTwoFive)
                    {
                        switch (Math.Abs(quant))
                        {
                            case 1:
                            case 2:
                                nst /= 2;
                                break;
                            case 5:
                                nst = nst * 10 / 25;
                                break;
                        }
                    }
                    else if (m_incrementPolicy[policySetIndex] == IncrPolicy.OneTwoFour)
                    {
                        switch (Math.Abs(quant))
                        {
                            case 1:
                                nst = nst * 10 / 25;
                                break;
                            case 2:
                            case 4:
                                nst /= 2;
                                break;
                        }
                    }
                    else if (m_incrementPolicy[policySetIndex] == IncrPolicy.OneTwoThreeFive)
                    {
                        switch (Math.Abs(quant))
                        {
                            case 1:
                            case 2:
                                nst /= 2;
                                break;
                            case 3:
                                nst = 2.0m * nst / 3.0m;
                                break;
                            case 5:
                                nst = 3.0m * nst / 5.0m;
                                break;
                        }
                    }
                    else if (m_incrementPolicy[policySetIndex] == IncrPolicy.Decade)
                    {
                        nst /= 10;
                    }

                    // A step that would leave the base-unit range is not taken; the loop ends at
                    // the last valid member. With more than one step still left, the caller's
                    // reachedLimit becomes true.
                    if ((nst > maxValBaseUnits) || (nst < minValBaseUnits))
                    {
                        if (ii > 1)
                            returnVal = true;
                        break;
                    }
                    else
                    {
                        newValBaseUnits = nst;
                    }
                }
            }
            // The result is converted back to internal units and clamped before being handed to
            // increment.
            newVal = Quantize(ConvertToInternalUnits(newValBaseUnits));
            return returnVal;
        }

        /// <summary>
        /// Refreshes the slot's step from the current magnitude, snaps the base-unit value to that
        /// step, and adds or subtracts incrAmount steps. With the value at 37, a proportion of 0.1
        /// and no floor, the step is 2; 37 snaps to 36, and one step up gives 38.
        /// </summary>
        private decimal DoProportionIncrement(int policySetIndex, long incrAmount, bool up)
        {
            decimal newVal = m_value;
            // A zero proportion leaves the value where it is.
            if (0 == m_proportionIncrement[policySetIndex])
            {
                return newVal;
            }
            getProportionIncrementAmount(policySetIndex);

#pragma warning disable 0612
            decimal oldVal = ConvertToBaseUnits(m_value);
#pragma warning restore 0612
            // Snapping before adding keeps results on step multiples, so repeated steps do not
            // carry an odd offset.
            oldVal = QuantizeIncrement(oldVal, policySetIndex);
            decimal delta = incrAmount * m_proportionIncrementCurrent[policySetIndex];
            if (up)
                newVal = oldVal + delta;
            else
                newVal = oldVal - delta;

            // Convert back to internal units to save.
            decimal ret = ConvertToInternalUnits(newVal);
            // do some checking to deal with quantization.
            for (int i = 1; i < 10; i++)
            {
                // If converting back to internal units rounds the result onto the old value, up to
                // nine further multiples of the step are tried so a press still moves the value.
                if (ret != m_value)
                    break;
                if (up)
                    ret = ConvertToInternalUnits(newVal + (i * delta));
                else
                    ret = ConvertToInternalUnits(newVal - (i * delta));
            }
            return ret;
        }

        private void getProportionIncrementAmount()
        {
            getProportionIncrementAmount(0);
        }

        /// <summary>
        /// Only active when the threshold is nonzero. From zero, up gives +threshold and down gives
        /// -threshold. Up from a positive value below it gives the threshold, and down from at or
        /// below it gives zero. A true result tells the caller to skip its stepping loop; with
        /// threshold 0.001, stepping down from 0.0005 gives 0.
        /// </summary>
        private bool HandleNearZero(ref decimal newValBaseUnits, bool increment)
        {
            bool ret = false;
            if (m_minLogarithmicIncrementingValue != 0)
            {
                decimal minValBaseUnits = ConvertToBaseUnits(m_minLogarithmicIncrementingValue);
                if (newValBaseUnits == 0)
                {
                    newValBaseUnits = increment ? minValBaseUnits : -minValBaseUnits;
                    ret = true;
                }
                else if (increment && newValBaseUnits > 0 && newValBaseUnits < minValBaseUnits)
                {
                    newValBaseUnits = minValBaseUnits;
                    ret = true;
                }
                else if (!increment && newValBaseUnits > 0 && newValBaseUnits <= minValBaseUnits)
                {
                    newValBaseUnits = 0;
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Step = 10^exponent x proportion x factor, where the factor is 5, 2 or 1 as the mantissa
        /// is at least 5, at least 2, or below 2. A value of 37 gives mantissa 3.7 and exponent 1,
        /// so 10 x 0.1 x 2 = 2. A value of 0.004 gives 4 and -3, so 0.001 x 0.1 x 2 = 0.0002.
        /// </summary>
        private void getProportionIncrementAmount(int policySetIndex)
        {
            decimal valBaseUnits;
            if (m_proportionIncrementCell != null)
            {
                 valBaseUnits = m_proportionIncrementCell.GetInternalValue(BaseUnits);
            }
            else
            {
                valBaseUnits = ConvertToBaseUnits(m_value);
            }
            double exponent = 0;
            decimal absVal = Math.Abs(valBaseUnits);
            // Magnitudes below the floor are raised to it. A zero magnitude with no floor keeps
            // exponent 0 and factor 1, so the step equals the proportion.
            if (absVal < m_minProportionalIncrementValue)
            {
                absVal = m_minProportionalIncrementValue;
            }

            if ((absVal < 1) && (absVal > 0))
            {
                while (absVal < 1)
                {
                    absVal *= 10;
                    exponent--;
                }
            }
            else
            {
                while (absVal >= 10)
                {
                    absVal *= .1m;
                    exponent++;
                }
            }

            decimal multFactor = 1.0m;
            if (absVal >= 5.0m)
                multFactor = 5.0m;
            else if (absVal >= 2.0m)
                multFactor = 2.0m;

            //calculate orders of magnitude
            decimal powComponent = (decimal)Math.Pow(10.0, exponent);
            // Math.Pow works in double, so the power of ten is cast to decimal before multiplying.
            m_proportionIncrementCurrent[policySetIndex] = powComponent * m_proportionIncrement[policySetIndex] * multFactor;
        }

        /// <summary>
        /// Up to three rounding stages, in order: display rounding when ToStrings-only rounding is
        /// off, digit rounding when a round-in formatter exists and integer mode is off, and
        /// whole-number rounding in integer mode.
        /// </summary>
        private decimal RoundInDecimal(decimal val)
        {
            if (!m_toStringsOnlyRounding)
            {
                val = m_numFormatterDecimal.RoundNumber(val);
            }
            if (!m_integerMode && m_roundInDecimal != null)
            {
                val = m_roundInDecimal.RoundNumber(val);
            }
            // decimal.Round with no mode rounds midpoints to even, so 2.5 becomes 2 and 3.5
            // becomes 4.
            if (m_integerMode)
            {
                val = decimal.Round(val, 0);
            }
            return val;
        }

        /// <summary>
        /// Same stages as RoundInDecimal, but the first two round the double before
        /// RSAMath.SafeConvert turns it into a decimal, and the whole-number stage runs on that
        /// decimal.
        /// </summary>
        private decimal RoundInDouble(double val)
        {
            if (!m_toStringsOnlyRounding)
            {
                val = m_numFormatterDouble.RoundNumber(val);
            }

            if (!m_integerMode && m_roundInDouble != null)
            {
                val = m_roundInDouble.RoundNumber(val);
            }
            decimal decTmp = RSAMath.SafeConvert(val);
            if (m_integerMode)
            {
                decTmp = decimal.Round(decTmp, 0);
            }
            return decTmp;
        }

#pragma warning disable 3021
        /// <summary>
        /// Converts from internal units to the requested units only when a converter exists and the
        /// units differ; otherwise the number is returned as is.
        /// </summary>
        private decimal ConvertOut(decimal x, UnitsType units)
        {
            if (null != m_unitsConverter)
            {
                if (units != m_internalUnits)
                {
                    return m_unitsConverter.Convert(x, m_internalUnits, units);
                }
            }
            return x;
        }
#pragma warning restore 3021

#pragma warning disable 3021
        private double ConvertOut(double x, UnitsType units)
        {
            if (null != m_unitsConverter)
            {
                if (units != m_internalUnits)
                {
                    return (double)m_unitsConverter.Convert(RSAMath.SafeConvert(x), m_internalUnits, units);
                }
            }
            return x;
        }
#pragma warning restore 3021

#pragma warning disable 3021
        /// <summary>
        /// Reverse of ConvertOut: converts from the given units into internal units under the same
        /// two conditions.
        /// </summary>
        private decimal ConvertIn(decimal x, UnitsType units)
        {
            if (null != m_unitsConverter)
            {
                if (units != m_internalUnits)
                {
                    return m_unitsConverter.Convert(x, units, m_internalUnits);
                }
            }
            return x;
        }
#pragma warning restore 3021

#pragma warning disable 3021
        private double ConvertIn(double x, UnitsType units)
        {
            if (null != m_unitsConverter)
            {
                if (units != m_internalUnits)
                {
                    return (double)m_unitsConverter.Convert(RSAMath.SafeConvert(x), units, m_internalUnits);
                }
            }
            return x;
        }
#pragma warning restore 3021

#pragma warning disable 3021
        private decimal ConvertToBaseUnits(decimal valInternalUnits)
        {
            return ConvertToUnits(valInternalUnits, BaseUnits);
        }
#pragma warning restore 3021

#pragma warning disable 3021
        /// <summary>
        /// Unlike ConvertOut, this rounds the converted result in, so sequence and proportional
        /// arithmetic in base units starts from rounded numbers.
        /// </summary>
        private decimal ConvertToUnits(decimal valInternalUnits, UnitsType units)
        {
            if (null != m_unitsConverter)
            {
                if (units != m_internalUnits)
                {
                    return RoundInDecimal(ConvertOut(valInternalUnits, units));
                }
            }
            return valInternalUnits;
        }
#pragma warning restore 3021

#pragma warning disable 3021
        /// <summary>
        /// Converts a base-unit result back to internal units and rounds it in, doing nothing when
        /// base and internal units match.
        /// </summary>
        private decimal ConvertToInternalUnits(decimal valBaseUnits)
        {
            if (null != m_unitsConverter)
            {
                if (BaseUnits != m_internalUnits)
                {
                    return RoundInDecimal(ConvertIn(valBaseUnits, BaseUnits));
                }
            }
            return valBaseUnits;
        }
#pragma warning restore 3021

#pragma warning disable 3021
        private decimal ConvertAndScaleInDouble(double val)
        {
            return ConvertAndScaleInDouble(val, BaseUnits);
        }
#pragma warning restore 3021

#pragma warning disable 3021
        private decimal ConvertAndScaleInDecimal(decimal val)
        {
            return ConvertAndScaleInDecimal(val, BaseUnits);
        }
#pragma warning restore 3021

#pragma warning disable 3021
        /// <summary>
        /// Inbound path: unit conversion first, then rounding, so digit rounding applies in
        /// internal units.
        /// </summary>
        private decimal ConvertAndScaleInDouble(double val, UnitsType units)
        {
            return RoundInDouble(ConvertIn(val, units));
        }
#pragma warning restore 3021

#pragma warning disable 3021
        private decimal ConvertAndScaleInDecimal(decimal val, UnitsType units)
        {
            return RoundInDecimal(ConvertIn(val, units));
        }
#pragma warning restore 3021

#pragma warning disable 3021
        /// <summary>
        /// Outbound path: conversion to base units, then the overridable RoundOut hook.
        /// </summary>
        private double ConvertAndScaleOutDouble(decimal val)
        {
            return RoundOutDouble((double)ConvertOut(val, BaseUnits));
        }
#pragma warning restore 3021

#pragma warning disable 3021
        private decimal ConvertAndScaleOutDecimal(decimal val)
        {
            return RoundOutDecimal(ConvertOut(val, BaseUnits));
        }
#pragma warning restore 3021

        [Conditional("DEBUG")]
        private void AssertValid()
        {
        }

        /// <summary>
        /// Rejects a maximum below the minimum; equal bounds are accepted.
        /// </summary>
        private bool ValidateRange(decimal minimum, decimal maximum)
        {
            if (maximum < minimum ||
                maximum > decimal.MaxValue ||
                minimum < decimal.MinValue // Make this symmetric so that -value = value.
                )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The only rejected combination is the Fixed policy with a size of zero; Proportional and
        /// sequence policies accept any size.
        /// </summary>
        private bool ValidateIncrement(decimal minimum, decimal maximum,
            decimal fixedIncrementSize, IncrPolicy incrPolicy, bool checkMin)
        {
            if (incrPolicy == IncrPolicy.Fixed)
            {
                if (0 == fixedIncrementSize)
                {
                    return false;
                }
            }
            else if (incrPolicy == IncrPolicy.Proportional)
            {
                return true;
            }
            else
            {
                return true;
            }

            return true;
        }
#pragma warning disable 3021
        /// <summary>
        /// Each overload updates the decimal formatter only if GetDecimalFormatter returns one,
        /// which happens only while ToStrings-only rounding is off.
        /// </summary>
        private void SetupNumFormatterDecimal(
            MetricPrefix unitsPrefix,
            RoundMode mode,
            int numDigits)
        {
            FormattedDecimalNumber formatter = GetDecimalFormatter();
            if (formatter != null)
            {
                formatter.UnitsPrefix = unitsPrefix;
                formatter.RoundingMode = mode;
                formatter.NumberDigits = numDigits;
            }
        }
#pragma warning restore 3021

#pragma warning disable 3021
        private void SetupNumFormatterDecimal(MetricPrefix unitsPrefix)
        {
            FormattedDecimalNumber formatter = GetDecimalFormatter();
            if (formatter != null)
            {
                formatter.UnitsPrefix = unitsPrefix;
            }
        }
#pragma warning restore 3021

#pragma warning disable 3021
        private void SetupNumFormatterDecimal(RoundMode mode)
        {
            FormattedDecimalNumber formatter = GetDecimalFormatter();
            if (formatter != null)
            {
                formatter.RoundingMode = mode;
            }
        }
#pragma warning restore 3021

#pragma warning disable 3021
        private void SetupNumFormatterDecimal(int numDigits)
        {
            FormattedDecimalNumber formatter = GetDecimalFormatter();
            if (formatter != null)
            {
                formatter.NumberDigits = numDigits;
            }
        }
#pragma warning restore 3021

        private void SetupNumFormatterDouble(
            FormattedDoubleNumber formatter,
            MetricPrefix unitsPrefix,
            RoundMode mode,
            int numDigits)
        {
            formatter.UnitsPrefix = unitsPrefix;
            formatter.RoundingMode = mode;
            formatter.NumberDigits = numDigits;
        }

        /// <summary>
        /// Creates the decimal formatter on first need once ToStrings-only rounding is off; while
        /// the flag is true it returns whatever exists, possibly null.
        /// </summary>
        private FormattedDecimalNumber GetDecimalFormatter()
        {
            if (m_numFormatterDecimal == null && !m_toStringsOnlyRounding)
            {
                m_numFormatterDecimal = new FormattedDecimalNumber();
            }
            return m_numFormatterDecimal;
        }
        #endregion

        #region --- Public ---
        #region -- NumericCell.QuantizeIncrement Enum --
        /// <summary>
        /// Enum type specify QuatizeIncrement Conditions
        /// </summary>
        public enum QuantizeIncrementType
        {
            /// <summary>
            /// quantizes values in NumericCell always to the proper increment size
            /// </summary>
            Always,
            /// <summary>
            /// quantizes values in NumericCell always to the proper increment 
            /// size only when incrementing or decrementing
            /// </summary>
            OnIncrementOnly,
            /// <summary>
            /// never quantizes value in NumericCellEx to increment size
            /// </summary>
            Never,
            /// <summary>
            /// These names are aliases with the same value as Always, so comparisons cannot tell
            /// them apart from Always.
            /// </summary>
            NextLowerIncrement = Always,
            Increment = Always,
            Auto = Always,
            Down = Always,
        }
        #endregion
        #endregion
    }
}
