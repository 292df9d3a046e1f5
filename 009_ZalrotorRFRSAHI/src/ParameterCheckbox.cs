using System;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Check box bound to a boolean parameter.
	/// </summary>
	public class ParameterCheckBox : System.Windows.Forms.CheckBox
	{
		private System.ComponentModel.Container components = null;

		IBooleanParameter m_parameter = null;
		/// <summary>
		/// Set while the box mirrors the parameter, so OnCheckedChanged does not write the same
		/// value back.
		/// </summary>
		private bool inOnParameterChanged = false;
		IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

		public ParameterCheckBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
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
			this.components = new System.ComponentModel.Container();
		}

		#endregion

		/// <summary>
		/// Replaces any earlier subscription, so only the new parameter updates the box.
		/// </summary>
		public IBooleanParameter Parameter
		{
			set 
			{
				this.m_parameter = value;
			    m_notifyHelper.RemoveAll ();
			    m_notifyHelper .Add   (m_parameter, new EventHandler (OnParameterChanged), true);
                m_notifyHelper.Initialize();
			}

		}

		private void OnParameterChanged(object sender, EventArgs a)
		{
			if (m_parameter != null) 
			{
				inOnParameterChanged = true;
				Checked = m_parameter.Value;
				inOnParameterChanged = false;
			}

		}

		/// <summary>
		/// Pushes user changes into the parameter. The base call still raises CheckedChanged for
		/// changes in both directions.
		/// </summary>
		protected override void OnCheckedChanged(EventArgs e)
		{
			if (m_parameter != null) 
			{
				if (!inOnParameterChanged)
				{
					m_parameter.Value = Checked;
				}
			}
			base.OnCheckedChanged (e);
		}
	}
}
