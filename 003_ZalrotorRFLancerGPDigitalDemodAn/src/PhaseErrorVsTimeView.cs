using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// View for the Phase Error vs. Time measurement.
    /// </summary>
    internal class PhaseErrorVsTimeView : ErrorVsTimeView
    {
        /// <summary>
        /// Mandatory measurement plug-in constructor.
        /// </summary>
        /// <param name="system">The system that contains this measurement.</param>
        /// <param name="measurement">The measurement target.</param>
        /// <param name="viewId">The view identifier.</param>
        public PhaseErrorVsTimeView(IRSASystem system, IMeasurement measurement, int viewId)
            : base(system, measurement, viewId, new PhaseErrorInformation())
        {
            // The window title comes from the shared phase error view information.
            this.Text = PhaseErrorInformation.Information.DisplayName;

            // Set here because the panel is created in the base constructor when parameters are
            // assigned.
            errorVsTimeControlPanel.PanelName = "Phase Error vs Time Settings";
        }
    }
}
