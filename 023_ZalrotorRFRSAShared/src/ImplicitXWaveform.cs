using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Waveform whose X values are implied by a start, a stop and the number of points.
    /// </summary>
    [System.Serializable]
    public class ImplicitXWaveform : WaveformBase
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public ImplicitXWaveform() { }

        /// <summary>
        /// initializing constructor
        /// </summary>
        /// <param name="capacity">number of WaveformPoints to allocate</param>
        /// <param name="minMax">whether to keep the valid min as well as max of the Y value</param>
        public ImplicitXWaveform(int capacity, bool minMax) : base(capacity, minMax) { }

        /// <summary>
        /// setup to the X axis using the WaveformBase XUnits
        /// </summary>
        /// <param name="start">X value for sample zero</param>
        /// <param name="stop">X value for last sample</param>
        public void SetXScaling(double start, double stop)
        {
            SetXScaling(start, stop, XUnits);
        }

        /// <summary>
        /// setup to the X axis 
        /// </summary>
        /// <param name="start">X value for sample zero</param>
        /// <param name="stop">X value for last sample</param>
        /// <param name="units">Original units of start and stop parameters</param>
        public void SetXScaling(double start, double stop, UnitsType units)
        {
            if ((start == stop) && (Count != 0))
                throw new System.ArgumentException("range cannot be zero");
            // A zero range is accepted while the waveform is empty, so scaling can be set before
            // any points exist.
            m_xRange = ConvertX(stop - start, units, XUnitsInternal);
            m_xOffset = ConvertX(start, units, XUnitsInternal);

            // Scaling becomes valid only once Count is above 1, since spacing divides by Count -
            // 1.
            recomputeScaling();
        }

        public override void GetXRange(out double min, out double max)
        {
            // Max is offset plus range, so a start of 10 and a stop of 30 give a range of 20 and
            // read back as 10 and 30.
            min = ConvertOutX(m_xOffset);
            max = ConvertOutX(m_xRange + m_xOffset);
        }

        /// <summary>
        /// clone the waveform
        /// </summary>
        /// <remarks>SEE ALSO: the IWaveformInternal.CloneInternal method</remarks>
        /// <returns>clone as an IWaveform</returns>
        public override IWaveform Clone()
        {
            return new ImplicitXWaveform(this);
        }
        /// <summary>
        /// clone the waveform.
        /// Same as Clone except it returns an internal Waveform type
        /// </summary>
        /// <returns>a clone of another ImplicitXWaveform</returns>
        public override IWaveformInternal CloneInternal()
        {
            return new ImplicitXWaveform(this);
        }

        /// <summary>
        /// write to an XmlWriter.
        /// Base class is responsible for all other elements of waveform.
        /// This writes the XStart and XStop elements followed by the Y values
        /// (maximum, then minimum when min values are kept).
        /// </summary>
        /// <param name="writer">XmlWriter to write out</param>
        public override void Save(System.Xml.XmlWriter writer)
        {
            // The base writes its elements first, and Restore reads in the same order, so the two
            // must stay in step.
            base.Save(writer);

            double start, stop;
            GetXRange(out start, out stop);
            writer.WriteElementString(s_xstartElement, System.Xml.XmlConvert.ToString(start));
            writer.WriteElementString(s_xstopElement, System.Xml.XmlConvert.ToString(stop));

            for (int i = 0; i < Count; i++)
            {
                WaveformPoint p = this[i];
                writer.WriteElementString(ArrayItemElementName, FormatYValue(p.yMaximum));
                // With MinMax each point writes two items, maximum then minimum, so 3 points give
                // 6 items.
                if (MinMax) writer.WriteElementString(ArrayItemElementName, FormatYValue(p.yMinimum));
            }
        }
        /// <summary>
        /// read from an xmlReader.
        /// Base class is responsible for all other elements of waveform.
        /// This reads the XStart and XStop elements followed by the Y values
        /// (maximum, then minimum when min values are kept).
        /// </summary>
        /// <param name="reader">XmlReader to read from</param>
        /// <returns>true if successful</returns>
        public override bool Restore(System.Xml.XmlReader reader)
        {
            // Units are captured before base.Restore so the loaded values can be converted back to
            // the units the caller had.
            UnitsType xUnits = XUnits;
            UnitsType yUnits = YUnits;

            //read local attributes 
            base.Restore(reader);
            
            bool wfmSuccess = false;

            double xstart = System.Xml.XmlConvert.ToDouble(reader.ReadElementString(s_xstartElement));
            double xstop = System.Xml.XmlConvert.ToDouble(reader.ReadElementString(s_xstopElement));

            // An end element straight after XStop means a saved empty waveform, which still counts
            // as a successful restore.
            if (reader.NodeType == XmlNodeType.EndElement)
            {
                //no Ys in the node.
                SetCount(0);
                wfmSuccess = true;
            }
            else if (XmlHelpers.SkipToElement(reader, ArrayItemElementName))
            {
                WaveformPoint p = WaveformPoint.Invalid;

                // Y's
                int i = 0;
                while (true)
                {
                    reader.MoveToContent();
                    if (!XmlHelpers.AtElement(reader, ArrayItemElementName))
                        break;

                    // Each pass consumes one maximum, and with MinMax also one minimum, matching
                    // the order that Save writes.
                    p.yMaximum = System.Xml.XmlConvert.ToSingle(reader.ReadElementString(ArrayItemElementName));

                    if (MinMax)
                        p.yMinimum = System.Xml.XmlConvert.ToSingle(reader.ReadElementString(ArrayItemElementName));
                    // Points are added by index starting at zero, so the final count equals the
                    // number of points read.
                    SetPoint(i, p);
                    i++;
                }

                // Scaling is set only after all points are read, because its validity depends on
                // Count.
                SetXScaling(xstart, xstop);
                wfmSuccess = true;
                SetXUnits(xUnits); //force conversion if needed
                SetYUnits(yUnits); //force conversion if need be
            }
            return wfmSuccess;
        }

        protected override void Init(int capacity, bool minMax)
        {
            base.Init(capacity, minMax);
            m_scalingValid = false;
        }

        public void cloneScaling(double xRange, double xOffset, bool valid)
        {
            m_xRange = xRange;
            m_xOffset = xOffset;
            m_scalingValid = valid;
            // Setting the count to 0 makes xPerPoint and pointPerX see a mismatch and recompute
            // the scaling on next use.
            m_scalingCount = 0; // will cause recompute to happen.
            recomputeScaling();
        }

        protected override void copyFrom(WaveformBase wfmBase, bool copyUnits)
        {
            base.copyFrom(wfmBase, copyUnits);
            ImplicitXWaveform src = wfmBase as ImplicitXWaveform;
            if (src != null)
                cloneScaling(src.XRange, src.XOffset, src.ScalingValid);
        }

        protected override double getXValueFromIndex(int index)
        {
            if (index < 0)
                throw new System.IndexOutOfRangeException("Index below zero");
            if (index > Count - 1)
                throw new System.IndexOutOfRangeException("Index above allowed range");
            if (!m_scalingValid)
                throw new System.IndexOutOfRangeException("Invalid index - x scaling not valid");
            // For example, offset 100, range 50 and 11 points give a spacing of 5, so index 4 maps
            // to 120.
            return (((double)index) * xPerPoint() + m_xOffset);
        }
        protected override bool getLastOfContiguousFromIndex(int index)
        {
            return false;
        }
        protected override int getIndexFromXValue(double x)
        {
            if ((!m_scalingValid) || (Count == 0))
                throw new System.IndexOutOfRangeException("Invalid index");
            // The result is rounded to the nearest point; anything past the last point returns -1.
            // Below-range values are not clamped.
            int i = (int)(RSAMath.Round((x - m_xOffset) * pointPerX()));
            if (i > Count - 1)
                i = -1;
            return i;
        }
        protected override bool getMidPointX(out double midX)
        {
            if ((!m_scalingValid) || (Count == 0))
            {
                midX = 0;
                return false;
            }
          
            // The midpoint comes from range and offset alone, independent of the point spacing.
            midX = m_xOffset + m_xRange / 2.0;
            return true;
        }
    
        public bool ScalingValid
        {
            [System.Diagnostics.DebuggerStepThrough]
            get  { return m_scalingValid; }
        }

        public override System.Nullable<double> XIncrement
        {
            get
            {
                // This is called before the validity check because it may recompute the scaling
                // and set m_scalingValid.
                double pointSpacing = xPerPoint();
                if (m_scalingValid)
                    return pointSpacing;
                else
                    return new System.Nullable<double>();
            }
        }
        public override bool EquallySpacedX { get { return true; } }
        public double XRange
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return m_xRange; }
        }
        public double XOffset
        {
            [System.Diagnostics.DebuggerStepThrough]
            get  { return m_xOffset; }
        }

        private double xPerPoint()
        {
            // The cache is keyed on Count, so adding or removing points triggers a recompute on
            // the next access.
            if ((m_scalingCount != Count) || (!m_scalingValid))
                recomputeScaling();
            return m_xPerPoint;
        }
        private double pointPerX()
        {
            if ((m_scalingCount != Count) || (!m_scalingValid))
                recomputeScaling();
            return m_pointPerX;
        }
        private void recomputeScaling()
        {
            m_scalingValid = false;
            if (Count > 1)
            {
                double ctm1 = (double)(Count - 1);
                // only compute point spacings if count is valid and there has been a time assigned.
                if (ctm1 > 0)
                    m_xPerPoint = m_xRange / ctm1;
                else
                    m_xPerPoint = 0.0;
                // A zero range leaves pointPerX at 0, so every X maps to index 0.
                if (m_xRange != 0)
                        m_pointPerX = ((double)ctm1) / m_xRange;
                else
                    m_pointPerX = 0.0;
                m_scalingValid = true;
            }
            // The count is recorded even when scaling stays invalid, so 0 or 1 points do not
            // recompute on every call.
            m_scalingCount = Count; // assume that synching to the count is enough.
        }
        
        protected ImplicitXWaveform(ImplicitXWaveform wfm) : base (wfm) {}

        private static string s_xstartElement = "XStart";
        private static string s_xstopElement = "XStop";

        private double m_xRange;
        private double m_xOffset;
        private double m_pointPerX;
        private double m_xPerPoint;
        private bool m_scalingValid;
        private int m_scalingCount;
    }
}
