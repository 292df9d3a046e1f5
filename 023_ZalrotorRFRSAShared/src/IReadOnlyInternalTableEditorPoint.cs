namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Read-only view of one table row holding up to three numeric values.
    /// </summary>
    public interface IReadOnlyInternalTableEditorPoint
    { 
        /// <summary>
        /// Used to view the limit table X value.  For example,
        /// in a lead-mask or trace limit usage, this would
        /// be the frequency domain (Hz) of the mask.
        /// </summary>
        INumericParameter X { get; }

        /// <summary>
        /// View the limit table first parameter.
        /// </summary>
        INumericParameter Y { get; }

        /// <summary>
        /// View the third value in the table.
        /// </summary>
        INumericParameter Z { get; }
    }
}
