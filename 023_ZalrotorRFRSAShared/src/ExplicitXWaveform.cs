/*
 * Stores a waveform's points with one x value each, in an array m_x of internal-unit values that
 * runs index for index beside the y arrays WaveformBase keeps. SetCapacity and SetPoint call the
 * base first and then grow or fill m_x, so m_x stays at least as long as Count. Lookups by index,
 * by x, and for the range or midpoint scan m_x rather than working x out from a start and step, so
 * they hold for any spacing or order. Save writes each point as an x element and one or two y
 * items, and Restore reads that same sequence back.
 */
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A waveform whose points each carry their own x value (e.g. a mask segment or a CCDF
    /// curve). SetPoint stores x as well as y; x values are expected in increasing order.
    /// </summary>
    [System.Serializable]
    public class ExplicitXWaveform : WaveformBase
    {
        public ExplicitXWaveform() { }

        public ExplicitXWaveform(int capacity, bool minMax) : base(capacity, minMax) { }

        protected ExplicitXWaveform(ExplicitXWaveform wfm) : base(wfm) { }

        public override IWaveform Clone()
        {
            return new ExplicitXWaveform(this);
        }

        public override IWaveformInternal CloneInternal()
        {
            return new ExplicitXWaveform(this);
        }

        /// <summary>
        /// Each point's x comes from m_x, so callers must not derive x from a start and a step.
        /// </summary>
        public override bool EquallySpacedX { get { return false; } }

        public override void SetCapacity(int capacity)
        {
            base.SetCapacity(capacity);
            // Unlike the y arrays, the x values are kept when the array grows.
            if (m_x == null || m_x.Length < capacity)
            {
                // m_x only grows, and a smaller capacity leaves it as it is. For example, length
                // 10 and SetCapacity(16) gives 16 slots: the first 10 are copied and the other 6
                // are 0.
                double[] x = new double[capacity];
                if (m_x != null)
                    System.Array.Copy(m_x, x, m_x.Length);
                m_x = x;
            }
        }

        public override void SetPoint(int index, WaveformPoint point)
        {
            // The base stores the y values first. x is written only when index is below Count as
            // it stands after that call, and it is converted from external to internal units, so
            // m_x[index] must already exist through SetCapacity.
            base.SetPoint(index, point);
            if (index < Count)
            {
                m_x[index] = ConvertInX(point.x);
            }
        }

        /// <summary>
        /// Adds the offsets (in internal units) to every x and y value.
        /// </summary>
        public void Offset(double xOffset, float yOffset)
        {
            // Every point's x is shifted. A y value equal to WaveformPoint.InvalidValue is skipped
            // so it stays marked invalid, and minimums are changed only when MinMax is set. For
            // example, x 100 with xOffset 5 becomes 105.
            for (int i = 0; i < Count; i++)
            {
                m_x[i] += xOffset;
                if (YMaximums[i] != WaveformPoint.InvalidValue)
                    setYMax(i, YMaximums[i] + yOffset);
                if (MinMax && YMinimums[i] != WaveformPoint.InvalidValue)
                    setYMin(i, YMinimums[i] + yOffset);
            }
        }

        public override void GetXRange(out double min, out double max)
        {
            // An empty waveform returns InvalidValue for both, with no conversion. Otherwise the
            // first point seeds min and max and every point is scanned, so unordered x still
            // works: {3, 1, 2} gives 1 and 3, which are then converted to external units.
            min = max = WaveformPoint.InvalidValue;
            for (int i = 0; i < Count; i++)
            {
                double x = m_x[i];
                if (i == 0 || x < min) min = x;
                if (i == 0 || x > max) max = x;
            }
            if (Count > 0)
            {
                min = ConvertOutX(min);
                max = ConvertOutX(max);
            }
        }

        public override void Save(XmlWriter writer)
        {
            // base.Save writes first. Each point is then read through the indexer in external
            // units and written as an x element, followed by its y maximum and, only when MinMax
            // is set, its y minimum. Restore expects this order.
            base.Save(writer);
            for (int i = 0; i < Count; i++)
            {
                WaveformPoint p = this[i];
                writer.WriteElementString(s_xElement, XmlConvert.ToString(p.x));
                writer.WriteElementString(ArrayItemElementName, FormatYValue(p.yMaximum));
                if (MinMax) writer.WriteElementString(ArrayItemElementName, FormatYValue(p.yMinimum));
            }
        }

        public override bool Restore(XmlReader reader)
        {
            // The units in effect before the call are kept here and put back after the points are
            // read, whatever base.Restore set.
            UnitsType xUnits = XUnits;
            UnitsType yUnits = YUnits;

            base.Restore(reader);
            // Points are read in external units saved with them, as Save wrote them.
            WaveformPoint p = WaveformPoint.Invalid;
            int i = 0;
            // Reading stops at Count or at the first element that is not an x, and SetCount then
            // cuts Count down to the points actually read. Without MinMax, the minimum is set
            // equal to the maximum.
            while (i < Count)
            {
                reader.MoveToContent();
                if (!XmlHelpers.AtElement(reader, s_xElement))
                    break;
                p.x = XmlConvert.ToDouble(reader.ReadElementString(s_xElement));
                p.yMaximum = XmlConvert.ToSingle(reader.ReadElementString(ArrayItemElementName));
                p.yMinimum = MinMax ? XmlConvert.ToSingle(reader.ReadElementString(ArrayItemElementName)) : p.yMaximum;
                SetPoint(i, p);
                i++;
            }
            SetCount(i);
            SetXUnits(xUnits);
            SetYUnits(yUnits);
            return true;
        }

        protected override void copyFrom(WaveformBase wfmBase, bool copyUnits)
        {
            // After the base copy, x values are copied only from another ExplicitXWaveform that is
            // not this object; any other source leaves m_x as it was. Capacity is grown to the
            // source's Count first so the copy fits.
            base.copyFrom(wfmBase, copyUnits);
            ExplicitXWaveform src = wfmBase as ExplicitXWaveform;
            if (src != null && !object.ReferenceEquals(src, this))
            {
                SetCapacity(src.Count);
                System.Array.Copy(src.m_x, m_x, src.Count);
            }
        }

        protected override double getXValueFromIndex(int index)
        {
            // Returns the stored x in internal units, and throws for any index outside 0 to Count
            // - 1.
            if (index < 0 || index > Count - 1)
                throw new System.IndexOutOfRangeException("Index out of range");
            return m_x[index];
        }

        protected override bool getLastOfContiguousFromIndex(int index)
        {
            return false;
        }

        /// <summary>
        /// The index of the point whose x is closest to x (internal units); -1 when empty.
        /// </summary>
        protected override int getIndexFromXValue(double x)
        {
            // A linear scan over all points, so order doesn't matter. On a tie the first index
            // wins, because only a strictly smaller distance replaces it: for m_x {0, 10, 20} and
            // x 5 the distances are 5, 5 and 15, so the result is 0.
            int best = -1;
            double bestDistance = double.MaxValue;
            for (int i = 0; i < Count; i++)
            {
                double d = System.Math.Abs(m_x[i] - x);
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = i;
                }
            }
            return best;
        }

        protected override bool getMidPointX(out double midX)
        {
            // An empty waveform gives false with midX 0. Otherwise the result is halfway between
            // the smallest and the largest x, not the first and the last: {2, 8, 4} gives 5, in
            // internal units.
            if (Count == 0)
            {
                midX = 0;
                return false;
            }
            double min = m_x[0], max = m_x[0];
            for (int i = 1; i < Count; i++)
            {
                if (m_x[i] < min) min = m_x[i];
                if (m_x[i] > max) max = m_x[i];
            }
            midX = (min + max) / 2.0;
            return true;
        }

        /// <summary>
        /// The element name used for each point's x in Save and looked for in Restore.
        /// </summary>
        private static string s_xElement = "x";

        /// <summary>
        /// The x of each point in internal units. It starts empty, so the first SetCapacity
        /// allocates it.
        /// </summary>
        private double[] m_x = new double[0];
    }
}
