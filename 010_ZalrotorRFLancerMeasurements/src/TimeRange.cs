/*
 * Holds a span between two time stamps with a validity flag, tested inclusively at both ends and
 * measured as End minus Beginning.
 */
using System;

using Zalrotor.RF.RSA.Shared;
 
namespace Zalrotor.RF.Lancer.Measurements
{
	[Serializable]
	public struct TimeRange
	{
		public TimeStamp Beginning;
		public TimeStamp End;
		public bool Valid;

        public TimeRange(TimeStamp beginning, TimeStamp end)
        { Beginning = beginning; End = end; Valid = true; }

		/// <summary>
		/// The argument is ignored; this yields an invalid zero range, as default(TimeRange) also
		/// does.
		/// </summary>
		public TimeRange(int unused) 
        { Beginning = new TimeStamp(0); End = new TimeStamp(0); Valid = false; }

        public bool InRange(TimeStamp ts)
        { return (TimeStamp.Difference(ts, Beginning) >= 0 && TimeStamp.Difference(ts, End) <= 0); }

        public decimal Range { get { return TimeStamp.Difference(End, Beginning); } }
	}
}
