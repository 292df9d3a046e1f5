using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Provides access to a setting for use with an object that contains a string setting for some measurePrf or aspect of the object.
	/// This includes settings such as a file name, save name or location, object instance, trace persistence <em>styles</em> or other strings.
	/// </summary>
	public interface IStringSetting
	{
		/// <summary>
		/// Sets and gets the value of the string setting.
		/// </summary>
		string Value { get; set; }

		/// <summary>
		/// Event fired when the setting has changed its value.
		/// </summary>
		event EventHandler ValueChanged;
	}
}
