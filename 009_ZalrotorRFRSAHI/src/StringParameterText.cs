using System;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Displays a value from a string parameter.
	/// </summary>
	public class StringParameterText : System.Windows.Forms.TextBox
	{
		/// <summary>
		/// Commits the typed text when focus leaves. If the parameter throws on the text, it is
		/// reset to its default value.
		/// </summary>
		private void textBox_Leave(object sender, EventArgs e)
		{
			if (m_parameter == null) return;

			try
			{
				m_parameter.Value = Text;
			}
			catch (Exception)
			{
				m_parameter.Value = m_parameter.DefaultValue;
			}
		}

		/// <summary>
		/// Return commits the same way as leaving focus, so the user does not need to tab away.
		/// </summary>
		private void textBox_KeyUp(object sender, KeyEventArgs e)
		{
			if (m_parameter != null)
				if (e.KeyCode == Keys.Return)
				{
					e.Handled = true;
					try
					{
						m_parameter.Value =	Text;
					}
					catch (Exception)
					{
						m_parameter.Value = m_parameter.DefaultValue;
					}
				}
		}

		private System.ComponentModel.Container components = null;
		private IStringParameter m_parameter;
		private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

		public StringParameterText()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.Leave+=new System.EventHandler(textBox_Leave);
			this.KeyUp+=new KeyEventHandler(textBox_KeyUp);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
			components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Rebinding drops the old parameter's subscription before subscribing to the new one.
		/// </summary>
		public IStringParameter Parameter
		{
			set
			{
				m_parameter = value;
				m_notifyHelper.RemoveAll ();
				m_notifyHelper .Add ((IDisposed2) m_parameter, new EventHandler (OnParameterChanged), true);
				m_notifyHelper.Initialize();
			}
		}

		/// <summary>
		/// Shows the parameter's string form, which also overwrites any uncommitted typing.
		/// </summary>
		private void OnParameterChanged(object sender, EventArgs a)
		{
			Text = m_parameter.ToString();
		}
	}
}
