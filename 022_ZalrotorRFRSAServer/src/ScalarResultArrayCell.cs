/*
 * Stores a resizable list of double results for one cell and exposes each index as its own scalar
 * result object. Values are kept in internal units and converted to the chosen base units on read,
 * and converted back from the caller's units on write. A list entry equal to
 * ScalarResult.InvalidValue marks that index as having no result. Per-index element objects are
 * created lazily, cached by index and forward every call to the owning cell. Status, time span and
 * change events belong to the cell, not to any single index.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{

    public class ScalarResultArrayCell : ResultCellBase, IScalarResultArray
    {
        private const string s_saveType = "ScalarResult";

        /// <summary>
        /// A lightweight view of one index of the parent array. It stores no value of its own, so
        /// any read or write through it acts on the parent's list at m_index.
        /// </summary>
        private class ScalarResultArrayElement : Zalrotor.RF.RSA.Shared.RemotableObject, IScalarResult, IResult, IDisposed2, IComparable
        {
            private ScalarResultArrayCell m_parent;
            private int m_index;

            public ScalarResultArrayElement(ScalarResultArrayCell parent, int index)
            {
                m_parent = parent;
                m_index = index;
            }

            /// <summary>
            /// Reads in the parent's current base units. If the index is out of range or holds
            /// InvalidValue, it returns InvalidValue.
            /// </summary>
            public double Value { get { return m_parent.GetValue(m_parent.m_baseUnits, m_index); } }
            public void Invalidate() { m_parent.Invalidate(m_index); }

            // Units determines what units [Baseunits] the value is returned as.
            public UnitsType BaseUnits { get { return m_parent.m_baseUnits; } }
            /// <summary>
            /// Base units are what values are shown and written in; internal units are what
            /// m_values stores. Both start equal and diverge only through SetUnits or
            /// SetDisplayAttributes.
            /// </summary>
            public UnitsType InternalUnits { get { return m_parent.m_internalUnits; } }
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan)
            { return m_parent.SetValue(val, timeSpan, m_parent.m_baseUnits, true, m_index); }
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units)
            { return m_parent.SetValue(val, timeSpan, units, true, m_index); }

            /// <summary>
            /// This override allow you to specify that only the measurement was calculated and
            /// the dependent results were not.
            /// </summary>
            /// <param name="val">The actual value of the result.</param>
            /// <param name="timeSpan">The acquisition time span of the result.</param>
            /// <param name="fullResults">Indicates whether dependent results were calculated.</param>
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, bool fullResults)
            { return m_parent.SetValue(val, timeSpan, m_parent.m_baseUnits, fullResults, m_index); }
            public SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units, bool fullResults)
            { return m_parent.SetValue(val, timeSpan, units, fullResults, m_index); }
            public double GetValue(UnitsType units) { return m_parent.GetValue(units, m_index); }

            /// <summary>
            /// Keeps the parent's units prefix but uses the rounding mode and digit count given
            /// here.
            /// </summary>
            public string[] ToStrings(RoundMode mode, int numDigits) { return m_parent.ToStrings(m_parent.m_formatter.UnitsPrefix, mode, numDigits, m_index); }

            public string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits)
            { return m_parent.ToStrings(prefix, mode, numDigits, m_index); }
            public string[] ToStrings() { return m_parent.ToStrings(m_index); }

            public double Convert(double val, UnitsType fromUnits, UnitsType toUnits) { return m_parent.Convert(val, fromUnits, toUnits); }

            /// <summary>
            /// The events forward to the parent's events, so a handler added through one element
            /// also fires when any other index changes.
            /// </summary>
            public event EventHandler ValueChanged { add { m_parent.ValueChanged += value; } remove { m_parent.ValueChanged -= value; } }
            public event EventHandler BaseUnitsChanged { add { m_parent.BaseUnitsChanged += value; } remove { m_parent.BaseUnitsChanged -= value; } }

            public ResultLimitInformation ResultInformation { get { return m_parent.m_resultInfo; } }
            /// <summary>
            /// Time span and the new-value count are the parent's, shared by every element.
            /// </summary>
            public AcquisitionTimeSpan TimeSpan { get { return m_parent.TimeSpan; } }
            /// <summary>
            /// Per-index status reports only None or Full, based on whether this index holds a
            /// valid value, regardless of the parent's Valid or Full status.
            /// </summary>
            public ResultStatus Status
            {
                get
                {
                    if (!m_parent.IsValid(m_index))
                        return ResultStatus.None;
                    else
                        return ResultStatus.Full;
                }
            }
            public ulong NewValueCount { get { return m_parent.NewValueCount; } }
            public event EventHandler TimeSpanChanged { add { m_parent.TimeSpanChanged += value; } remove { m_parent.TimeSpanChanged -= value; } }
            public event EventHandler StatusChanged { add { m_parent.StatusChanged += value; } remove { m_parent.StatusChanged -= value; } }

            public bool Disposed { get { return m_parent.Disposed; } }
            public event EventHandler Disposed2 { add { m_parent.Disposed2 += value; } remove { m_parent.Disposed2 -= value; } }

            /// <summary>
            /// A valid value joins number and units text, for example "1.5" and "dBm" into "1.5
            /// dBm". An invalid one gives "-- " and the units name.
            /// </summary>
            public override string ToString()
            {
                if (Status != Zalrotor.RF.RSA.Shared.ResultStatus.None)
                {
                    string[] values = ToStrings();
                    if (values == null)
                        return string.Empty;

                    return values[0] + " " + values[1];
                }
                else
                    return "-- " + AttributedEnum.ToString(BaseUnits);
            }

            #region IComparable Members

            /// <summary>
            /// Compares the raw Value of each side, each read in its own base units. A non-scalar
            /// argument counts as equal.
            /// </summary>
            public int CompareTo(object o)
            {
                IScalarResult scalarResult = o as IScalarResult;
                if (scalarResult == null)
                    return 0; // Uncomparable

                if (Value < scalarResult.Value)
                    return -1;
                else if (Value > scalarResult.Value)
                    return 1;

                return 0; // Equal
            }

            #endregion
        }

        private ResultLimitInformation m_resultInfo;
        private string m_resultName;
        private IUnitsConverter m_unitsConverter;

        /// <summary>
        /// One entry per index, in internal units; InvalidValue marks an empty slot.
        /// </summary>
        private List<double> m_values = new List<double>();

        private FormattedDoubleNumber m_formatter = new FormattedDoubleNumber();
        private UnitsType m_baseUnits = UnitsType.None;
        private UnitsType m_internalUnits = UnitsType.None;

        /// <summary>
        /// Cache of element views by index, filled by GetElement. Resizing the list leaves cached
        /// entries in place, so a view for a removed index reads as invalid until Clear disposes
        /// it.
        /// </summary>
        private Dictionary<int, ScalarResultArrayElement> m_elements = new Dictionary<int, ScalarResultArrayElement>();

        public ScalarResultArrayCell(InstrumentStateDatabase db, string cellName, UnitsType internalUnits)
            : base(db, cellName)
        {
            Initialize(internalUnits);
        }

        public ScalarResultArrayCell(InstrumentStateDatabase db, string cellName, ResultLimitInformation info)
            : base(db, cellName)
        {
            Initialize(info);
        }

        public override void SetUnitsPrefix(MetricPrefix prefix)
        {
            m_formatter.UnitsPrefix = prefix;
        }

        public override void SetRoundMode(RoundMode mode)
        {
            m_formatter.RoundingMode = mode;
        }

        /// <summary>
        /// Set the number of digits to round to when using the to string function.
        /// </summary>
        /// <param name="numDigits">number of digits</param>
        public override void SetNumberRoundingDigits(int numDigits)
        {
            m_formatter.NumberDigits = numDigits;
        }

        /// <summary>
        /// Clear runs after the base disposal, so the cached element views are disposed as well.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Clear();
        }

        public virtual void AddElement(double val)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_values.Add(val);
            }
        }

        /// <summary>
        /// Removes the last value only; on an empty list it does nothing.
        /// </summary>
        public virtual void RemoveElement()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_values.Count > 0)
                {
                    m_values.RemoveAt(m_values.Count - 1);
                }
            }
        }

        public void InitializeDynamicUnits(IUnitsConverter converter)
        {
            m_unitsConverter = converter;
        }

        /// <summary>
        /// Changes base units and formatting without converting stored values or raising a change
        /// event. The internal units stay as set at construction.
        /// </summary>
        public override void SetDisplayAttributes(DisplayAttributes attr)
        {
            SetDisplayAttributes(attr.ShortName, attr.LongName);
            m_resultName = attr.LongName;
            m_formatter.UnitsPrefix = attr.UnitsPrefix;
            m_formatter.RoundingMode = attr.RoundingMode;
            m_formatter.NumberDigits = attr.NumberRoundingDigits;
            m_baseUnits = attr.BaseUnits;
        }

        public DisplayAttributes GetDisplayAttributes()
        {
            return new DisplayAttributes(ShortName, LongName, m_baseUnits, m_formatter.UnitsPrefix,
                            m_formatter.RoundingMode, m_formatter.NumberDigits);
        }

        /// <summary>
        /// Only the display units change; stored values stay in internal units and are converted on
        /// each read. That is why a value change is also signalled.
        /// </summary>
        public virtual void SetUnits(UnitsType units)
        {
            ChangeReason changed;
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_baseUnits != units)
                {
                    m_baseUnits = units;
                    NewValue();  // An Instrument must call NewValue
                    // Combines the shared ValueChanged reason with this class's private bit so
                    // listeners to either event are told.
                    changed = ChangeReason.ValueChanged | (ChangeReason)changeReason.BaseUnitsChanged;
                    this.Changed(changed);
                }
            }
        }

        /// <summary>
        /// Writes nothing for the cell as a whole; per-index output goes through the overload
        /// taking an index and prefix.
        /// </summary>
        public override void Save(CellArchive archive, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat)
        {
        }

        /// <summary>
        /// Writes one index as a result element. With prefix "Ch1" and result name "Power", the
        /// display name becomes "Ch1:Power", and that name remains set after the call.
        /// </summary>
        public void Save(CellArchive archive, Zalrotor.RF.RSA.Shared.SaveSubset saveWhat, int index, string elementPrefix)
        {
            this.SetDisplayAttributes((elementPrefix + ":" + m_resultName));
            base.Save(archive, saveWhat);

            // The value is written in base units with XmlConvert, which formats it independently
            // of culture. WriteEndElement then closes the innermost element open on the writer.
            archive.Writer.WriteElementString(ValueElementName, XmlConvert.ToString(GetValue(m_baseUnits, index)));
            archive.Writer.WriteElementString(UnitsElementName, m_baseUnits.ToString());

            archive.Writer.WriteEndElement();
        }

        /// <summary>
        /// Returns the same cached view on every call for an index. The index is not checked
        /// against Count, so a view may refer to a slot that does not exist yet.
        /// </summary>
        public IScalarResult GetElement(int index)
        {
            IScalarResult element = null;

            using (ISDB.BeginImplicitTransaction())
            {
                if (!m_elements.ContainsKey(index))
                {
                    ScalarResultArrayElement newElement = new ScalarResultArrayElement(this, index);
                    m_elements.Add(index, newElement);
                    element = newElement;
                }
                else
                {
                    element = m_elements[index];
                }
            }

            return element;
        }

        public int Count
        {
            get
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    return m_values.Count;
                }
            }

            // Growing pads with InvalidValue and shrinking drops from the end. For example, Count
            // 3 set to 5 adds two invalid entries; 5 set to 2 calls RemoveRange(2, 3).
            set
            {
                using (ISDB.BeginImplicitTransaction())
                {
                    if (value > m_values.Count)
                    {
                        // Adding elements
                        int additionalElements = value - m_values.Count;
                        for (int i = 0; i < additionalElements; ++i)
                        {
                            m_values.Add(ScalarResult.InvalidValue);
                        }
                    }
                    else if (value < m_values.Count)
                    {
                        // Removing elements
                        int removedElements = m_values.Count - value;
                        m_values.RemoveRange(m_values.Count - removedElements, removedElements);
                    }
                }
            }
        }

        /// <summary>
        /// Empties the values and disposes and forgets every cached element view, so later
        /// GetElement calls create new ones.
        /// </summary>
        public void Clear()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                m_values.Clear();

                foreach (KeyValuePair<int, ScalarResultArrayElement> node in m_elements)
                {
                    node.Value.Dispose();
                }

                m_elements.Clear();
            }
        }

        /// <summary>
        /// Acts only if the cell's status is not already None. It then marks every index invalid,
        /// sets status None and raises ValueChanged once.
        /// </summary>
        public override void Invalidate()
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (this.Status != Shared.ResultStatus.None)
                {
                    for (int i = 0; i < m_values.Count; ++i)
                    {
                        m_values[i] = ScalarResult.InvalidValue;
                    }

                    SetStatus(ResultStatus.None);
                    Changed(ChangeReason.ValueChanged);
                }
            }
        }

        /// <summary>
        /// The ValueChanged event is posted when the value of the result changes.  Even
        /// if the result is invalidated, but a new value is not calculated, this event is
        /// not posted.  Note: This event is a WS event.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add { addEvent(value, ChangeReason.ValueChanged); }
            remove { removeEvent(value, ChangeReason.ValueChanged); }
        }

        public event EventHandler BaseUnitsChanged
        {
            add { addEvent(value, (ChangeReason)changeReason.BaseUnitsChanged); }
            remove { removeEvent(value, (ChangeReason)changeReason.BaseUnitsChanged); }
        }

        #region Private Methods

        /// <summary>
        /// If info or its attributes are null, units stay None, the result info stays null and the
        /// formatter keeps its defaults. Unlike the units overload, this one does not add the
        /// Results save subset.
        /// </summary>
        private void Initialize(ResultLimitInformation info)
        {
            m_cellType = s_saveType;
            Savable = false;

            if (info != null && info.ResultAttributes != null)
            {
                m_resultInfo = info;
                m_formatter.UnitsPrefix = info.ResultAttributes.UnitsPrefix;
                m_formatter.RoundingMode = info.ResultAttributes.RoundingMode;
                m_formatter.NumberDigits = info.ResultAttributes.NumberRoundingDigits;
                m_internalUnits = info.ResultAttributes.BaseUnits;
                m_baseUnits = info.ResultAttributes.BaseUnits;
                m_resultName = info.ResultAttributes.LongName;
            }
        }

        /// <summary>
        /// Both units start equal, so no conversion happens until SetUnits changes the base units.
        /// </summary>
        private void Initialize(UnitsType internalUnits)
        {
            m_cellType = s_saveType;
            Savable = false;

            m_internalUnits = internalUnits;
            m_baseUnits = internalUnits;
            SaveSubsetMembership |= SaveSubset.Results;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Returns the value unchanged when there is no converter or the units already match.
        /// Converter exceptions are not caught here.
        /// </summary>
        protected double ConvertIn(double x, UnitsType units)
        {
            if (m_unitsConverter != null && units != m_internalUnits)
                return (double)m_unitsConverter.Convert(RSAMath.SafeConvert(x), units, m_internalUnits);
            return x;
        }

        /// <summary>
        /// NaN values pass through unconverted. If the converter throws, the internal-unit value is
        /// returned as is.
        /// </summary>
        protected double ConvertOut(double x, UnitsType units)
        {
            if (!double.IsNaN(x) && m_unitsConverter != null && units != m_internalUnits)
            {
                try
                {
                    return (double)m_unitsConverter.Convert(RSAMath.SafeConvert(x), m_internalUnits, units);
                }
                catch
                {
                    return x;
                }
            }
            return x;
        }

        /// <summary>
        /// Out-of-range or empty slots give InvalidValue without any conversion.
        /// </summary>
        protected virtual double GetValue(UnitsType units, int index)
        {
            if (IsValid(index))
            {
                return ConvertOut(m_values[index], units);
            }
            return ScalarResult.InvalidValue;
        }

        /// <summary>
        /// Returns NotSet for a bad index or an unchanged value, and in those cases the status,
        /// time span and events stay untouched. A real change updates the cell-wide status, stores
        /// the converted value and raises ValueChanged.
        /// </summary>
        protected virtual SetVal SetValue(double val, AcquisitionTimeSpan timeSpan, UnitsType units, bool fullResults, int index)
        {
            SetVal result = SetVal.NotSet;
            using (ISDB.BeginImplicitTransaction())
            {
                if (ValidIndex(index))
                {
                    double newVal = ConvertIn(val, units);
                    // The comparison happens after conversion, so writing the same quantity in
                    // other units still counts as unchanged.
                    if (m_values[index] != newVal)
                    {
                        SetStatus(fullResults ? ResultStatus.Full : ResultStatus.Valid);
                        NewValue();  // Set value changed.
                        m_values[index] = newVal;
                        SetAcquisitionTimeSpan(timeSpan);
                        Changed(ChangeReason.ValueChanged);
                        result = SetVal.Set;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Text pair for an empty slot: a dash marker and the base units name.
        /// </summary>
        private string[] InvalidStrings { get { return new String[] { "-- ", AttributedEnum.ToString(m_baseUnits) }; } }
        private bool ValidIndex(int index) { return index >= 0 && index < m_values.Count; }
        /// <summary>
        /// Returns the underlying dependency independent units.  Useful if someone does not want to get
        /// a dependency on Convert.
        /// </summary>
        protected UnitsType BaseUnits { get { return this.m_baseUnits; } }
        protected UnitsType InternalUnits { get { return m_internalUnits; } }

        /// <summary>
        /// Uses a temporary formatter so the cell's own prefix, rounding and digits are left
        /// unchanged.
        /// </summary>
        protected virtual string[] ToStrings(MetricPrefix prefix, RoundMode mode, int numDigits, int index)
        {
            string[] result = null;
            using (ISDB.BeginImplicitTransaction())
            {
                if (IsValid(index))
                {
                    FormattedDoubleNumber formatter = new FormattedDoubleNumber();
                    formatter.UnitsPrefix = prefix;
                    formatter.RoundingMode = mode;
                    formatter.NumberDigits = numDigits;
                    result = formatter.GetNumberString(GetValue(m_baseUnits, index), m_baseUnits);
                }
                else result = InvalidStrings;
            }

            return result;
        }

        /// <summary>
        /// Uses the cell's formatter, so output follows SetUnitsPrefix, SetRoundMode and
        /// SetNumberRoundingDigits.
        /// </summary>
        protected virtual string[] ToStrings(int index)
        {
            string[] result;

            using (ISDB.BeginImplicitTransaction())
            {
                result = null;
                if (IsValid(index))
                {
                    if (m_formatter != null)
                        result = m_formatter.GetNumberString(GetValue(m_baseUnits, index), m_baseUnits);
                    else
                        result = InvalidStrings;
                }
                else
                    result = InvalidStrings;
            }
            return result;
        }

        protected double Convert(double val, UnitsType fromUnits, UnitsType toUnits)
        {
            double result = val;
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_unitsConverter != null && !double.IsNaN(val))
                {
                    decimal temp = m_unitsConverter.Convert(RSAMath.SafeConvert(val), fromUnits, toUnits);
                    if (temp == decimal.MaxValue)    // To be used if the Convert fails.
                        return ScalarResult.InvalidValue;
                    result = (double)temp;
                }
            }
            return result;
        }

        /// <summary>
        /// Clears one slot only: it leaves status unchanged and raises no event.
        /// </summary>
        protected void Invalidate(int index)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (ValidIndex(index))
                {
                    m_values[index] = ScalarResult.InvalidValue;
                }
            }
        }

        /// <summary>
        /// Valid means the index is in range and its entry is not InvalidValue.
        /// </summary>
        protected virtual bool IsValid(int index)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                if (ValidIndex(index))
                {
                    return !(m_values[index] == ScalarResult.InvalidValue);
                }
                return false;
            }
        }

        #endregion

        #region Flags

        /// <summary>
        /// This private flag is bit 5 (value 32) and is cast into ChangeReason to tag base-unit
        /// changes.
        /// </summary>
        [Flags]
        private enum changeReason
        {
            /// <summary>
            /// The units changed.
            /// </summary>
            BaseUnitsChanged = 1 << 5,
        }

        #endregion
    }
}
