using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Interface used by controls that display and/or alter string parameters.  The string parameter is generally a <em>name or description of a setting</em>,
    /// storage object or file name.
    /// </summary>
    public interface IStringParameter : IParameter
    {
        /// <summary>
        /// Provides access to the string value held in the parameter.
        /// </summary>
        string Value
        {
            // The current string. Value changes are reported through ValueChanged.
            get; set;
        }

        /// <summary>
        /// Accesses the default string value for the string parameter.
        /// </summary>
        string DefaultValue
        {
            // The value used when the parameter is defaulted.
            get;
        }

        /// <summary>
        /// Event fired when the parameter has changed its text.
        /// </summary>
        event EventHandler ValueChanged;

        /// <summary>
        /// Sets the value entirely from scratch.  This requires a <c>getValue</c> command to update the value independently.
        /// </summary>
        SetVal SetValue(string val);

        /// <summary>
        /// Converts the internal value of the string parameter to the specified attributes style string.   See <see cref="StringAttribute"/> for context
        /// to aguide the choice of which string to return.
        /// </summary>
        string ToString(StringAttribute whichAttribute);

        /// <summary>
        /// Converts the internal value of the numeric parameter to a string.  This is equivalent to
        /// calling <c>ToString(StringAttribute.LONG_NAME)</c>.
        /// </summary>
        new string ToString();
    }

}
