/*
 * Shows the opening page of the install-upgrade wizard. The label text names the product set
 * through ProductNomenclature and says an option key will be asked for. Next records the choice
 * and closes the form with OK. Cancel or Esc closes it through the button's DialogResult and
 * leaves Continue false.
 */
using System;
using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// First page of the install-upgrade wizard: says what the wizard does. Continue tells
	/// whether the user chose Next.
	/// </summary>
	public class InstallUpgradeStart : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label labelPurpose;
		private System.Windows.Forms.Button buttonNext;
		private System.Windows.Forms.Button buttonCancel;

		private string productNomenclature = string.Empty;
		private bool continueWizard = false;

		public InstallUpgradeStart()
		{
			InitializeComponent();
			// Builds the text once with an empty product name, so the label has its text even if
			// ProductNomenclature is never set.
			UpdatePurposeText();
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
			this.labelPurpose = new System.Windows.Forms.Label();
			this.buttonNext = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelPurpose
			// 
			this.labelPurpose.Location = new System.Drawing.Point(12, 12);
			this.labelPurpose.Name = "labelPurpose";
			this.labelPurpose.Size = new System.Drawing.Size(376, 120);
			this.labelPurpose.TabIndex = 0;
			// 
			// buttonNext
			// 
			this.buttonNext.Location = new System.Drawing.Point(232, 144);
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.Size = new System.Drawing.Size(75, 23);
			this.buttonNext.TabIndex = 1;
			this.buttonNext.Text = "Next >";
			this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(313, 144);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			// 
			// InstallUpgradeStart
			// 
			this.AcceptButton = this.buttonNext;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(400, 179);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonNext);
			this.Controls.Add(this.labelPurpose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InstallUpgradeStart";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Install Upgrade";
			this.ResumeLayout(false);
		}
		#endregion

		public string ProductNomenclature
		{
			set
			{
				productNomenclature = value;
				// Rebuilds the label at once, so the name can be set before or after the form is
				// shown.
				UpdatePurposeText();
			}
		}

		public bool Continue
		{
			get { return continueWizard; }
		}

		private void UpdatePurposeText()
		{
			labelPurpose.Text = "This wizard installs an upgrade of " + productNomenclature + ".\n\n" +
				"You will be asked for the option key that came with the upgrade. " +
				"The key enables the options that were purchased.\n\n" +
				"Click Next to continue.";
		}

		private void buttonNext_Click(object sender, EventArgs e)
		{
			// Setting DialogResult closes a modal form; the flag lets the caller read the choice
			// afterwards, and every other way of closing leaves it false.
			continueWizard = true;
			DialogResult = DialogResult.OK;
		}
	}
}
