using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// An interface for query the disposed state of an object.
	/// </summary>
	public interface IDisposed2
	{
		/// <summary>
		/// True once the object has been disposed; callers holding a reference should check this
		/// before using it.
		/// </summary>
		bool Disposed { get; }
		/// <summary>
		/// Raised on disposal so holders can drop their references.
		/// </summary>
		event EventHandler Disposed2;
	}
}
