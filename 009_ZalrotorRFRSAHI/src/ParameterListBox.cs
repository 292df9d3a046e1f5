/*
 * Fills a list box with the strings of an array parameter, rebuilding the whole list whenever that
 * parameter reports a change and selecting the first entry if there is one. Setting Parameter
 * replaces any earlier subscription, and the helper is disposed with the control.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	public class ParameterListBox : System.Windows.Forms.ListBox
	{
		private System.ComponentModel.Container components = null;

		private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
		private IArrayParameter<string> m_parameter;
		private RSAArray<string> m_value;

		public ParameterListBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();

				m_notifyHelper.Dispose();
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
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		#region Underlying Properties

		public IArrayParameter<string> Parameter
		{
			set
			{
				m_parameter = value;
				m_notifyHelper.RemoveAll();
				m_notifyHelper.Add( m_parameter, new EventHandler(OnParameterChanged), true );
				m_notifyHelper.Initialize();
			}
		}

		#endregion

		private void OnParameterChanged(Object sender, EventArgs a)
		{
			m_value = m_parameter.GetValue();
			// Items are cleared before BeginUpdate, so only the additions are batched. An empty
			// array leaves the list empty with nothing selected.
			this.Items.Clear();
			this.BeginUpdate();
			foreach( String item in m_value )
			{
				this.Items.Add( item );
			}
			this.EndUpdate();
			if( this.Items.Count > 0 )
			{
				this.SetSelected( 0, true );
			}
		}

	}
}
