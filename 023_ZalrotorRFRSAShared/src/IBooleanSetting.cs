using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A setting with a value and a maximum and minimum limit.
	/// </summary>
	public interface IBooleanSetting
	{
		/// <summary>
		/// The current value.
		/// </summary>
		bool Value { get; set; }

		/// <summary>
		/// The event raised when this value is changed.
		/// </summary>
		event System.EventHandler ValueChanged;
	}
}
