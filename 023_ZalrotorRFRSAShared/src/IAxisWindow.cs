namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Contains a set of parameters that define a window into a scaled axis.
	/// </summary>
	public interface IAxisWindow
	{
		/// <summary>
		/// The pivot used in scaling or shifting the axis.
		/// </summary>
		double PivotPosition { get; set; }

		/// <summary>
		/// The scaling factor to apply.
		/// </summary>
		INumericParameter Scale { get; }

		/// <summary>
		/// The axis offset.
		/// </summary>
		INumericParameter Offset { get; }

		/// <summary>
		/// Resets the window to a full scale view.
		/// </summary>
		void ResetWindow();

		/// <summary>
		/// Whether this is a scale or shift (offset) window.
		/// </summary>
		OffsetMode OffsetMode { get; }
	}
}
