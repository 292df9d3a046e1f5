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
		// Fields, not properties: measurements fill a span in place and pass Start by ref.
		public TimeStamp TimeReference;
		public double Start;
		public double Length;
		public int RecordId;
		public int RecordSetId;
		private bool m_valid;

		private static AcquisitionTimeSpan s_invalid = new AcquisitionTimeSpan();

		public AcquisitionTimeSpan(TimeStamp timeReference, double start, double length, int recordId, int recordSetId)
		{
			TimeReference = timeReference;
			Start = start;
			Length = length;
			RecordId = recordId;
			RecordSetId = recordSetId;
			m_valid = true;
		}

		/// <summary>
		/// The span of no acquisition; returned by value.
		/// </summary>
		public static AcquisitionTimeSpan InvalidTimeSpan
		{
			get { return s_invalid; }
		}

		public double End
		{
			get { return Start + Length; }
		}

		/// <summary>
		/// A span filled in field by field is valid once it differs from the invalid span.
		/// </summary>
		public bool Valid
		{
			get { return m_valid || !Equals(s_invalid); }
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
