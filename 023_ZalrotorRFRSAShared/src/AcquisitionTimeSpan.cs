using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// The part of an acquisition that a result was computed from: the time stamp of the record,
	/// the start (seconds after it) and length of the analyzed span, and the record and record set
	/// it came from. The invalid span (InvalidTimeSpan) belongs to values that no acquisition gave.
	/// </summary>
	[Serializable]
	public struct AcquisitionTimeSpan
	{
		private TimeStamp m_timeReference;
		private double m_start;
		private double m_length;
		private int m_recordId;
		private int m_recordSetId;
		private bool m_valid;

		private static AcquisitionTimeSpan s_invalid = new AcquisitionTimeSpan();

		public AcquisitionTimeSpan(TimeStamp timeReference, double start, double length, int recordId, int recordSetId)
		{
			m_timeReference = timeReference;
			m_start = start;
			m_length = length;
			m_recordId = recordId;
			m_recordSetId = recordSetId;
			m_valid = true;
		}

		/// <summary>
		/// The span of no acquisition; returned by value.
		/// </summary>
		public static AcquisitionTimeSpan InvalidTimeSpan
		{
			get { return s_invalid; }
		}

		public TimeStamp TimeReference
		{
			get { return m_timeReference; }
		}

		public double Start
		{
			get { return m_start; }
		}

		public double Length
		{
			get { return m_length; }
		}

		public double End
		{
			get { return m_start + m_length; }
		}

		public int RecordId
		{
			get { return m_recordId; }
		}

		public int RecordSetId
		{
			get { return m_recordSetId; }
		}

		public bool Valid
		{
			get { return m_valid; }
		}

		/// <summary>
		/// Two spans are the same when all their values are.
		/// </summary>
		public static bool operator ==(AcquisitionTimeSpan a, AcquisitionTimeSpan b)
		{
			return a.Equals(b);
		}

		public static bool operator !=(AcquisitionTimeSpan a, AcquisitionTimeSpan b)
		{
			return !a.Equals(b);
		}
	}
}
