/*
 * Wraps one numeric setting: a value kept between a minimum and a maximum, fine and coarse step
 * sizes, a unit and a name, plus a FormattedDoubleNumber that turns numbers into string arrays.
 * Writes through Min, Max, UType, the two step sizes, AutoLocal and ValueLocal raise the matching
 * change-request events. The public EventHandler events subscribe to those raw events by wrapping
 * each handler. After construction, all value writes (Value, ValueDecimal, the SetValue family,
 * Increment, Decrement, ResetToDefaults) go through ValueLocal, which clamps the value and
 * rebuilds the cached text. Display overloads that take their own prefix, rounding mode and digit
 * count swap them into the shared formatter, format, and then put the old settings back.
 */
using System;

namespace Zalrotor.RF.RSA.Shared
{
	#region EventArg for FormatterNumber
	/// <summary>
	/// Eventargs for events that are triggered from methods inside FormatterNumber class, such as 
	/// 1.SetRangeAndSize(), 2.SetValue(), and 3.ResetToDefaults() etc.
	/// </summary>
	public class ChangeRequestEventArgs_INumericParameter:EventArgs
	{
	}
	#endregion
	#region changedNumericParameter
	/// <summary>
	/// One set of fields serves every implemented interface. Most interface members are thin
	/// aliases of the local properties, so a change made through either path lands in the same
	/// state. Some aliases write fields directly and skip the events their local counterparts
	/// raise.
	/// </summary>
	public class FormatterNumberWithDispAttr : INumericParameter, INumericSetting, IReadOnlyNumericSetting, IParameter, IDisposed2, IDefaultable
	{
        /// <summary>
        /// The shared formatter's prefix, rounding mode and digit count are the defaults used by
        /// ValueInTxt and by the ToStrings overloads that take no formatting arguments.
        /// </summary>
        FormattedDoubleNumber m_doubleFormatter = new FormattedDoubleNumber();
        public FormattedDoubleNumber DoubleFormatter
        {
            get
            {
                return m_doubleFormatter;
            }
            // Replacing the formatter changes what UnitsPrefix, RoundingMode and NumberDigits
            // report. ValueInTxt keeps its old text until the next value write.
            set
            {
                m_doubleFormatter = value;
            }
        }

		#region EventHandling

        /// <summary>
        /// Raw events carrying ChangeRequestEventArgs_INumericParameter. Each is raised right after
        /// the field it names has been written, so handlers already read the new state.
        /// </summary>
        public event changeRequest_INumericParameter OnChangeRequest_ValueChanged;
        public event changeRequest_INumericParameter OnChangeRequest_MinimumChanged;
        public event changeRequest_INumericParameter OnChangeRequest_MaximumChanged;
        public event changeRequest_INumericParameter OnChangeRequest_IncrementSizeChanged;
        public event changeRequest_INumericParameter OnChangeRequest_RangeChanged;
        public event changeRequest_INumericParameter OnChangeRequest_BaseUnitsChanged;
        public event changeRequest_INumericParameter OnChangeRequest_AutoChanged;

        public double Min
        {
            get
            {
                return m_min;
            }
            // Raises MinimumChanged and then RangeChanged. The current value is not re-clamped
            // here, so it can lie outside a narrowed range until the next write through
            // ValueLocal.
            set
            {
                m_min = value;
                if (this.OnChangeRequest_MinimumChanged != null)
                    OnChangeRequest_MinimumChanged(this, new ChangeRequestEventArgs_INumericParameter());
                if (OnChangeRequest_RangeChanged != null)
                    OnChangeRequest_RangeChanged(this, new ChangeRequestEventArgs_INumericParameter());
            }
        }
        public double Max
        {
            get
            {
                return m_max;
            }
            // Same pattern as Min: MaximumChanged fires first, then RangeChanged, and the value is
            // not re-clamped.
            set
            {
                m_max = value;
                if (this.OnChangeRequest_MaximumChanged != null)
                    OnChangeRequest_MaximumChanged(this, new ChangeRequestEventArgs_INumericParameter());
                if (OnChangeRequest_RangeChanged != null)
                    OnChangeRequest_RangeChanged(this, new ChangeRequestEventArgs_INumericParameter());
            }
        }

