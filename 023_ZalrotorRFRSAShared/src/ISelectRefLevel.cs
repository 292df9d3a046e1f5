namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// A simple interface that indicates a setup supports the ability to have a ref level control
    /// selected by GPIB commands or programmatically.
    /// </summary>
    public interface ISelectRefLevel
    {
        /// <summary>
        /// Performs the selection if the resource is supported in this instance.  This selection
        /// is typically to trigger the execution of the RF knob selector gui control when
        /// analysis are not using the gui, but are using the GPIB interface.
        /// </summary>
        void SelectRefLevelControl();
    }
}
