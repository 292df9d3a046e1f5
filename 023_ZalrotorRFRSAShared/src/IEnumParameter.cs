namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// An interface for an enumeration with a value.
	/// </summary>
	public interface IEnumParameterBase : IParameter, IDisposed2, IDefaultable
	{
		/// <summary>
		/// Gets/sets the current value as a string.
		/// </summary>
		string ValueString { get; set; }

		/// <summary>
		/// Sets the current value using a string.
		/// </summary>
		SetVal SetValueString(string val);
	}

	/// <summary>
	/// An interface for an enumeration with a value
	/// that is an exact member of an enum derived object.
	/// </summary>
	public interface IEnumParameter<T> : IEnumSetting<T>, IEnumReadOnlySetting<T>, IEnumParameterBase, IParameter, IDisposed2, IDefaultable
	{
		/// <summary>
		/// Gets/sets the value.
		/// </summary>
		T Value { get; set; }

		/// <summary>
		/// Gets the default value;
		/// </summary>
		T DefaultValue { get; }

		/// <summary>
		/// Converts the current value to a string.
		/// </summary>
		string ToString(EnumParameterAttribute whichAttribute);

		/// <summary>
		/// Converts the current value to a string.
		/// </summary>
		string ToString();

		/// <summary>
		///  Converts the given value to a string.
		/// </summary>
		string ToString(T val);

		/// <summary>
		/// Converts the given value to a string.
		/// </summary>
		string ToString(T val, bool abbreviation);
	}
}