        public UnitsType UType
        {
            get
            {
                return m_uType;
            }
            // Raises only BaseUnitsChanged. The unit name inside ValueInTxt changes only on the
            // next value write.
            set
            {
                m_uType = value;
                if (OnChangeRequest_BaseUnitsChanged != null)
                    OnChangeRequest_BaseUnitsChanged(this, new ChangeRequestEventArgs_INumericParameter());
            }
        }

        public double ValueLocal
        {
            get
            {
                return m_valueLocal;
            }
            set
            {
                // With min -200 and max 100, writing 150 stores 100 and writing -250 stores -200.
                // If min exceeds max, the lower-bound test runs first, so any value below min
                // becomes min.
                m_valueLocal = value;
                // This is the setter, so we want to force (silently) our value to the allowed limits.
                if (m_valueLocal < m_min)
                    m_valueLocal = m_min;
                else if (m_valueLocal > m_max)
                    m_valueLocal = m_max;

                // Only the text is rounded. internalValue feeds ValueInTxt, while m_valueLocal
                // keeps the clamped but unrounded number, so Value can carry more digits than the
                // displayed text.
                double internalValue = m_doubleFormatter.RoundNumber(m_valueLocal);
                setValUnderdoubleFormatter(internalValue);
                // ValueChanged fires on every write, even when the clamped result equals the
                // previous value.
                if (this.OnChangeRequest_ValueChanged != null)
                    OnChangeRequest_ValueChanged(this, new ChangeRequestEventArgs_INumericParameter());
            }
        }

        public string ShortLongName
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// Holds the constructor's plain initVal.ToString() until the first write through
        /// ValueLocal. After that it holds formatter entry 0, entry 1, a space and the unit name.
        /// </summary>
        public string ValueInTxt
        {
            get
            {
                return m_valueInTxt;
            }
        }

        /// <summary>
        /// Chooses which step size ToStrings reports for NumericAttribute.IncrementSize. Increment,
        /// Decrement and the SetIncrementSize family take the policy as an argument and ignore this
        /// field. Setting it raises no event.
        /// </summary>
        public IncrementPolicySet PolicySet
        {
            get
            {
                return m_policySet;
            }
            set
            {
                m_policySet = value;
            }
        }

        public double FixedIncrementSizeFine
        {
            get
            {
                return m_fixedIncrementSizeFine;
            }
            // Both step-size setters raise the same IncrementSizeChanged event, so a handler
            // cannot tell from the event which size changed.
            set
            {
                m_fixedIncrementSizeFine = value;
                if (OnChangeRequest_IncrementSizeChanged != null)
                    OnChangeRequest_IncrementSizeChanged(this, new ChangeRequestEventArgs_INumericParameter());
            }
        }

        public double FixedIncrementSizeCoarse
        {
            get
            {
                return m_fixedIncrementSizeCoarse;
            }
            set
            {
                m_fixedIncrementSizeCoarse = value;
                if (OnChangeRequest_IncrementSizeChanged != null)
                    OnChangeRequest_IncrementSizeChanged(this, new ChangeRequestEventArgs_INumericParameter());
            }
        }

        public bool AutoLocal
        {
            get
            {
                return m_Auto;
            }
            set
            {
                // AutoChanged fires only on this path. The Auto property and SetAuto write m_Auto
                // without raising it.
                m_Auto = value;
                if (OnChangeRequest_AutoChanged != null)
                    OnChangeRequest_AutoChanged(this, new ChangeRequestEventArgs_INumericParameter());
            }
        }
        public MetricPrefix UnitsPrefix
        {
            // These three pass straight through to the shared formatter. They raise no event and
            // do not rebuild ValueInTxt.
            get { return m_doubleFormatter.UnitsPrefix; }
            set { m_doubleFormatter.UnitsPrefix = value; }
        }
        public RoundMode RoundingMode
        {
            get { return m_doubleFormatter.RoundingMode; }
            set { m_doubleFormatter.RoundingMode = value; }
        }
        public int NumberDigits
        {
            get { return m_doubleFormatter.NumberDigits; }
            set { m_doubleFormatter.NumberDigits = value; }
        }
        #endregion

