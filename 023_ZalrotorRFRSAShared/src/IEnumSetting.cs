namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// A setting of an enumeration.
	/// </summary>
	public interface IEnumSetting<T> : IEnumReadOnlySetting<T>
	{
		/// <summary>
		/// Gets/sets the current value.
		/// </summary>
		T Value { get; set; }

		/// <summary>
		/// Sets the current value.
		/// </summary>
		SetVal SetValue(T val);
	}
}
