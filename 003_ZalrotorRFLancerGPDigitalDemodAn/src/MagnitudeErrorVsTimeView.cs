namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// View for the Magnitude Error vs. Time measurement.
    /// </summary>
    internal class MagnitudeErrorVsTimeView : ErrorVsTimeView
    {
        /// <summary>
        /// Mandatory measurement plug-in constructor.
        /// </summary>
        /// <param name="system">The system that contains this measurement.</param>
        /// <param name="measurement">The measurement target.</param>
        /// <param name="viewId">The view identifier.</param>
        public MagnitudeErrorVsTimeView(Zalrotor.RF.RSA.Shared.IRSASystem system, Zalrotor.RF.RSA.Shared.IMeasurement measurement, int viewId)
            : base(system, measurement, viewId, new MagnitudeErrorInformation())
        {
            // The window title comes from the shared magnitude error view information.
            this.Text = MagnitudeErrorInformation.Information.DisplayName;

            // Set after base construction, which is when the settings panel exists.
            errorVsTimeControlPanel.PanelName = "Magnitude Error vs Time Settings";
        }
    }
}