        #region INumericParameter Members

        public double Value
        {
            get
            {
                return ValueLocal;
            }
            set
            {
                ValueLocal = value;
            }
        }

        /// <summary>
        /// Values pass through double in both directions, so a decimal written here keeps only
        /// double precision. The decimal cast throws OverflowException for NaN, infinity or
        /// magnitudes outside decimal's range.
        /// </summary>
        public decimal ValueDecimal
        {
            get
            {
                return (decimal)ValueLocal;
            }
            set
            {
                ValueLocal = (double)value;
            }
        }
        /// <summary>
        /// Fixed by the constructor. ResetToDefaults writes it back through ValueLocal.
        /// </summary>
        public double DefaultValue
        {
            get
            {
                return m_defaultVal;
            }
        }

        public decimal DefaultValueDecimal
        {
            get
            {
                return (decimal)m_defaultVal;
            }
        }

        public double Minimum
        {
            get
            {
                return Min;
            }
            set
            {
                Min = value;
            }
        }

        public decimal MinimumDecimal
        {
            get
            {
                return (decimal)Min;
            }
            set
            {
                Min = (double)value;
            }
        }

        /// <summary>
        /// Unlike Max, this writes m_max directly, so neither MaximumChanged nor RangeChanged
        /// fires. MaximumDecimal behaves the same way.
        /// </summary>
        public double Maximum
        {
            get
            {
                return m_max;
            }
            set
            {
                m_max = value;
            }
        }

        public decimal MaximumDecimal
        {
            get
            {
                return (decimal)m_max;
            }
            set
            {
                m_max = (double)value;
            }
        }

        public UnitsType BaseUnits
        {
            get
            {
                return UType;
            }
        }

        public string BaseUnitsString
        {
            get 
            { 
                // The enum member name serves as the unit text. It is the same text appended in
                // ValueInTxt and in the parameterless ToStrings.
                return UType.ToString();
            }
        }

        /// <summary>
        /// Shares m_Auto with AutoLocal, but this path raises no AutoChanged.
        /// </summary>
        public bool Auto
        {
            get
            {
                return m_Auto;
            }
            set
            {
                m_Auto = value;
            }
        }

        public bool Sensitive
        {
            get { return true; }
        }

        /// <summary>
        /// Each add wraps the handler in a new delegate. Removal looks up the stored wrapper whose
        /// target equals the handler and removes that wrapper.
        /// </summary>
        public event EventHandler ValueChanged
        {
            // value is an EventHandler. It can be wrapped because the raw delegate's second
            // parameter derives from EventArgs. Adding the same handler twice stores two wrappers,
            // and each removal takes away one of them.
            add { OnChangeRequest_ValueChanged += new changeRequest_INumericParameter(value); }
            remove { OnChangeRequest_ValueChanged = removeWrapped(OnChangeRequest_ValueChanged, value); }
        }

        public event EventHandler MinimumChanged
        {
            add { OnChangeRequest_MinimumChanged += new changeRequest_INumericParameter(value); }
            remove { OnChangeRequest_MinimumChanged = removeWrapped(OnChangeRequest_MinimumChanged, value); }
        }

        public event EventHandler MaximumChanged
        {
            add { OnChangeRequest_MaximumChanged += new changeRequest_INumericParameter(value); }
            remove { OnChangeRequest_MaximumChanged = removeWrapped(OnChangeRequest_MaximumChanged, value); }
        }

