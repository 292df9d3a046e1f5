/*
 * Presents a wrapped NumericCell in a second, selectable units type. Every value, default,
 * minimum, maximum and increment size is read from the wrapped cell and converted out of its
 * BaseUnits into m_units, and every setter converts its argument back into the cell's BaseUnits
 * before handing it on. Conversion goes through the supplied IUnitsConverter and is skipped when
 * the two units types are equal. Members that read or write values open an implicit ISDB
 * transaction, while Auto, Sensitive, SetAuto, Increment, Decrement and MakeDefaultCurrent forward
 * to the wrapped cell without one. Change events are forwarded to the wrapped cell's events,
 * except BaseUnitsChanged, which is raised on this adaptor when its units change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A Cell in the wrapped cell's ISDB that keeps only the display units, a formatter and the
    /// cells the conversion depends on. Value, range, increment, auto and sensitivity state all
    /// live in m_cell.
    /// </summary>
    public class CellUnitsAdaptor : Cell, INumericParameter, INumericSetting, IReadOnlyNumericSetting, IParameter, IDisposed2, IDefaultable
    {
        public enum changeReason
        {
            BaseUnitsChanged = 0x800000
        }

        /// <summary>
        /// The cell whose values are shown; its BaseUnits are the units every stored value is kept
        /// in.
        /// </summary>
        private NumericCell m_cell;

        /// <summary>
        /// Converts a decimal between two units types; the Convert helpers call it only when source
        /// and target units differ.
        /// </summary>
        private IUnitsConverter m_unitsConverter;

        /// <summary>
        /// Units the adaptor reports values in, as opposed to the wrapped cell's BaseUnits. Until
        /// the BaseUnits setter or SetNumericDisplayAttributes runs, it holds the enum's default
        /// value.
        /// </summary>
        private UnitsType m_units;

        /// <summary>
        /// Formatter used by ToStrings(double), ToStrings(RoundMode, int) and
        /// ToStrings(NumericAttribute) when m_units differs from the cell's units. It stays null
        /// until SetNumericDisplayAttributes creates it.
        /// </summary>
        private FormattedDecimalNumber m_formatter;

        /// <summary>
        /// Cells the conversion depends on; Update scans them to decide whether the converted value
        /// must be reported as changed.
        /// </summary>
        private List<Cell> m_dependees = new List<Cell>();


        /// <summary>
        /// The adaptor lives in the wrapped cell's ISDB and is named by appending postName to that
        /// cell's name, so a cell named Freq with postName Alt yields FreqAlt. It stores no value
        /// of its own, because every value member goes through m_cell, and it is marked not
        /// savable, touchable or defaultable.
        /// </summary>
        public CellUnitsAdaptor(NumericCell myCell, IUnitsConverter unitsConverter, string postName)
            : base(myCell.ISDB, myCell.Name + postName)
        {
            m_cell = myCell;
            m_unitsConverter = unitsConverter;
            Savable = false;
            Touchable = false;
            Defaultable = false;
        }

        /// <summary>
        /// Sets units and formatting inside one implicit transaction. The formatter is created on
        /// the first call and reused afterwards, so later calls only change its prefix, rounding
        /// and digits. Units are assigned through the BaseUnits property so that a real change
        /// raises BaseUnitsChanged and a value change on the wrapped cell.
        /// </summary>
        public void SetNumericDisplayAttributes(UnitsType units, MetricPrefix prefix, RoundMode mode, int digits)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_formatter == null)
                {
                    m_formatter = new FormattedDecimalNumber();
                }
                this.BaseUnits = units;
                m_formatter.UnitsPrefix = prefix;
                m_formatter.RoundingMode = mode;
                m_formatter.NumberDigits = digits;
            }
        }

        /// <summary>
        /// Registers dependeeCell with MakeDependentOn and also records it in m_dependees, which
        /// Update scans. Adding the same cell twice lists it twice, but Update still calls Changed
        /// at most once per pass.
        /// </summary>
        public void AddConverterDependee(Cell dependeeCell)
        {
            this.MakeDependentOn(dependeeCell);
            this.m_dependees.Add(dependeeCell);
        }

        /// <summary>
        /// After the base update, the wrapped cell is marked ValueChanged if any recorded dependee
        /// changed value, because the same stored value may now convert to a different displayed
        /// value. The loop stops at the first such dependee: with dependees A and B both changed,
        /// Changed is called once.
        /// </summary>
        public override void Update()
        {
            base.Update();
            foreach (Cell cell in this.m_dependees)
            {
                if (!this.ISDB.CellChangeReasonIncludes(cell, ChangeReason.ValueChanged))
                {
                    continue;
                }
                this.m_cell.Changed(ChangeReason.ValueChanged);
                break;
            }
        }

        /// <summary>
        /// Reads both bounds from the wrapped cell in its own units, converts each bound separately
        /// into m_units, then casts each to double.
        /// </summary>
        public void GetRange(out double minimum, out double maximum)
        {
            decimal d;
            decimal d2;
            using (this.ISDB.BeginImplicitTransaction())
            {
                this.m_cell.GetRangeDecimal(out d, out d2);
                minimum = (double)this.ConvertOut(d);
                maximum = (double)this.ConvertOut(d2);
            }
        }

        /// <summary>
        /// The double becomes a decimal through RSAMath.SafeConvert, is converted from m_units into
        /// the cell's units, and the cell's SetVal result is returned unchanged.
        /// </summary>
        public SetVal SetValue(double val)
        {
            decimal val2 = RSAMath.SafeConvert(val);
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetValueDecimal(this.ConvertIn(val2));
            }
            return result;
        }

        /// <summary>
        /// Base-to-display direction: from the cell's BaseUnits into m_units. When the two are
        /// equal the value comes back untouched and the converter is not called.
        /// </summary>
        private decimal ConvertOut(decimal val)
        {
            if (this.m_cell.BaseUnits != this.m_units)
            {
                return this.m_unitsConverter.Convert(val, this.m_cell.BaseUnits, this.m_units);
            }
            return val;
        }

        /// <summary>
        /// Same direction, but into caller-given units instead of m_units; GetValue and
        /// GetValueDecimal use it.
        /// </summary>
        private decimal ConvertOut(decimal val, UnitsType units)
        {
            if (this.m_cell.BaseUnits != units)
            {
                return this.m_unitsConverter.Convert(val, this.m_cell.BaseUnits, units);
            }
            return val;
        }

        /// <summary>
        /// Display-to-base direction, the inverse of ConvertOut: from m_units into the cell's
        /// BaseUnits, which is what every setter without a units argument stores.
        /// </summary>
        private decimal ConvertIn(decimal val)
        {
            if (this.m_cell.BaseUnits != this.m_units)
            {
                return this.m_unitsConverter.Convert(val, this.m_units, this.m_cell.BaseUnits);
            }
            return val;
        }

        /// <summary>
        /// Double overload used by the Value, Maximum and Minimum setters; converts to decimal
        /// first with SafeConvert.
        /// </summary>
        private decimal ConvertIn(double val)
        {
            return ConvertIn(RSAMath.SafeConvert(val));
        }

        /// <summary>
        /// Converts from caller-given units into the cell's units and ignores m_units. The setter
        /// overloads that take a units argument use it, so a caller can write in any units whatever
        /// the adaptor's display units are.
        /// </summary>
        private decimal ConvertIn(decimal val, UnitsType units)
        {
            if (this.m_cell.BaseUnits != units)
            {
                return this.m_unitsConverter.Convert(val, units, this.m_cell.BaseUnits);
            }
            return val;
        }

        private decimal ConvertIn(double val, UnitsType units)
        {
            return ConvertIn(RSAMath.SafeConvert(val), units);
        }

        /// <summary>
        /// Adding or removing a handler here adds or removes it on the wrapped cell; the adaptor
        /// keeps no subscription list of its own.
        /// </summary>
        public event EventHandler RangeChanged
        {
            add
            {
                m_cell.RangeChanged += value;
            }
            remove
            {
                m_cell.RangeChanged -= value;
            }
        }
        #region INumericParameter Members

        /// <summary>
        /// Value in m_units as a double. The getter converts the cell's decimal value and then
        /// casts; the setter goes through SafeConvert before the units conversion.
        /// </summary>
        public double Value
        {
            get
            {
                double result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = (double)ConvertOut(this.m_cell.ValueDecimal);
                }
                return result;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    this.m_cell.ValueDecimal = this.ConvertIn(value);
                }
            }
        }

        /// <summary>
        /// Raised by the wrapped cell, which Update and the BaseUnits setter also mark ValueChanged
        /// when a dependee or the display units change, so subscribers get a chance to re-read the
        /// converted value in those cases too.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add
            {
                m_cell.ValueChanged += value;
            }
            remove
            {
                m_cell.ValueChanged -= value;
            }

        }

        /// <summary>
        /// Despite the name, these are the adaptor's display units, not the wrapped cell's
        /// BaseUnits. The setter does nothing when the value is unchanged. Otherwise it raises
        /// Change19 on this cell, which BaseUnitsChanged subscribers hear, and ValueChanged on the
        /// wrapped cell because every displayed value now converts differently.
        /// </summary>
        public UnitsType BaseUnits
        {
            get
            {
                UnitsType result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = this.m_units;
                }
                return result;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    if (this.m_units != value)
                    {
                        this.m_units = value;
                        this.Changed(ChangeReason.Change19);
                        this.m_cell.Changed(ChangeReason.ValueChanged);
                    }
                }
            }
        }

        /// <summary>
        /// The increment size is converted from the given units like any value; the policy set
        /// passes through unchanged.
        /// </summary>
        public SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize, UnitsType units)
        {
            decimal fixedIncrementSize2 = RSAMath.SafeConvert(fixedIncrementSize);
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetIncrementSizeDecimal(policySet, this.ConvertIn(fixedIncrementSize2, units));
            }
            return result;
        }

        public SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize)
        {
            decimal fixedIncrementSize2 = RSAMath.SafeConvert(fixedIncrementSize);
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetIncrementSizeDecimal(policySet, this.ConvertIn(fixedIncrementSize2));
            }
            return result;
        }

        /// <summary>
        /// Forwarded with no units conversion and no transaction.
        /// </summary>
        public SetVal SetAuto(bool auto)
        {
            return this.m_cell.SetAuto(auto);
        }

        /// <summary>
        /// When the units differ, val goes to m_formatter as given, with no ConvertOut, so it is
        /// formatted as a number already in m_units; otherwise the wrapped cell formats it. The
        /// first branch needs m_formatter, so SetNumericDisplayAttributes has to have run.
        /// </summary>
        public string[] ToStrings(double val)
        {
            string[] result;
            using (ISDB.BeginImplicitTransaction())
            {
                if (this.m_units != this.m_cell.BaseUnits)
                {
                    result = this.m_formatter.GetNumberString(RSAMath.SafeConvert(val));
                }
                else
                {
                    result = this.m_cell.ToStrings(val);
                }
            }
            return result;
        }

        /// <summary>
        /// When converting, formats the current value with the stored prefix but with the caller's
        /// rounding and digit count, through the overload below that builds its own formatter.
        /// </summary>
        public string[] ToStrings(RoundMode mode, int numDigits)
        {
            string[] result;
            using (ISDB.BeginImplicitTransaction())
            {
                if (this.m_units != this.m_cell.BaseUnits)
                {
                    result = this.ToStrings(NumericAttribute.Value, this.m_formatter.UnitsPrefix, mode, numDigits);
                }
                else
                {
                    result = this.m_cell.ToStrings(mode, numDigits);
                }
            }
            return result;
        }

        /// <summary>
        /// Formats the current value.
        /// </summary>
        public string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits)
        {
            return this.ToStrings(NumericAttribute.Value, prefix, mode, numDigits);
        }

        /// <summary>
        /// A new formatter is built on each call, so the caller's prefix, rounding and digits never
        /// change m_formatter. With equal units the wrapped cell formats with the same arguments.
        /// </summary>
        public string[] ToStrings(NumericAttribute whichAttribute, MetricPrefix prefix, RoundMode mode, int numDigits)
        {
            FormattedDecimalNumber formattedDecimalNumber;
            string[] result;
            using (ISDB.BeginImplicitTransaction())
            {
                if (this.m_units != this.m_cell.BaseUnits)
                {
                    formattedDecimalNumber = new FormattedDecimalNumber();
                    formattedDecimalNumber.UnitsPrefix = prefix;
                    formattedDecimalNumber.RoundingMode = mode;
                    formattedDecimalNumber.NumberDigits = numDigits;
                    result = this.ToStrings(whichAttribute, formattedDecimalNumber);
                }
                else
                {
                    result = this.m_cell.ToStrings(whichAttribute, prefix, mode, numDigits);
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the formatter set up by SetNumericDisplayAttributes.
        /// </summary>
        public string[] ToStrings(NumericAttribute whichAttribute)
        {
            return ToStrings(whichAttribute, m_formatter);
        }

        /// <summary>
        /// Picks the requested decimal from the wrapped cell in its own units, converts it into
        /// m_units and formats it. Any other NumericAttribute value leaves d at 0, and 0 is then
        /// converted and formatted. IncrementSize is read with the UseAny policy set.
        /// </summary>
        private string[] ToStrings(NumericAttribute whichAttribute, FormattedDecimalNumber formatter)
        {
            string[] result;
            using (ISDB.BeginImplicitTransaction())
            {
                if (this.m_units != this.m_cell.BaseUnits)
                {
                    decimal d = 0M;
                    switch (whichAttribute)
                    {
                        case NumericAttribute.Value:
                            d = this.m_cell.ValueDecimal;
                            break;
                        case NumericAttribute.DefaultValue:
                            d = this.m_cell.DefaultValueDecimal;
                            break;
                        case NumericAttribute.Minimum:
                            d = this.m_cell.MinimumDecimal;
                            break;
                        case NumericAttribute.Maximum:
                            d = this.m_cell.MaximumDecimal;
                            break;
                        case NumericAttribute.IncrementSize:
                            d = this.m_cell.GetIncrementSizeDecimal(IncrementPolicySet.UseAny);
                            break;
                    }
                    result = formatter.GetNumberString(this.ConvertOut(d));
                }
                else
                {
                    result = this.m_cell.ToStrings(whichAttribute);
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the value in the caller's units, ignoring m_units. Passing the cell's own
        /// BaseUnits returns the stored value unchanged.
        /// </summary>
        public decimal GetValueDecimal(UnitsType units)
        {
            decimal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.ConvertOut(this.m_cell.ValueDecimal, units);
            }
            return result;
        }

        /// <summary>
        /// Double form of GetValueDecimal(units): the result is converted first and cast
        /// afterwards.
        /// </summary>
        public double GetValue(UnitsType units)
        {
            double result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = (double)ConvertOut(this.m_cell.ValueDecimal, units);
            }
            return result;
        }

        /// <summary>
        /// Converts the cell's increment size for the given policy set into m_units.
        /// </summary>
        public decimal GetIncrementSizeDecimal(IncrementPolicySet policySet)
        {
            decimal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.ConvertOut(this.m_cell.GetIncrementSizeDecimal(policySet));
            }
            return result;
        }

        /// <summary>
        /// Sets the value from the caller's units; m_units plays no part.
        /// </summary>
        public SetVal SetValue(double val, UnitsType units)
        {
            decimal val2 = RSAMath.SafeConvert(val);
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetValueDecimal(this.ConvertIn(val2, units));
            }
            return result;
        }
        #endregion

        #region INumericSetting Members

        /// <summary>
        /// Forwarded to the wrapped cell.
        /// </summary>
        public event EventHandler MinimumChanged
        {
            add
            {
                m_cell.MinimumChanged += value;
            }
            remove
            {
                m_cell.MinimumChanged -= value;
            }
        }

        /// <summary>
        /// Maximum given in explicit units.
        /// </summary>
        public SetVal SetMaximumDecimal(decimal maximum, UnitsType units)
        {
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetMaximumDecimal(this.ConvertIn(maximum, units));
            }
            return result;
        }

        /// <summary>
        /// Maximum given in m_units.
        /// </summary>
        public SetVal SetMaximumDecimal(decimal maximum)
        {
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetMaximumDecimal(this.ConvertIn(maximum));
            }
            return result;
        }

        /// <summary>
        /// Unlike the other events, handlers are registered on this adaptor under Change19, which
        /// the BaseUnits setter raises.
        /// </summary>
        public event EventHandler BaseUnitsChanged
        {
            add
            {
                addEvent(value, ChangeReason.Change19);
            }
            remove
            {
                removeEvent(value, ChangeReason.Change19);
            }
        }

        /// <summary>
        /// incrementAmount is passed on unconverted, with no transaction.
        /// </summary>
        public SetVal Increment(IncrementPolicySet policySet, long incrementAmount)
        {
            return this.m_cell.Increment(policySet, incrementAmount);
        }

        #endregion

        #region IReadOnlyNumericSetting Members

        /// <summary>
        /// Same as GetRange but without the double cast, so full decimal precision is kept.
        /// </summary>
        public void GetRangeDecimal(out decimal minimum, out decimal maximum)
        {
            decimal d;
            decimal d2;
            using (this.ISDB.BeginImplicitTransaction())
            {
                this.m_cell.GetRangeDecimal(out d2, out d);
                minimum = this.ConvertOut(d2);
                maximum = this.ConvertOut(d);
            }
        }

        /// <summary>
        /// Both bounds are converted from the caller's units and set together in a single call on
        /// the wrapped cell.
        /// </summary>
        public SetVal SetRangeDecimal(decimal minimum, decimal maximum, UnitsType units)
        {
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetRangeDecimal(this.ConvertIn(minimum, units), this.ConvertIn(maximum, units));
            }
            return result;
        }

        /// <summary>
        /// Both bounds are converted from m_units and set together.
        /// </summary>
        public SetVal SetRangeDecimal(decimal minimum, decimal maximum)
        {
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetRangeDecimal(this.ConvertIn(minimum), this.ConvertIn(maximum));
            }
            return result;
        }

        /// <summary>
        /// Forwarded to the wrapped cell.
        /// </summary>
        public event EventHandler IncrementSizeChanged
        {
            add
            {
                m_cell.IncrementSizeChanged += value;
            }
            remove
            {
                m_cell.IncrementSizeChanged -= value;
            }
        }

        /// <summary>
        /// Maximum in m_units as a double; the setter converts with SafeConvert and then into the
        /// cell's units.
        /// </summary>
        public double Maximum
        {
            get
            {
                double result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = (double)this.ConvertOut(this.m_cell.MaximumDecimal);
                }
                return result;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    this.m_cell.MaximumDecimal = this.ConvertIn(value);
                }
            }
        }

        /// <summary>
        /// Minimum, maximum and fixed increment size are all converted from the same units and set
        /// in one call on the wrapped cell.
        /// </summary>
        public SetVal SetRangeAndSizeDecimal(decimal minimum, decimal maximum, IncrementPolicySet policySet, decimal fixedIncrementSize, UnitsType units)
        {
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetRangeAndSizeDecimal(this.ConvertIn(minimum, units), this.ConvertIn(maximum, units), policySet, this.ConvertIn(fixedIncrementSize, units));
            }
            return result;
        }

        /// <summary>
        /// As above, with everything converted from m_units.
        /// </summary>
        public SetVal SetRangeAndSizeDecimal(decimal minimum, decimal maximum, IncrementPolicySet policySet, decimal fixedIncrementSize)
        {
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetRangeAndSizeDecimal(this.ConvertIn(minimum), this.ConvertIn(maximum), policySet, this.ConvertIn(fixedIncrementSize));
            }
            return result;
        }

        /// <summary>
        /// Minimum given as a double in explicit units, converted to decimal and then into the
        /// cell's units.
        /// </summary>
        public SetVal SetMinimum(double minimum, UnitsType units)
        {
            decimal minimum2 = RSAMath.SafeConvert(minimum);
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetMinimumDecimal(this.ConvertIn(minimum2, units));
            }
            return result;
        }

        public SetVal SetMinimum(double minimum)
        {
            decimal minimum2 = RSAMath.SafeConvert(minimum);
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetMinimumDecimal(this.ConvertIn(minimum2));
            }
            return result;
        }

        /// <summary>
        /// Minimum in m_units, keeping decimal precision.
        /// </summary>
        public decimal MinimumDecimal
        {
            get
            {
                decimal result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = this.ConvertOut(this.m_cell.MinimumDecimal);
                }
                return result;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    this.m_cell.MinimumDecimal = this.ConvertIn(value);
                }
            }
        }

        public SetVal SetMinimumDecimal(decimal minimum, UnitsType units)
        {
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetMinimumDecimal(this.ConvertIn(minimum, units));
            }
            return result;
        }

        public SetVal SetMinimumDecimal(decimal minimum)
        {
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetMinimumDecimal(this.ConvertIn(minimum));
            }
            return result;
        }

        /// <summary>
        /// Auto and Sensitive involve no units and are read or written directly on the wrapped
        /// cell.
        /// </summary>
        public bool Auto
        {
            get
            {
                return this.m_cell.Auto;
            }
            set
            {
                this.m_cell.Auto = value;
            }
        }

        public bool Sensitive
        {
            get
            {
                return this.m_cell.Sensitive;
            }
            set
            {
                this.m_cell.Sensitive = value;
            }
        }

        /// <summary>
        /// Decimal counterpart of Value; skipping the double cast keeps full decimal precision.
        /// </summary>
        public decimal ValueDecimal
        {
            get
            {
                decimal result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = ConvertOut(this.m_cell.ValueDecimal);
                }
                return result;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    this.m_cell.ValueDecimal = ConvertIn(value);
                }
            }
        }

        /// <summary>
        /// Increment size for the policy set, converted into m_units and cast to double.
        /// </summary>
        public double GetIncrementSize(IncrementPolicySet policySet)
        {
            double result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = (double)ConvertOut(this.m_cell.GetIncrementSizeDecimal(policySet));
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Text for m_units through AttributedEnum, which is the display units and not the wrapped
        /// cell's units.
        /// </summary>
        public string BaseUnitsString
        {
            get
            {
                string result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = AttributedEnum.ToString(m_units);
                }
                return result;
            }
        }

        /// <summary>
        /// Forwarded unconverted, with no transaction.
        /// </summary>
        public SetVal Decrement(IncrementPolicySet policySet, long decrementAmount)
        {
            return m_cell.Decrement(policySet, decrementAmount);
        }

        /// <summary>
        /// Read-only; the wrapped cell's default value converted into m_units.
        /// </summary>
        public double DefaultValue
        {
            get
            {
                double result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = (double)ConvertOut(this.m_cell.DefaultValueDecimal);
                }
                return result;
            }
        }

        /// <summary>
        /// Each double goes through SafeConvert before its units conversion, and all three values
        /// are set together.
        /// </summary>
        public SetVal SetRangeAndSize(double minimum, double maximum, IncrementPolicySet policySet, double fixedIncrementSize, UnitsType units)
        {
            decimal minimum2 = RSAMath.SafeConvert(minimum);
            decimal maximum2 = RSAMath.SafeConvert(maximum);
            decimal fixedIncrementSize2 = RSAMath.SafeConvert(fixedIncrementSize);
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetRangeAndSizeDecimal(this.ConvertIn(minimum2, units), this.ConvertIn(maximum2, units), policySet, this.ConvertIn(fixedIncrementSize2, units));
            }
            return result;
        }

        public SetVal SetRangeAndSize(double minimum, double maximum, IncrementPolicySet policySet, double fixedIncrementSize)
        {
            decimal minimum2 = RSAMath.SafeConvert(minimum);
            decimal maximum2 = RSAMath.SafeConvert(maximum);
            decimal fixedIncrementSize2 = RSAMath.SafeConvert(fixedIncrementSize);
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetRangeAndSizeDecimal(this.ConvertIn(minimum2), this.ConvertIn(maximum2), policySet, this.ConvertIn(fixedIncrementSize2));
            }
            return result;
        }

        /// <summary>
        /// Maximum given as a double in explicit units.
        /// </summary>
        public SetVal SetMaximum(double maximum, UnitsType units)
        {
            decimal maximum2 = RSAMath.SafeConvert(maximum);
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetMaximumDecimal(this.ConvertIn(maximum2, units));
            }
            return result;
        }

        public SetVal SetMaximum(double maximum)
        {
            decimal maximum2 = RSAMath.SafeConvert(maximum);
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetMaximumDecimal(this.ConvertIn(maximum2));
            }
            return result;
        }

        /// <summary>
        /// Minimum in m_units as a double.
        /// </summary>
        public double Minimum
        {
            get
            {
                double result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = (double)ConvertOut(this.m_cell.MinimumDecimal);
                }
                return result;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    this.m_cell.MinimumDecimal = this.ConvertIn(value);
                }
            }
        }

        /// <summary>
        /// Decimal increment size given in explicit units.
        /// </summary>
        public SetVal SetIncrementSizeDecimal(IncrementPolicySet policySet, decimal fixedIncrementSize, UnitsType units)
        {
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetIncrementSizeDecimal(policySet, this.ConvertIn(fixedIncrementSize, units));
            }
            return result;
        }

        public SetVal SetIncrementSizeDecimal(IncrementPolicySet policySet, decimal fixedIncrementSize)
        {
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetIncrementSizeDecimal(policySet, this.ConvertIn(fixedIncrementSize));
            }
            return result;
        }

        /// <summary>
        /// Decimal value given in explicit units.
        /// </summary>
        public SetVal SetValueDecimal(decimal val, UnitsType units)
        {
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetValueDecimal(this.ConvertIn(val, units));
            }
            return result;
        }

        public SetVal SetValueDecimal(decimal val)
        {
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetValueDecimal(this.ConvertIn(val));
            }
            return result;
        }

        /// <summary>
        /// Forwarded to the wrapped cell.
        /// </summary>
        public event EventHandler AutoChanged
        {
            add
            {
                m_cell.AutoChanged += value;
            }
            remove
            {
                m_cell.AutoChanged -= value;
            }
        }

        /// <summary>
        /// Read-only; the default converted into m_units, keeping decimal precision.
        /// </summary>
        public decimal DefaultValueDecimal
        {
            get
            {
                decimal result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = ConvertOut(this.m_cell.DefaultValueDecimal);
                }
                return result;
            }
        }

        /// <summary>
        /// Both double bounds are converted with SafeConvert, then from the given units, and set
        /// together.
        /// </summary>
        public SetVal SetRange(double minimum, double maximum, UnitsType units)
        {
            decimal minimum2 = RSAMath.SafeConvert(minimum);
            decimal maximum2 = RSAMath.SafeConvert(maximum);
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetRangeDecimal(this.ConvertIn(minimum2, units), this.ConvertIn(maximum2, units));
            }
            return result;
        }

        public SetVal SetRange(double minimum, double maximum)
        {
            decimal minimum2 = RSAMath.SafeConvert(minimum);
            decimal maximum2 = RSAMath.SafeConvert(maximum);
            SetVal result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = this.m_cell.SetRangeDecimal(this.ConvertIn(minimum2), this.ConvertIn(maximum2));
            }
            return result;
        }

        public event EventHandler MaximumChanged
        {
            add
            {
                m_cell.MaximumChanged += value;
            }
            remove
            {
                m_cell.MaximumChanged -= value;
            }
        }

        /// <summary>
        /// Maximum in m_units, keeping decimal precision.
        /// </summary>
        public decimal MaximumDecimal
        {
            get
            {
                decimal result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = this.ConvertOut(this.m_cell.MaximumDecimal);
                }
                return result;
            }
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    this.m_cell.MaximumDecimal = this.ConvertIn(value);
                }
            }
        }

        #region IDefaultable Members

        /// <summary>
        /// Resetting to the default acts on the wrapped cell; the adaptor's display units and
        /// formatter are left as they are.
        /// </summary>
        public override void MakeDefaultCurrent()
        {
            m_cell.MakeDefaultCurrent();
        }


        /// <summary>
        /// The default text form is the current value through the stored formatter, or the wrapped
        /// cell's own formatting when the units match.
        /// </summary>
        public override string[] ToStrings()
        {
            return this.ToStrings(NumericAttribute.Value);
        }
        #endregion
    }
}
