/*
 * A settings panel with a "Scale" tab and a "Prefs" tab. The two-argument constructor binds the
 * scale control's horizontal axis to the time start and scale, and its vertical axis to the top,
 * bottom, scale and auto scale of the time-overview parameters, using the system power units. It
 * also binds the display control to the graph, maximum trace point and decimation factor
 * parameters. The parameterless constructor only builds the controls, so they stay unbound and
 * Defaultable returns null.
 */
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements {
    public class TimeOverviewControlPanel : ControlPanel {
        private Zalrotor.RF.Lancer.PluginsShared.PowerVerticalScaleControl scaleControl1;
        private TabPage tabPageScale;
        private ITimeOverviewParameters parameters;
        private TabPage tabPage1;
        private TabControl tabControl1;
        private DecimatableDisplayUserControl displayUserControl1;
        private System.ComponentModel.IContainer components;
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        ITimeOverviewParameters timeOverviewParameters;

        public TimeOverviewControlPanel() {
            this.InitializeComponent();
        }

        public TimeOverviewControlPanel(ITimeOverviewParameters timeOverviewParameters,
                                       ILancerAnalysisParameters systemParameters) {
            this.InitializeComponent();
            this.timeOverviewParameters = timeOverviewParameters;

            // Bind time scale controls.
            scaleControl1.HorizontalResetScaleParameter
                = timeOverviewParameters.ResetTimeScale;
            // ResetTimeScale serves both as the horizontal reset parameter and as the third
            // horizontal argument.
            scaleControl1.SetHorizParameters(timeOverviewParameters.HorizontalStart,
                                             timeOverviewParameters.HorizontalScale,
                                             timeOverviewParameters.ResetTimeScale);

            // Bind vertical scale controls.
            scaleControl1.VerticalResetScaleParameter
                = timeOverviewParameters.VerticalResetScale;
            // Power units come from the system parameters rather than the time-overview
            // parameters.
            scaleControl1.SetPowerVerticalScaling(timeOverviewParameters.TopOfGraph,
                                                  timeOverviewParameters.BottomOfGraph,
                                                  timeOverviewParameters.VerticalScale,
                                                  timeOverviewParameters.VerticalAutoScale,
                                                  systemParameters.PowerUnits);

            // Bind display controls
            displayUserControl1.GraphParameters = timeOverviewParameters.Graph;
            displayUserControl1.MaxTraceParameter = timeOverviewParameters.MaximumTracePoints;
            displayUserControl1.DecimationFactorParameter = timeOverviewParameters.DecimationFactor;
        }

        protected override void Dispose(bool disposing) {
            if(disposing) {
                // The helper and any components are disposed only when disposing is true; the base
                // control is disposed in both cases.
                helper.Dispose();
                if(components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            tabControl1 = new System.Windows.Forms.TabControl();
            tabPageScale = new System.Windows.Forms.TabPage();
            scaleControl1 = new Zalrotor.RF.Lancer.PluginsShared.PowerVerticalScaleControl();
            tabPage1 = new System.Windows.Forms.TabPage();
            displayUserControl1 = new Zalrotor.RF.Lancer.Measurements.DecimatableDisplayUserControl();
            panelControlArea.SuspendLayout();
            tabControl1.SuspendLayout();
            tabPageScale.SuspendLayout();
            tabPage1.SuspendLayout();
            this.SuspendLayout();

            buttonRestoreDefaults.Name = "buttonRestoreDefaults";

            buttonClose.Name = "buttonClose";

            panelControlArea.Controls.Add(this.tabControl1);
            panelControlArea.Name = "panelControlArea";

            labelControlPanelName.Name = "labelControlPanelName";
            labelControlPanelName.Text = "Time Overview Settings";

            tabControl1.Controls.Add(tabPageScale);
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Location = new System.Drawing.Point(0, 0);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new System.Drawing.Size(616, 168);
            tabControl1.TabIndex = 8;
            // 
            // tabPageScale
            // 
            tabPageScale.Controls.Add(scaleControl1);
            tabPageScale.Location = new System.Drawing.Point(4, 23);
            tabPageScale.Name = "tabPageScale";
            tabPageScale.Size = new System.Drawing.Size(608, 141);
            tabPageScale.TabIndex = 6;
            tabPageScale.Text = "Scale";
            //
            // scaleControl1
            //
            scaleControl1.Anchor
                = ((System.Windows.Forms.AnchorStyles)
                   ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
            scaleControl1.Font
                = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular,
                                          System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            scaleControl1.Location = new System.Drawing.Point(0, -2);
            scaleControl1.Name = "scaleControl1";
            scaleControl1.Size = new System.Drawing.Size(608, 144);
            scaleControl1.TabIndex = 1;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(displayUserControl1);
            tabPage1.Location = new System.Drawing.Point(4, 23);
            tabPage1.Name = "tabPage1";
            tabPage1.Size = new System.Drawing.Size(608, 141);
            tabPage1.TabIndex = 7;
            tabPage1.Text = "Prefs";
            //
            // displayUserControl1
            // 
            displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular,
                                                               System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            displayUserControl1.Location = new System.Drawing.Point(0, 0);
            displayUserControl1.Name = "displayUserControl1";
            displayUserControl1.Size = new System.Drawing.Size(624, 144);
            displayUserControl1.TabIndex = 0;
            this.Name = "TimeOverviewControlPanel";
            this.PanelName = "Time Overview Settings";
            panelControlArea.ResumeLayout(false);
            tabControl1.ResumeLayout(false);
            tabPageScale.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region ControlPanel implementation
        /// <summary>
        /// Restore defaults act on the time-overview parameters given to the constructor, and this
        /// returns null when the panel was built without them.
        /// </summary>
        protected override IDefaultable Defaultable {
            get { return timeOverviewParameters; }
        }
        #endregion
        #region Misc Helper methods
        private ITimeOverviewParameters Parameters {
            set {
                parameters = value;
            }
            get { return parameters; }
        }
        #endregion
}
}
