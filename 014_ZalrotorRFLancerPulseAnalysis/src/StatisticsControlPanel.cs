/*
 * Builds the pulse statistics settings panel: a six-tab control inside the inherited
 * panelControlArea, with one editor control on each tab (Params, Define, Levels, Freq Estimation,
 * Scale, Prefs). The constructor lays out the controls first and then gives each editor its
 * parameter object. The scale and display editors get the statistics parameters, and the others
 * get the pulse analysis parameters. The parameters editor also gets the system parameters.
 */
using System.Drawing;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;
using System.Windows.Forms;
using System.ComponentModel;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class StatisticsControlPanel : ControlPanel 
    {
        #region Private Members

        TabControl tabControlStatisticsSettings;
        Label label1;
        TabPage tabPageScale;
        TabPage tabPageParams;
        TabPage tabPageDisplay;
        StatisticsScaleControl scaleControl1;
        ParametersControl parametersControl1;
        DisplayUserControl displayUserControl1;
        TabPage tabPageDefine;
        TabPage tabPageLevels;
        TabPage tabPageFreqEstimation;
        DefineControl defineControl1;
        LevelsControl levelsControl1;
        FreqEstimationControl freqEstimationControl1;
        private ILancerAnalysisParameters m_systemParameters;
        private IStatisticsParameters m_statisticsParams;
        private IContainer components = new Container();
        /// <summary>
        /// Disposed together with components, but only on the disposing path.
        /// </summary>
        private DisposableContainer m_disposables = new DisposableContainer();

        #endregion Private Members

        /// <summary>
        /// InitializeComponent has to run before the assignments below, because the editor fields
        /// stay null until it creates them.
        /// </summary>
        public StatisticsControlPanel(IPulseParameters analysisParams, IStatisticsParameters statisticsParams, ILancerAnalysisParameters systemParameters)
        {
            InitializeComponent();
            m_systemParameters = systemParameters;
            m_statisticsParams = statisticsParams;
            this.scaleControl1.Parameters = statisticsParams;
            this.parametersControl1.SetParameters(analysisParams, systemParameters);
            this.defineControl1.Parameters = analysisParams;
            this.levelsControl1.Parameters = analysisParams;
            this.freqEstimationControl1.Parameters = analysisParams;
            this.displayUserControl1.GraphParameters = statisticsParams.Graph;
        }

        #region Disposable Members
        /// <summary>
        /// Components and m_disposables are released only when disposing is true; the base class is
        /// called in either case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                m_disposables.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion //Disposable Members

        #region Public Overrides

        /// <summary>
        /// Defaults for this panel are taken from the statistics parameters, not from the pulse
        /// analysis parameters the other editors use.
        /// </summary>
        protected override IDefaultable Defaultable {
            get { return m_statisticsParams; }
        }

        #endregion Public Overrides

        #region Windows Forms Designer generated code
        /// <summary>
        /// Each tab page is 608 by 141 and fills the tab control, which docks into
        /// panelControlArea. Layout stays suspended on every container until all children are
        /// added.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControlStatisticsSettings = new System.Windows.Forms.TabControl();
            this.tabPageParams = new System.Windows.Forms.TabPage();
            this.parametersControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.ParametersControl();
            this.tabPageDefine = new System.Windows.Forms.TabPage();
            this.defineControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.DefineControl();
            this.tabPageLevels = new System.Windows.Forms.TabPage();
            this.levelsControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.LevelsControl();
            this.tabPageFreqEstimation = new System.Windows.Forms.TabPage();
            this.freqEstimationControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.FreqEstimationControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.scaleControl1 = new Zalrotor.RF.Lancer.PulseAnalysis.StatisticsScaleControl();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.displayUserControl1 = new Zalrotor.RF.Lancer.PluginsShared.DisplayUserControl();
            this.panelControlArea.SuspendLayout();
            this.tabControlStatisticsSettings.SuspendLayout();
            this.tabPageParams.SuspendLayout();
            this.tabPageDefine.SuspendLayout();
            this.tabPageLevels.SuspendLayout();
            this.tabPageFreqEstimation.SuspendLayout();
            this.tabPageScale.SuspendLayout();
            this.tabPageDisplay.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlArea
            // 
            this.panelControlArea.Controls.Add(this.tabControlStatisticsSettings);
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Text = "Pulse Statistics Settings";
            // 
            // tabControlStatisticsSettings
            // 
            this.tabControlStatisticsSettings.Controls.Add(this.tabPageParams);
            this.tabControlStatisticsSettings.Controls.Add(this.tabPageDefine);
            this.tabControlStatisticsSettings.Controls.Add(this.tabPageLevels);
            this.tabControlStatisticsSettings.Controls.Add(this.tabPageFreqEstimation);
            this.tabControlStatisticsSettings.Controls.Add(this.tabPageScale);
            this.tabControlStatisticsSettings.Controls.Add(this.tabPageDisplay);
            this.tabControlStatisticsSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlStatisticsSettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlStatisticsSettings.Name = "tabControlStatisticsSettings";
            this.tabControlStatisticsSettings.SelectedIndex = 0;
            this.tabControlStatisticsSettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlStatisticsSettings.TabIndex = 8;
            // 
            // tabPageParams
            // 
            this.tabPageParams.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageParams.Controls.Add(this.parametersControl1);
            this.tabPageParams.Location = new System.Drawing.Point(4, 23);
            this.tabPageParams.Name = "tabPageParams";
            this.tabPageParams.Size = new System.Drawing.Size(608, 141);
            this.tabPageParams.TabIndex = 3;
            this.tabPageParams.Text = "Params";
            // 
            // parametersControl1
            // 
            this.parametersControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.parametersControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.parametersControl1.Location = new System.Drawing.Point(0, 0);
            this.parametersControl1.Name = "parametersControl1";
            this.parametersControl1.Size = new System.Drawing.Size(608, 141);
            this.parametersControl1.TabIndex = 0;
            // 
            // tabPageDefine
            // 
            this.tabPageDefine.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageDefine.Controls.Add(this.defineControl1);
            this.tabPageDefine.Location = new System.Drawing.Point(4, 23);
            this.tabPageDefine.Name = "tabPageDefine";
            this.tabPageDefine.Size = new System.Drawing.Size(608, 141);
            this.tabPageDefine.TabIndex = 4;
            this.tabPageDefine.Text = "Define";
            // 
            // defineControl1
            // 
            this.defineControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.defineControl1.Location = new System.Drawing.Point(4, 0);
            this.defineControl1.Name = "defineControl1";
            this.defineControl1.Size = new System.Drawing.Size(608, 144);
            this.defineControl1.TabIndex = 0;
            // 
            // tabPageLevels
            // 
            this.tabPageLevels.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageLevels.Controls.Add(this.levelsControl1);
            this.tabPageLevels.Location = new System.Drawing.Point(4, 23);
            this.tabPageLevels.Name = "tabPageLevels";
            this.tabPageLevels.Size = new System.Drawing.Size(608, 141);
            this.tabPageLevels.TabIndex = 5;
            this.tabPageLevels.Text = "Levels";
            // 
            // levelsControl1
            // 
            this.levelsControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.levelsControl1.Location = new System.Drawing.Point(-3, -2);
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
            this.tabPageFreqEstimation.TabIndex = 6;
            this.tabPageFreqEstimation.Text = "Freq Estimation";
            // 
            // freqEstimationControl1
            // 
            this.freqEstimationControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.freqEstimationControl1.Location = new System.Drawing.Point(-4, -2);
            this.freqEstimationControl1.Name = "freqEstimationControl1";
            this.freqEstimationControl1.Size = new System.Drawing.Size(608, 144);
            this.freqEstimationControl1.TabIndex = 0;
            // 
            // tabPageScale
            // 
            this.tabPageScale.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageScale.Controls.Add(this.scaleControl1);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = "tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(608, 141);
            this.tabPageScale.TabIndex = 1;
            this.tabPageScale.Text = "Scale";
            // 
            // scaleControl1
            // 
            this.scaleControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.scaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.scaleControl1.Location = new System.Drawing.Point(0, 0);
            this.scaleControl1.Name = "scaleControl1";
            this.scaleControl1.Size = new System.Drawing.Size(608, 144);
            this.scaleControl1.TabIndex = 0;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageDisplay.Controls.Add(this.label1);
            this.tabPageDisplay.Controls.Add(this.displayUserControl1);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 2;
            this.tabPageDisplay.Text = "Prefs";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(221, 84);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "(FFT Only)";
            // 
            // displayUserControl1
            // 
            this.displayUserControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.displayUserControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.displayUserControl1.Location = new System.Drawing.Point(0, 0);
            this.displayUserControl1.Name = "displayUserControl1";
            this.displayUserControl1.Size = new System.Drawing.Size(608, 144);
            this.displayUserControl1.TabIndex = 0;
            // 
            // StatisticsControlPanel
            // 
            this.Name = "StatisticsControlPanel";
            this.PanelName = "Pulse Statistics Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabControlStatisticsSettings.ResumeLayout(false);
            this.tabPageParams.ResumeLayout(false);
            this.tabPageDefine.ResumeLayout(false);
            this.tabPageLevels.ResumeLayout(false);
            this.tabPageFreqEstimation.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
