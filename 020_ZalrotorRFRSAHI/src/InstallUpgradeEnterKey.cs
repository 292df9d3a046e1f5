/*
 * Wizard page for entering a new option key. The setters fill the product text, the
 * installed-option list and the read-only current key. NewKey returns the typed text trimmed. Only
 * the Next button sets Continue; Cancel or closing the form leaves it false.
 */
using System;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Second page of the install-upgrade wizard: shows the product, its options and its key, and
	/// takes the new option key. Continue tells whether the user chose Next.
	/// </summary>
	public class InstallUpgradeEnterKey : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label labelProductInformation;
		private System.Windows.Forms.Label labelCurrentOptions;
		private System.Windows.Forms.ListBox listBoxCurrentOptions;
		private System.Windows.Forms.Label labelCurrentKey;
		private System.Windows.Forms.TextBox textBoxCurrentKey;
		private System.Windows.Forms.Label labelNewKey;
		private System.Windows.Forms.TextBox textBoxNewKey;
		private System.Windows.Forms.Button buttonNext;
		private System.Windows.Forms.Button buttonCancel;

		/// <summary>
		/// Starts false and is never reset after Next is clicked.
		/// </summary>
		private bool continueWizard = false;

		public InstallUpgradeEnterKey()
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
			this.labelProductInformation = new System.Windows.Forms.Label();
			this.labelCurrentOptions = new System.Windows.Forms.Label();
			this.listBoxCurrentOptions = new System.Windows.Forms.ListBox();
			this.labelCurrentKey = new System.Windows.Forms.Label();
			this.textBoxCurrentKey = new System.Windows.Forms.TextBox();
			this.labelNewKey = new System.Windows.Forms.Label();
			this.textBoxNewKey = new System.Windows.Forms.TextBox();
			this.buttonNext = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelProductInformation
			// 
			this.labelProductInformation.Location = new System.Drawing.Point(12, 12);
			this.labelProductInformation.Name = "labelProductInformation";
			this.labelProductInformation.Size = new System.Drawing.Size(376, 48);
			this.labelProductInformation.TabIndex = 0;
			// 
			// labelCurrentOptions
			// 
			this.labelCurrentOptions.Location = new System.Drawing.Point(12, 64);
			this.labelCurrentOptions.Name = "labelCurrentOptions";
			this.labelCurrentOptions.Size = new System.Drawing.Size(376, 16);
			this.labelCurrentOptions.TabIndex = 1;
			this.labelCurrentOptions.Text = "Installed options:";
			// 
			// listBoxCurrentOptions
			// 
			this.listBoxCurrentOptions.Location = new System.Drawing.Point(12, 84);
			this.listBoxCurrentOptions.Name = "listBoxCurrentOptions";
			this.listBoxCurrentOptions.Size = new System.Drawing.Size(376, 69);
			this.listBoxCurrentOptions.TabIndex = 2;
			// 
			// labelCurrentKey
			// 
			this.labelCurrentKey.Location = new System.Drawing.Point(12, 164);
			this.labelCurrentKey.Name = "labelCurrentKey";
			this.labelCurrentKey.Size = new System.Drawing.Size(96, 16);
			this.labelCurrentKey.TabIndex = 3;
			this.labelCurrentKey.Text = "Current key:";
			// 
			// textBoxCurrentKey
			// 
			this.textBoxCurrentKey.Location = new System.Drawing.Point(112, 162);
			this.textBoxCurrentKey.Name = "textBoxCurrentKey";
			this.textBoxCurrentKey.ReadOnly = true;
			this.textBoxCurrentKey.Size = new System.Drawing.Size(276, 20);
			this.textBoxCurrentKey.TabIndex = 4;
			// 
			// labelNewKey
			// 
			this.labelNewKey.Location = new System.Drawing.Point(12, 192);
			this.labelNewKey.Name = "labelNewKey";
			this.labelNewKey.Size = new System.Drawing.Size(96, 16);
			this.labelNewKey.TabIndex = 5;
			this.labelNewKey.Text = "New key:";
			// 
			// textBoxNewKey
			// 
			this.textBoxNewKey.Location = new System.Drawing.Point(112, 190);
			this.textBoxNewKey.Name = "textBoxNewKey";
			this.textBoxNewKey.Size = new System.Drawing.Size(276, 20);
			this.textBoxNewKey.TabIndex = 6;
			// 
			// buttonNext
			// 
			this.buttonNext.Location = new System.Drawing.Point(232, 224);
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.Size = new System.Drawing.Size(75, 23);
			this.buttonNext.TabIndex = 7;
			this.buttonNext.Text = "Next >";
			this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(313, 224);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 8;
			this.buttonCancel.Text = "Cancel";
			// 
			// InstallUpgradeEnterKey
			// 
			this.AcceptButton = this.buttonNext;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(400, 259);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonNext);
			this.Controls.Add(this.textBoxNewKey);
			this.Controls.Add(this.labelNewKey);
			this.Controls.Add(this.textBoxCurrentKey);
			this.Controls.Add(this.labelCurrentKey);
			this.Controls.Add(this.listBoxCurrentOptions);
			this.Controls.Add(this.labelCurrentOptions);
			this.Controls.Add(this.labelProductInformation);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InstallUpgradeEnterKey";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Install Upgrade - Enter Option Key";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		public string ProductInformation
		{
			set { labelProductInformation.Text = value; }
		}

		public string[] CurrentOptions
		{
			set
			{
				// The list is cleared first, so each assignment replaces the options instead of
				// appending; null leaves the list empty.
				listBoxCurrentOptions.Items.Clear();
				if (value != null)
				{
					listBoxCurrentOptions.Items.AddRange(value);
				}
			}
		}

		public string CurrentKey
		{
			set { textBoxCurrentKey.Text = value; }
		}

		public string NewKey
		{
			// Surrounding spaces are removed. The result may be empty if nothing was typed.
			get { return textBoxNewKey.Text.Trim(); }
		}

		public bool Continue
		{
			get { return continueWizard; }
		}

		private void buttonNext_Click(object sender, EventArgs e)
		{
			// The flag is set before DialogResult, which closes a modal form. Continue is
			// therefore already true when ShowDialog returns OK.
			continueWizard = true;
			DialogResult = DialogResult.OK;
		}
	}
}
