using System;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// An array of parameters.
	/// </summary>
	public interface IArrayParameter<T> : IParameter, IDisposed2, IDefaultable
	{
		/// <summary>
		/// Get/set the value of an element.
		/// </summary>
		T this[int index] { get; set; }

		/// <summary>
		/// Get/set the array size.
		/// </summary>
		int Count { get; set; }

		/// <summary>
		/// Value changed event.
		/// </summary>
		event EventHandler ValueChanged;

		/// <summary>
		/// Count changed event.
		/// </summary>
		event EventHandler CountChanged;

		/// <summary>
		/// Set value.
		/// </summary>
		SetVal SetValue(RSAArray<T> val);

		/// <summary>
		/// Set value.
		/// </summary>
		SetVal SetValue(T[] val);

		/// <summary>
		/// Set value of an element.
		/// </summary>
		SetVal SetValueElement(int index, T val);

		/// <summary>
		/// Clear the array.
		/// </summary>
		void Clear();

		/// <summary>
		/// Get value.
		/// </summary>
		RSAArray<T> GetValue();

		/// <summary>
		/// Get default value.
		/// </summary>
		RSAArray<T> GetDefault();

		/// <summary>
		/// Get default value.
		/// </summary>
		void GetDefault(ref RSAArray<T> val);
	}
}
