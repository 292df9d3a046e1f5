using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// How a value given by its DisplayAttributes is shown. Default shows it with the attributes'
	/// prefix and rounding mode, and the number of rounding digits its units take by default.
	/// </summary>
	[Serializable]
	public enum DisplayMethod
	{
		Default
	}
}
