/*
 * Shows the closing page of the install-upgrade wizard. The caller fills it through three
 * write-only properties before showing it: ProductInformation and Key set label texts, and Options
 * replaces the list's items. Finish is both the accept and the cancel button, so Enter, Esc and a
 * click all close the form with OK.
 */
using System;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Last page of the install-upgrade wizard after a key was accepted: shows the product, the
	/// options the key enables and the key.
	/// </summary>
	public class InstallUpgradeSuccess : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label labelSuccess;
		private System.Windows.Forms.Label labelProductInformation;
		private System.Windows.Forms.ListBox listBoxOptions;
		private System.Windows.Forms.Label labelKey;
		private System.Windows.Forms.Button buttonFinish;

		public InstallUpgradeSuccess()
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
			this.labelSuccess = new System.Windows.Forms.Label();
			this.labelProductInformation = new System.Windows.Forms.Label();
			this.listBoxOptions = new System.Windows.Forms.ListBox();
			this.labelKey = new System.Windows.Forms.Label();
			this.buttonFinish = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelSuccess
			// 
			this.labelSuccess.Location = new System.Drawing.Point(12, 12);
			this.labelSuccess.Name = "labelSuccess";
			this.labelSuccess.Size = new System.Drawing.Size(376, 16);
			this.labelSuccess.TabIndex = 0;
			this.labelSuccess.Text = "The option key was accepted. The upgrade is installed.";
			// 
			// labelProductInformation
			// 
			this.labelProductInformation.Location = new System.Drawing.Point(12, 36);
			this.labelProductInformation.Name = "labelProductInformation";
			this.labelProductInformation.Size = new System.Drawing.Size(376, 48);
			this.labelProductInformation.TabIndex = 1;
			// 
			// listBoxOptions
			// 
			this.listBoxOptions.Location = new System.Drawing.Point(12, 88);
			this.listBoxOptions.Name = "listBoxOptions";
			this.listBoxOptions.Size = new System.Drawing.Size(376, 69);
			this.listBoxOptions.TabIndex = 2;
			// 
			// labelKey
			// 
			this.labelKey.Location = new System.Drawing.Point(12, 164);
			this.labelKey.Name = "labelKey";
			this.labelKey.Size = new System.Drawing.Size(376, 16);
			this.labelKey.TabIndex = 3;
			// 
			// buttonFinish
			// 
			this.buttonFinish.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonFinish.Location = new System.Drawing.Point(313, 192);
			this.buttonFinish.Name = "buttonFinish";
			this.buttonFinish.Size = new System.Drawing.Size(75, 23);
			this.buttonFinish.TabIndex = 4;
			this.buttonFinish.Text = "Finish";
			// 
			// InstallUpgradeSuccess
			// 
			this.AcceptButton = this.buttonFinish;
			this.CancelButton = this.buttonFinish;
			this.ClientSize = new System.Drawing.Size(400, 227);
			this.Controls.Add(this.buttonFinish);
			this.Controls.Add(this.labelKey);
			this.Controls.Add(this.listBoxOptions);
			this.Controls.Add(this.labelProductInformation);
			this.Controls.Add(this.labelSuccess);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InstallUpgradeSuccess";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Install Upgrade - Complete";
			this.ResumeLayout(false);
		}
		#endregion

		public string ProductInformation
		{
			set { labelProductInformation.Text = value; }
		}

		public string[] Options
		{
			set
			{
				// Clearing first makes each assignment replace the list rather than add to it; a
				// null array leaves the list empty.
				listBoxOptions.Items.Clear();
				if (value != null)
				{
					listBoxOptions.Items.AddRange(value);
				}
			}
		}

		public string Key
		{
			set { labelKey.Text = "Option key: " + value; }
		}
	}
}
