/*
 * Modal message box driven by a severity. The static Show builds the dialog, runs it modally
 * against the given owner and disposes it when it returns. The private constructor fills the icon,
 * message and window title from the two severity switches. Those switches map Fatal, Severe and
 * High to the error icon and "Error", and Medium, Low and Warning to the warning icon and
 * "Warning". Every other severity gets the information icon and "Information".
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Modal message box for errors: an icon for the severity, the message and an OK button.
	/// Show runs its own modal loop, so it also works before any message loop has started.
	/// </summary>
	public class ErrorDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.PictureBox pictureBoxIcon;
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.Button buttonOK;

		private ErrorDialog(Severity severity, string message)
		{
			InitializeComponent();

			pictureBoxIcon.Image = SeverityIcon(severity).ToBitmap();
			labelMessage.Text = message;
			// The title joins the product name and the severity word, so High gives the product
			// name followed by " - Error".
			this.Text = ApplicationInformation.Info.ProductName + " - " + SeverityText(severity);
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
			this.pictureBoxIcon = new System.Windows.Forms.PictureBox();
			this.labelMessage = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBoxIcon
			// 
			this.pictureBoxIcon.Location = new System.Drawing.Point(12, 12);
			this.pictureBoxIcon.Name = "pictureBoxIcon";
			this.pictureBoxIcon.Size = new System.Drawing.Size(32, 32);
			this.pictureBoxIcon.TabIndex = 0;
			this.pictureBoxIcon.TabStop = false;
			// 
			// labelMessage
			// 
			this.labelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.labelMessage.Location = new System.Drawing.Point(56, 12);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(336, 88);
			this.labelMessage.TabIndex = 1;
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(317, 108);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			// 
			// ErrorDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(404, 143);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.pictureBoxIcon);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ErrorDialog";
			this.ShowInTaskbar = true;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Shows the message modally and returns when the user closes it.
		/// </summary>
		public static DialogResult Show(IWin32Window owner, Severity severity, string message)
		{
			// A form shown with ShowDialog is not disposed when it closes, so the using block
			// disposes it after the result is taken.
			using (ErrorDialog dialog = new ErrorDialog(severity, message))
			{
				// OK is both the accept and the cancel button, so Enter and Escape each close the
				// dialog with OK.
				return dialog.ShowDialog(owner);
			}
		}

		private static Icon SeverityIcon(Severity severity)
		{
			switch (severity)
			{
				case Severity.Fatal:
				case Severity.Severe:
				case Severity.High:
					return SystemIcons.Error;
				case Severity.Medium:
				case Severity.Low:
				case Severity.Warning:
					return SystemIcons.Warning;
				// Any severity not listed above falls through to the information icon;
				// SeverityText keeps the same grouping.
				default:
					return SystemIcons.Information;
			}
		}

		private static string SeverityText(Severity severity)
		{
			switch (severity)
			{
				case Severity.Fatal:
				case Severity.Severe:
				case Severity.High:
					return "Error";
				case Severity.Medium:
				case Severity.Low:
				case Severity.Warning:
					return "Warning";
				default:
					return "Information";
			}
		}
	}
}