        public event EventHandler IncrementSizeChanged
        {
            add { OnChangeRequest_IncrementSizeChanged += new changeRequest_INumericParameter(value); }
            remove { OnChangeRequest_IncrementSizeChanged = removeWrapped(OnChangeRequest_IncrementSizeChanged, value); }
        }

        public event EventHandler RangeChanged
        {
            add { OnChangeRequest_RangeChanged += new changeRequest_INumericParameter(value); }
            remove { OnChangeRequest_RangeChanged = removeWrapped(OnChangeRequest_RangeChanged, value); }
        }

        public event EventHandler BaseUnitsChanged
        {
            add { OnChangeRequest_BaseUnitsChanged += new changeRequest_INumericParameter(value); }
            remove { OnChangeRequest_BaseUnitsChanged = removeWrapped(OnChangeRequest_BaseUnitsChanged, value); }
        }

        public event EventHandler AutoChanged
        {
            add { OnChangeRequest_AutoChanged += new changeRequest_INumericParameter(value); }
            remove { OnChangeRequest_AutoChanged = removeWrapped(OnChangeRequest_AutoChanged, value); }
        }
        #endregion
        #region INumericSetting Members

        /// <summary>
        /// Reports SetVal.OK even when ValueLocal clamped the number. Read Value afterwards to see
        /// what was actually stored.
        /// </summary>
        public SetVal SetValue(double val)
        {
           ValueLocal = val;
           return SetVal.OK;
        }

        public SetVal SetValueDecimal(decimal val)
        {
            ValueLocal = (double)val;
           return SetVal.OK;
        }

        public SetVal SetValue(double val, UnitsType units)
        {
           ValueLocal = val;
           return SetVal.OK;
        }

        public SetVal SetValueDecimal(decimal val, UnitsType units)
        {
            decimal team = (decimal)val;
            ValueLocal = (double)team;
           return SetVal.OK;
        }

        public double GetValue(UnitsType units)
        {
            return ValueLocal;
        }

        public decimal GetValueDecimal(UnitsType units)
        {
            return (decimal)ValueLocal;
        }

        public SetVal SetMinimum(double minimum)
        {
            Min = minimum;
            return SetVal.OK;
        }

        public SetVal SetMinimumDecimal(decimal minimum)
        {
            Min = (double)minimum;
            return SetVal.OK;
        }

        public SetVal SetMaximum(double maximum)
        {
            Max = maximum;
            return SetVal.OK;
        }

        public SetVal SetMaximumDecimal(decimal maximum)
        {
            Max = (double)maximum;
            return SetVal.OK;
        }

        public SetVal SetMinimum(double minimum, UnitsType units)
        {
            Min = minimum;
            return SetVal.OK;
        }

        public SetVal SetMinimumDecimal(decimal minimum, UnitsType units)
        {
            Min = (double)minimum;
            return SetVal.OK;
        }

        public SetVal SetMaximum(double maximum, UnitsType units)
        {
            Max = maximum;
            return SetVal.OK;
        }

        public SetVal SetMaximumDecimal(decimal maximum, UnitsType units)
        {
            Max = (double)maximum;
            return SetVal.OK;
        }

        /// <summary>
        /// Only the size named by policySet changes, and PolicySet itself is left as it is. A
        /// policy other than Fine or Coarse changes nothing but still returns OK.
        /// </summary>
        public SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize)
        {
            if (policySet == IncrementPolicySet.Fine)
                FixedIncrementSizeFine = fixedIncrementSize;
            if (policySet == IncrementPolicySet.Coarse)
                FixedIncrementSizeCoarse = fixedIncrementSize;
            return SetVal.OK;
        }

        public SetVal SetIncrementSizeDecimal(IncrementPolicySet policySet, decimal fixedIncrementSize)
        {
            if (policySet == IncrementPolicySet.Fine)
                FixedIncrementSizeFine = (double)fixedIncrementSize;
            if (policySet == IncrementPolicySet.Coarse)
                FixedIncrementSizeCoarse = (double)fixedIncrementSize;
            return SetVal.OK;
        }

