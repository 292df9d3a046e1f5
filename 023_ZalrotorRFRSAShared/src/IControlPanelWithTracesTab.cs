namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Provides indirect access to the GUI.
    /// </summary>
    public interface IControlPanelWithTracesTab
    {
        /// <summary>
        /// Open the control panel hosting traces to the Traces tab in the GUI
        /// </summary>
        void ShowTraceTab();
    }
}
