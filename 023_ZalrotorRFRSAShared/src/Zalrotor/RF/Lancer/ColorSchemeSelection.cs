using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
	/// <summary>
	/// Enum to sofware-wide color scheme selection.
	/// </summary>
	[Serializable]
	public enum ColorSchemeSelection
	{
		/// <summary>
		/// Display names differ from member names. Classic has no description attribute.
		/// </summary>
		[ValueDescriptionAttribute("Thunderstorm")]
		Dark,
		[ValueDescriptionAttribute("Blizzard")]
		Light,
		Classic		
	}
}
