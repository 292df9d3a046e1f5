using System;
using System.ComponentModel;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Text box bound to a numeric parameter. It shows the value with its prefix and units; typed
	/// text is entered with Return or when focus leaves, Escape restores the value, the arrow keys
	/// step the value (coarse), Ctrl with the arrows steps it finely (the front panel knob), and
	/// Ctrl with 0, 3, 6 or 9 picks the units multiplier of the typed number (the front panel
	/// G/n, M/u, k/m and Hz keys).
	/// </summary>
	public class NumericEntryControl : System.Windows.Forms.TextBox
	{
		private System.ComponentModel.Container components = null;

		private INumericParameter m_parameter;
		private IsdbNotifyHelper m_notifyHelper = new IsdbNotifyHelper();
		private ParameterParser parser = new ParameterParser();
		/// <summary>
		/// Set once the user has typed and not yet entered, so a value change from elsewhere does
		/// not overwrite the typing.
		/// </summary>
		private bool edited = false;
		/// <summary>
		/// Set while the text mirrors the parameter, so OnTextChanged does not count it as typing.
		/// </summary>
		private bool inUpdateText = false;

		public NumericEntryControl()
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
		}
		#endregion

		/// <summary>
		/// Replaces any earlier subscription, so only the new parameter updates the box.
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public INumericParameter Parameter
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
					// The units are subscribed first, so the parser knows them before the value is
					// shown.
					m_notifyHelper.Add(m_parameter, "BaseUnitsChanged", new EventHandler(OnBaseUnitsChanged), true);
					m_notifyHelper.Add(m_parameter, "ValueChanged", new EventHandler(OnValueChanged), true);
					m_notifyHelper.Initialize();
				}
				else
				{
					UpdateText();
				}
			}
		}

		private void OnBaseUnitsChanged(object sender, EventArgs e)
		{
			parser.SetUnits(m_parameter.BaseUnits);
			UpdateText();
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			if (!edited)
			{
				UpdateText();
			}
		}

		/// <summary>
		/// Shows the value as "number prefixUnits", for example "1.5 GHz", and makes the shown
		/// multiplier the one a typed number without units gets.
		/// </summary>
		private void UpdateText()
		{
			inUpdateText = true;
			if (m_parameter != null)
			{
				string[] valUnits = m_parameter.ToStrings();
				string prefix = valUnits.Length > 1 ? valUnits[1] : "";
				string suffix = prefix + AttributedEnum.ToString(m_parameter.BaseUnits);
				Text = suffix.Length > 0 ? valUnits[0] + " " + suffix : valUnits[0];
				parser.LastValidMultiplier = ShownSuffix(prefix);
			}
			else
			{
				Text = "";
			}
			edited = false;
			inUpdateText = false;
		}

		/// <summary>
		/// The parser's suffix for the shown prefix, or the bare unit when none matches.
		/// </summary>
		private string ShownSuffix(string prefix)
		{
			UnitsItem[] items = parser.UnitsItems;
			if (items == null || items.Length == 0)
			{
				return null;
			}
			string p = prefix.Replace('\u00b5', 'u').Replace('\u03bc', 'u');
			foreach (UnitsItem item in items)
			{
				if (item.suffix == p + items[0].suffix)
				{
					return item.suffix;
				}
			}
			return items[0].suffix;
		}

		/// <summary>
		/// Enters the typed text; text that does not parse restores the value.
		/// </summary>
		private void EnterText()
		{
			if (m_parameter == null)
			{
				return;
			}
			try
			{
				double value = parser.ParseValue(Text);
				m_parameter.Value = value;
			}
			catch (FormatException)
			{
			}
			// The value may have been limited or quantized, or not changed at all, so the box
			// shows what the parameter holds now.
			UpdateText();
			SelectAll();
		}

		/// <summary>
		/// Puts the suffix of the multiplier 10^exponent (or 10^-exponent for units with small
		/// prefixes) after the typed number, ready to be entered.
		/// </summary>
		private void ApplyMultiplier(int exponent)
		{
			UnitsItem[] items = parser.UnitsItems;
			if (items == null)
			{
				return;
			}
			foreach (UnitsItem item in items)
			{
				double m = item.multiplier;
				if (Math.Abs(m - Math.Pow(10, exponent)) < 1e-12 * m || Math.Abs(m - Math.Pow(10, -exponent)) < 1e-12 * Math.Pow(10, -exponent))
				{
					Text = TypedNumber() + " " + item.suffix;
					edited = true;
					return;
				}
			}
		}

		/// <summary>
		/// The number part of the text: what comes before the first character that is not a
		/// digit, point or minus, as ParameterParser reads it.
		/// </summary>
		private string TypedNumber()
		{
			string text = Text.Replace(" ", "");
			int i = 0;
			while (i < text.Length && (Char.IsNumber(text[i]) || text[i] == '.' || text[i] == '-'))
			{
				i++;
			}
			return text.Substring(0, i);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			if (!inUpdateText)
			{
				edited = true;
			}
			base.OnTextChanged(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (m_parameter != null)
			{
				IncrementPolicySet policy = e.Control ? IncrementPolicySet.Fine : IncrementPolicySet.Coarse;
				switch (e.KeyCode)
				{
					case Keys.Return:
						EnterText();
						e.Handled = true;
						e.SuppressKeyPress = true;
						break;
					case Keys.Escape:
						UpdateText();
						SelectAll();
						e.Handled = true;
						e.SuppressKeyPress = true;
						break;
					case Keys.Up:
						edited = false;
						m_parameter.Increment(policy, 1);
						e.Handled = true;
						break;
					case Keys.Down:
						edited = false;
						m_parameter.Decrement(policy, 1);
						e.Handled = true;
						break;
					case Keys.D0:
					case Keys.D3:
					case Keys.D6:
					case Keys.D9:
						if (e.Control)
						{
							ApplyMultiplier(e.KeyCode - Keys.D0);
							e.Handled = true;
							e.SuppressKeyPress = true;
						}
						break;
				}
			}
			base.OnKeyDown(e);
		}

		protected override void OnLeave(EventArgs e)
		{
			if (edited)
			{
				EnterText();
			}
			base.OnLeave(e);
		}
	}
}
