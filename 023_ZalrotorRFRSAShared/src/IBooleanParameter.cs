namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// IBooleanParameter
	/// </summary>
	public interface IBooleanParameter : IReadOnlyBooleanParameter, IParameter, IDisposed2, IDefaultable
	{
		/// <summary>
		/// Get/set the value of the property.
		/// </summary>
		bool Value { get; set; }

		/// <summary>
		/// Get the default value of the property.
		/// </summary>
		bool DefaultValue { get; }

		/// <summary>
		/// Set the property value.
		/// </summary>
		SetVal SetValue(bool val);

		/// <summary>
		/// Return the string representation of an attribute of the property.
		/// </summary>
		string ToString(BooleanAttribute whichAttribute);

		/// <summary>
		/// Return the full string representation of the property.
		/// </summary>
		string ToString();
	}
}
