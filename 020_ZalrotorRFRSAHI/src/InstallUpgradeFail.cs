/*
 * Wizard page shown after a refused key. It offers a box for another key, and only the Retry
 * button sets Continue; Cancel or closing leaves it false. The page keeps no other state.
 */
using System;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Page of the install-upgrade wizard shown when a key was refused: says so and lets the
	/// user enter another key. Continue tells whether the user chose to try again.
	/// </summary>
	public class InstallUpgradeFail : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label labelFail;
		private System.Windows.Forms.Label labelNewKey;
		private System.Windows.Forms.TextBox textBoxNewKey;
		private System.Windows.Forms.Button buttonRetry;
		private System.Windows.Forms.Button buttonCancel;

		private bool continueWizard = false;

		public InstallUpgradeFail()
		{
			InitializeComponent();
		}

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelFail = new System.Windows.Forms.Label();
			this.labelNewKey = new System.Windows.Forms.Label();
			this.textBoxNewKey = new System.Windows.Forms.TextBox();
			this.buttonRetry = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelFail
			// 
			this.labelFail.Location = new System.Drawing.Point(12, 12);
			this.labelFail.Name = "labelFail";
			this.labelFail.Size = new System.Drawing.Size(376, 48);
			this.labelFail.TabIndex = 0;
			this.labelFail.Text = "The option key is not valid for this instrument. No options were changed.\n\n" +
				"Enter the key again, or click Cancel.";
			// 
			// labelNewKey
			// 
			this.labelNewKey.Location = new System.Drawing.Point(12, 72);
			this.labelNewKey.Name = "labelNewKey";
			this.labelNewKey.Size = new System.Drawing.Size(96, 16);
			this.labelNewKey.TabIndex = 1;
			this.labelNewKey.Text = "Option key:";
			// 
			// textBoxNewKey
			// 
			this.textBoxNewKey.Location = new System.Drawing.Point(112, 70);
			this.textBoxNewKey.Name = "textBoxNewKey";
			this.textBoxNewKey.Size = new System.Drawing.Size(276, 20);
			this.textBoxNewKey.TabIndex = 2;
			// 
			// buttonRetry
			// 
			this.buttonRetry.Location = new System.Drawing.Point(232, 104);
			this.buttonRetry.Name = "buttonRetry";
			this.buttonRetry.Size = new System.Drawing.Size(75, 23);
			this.buttonRetry.TabIndex = 3;
			this.buttonRetry.Text = "Retry";
			this.buttonRetry.Click += new System.EventHandler(this.buttonRetry_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(313, 104);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			// 
			// InstallUpgradeFail
			// 
			this.AcceptButton = this.buttonRetry;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(400, 139);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonRetry);
			this.Controls.Add(this.textBoxNewKey);
			this.Controls.Add(this.labelNewKey);
			this.Controls.Add(this.labelFail);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InstallUpgradeFail";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Install Upgrade - Invalid Option Key";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		public string NewOptionKey
		{
			// Surrounding spaces are removed, and the result can be empty.
			get { return textBoxNewKey.Text.Trim(); }
		}

		public bool Continue
		{
			get { return continueWizard; }
		}

		private void buttonRetry_Click(object sender, EventArgs e)
		{
			// Continue is set before DialogResult closes the modal form, so it is true once
			// ShowDialog returns OK.
			continueWizard = true;
			DialogResult = DialogResult.OK;
		}
	}
}
