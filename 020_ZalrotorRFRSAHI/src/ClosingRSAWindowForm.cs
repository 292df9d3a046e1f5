using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Modal notice shown while an analysis window waits for its chain to be removed. It has no
	/// buttons: RSAWindow closes it when the window itself closes.
	/// </summary>
	public class ClosingRSAWindowForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label labelClosing;

		public ClosingRSAWindowForm()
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
			this.labelClosing = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelClosing
			// 
			this.labelClosing.Dock = System.Windows.Forms.DockStyle.Fill;
			this.labelClosing.Name = "labelClosing";
			this.labelClosing.TabIndex = 0;
			this.labelClosing.Text = "Closing analysis window, please wait...";
			this.labelClosing.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ClosingRSAWindowForm
			// 
			this.ClientSize = new System.Drawing.Size(280, 64);
			this.ControlBox = false;
			this.Controls.Add(this.labelClosing);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ClosingRSAWindowForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Closing";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
