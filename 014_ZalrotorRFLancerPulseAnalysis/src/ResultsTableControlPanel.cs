/*
 * Settings panel for the pulse table, holding five tabs: measurements, params, define, levels and
 * frequency estimation. The constructor builds the controls first and then hands the shared pulse
 * parameters to every tab. The measurements and params tabs also receive the system parameters,
 * and the measurements tab alone receives the table parameters. Defaults are restored through the
 * table parameters, and disposing the panel also disposes both containers.
 */
using System.ComponentModel;
using Zalrotor.RF.RSA.Shared;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer;
using System.Drawing;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class ResultsTableControlPanel : ControlPanel
    {
        private TabControl tabControlResultsTableSettings;
        private TabPage tabPageMsmts;
        private TabPage tabPageParams;
        private MeasurementsControl measurementsControl1;
        private ParametersControl parametersControl1;
        private TabPage tabPageDefine;
        private DefineControl defineControl1;
        private TabPage tabPageLevels;
        private LevelsControl levelsControl1;
        private TabPage tabPageFreqEstimation;
        private FreqEstimationControl freqEstimationControl1;
        private IResultsTableParameters resultsTableParams;

        private DisposableContainer m_disposables = new DisposableContainer();
        private System.ComponentModel.IContainer components = new System.ComponentModel.Container();

        public ResultsTableControlPanel(IPulseParameters analysisParams,
                                        IResultsTableParameters resultsTableParams,
                                        ILancerAnalysisParameters systemParameters)
        {
            // The child controls are created here, so this call must precede the SetParameters
            // calls below.
            this.InitializeComponent();

            this.resultsTableParams = resultsTableParams;

            measurementsControl1.SetParameters(analysisParams, resultsTableParams, systemParameters);
            parametersControl1.SetParameters(analysisParams, systemParameters);
            defineControl1.Parameters = analysisParams;
            levelsControl1.Parameters = analysisParams;
            freqEstimationControl1.Parameters = analysisParams;
        }

        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit dispose, before the base class
            // cleans up.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                m_disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override IDefaultable Defaultable
        {
            // Resetting to defaults applies to the table parameters, not to the shared pulse
            // parameters.
            get { return this.resultsTableParams; }
        }

        /// <summary>
        /// Layout is suspended on the panel, the tab control and every page while the controls are
        /// added. It is resumed at the end without forcing an immediate layout.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlResultsTableSettings = new System.Windows.Forms.TabControl();
            this.tabPageMsmts = new System.Windows.Forms.TabPage();
            this.measurementsControl1 = new MeasurementsControl();
            this.tabPageParams = new System.Windows.Forms.TabPage();
            this.parametersControl1 = new ParametersControl();
            this.tabPageDefine = new System.Windows.Forms.TabPage();
            this.defineControl1 = new DefineControl();
            this.tabPageLevels = new System.Windows.Forms.TabPage();
            this.levelsControl1 = new LevelsControl();
            this.tabPageFreqEstimation = new System.Windows.Forms.TabPage();
            this.freqEstimationControl1 = new FreqEstimationControl();
            this.panelControlArea.SuspendLayout();
            this.tabControlResultsTableSettings.SuspendLayout();
            this.tabPageMsmts.SuspendLayout();
            this.tabPageParams.SuspendLayout();
            this.tabPageDefine.SuspendLayout();
            this.tabPageLevels.SuspendLayout();
            this.tabPageFreqEstimation.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControlResultsTableSettings);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Text = "Pulse Table Settings";
            // 
            // tabControlResultsTableSettings
            // 
            this.tabControlResultsTableSettings.Controls.Add(this.tabPageMsmts);
            this.tabControlResultsTableSettings.Controls.Add(this.tabPageParams);
            this.tabControlResultsTableSettings.Controls.Add(this.tabPageDefine);
            this.tabControlResultsTableSettings.Controls.Add(this.tabPageLevels);
            this.tabControlResultsTableSettings.Controls.Add(this.tabPageFreqEstimation);
            this.tabControlResultsTableSettings.Dock = DockStyle.Fill;
            this.tabControlResultsTableSettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlResultsTableSettings.Name = "tabControlResultsTableSettings";
            this.tabControlResultsTableSettings.SelectedIndex = 0;
            this.tabControlResultsTableSettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlResultsTableSettings.TabIndex = 8;
            // 
            // tabPageMsmts
            // 
            this.tabPageMsmts.BackColor = SystemColors.Control;
            this.tabPageMsmts.Controls.Add(this.measurementsControl1);
            this.tabPageMsmts.Location = new System.Drawing.Point(4, 23);
            this.tabPageMsmts.Name = "tabPageMsmts";
            this.tabPageMsmts.Size = new System.Drawing.Size(608, 141);
            this.tabPageMsmts.TabIndex = 0;
            this.tabPageMsmts.Text = "Measurements";
            // 
            // measurementsControl1
            // 
            this.measurementsControl1.Dock = DockStyle.Fill;
            this.measurementsControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.measurementsControl1.Location = new System.Drawing.Point(0, 0);
            this.measurementsControl1.Name = "measurementsControl1";
            this.measurementsControl1.Size = new System.Drawing.Size(608, 141);
            this.measurementsControl1.TabIndex = 0;
            // 
            // tabPageParams
            // 
            this.tabPageParams.BackColor = SystemColors.Control;
            this.tabPageParams.Controls.Add(this.parametersControl1);
            this.tabPageParams.Location = new System.Drawing.Point(4, 23);
            this.tabPageParams.Name = "tabPageParams";
            this.tabPageParams.Size = new System.Drawing.Size(608, 141);
            this.tabPageParams.TabIndex = 1;
            this.tabPageParams.Text = "Params";
            // 
            // parametersControl1
            // 
            this.parametersControl1.Dock = DockStyle.Fill;
            this.parametersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.parametersControl1.Location = new System.Drawing.Point(0, 0);
            this.parametersControl1.Name = "parametersControl1";
            this.parametersControl1.Size = new System.Drawing.Size(608, 141);
            this.parametersControl1.TabIndex = 0;
            // 
            // tabPageDefine
            // 
            this.tabPageDefine.BackColor = SystemColors.Control;
            this.tabPageDefine.Controls.Add(this.defineControl1);
            this.tabPageDefine.Location = new System.Drawing.Point(4, 23);
            this.tabPageDefine.Name = "tabPageDefine";
            this.tabPageDefine.Size = new System.Drawing.Size(608, 141);
            this.tabPageDefine.TabIndex = 2;
            this.tabPageDefine.Text = "Define";
            // 
            // defineControl1
            // 
            this.defineControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.defineControl1.Location = new System.Drawing.Point(-3, -3);
            this.defineControl1.Name = "defineControl1";
            this.defineControl1.Size = new System.Drawing.Size(608, 144);
            this.defineControl1.TabIndex = 0;
            // 
            // tabPageLevels
            // 
            this.tabPageLevels.BackColor = SystemColors.Control;
            this.tabPageLevels.Controls.Add(this.levelsControl1);
            this.tabPageLevels.Location = new System.Drawing.Point(4, 23);
            this.tabPageLevels.Name = "tabPageLevels";
            this.tabPageLevels.Size = new System.Drawing.Size(608, 141);
            this.tabPageLevels.TabIndex = 3;
            this.tabPageLevels.Text = "Levels";
            // 
            // levelsControl1
            // 
            this.levelsControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.levelsControl1.Location = new System.Drawing.Point(1, 1);
            this.levelsControl1.Name = "levelsControl1";
            this.levelsControl1.Size = new System.Drawing.Size(608, 144);
            this.levelsControl1.TabIndex = 0;
            // 
            // tabPageFreqEstimation
            // 
            this.tabPageFreqEstimation.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageFreqEstimation.Controls.Add(this.freqEstimationControl1);
            this.tabPageFreqEstimation.Location = new System.Drawing.Point(4, 23);
            this.tabPageFreqEstimation.Name = "tabPageFreqEstimation";
            this.tabPageFreqEstimation.Size = new System.Drawing.Size(608, 141);
            this.tabPageFreqEstimation.TabIndex = 4;
            this.tabPageFreqEstimation.Text = "Freq Estimation";
            // 
            // freqEstimationControl1
            // 
            this.freqEstimationControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.freqEstimationControl1.Location = new System.Drawing.Point(0, 0);
            this.freqEstimationControl1.Name = "freqEstimationControl1";
            this.freqEstimationControl1.Size = new System.Drawing.Size(608, 144);
            this.freqEstimationControl1.TabIndex = 0;
            // 
            // ResultsTableControlPanel
            // 
            this.PanelName = "Pulse Table Settings";
            this.Name = "ResultsTableControlPanel";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlResultsTableSettings.ResumeLayout(false);
            this.tabPageMsmts.ResumeLayout(false);
            this.tabPageParams.ResumeLayout(false);
            this.tabPageDefine.ResumeLayout(false);
            this.tabPageLevels.ResumeLayout(false);
            this.tabPageFreqEstimation.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
