using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Provides read-only access to a string setting.
    /// </summary>
    public interface IReadOnlyStringSetting
    {
        /// <summary>
        /// Current string value.
        /// </summary>
        string Value { get; }

        /// <summary>
        /// Raised when Value changes.
        /// </summary>
        event EventHandler ValueChanged;
    }
}
