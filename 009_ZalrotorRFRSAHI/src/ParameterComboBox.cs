/*
 * Keeps a drop-down list in step with two parameters: a string array parameter supplies the items,
 * and a numeric parameter holds the selected index in both directions. Each parameter setter drops
 * the helper's old subscriptions before adding the new one, so only the latest parameter of each
 * kind drives the list. Both helpers are disposed with the control.
 */
using System;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	public class ParameterComboBox : System.Windows.Forms.ComboBox
	{
		private System.ComponentModel.IContainer components;

		private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
		private IsdbNotifyHelper m_selectionHelper = new IsdbNotifyHelper();
		private IArrayParameter<string> m_arrayParameter;
		private INumericParameter m_selectionParameter;
		private RSAArray<string> m_value;

		public ParameterComboBox()
		{
			// This call is required by the Windows.Forms Designer.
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

				m_notifyHelper.Dispose();
				m_selectionHelper.Dispose();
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

		public IArrayParameter<string> ArrayParameter
		{
			set
			{
				m_arrayParameter = value;
				m_notifyHelper.RemoveAll();
				m_notifyHelper.Add( m_arrayParameter, new EventHandler(OnArrayParameterChanged), true );
				m_notifyHelper.Initialize();
			}
		}

		public INumericParameter SelectionParameter
		{
			set
			{
				m_selectionParameter = value;
				m_selectionHelper.RemoveAll();
				m_selectionHelper.Add( m_selectionParameter, new EventHandler(OnSelectionParameterChanged), true );
				m_selectionHelper.Initialize();
			}
		}

		#endregion

		private void OnArrayParameterChanged(Object sender, EventArgs a)
		{
			// The list is rebuilt from scratch on every change. The first item is then selected,
			// which raises OnSelectedIndexChanged and so also writes 0 into the selection
			// parameter when one is set.
			m_value = m_arrayParameter.GetValue();
			this.Items.Clear();
			this.BeginUpdate();
			foreach( String item in m_value )
			{
				this.Items.Add( item );
			}
			this.EndUpdate();
			if( this.Items.Count > 0 )
			{
				this.SelectedIndex = 0;
			}
		}

		private void OnSelectionParameterChanged(Object sender, EventArgs e)
		{
			// Out-of-range indexes are ignored. With three items, a value that rounds to 3 or to
			// -1 leaves the current selection unchanged.
			int index = RSAMath.RoundInt( m_selectionParameter.Value );

			if( index >= 0 && index < this.Items.Count )
			{
				this.SelectedIndex = index;
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged (e);

			if( m_selectionParameter != null )
				m_selectionParameter.Value = this.SelectedIndex;
		}
	}
}