        public SetVal SetIncrementSize(IncrementPolicySet policySet, double fixedIncrementSize, UnitsType units)
        {
            if (policySet == IncrementPolicySet.Fine)
                FixedIncrementSizeFine = fixedIncrementSize;
            if (policySet == IncrementPolicySet.Coarse)
                FixedIncrementSizeCoarse = fixedIncrementSize;
            return SetVal.OK;
        }

        public SetVal SetIncrementSizeDecimal(IncrementPolicySet policySet, decimal fixedIncrementSize, UnitsType units)
        {
            if (policySet == IncrementPolicySet.Fine)
                FixedIncrementSizeFine = (double)fixedIncrementSize;
            if (policySet == IncrementPolicySet.Coarse)
                FixedIncrementSizeCoarse = (double)fixedIncrementSize;
            return SetVal.OK;
        }

        /// <summary>
        /// Returns 0 for any policy other than Fine or Coarse.
        /// </summary>
        public double GetIncrementSize(IncrementPolicySet policySet)
        {
            if (policySet == IncrementPolicySet.Fine)
                return FixedIncrementSizeFine;
            if (policySet == IncrementPolicySet.Coarse)
                return FixedIncrementSizeCoarse;
            return 0;
        }

        public decimal GetIncrementSizeDecimal(IncrementPolicySet policySet)
        {
            if (policySet == IncrementPolicySet.Fine)
                return (decimal)FixedIncrementSizeFine;
            if (policySet == IncrementPolicySet.Coarse)
                return (decimal)FixedIncrementSizeCoarse;
            return new decimal(0);
        }

        /// <summary>
        /// Mirrors Increment, including the clamping. With min -200, fine size 10 and value -190,
        /// Decrement(Fine, 5) computes -240 and stores -200.
        /// </summary>
        public SetVal Decrement(IncrementPolicySet policySet, long decrementAmount)
        {
            if (policySet == IncrementPolicySet.Fine)
                ValueLocal -= (FixedIncrementSizeFine * decrementAmount);
            if (policySet == IncrementPolicySet.Coarse)
                ValueLocal -= (FixedIncrementSizeCoarse * decrementAmount);
            return SetVal.OK;
        }

        /// <summary>
        /// The step is the size times the amount, and the result goes through ValueLocal. With fine
        /// size 10, value 95 and max 100, Increment(Fine, 3) computes 125 and stores 100. A
        /// negative amount moves the other way.
        /// </summary>
        public SetVal Increment(IncrementPolicySet policySet, long incrementAmount)
        {
            if (policySet == IncrementPolicySet.Fine)
                ValueLocal += (FixedIncrementSizeFine * incrementAmount);
            if (policySet == IncrementPolicySet.Coarse)
                ValueLocal += (FixedIncrementSizeCoarse * incrementAmount);
            return SetVal.OK;
        }

        /// <summary>
        /// Min is written before Max, so RangeChanged fires twice. Handlers of the first firing see
        /// the new minimum paired with the old maximum. The value is not re-clamped to the new
        /// range.
        /// </summary>
        public SetVal SetRange(double minimum, double maximum)
        {
            Min = minimum;
            Max = maximum;
            return SetVal.OK;
        }

        public SetVal SetRangeDecimal(decimal minimum, decimal maximum)
        {
            Min = (double)minimum;
            Max = (double)maximum;
            return SetVal.OK;
        }

        public SetVal SetRange(double minimum, double maximum, UnitsType units)
        {
            Min = minimum;
            Max = maximum;
            return SetVal.OK;
        }

        public SetVal SetRangeDecimal(decimal minimum, decimal maximum, UnitsType units)
        {
            Min = (double)minimum;
            Max = (double)maximum;
            return SetVal.OK;
        }

        public void GetRange(out double minimum, out double maximum)
        {
            minimum = Min;
            maximum = Max;
            return;
        }

        public void GetRangeDecimal(out decimal minimum, out decimal maximum)
        {
            minimum = (decimal)(Min);
            maximum = (decimal)(Max);
            return;
        }

