/*
 * Asks the system's sources for a global setup UI provider and, if one exists, fills the panel's
 * control area with the control it creates. Valid then reports whether such a control was
 * obtained.
 */
using Zalrotor.RF.RSA.Shared;

using System.Windows.Forms;
namespace Zalrotor.RF.RSA.HI
{
	public class HWSetupControlPanel : ControlPanel
	{
		private System.ComponentModel.Container components = null;
		private IRSASystem system;
		private Control control;
		public HWSetupControlPanel( IRSASystem system ) : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.system = system;

			// The as cast yields null when no object implementing IProvideGlobalSetupUI is
			// returned, leaving control null and Valid false.
			IProvideGlobalSetupUI globalSetupUIProvider = this.system.Sources.GetClassSetupUIObject( typeof( IProvideGlobalSetupUI ), null ) as IProvideGlobalSetupUI;
			if( globalSetupUIProvider != null )
			{
				control = globalSetupUIProvider.CreateUI();
                if (control != null)
                {
                    this.panelControlArea.Controls.Add(control);
                    // Fill docking lets the created control take the whole control area.
                    control.Dock = DockStyle.Fill;
                }

            }
		}

		public bool Valid
		{
			get
			{
				return ( control != null );
			}
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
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
            this.panelControlArea.Name = "panelControlArea";
            // 
            // labelControlPanelName
            // 
            this.labelControlPanelName.Name = "labelControlPanelName";
            this.labelControlPanelName.Text = "Config In/Out";
            // 
            // HWSetupControlPanel
            // 
            this.Name = "HWSetupControlPanel";
            this.PanelName = "Config In/Out";

        }
        #endregion		
	}	
}
