namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    public class SignalQualityControlPanel : GPDemodControlPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.Windows.Forms.TabControl tabControlSignalQualitySettings;
        private System.Windows.Forms.TabPage tabPageDisplay;
        private GPDemodDisplayControl gpDemodDispCtrl;
        private System.Windows.Forms.TabPage tabPageModulation;
        private ModulationControl modulationControl1;
        private System.Windows.Forms.TabPage tabPageAdvancedParams;
        private AdvancedParamsControl advancedParamsControl1;
        private System.Windows.Forms.TabPage tabPageAnalysisTime;
        private Zalrotor.RF.RSA.HI.AnalysisTimeControl analysisTimeControl1;
        private System.Windows.Forms.TabPage tabPageFind;
        private FindControl findControl1;

        private System.ComponentModel.Container components = null;

        public SignalQualityControlPanel()
            : base()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        public SignalQualityControlPanel(IGPDigitalDemodParameters analysisParams,
            ILancerAnalysisParameters systemParameters)
            : base(analysisParams)
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();

            // Initialize sub-control parameters.
            this.modulationControl1.SetParameters(analysisParams, systemParameters);
            this.advancedParamsControl1.SetParameters(analysisParams);
            this.findControl1.SetParameters(analysisParams);
            this.analysisTimeControl1.SetParameters(systemParameters,
                analysisParams.TimeUnits, analysisParams.AnalysisLengthRequested, analysisParams.AnalysisLengthActual);

            // Disable these controls.
            this.gpDemodDispCtrl.ShowGraticuleControl = false;
            this.gpDemodDispCtrl.ShowMarkerReadoutControl = false;

            // Initialize other new controls.
            this.gpDemodDispCtrl.symbolReadoutControl.Parameter = analysisParams.SymbolReadout;
        }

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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlSignalQualitySettings = new System.Windows.Forms.TabControl();
            this.tabPageModulation = new System.Windows.Forms.TabPage();
            this.modulationControl1 = new ModulationControl();
            this.tabPageAdvancedParams = new System.Windows.Forms.TabPage();
            this.advancedParamsControl1 = new AdvancedParamsControl();
            this.tabPageFind = new System.Windows.Forms.TabPage();
            this.findControl1 = new FindControl();
            this.tabPageAnalysisTime = new System.Windows.Forms.TabPage();
            this.analysisTimeControl1 = new Zalrotor.RF.RSA.HI.AnalysisTimeControl();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.gpDemodDispCtrl = new GPDemodDisplayControl();
            this.panelControlArea.SuspendLayout();
            this.tabControlSignalQualitySettings.SuspendLayout();
            this.tabPageModulation.SuspendLayout();
            this.tabPageAdvancedParams.SuspendLayout();
            this.tabPageFind.SuspendLayout();
            this.tabPageAnalysisTime.SuspendLayout();
            this.tabPageDisplay.SuspendLayout();
            // 
            // buttonRestoreDefaults
            // 
            this.buttonRestoreDefaults.Name = "buttonRestoreDefaults";
            // 
            // buttonClose
            // 
            this.buttonClose.Name = "buttonClose";
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControlSignalQualitySettings);
            this.panelControlArea.Name = "panelControlArea";
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Name = "labelControlPanelName";
            this.labelControlPanelName.Text = "Signal Quality Settings";
            // 
            // tabControlSignalQualitySettings
            // 
            this.tabControlSignalQualitySettings.Controls.Add(this.tabPageModulation);
            this.tabControlSignalQualitySettings.Controls.Add(this.tabPageAdvancedParams);
            this.tabControlSignalQualitySettings.Controls.Add(this.tabPageFind);
            this.tabControlSignalQualitySettings.Controls.Add(this.tabPageAnalysisTime);
            this.tabControlSignalQualitySettings.Controls.Add(this.tabPageDisplay);
            this.tabControlSignalQualitySettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlSignalQualitySettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlSignalQualitySettings.Name = "tabControlSignalQualitySettings";
            this.tabControlSignalQualitySettings.SelectedIndex = 0;
            this.tabControlSignalQualitySettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlSignalQualitySettings.TabIndex = 0;
            // 
            // tabPageModulation
            // 
            this.tabPageModulation.Controls.Add(this.modulationControl1);
            this.tabPageModulation.Location = new System.Drawing.Point(4, 23);
            this.tabPageModulation.Name = "tabPageModulation";
            this.tabPageModulation.Size = new System.Drawing.Size(608, 141);
            this.tabPageModulation.TabIndex = 1;
            this.tabPageModulation.Text = "Modulation";
            // 
            // modulationControl1
            // 
            this.modulationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.modulationControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.modulationControl1.Location = new System.Drawing.Point(0, 0);
            this.modulationControl1.Name = "modulationControl1";
            this.modulationControl1.Size = new System.Drawing.Size(608, 141);
            this.modulationControl1.TabIndex = 0;
            // 
            // tabPageAdvancedParams
            // 
            this.tabPageAdvancedParams.Controls.Add(this.advancedParamsControl1);
            this.tabPageAdvancedParams.Location = new System.Drawing.Point(4, 23);
            this.tabPageAdvancedParams.Name = "tabPageAdvancedParams";
            this.tabPageAdvancedParams.Size = new System.Drawing.Size(608, 141);
            this.tabPageAdvancedParams.TabIndex = 2;
            this.tabPageAdvancedParams.Text = "Advanced Params";
            // 
            // advancedParamsControl1
            // 
            this.advancedParamsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.advancedParamsControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.advancedParamsControl1.Location = new System.Drawing.Point(0, 0);
            this.advancedParamsControl1.Name = "advancedParamsControl1";
            this.advancedParamsControl1.Size = new System.Drawing.Size(608, 141);
            this.advancedParamsControl1.TabIndex = 0;
            // 
            // tabPageFind
            // 
            this.tabPageFind.Controls.Add(this.findControl1);
            this.tabPageFind.Location = new System.Drawing.Point(4, 23);
            this.tabPageFind.Name = "tabPageFind";
            this.tabPageFind.Size = new System.Drawing.Size(608, 141);
            this.tabPageFind.TabIndex = 4;
            this.tabPageFind.Text = "Find";
            // 
            // findControl1
            // 
            this.findControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.findControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.findControl1.Location = new System.Drawing.Point(0, 0);
            this.findControl1.Name = "findControl1";
            this.findControl1.Size = new System.Drawing.Size(608, 141);
            this.findControl1.TabIndex = 0;
            // 
            // tabPageAnalysisTime
            // 
            this.tabPageAnalysisTime.Controls.Add(this.analysisTimeControl1);
            this.tabPageAnalysisTime.Location = new System.Drawing.Point(4, 23);
            this.tabPageAnalysisTime.Name = "tabPageAnalysisTime";
            this.tabPageAnalysisTime.Size = new System.Drawing.Size(608, 141);
            this.tabPageAnalysisTime.TabIndex = 3;
            this.tabPageAnalysisTime.Text = "Analysis Time";
            // 
            // analysisTimeControl1
            // 
            this.analysisTimeControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.analysisTimeControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.analysisTimeControl1.Location = new System.Drawing.Point(0, 0);
            this.analysisTimeControl1.Name = "analysisTimeControl1";
            this.analysisTimeControl1.Size = new System.Drawing.Size(608, 141);
            this.analysisTimeControl1.TabIndex = 0;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.Controls.Add(this.gpDemodDispCtrl);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 0;
            this.tabPageDisplay.Text = "Prefs";
            // 
            // gpDemodDispCtrl
            // 
            this.gpDemodDispCtrl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gpDemodDispCtrl.Location = new System.Drawing.Point(0, 0);
            this.gpDemodDispCtrl.Name = "gpDemodDispCtrl";
            this.gpDemodDispCtrl.Size = new System.Drawing.Size(608, 152);
            this.gpDemodDispCtrl.TabIndex = 0;
            // 
            // SignalQualityControlPanel
            // 
            this.Name = "SignalQualityControlPanel";
            this.PanelName = "Signal Quality Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlSignalQualitySettings.ResumeLayout(false);
            this.tabPageModulation.ResumeLayout(false);
            this.tabPageAdvancedParams.ResumeLayout(false);
            this.tabPageFind.ResumeLayout(false);
            this.tabPageAnalysisTime.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
        }
        #endregion
    }
}
