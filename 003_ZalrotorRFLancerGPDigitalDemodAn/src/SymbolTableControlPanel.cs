/*
 * Builds the settings panel for the symbol table view, with five tab pages hosted in the base
 * panel's control area: modulation, advanced parameters, find, analysis time and display
 * preferences. The parameterized constructor first creates the controls, then hands each tab's
 * control the parameter objects it works on.
 */
namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Zalrotor.RF.RSA.HI;

    public class SymbolTableControlPanel : GPDemodControlPanel
    {
        private System.Windows.Forms.TabControl tabControlSymbolTable;
        private System.Windows.Forms.TabPage tabPageDisplay;
        private GPDemodDisplayControl gpDemodDispCtrl;
        private System.Windows.Forms.TabPage tabPageModulation;
        private ModulationControl modulationControl1;
        private System.Windows.Forms.TabPage tabPageAdvancedParams;
        private AdvancedParamsControl advancedParamsControl1;
        private TabPage tabPageAnalysisTime;
        private AnalysisTimeControl analysisTimeControl1;
        private TabPage tabPageFind;
        private FindControl findControl1;

        /// <summary>
        /// Not assigned in InitializeComponent, so Dispose checks it for null.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Builds the controls without binding any parameters, because SetParameters is not called
        /// on any tab's control here.
        /// </summary>
        public SymbolTableControlPanel()
        {
            InitializeComponent();
        }

        public SymbolTableControlPanel(
            IGPDigitalDemodParameters analysisParams,
            ISymbolTableParameters symbolTableParams,
            ILancerAnalysisParameters systemParameters)
            : base(analysisParams)
        {
            // This must run first, because the child controls used below are created here and
            // would be null otherwise.
            InitializeComponent();
            modulationControl1.SetParameters(analysisParams, systemParameters);
            advancedParamsControl1.SetParameters(analysisParams);
            findControl1.SetParameters(analysisParams);
            // The time control gets single values from analysisParams rather than the object
            // itself: its units and the requested and actual analysis lengths.
            analysisTimeControl1.SetParameters(systemParameters, analysisParams.TimeUnits,
                analysisParams.AnalysisLengthRequested, analysisParams.AnalysisLengthActual);
            // The display control panel is shared by multiple analysis types.  The container passes in the 
            // graph params related to a specific analysis type.  We don't pass in any OTA params.
            // Then we have to manually set the symbol readout parameter.
            this.gpDemodDispCtrl.GraphParameters = symbolTableParams.Graph;
            this.gpDemodDispCtrl.ShowGraticuleControl = false;
            this.gpDemodDispCtrl.symbolReadoutControl.Parameter = analysisParams.SymbolReadout;

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child components are released only on explicit disposal, not when called from a
            // finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // Base cleanup runs in both cases, after the container is disposed.
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlSymbolTable = new System.Windows.Forms.TabControl();
            this.tabPageModulation = new System.Windows.Forms.TabPage();
            this.modulationControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.ModulationControl();
            this.tabPageAdvancedParams = new System.Windows.Forms.TabPage();
            this.advancedParamsControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.AdvancedParamsControl();
            this.tabPageFind = new System.Windows.Forms.TabPage();
            this.findControl1 = new Zalrotor.RF.Lancer.GPDigitalDemodAnalysis.FindControl();
            this.tabPageAnalysisTime = new System.Windows.Forms.TabPage();
            this.analysisTimeControl1 = new Zalrotor.RF.RSA.HI.AnalysisTimeControl();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.gpDemodDispCtrl = new GPDemodDisplayControl();
            this.panelControlArea.SuspendLayout();
            this.tabControlSymbolTable.SuspendLayout();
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
            this.panelControlArea.Controls.Add(this.tabControlSymbolTable);
            this.panelControlArea.Name = "panelControlArea";
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Name = "labelControlPanelName";
            this.labelControlPanelName.Text = "Symbol Table Settings";
            // 
            // tabControlSymbolTable
            // 
            this.tabControlSymbolTable.Controls.Add(this.tabPageModulation);
            this.tabControlSymbolTable.Controls.Add(this.tabPageAdvancedParams);
            this.tabControlSymbolTable.Controls.Add(this.tabPageFind);
            this.tabControlSymbolTable.Controls.Add(this.tabPageAnalysisTime);
            this.tabControlSymbolTable.Controls.Add(this.tabPageDisplay);
            this.tabControlSymbolTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlSymbolTable.Location = new System.Drawing.Point(0, 0);
            this.tabControlSymbolTable.Name = "tabControlSymbolTable";
            this.tabControlSymbolTable.SelectedIndex = 0;
            this.tabControlSymbolTable.Size = new System.Drawing.Size(616, 168);
            this.tabControlSymbolTable.TabIndex = 0;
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
            this.modulationControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
            this.advancedParamsControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
            this.findControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
            this.analysisTimeControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
            this.gpDemodDispCtrl.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.gpDemodDispCtrl.Location = new System.Drawing.Point(0, 0);
            this.gpDemodDispCtrl.Name = "gpDemodDispCtrl";
            this.gpDemodDispCtrl.Size = new System.Drawing.Size(608, 152);
            this.gpDemodDispCtrl.TabIndex = 0;
            // 
            // SymbolTableControlPanel
            // 
            this.Name = "SymbolTableControlPanel";
            this.PanelName = "Symbol Table Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlSymbolTable.ResumeLayout(false);
            this.tabPageModulation.ResumeLayout(false);
            this.tabPageAdvancedParams.ResumeLayout(false);
            this.tabPageFind.ResumeLayout(false);
            this.tabPageAnalysisTime.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);

        }
        #endregion
    }

}
