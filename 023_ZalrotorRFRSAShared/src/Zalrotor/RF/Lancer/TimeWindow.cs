using System;

namespace Zalrotor.RF.Lancer
{
	//====================================================================
	/// <summary>
	/// TimeWindow describes a time value and an offset from which a record is
	/// composed, or a span of time.
	/// </summary>
	[Serializable]
	public struct TimeWindow
	{
		//====================================================================
		// Public Variables
		//====================================================================
		/// <summary>
		/// The start value.
		/// </summary>
		public double Start;
		/// <summary>
		/// The length.
		/// </summary>
		public double Length;

		/// <summary>
		/// A start and length of -1 mark the invalid window; any window holding both values equals
		/// Invalid.
		/// </summary>
		private static TimeWindow s_invalid = new TimeWindow(-1, -1);

		//====================================================================
		/// <summary>
		/// Constructs a new TimeWindow object.
		/// </summary>
		/// <param name="start">The start value.</param>
		/// <param name="length">The length.</param>
		public TimeWindow(double start, double length)
		{
			Start = start;
			Length = length;
		}
		//====================================================================
		/// <summary>
		/// Gets the end of the window.
		/// </summary>
		public double End
		{
			// Start 2.0 with length 0.5 ends at 2.5.
			get { return Start + Length; }
		}
		//====================================================================
		/// <summary>
		/// Gets a TimeWindow that is invalid.
		/// </summary>
		public static TimeWindow Invalid
		{
			// Returned by value, so changing the public fields of the result leaves the shared
			// window unchanged.
			get { return s_invalid; }
		}
	
		public static bool operator == (TimeWindow t1, TimeWindow t2) {
			// Exact double comparison: a NaN field never compares equal.
			return (t1.Start == t2.Start && t1.Length == t2.Length);
		}
	
		public static bool operator != (TimeWindow t1, TimeWindow t2) {
			return !(t1 == t2);
		}
	}
}
