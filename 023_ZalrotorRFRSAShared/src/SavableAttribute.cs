using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Marks an interface whose objects take part in saving and restoring setups.
	/// </summary>
	[AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
	public class SavableAttribute : Attribute
	{
	}
}
