namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// This is a read/write interface to <see cref="IReadOnlyNumericSetting" />.  It adds a <c>Value</c> property and the corresponding <c>SetValue()</c> method.  This interface should be used to to parameter values when one does not need the extended functionality that <see cref="INumericParameter" />
    /// provides.  Likewise <see cref="IReadOnlyNumericSetting" /> should be used when one only needs to query parameter status.
    /// </summary>
    public interface INumericSetting : IReadOnlyNumericSetting
    {
        /// <summary>
        /// Gets or sets the amplitude value in the underlying base units domain.  The base units are described by <c>Reference</c>.
        /// 
        /// If the control is in auto setup mode, <c>SetValue()</c> will not modify the underlying value.
        /// </summary>
        double Value { get; set; }

        /// <summary>
        /// Provides value only: this does not change any range information, or switch to auto controlled mode.
        /// This invokes automatic clipping to the range.
        /// </summary>
        SetVal SetValue(double val);
    }
}
