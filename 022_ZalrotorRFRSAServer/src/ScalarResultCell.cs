/*
 * Stores a single double result in its internal units and hands it out in its base units,
 * converting through an optional IUnitsConverter. Writers go through the SetValue overloads to
 * SetValueInternal: the input is converted to internal units, and only a value that differs
 * updates the status (Valid or PreviewValid), the new-value count and ValueChanged. The time span
 * is set every time. Readers use Value or GetValue, which call ConvertOut. ConvertOut converts
 * only Valid or PreviewValid, non-NaN values. ToStrings and ToString format the value, or "--"
 * with the unit name when it is not valid. Internal units are fixed when the cell is built, while
 * base units can later be changed by SetUnits or SetDisplayAttributes.
 */
using System;
using System.Text;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    public class ScalarResultCell : 
        ResultCellBase,
        IScalarResult
    {
        private const string s_saveType = "ScalarResult";
        
        private double m_value;
        private FormattedDoubleNumber m_formatter = new FormattedDoubleNumber();

        private UnitsType m_baseUnits = UnitsType.None;
        private UnitsType m_internalUnits = UnitsType.None;
        private IUnitsConverter m_unitsConverter;
        private string m_unitsSuffix;

        [Flags()]
        private enum changeReason
        {
            ValueChanged = 0x000002,
            LimitResultChanged = 0x000020,
            BaseUnitsChanged = 0x000040
        }

        /// <summary>
        /// The base constructor already stores info and sets the display names. This class's own
        /// private Initialize then copies the formatting and units.
        /// </summary>
        public ScalarResultCell(InstrumentStateDatabase db, string name, ResultLimitInformation info)
            : base(db, name, info)
        {
            this.Initialize(info);
        }

        public ScalarResultCell(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            this.Initialize((ResultLimitInformation)null);
        }

        public ScalarResultCell(InstrumentStateDatabase db, string name, UnitsType internalUnits)
            : base(db, name)
        {
            this.Initialize(internalUnits);
        }

        private void Initialize(ResultLimitInformation info)
        {
            this.m_cellType = s_saveType;
            this.m_value = Zalrotor.RF.RSA.Shared.ScalarResult.InvalidValue;
            // Adds Subset7 to whatever save subsets the base class already set, rather than
            // replacing them.
            this.SaveSubsetMembership |= SaveSubset.Subset7;
            if (info != null)
            {
                if (info.ResultAttributes != null)
                {
                    this.m_formatter.UnitsPrefix = info.ResultAttributes.UnitsPrefix;
                    this.m_formatter.RoundingMode = info.ResultAttributes.RoundingMode;
                    this.m_formatter.NumberDigits = info.ResultAttributes.NumberRoundingDigits;
                    // Both units start out equal, so no conversion happens until base units are
                    // changed and a converter is supplied.
                    this.m_internalUnits = info.ResultAttributes.BaseUnits;
                    this.m_baseUnits = info.ResultAttributes.BaseUnits;
                }
            }
        }

        private void Initialize(UnitsType internalUnits)
        {
            this.m_cellType = s_saveType;
            this.m_value = Zalrotor.RF.RSA.Shared.ScalarResult.InvalidValue;
            this.m_internalUnits = internalUnits;
            this.m_baseUnits = internalUnits;
            this.SaveSubsetMembership |= SaveSubset.Subset7;
        }

        /// <summary>
        /// Until this is called, m_unitsConverter is null and every conversion passes values
        /// through unchanged.
        /// </summary>
        public void InitializeDynamicUnits(IUnitsConverter unitsConverter)
        {
            this.m_unitsConverter = unitsConverter;
        }

        /// <summary>
        /// Only base units change here, so stored values keep their meaning and are converted on
        /// the way out. Unlike SetUnits, no change notification is raised.
        /// </summary>
        public override void SetDisplayAttributes(DisplayAttributes attr)
        {
            this.SetDisplayAttributes(attr.ShortName, attr.LongName);
            this.m_formatter.UnitsPrefix = attr.UnitsPrefix;
            this.m_formatter.RoundingMode = attr.RoundingMode;
            this.m_formatter.NumberDigits = attr.NumberRoundingDigits;
            //don't set internal units: attr.BaseUnits;
            this.m_baseUnits = attr.BaseUnits;
        }

        public DisplayAttributes GetDisplayAttributes()
        {
            return new DisplayAttributes(ShortName, LongName, m_baseUnits, m_formatter.UnitsPrefix, m_formatter.RoundingMode, m_formatter.NumberDigits);
        }

        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);

            // Value is written in base units, through the same conversion that readers see.
            archive.Writer.WriteElementString(ValueElementName, XmlConvert.ToString(this.Value));
            archive.Writer.WriteElementString(UnitsElementName, this.BaseUnits.ToString());
        }

        /// <summary>
        /// Returns the value in base units; an Invalid or Disabled value comes back raw, with no
        /// conversion.
        /// </summary>
        public double Value
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return this.GetValue(this.m_baseUnits);
                }
            }
        }

        public override void SetUnitsPrefix(MetricPrefix prefix)
        {
            this.m_formatter.UnitsPrefix = prefix;
        }

        public override void SetRoundMode(RoundMode mode)
        {
            this.m_formatter.RoundingMode = mode;
        }

        public override void SetNumberRoundingDigits(int numDigits)
        {
            this.m_formatter.NumberDigits = numDigits;
        }

        public event EventHandler ValueChanged
        {
            add
            {
                this.addEvent(value, ChangeReason.ValueChanged);
            }
            remove
            {
                this.removeEvent(value, ChangeReason.ValueChanged);
            }
        }

        public override void Invalidate()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Read-only cells and cells that are already Invalid are left as they are.
                if (!ReadOnly && (Status != ResultStatus.Invalid))
                {
                    // Sets the status to Invalid, which resets the time span and raises
                    // StatusChanged together with ValueChanged. The stored value is reset
                    // afterwards and raises ValueChanged a second time only if it differed.
                    base.Invalidate();
                    if (m_value != Zalrotor.RF.RSA.Shared.ScalarResult.InvalidValue)
                    {
                        m_value = Zalrotor.RF.RSA.Shared.ScalarResult.InvalidValue;
                        this.NewValue();
                        this.Changed(ChangeReason.ValueChanged);
                    }
                }
            }
        }

        public UnitsType BaseUnits
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return this.m_baseUnits;
                }
            }
        }

        /// <summary>
        /// Runs with no transaction. The value is not touched, but its base-unit reading changes,
        /// so the new-value count goes up and ValueChanged is raised together with Change2, the
        /// reason BaseUnitsChanged listens for.
        /// </summary>
        public virtual void SetUnits(UnitsType units)
        {
            if (m_baseUnits != units)
            {
                m_baseUnits = units;
                this.NewValue();
                ChangeReason never = ChangeReason.ValueChanged | ChangeReason.Change2;
                this.Changed(never);
            }
        }

        public event EventHandler BaseUnitsChanged
        {
            add
            {
                this.addEvent(value, ChangeReason.Change2);
            }
            remove
            {
                this.removeEvent(value, ChangeReason.Change2);
            }
        }

        /// <summary>
        /// The overloads that take no units use the current base units. Those that take no
        /// fullResults flag pass true, so the result becomes Valid rather than PreviewValid.
        /// </summary>
        public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return this.SetValueInternal(val, timeSpan, this.m_baseUnits, true);
            }
        }

        public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return this.SetValueInternal(val, timeSpan, units, true);
            }
        }

        public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, bool fullResults)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return this.SetValueInternal(val, timeSpan, this.m_baseUnits, fullResults);
            }
        }

        /// <summary>
        /// The suffix is appended to the units string in ToStringsImplementation; null means no
        /// suffix.
        /// </summary>
        public virtual void SetUnitsSuffix(string suffix)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_unitsSuffix = suffix;
            }
        }

        public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units, bool fullResults)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return this.SetValueInternal(val, timeSpan, units, fullResults);
            }
        }

        public double GetValue(UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                return this.ConvertOut(m_value, units);
            }
        }

        /// <summary>
        /// Keeps the current units prefix and overrides only the rounding mode and digit count. A
        /// fresh formatter is used, so the stored formatting stays unchanged.
        /// </summary>
        public string[] ToStrings(RoundMode mode, int numDigits)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if(this.m_formatter != null)
                {
                    return this.ToStrings(this.m_formatter.UnitsPrefix, mode, numDigits);                
                }

                return null;
            }
        }

        public virtual string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits)
        {
            FormattedDoubleNumber formattedDouble = new FormattedDoubleNumber();
            formattedDouble.UnitsPrefix = prefix;
            formattedDouble.RoundingMode = mode;
            formattedDouble.NumberDigits = numDigits;

            return this.ToStringsImplementation(formattedDouble);
        }
        public override string[] ToStrings()
        {
            return this.ToStringsImplementation(this.m_formatter);
        }

        /// <summary>
        /// A standalone helper that is unrelated to the stored value. NaN, or having no converter,
        /// returns the input as it is. Unlike ConvertOut, it ignores status and lets converter
        /// exceptions propagate.
        /// </summary>
        public double Convert(double val, UnitsType fromUnits, UnitsType toUnits)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                double result = val;
                if (m_unitsConverter != null && !double.IsNaN(val))
                {
                    result = (double)m_unitsConverter.Convert(RSAMath.SafeConvert(val), fromUnits, toUnits);
                }

                return result;
            }
        }

        public override string ToString()
        {
            // Both Valid and Disabled take this branch. A Disabled result gets {"--", units} from
            // ToStrings, plus any suffix.
            if (this.Status != ResultStatus.Invalid)
            {
                string[] d = this.ToStrings();
                if (d == null)
                {
                    return string.Empty;
                }
                else
                {
                    return d[0] + " " + d[1];
                }
            }
            string unitstring = "";
            if (this.BaseUnits != UnitsType.None)
            {
                unitstring = " " + AttributedEnum.ToString(this.BaseUnits);
            }
            // An Invalid result with base units None shows just "--", with no trailing space.
            return "--" + unitstring;
        }

        /// <summary>
        /// Converts from the caller's units into internal units. Exceptions are not caught, and NaN
        /// is passed to the converter.
        /// </summary>
        private double ConvertIn(double x, UnitsType units)
        {
            if (this.m_unitsConverter != null && units != this.m_internalUnits)
            {
                return (double)this.m_unitsConverter.Convert(RSAMath.SafeConvert(x), units, this.m_internalUnits);
            }
            return x;
        }
        private double ConvertOut(double x, UnitsType units)
        {
            // Only a non-NaN value whose status is neither Disabled nor Invalid is converted;
            // otherwise the raw stored value is returned.
            if ((!double.IsNaN(x) && (Status != ResultStatus.Disabled)) && (Status != ResultStatus.Invalid))
            {
                double result;
                if (this.m_unitsConverter != null && units != this.m_internalUnits)
                {
                    try
                    {
                        result = (double)this.m_unitsConverter.Convert(RSAMath.SafeConvert(x), this.m_internalUnits, units);
                    }
                    catch
                    {
                        // If the conversion fails, the value comes back unconverted, still in
                        // internal units.
                        return x;
                    }
                    return result;
                }
                return x;
            }
            return x;
        }

        private SetVal SetValueInternal(double val, AcquisitionTimeSpan timeSpan, UnitsType units, bool fullResults)
        {
            // Read-only cells reject the write before anything else happens, so the time span is
            // not touched either.
            if (this.ReadOnly)
            {
                return SetVal.LogicLockoutFail;
            }

            SetVal updated = SetVal.Not_Modified;
            double newVal = this.ConvertIn(val, units);
            // The compare is done after conversion. For example, storing 5 when 5 is already held
            // returns Not_Modified and leaves the status alone, even if fullResults differs. Only
            // the time span is updated.
            if (m_value != newVal)
            {
                SetStatus(fullResults ? ResultStatus.Valid : ResultStatus.PreviewValid);
                NewValue();
                this.m_value = newVal;
                this.Changed(ChangeReason.ValueChanged);
                updated = SetVal.Updated;
            }
            // Runs whether or not the value changed, so repeated identical values still refresh
            // the acquisition time.
            this.SetAcquisitionTimeSpan(timeSpan);
            return updated;
        }
        private string[] ToStringsImplementation(FormattedDoubleNumber formatter)
        {
            string[] retval; 
            using (ISDB.BeginImplicitTransaction())
            {
                retval = null;
                // A Disabled or Invalid status falls through to the "--" placeholder with the base
                // unit name.
                if ((this.Status == ResultStatus.Valid) || (this.Status == ResultStatus.PreviewValid))
                {
                    if(formatter != null)
                    {
                        retval  = formatter.GetNumberString(this.ConvertOut(this.m_value, this.m_baseUnits), this.m_baseUnits);
                    }
                }
                else
                {
                    retval = new string[] { "--", AttributedEnum.ToString(this.m_baseUnits) };
                }

                if (retval != null)
                {
                    // The suffix goes only on the second element, which holds the units text, and
                    // only when the formatter returned at least two elements.
                    if ((retval.Length > 1) && (m_unitsSuffix != null))
                    {
                        retval[1] += m_unitsSuffix;
                    }
                }

                return retval;
            }
        }

    }
}
