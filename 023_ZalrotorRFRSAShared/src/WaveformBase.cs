using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Stores data for a three dimensional waveform.  Handles conversion of units.  Supports both single
    /// values per point and a min-max value per point.
    /// </summary>
    [System.Serializable]
    public abstract class WaveformBase : IWaveformInternal, IWaveform
    {
        /// <summary>
        /// Initializes a WaveformBase
        /// </summary>
        public WaveformBase()
        {
            // Zero points and single values per point; SetCount(0) allocates an empty Y array.
            Init(0, false);
        }

        /// <summary>
        /// Initializes a WaveformBase
        /// </summary>
        /// <param name="capacity">Number of points in this waveform.</param>
        /// <param name="minMax">True if each point is min-max, false if singlevalue per.</param>
        public WaveformBase(int capacity, bool minMax)
        {
            Init(capacity, minMax);
        }

        /// <summary>
        /// Determines if this wavforms points are min-max or single values
        /// </summary>
        public bool MinMax
        {
            get { return m_minMax; }
        }

        /// <summary>
        /// Accesses a point on the waveform.
        /// </summary>
        /// <param name="index">Zero-based index to point of interest.</param>
        /// <returns>A WaveformPoint</returns>
        /// <seealso cref="WaveformPoint"/>
        /// <seealso cref="GetPoint"/>
        public virtual WaveformPoint this[int index]
        {
            get
            {
                WaveformPoint pt;

                try
                {
                    // Values come back in internal units and are converted to the external units
                    // chosen with SetXUnits and SetYUnits.
                    pt = this.GetPointInternal(index);

                    pt.x = ConvertOutX(pt.x);
                    pt.yMaximum = this.ConvertOutY(pt.yMaximum);
                    if (this.m_minMax)
                    {
                        pt.yMinimum = ConvertOutY(pt.yMinimum);
                    }
                    else
                    {
                        // Single-value waveforms keep no minimum array, so the minimum mirrors the
                        // maximum.
                        pt.yMinimum = pt.yMaximum;
                    }
                }
                catch (System.Exception)
                {
                    // Any failure, such as a negative or too-large index or a converter exception,
                    // gives Invalid instead of throwing.
                    pt = WaveformPoint.Invalid;
                }
                return pt;
            }
        }

        /// <summary>
        /// Accesses a point on the waveform
        /// </summary>
        /// <param name="index">Zero-based index to point of interest.</param>
        /// <param name="xUnits">The units to order to return x in.</param>
        /// <param name="yUnits">The units to order to return y in.</param>
        /// <returns>A WaveformPoint</returns>
        public WaveformPoint GetPoint(int index, UnitsType xUnits, UnitsType yUnits)
        {
            WaveformPoint pt;
            try
            {
                pt = this.GetPointInternal(index);

                pt.x = ConvertOutX(pt.x, xUnits);
                pt.yMaximum = ConvertOutY(pt.yMaximum, yUnits);
                if (this.m_minMax)
                {
                    pt.yMinimum = ConvertOutY(pt.yMinimum, yUnits);
                }
                else
                {
                    pt.yMinimum = pt.yMaximum;
                }
            }
            catch (System.Exception)
            {
                // As with the indexer, failures give Invalid; the units passed here are used only
                // for this call.
                pt = WaveformPoint.Invalid;
            }
            return pt;
        }

        /// <summary>
        /// Used to retrieve the number of points in this waveform.
        /// </summary>
        /// <value>The number of points in this waveform.</value>
        public int Count
        {
            get { return m_count; }
        }

        /// <summary>
        /// Accessors for the Unit types being used.
        /// </summary>
        /// <value>The Y-axis units this waveform is using.</value>
        public UnitsType YUnits
        {
            get { return m_yUnitsExternal; }
        }

        /// <summary>
        /// Accessors for the Unit types being used.
        /// </summary>
        /// <value>The X-axis units this waveform is using.</value>
        public UnitsType XUnits
        {
            get { return m_xUnitsExternal; }
        }


        public virtual Nullable<Double> XIncrement
        {
            // Null means no fixed step is reported; derived classes may override this.
            get { return null; }
        }

        /// <summary>
        /// Calculates the Range of Y values in the waveform.
        /// </summary>
        /// <param name="min">Minimum Y value in waveform.</param>
        /// <param name="max">Maximum Y value in waveform.</param>
        public void GetYRange(out float min, out float max)
        {
            min = float.PositiveInfinity;
            max = float.NegativeInfinity;
            bool bMaxFound = false;
            bool bMinFound = false;
            float y;
            if (this.m_minMax)
            {
                for (int i = 0; i < this.m_count; ++i)
                {
                    y = m_yMaximum[i];
                    // Sentinel entries are skipped; NaN is not filtered here, though IsValid
                    // treats NaN as invalid.
                    if (y != WaveformPoint.InvalidValue)
                    {
                        //we must check out existing min-max because they may not be the first non-null instances
                        max = (max < y) ? y : max;
                        bMaxFound = true;
                    }
                }
                for (int i = 0; i < this.m_count; ++i)
                {
                    y = m_yMinimum[i];
                    if (y != WaveformPoint.InvalidValue)
                    {
                        min = (min > y) ? y : min;
                        bMinFound = true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < this.m_count; ++i)
                {
                    y = m_yMaximum[i];
                    if (y != WaveformPoint.InvalidValue)
                    {
                        max = (max < y) ? y : max;
                        min = (min > y) ? y : min;
                        bMaxFound = bMinFound = true;
                    }
                }
            }
            if (bMinFound)
            {
                // Range is found in internal units and converted once at the end; an all-invalid
                // or empty waveform reports InvalidValue for both ends.
                min = ConvertOutY(min);
            }
            else
            {
                min = WaveformPoint.InvalidValue;
            }
            if (bMaxFound)
            {
                max = ConvertOutY(max);
            }
            else
            {
                max = WaveformPoint.InvalidValue;
            }
        }

        /// <summary>
        /// Retrieves the closest point to the supplied x value.
        /// </summary>
        /// <param name="x">The value of x to get the point for.</param>
        /// <returns>The closest WaveformPoint to x</returns>
        public WaveformPoint GetClosestPoint(double x)
        {
            // A -1 index from an invalid x makes the indexer catch the failure and return Invalid.
            return this[GetIndexOfClosestPoint(x)];
        }

        /// <summary>
        /// Retrieves the index of the closest point to the supplied x value.
        /// </summary>
        /// <param name="x">The value of x to get the point for.</param>
        /// <returns>The index of the closest point to x.  -1 if x is invalid.</returns>
        public int GetIndexOfClosestPoint(double x)
        {
            return getIndexFromXValue(ConvertInX(x));
        }

        /// <summary>
        /// Returns the mid point of the waveform.  The mid point is the point with
        /// an x value closest to zero.  The index is also returned.
        /// </summary>
        /// <param name="index">The index of the mid point.</param>
        /// <returns>The mid point of the waveform.  WaveformPoint.Invalid if there is no mid point.</returns>
        public WaveformPoint GetMidPoint(out int index)
        {
            double midX;
            if (this.getMidPointX(out midX))
            {
                index = getIndexFromXValue(midX);

                return this[index];
            }
            else
            {
                index = -1;
                return WaveformPoint.Invalid;
            }
        }

        /// <summary>
        /// Converts a single X value from one set of units to another.
        /// </summary>
        /// <param name="x">The value to convert.</param>
        /// <param name="fromUnits">The current unit of the value.</param>
        /// <param name="toUnits">The unit type to convert the value to.</param>
        /// <returns>The converted X value.</returns>
        public double ConvertX(double x, UnitsType fromUnits, UnitsType toUnits)
        {
            return InternalConvertX(x, fromUnits, toUnits);
        }

        public float ConvertY(float y, UnitsType unitsFrom, UnitsType unitsTo)
        {
            float newY = y;
            // No conversion without a converter, when the units match, or when y is the sentinel,
            // so invalid markers pass through unchanged.
            if (m_yUnitsConverter != null && unitsFrom != unitsTo && y != WaveformPoint.InvalidValue)
            {
                newY = (float)m_yUnitsConverter.Convert(RSAMath.SafeConvert(y), unitsFrom, unitsTo);
            }
            return newY;
        }

        /// <summary>
        /// Copies all data from source into this waveform.
        /// </summary>
        /// <param name="source">The source waveform to copy from.</param>
        public void CopyFrom(IWaveform source)
        {
            // Units are copied from the source; a source that is not a WaveformBase throws
            // ArgumentException.
            doCopyFrom(source, true);
        }

        /// <summary>
        /// Sets the Y-axis units this waveform will be returning.
        /// </summary>
        /// <param name="units">The units to set this waveform to.</param>
        public void SetYUnits(UnitsType units)
        {
            // Stored values are unchanged; only later reads are converted to these units.
            m_yUnitsExternal = units;
        }

        /// <summary>
        /// Sets the X-axis units this waveform will be returning.
        /// </summary>
        /// <param name="units">The units to set this waveform to.</param>
        public void SetXUnits(UnitsType units)
        {
            this.m_xUnitsExternal = units;
        }

        /// <summary>
        /// Set whether this is a min-max trace or not.  Will commit memory and copy existing trace values
        /// if turning from not min-max to being min-max.
        /// </summary>
        /// <param name="minMax">True if this will now store min-max values, false if it will only store single values.</param>
        public void SetMinMax(bool minMax)
        {
            if (this.m_minMax != minMax)
            {
                this.m_minMax = minMax;
                if (minMax)
                {
                    // SetCount with the same count allocates the minimum array; its entries are
                    // then copied from the maximums.
                    SetCount(this.Count);
                    System.Array.Copy(m_yMaximum, m_yMinimum, this.m_count);
                }
            }
        }

        /// <summary>
        /// Change the number of points stored in this waveform.  Will not cause memory commit but will reduce capacity
        /// to the specified count.
        /// </summary>
        /// <param name="capacity">The number of points to use.</param>
        public virtual void SetCapacity(int capacity)
        {
            // Arrays only grow, and growing replaces the array without copying, so values held
            // before the growth are lost.
            if (m_yMaximum == null || m_yMaximum.Length < capacity)
            {
                m_yMaximum = new float[capacity];
            }

            // The minimum array is allocated only for min-max waveforms.
            if (this.m_minMax)
            {
                if (m_yMinimum == null || m_yMinimum.Length < capacity)
                {
                    m_yMinimum = new float[capacity];
                }
            }
        }

        /// Invalidates all points in waveform, retaining the current waveform size
        public void Invalidate()
        {
            for (int i = 0; i < Count; ++i)
            {
                // SetPoint converts the sentinel through ConvertInY, which leaves it unchanged
                // because ConvertY skips InvalidValue.
                SetPoint(i, WaveformPoint.Invalid);
            }
        }

        public virtual string FormatYValue(double y)
        {
            return System.Xml.XmlConvert.ToString(y);
        }

        public UnitsType YUnitsInternal
        {
            get
            {
                return m_yUnitsInternal;
            }
            set
            {
                // Setting the internal units also resets the external units to match, so a
                // SetYUnits made earlier is lost.
                m_yUnitsInternal = m_yUnitsExternal = value;
            }
        }

        public void InitializeDynamicYUnits(IUnitsConverter unitsConverter, UnitsType internalUnits)
        {
            m_yUnitsConverter = unitsConverter;
            // Internal and external units start out equal, so no conversion happens until
            // SetYUnits changes the external side.
            m_yUnitsExternal = m_yUnitsInternal = internalUnits;
        }

        public UnitsType XUnitsInternal
        {
            get
            {
                return m_xUnitsInternal;
            }
            set
            {
                m_xUnitsInternal = m_xUnitsExternal = value;
            }
        }

        public void InitializeDynamicXUnits(IUnitsConverter unitsConverter, UnitsType internalUnits)
        {
            m_xUnitsConverter = unitsConverter;
            m_xUnitsExternal = m_xUnitsInternal = internalUnits;
        }

        public void CopyFromInternal(IWaveform source)
        {
            // Internal copy: keeps this waveform's units and converts source Y values into its
            // internal Y units when they differ.
            doCopyFrom(source, false);
        }

        /// <summary>
        /// Retrieves a point an index.  No unit conversions are applied.
        /// </summary>
        /// <param name="index">Zero-based index to point.</param>
        /// <returns>The requested WaveformPoint</returns>
        protected WaveformPoint GetPointInternal(int index)
        {
            WaveformPoint pt = WaveformPoint.Invalid;

            // An empty waveform returns Invalid for any index, even a negative one; the indexer
            // and GetPoint then convert it, and the sentinel passes through unchanged.
            if (this.m_count == 0)
            {
                // Do not allow access to empty trace.
                return pt;
            }

            // Only the upper bound is checked; a negative index fails in the array access.
            if (index >= this.m_count)
            {
                throw new System.IndexOutOfRangeException("index >= count");
            }

            pt.x = this.getXValueFromIndex(index);
            pt.yMaximum = m_yMaximum[index];
            if (this.m_minMax)
            {
                pt.yMinimum = m_yMinimum[index];
            }
            else
            {
                pt.yMinimum = pt.yMaximum;
            }
            pt.LastOfContiguous = this.getLastOfContiguousFromIndex(index);
            return pt;
        }

        protected abstract double getXValueFromIndex(int index);

        protected abstract bool getLastOfContiguousFromIndex(int index);

        protected double ConvertInX(double x)
        {
            return InternalConvertX(x, m_xUnitsExternal, m_xUnitsInternal);
        }

        protected double ConvertOutX(double x)
        {
            return InternalConvertX(x, m_xUnitsInternal, m_xUnitsExternal);
        }

        protected double ConvertOutX(double x, UnitsType units)
        {
            return InternalConvertX(x, m_xUnitsInternal, units);
        }

        protected float ConvertInY(float y)
        {
            return ConvertY(y, m_yUnitsExternal, m_yUnitsInternal);
        }

        protected float ConvertOutY(float y)
        {
            return ConvertY(y, m_yUnitsInternal, m_yUnitsExternal);
        }


        protected double ConvertOutY(double y)
        {
            double newVal = y;
            // Unlike the float overload, this does not skip the sentinel value.
            if (m_yUnitsConverter != null && m_yUnitsInternal != m_yUnitsExternal)
            {
                newVal = (double)m_yUnitsConverter.Convert(RSAMath.SafeConvert(y), m_yUnitsInternal, m_yUnitsExternal);
            }
            return newVal;
        }

        protected float ConvertOutY(float y, UnitsType units)
        {
            return ConvertY(y, m_yUnitsInternal, units);
        }

        public IUnitsConverter YUnitsConverter
        {
            get { return m_yUnitsConverter; }
        }

        public IUnitsConverter XUnitsConverter
        {
            get { return m_xUnitsConverter; }
        }

        public float[] YMinimums
        {
            get { return m_yMinimum; }
        }

        public float[] YMaximums
        {
            get { return m_yMaximum; }
        }

        protected WaveformBase(WaveformBase wfm)
        {
            // Copies the units too, so a clone reads values the same way as its source.
            copyFrom(wfm, true);
        }

        private void doCopyFrom(IWaveform source, bool copyUnits)
        {
            WaveformBase wfb = source as WaveformBase;

            if (wfb != null)
            {
                copyFrom(wfb, copyUnits);
            }
            else
            {
                throw new System.ArgumentException("Invalid source waveform type");
            }
        }

        /// <summary>
        /// Converts from one x units types to another.
        /// </summary>
        /// <param name="x">The value to convert.</param>
        /// <param name="unitsFrom">The current unit type of the value.</param>
        /// <param name="unitsTo">The unit type to convert the value to.</param>
        /// <returns>The converted x value.</returns>
        protected double InternalConvertX(double x, UnitsType unitsFrom, UnitsType unitsTo)
        {
            double newVal = x;
            // The sentinel x passes unchanged, so invalid positions stay recognizable after
            // conversion.
            if (m_xUnitsConverter != null && unitsFrom != unitsTo && x != WaveformPoint.InvalidValue)
            {
                newVal = (double)m_xUnitsConverter.Convert(RSAMath.SafeConvert(x), unitsFrom, unitsTo);
            }
            return newVal;
        }

        /// <summary>
        /// Restores a unit type from an xml reader.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="elementName"></param>
        /// <returns></returns>
        private UnitsType RestoreUnitsHelper(XmlReader reader, string elementName)
        {
            string unitString = reader.ReadElementString(elementName);
            object type = ISDBHelpers.GetEnumFromString(typeof(UnitsType), unitString);

            // An unknown unit name falls back to UnitsType.None rather than throwing.
            if ((type != null))
            {
                return (UnitsType)type;
            }
            else
            {
                return UnitsType.None;
            }
        }

        #region IWaveformInternal Members

        public void setMinMax(bool minMax)
        {
            // Sets the flag only; unlike SetMinMax it never allocates the minimum array.
            m_minMax = minMax;
        }

        public void setUnits(UnitsType yUnitsInternal, UnitsType yUnitsExternal, IUnitsConverter yUnitsConverter, UnitsType xUnitsInternal, UnitsType xUnitsExternal, IUnitsConverter xUnitsConverter)
        {
            m_yUnitsInternal = yUnitsInternal;
            m_yUnitsExternal = yUnitsExternal;
            m_yUnitsConverter = yUnitsConverter;
            m_xUnitsInternal = xUnitsInternal;
            m_xUnitsExternal = xUnitsExternal;
            m_xUnitsConverter = xUnitsConverter;
        }

        public abstract IWaveform Clone();

        public abstract IWaveformInternal CloneInternal();

        public void setYMax(int index, float y)
        {
            m_yMaximum[index] = y;
        }

        public void setYMin(int index, float y)
        {
            m_yMinimum[index] = y;
        }

        public virtual void SetCount(int count)
        {
            SetCapacity(count);
            // SetCapacity never shrinks arrays, so m_count can be below the array length; readers
            // must use Count, not Length.
            m_count = count;
        }

        public virtual void SetPoint(int index, WaveformPoint point)
        {
            // Writes to an empty waveform are silently ignored.
            if (this.m_count == 0)
            {
                // Do not allow setting of empty trace.
                return;
            }

            if (index >= this.m_count)
            {
                throw new System.IndexOutOfRangeException("index >= count");
            }
            // Input is taken in external units and stored in internal units.
            m_yMaximum[index] = ConvertInY(point.yMaximum);
            if (this.m_minMax)
            {
                m_yMinimum[index] = ConvertInY(point.yMinimum);
            }
        }

        public abstract bool EquallySpacedX { get; }

        #endregion

        protected virtual void Init(int capacity, bool minMax)
        {
            this.m_minMax = minMax;
            // Sets the min-max flag first so SetCount also allocates the minimum array when
            // needed.
            this.SetCount(capacity);
        }

        protected virtual void copyFrom(WaveformBase wfm, bool copyUnits)
        {
            // Copying onto itself would pass the same array to Array.Copy; it is skipped.
            if (object.ReferenceEquals(this, wfm))
            {
                return;
            }

            bool minMax = wfm.MinMax;
            // setMinMax does not allocate the minimum array; the SetCount call below allocates it.
            this.setMinMax(minMax);

            bool copyMax = true;
            bool copyMin = minMax;

            int count = wfm.Count;

            if (copyUnits)
            {
                this.setUnits(wfm.YUnitsInternal, wfm.YUnits, wfm.YUnitsConverter, wfm.XUnitsInternal, wfm.XUnits, wfm.XUnitsConverter);
            }
            else //convert units if necessary
            {
                UnitsType mine = this.YUnitsInternal;
                UnitsType other = wfm.YUnitsInternal;
                if (mine != other)
                {
                    // Sizes both arrays before the converting writes.
                    this.SetCount(count);
                    copyMax = false;
                    //convert!
                    for (int i = 0; i < count; ++i)
                    {
                        // The sentinel passes through ConvertY unchanged.
                        this.setYMax(i, ConvertY(wfm.YMaximums[i], other, mine));
                    }
                    if (copyMin)
                    {
                        copyMin = false;
                        for (int i = 0; i < count; ++i)
                        {
                            this.setYMin(i, ConvertY(wfm.YMinimums[i], other, mine));
                        }
                    }
                }
            }
            if (copyMax)
            {
                this.SetCount(count);
                // Copies only the first count entries; extra capacity in either array is ignored.
                System.Array.Copy(wfm.YMaximums, this.YMaximums, count);
            }
            if (copyMin)
            {
                this.SetCount(count);
                System.Array.Copy(wfm.YMinimums, this.YMinimums, count);
            }
        }

        public virtual void Save(System.Xml.XmlWriter writer)
        {
            //save the Y Units first and then the x units

            writer.WriteElementString(s_yUnitsInternal, this.YUnitsInternal.ToString());
            // Element order must match Restore, which reads these six elements in this exact
            // sequence.
            writer.WriteElementString(s_xUnitsInternal, this.XUnitsInternal.ToString());
            writer.WriteElementString(s_yUnitsExternal, this.YUnits.ToString());
            writer.WriteElementString(s_xUnitsExternal, this.XUnits.ToString());
            writer.WriteElementString(s_minMaxElement, XmlConvert.ToString(this.MinMax));
            writer.WriteElementString(s_numPointsElement, this.Count.ToString());
        }

        public virtual bool Restore(System.Xml.XmlReader reader)
        {
            UnitsType yUnitsInternal = RestoreUnitsHelper(reader, s_yUnitsInternal);
            UnitsType xUnitsInternal = RestoreUnitsHelper(reader, s_xUnitsInternal);
            m_yUnitsExternal = RestoreUnitsHelper(reader, s_yUnitsExternal);
            m_xUnitsExternal = RestoreUnitsHelper(reader, s_xUnitsExternal);

            Boolean minMax = XmlConvert.ToBoolean(reader.ReadElementString(s_minMaxElement));
            int numPoints = XmlConvert.ToInt32(reader.ReadElementString(s_numPointsElement));

            // Allocation happens before the unit check, so a rejected restore still leaves this
            // waveform resized.
            SetCount(numPoints);
            if (this.m_xUnitsInternal == xUnitsInternal && this.m_yUnitsInternal == yUnitsInternal)
            {
                // SetMinMax after SetCount allocates the minimum array when the waveform switches
                // to min-max.
                SetMinMax(minMax);
            }
            else
            {
                // Internal units are fixed by the waveform type; a saved trace with different
                // internal units is rejected rather than converted.
                throw new InvalidOperationException("Invalid trace type being restored from");
            }
            return true;
        }

        private IUnitsConverter m_yUnitsConverter;
        private IUnitsConverter m_xUnitsConverter;
        //defaults at none
        private UnitsType m_yUnitsExternal = UnitsType.None;
        private UnitsType m_yUnitsInternal = UnitsType.None;
        private UnitsType m_xUnitsExternal = UnitsType.None;
        private UnitsType m_xUnitsInternal = UnitsType.None;

        //min/max storage
        private bool m_minMax = false;
        /// <summary>
        /// Valid length of the Y arrays, which may be longer than this.
        /// </summary>
        private int m_count = 0;
        /// <summary>
        /// This is NOT kept track of if the waveform is not min/max.  It is only used
        /// in the case that the waveform is.
        /// </summary>
        private float[] m_yMinimum = null;
        private float[] m_yMaximum = null;

        /// <summary>
        /// Name of Y element to serialize
        /// </summary>
        protected static string ArrayItemElementName = "y";

        private static string s_minMaxElement = "MinMax";
        private static string s_xUnitsInternal = "InternalXUnits";
        private static string s_yUnitsInternal = "InternalYUnits";
        private static string s_xUnitsExternal = "XUnits";
        private static string s_yUnitsExternal = "YUnits";
        private static string s_numPointsElement = "Count";

        protected abstract int getIndexFromXValue(double x);
        public abstract void GetXRange(out double min, out double max);
        protected abstract bool getMidPointX(out double midX);
    }
}