        /// <summary>
        /// Range events fire before IncrementSizeChanged. Each step returns OK, so the combined
        /// result is OK too.
        /// </summary>
        public SetVal SetRangeAndSize(double minimum, double maximum, IncrementPolicySet policySet, double fixedIncrementSize)
        {
            SetRange(minimum, maximum);
            SetIncrementSize(policySet, fixedIncrementSize);
            return SetVal.OK;
        }

        public SetVal SetRangeAndSizeDecimal(decimal minimum, decimal maximum, IncrementPolicySet policySet, decimal fixedIncrementSize)
        {
            SetRangeDecimal(minimum, maximum);
            SetIncrementSizeDecimal(policySet, fixedIncrementSize);
            return SetVal.OK;
        }

        public SetVal SetRangeAndSize(double minimum, double maximum, IncrementPolicySet policySet, double fixedIncrementSize, UnitsType units)
        {
            SetRangeAndSize(minimum, maximum, policySet, fixedIncrementSize);
            return SetVal.OK;
        }

        public SetVal SetRangeAndSizeDecimal(decimal minimum, decimal maximum, IncrementPolicySet policySet, decimal fixedIncrementSize, UnitsType units)
        {
            SetRangeAndSizeDecimal(minimum, maximum, policySet, fixedIncrementSize);
            return SetVal.OK;
        }

