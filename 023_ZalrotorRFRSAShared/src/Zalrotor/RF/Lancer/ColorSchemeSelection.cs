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
		Classic,
		// Other names that callers use for the values above.
		Zalrotor = Classic,
		DefaultScheme = Classic,
		[ValueDescription("Thunderstorm")]
		Secondary = Dark,
		[ValueDescription("Thunderstorm")]
		ColorScheme = Dark,
		BlackWhite = Light,		
	}
}
