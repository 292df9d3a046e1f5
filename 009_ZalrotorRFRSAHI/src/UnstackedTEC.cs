/*
 * Lays out the touch entry control on one row: the knob icon, a right-aligned label, then the
 * entry box filling the rest of the width. The height is locked to ControlHeight. A font change
 * re-runs height, label width and entry box placement in that order.
 */
using System;
using System.Drawing;
using System.ComponentModel;

using System.Windows.Forms;

namespace Zalrotor.RF.RSA.HI
{
	public class UnstackedTEC : TouchEntryUserControl
	{
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Stays 0 until UpdateHeight first runs, so any resize before that, such as the base
		/// designer code setting Size, gets height 0.
		/// </summary>
		private int fixedheight;
		private int labelWidth;

		public UnstackedTEC()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			label.TextAlign = ContentAlignment.MiddleRight;
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing)
				{
				if(components != null)
					components.Dispose();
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

		protected override void SetBoundsCore(int x, int y, int width, int height, System.Windows.Forms.BoundsSpecified specified)
		{
			// Every height request is replaced by the fixed height, so only UpdateHeight, which
			// stores the new value first, can change it.
			base.SetBoundsCore (x, y, width, fixedheight, specified);
		}

		#region Underlying Properties

		protected override Size DefaultSize
		{
			get
			{
				return new Size( 100, fixedheight );
			}
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);

			UpdateHeight();

			
			label.Height = ControlHeight;

			if( KnobIcon )
			{
				labelKnobIcon.Location = new Point( 0, 0 );
				Point loc = new Point( 0, 0 );
				loc = labelKnobIcon.Location;
				loc.X = labelKnobIcon.Width;
				label.Location = loc;
			}
			else
			{
				label.Location = new Point( 0, 0 );
			}
			label.Font = this.Font;
			UpdateLabelWidth();
			PositionTextBox();
		}

		#endregion

		#region Interface

		#region Abstract Method Implementation

		public override void UpdateHeight()
		{
			fixedheight = ControlHeight;
			this.Height = fixedheight;
		}

		public override void UpdateLabelWidth()
		{
			// A LabelWidth of 0 means the label is sized to its measured text plus 4 pixels of
			// padding.
			if( labelWidth == 0 )
			{
				using( Graphics g = this.CreateGraphics() )
				{
					SizeF tempSize = g.MeasureString( label.Text, label.Font );
					label.Width = (int)tempSize.Width + 4;
				}
			}
			else
			{
				label.Width = labelWidth;
			}
		}

		public override void PositionTextBox()
		{
			int locAdjustX;

			if( KnobIcon )
			{
				locAdjustX = label.Width + labelKnobIcon.Width + 4;
			}
			else
			{
				locAdjustX = label.Width + 4;
			}

			// The control is widened if it cannot hold the label, the icon and 4 pixels. With a
			// 48-wide label and a 15-wide icon, the minimum width is 67, the box starts at x 65
			// and gets the control's width minus 63.
			if( this.Width < locAdjustX )
			{
				this.Width = locAdjustX;
			}

			if( KnobIcon )
			{
				nec.Location = new Point( label.Width + labelKnobIcon.Width + 2, TextVerticalOffset );
				nec.Width = this.Width - label.Width - labelKnobIcon.Width;
				// Saved so that AdjustTextBoxLocation(false) can put the box back after the border
				// has been shown.
				OriginalLocation = nec.Location;
			}
			else
			{
				nec.Location = new Point( label.Width + 2, TextVerticalOffset );
				nec.Width = this.Width - label.Width;
				OriginalLocation = nec.Location;
			}

			nec.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			label.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
		}

		public override void AdjustTextBoxLocation(bool visible)
		{
			if( visible )
			{
				// Adjust textbox to look like a border drawn around tbc and roc
				Point loc = nec.Location;
				// Moves the box 3 pixels up and 3 pixels left of its current place, so (65,3)
				// becomes (62,0).
				loc.Y -= 3;
				loc.X -= 3;
				nec.Location = loc;
			}
			else
			{
				nec.Location = OriginalLocation;
			}
		}
		#endregion

		[
		DefaultValue(0),
		Category("Appearance"),
		Description("Specify a fixed width for the label")
		]
		public int LabelWidth
		{
			get
			{
				return this.labelWidth;
			}
			set
			{
				this.labelWidth = value;
				UpdateLabelWidth();
				PositionTextBox();
			}
		}

		#endregion
	}
}