        public SetVal SetAuto(bool auto)
        {
            this.m_Auto = auto;
            return SetVal.OK;
        }
        #endregion
        #region INumericSetting_Change more important than INumericParameter_Actual
        /// <summary>
        /// Formats with the formatter's current settings. For IncrementSize, the size shown follows
        /// PolicySet; if PolicySet is neither Fine nor Coarse, the result stays null. Attributes
        /// outside the listed cases return two empty strings.
        /// </summary>
        public string[] ToStrings(NumericAttribute whichAttribute)
        {
            string[] result = null;
            switch (whichAttribute)
            {
                case NumericAttribute.Default:
                    result = m_doubleFormatter.GetNumberString(0);
                    break;
                case NumericAttribute.Value:
                    result = m_doubleFormatter.GetNumberString(ValueLocal);
                    break;
                case NumericAttribute.Minimum:
                    result = m_doubleFormatter.GetNumberString(m_min);
                    break;
                case NumericAttribute.Maximum:
                    result = m_doubleFormatter.GetNumberString(m_max);
                    break;
                case NumericAttribute.IncrementSize:
                    if (this.m_policySet == IncrementPolicySet.Fine)
                        result = m_doubleFormatter.GetNumberString(FixedIncrementSizeFine);
                    if (this.m_policySet == IncrementPolicySet.Coarse)
                        result = m_doubleFormatter.GetNumberString(FixedIncrementSizeCoarse);
                    break;
                default:
                    {
                        string[] goofConvert = new string[] { "", "" };
                        result = goofConvert;
                    }
                    break;

            };
            return result;
        }
        /// <summary>
        /// Selects values the same way as the overload above. Each number goes through
        /// makeDispString, so the given prefix, mode and digits apply to this call only, and the
        /// formatter's own settings are restored afterwards.
        /// </summary>
        public string[] ToStrings(NumericAttribute whichAttribute, MetricPrefix prefix, RoundMode mode, int numDigits)
        {
            string[] result = null;
            switch (whichAttribute)
            {
                case NumericAttribute.Default:
                    result = makeDispString(prefix, mode, numDigits, 0);
                    break;
                case NumericAttribute.Value:
                    result = makeDispString(prefix, mode, numDigits, ValueLocal);
                    break;
                case NumericAttribute.Minimum:
                    result = makeDispString(prefix, mode, numDigits, m_min);
                    break;
                case NumericAttribute.Maximum:
                    result = makeDispString(prefix, mode, numDigits, m_max);
                    break;
                case NumericAttribute.IncrementSize:
                    if (this.m_policySet == IncrementPolicySet.Fine)
                        result = makeDispString(prefix, mode, numDigits, FixedIncrementSizeFine);
                    if (this.m_policySet == IncrementPolicySet.Coarse)
                        result = makeDispString(prefix, mode, numDigits, FixedIncrementSizeCoarse);
                    break;
                default:
                    {
                        string[] goofConvert = new string[] { "", "" };
                        result = goofConvert;
                    }
                    break;

            };
            return result;
        }
        public string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits)
        {
            return makeDispString(prefix, mode, numDigits, ValueLocal);
        }
        /// <summary>
        /// Keeps the formatter's current prefix and overrides only the rounding mode and the digit
        /// count.
        /// </summary>
        public string[] ToStrings(RoundMode mode, int numDigits)
        {
            return makeDispString(m_doubleFormatter.UnitsPrefix, mode, numDigits, ValueLocal);
        }

        /// <summary>
        /// Formats any number, not just the stored value, by passing the formatter's current
        /// settings back in as the temporary ones.
        /// </summary>
        public string[] ToStrings(double val)
        {
            return makeDispString(m_doubleFormatter.UnitsPrefix, m_doubleFormatter.RoundingMode, m_doubleFormatter.NumberDigits, val);
        }
        /// <summary>
        /// ShortName and LongName both return the text set through ShortLongName.
        /// </summary>
        public string ShortName { get { return m_name; } }
        public string LongName { get { return m_name; } }
        #endregion
        #region INumericParameter_Actual_LeastImportant
        /// <summary>
        /// Returns three entries: formatter entry 0 with a trailing space, entry 1 unchanged, and
        /// the unit name. ValueInTxt joins the same pieces with different spacing.
        /// </summary>
        public string[] ToStrings()
        {
            string[] number = m_doubleFormatter.GetNumberString(ValueLocal);
            string[] valueAndUnits = new string[] { number[0] + " ", number[1], UType.ToString() };
            return valueAndUnits;
        }
        #endregion

        #region private variables
        IncrementPolicySet m_policySet;
        double m_fixedIncrementSizeFine;
        double m_fixedIncrementSizeCoarse;
        bool m_Auto;
        string m_name;
        double m_min;
        double m_max;
        UnitsType m_uType;
        double m_valueLocal;
        double m_defaultVal;
        string m_valueInTxt;
        /// <summary>
        /// These backup slots are filled by backUpDoubleFormatter and read back by
        /// restoreDoubleFormatter. They hold the formatter settings that were active before a
        /// display override.
        /// </summary>
        MetricPrefix m_unitPrefixBackup;
		RoundMode m_roundingModeBackup;
		int m_numberDigitBackup;
		/// <summary>
		/// The number that the three-argument makeDispString formats. It is reset to ValueLocal
		/// after each use.
		/// </summary>
		double m_valToDisp;
		#endregion

        /// <summary>
        /// Fields are assigned directly, so no events fire and initVal is neither clamped nor
        /// rounded. An initVal outside min..max stays there until the next write. The policy, step
        /// sizes and formatter settings come from the arguments; Auto starts false.
        /// </summary>
        public FormatterNumberWithDispAttr(double initVal,double defaultVal, double min, double max, UnitsType uType, MetricPrefix unitPrefix, RoundMode roundingMode, int numberDigit,  IncrementPolicySet policySet, double fixedIncrementSizeFine, double fixedIncrementSizeCoarse, string name)
		{
			m_policySet = policySet;
			m_fixedIncrementSizeFine = fixedIncrementSizeFine;
			m_fixedIncrementSizeCoarse = fixedIncrementSizeCoarse;
            m_doubleFormatter.UnitsPrefix = unitPrefix;
			m_doubleFormatter.RoundingMode = roundingMode;
			m_doubleFormatter.NumberDigits = numberDigit;
			m_min = min;
			m_max = max;
			m_uType = uType;
			m_valueLocal = initVal;
			m_defaultVal = defaultVal;
			m_name = name;
			m_Auto = false;
			m_valueInTxt = initVal.ToString();
			m_valToDisp = m_valueLocal;
		}
		
		/// <summary>
		/// Rebuilds ValueInTxt from the first two formatter entries, a space and the unit name. It
		/// relies on GetNumberString returning at least two entries.
		/// </summary>
		private void setValUnderdoubleFormatter(double val)
		{
			string[] number = m_doubleFormatter.GetNumberString(val);
			m_valueInTxt = number[0] + number[1] + " " + UType.ToString();
		}
		/// <summary>
		/// Saves the current formatter settings, then installs the given ones. It must be paired
		/// with restoreDoubleFormatter. A second call before the restore would overwrite the saved
		/// originals with the temporary settings.
		/// </summary>
		private void backUpDoubleFormatter(MetricPrefix prefix, RoundMode mode, int numDigits)
		{
			m_unitPrefixBackup = m_doubleFormatter.UnitsPrefix;
			m_roundingModeBackup = m_doubleFormatter.RoundingMode;
			m_numberDigitBackup = m_doubleFormatter.NumberDigits;
			
            m_doubleFormatter.UnitsPrefix = prefix;
			m_doubleFormatter.RoundingMode = mode;
			m_doubleFormatter.NumberDigits = numDigits;
		}
		/// <summary>
		/// Scans from the end, so the most recently added matching wrapper is removed first, the
		/// same order delegate removal uses. Delegate Equals compares target and method, so a
		/// separately created but equal EventHandler still matches. With a null list, a null
		/// handler or no match, the list comes back unchanged.
		/// </summary>
		private static changeRequest_INumericParameter removeWrapped(changeRequest_INumericParameter list, EventHandler handler)
		{
			if (list == null || handler == null)
				return list;
			Delegate[] items = list.GetInvocationList();
			for (int i = items.Length - 1; i >= 0; i--)
			{
				if (handler.Equals(items[i].Target))
					return (changeRequest_INumericParameter)Delegate.Remove(list, items[i]);
			}
			return list;
		}
		private void restoreDoubleFormatter()
		{
			m_doubleFormatter.UnitsPrefix = m_unitPrefixBackup;
			m_doubleFormatter.RoundingMode = m_roundingModeBackup;
			m_doubleFormatter.NumberDigits = m_numberDigitBackup;
		}
		/// <summary>
		/// Stores val in m_valToDisp and hands off to the three-argument overload, which formats
		/// whatever that field holds.
		/// </summary>
		private string[] makeDispString(MetricPrefix prefix, RoundMode mode, int numDigits, double val)
		{
			m_valToDisp = val;
			return makeDispString(prefix, mode, numDigits);
		}
		private string[] makeDispString(MetricPrefix prefix, RoundMode mode, int numDigits)
		{
			// The order matters: the settings are swapped in before formatting and swapped back
			// right after, so the formatter's defaults survive the call. m_valToDisp is then reset
			// to the current value.
			backUpDoubleFormatter(prefix, mode, numDigits);
			string[] result = null;
			result = m_doubleFormatter.GetNumberString(m_valToDisp);
			restoreDoubleFormatter();
			m_valToDisp = ValueLocal;
			return result;
		}

        #region IDisposed2 Members

        public event EventHandler Disposed2;

        public bool Disposed
        {
            get { return false; }
        }
        #endregion

        #region IDefaultable Members

        /// <summary>
        /// Goes through ValueLocal, so the default is clamped to the current range, rounded into
        /// ValueInTxt, and raises ValueChanged.
        /// </summary>
        public void ResetToDefaults()
        {
            ValueLocal = m_defaultVal;
        }

        #endregion

        /// <summary>
        /// The signature for the raw events. Its second parameter is this file's EventArgs subtype,
        /// and that is what lets EventHandler instances be wrapped into it.
        /// </summary>
        public delegate void changeRequest_INumericParameter(object sender, ChangeRequestEventArgs_INumericParameter eventArg);
    }
	#endregion	
}
