namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// View for the EVM vs. Time measurement.
    /// </summary>
    internal class EVMVsTimeView : ErrorVsTimeView
    {
        /// <summary>
        /// Mandatory measurement plug-in constructor.
        /// </summary>
        /// <param name="system">The system that contains this measurement.</param>
        /// <param name="measurement">The measurement target.</param>
        /// <param name="viewId">The view identifier.</param>
        public EVMVsTimeView(Zalrotor.RF.RSA.Shared.IRSASystem system, Zalrotor.RF.RSA.Shared.IMeasurement measurement, int viewId)
            : base(system, measurement, viewId, new EVMVsTimeInformation())
        {
            // Keeps the panel name inherited from ErrorVsTimeControlPanel, unlike the phase and
            // magnitude views.
            this.Text = EVMVsTimeInformation.Information.DisplayName;
        }
    }
}
