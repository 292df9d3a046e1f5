using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.Serialization;

using Zalrotor.RF.RSA.Shared;

using Zalrotor.RF.Lancer.PluginsShared;


/*****************************************************************************
 * SpectrumControlPanel.Designer.cs
 *
 * The File contains the partial class 
 * SpectrumControlPanel which is the main form for
 * Spectrum Analysis measurement.
 * ******************************************************************************/
namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Class definition for SpectrumControlPanel. This is the control panel for the settings
    /// tab when Spectrum Analysis is the active measurement
    /// </summary>
    public partial class SpectrumControlPanel : ControlPanel, IControlPanelWithTracesTab
    {
        /// <summary>
        /// The Content Panne's Controls Container
        /// </summary>
        private System.ComponentModel.Container components = null;

        // child controls
        private System.Windows.Forms.TabControl tabControlAnalysisSettings;
        private System.Windows.Forms.TabPage tabPageFreqSpan;
        private Zalrotor.RF.Lancer.PluginsShared.FrequencySpanControl frequencySpanControl1;
        private System.Windows.Forms.TabPage tabPageBW;

    	private System.Windows.Forms.TabPage tabPageScale;
        private Zalrotor.RF.Lancer.Measurements.SpectrumScaleControl spectrumScaleControl;
        private System.Windows.Forms.TabPage tabPageDisplay;
        private Zalrotor.RF.Lancer.Measurements.SpectrumDisplayControl displayUserControl2;
        private System.Windows.Forms.TabPage tabPageTraces;

        private Zalrotor.RF.Lancer.Measurements.SpectrumTraceParametersControl traceParametersControl;
        private Zalrotor.RF.Lancer.Measurements.SpectrumBWControl spectrumBWControl1;

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.tabControlAnalysisSettings = new System.Windows.Forms.TabControl();
            this.tabPageFreqSpan = new System.Windows.Forms.TabPage();
            this.frequencySpanControl1 = new Zalrotor.RF.Lancer.PluginsShared.FrequencySpanControl();
            this.tabPageBW = new System.Windows.Forms.TabPage();
            this.spectrumBWControl1 = new Zalrotor.RF.Lancer.Measurements.SpectrumBWControl();
            this.tabPageTraces = new System.Windows.Forms.TabPage();
            this.traceParametersControl = new Zalrotor.RF.Lancer.Measurements.SpectrumTraceParametersControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.spectrumScaleControl = new Zalrotor.RF.Lancer.Measurements.SpectrumScaleControl();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.displayUserControl2 = new Zalrotor.RF.Lancer.Measurements.SpectrumDisplayControl();
            this.panelControlArea.SuspendLayout();
            this.tabControlAnalysisSettings.SuspendLayout();
            this.tabPageFreqSpan.SuspendLayout();
            this.tabPageBW.SuspendLayout();
            this.tabPageTraces.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.tabPageDisplay.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControlAnalysisSettings);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Size = new System.Drawing.Size(72, 48);
            this.labelControlPanelName.Text = "Spectrum Settings";
            // 
            // tabControlAnalysisSettings
            // 
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageFreqSpan);
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageBW);
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageTraces);
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageScale);
            this.tabControlAnalysisSettings.Controls.Add(this.tabPageDisplay);
            this.tabControlAnalysisSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlAnalysisSettings.HotTrack = true;
            this.tabControlAnalysisSettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlAnalysisSettings.Name = "tabControlAnalysisSettings";
            this.tabControlAnalysisSettings.SelectedIndex = 0;
            this.tabControlAnalysisSettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlAnalysisSettings.TabIndex = 2;
            // 
            // tabPageFreqSpan
            // 
            this.tabPageFreqSpan.Controls.Add(this.frequencySpanControl1);
            this.tabPageFreqSpan.Location = new System.Drawing.Point(4, 23);
            this.tabPageFreqSpan.Name = "tabPageFreqSpan";
            this.tabPageFreqSpan.Size = new System.Drawing.Size(608, 141);
            this.tabPageFreqSpan.TabIndex = 12;
            this.tabPageFreqSpan.Text = "Freq & Span";
            // 
            // frequencySpanControl1
            // 
            this.frequencySpanControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.frequencySpanControl1.Location = new System.Drawing.Point(0, 0);
            this.frequencySpanControl1.Name = "frequencySpanControl1";
            this.frequencySpanControl1.Size = new System.Drawing.Size(608, 157);
            this.frequencySpanControl1.TabIndex = 0;
            // 
            // tabPageBW
            // 
            this.tabPageBW.Controls.Add(this.spectrumBWControl1);
            this.tabPageBW.Location = new System.Drawing.Point(4, 23);
            this.tabPageBW.Name = "tabPageBW";
            this.tabPageBW.Size = new System.Drawing.Size(608, 141);
            this.tabPageBW.TabIndex = 7;
            this.tabPageBW.Text = "BW";
            this.tabPageBW.Visible = false;
            // 
            // spectrumBWControl1
            // 
            this.spectrumBWControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spectrumBWControl1.Location = new System.Drawing.Point(0, 0);
            this.spectrumBWControl1.Name = "spectrumBWControl1";
            this.spectrumBWControl1.Size = new System.Drawing.Size(608, 140);
            this.spectrumBWControl1.TabIndex = 0;
            // 
            // tabPageTraces
            // 
            this.tabPageTraces.Controls.Add(this.traceParametersControl);
            this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
            this.tabPageTraces.Name = "tabPageTraces";
            this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
            this.tabPageTraces.TabIndex = 3;
            this.tabPageTraces.Text = "Traces";
            this.tabPageTraces.Visible = false;
            // 
            // traceParametersControl
            // 
            this.traceParametersControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.traceParametersControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.traceParametersControl.Location = new System.Drawing.Point(0, 0);
            this.traceParametersControl.Name = "traceParametersControl";
            this.traceParametersControl.Size = new System.Drawing.Size(608, 141);
            this.traceParametersControl.TabIndex = 4;
            // 
            // tabPageScale
            // 
            this.tabPageScale.Controls.Add(this.spectrumScaleControl);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = "tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(608, 141);
            this.tabPageScale.TabIndex = 11;
            this.tabPageScale.Text = "Scale";
            this.tabPageScale.Visible = false;
            // 
            // spectrumScaleControl
            // 
            this.spectrumScaleControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.spectrumScaleControl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spectrumScaleControl.Location = new System.Drawing.Point(-8, 0);
            this.spectrumScaleControl.Name = "spectrumScaleControl";
            this.spectrumScaleControl.Size = new System.Drawing.Size(624, 144);
            this.spectrumScaleControl.TabIndex = 0;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.Controls.Add(this.displayUserControl2);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 10;
            this.tabPageDisplay.Text = "Prefs";
            this.tabPageDisplay.Visible = false;
            // 
            // displayUserControl2
            // 
            this.displayUserControl2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayUserControl2.Location = new System.Drawing.Point(0, 0);
            this.displayUserControl2.Name = "displayUserControl2";
            this.displayUserControl2.Size = new System.Drawing.Size(608, 152);
            this.displayUserControl2.TabIndex = 0;
            // 
            // SpectrumControlPanel
            // 
            this.Name = "SpectrumControlPanel";
            this.PanelName = "Spectrum Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlAnalysisSettings.ResumeLayout(false);
            this.tabPageFreqSpan.ResumeLayout(false);
            this.tabPageBW.ResumeLayout(false);
            this.tabPageTraces.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        internal void OpenFreqAndSpanTab()
        {
            tabControlAnalysisSettings.SelectedTab = this.tabPageFreqSpan;

        }

        internal void SelectSpanControl()
        {
            this.frequencySpanControl1.SelectSpanControl();
        }

        internal void OpenBWTab()
        {
            tabControlAnalysisSettings.SelectedTab = this.tabPageBW;

        }

        internal void SelectBWControl()
        {
            spectrumBWControl1.SelectBWControl();
        }

        #region IControlPanelWithTracesTab Members

        public void ShowTraceTab()
        {
            this.tabControlAnalysisSettings.SelectedTab = this.tabPageTraces;
        }

        #endregion
    }
}
