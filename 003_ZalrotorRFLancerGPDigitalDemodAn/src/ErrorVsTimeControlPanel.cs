/*
 * Builds the Error vs Time settings panel as a tab control of child editors and binds each editor
 * to the parameter objects given to the constructor. InitializeComponent must run first, because
 * it creates the controls that the later SetParameters calls and property assignments bind to. The
 * horizontal scale and most tabs read the shared demodulation parameters, while the graph and
 * vertical scale read the Error vs Time parameters. Objects the panel creates for itself go into a
 * disposable container, which Dispose releases. ShowTraceTab lets callers jump straight to the
 * Trace page.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Utilities;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	public class ErrorVsTimeControlPanel : GPDemodControlPanel
	{
		#region Window Form Designer generated code
        private System.Windows.Forms.TabPage tabPageTraces;
        private System.Windows.Forms.Label label1;
        private GPPointsPerSymbolControl pointsPerSymbolControl1;
        private System.Windows.Forms.TabControl tabControlErrorVsTimeAnalysisSettings;
        private System.Windows.Forms.TabPage tabPageScale;
        private ScaleControl scaleControl1;
        private System.Windows.Forms.TabPage tabPageDisplay;
        private GPDemodDisplayControl gpDemodDispCtrl;
        private System.Windows.Forms.TabPage tabPageModulation;
        private ModulationControl modulationControl1;
        private System.Windows.Forms.TabPage tabPageAdvancedParams;
        private AdvancedParamsControl advancedParamsControl1;
        private System.Windows.Forms.TabPage tabPageAnalysisTime;
        private AnalysisTimeControl analysisTimeControl1;
        private System.Windows.Forms.TabPage tabPageFind;
        private FindControl findControl1;
        
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		/// <summary>
		/// Kept from the constructor; it supplies the graph settings and the vertical offset, scale
		/// and auto-scale used by the Scale tab.
		/// </summary>
		private IErrorVsTimeParameters errorVsTimeParams;
		IsdbNotifyHelper m_notifyHelper;

		/// <summary>
		/// Owns helper objects created by this panel so that Dispose can release them all in one
		/// call.
		/// </summary>
		DisposableContainer m_disposables = new DisposableContainer();

		public ErrorVsTimeControlPanel()
		{
            // Only the designer should use this constructor; it asserts in debug builds, and it
            // leaves every child editor unbound because no SetParameters call is made.
            Debug.Fail("Use the other ctor");
            
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Wires each tab's editor to its parameter source, so the editors show and change the live
		/// analysis settings rather than copies owned by the panel.
		/// </summary>
		public ErrorVsTimeControlPanel(IGPDigitalDemodParameters analysisParams,
            IErrorVsTimeParameters errorVsTimeParams, ILancerAnalysisParameters systemParameters)
            : base(analysisParams)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Registering the helper in the container ties its lifetime to the panel, so it is
			// disposed together with it.
			m_disposables.Add(m_notifyHelper = new IsdbNotifyHelper());

			this.errorVsTimeParams = errorVsTimeParams;

			modulationControl1.SetParameters(analysisParams, systemParameters);
            advancedParamsControl1.SetParameters(analysisParams);
            findControl1.SetParameters(analysisParams);

			// The analysis time editor gets both the requested and the actual analysis length, so
			// it can show the length asked for beside the length actually used.
			analysisTimeControl1.SetParameters(systemParameters, 
				analysisParams.TimeUnits, analysisParams.AnalysisLengthRequested,
				analysisParams.AnalysisLengthActual);

            gpDemodDispCtrl.GraphParameters = errorVsTimeParams.Graph;
            gpDemodDispCtrl.symbolReadoutControl.Parameter = analysisParams.SymbolReadout;

            // The horizontal axis uses the time offset and scale shared by the demodulation
            // analysis, while the vertical axis uses this view's own settings.
            scaleControl1.SetHorizParameters(analysisParams.TimeOffset,
                analysisParams.TimeScale, analysisParams.ResetTimeScale, true);
            scaleControl1.SetVerticalParamters(this.errorVsTimeParams.VerticalOffset,
                this.errorVsTimeParams.VerticalScale, this.errorVsTimeParams.VerticalAutoScale);

			pointsPerSymbolControl1.Parameter = analysisParams.PointsPerSymbol;
		}


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
			// Managed members are released only on an explicit dispose, not when called from a
			// finalizer.
			if (disposing)
			{
                if (components != null)
                {
                    components.Dispose();
                }

				m_disposables.Dispose();
			}

			// The base panel is disposed last, after this panel's own children and helpers.
			base.Dispose( disposing );
        }



        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabPageTraces = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.pointsPerSymbolControl1 = new GPPointsPerSymbolControl();
            this.tabControlErrorVsTimeAnalysisSettings = new System.Windows.Forms.TabControl();
            this.tabPageModulation = new System.Windows.Forms.TabPage();
            this.modulationControl1 = new ModulationControl();
            this.tabPageAdvancedParams = new System.Windows.Forms.TabPage();
            this.advancedParamsControl1 = new AdvancedParamsControl();
            this.tabPageFind = new System.Windows.Forms.TabPage();
            this.findControl1 = new FindControl();
            this.tabPageAnalysisTime = new System.Windows.Forms.TabPage();
            this.analysisTimeControl1 = new AnalysisTimeControl();
            this.tabPageScale = new System.Windows.Forms.TabPage();
            this.scaleControl1 = new ScaleControl();
            this.tabPageDisplay = new System.Windows.Forms.TabPage();
            this.gpDemodDispCtrl = new GPDemodDisplayControl();
            this.panelControlArea.SuspendLayout();
            this.tabPageTraces.SuspendLayout();
            this.tabControlErrorVsTimeAnalysisSettings.SuspendLayout();
            this.tabPageModulation.SuspendLayout();
            this.tabPageAdvancedParams.SuspendLayout();
            this.tabPageFind.SuspendLayout();
            this.tabPageAnalysisTime.SuspendLayout();
            this.tabPageScale.SuspendLayout();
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
            this.panelControlArea.Controls.Add(this.tabControlErrorVsTimeAnalysisSettings);
            this.panelControlArea.Name = "panelControlArea";
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Name = "labelControlPanelName";
            this.labelControlPanelName.Size = new System.Drawing.Size(88, 48);
            this.labelControlPanelName.Text = "Error vs Time Settings";
            // 
            // tabPageTraces
            // 
            this.tabPageTraces.Controls.Add(this.label1);
            this.tabPageTraces.Controls.Add(this.pointsPerSymbolControl1);
            this.tabPageTraces.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tabPageTraces.Location = new System.Drawing.Point(4, 23);
            this.tabPageTraces.Name = "tabPageTraces";
            this.tabPageTraces.Size = new System.Drawing.Size(608, 141);
            this.tabPageTraces.TabIndex = 1;
            this.tabPageTraces.Text = "Trace";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(48, 40);
            this.label1.Name = "label1";
            this.label1.TabIndex = 14;
            this.label1.Text = "Points/symbol:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // pointsPerSymbolControl1
            // 
            this.pointsPerSymbolControl1.ItemHeight = 14;
            this.pointsPerSymbolControl1.Location = new System.Drawing.Point(160, 40);
            this.pointsPerSymbolControl1.Name = "pointsPerSymbolControl1";
            this.pointsPerSymbolControl1.Size = new System.Drawing.Size(64, 22);
            this.pointsPerSymbolControl1.TabIndex = 13;
            // 
            // tabControlErrorVsTimeAnalysisSettings
            // 
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageModulation);
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageAdvancedParams);
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageFind);
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageAnalysisTime);
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageTraces);
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageScale);
            this.tabControlErrorVsTimeAnalysisSettings.Controls.Add(this.tabPageDisplay);
            this.tabControlErrorVsTimeAnalysisSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlErrorVsTimeAnalysisSettings.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tabControlErrorVsTimeAnalysisSettings.ItemSize = new System.Drawing.Size(48, 19);
            this.tabControlErrorVsTimeAnalysisSettings.Location = new System.Drawing.Point(0, 0);
            this.tabControlErrorVsTimeAnalysisSettings.Name = "tabControlErrorVsTimeAnalysisSettings";
            this.tabControlErrorVsTimeAnalysisSettings.SelectedIndex = 0;
            this.tabControlErrorVsTimeAnalysisSettings.Size = new System.Drawing.Size(616, 168);
            this.tabControlErrorVsTimeAnalysisSettings.TabIndex = 0;
            // 
            // tabPageModulation
            // 
            this.tabPageModulation.Controls.Add(this.modulationControl1);
            this.tabPageModulation.Location = new System.Drawing.Point(4, 23);
            this.tabPageModulation.Name = "tabPageModulation";
            this.tabPageModulation.Size = new System.Drawing.Size(608, 141);
            this.tabPageModulation.TabIndex = 4;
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
            this.tabPageAdvancedParams.TabIndex = 5;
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
            this.tabPageFind.TabIndex = 7;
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
            this.tabPageAnalysisTime.TabIndex = 6;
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
            // tabPageScale
            // 
            this.tabPageScale.Controls.Add(this.scaleControl1);
            this.tabPageScale.Location = new System.Drawing.Point(4, 23);
            this.tabPageScale.Name = "tabPageScale";
            this.tabPageScale.Size = new System.Drawing.Size(608, 141);
            this.tabPageScale.TabIndex = 2;
            this.tabPageScale.Text = "Scale";
            // 
            // scaleControl1
            // 
            this.scaleControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                | System.Windows.Forms.AnchorStyles.Left) 
                | System.Windows.Forms.AnchorStyles.Right)));
            this.scaleControl1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.scaleControl1.Location = new System.Drawing.Point(0, 0);
            this.scaleControl1.Name = "scaleControl1";
            this.scaleControl1.Size = new System.Drawing.Size(608, 144);
            this.scaleControl1.TabIndex = 0;
            // 
            // tabPageDisplay
            // 
            this.tabPageDisplay.Controls.Add(this.gpDemodDispCtrl);
            this.tabPageDisplay.Location = new System.Drawing.Point(4, 23);
            this.tabPageDisplay.Name = "tabPageDisplay";
            this.tabPageDisplay.Size = new System.Drawing.Size(608, 141);
            this.tabPageDisplay.TabIndex = 3;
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
            // ErrorVsTimeControlPanel
            // 
            this.Name = "ErrorVsTimeControlPanel";
            this.PanelName = "Error vs Time Settings";
            this.panelControlArea.ResumeLayout(false);
            this.tabPageTraces.ResumeLayout(false);
            this.tabControlErrorVsTimeAnalysisSettings.ResumeLayout(false);
            this.tabPageModulation.ResumeLayout(false);
            this.tabPageAdvancedParams.ResumeLayout(false);
            this.tabPageFind.ResumeLayout(false);
            this.tabPageAnalysisTime.ResumeLayout(false);
            this.tabPageScale.ResumeLayout(false);
            this.tabPageDisplay.ResumeLayout(false);

        }
		#endregion
 
        /// <summary>
        /// Selects the Trace page, which holds the points-per-symbol selector.
        /// </summary>
        public void ShowTraceTab()
        {
            tabControlErrorVsTimeAnalysisSettings.SelectedTab = tabPageTraces;
        }
	}
}
