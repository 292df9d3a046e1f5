namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Wrapper around x, y and z points.
    /// </summary>
    public interface IReadOnlyMaskPoint
    {
        /// <summary>
        /// Provides read-only access to the X attribute of a mask point.
        /// </summary>
        IReadOnlyNumericSetting X
        {
            // Read-only: the point cannot be changed through this interface.
            get;
        }

        /// <summary>
        /// Provides read-only access to the Y attribute of a mask point.
        /// </summary>
        IReadOnlyNumericSetting Y
        {
            // Read-only Y attribute; Z is not exposed here.
            get;
        }
    }
}
