using System;
namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Specifies the type of attribute value
    /// </summary>
    [Serializable()]
    public enum StringAttribute
    {
        /// <summary>
        /// Attribute value indicates Value
        /// </summary>
        Value = 0,
        /// <summary>
        /// Attribute value indicates Default Value
        /// </summary>
        Default,
        // Values that no member above stands for.
        LONG_NAME,
    }
}
