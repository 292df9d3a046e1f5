using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
	/// <summary>
	/// Table of the points of a mask, one row per point (X, then Y). The selected row is the
	/// mask's selected point both ways; a cell is edited in place (on a double click when
	/// DoubleClickActivation is set, otherwise on a click of the selected row) with an entry box
	/// bound to the point's parameter.
	/// </summary>
	public class MaskTable : System.Windows.Forms.ListView
	{
		private System.ComponentModel.Container components = null;

		private IMask mask;
		private IsdbNotifyHelper helper = new IsdbNotifyHelper();
		private bool doubleClickActivation = false;
		/// <summary>
		/// Controls that act on the selected point; focus moving to one of them enters what is
		/// being typed in the table instead of dropping it.
		/// </summary>
		private List<Control> peers = new List<Control>();
		private NumericEntryControl editor = new NumericEntryControl();
		/// <summary>
		/// Set while the rows mirror the mask, so OnSelectedIndexChanged does not write back.
		/// </summary>
		private bool inUpdate = false;

		public MaskTable()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			editor.Visible = false;
			editor.BorderStyle = BorderStyle.FixedSingle;
			editor.KeyDown += new KeyEventHandler(editor_KeyDown);
			editor.Leave += new EventHandler(editor_Leave);
			this.Controls.Add(editor);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
				helper.Dispose();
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

		#region Properties

		[
		Category("Behavior"),
		Description("Starts editing a cell on a double click instead of a click on the selected row"),
		DefaultValue(false)
		]
		public bool DoubleClickActivation
		{
			get { return doubleClickActivation; }
			set { doubleClickActivation = value; }
		}

		/// <summary>
		/// The mask shown. Replaces any earlier subscription.
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public IMask Mask
		{
			set
			{
				EndEditing();
				mask = value;
				helper.RemoveAll();
				if (mask != null)
				{
					helper.Add(mask, "ValueChanged", new EventHandler(mask_ValueChanged), true);
					helper.Add(mask, "SelectedIndexChanged", new EventHandler(mask_SelectedIndexChanged), true);
					helper.Initialize();
				}
				else
				{
					Items.Clear();
				}
			}
		}

		#endregion

		#region Methods

		public void AddPeer(Control peer)
		{
			peers.Add(peer);
		}

		public void IncrementX()
		{
			IMaskPoint point = SelectedPoint;
			if (point != null)
			{
				point.X.Increment(IncrementPolicySet.Coarse, 1);
			}
		}

		public void DecrementX()
		{
			IMaskPoint point = SelectedPoint;
			if (point != null)
			{
				point.X.Decrement(IncrementPolicySet.Coarse, 1);
			}
		}

		public void IncrementY()
		{
			IMaskPoint point = SelectedPoint;
			if (point != null)
			{
				point.Y.Increment(IncrementPolicySet.Coarse, 1);
			}
		}

		public void DecrementY()
		{
			IMaskPoint point = SelectedPoint;
			if (point != null)
			{
				point.Y.Decrement(IncrementPolicySet.Coarse, 1);
			}
		}

		private IMaskPoint SelectedPoint
		{
			get
			{
				if (mask == null)
				{
					return null;
				}
				return mask.SelectedPoint;
			}
		}

		#endregion

		#region Mask notifications

		private void mask_ValueChanged(object sender, EventArgs e)
		{
			inUpdate = true;
			BeginUpdate();
			// Rows are reused so the list does not flicker or lose its scroll position.
			int count = mask.Count;
			while (Items.Count > count)
			{
				Items.RemoveAt(Items.Count - 1);
			}
			for (int i = 0; i < count; i++)
			{
				IMaskPoint point = mask[i];
				string x = FormatValue(point.X);
				string y = FormatValue(point.Y);
				if (i < Items.Count)
				{
					Items[i].SubItems[0].Text = x;
					Items[i].SubItems[1].Text = y;
				}
				else
				{
					Items.Add(new ListViewItem(new string[] { x, y }));
				}
			}
			EndUpdate();
			SelectRow(mask.SelectedIndex);
			inUpdate = false;
		}

		private void mask_SelectedIndexChanged(object sender, EventArgs e)
		{
			inUpdate = true;
			SelectRow(mask.SelectedIndex);
			inUpdate = false;
		}

		private void SelectRow(int index)
		{
			if (index >= 0 && index < Items.Count)
			{
				Items[index].Selected = true;
				Items[index].EnsureVisible();
			}
			else
			{
				SelectedItems.Clear();
			}
		}

		private static string FormatValue(INumericParameter parameter)
		{
			string[] valUnits = parameter.ToStrings();
			string prefix = valUnits.Length > 1 ? valUnits[1] : "";
			return valUnits[0] + " " + prefix + AttributedEnum.ToString(parameter.BaseUnits);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			if (mask != null && !inUpdate && SelectedIndices.Count > 0)
			{
				mask.SelectedIndex = SelectedIndices[0];
			}
			base.OnSelectedIndexChanged(e);
		}

		#endregion

		#region In-place editing

		protected override void OnMouseDown(MouseEventArgs e)
		{
			ListViewItem clicked = GetItemAt(e.X, e.Y);
			bool wasSelected = clicked != null && clicked.Selected;
			base.OnMouseDown(e);
			if (!doubleClickActivation && wasSelected && e.Button == MouseButtons.Left && e.Clicks == 1)
			{
				StartEditing(clicked, e.X);
			}
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			if (doubleClickActivation)
			{
				ListViewItem clicked = GetItemAt(e.X, e.Y);
				if (clicked != null)
				{
					StartEditing(clicked, e.X);
				}
			}
		}

		/// <summary>
		/// Puts the entry box over the clicked cell, bound to that point's X or Y.
		/// </summary>
		private void StartEditing(ListViewItem item, int x)
		{
			if (mask == null || item.Index >= mask.Count)
			{
				return;
			}

			int column = 0;
			int left = 0;
			for (int i = 0; i < Columns.Count; i++)
			{
				if (x < left + Columns[i].Width)
				{
					column = i;
					break;
				}
				left += Columns[i].Width;
				column = i;
			}
			if (column > 1)
			{
				return;
			}

			IMaskPoint point = mask[item.Index];
			Rectangle bounds = item.SubItems[column].Bounds;
			if (column == 0 && Columns.Count > 0)
			{
				bounds.Width = Columns[0].Width;
			}

			editor.Parameter = (column == 0) ? point.X : point.Y;
			editor.Font = this.Font;
			editor.Bounds = new Rectangle(bounds.X, bounds.Y, bounds.Width, Math.Max(bounds.Height, editor.PreferredHeight));
			editor.Visible = true;
			editor.Focus();
			editor.SelectAll();
		}

		/// <summary>
		/// Hides the entry box. The box itself enters what was typed when it loses focus.
		/// </summary>
		private void EndEditing()
		{
			if (!editor.Visible)
			{
				return;
			}
			editor.Visible = false;
			editor.Parameter = null;
		}

		/// <summary>
		/// Return has been entered and Escape has restored the value by the entry box itself;
		/// either ends the editing.
		/// </summary>
		private void editor_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape)
			{
				Focus();
			}
		}

		/// <summary>
		/// Focus moving to a peer keeps the box open, so the peer steps the point being edited and
		/// the box shows the result; moving anywhere else ends the editing.
		/// </summary>
		private void editor_Leave(object sender, EventArgs e)
		{
			Form form = FindForm();
			Control focused = (form != null) ? form.ActiveControl : null;
			if (focused == null || !peers.Contains(focused))
			{
				EndEditing();
			}
		}

		#endregion
	}
}
