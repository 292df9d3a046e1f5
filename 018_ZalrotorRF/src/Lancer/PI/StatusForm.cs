using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalrotor.RF.Lancer.PI
{
	/// <summary>
	/// Small window that shows the connection state of the remote PI client while it runs.
	/// </summary>
	public class StatusForm : Form
	{
		private RemotePIClient m_client;
		private Label m_stateLabel;

		public StatusForm( RemotePIClient client )
		{
			m_client = client;

			m_stateLabel = new Label();
			m_stateLabel.Dock = DockStyle.Fill;
			m_stateLabel.TextAlign = ContentAlignment.MiddleCenter;

			Text = "Remote PI Client";
			ClientSize = new Size( 240, 60 );
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			Controls.Add( m_stateLabel );

			ShowState();
			m_client.ClientStateChanged += new EventHandler( OnClientStateChanged );
		}

		private void OnClientStateChanged( object sender, EventArgs e )
		{
			// Raised on the client thread; the label belongs to this form's thread.
			if ( IsHandleCreated )
				BeginInvoke( new MethodInvoker( ShowState ) );
		}

		private void ShowState()
		{
			m_stateLabel.Text = m_client.State.ToString();
		}

		protected override void OnFormClosed( FormClosedEventArgs e )
		{
			m_client.ClientStateChanged -= new EventHandler( OnClientStateChanged );
			base.OnFormClosed( e );
		}
	}
}
