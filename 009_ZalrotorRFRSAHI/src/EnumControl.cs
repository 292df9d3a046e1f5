using System;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Drop-down list bound to an enumeration parameter: the items are the parameter's range and
	/// the selection follows the parameter's value both ways. Subclasses only close T, so the
	/// designer can place a concrete control.
	/// </summary>
	public class EnumControl<T> : System.Windows.Forms.ComboBox
	{
		private System.ComponentModel.Container components = null;

		private IEnumParameter<T> m_parameter;
		private T[] m_range = new T[0];
		private bool m_abbreviatedNames = true;
		/// <summary>
		/// Set while the list mirrors the parameter, so OnSelectedIndexChanged does not write the
		/// same value back.
		/// </summary>
		private bool inOnParameterChanged = false;
		private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();

		public EnumControl()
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
			this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		}
		#endregion

		/// <summary>
		/// Replaces any earlier subscription, so only the new parameter drives the list.
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public IEnumParameter<T> Parameter
		{
			get
			{
				return m_parameter;
			}
			set
			{
				m_parameter = value;
				m_notifyHelper.RemoveAll();
				if (m_parameter != null)
				{
					// The range is subscribed first, so the items exist when the value selects one.
					m_notifyHelper.Add(m_parameter, "RangeChanged", new EventHandler(OnRangeChanged), true);
					m_notifyHelper.Add(m_parameter, "ValueChanged", new EventHandler(OnValueChanged), true);
					m_notifyHelper.Initialize();
				}
				else
				{
					m_range = new T[0];
					Items.Clear();
				}
			}
		}

		/// <summary>
		/// Shows the short names of the values when true, the full names when false.
		/// </summary>
		[
		Category("Appearance"),
		Description("Shows the abbreviated names of the values"),
		DefaultValue(true)
		]
		public bool AbbreviatedNames
		{
			get
			{
				return m_abbreviatedNames;
			}
			set
			{
				m_abbreviatedNames = value;
				if (m_parameter != null)
				{
					FillItems();
				}
			}
		}

		private void OnRangeChanged(object sender, EventArgs e)
		{
			FillItems();
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			inOnParameterChanged = true;
			SelectValue();
			inOnParameterChanged = false;
		}

		private void FillItems()
		{
			inOnParameterChanged = true;
			T[] range = m_parameter.Range;
			m_range = (range != null) ? range : new T[0];

			BeginUpdate();
			Items.Clear();
			foreach (T val in m_range)
			{
				Items.Add(m_parameter.ToString(val, m_abbreviatedNames));
			}
			EndUpdate();

			SelectValue();
			inOnParameterChanged = false;
		}

		/// <summary>
		/// A value outside the range leaves nothing selected.
		/// </summary>
		private void SelectValue()
		{
			SelectedIndex = Array.IndexOf<T>(m_range, m_parameter.Value);
		}

		/// <summary>
		/// Pushes the user's choice into the parameter. The base call still raises
		/// SelectedIndexChanged for changes in both directions.
		/// </summary>
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			if (m_parameter != null && !inOnParameterChanged)
			{
				int index = SelectedIndex;
				if (index >= 0 && index < m_range.Length)
				{
					m_parameter.Value = m_range[index];
				}
			}
			base.OnSelectedIndexChanged(e);
		}
	}
}
