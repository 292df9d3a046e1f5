using System;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// The main window of an analysis chain: the measurement views of the chain, a menu, and a
	/// control panel area at the foot that shows one control panel at a time. The menu
	/// shortcuts are the keys the front panel sends (Ctrl+O open, Ctrl+S save, Ctrl+Q frequency,
	/// Ctrl+L amplitude, Ctrl+M, Ctrl+N and Ctrl+W the measurement settings).
	/// </summary>
	public class AnalysisWindow : RSAWindow, IAnalysisWindow
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemFile;
		private System.Windows.Forms.MenuItem menuItemFileOpen;
		private System.Windows.Forms.MenuItem menuItemFileSave;
		private System.Windows.Forms.MenuItem menuItemFileSeparator;
		private System.Windows.Forms.MenuItem menuItemFileExit;
		private System.Windows.Forms.MenuItem menuItemSetup;
		private System.Windows.Forms.MenuItem menuItemSetupSettings;
		private System.Windows.Forms.MenuItem menuItemSetupSpan;
		private System.Windows.Forms.MenuItem menuItemSetupBandwidth;
		private System.Windows.Forms.MenuItem menuItemSetupAcquire;
		private System.Windows.Forms.MenuItem menuItemSetupAnalysis;
		private System.Windows.Forms.MenuItem menuItemSetupAmplitude;
		private System.Windows.Forms.MenuItem menuItemSetupSearch;
		private System.Windows.Forms.MenuItem menuItemSetupConfigInOut;
		private System.Windows.Forms.MenuItem menuItemTools;
		private System.Windows.Forms.MenuItem menuItemToolsInstallUpgrade;
		private System.Windows.Forms.Panel panelControlPanels;

		/// <summary>
		/// The control panel shown, and whether this window made it (and so disposes it when
		/// another takes its place); the measurement settings belong to their view.
		/// </summary>
		private ControlPanel controlPanel = null;
		private bool ownsControlPanel = false;

		public AnalysisWindow(ILancerSystem system, FrontPanelDriver fp, CloseWindowDelegate closer)
			: base(system, fp, closer)
		{
			InitializeComponent();

			this.Text = ApplicationInformation.Info.MainWindowName;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				ShowControlPanel(null, false);
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemFileOpen = new System.Windows.Forms.MenuItem();
			this.menuItemFileSave = new System.Windows.Forms.MenuItem();
			this.menuItemFileSeparator = new System.Windows.Forms.MenuItem();
			this.menuItemFileExit = new System.Windows.Forms.MenuItem();
			this.menuItemSetup = new System.Windows.Forms.MenuItem();
			this.menuItemSetupSettings = new System.Windows.Forms.MenuItem();
			this.menuItemSetupSpan = new System.Windows.Forms.MenuItem();
			this.menuItemSetupBandwidth = new System.Windows.Forms.MenuItem();
			this.menuItemSetupAcquire = new System.Windows.Forms.MenuItem();
			this.menuItemSetupAnalysis = new System.Windows.Forms.MenuItem();
			this.menuItemSetupAmplitude = new System.Windows.Forms.MenuItem();
			this.menuItemSetupSearch = new System.Windows.Forms.MenuItem();
			this.menuItemSetupConfigInOut = new System.Windows.Forms.MenuItem();
			this.menuItemTools = new System.Windows.Forms.MenuItem();
			this.menuItemToolsInstallUpgrade = new System.Windows.Forms.MenuItem();
			this.panelControlPanels = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItemFile,
			this.menuItemSetup,
			this.menuItemTools});
			// 
			// menuItemFile
			// 
			this.menuItemFile.Index = 0;
			this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItemFileOpen,
			this.menuItemFileSave,
			this.menuItemFileSeparator,
			this.menuItemFileExit});
			this.menuItemFile.Text = "&File";
			// 
			// menuItemFileOpen
			// 
			this.menuItemFileOpen.Index = 0;
			this.menuItemFileOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuItemFileOpen.Text = "&Recall Setup...";
			this.menuItemFileOpen.Click += new System.EventHandler(this.menuItemFileOpen_Click);
			// 
			// menuItemFileSave
			// 
			this.menuItemFileSave.Index = 1;
			this.menuItemFileSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuItemFileSave.Text = "&Save Setup As...";
			this.menuItemFileSave.Click += new System.EventHandler(this.menuItemFileSave_Click);
			// 
			// menuItemFileSeparator
			// 
			this.menuItemFileSeparator.Index = 2;
			this.menuItemFileSeparator.Text = "-";
			// 
			// menuItemFileExit
			// 
			this.menuItemFileExit.Index = 3;
			this.menuItemFileExit.Text = "E&xit";
			this.menuItemFileExit.Click += new System.EventHandler(this.menuItemFileExit_Click);
			// 
			// menuItemSetup
			// 
			this.menuItemSetup.Index = 1;
			this.menuItemSetup.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItemSetupSettings,
			this.menuItemSetupSpan,
			this.menuItemSetupBandwidth,
			this.menuItemSetupAcquire,
			this.menuItemSetupAnalysis,
			this.menuItemSetupAmplitude,
			this.menuItemSetupSearch,
			this.menuItemSetupConfigInOut});
			this.menuItemSetup.Text = "&Setup";
			// 
			// menuItemSetupSettings
			// 
			this.menuItemSetupSettings.Index = 0;
			this.menuItemSetupSettings.Shortcut = System.Windows.Forms.Shortcut.CtrlM;
			this.menuItemSetupSettings.Text = "Se&ttings";
			this.menuItemSetupSettings.Click += new System.EventHandler(this.menuItemSetupSettings_Click);
			// 
			// menuItemSetupSpan
			// 
			this.menuItemSetupSpan.Index = 1;
			this.menuItemSetupSpan.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.menuItemSetupSpan.Text = "S&pan";
			this.menuItemSetupSpan.Visible = false;
			this.menuItemSetupSpan.Click += new System.EventHandler(this.menuItemSetupSettings_Click);
			// 
			// menuItemSetupBandwidth
			// 
			this.menuItemSetupBandwidth.Index = 2;
			this.menuItemSetupBandwidth.Shortcut = System.Windows.Forms.Shortcut.CtrlW;
			this.menuItemSetupBandwidth.Text = "&Bandwidth";
			this.menuItemSetupBandwidth.Visible = false;
			this.menuItemSetupBandwidth.Click += new System.EventHandler(this.menuItemSetupSettings_Click);
			// 
			// menuItemSetupAcquire
			// 
			this.menuItemSetupAcquire.Index = 3;
			this.menuItemSetupAcquire.Text = "A&cquire";
			this.menuItemSetupAcquire.Click += new System.EventHandler(this.menuItemSetupAcquire_Click);
			// 
			// menuItemSetupAnalysis
			// 
			this.menuItemSetupAnalysis.Index = 4;
			this.menuItemSetupAnalysis.Shortcut = System.Windows.Forms.Shortcut.CtrlQ;
			this.menuItemSetupAnalysis.Text = "A&nalysis";
			this.menuItemSetupAnalysis.Click += new System.EventHandler(this.menuItemSetupAnalysis_Click);
			// 
			// menuItemSetupAmplitude
			// 
			this.menuItemSetupAmplitude.Index = 5;
			this.menuItemSetupAmplitude.Shortcut = System.Windows.Forms.Shortcut.CtrlL;
			this.menuItemSetupAmplitude.Text = "A&mplitude";
			this.menuItemSetupAmplitude.Click += new System.EventHandler(this.menuItemSetupAmplitude_Click);
			// 
			// menuItemSetupSearch
			// 
			this.menuItemSetupSearch.Index = 6;
			this.menuItemSetupSearch.Text = "Sea&rch";
			this.menuItemSetupSearch.Click += new System.EventHandler(this.menuItemSetupSearch_Click);
			// 
			// menuItemSetupConfigInOut
			// 
			this.menuItemSetupConfigInOut.Index = 7;
			this.menuItemSetupConfigInOut.Text = "&Config In/Out";
			this.menuItemSetupConfigInOut.Click += new System.EventHandler(this.menuItemSetupConfigInOut_Click);
			// 
			// menuItemTools
			// 
			this.menuItemTools.Index = 2;
			this.menuItemTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItemToolsInstallUpgrade});
			this.menuItemTools.Text = "&Tools";
			// 
			// menuItemToolsInstallUpgrade
			// 
			this.menuItemToolsInstallUpgrade.Index = 0;
			this.menuItemToolsInstallUpgrade.Text = "&Install Upgrade...";
			this.menuItemToolsInstallUpgrade.Click += new System.EventHandler(this.menuItemToolsInstallUpgrade_Click);
			// 
			// panelControlPanels
			// 
			// The measurements' settings are strips of tabs 616 wide and 168 high, below the
			// panel's name and above its buttons, so the area spans the window's foot with room
			// for a tab's content drawn in a larger font.
			this.panelControlPanels.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelControlPanels.Name = "panelControlPanels";
			this.panelControlPanels.Size = new System.Drawing.Size(792, 300);
			this.panelControlPanels.TabIndex = 1;
			this.panelControlPanels.Visible = false;
			// 
			// AnalysisWindow
			// 
			this.Controls.Add(this.panelControlPanels);
			this.Menu = this.mainMenu;
			this.Name = "AnalysisWindow";
			this.ResumeLayout(false);
		}
		#endregion

		#region IAnalysisWindow

		/// <summary>
		/// Shows the settings of the active measurement view.
		/// </summary>
		public void OpenMeasurementControlPanel()
		{
			if (activeView != null)
			{
				ShowControlPanel(activeView.MeasurementControlPanel, false);
			}
		}

		#endregion

		#region Control panels

		/// <summary>
		/// The control panel shown, or null when the area is closed.
		/// </summary>
		private ControlPanel ActiveControlPanel
		{
			get { return panelControlPanels.Visible ? controlPanel : null; }
		}

		/// <summary>
		/// Puts the panel into the control panel area, replacing the one there; null closes the
		/// area.
		/// </summary>
		private void ShowControlPanel(ControlPanel panel, bool owned)
		{
			if (panel == controlPanel)
			{
				// The panel that its Close button hid shows again with the area.
				if (panel != null)
				{
					panel.Visible = true;
				}
				panelControlPanels.Visible = (panel != null);
				return;
			}

			if (controlPanel != null)
			{
				controlPanel.VisibleChanged -= new EventHandler(controlPanel_VisibleChanged);
				// A panel removed while it holds the focus hands it to the next control in tab order,
				// under Mono the first view, which would become the active one; the active view keeps it
				// while it is still in the window (a closed view cannot be made the active control).
				if (controlPanel.ContainsFocus && this.Contains(activeView))
				{
					this.ActiveControl = activeView;
				}
				panelControlPanels.Controls.Remove(controlPanel);
				if (ownsControlPanel)
				{
					controlPanel.Dispose();
				}
			}

			controlPanel = panel;
			ownsControlPanel = owned;

			if (controlPanel != null)
			{
				controlPanel.Dock = DockStyle.Fill;
				controlPanel.Visible = true;
				panelControlPanels.Controls.Add(controlPanel);
				controlPanel.VisibleChanged += new EventHandler(controlPanel_VisibleChanged);
			}
			panelControlPanels.Visible = (controlPanel != null);
		}

		/// <summary>
		/// A panel that hides itself (its Close button) closes the area.
		/// </summary>
		private void controlPanel_VisibleChanged(object sender, EventArgs e)
		{
			if (panelControlPanels.Visible && !controlPanel.Visible)
			{
				panelControlPanels.Visible = false;
			}
		}

		/// <summary>
		/// When the active measurement changes, its settings replace those of the previous one.
		/// </summary>
		protected override void ShowActiveMeasurementSettings()
		{
			if (ActiveControlPanel != null && !ownsControlPanel)
			{
				OpenMeasurementControlPanel();
			}
		}

		protected override void ViewClosed(RSAView view)
		{
			// The settings of a closing view go with it.
			if (view != null && controlPanel == view.MeasurementControlPanel)
			{
				ShowControlPanel(null, false);
			}
			base.ViewClosed(view);
		}

		private IAnalysisChainParameter Chain
		{
			get
			{
				return (idChain != null) ? system.AnalysisChains.GetAnalysisChain(idChain) : null;
			}
		}

		private void menuItemSetupSettings_Click(object sender, EventArgs e)
		{
			OpenMeasurementControlPanel();
		}

		private void menuItemSetupAcquire_Click(object sender, EventArgs e)
		{
			AcquisitionControlPanel panel = new AcquisitionControlPanel(system);
			panel.AnalysisChain = Chain;
			ShowControlPanel(panel, true);
		}

		private void menuItemSetupAnalysis_Click(object sender, EventArgs e)
		{
			AnalysisControlPanel panel = new AnalysisControlPanel();
			panel.AnalysisParameters = GetAnalysisParameters();
			ShowControlPanel(panel, true);
		}

		private void menuItemSetupAmplitude_Click(object sender, EventArgs e)
		{
			AmplitudeControlPanel panel = new AmplitudeControlPanel(system);
			panel.AnalysisChain = Chain;
			ShowControlPanel(panel, true);
		}

		private void menuItemSetupSearch_Click(object sender, EventArgs e)
		{
			SearchControlPanel panel = new SearchControlPanel();
			ILancerAnalysisParameters parameters = GetAnalysisParameters();
			if (parameters != null)
			{
				panel.SearchSystem = parameters.SearchSystem;
			}
			ShowControlPanel(panel, true);
		}

		private void menuItemSetupConfigInOut_Click(object sender, EventArgs e)
		{
			ShowControlPanel(new HWSetupControlPanel(system), true);
		}

		#endregion

		#region File and tools

		private const string setupFilter = "Setup files (*.Setup)|*.Setup|All files (*.*)|*.*";

		private void menuItemFileOpen_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = setupFilter;
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				try
				{
					system.Restore(dlg.FileName, SaveSubset.SavedSetup | SaveSubset.SavedSetupActiveWindow, idChain);
				}
				catch (Exception ex)
				{
					new Error(ex).Fire(null);
				}
			}
		}

		private void menuItemFileSave_Click(object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = setupFilter;
			dlg.DefaultExt = "Setup";
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				try
				{
					system.Save(dlg.FileName, SaveSubset.SavedSetup | SaveSubset.SavedSetupActiveWindow, idChain);
				}
				catch (Exception ex)
				{
					new Error(ex).Fire(null);
				}
			}
		}

		private void menuItemFileExit_Click(object sender, EventArgs e)
		{
			CloseRSAWindow();
		}

		private void menuItemToolsInstallUpgrade_Click(object sender, EventArgs e)
		{
			new InstallUpdgradeWizard(system, this.Icon).Start();
		}

		#endregion
	}
}
