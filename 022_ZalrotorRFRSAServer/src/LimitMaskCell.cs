/*
 * Holds a limit mask as a database cell: upper and lower lists of segments, kept sorted by x,
 * measured against x and y axis domains. SetAxisInformation must run first, because SetSegments
 * does nothing and Load and Store throw until both domains are set. Segments are handed out as
 * copies, shifted by the x and y reference offsets when an axis is relative, and callers see the
 * external units from SetXUnits and SetYUnits rather than the axis units. Save and Restore carry
 * units, absolute flags and segment points through the cell archive in one fixed element order.
 * Most public members run inside an implicit database transaction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zalrotor.RF.RSA.Shared;
using System.Xml;
using System.IO;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A wrapper around Cell that also imlpements ILimitMask
    /// </summary>
    public class LimitMaskCell : Cell, ILimitMask
    {
        /// <summary>
        /// The search system supplies the reference frequency that a relative x mask follows; when
        /// it is null, SetupReferenceDependencies returns without adding any dependency.
        /// </summary>
        public LimitMaskCell(InstrumentStateDatabase db, string name, ISearchSystemInternal search)
            : base(db, name)
        {
            // Tags the cell with the type name held in s_cellType.
            m_cellType = s_cellType;
            m_search = search;
        }

        #region Public methods

        /// <summary>
        /// The converter translates x values between the axis units and the external units; while
        /// it is null, InternalGetDomainInformation and the Segment conversion constructor pass x
        /// values through unconverted.
        /// </summary>
        public void InitializeDynamicXUnits(IUnitsConverter converter)
        {
            m_xUnitsConverter = converter;
        }

        /// <summary>
        /// Same role as the x converter, for y values.
        /// </summary>
        public void InitializeDynamicYUnits(IUnitsConverter converter)
        {
            m_yUnitsConverter = converter;
        }

        public bool IsMaskCompatible(ArrayResultDomain xDomain, ArrayResultDomain yDomain)
        {
            bool result;
            using (ISDB.BeginImplicitTransaction())
            {
                // Compares against the stored axis units, not the external units that SetXUnits
                // and SetYUnits change, so changing display units alone does not make a mask
                // incompatible.
                result = (xDomain.Units == m_xUnits) && (yDomain.Units == m_yUnits);
            }
            return (result);
        }

        #region Cell implementation

        /// <summary>
        /// Writes after the base cell fields, in exactly the order Restore reads them back: x
        /// units, y units, the two absolute flags, then the upper and the lower segment lists.
        /// </summary>
        public override void Save(CellArchive archive, SaveSubset saveWhat)
        {
            base.Save(archive, saveWhat);
            archive.Writer.WriteElementString(s_xUnitsElementName, m_xUnits.ToString());
            archive.Writer.WriteElementString(s_yUnitsElementName, m_yUnits.ToString());
            // XmlConvert produces the lowercase boolean text that XmlConvert.ToBoolean in Restore
            // parses back.
            archive.Writer.WriteElementString(s_absoluteXElementName, XmlConvert.ToString(m_absoluteX));
            archive.Writer.WriteElementString(s_absoluteYElementName, XmlConvert.ToString(m_absoluteY));
            SaveSegments(archive.Writer, s_upperSegmentsElementName, m_upperSegments);
            SaveSegments(archive.Writer, s_lowerSegmentsElementName, m_lowerSegments);
        }

        /// <summary>
        /// Reads elements strictly in the order Save wrote them. Enum.Parse throws when the stored
        /// text is not a UnitsType member name. Segments are rebuilt with the restored units and
        /// the converters set at that moment, and they replace the current list contents. A
        /// ValueChanged notice follows once all fields are loaded.
        /// </summary>
        public override void Restore(CellArchive archive, SaveSubset restoreWhat)
        {
            m_xUnits = (UnitsType)Enum.Parse(typeof(UnitsType), archive.Reader.ReadElementString(s_xUnitsElementName));
            m_yUnits = (UnitsType)Enum.Parse(typeof(UnitsType), archive.Reader.ReadElementString(s_yUnitsElementName));
            m_absoluteX = XmlConvert.ToBoolean(archive.Reader.ReadElementString(s_absoluteXElementName));
            m_absoluteY = XmlConvert.ToBoolean(archive.Reader.ReadElementString(s_absoluteYElementName));
            // Upper segments must be read before lower ones because the reader moves forward only
            // and Save wrote them in that order.
            RestoreSegments(archive.Reader, s_upperSegmentsElementName, m_upperSegments, m_xUnits, m_yUnits, WhichLimit.Upper);
            RestoreSegments(archive.Reader, s_lowerSegmentsElementName, m_lowerSegments, m_xUnits, m_yUnits, WhichLimit.Lower);
            Changed(ChangeReason.ValueChanged);
        }

        public override void Update()
        {
            // The base update runs first; only then is the reference frequency checked for a value
            // change.
            base.Update();
            // Trigger dependency check
            if (!m_absoluteX && m_xInfo != null && m_xInfo.MaskReference == ReferencePosition.Center &&
                ISDB.ParameterChangeReasonIncludes(m_search.ReferenceFrequency, ChangeReason.ValueChanged))
            {
                // Only a relative, centre-referenced mask follows the reference frequency. When
                // that parameter changed value in this update, its new value becomes the x offset,
                // and SetXReference raises ValueChanged if the value differs from the current
                // offset.
                SetXReference(m_search.ReferenceFrequency.Value);
            }
        }
        #endregion

        #region ILimitMask Members
        /// <summary>
        /// Retrieves the upper mask segments
        /// </summary>
        public LimitMaskSegment[] UpperSegments
        {
            get
            {
                LimitMaskSegment[] result;
                using (ISDB.BeginImplicitTransaction())
                {
                    // Passing true applies the reference offsets. For example, with m_absoluteX
                    // false, m_offsetX 2.4e9 and m_absoluteY true, copySegments uses an x offset
                    // of 2.4e9 and a y offset of 0.
                    result = copySegments(m_upperSegments, true);
                }
                return (result);
            }
        }
        /// <summary>
        /// Retrieves the lower mask segments
        /// </summary>
        public LimitMaskSegment[] LowerSegments
        {
            get
            {
                LimitMaskSegment[] result;
                using (ISDB.BeginImplicitTransaction())
                {
                    // Same offset rule as UpperSegments, applied to the lower list.
                    result = copySegments(m_lowerSegments, true);
                }
                return (result);
            }
        }
        /// <summary>
        /// Retrieves the number of upper mask segments in the mask
        /// </summary>
        public int UpperSegmentsCount
        {
            get
            {
                int result;
                using (ISDB.BeginImplicitTransaction())
                {
                    // Reports the list size directly, without building copies.
                    result = m_upperSegments.Count;
                }
                return (result);
            }
        }
        /// <summary>
        /// Retrieves the number of loweer mask segments in the mask
        /// </summary>
        public int LowerSegmentsCount
        {
            get
            {
                int result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = m_lowerSegments.Count;
                }
                return (result);
            }
        }
        /// <summary>
        /// Retrieves the x units
        /// </summary>
        public UnitsType XUnits
        {
            get
            {
                UnitsType result;
                using (ISDB.BeginImplicitTransaction())
                {
                    // Returns the external units, which SetXUnits can move away from the axis
                    // units in m_xUnits. SetAxisInformation resets both to the axis units.
                    result = m_externalXUnits;
                }
                return (result);
            }
        }
        /// <summary>
        /// Retrieves the y units
        /// </summary>
        public UnitsType YUnits
        {
            get
            {
                UnitsType result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = m_externalYUnits;
                }
                return (result);
            }
        }
        /// <summary>
        /// Retrieves the value indicating if this object has absolute x values
        /// </summary>
        public bool AbsoluteX
        {
            get
            {
                bool result;
                using (ISDB.BeginImplicitTransaction())
                {
                    // False means x values are stored relative to m_offsetX, and copies with
                    // offsets applied are shifted by it.
                    result = m_absoluteX;
                }
                return (result);
            }
        }
        /// <summary>
        /// Retrieves the value indicating if this object has absolute y values
        /// </summary>
        public bool AbsoluteY
        {
            get
            {
                bool result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = m_absoluteY;
                }
                return (result);
            }
        }
        /// <summary>
        /// Retrieves the x axis information.
        /// </summary>
        public ArrayResultDomain XDomainInformation
        {
            get 
            { 
                ArrayResultDomain result;
                using (ISDB.BeginImplicitTransaction())
                {
                    // The domain's range is expressed in the external XUnits, using the x
                    // converter when one is set.
                    result = InternalGetXDomainInformation();
                }
                return (result);
            }
        }
        /// <summary>
        /// Retrieves the y axis information.
        /// </summary>
        public ArrayResultDomain YDomainInformation
        {
            get
            {
                ArrayResultDomain result;
                using (ISDB.BeginImplicitTransaction())
                {
                    result = InternalGetYDomainInformation();
                }
                return (result);
            }
        }
        /// <summary>
        /// Set's the axis information
        /// </summary>
        /// <param name="xAxis">The x axis information</param>
        /// <param name="yAxis">The y axis information</param>
        public void SetAxisInformation(ArrayResultDomain xAxis, ArrayResultDomain yAxis)
        {
            // Does nothing unless both axes are given. If either already-known axis changes units,
            // every segment is dropped, because stored values are in the old units. Both internal
            // and external units are then reset to the new axis units, which overrides any earlier
            // SetXUnits or SetYUnits call. Last, the dependency on the reference frequency is
            // re-evaluated for the new x domain.
            using (ISDB.BeginImplicitTransaction())
            {
                if (xAxis != null && yAxis != null)
                {
                    // A null previous axis, which is the first call, never triggers the clearing.
                    if (((m_xInfo != null) && (m_xInfo.Units != xAxis.Units)) || ((m_yInfo != null) && (m_yInfo.Units != yAxis.Units)))
                    {
                        m_upperSegments.Clear();
                        m_lowerSegments.Clear();
                    }
                    // The mask keeps a domain object built from the argument rather than the
                    // argument itself.
                    m_xInfo = new ArrayResultDomain(xAxis);
                    m_externalXUnits = m_xUnits = m_xInfo.Units;
                    m_yInfo = new ArrayResultDomain(yAxis);
                    m_externalYUnits = m_yUnits = m_yInfo.Units;
                    SetupReferenceDependencies();
                }
            }
        }
        /// <summary>
        /// Method for retrieving upper segments in either absolute values or offset relative
        /// </summary>
        /// <param name="absoluteSegments">absolute if true</param>
        /// <returns>The array of segments</returns>
        public LimitMaskSegment[] GetUpperSegments(bool absoluteSegments)
        {
            LimitMaskSegment[] result;
            using (ISDB.BeginImplicitTransaction())
            {
                // With false, copySegments uses zero offsets, so stored relative values come back
                // unshifted even for a relative mask.
                result = copySegments(m_upperSegments, absoluteSegments);
            }
            return (result);
        }
        /// <summary>
        /// Method for retrieving lower segments in either absolute values or offset relative
        /// </summary>
        /// <param name="absoluteSegments">absolute if true</param>
        /// <returns>The array of segments</returns>
        public LimitMaskSegment[] GetLowerSegments(bool absoluteSegments)
        {
            LimitMaskSegment[] result;
            using (ISDB.BeginImplicitTransaction())
            {
                result = copySegments(m_lowerSegments, absoluteSegments);
            }
            return (result);
        }
        /// <summary>
        /// Method settings the mask interval
        /// </summary>
        /// <param name="absoluteX">Boolean to indicate if the x values are offset relative or absolute</param>
        /// <param name="absoluteY">Boolean to indicate if the y values are offset relative or absolute</param>
        /// <param name="xUnits">the x unit of the segments</param>
        /// <param name="yUnits">the y unit of the segments</param>
        /// <param name="segments">The segments for which the mask is applied</param>
        public void SetSegments(bool absoluteX, bool absoluteY, UnitsType xUnits, UnitsType yUnits, LimitMaskSegment[] segments)
        {
            // Returns silently when either axis domain is missing. Both lists are cleared before
            // any segment is checked, so an exception part way through leaves only the segments
            // added so far. The absolute flags are set first, because SetupReferenceDependencies
            // and the offset rules depend on them. A null segments array leaves the mask empty but
            // still raises ValueChanged.
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_xInfo == null || m_yInfo == null)
                {
                    return;
                }
                m_upperSegments.Clear();
                m_lowerSegments.Clear();
                m_absoluteX = absoluteX;
                m_absoluteY = absoluteY;
                // Runs before the segments are added because the absolute x flag may have just
                // changed, which decides whether the x offset follows the reference frequency.
                SetupReferenceDependencies();
                if (segments != null)
                {
                    foreach (LimitMaskSegment seg in segments)
                    {
                        // Every incoming segment must carry exactly the declared x and y units;
                        // one mismatch aborts the whole call with a UIError status.
                        if (seg.XUnits != xUnits || seg.YUnits != yUnits)
                        {
                            throw new StatusConditionException(StatusCondition.UIError);
                        }
                        // The stored segment is built from the input with the axis units and
                        // converters, then tagged with the current external units, so later copies
                        // report the units callers see.
                        LimitMaskSegment cloneSeg = new LimitMaskSegment(seg, m_xInfo.Units, m_yInfo.Units, m_xUnitsConverter, m_yUnitsConverter);
                        cloneSeg.XUnits = this.XUnits;
                        cloneSeg.YUnits = this.YUnits;
                        // A segment whose type is neither Upper nor Lower is silently dropped.
                        if (seg.SegmentType == WhichLimit.Upper)
                        {
                            m_upperSegments.Add(cloneSeg);
                        }
                        else if (seg.SegmentType == WhichLimit.Lower)
                        {
                            m_lowerSegments.Add(cloneSeg);
                        }
                    }
                    // Sorting by starting x lets checkXOverlap compare only neighbours. For
                    // example, inputs spanning [5,8] and [1,4] become [1,4], [5,8], and the check
                    // passes because 4 < 5.
                    m_upperSegments.Sort(CompareSegments.CompareByX);
                    m_lowerSegments.Sort(CompareSegments.CompareByX);
                    // Segments that merely touch also fail, because the comparison is >=: [1,4]
                    // followed by [4,6] throws.
                    checkXOverlap(m_upperSegments);
                    checkXOverlap(m_lowerSegments);
                    // Runs after both lists are sorted, because GetLimit takes the first segment
                    // in list order that covers an x.
                    checkUpperAboveLower();
                }
                // Raised inside the transaction, whether segments were supplied or the mask was
                // only cleared.
                Changed(ChangeReason.ValueChanged);
            }
        }
        /// <summary>
        /// Method for setting the x unit
        /// </summary>
        /// <param name="units">The unit</param>
        public void SetXUnits(UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Skips everything, including the change notice, when the units are unchanged.
                // Otherwise every segment in both lists gets the new x units tag.
                if (m_externalXUnits != units)
                {
                    m_externalXUnits = units;
                    foreach (LimitMaskSegment seg in m_upperSegments)
                    {
                        seg.XUnits = units;
                    }
                    foreach (LimitMaskSegment seg in m_lowerSegments)
                    {
                        seg.XUnits = units;
                    }
                    Changed(ChangeReason.ValueChanged);
                }
            }
        }
        /// <summary>
        /// Method for setting the y unit
        /// </summary>
        /// <param name="units">The unit</param>
        public void SetYUnits(UnitsType units)
        {
            using (ISDB.BeginImplicitTransaction())
            {
                // Same rule as SetXUnits, applied to the y units of both lists.
                if (m_externalYUnits != units)
                {
                    m_externalYUnits = units;
                    foreach (LimitMaskSegment seg in m_upperSegments)
                    {
                        seg.YUnits = units;
                    }
                    foreach (LimitMaskSegment seg in m_lowerSegments)
                    {
                        seg.YUnits = units;
                    }
                    Changed(ChangeReason.ValueChanged);
                }
            }
        }
        /// <summary>
        /// Method for setting the y relative reference
        /// </summary>
        /// <param name="y">The relative amplitude</param>
        public void SetYReference(float y)
        {
            // The offset is always stored, but ValueChanged is raised only for a relative y axis,
            // because absolute copies ignore m_offsetY.
            using (ISDB.BeginImplicitTransaction())
            {
                if (y != m_offsetY)
                {
                    m_offsetY = y;
                    if (!m_absoluteY)
                    {
                        Changed(ChangeReason.ValueChanged);
                    }
                }
            }
        }
        /// <summary>
        /// Method for setting the x relative reference
        /// </summary>
        /// <param name="x">The relative x offset</param>
        public void SetXReference(double x)
        {
            // Same rule as SetYReference. Update and SetupReferenceDependencies both feed the
            // reference frequency through here.
            using (ISDB.BeginImplicitTransaction())
            {
                if (x != m_offsetX)
                {
                    m_offsetX = x;
                    if (!m_absoluteX)
                    {
                        Changed(ChangeReason.ValueChanged);
                    }
                }
            }
        }
        /// <summary>
        /// Converts a segment from on set of units to another.
        /// </summary>
        /// <param name="segmentIn">The segment to convert.</param>
        /// <param name="xUnits">the x unit of the segments</param>
        /// <param name="yUnits">the y unit of the segments</param>
        /// <returns>The converted segment</returns>
        public ISegment ConvertSegment(ISegment segmentIn, UnitsType xUnits, UnitsType yUnits)
        {
            ISegment result = null;

            // When the requested units already equal the external units, the input segment itself
            // is returned, not a copy. Otherwise a new Segment converts each point from the given
            // units into the external units.
            if (xUnits == this.XUnits && yUnits == this.YUnits)
            {
                result = segmentIn;
            }
            else
            {
                result = new Segment(segmentIn, xUnits, yUnits, this.XUnits, this.YUnits, m_xUnitsConverter, m_yUnitsConverter);
            }

            return result;
        }
        /// <summary>
        /// Load a limit file into the ILimitMask object
        /// </summary>
        /// <param name="fileName">The file to load</param>
        public void Load(string fileName)
        {
            // Requires both axis domains, because TableInformation reads their ranges. The table
            // loader reads a limit-format file and reports the units it used. Each table segment
            // becomes a LimitMaskSegment in those units, and SetSegments replaces the mask with
            // them. When the loader returns no table, the mask is left untouched.
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_xInfo == null || m_yInfo == null)
                {
                    throw new InvalidOperationException("Result is not available");
                }
                using (FileStream file = File.Open(fileName, FileMode.Open, FileAccess.Read))
                {
                    if (file != null)
                    {
                        // Gives the loader the column count, point and segment limits and value
                        // ranges to check the file against.
                        TableInformation info = new TableInformation(this);
                        UnitsType xUnitsOut = UnitsType.invalid;
                        UnitsType yUnitsOut = UnitsType.invalid;
                        Table tb;
                        UnitsType xUnits2;
                        TableLoader.Load_SupportAlternateUnits(file, info, TableLoader.Format.Limit, out tb, out xUnitsOut, out yUnitsOut, out xUnits2);
                        if (tb != null)
                        {
                            LimitMaskSegment[] segments = new LimitMaskSegment[tb.Segments.Length];
                            for (int i = 0; i < segments.Length; i++)
                            {
                                segments[i] = new LimitMaskSegment(xUnitsOut, yUnitsOut, tb.Segments[i]);
                            }
                            // The file's absolute flag decides the x axis, while y is always
                            // passed as absolute.
                            SetSegments(tb.Absolute, true, xUnitsOut, yUnitsOut, segments);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Store a limit file from the ILimitMask object
        /// </summary>
        /// <param name="fileName">The file to store</param>
        public void Store(string fileName)
        {
            // Requires both axis domains, as Load does. Upper segments are written first, then
            // lower, into one table numbered consecutively: with 2 upper and 3 lower segments, the
            // upper ones get 0 and 1 and the lower ones 2, 3 and 4. Stored values are written
            // without offsets, together with the x absolute flag.
            using (ISDB.BeginImplicitTransaction())
            {
                if (m_xInfo == null || m_yInfo == null)
                {
                    throw new InvalidOperationException("Result is not available");
                }
                using (FileStream file = File.Open(fileName, FileMode.Create, FileAccess.Write))
                {
                    if (file != null)
                    {
                        TableInformation info = new TableInformation(this);
                        ISegment[] segments = new ISegment[UpperSegmentsCount + LowerSegmentsCount];
                        int i = 0;
                        for (int j = 0; j < m_upperSegments.Count; j++, i++)
                        {
                            // Each point keeps its x and yMaximum values, and the third column is
                            // 0.
                            segments[i] = new Segment(m_upperSegments[j], i);
                        }
                        for (int j = 0; j < m_lowerSegments.Count; j++, i++)
                        {
                            segments[i] = new Segment(m_lowerSegments[j], i);
                        }
                        TableLoader.Store(file, info, new Table(segments, m_absoluteX), TableLoader.Format.Limit);
                    }
                }
            }
        }
        /// <summary>
        /// Event that is fired when a parameter within the ILimitMask object changes value
        /// </summary>
        public event EventHandler ValueChanged
        {
            // Subscriptions go through the base cell's per-reason event handling, keyed on
            // ValueChanged.
            add { addEvent(value, ChangeReason.ValueChanged); }
            remove { removeEvent(value, ChangeReason.ValueChanged); }
        }
        #endregion ILimitMask Members
        #endregion Public methods

        #region internals
        /// <summary>
        /// Writes a wrapper element holding one Segment child per segment. Each child contains that
        /// segment's points as saved by the waveform.
        /// </summary>
        private void SaveSegments(XmlWriter writer, string segmentsElementName, List<LimitMaskSegment> segments)
        {
            writer.WriteStartElement(segmentsElementName);
            foreach (LimitMaskSegment segment in segments)
            {
                writer.WriteStartElement(s_segmentElementName);
                IWaveformInternal wavFormInt = segment.Points as IWaveformInternal;
                wavFormInt.Save(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private void RestoreSegments(XmlReader reader, string segmentsElementName, List<LimitMaskSegment> segments, 
            UnitsType xUnits, UnitsType yUnits, WhichLimit limit)
        {
            segments.Clear();
            // Reads each Segment child of the wrapper in turn. Each new segment is typed by the
            // limit argument, not by anything in the XML, and it gets the units and converters
            // passed in.
            while (XmlHelpers.SkipToNextChildInComplexElement(reader, segmentsElementName, s_segmentElementName))
            {
                reader.ReadStartElement(s_segmentElementName);
                LimitMaskSegment newSegment = new LimitMaskSegment(limit, xUnits, yUnits, m_xUnitsConverter, m_yUnitsConverter);
                newSegment.Restore(reader);
                reader.ReadEndElement();
                segments.Add(newSegment);
            }
            // The closing wrapper tag is consumed only when the reader is positioned on it, so the
            // next read in Restore starts at the following sibling element.
            if (reader.Name == segmentsElementName)
            {
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Every segment is copied, so callers cannot change the stored lists. An offset is zero
        /// when its axis is absolute or applyOffsets is false. When both offsets are zero the plain
        /// copy constructor is used; otherwise the offsets are passed in. For example, absolute x
        /// with relative y and m_offsetY of -10 yields offsets (0, -10).
        /// </summary>
        private LimitMaskSegment[] copySegments(List<LimitMaskSegment> segments, bool applyOffsets)
        {
            LimitMaskSegment[] result = new LimitMaskSegment[segments.Count];
            for (int i = 0; i < segments.Count; i++)
            {
                double offsetx = (m_absoluteX || !applyOffsets ? 0 : m_offsetX);
                float offsety = (m_absoluteY || !applyOffsets ? 0 : m_offsetY);
                if (offsetx == 0 && offsety == 0)
                {
                    result[i] = new LimitMaskSegment(segments[i], m_xUnitsConverter, m_yUnitsConverter);
                }
                else
                {
                    result[i] = new LimitMaskSegment(segments[i], m_xUnitsConverter, m_yUnitsConverter, offsetx, offsety);
                }
            }
            return (result);
        }

        /// <summary>
        /// Expects the list to be sorted by starting x already. Starting from double.MinValue lets
        /// the first segment pass, and each later segment must start strictly after the previous
        /// one ends.
        /// </summary>
        private void checkXOverlap(List<LimitMaskSegment> segments)
        {
            double prevEnd = double.MinValue;
            for (int i = 0; i < segments.Count; i++)
            {
                double start, end;
                segments[i].GetXRange(out start, out end);
                if (prevEnd >= start)
                {
                    throw new ArgumentException("X values in two mask segments overlap");
                }
                prevEnd = end;
            }
        }

        /// <summary>
        /// Gathers every point of both lists and visits them in x order. An upper point is compared
        /// with the lower limit at its x, and a lower point with the upper limit at its x. Where
        /// the other list has no segment covering that x, GetLimit returns a sentinel that always
        /// passes.
        /// </summary>
        private void checkUpperAboveLower()
        {
            List<MaskValueHelper> values = new List<MaskValueHelper>();
            foreach (LimitMaskSegment seg in m_upperSegments)
            {
                IWaveform wf = seg.Points;
                for (int i = 0; i < wf.Count; i++)
                {
                    WaveformPoint pt = wf[i];
                    values.Add(new MaskValueHelper(pt.x, pt.yMaximum, WhichLimit.Upper));
                }
            }
            foreach (LimitMaskSegment seg in m_lowerSegments)
            {
                IWaveform wf = seg.Points;
                for (int i = 0; i < wf.Count; i++)
                {
                    WaveformPoint pt = wf[i];
                    values.Add(new MaskValueHelper(pt.x, pt.yMaximum, WhichLimit.Lower));
                }
            }
            values.Sort(MaskValueHelper.CompareByX);
            foreach (MaskValueHelper v in values)
            {
                float maxVal = 0, lowVal = 0;
                if (v.LimitType == WhichLimit.Upper)
                {
                    maxVal = v.Y;
                    lowVal = GetLimit(m_lowerSegments, v.X, true);
                }
                else if (v.LimitType == WhichLimit.Lower)
                {
                    maxVal = GetLimit(m_upperSegments, v.X, false);
                    lowVal = v.Y;
                }
                // Equal values also fail. For example, an upper point at x 10 with y -20 over a
                // lower limit of -20 at x 10 throws.
                if (maxVal <= lowVal)
                {
                    throw new ArgumentException("A lower segment was found to be greater than an upper limit");
                }
            }
        }

        /// <summary>
        /// Returns the value of the first segment, in list order, whose x range contains x, working
        /// in the axis units. If none covers x, it returns float.MinValue when asked for the lower
        /// limit or float.MaxValue for the upper, so a missing opposite limit never fails the
        /// comparison.
        /// </summary>
        private float GetLimit(List<LimitMaskSegment> segments, double x, bool lower)
        {
            float result = lower ? float.MinValue : float.MaxValue;
            foreach (LimitMaskSegment seg in segments)
            {
                if (seg.ValidX(x, m_xInfo.Units))
                {
                    result = (float)seg.GetValue(x, m_xInfo.Units, m_yInfo.Units);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Any existing dependency on the reference frequency is removed first. It is added back
        /// only for a relative, centre-referenced x axis, and the current frequency is copied into
        /// the x offset right away, so copies stay correct before the next Update.
        /// </summary>
        private void SetupReferenceDependencies()
        {
            if (m_search == null)
            {
                return;
            }
            NumericCell centerFrequency = m_search.ReferenceFrequency as NumericCell;
            RemoveDependencyOn(centerFrequency);
            if (!m_absoluteX && (m_xInfo != null) && m_xInfo.MaskReference==ReferencePosition.Center && 
                (centerFrequency != null))
            {
                MakeDependentOn(centerFrequency);
                SetXReference(centerFrequency.Value);
            }
        }

        private ArrayResultDomain InternalGetXDomainInformation()
        {
            return (InternalGetDomainInformation(m_xInfo, XUnits, m_xUnitsConverter));
        }

        private ArrayResultDomain InternalGetYDomainInformation()
        {
            return (InternalGetDomainInformation(m_yInfo, YUnits, m_yUnitsConverter));
        }

        /// <summary>
        /// Returns null while the axis is unset. When a converter is present, the minimum and
        /// maximum are converted from the domain's units to toUnits through RSAMath.SafeConvert.
        /// All other domain attributes are carried over unchanged.
        /// </summary>
        private ArrayResultDomain InternalGetDomainInformation(ArrayResultDomain domain, UnitsType toUnits, IUnitsConverter unitsConverter)
        {
            if (domain == null)
            {
                return (null);
            }
            double max = (unitsConverter == null) ? domain.MaximumValue : (double)unitsConverter.Convert(RSAMath.SafeConvert(domain.MaximumValue), domain.Units, toUnits);
            double min = (unitsConverter == null) ? domain.MinimumValue : (double)unitsConverter.Convert(RSAMath.SafeConvert(domain.MinimumValue), domain.Units, toUnits);

            return new ArrayResultDomain(domain.Axis, domain.Domain, toUnits, min, max, domain.UnitsPrefix, domain.RoundingMode, domain.NumberDigits, domain.MaskReference);
        }
        #endregion

        #region Internal Variables
        /// <summary>
        /// These element names form the archive layout that Save writes and Restore expects, so
        /// changing one breaks reading of archives saved before the change.
        /// </summary>
        static string s_absoluteXElementName = "AbsoluteX";
        static string s_absoluteYElementName = "AbsoluteY";
        static string s_upperSegmentsElementName = "UpperSegments";
        static string s_lowerSegmentsElementName = "LowerSegments";
        static string s_segmentElementName = "Segment";
        static string s_xUnitsElementName = "XUnits";
        static string s_yUnitsElementName = "YUnits";
        static string s_cellType = "LimitMask";
        private ISearchSystemInternal m_search;
        private ArrayResultDomain m_xInfo;
        private ArrayResultDomain m_yInfo;
        /// <summary>
        /// Units of the axis domain that segments are measured in; IsMaskCompatible compares
        /// against these.
        /// </summary>
        private UnitsType m_xUnits;
        private UnitsType m_yUnits;
        /// <summary>
        /// Units reported to callers and tagged onto segments; only SetXUnits and SetYUnits change
        /// them apart from SetAxisInformation.
        /// </summary>
        private UnitsType m_externalXUnits;
        private UnitsType m_externalYUnits;
        /// <summary>
        /// Each list is kept sorted by starting x with no overlaps after SetSegments; Restore fills
        /// them in archive order.
        /// </summary>
        private List<LimitMaskSegment> m_upperSegments = new List<LimitMaskSegment>();
        private List<LimitMaskSegment> m_lowerSegments = new List<LimitMaskSegment>();
        private bool m_absoluteX;
        /// <summary>
        /// By default y is absolute and x is relative to m_offsetX.
        /// </summary>
        private bool m_absoluteY = true;
        /// <summary>
        /// Reference values added to relative axes when copies are made with offsets applied.
        /// </summary>
        private double m_offsetX;
        private float m_offsetY;
        private IUnitsConverter m_xUnitsConverter;
        private IUnitsConverter m_yUnitsConverter;

        #endregion

        #region MaskValueHelper class
        /// <summary>
        /// A single mask point flattened out of a segment, tagged with the limit it came from, so
        /// checkUpperAboveLower can walk both lists in one x-ordered pass.
        /// </summary>
        private class MaskValueHelper
        {
            public MaskValueHelper(double x, float y, WhichLimit limitType)
            {
                X = x;
                Y = y;
                LimitType = limitType;
            }

            /// <summary>
            /// Orders ascending by x. Equal x values compare as 0, and List.Sort is not stable, so
            /// their relative order is unspecified.
            /// </summary>
            public static int CompareByX(MaskValueHelper x, MaskValueHelper y)
            {
                if (x.X < y.X)
                {
                    return -1;
                }
                if (x.X > y.X)
                {
                    return 1;
                }
                return 0;
            }

            public double X;
            public float Y;
            public WhichLimit LimitType;
        }
        #endregion

        #region CompareSegments class
        class CompareSegments
        {
            /// <summary>
            /// Orders segments by their first x. It returns -1 when x has no points or starts
            /// earlier than a non-empty y, 0 when y is non-empty and both start at the same x, and
            /// 1 otherwise, including when y is empty and x is not.
            /// </summary>
            public static int CompareByX(LimitMaskSegment x, LimitMaskSegment y)
            {
                double x1Start, x1End, x2Start, x2End;
                IWaveform s1Pts = x.Points;
                IWaveform s2Pts = y.Points;
                s1Pts.GetXRange(out x1Start, out x1End);
                s2Pts.GetXRange(out x2Start, out x2End);
                if ((s1Pts.Count == 0) || ((x1Start < x2Start) && (s2Pts.Count != 0)))
                {
                    return (-1);
                }
                if ((s2Pts.Count != 0) && (x1Start == x2Start))
                {
                    return (0);
                }
                return (1);
            }
        }
        #endregion

        #region Segment Class
        /// <summary>
        /// A plain ISegment form of a mask segment, used for writing table files and for
        /// ConvertSegment results.
        /// </summary>
        private class Segment : ISegment
        {
            public Segment(LimitMaskSegment seg, int n)
            {
                which = seg.SegmentType;
                this.n = n;
                points = new Triplet[seg.Points.Count];
                for (int i = 0; i < points.Length; i++)
                {
                    WaveformPoint pt = seg.Points[i];
                    points[i] = new Triplet(pt.x, pt.yMaximum, 0);
                }
            }

            /// <summary>
            /// Converts each point's first value from the segment's x units to the target x units,
            /// and its second value likewise for y, through RSAMath.SafeConvert. A null converter
            /// leaves that coordinate unchanged. The third value is always 0.
            /// </summary>
            public Segment(ISegment seg, UnitsType segXUnits, UnitsType segYUnits,
                UnitsType targetXUnits, UnitsType targetYUnits, IUnitsConverter xUnitsConverter, IUnitsConverter yUnitsConverter)
            {
                n = seg.Number;
                which = seg.LimitType;
                points = new Triplet[seg.Points.Length];
                Triplet[] segPoints = seg.Points;
                for (int i = 0; i < points.Length; i++)
                {
                    double x = (xUnitsConverter == null) ?
                        segPoints[i].Val1 : (double)xUnitsConverter.Convert(RSAMath.SafeConvert(segPoints[i].Val1), segXUnits, targetXUnits);
                    double y = (yUnitsConverter == null) ?
                        segPoints[i].Val2 : (double)yUnitsConverter.Convert(RSAMath.SafeConvert(segPoints[i].Val2), segYUnits, targetYUnits);
                    points[i] = new Triplet(x, y, 0);
                }
            }

            #region ISegment Members
            /// <summary>
            /// Retrieves the number of the segment
            /// </summary>
            public int Number
            {
                get { return n; }
            }
            /// <summary>
            /// Retrieves the segment type - Upper or Lower
            /// </summary>
            public WhichLimit LimitType
            {
                get { return which; }
            }
            /// <summary>
            /// Retrieve the points that compromise the segment
            /// </summary>
            public Triplet[] Points
            {
                get { return points; }
            }
            #endregion

            private WhichLimit which;
            private Triplet[] points;
            private int n;
        }
        #endregion

        #region TableInformation Class
        /// <summary>
        /// Describes the limit table to the loader: two columns, 2 to 1000 points per segment, at
        /// most 1000 segments, and relative values allowed. It captures the mask's domains, units
        /// and absolute flags once, at construction.
        /// </summary>
        private class TableInformation : ITableInformation
        {
            public TableInformation(LimitMaskCell mask)
            {
                this.mask = mask;
                // The x column disallows duplicate values and the y column allows them. The domain
                // range comes from XDomainInformation, which is why Load and Store check both axis
                // domains before building this.
                x = new MyValueInformation("x", mask.XDomainInformation, mask.XUnits, false);
                x.Absolute = mask.AbsoluteX;
                y = new MyValueInformation("y", mask.YDomainInformation, mask.YUnits, true);
                y.Absolute = mask.AbsoluteY;
            }

            #region ITableInformation Members
            public bool LimitSegments
            {
                get { return (false); }
            }

            public bool SupportRelative
            {
                get { return (true); }
            }

            public int NumberColumns
            {
                get { return (2); }
            }
            public int MaxNumberPoints
            {
                get { return (1000); }
            }
            public int MinNumberPoints
            {
                get { return (2); }
            }
            public int MaxNumberSegments
            {
                get { return (1000); }
            }
            public IValueInformation Val1Information
            {
                get { return (x); }
            }
            public IValueInformation Val2Information
            {
                get { return (y); }
            }
            public IValueInformation Val3Information
            {
                get { return (null); }
            }
            #endregion

            private LimitMaskCell mask;
            private MyValueInformation x;
            private MyValueInformation y;
        }
        #endregion

        #region MyValueInformation Class
        private class MyValueInformation : ValueInformation
        {
            /// <summary>
            /// The value range, unit prefix, rounding mode and digit count all come from the given
            /// domain, so the domain must not be null.
            /// </summary>
            public MyValueInformation(string name, ArrayResultDomain domain, UnitsType units, bool allowDuplicates)
                : base(name, false,
                       units, domain.MinimumValue, domain.MaximumValue, domain.UnitsPrefix,
                       domain.RoundingMode, domain.NumberDigits, allowDuplicates)
            {
            }
        }
        #endregion
    }
}
