using System;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// The splash window: the application's splash image, with a line for the demo-unit message.
	/// It runs on the splash thread and closes itself once the shared SplashControl says it has
	/// been dismissed.
	/// </summary>
	public class SplashForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox pictureBoxSplash;
		private System.Windows.Forms.Label labelDemoMessage;
		private System.Windows.Forms.Timer timerDismiss;

		private SplashControl splashControl;

		private delegate void SetMessageDelegate(string message);

		public SplashForm(SplashControl splashControl)
		{
			InitializeComponent();

			this.splashControl = splashControl;

			Image splash = ApplicationInformation.Info.SplashImage;
			if (splash != null)
			{
				pictureBoxSplash.Image = splash;
				this.ClientSize = splash.Size;
			}
			this.Text = ApplicationInformation.Info.ProductName;
			this.Icon = ApplicationInformation.Info.AppIcon;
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
			this.components = new System.ComponentModel.Container();
			this.pictureBoxSplash = new System.Windows.Forms.PictureBox();
			this.labelDemoMessage = new System.Windows.Forms.Label();
			this.timerDismiss = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// pictureBoxSplash
			// 
			this.pictureBoxSplash.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBoxSplash.Name = "pictureBoxSplash";
			this.pictureBoxSplash.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxSplash.TabIndex = 0;
			this.pictureBoxSplash.TabStop = false;
			// 
			// labelDemoMessage
			// 
			this.labelDemoMessage.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.labelDemoMessage.Name = "labelDemoMessage";
			this.labelDemoMessage.Size = new System.Drawing.Size(400, 24);
			this.labelDemoMessage.TabIndex = 1;
			this.labelDemoMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelDemoMessage.Visible = false;
			// 
			// timerDismiss
			// 
			this.timerDismiss.Interval = 100;
			this.timerDismiss.Tick += new System.EventHandler(this.timerDismiss_Tick);
			// 
			// SplashForm
			// 
			this.ClientSize = new System.Drawing.Size(400, 300);
			this.Controls.Add(this.pictureBoxSplash);
			this.Controls.Add(this.labelDemoMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Shows the demo-unit message under the image. May be called from any thread.
		/// </summary>
		public void SetDemoUnitMessage(string message)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new SetMessageDelegate(SetDemoUnitMessage), new object[] { message });
				return;
			}
			labelDemoMessage.Text = message;
			labelDemoMessage.Visible = true;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			timerDismiss.Start();
		}

		/// <summary>
		/// SplashScreen.Stop only raises the flag; the form polls it on its own thread and closes.
		/// </summary>
		private void timerDismiss_Tick(object sender, EventArgs e)
		{
			if (splashControl.Dismissed)
			{
				timerDismiss.Stop();
				Close();
			}
		}
	}
}
