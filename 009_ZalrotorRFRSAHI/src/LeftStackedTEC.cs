namespace Zalrotor.RF.RSA.HI
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class LeftStackedTEC : TouchEntryUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components;
        private int fixedheight;

        #region Constructors

        public LeftStackedTEC()
        {
            InitializeComponent();
            
        }
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
#pragma warning disable 1591

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
	        components = new System.ComponentModel.Container();
        }
#pragma warning restore 1591
        #endregion

        #region Public and Protected Methods
        #region Size Related
        /// <summary>
        /// Overriden to keep the control at its fixed height.
        /// </summary>
        /// <param name="x">The new Left property value.</param>
        /// <param name="y">The new Top property value.</param>
        /// <param name="width">The new Width property value.</param>
        /// <param name="height">The new Height property value.</param>
        /// <param name="specified">A bitwise combination of the BoundsSpecified values.</param>
        protected override void SetBoundsCore(int x, int y, int width, 
			int height, System.Windows.Forms.BoundsSpecified specified)
        {
            // Every height request is replaced by fixedheight, so callers and the designer cannot
            // change the height; only UpdateHeight moves it, and it stays 0 until the first font
            // change.
            base.SetBoundsCore(x, y, width, fixedheight, specified);
        }

        protected override Size DefaultSize
        {
            get
            {
                return new System.Drawing.Size(100, fixedheight);
            }
        }
        #endregion
        #region On Events
        /// <summary>
        /// On font changed, re-size everything.
        /// </summary>
        /// <param name="e">the event args</param>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Height must be recalculated before the label and text box are placed, since both use
            // ControlHeight.
            UpdateHeight();
            label.Height = ControlHeight;
            if (KnobIcon)
            {
                // The knob icon takes the top-left corner and the caption starts right after its
                // width.
                labelKnobIcon.Location = new Point(0, 0);
                Point l = new Point(0, 0);
                l = labelKnobIcon.Location;
                l.X = labelKnobIcon.Width;
                label.Location = l;
            }
            else
            {
                label.Location = new Point(0, 0);

            }
            label.Font = this.Font;
            // Width and text box position depend on the new label font and location, so they run
            // last.
            UpdateLabelWidth();
			PositionTextBox();
        }
        #endregion
        #region Calculations
        /// <summary>
        /// Resetting Height of Control.
        /// </summary>
        public override void UpdateHeight()
        {
            // Two rows: caption on the first, entry box on the second. With a ControlHeight of 20
            // the control is 40 high.
            fixedheight = 2 * ControlHeight;
            // Setting Height goes through SetBoundsCore, which is why fixedheight has to be
            // assigned first.
            this.Height = fixedheight;
        }

        /// <summary>
        /// Adjust Width to allow room for KnobIcon.
        /// </summary>
        public override void UpdateLabelWidth()
        {
            using (Graphics g = this.CreateGraphics())
            {
                SizeF sizeLabel = g.MeasureString(label.Text, label.Font);
                if (KnobIcon)
                {
                    // The caption fills the rest of the row after the knob icon.
                    label.Width = this.Width - labelKnobIcon.Width;
                }
                else
                {
                    label.Width = this.Width;
                }
            }
        }

        public override void PositionTextBox()
        {
            if (KnobIcon)
            {
                // The text box sits on the second row, indented past the knob icon so it lines up
                // with the caption.
                nec.Location = new Point(labelKnobIcon.Width, ControlHeight);
                nec.Width = this.Width - labelKnobIcon.Width;
				// Saved so AdjustTextBoxLocation can return the box here after moving it.
				OriginalLocation = nec.Location;
            }
            else
            {
                nec.Location = new Point(0, ControlHeight);
                nec.Width = this.Width;
				OriginalLocation = nec.Location;
            }
            label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            nec.TextAlign = HorizontalAlignment.Left;
			label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		}

		public override void AdjustTextBoxLocation(bool visible)
		{
			if (visible)
			{
				Point point = nec.Location;
				// Moves the box up 4 pixels; repeated calls with true keep moving it up, and a
				// call with false restores OriginalLocation.
				point.Y = point.Y - 4;
				nec.Location = point;
			}
			else
			{
				nec.Location = OriginalLocation;
			}
		}
		#endregion
        #endregion
    }
}
