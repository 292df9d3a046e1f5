using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// associated with an IReadOnlyBooleanSetting object
	/// </summary>
	public interface IReadOnlyBooleanParameter : IParameter
	{
		/// <summary>
		/// Gets the value of a boolean setting.  True is on;  false is off.
		/// </summary>
		bool Value { get; }

		/// <summary>
		/// Fires when the boolean value has changed.
		/// </summary>
		event EventHandler ValueChanged;
	}
}
