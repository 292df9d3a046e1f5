namespace Zalrotor.RF.RSA.Shared
{
    /// <summary>
    /// Provides indirect access to the GUI.
    /// </summary>
    public interface IAnalysisWindow
    {
        /// <summary>
        /// Open the measurement control panel in the GUI
        /// </summary>
        void OpenMeasurementControlPanel();
    }
}
