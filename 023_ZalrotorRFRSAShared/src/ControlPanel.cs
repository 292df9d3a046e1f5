using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.Shared
{
	/// <summary>
	/// Base of the settings panels shown beside the analysis views: a title (PanelName), the area
	/// that the panel's own controls go into, a button that restores the defaults of the panel's
	/// settings (shown when the panel has something to restore) and a button that closes
	/// (hides) the panel.
	/// </summary>
	public class ControlPanel : UserControl
	{
		protected Label labelControlPanelName;
		protected Panel panelControlArea;
		protected Button buttonRestoreDefaults;
		protected Button buttonClose;

		public ControlPanel()
		{
			labelControlPanelName = new Label();
			panelControlArea = new Panel();
			buttonRestoreDefaults = new Button();
			buttonClose = new Button();
			SuspendLayout();

			labelControlPanelName.Location = new Point(9, 9);
			labelControlPanelName.Size = new Size(96, 40);
			labelControlPanelName.Font = new Font(Font, FontStyle.Bold);
			labelControlPanelName.TabIndex = 0;

			panelControlArea.Location = new Point(112, 4);
			panelControlArea.Size = new Size(616, 168);
			panelControlArea.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			panelControlArea.AutoScroll = true;
			panelControlArea.TabIndex = 1;

			buttonRestoreDefaults.Location = new Point(9, 132);
			buttonRestoreDefaults.Size = new Size(87, 40);
			buttonRestoreDefaults.Text = "Restore Defaults";
			buttonRestoreDefaults.TabIndex = 2;
			buttonRestoreDefaults.Visible = false;
			buttonRestoreDefaults.Click += new EventHandler(OnRestoreDefaultsClick);

			buttonClose.Location = new Point(736, 9);
			buttonClose.Size = new Size(42, 39);
			buttonClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			buttonClose.Text = "Close";
			buttonClose.TabIndex = 3;
			buttonClose.Click += new EventHandler(OnCloseClick);

			Controls.Add(panelControlArea);
			Controls.Add(labelControlPanelName);
			Controls.Add(buttonRestoreDefaults);
			Controls.Add(buttonClose);
			Size = new Size(784, 176);
			ResumeLayout(false);
		}

		/// <summary>
		/// The title of the panel.
		/// </summary>
		public string PanelName
		{
			get { return labelControlPanelName.Text; }
			set { labelControlPanelName.Text = value; }
		}

		/// <summary>
		/// The settings that Restore Defaults resets; null for none.
		/// </summary>
		protected virtual IDefaultable Defaultable
		{
			get { return null; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (Defaultable != null)
			{
				buttonRestoreDefaults.Visible = true;
			}
		}

		private void OnRestoreDefaultsClick(object sender, EventArgs e)
		{
			IDefaultable defaultable = Defaultable;
			if (defaultable != null)
			{
				defaultable.ResetToDefaults();
			}
		}

		private void OnCloseClick(object sender, EventArgs e)
		{
			Visible = false;
		}
	}
}
