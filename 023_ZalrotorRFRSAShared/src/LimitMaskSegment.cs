using System;
using System.Xml;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// One segment of a limit mask: an upper or lower limit line through points (x, y), held as a
	/// waveform in internal units with converters to the units the caller reads it in. Between
	/// points the limit is interpolated linearly; outside the first and last x the segment does
	/// not apply.
	/// </summary>
	[Serializable]
	public class LimitMaskSegment
	{
		private WhichLimit m_segmentType;
		private ExplicitXWaveform m_points;

		/// <summary>
		/// A segment through the given points (Val1 = x, Val2 = y) in the given units.
		/// </summary>
		public LimitMaskSegment(UnitsType xUnits, UnitsType yUnits, WhichLimit segmentType, Triplet[] points)
		{
			m_segmentType = segmentType;
			m_points = new ExplicitXWaveform(0, false);
			m_points.XUnitsInternal = xUnits;
			m_points.YUnitsInternal = yUnits;
			SetPoints(points);
		}

		/// <summary>
		/// A segment of a table (e.g. one read from a limit file) in the given units.
		/// </summary>
		public LimitMaskSegment(UnitsType xUnits, UnitsType yUnits, ISegment segment)
			: this(xUnits, yUnits, segment.LimitType, segment.Points)
		{
		}

		/// <summary>
		/// An empty segment in the given internal units, to be filled by Restore.
		/// </summary>
		public LimitMaskSegment(WhichLimit segmentType, UnitsType xUnits, UnitsType yUnits, IUnitsConverter xConverter, IUnitsConverter yConverter)
		{
			m_segmentType = segmentType;
			m_points = new ExplicitXWaveform(0, false);
			m_points.InitializeDynamicXUnits(xConverter, xUnits);
			m_points.InitializeDynamicYUnits(yConverter, yUnits);
		}

		/// <summary>
		/// A copy of the segment held in the given internal units: its points are converted by
		/// the converters from the segment's units, in which the copy reads until XUnits/YUnits
		/// are set.
		/// </summary>
		public LimitMaskSegment(LimitMaskSegment segment, UnitsType xUnits, UnitsType yUnits, IUnitsConverter xConverter, IUnitsConverter yConverter)
			: this(segment.m_segmentType, xUnits, yUnits, xConverter, yConverter)
		{
			IWaveform source = segment.m_points;
			m_points.SetXUnits(source.XUnits);
			m_points.SetYUnits(source.YUnits);
			m_points.SetCount(source.Count);
			for (int i = 0; i < source.Count; i++)
			{
				m_points.SetPoint(i, source[i]);
			}
		}

		/// <summary>
		/// A copy of the segment, reading in the same units.
		/// </summary>
		public LimitMaskSegment(LimitMaskSegment segment, IUnitsConverter xConverter, IUnitsConverter yConverter)
		{
			m_segmentType = segment.m_segmentType;
			m_points = (ExplicitXWaveform)segment.m_points.CloneInternal();
			m_points.setUnits(segment.m_points.YUnitsInternal, segment.m_points.YUnits, yConverter,
				segment.m_points.XUnitsInternal, segment.m_points.XUnits, xConverter);
		}

		/// <summary>
		/// A copy of the segment moved by the offsets (in internal units), e.g. a relative mask
		/// placed at its reference.
		/// </summary>
		public LimitMaskSegment(LimitMaskSegment segment, IUnitsConverter xConverter, IUnitsConverter yConverter, double xOffset, float yOffset)
			: this(segment, xConverter, yConverter)
		{
			m_points.Offset(xOffset, yOffset);
		}

		/// <summary>
		/// The points of the segment, read in XUnits and YUnits.
		/// </summary>
		public IWaveform Points
		{
			get { return m_points; }
		}

		public WhichLimit SegmentType
		{
			get { return m_segmentType; }
		}

		public UnitsType XUnits
		{
			get { return m_points.XUnits; }
			set { m_points.SetXUnits(value); }
		}

		public UnitsType YUnits
		{
			get { return m_points.YUnits; }
			set { m_points.SetYUnits(value); }
		}

		/// <summary>
		/// The first and last x of the segment, in XUnits.
		/// </summary>
		public void GetXRange(out double start, out double end)
		{
			m_points.GetXRange(out start, out end);
		}

		/// <summary>
		/// True when x (in the given units) lies within the segment.
		/// </summary>
		public bool ValidX(double x, UnitsType xUnits)
		{
			if (m_points.Count == 0)
				return false;
			double start, end;
			m_points.GetXRange(out start, out end);
			x = m_points.ConvertX(x, xUnits, m_points.XUnits);
			return x >= start && x <= end;
		}

		/// <summary>
		/// The limit at x (in xUnits), interpolated linearly between the points, in yUnits.
		/// </summary>
		public double GetValue(double x, UnitsType xUnits, UnitsType yUnits)
		{
			int count = m_points.Count;
			if (count == 0)
				return double.NaN;
			WaveformPoint previous = m_points.GetPoint(0, xUnits, yUnits);
			if (count == 1 || x <= previous.x)
				return previous.yMaximum;
			for (int i = 1; i < count; i++)
			{
				WaveformPoint next = m_points.GetPoint(i, xUnits, yUnits);
				if (x <= next.x)
				{
					if (next.x == previous.x)
						return Math.Max(previous.yMaximum, next.yMaximum);
					return previous.yMaximum + (next.yMaximum - previous.yMaximum) * (x - previous.x) / (next.x - previous.x);
				}
				previous = next;
			}
			return previous.yMaximum;
		}

		/// <summary>
		/// Reads the points saved with the waveform's Save.
		/// </summary>
		public void Restore(XmlReader reader)
		{
			m_points.Restore(reader);
		}

		private void SetPoints(Triplet[] points)
		{
			m_points.SetCount(points.Length);
			for (int i = 0; i < points.Length; i++)
			{
				m_points.SetPoint(i, new WaveformPoint(points[i].Val1, (float)points[i].Val2, (float)points[i].Val2));
			}
		}
	}
}
