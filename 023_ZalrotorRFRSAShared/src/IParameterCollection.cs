using System;

namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A collection of parameters accessed by identifier.
    /// </summary>
    public interface IParameterCollection
    {
        /// <summary>
        /// Looks up a parameter by identifier.
        /// </summary>
        IParameter GetItem(Identifier id);

        /// <summary>
        /// Looks up a parameter by its string id.
        /// </summary>
        IParameter GetItem(string id);

        /// <summary>
        /// Number of parameters; CountChanged fires when it changes.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Raised when parameters are added or removed.
        /// </summary>
        event EventHandler CountChanged;
    }
}
