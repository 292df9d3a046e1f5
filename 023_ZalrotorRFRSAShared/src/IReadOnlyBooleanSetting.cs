using System;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Provides read-only access to an object with a boolean setting that represents an attribute of some object.
    /// </summary>
    public interface IReadOnlyBooleanSetting
    {
        /// <summary>
        /// Gets the value.  True is on;  False is off.
        /// </summary>
        bool Value { get; }

        /// <summary>
        /// Fires when the boolean value has changed.
        /// </summary>
        event EventHandler ValueChanged;
    }

}
