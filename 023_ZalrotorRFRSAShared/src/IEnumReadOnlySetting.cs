using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A read only setting of an enumeration.
	/// </summary>
	public interface IEnumReadOnlySetting<T>
	{
		/// <summary>
		/// Gets the current value.
		/// </summary>
		T Value { get; }

		/// <summary>
		/// Gets acceptable range.
		/// </summary>
		T[] Range { get; }
		
		/// <summary>
		/// Event raised when the value changes.
		/// </summary>
		event System.EventHandler ValueChanged;
		
		/// <summary>
		/// Event raised when the range changes.
		/// </summary>
		event System.EventHandler RangeChanged;
	}
}
