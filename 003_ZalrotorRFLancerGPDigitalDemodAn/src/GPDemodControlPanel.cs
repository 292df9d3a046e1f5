using System;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	/// <summary>
	/// Control panel for the digital demod analysis. The restore-defaults button opens the
	/// standard-settings dialog.
	/// </summary>
	public class GPDemodControlPanel : Zalrotor.RF.RSA.Shared.ControlPanel
	{
		private System.ComponentModel.IContainer components = null;
		private IGPDigitalDemodParameters analysisParameters;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// labelControlPanelName
			// 
			this.labelControlPanelName.Name = "labelControlPanelName";
			// 
			// panelControlArea
			// 
			this.panelControlArea.Name = "panelControlArea";
			// 
			// buttonRestoreDefaults
			// 
			this.buttonRestoreDefaults.Name = "buttonRestoreDefaults";
			this.buttonRestoreDefaults.Text = "Standard Settings...";
			this.buttonRestoreDefaults.Click += new System.EventHandler(this.buttonRestoreDefaults_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.Name = "buttonClose";
			// 
			// GPDemodAnalysisSettingsPanel
			// 
			this.Name = "GPDemodAnalysisSettingsPanel";
			this.ResumeLayout(false);
		}

		public GPDemodControlPanel()
		{
			this.InitializeComponent();
			// The button is shown explicitly because it serves as the entry to the
			// standard-settings dialog.
			this.buttonRestoreDefaults.Visible = true;
		}

		/// <summary>
		/// With the parameterless constructor, analysisParameters stays null and the dialog
		/// receives null.
		/// </summary>
		public GPDemodControlPanel(IGPDigitalDemodParameters analysisParameters) 
			:this()
		{
			// save analysis parameters
			this.analysisParameters = analysisParameters;
		}

		public IGPDigitalDemodParameters AnalysisParameters
		{
			get {return analysisParameters;}
		}

		private void buttonRestoreDefaults_Click(object sender, System.EventArgs e)
		{
			// The dialog is modal, so this click handler does not return until the dialog is
			// closed.
			StandardSettingsForm ssf = new StandardSettingsForm();
			ssf.Parameters = analysisParameters;
			// show the dlg
			ssf.ShowDialog();
		}
	}
}
