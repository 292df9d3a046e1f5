using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Summary: This is a class used for TouchEntryUserControl
    /// </summary>
    public class RightStackedTEC : TouchEntryUserControl
    {
        #region Fields Region

        private System.ComponentModel.Container components;
        private int fixedheight;

        #endregion

        #region Constructors Region

        /// <summary>
        /// Summary: Constructor for RightStackedTEC class.
        /// </summary>
        public RightStackedTEC()
        {            
            InitializeComponent();
        }                        

        /// <summary>
        /// Summary: Public method to Dispose.
        /// </summary>
        /// <param name="disposing">The disposing value used for dispose.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
     
        #region Methods Region
     
               
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        ///<summary>
        ///Specifies the bounds of the control.
        ///</summary>
        /// <param name="x">The x parameter used for this method.</param>
        /// <param name="y">The y parameter used for this method.</param>
        /// <param name="width">The width of the control.</param>
        /// <param name="height">The height of the control.</param>
        /// <param name="specified">The bounds to use.</param>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // The requested height is ignored; every bounds change, including designer and docking
            // resizes, is forced to fixedheight. Until UpdateHeight has run, fixedheight is zero.
            base.SetBoundsCore(x, y, width, fixedheight, specified);
        }

        /// <summary>
        /// Gets or sets the size of the control.
        /// </summary>
        /// <returns>The size of the control.</returns>
        protected override System.Drawing.Size DefaultSize
        {
            get
            {
                return new Size(100, fixedheight);
            }
        }


        /// <summary>
        /// Raises the OnFontChangedevent.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);

            // Height is refreshed first so the caption and value box are laid out against the new
            // row height.
            this.UpdateHeight();
            label.Height = this.ControlHeight;
            if (KnobIcon)
            {
                labelKnobIcon.Location = new Point(0, 0);
                Point newlocationLabel = new Point(0, 0);
                newlocationLabel = labelKnobIcon.Location;
                // The caption starts right of the knob icon on the same row.
                newlocationLabel.X = labelKnobIcon.Width;
                label.Location = newlocationLabel;
            }
            else
            {
                label.Location = new Point(0, 0);
            }
            label.Font = this.Font;

            this.UpdateLabelWidth();
            this.PositionTextBox();
        }

        /// <summary>
        /// Summary: Public method to UpdateHeight.
        /// </summary>
        public override void UpdateHeight()
        {
            // Two rows: caption in the first ControlHeight, value box starting at y =
            // ControlHeight. With ControlHeight 24 the control is 48 high.
            fixedheight = 2 * this.ControlHeight;
            // fixedheight must be set before assigning Height, because the assignment goes through
            // SetBoundsCore, which uses fixedheight.
            this.Height = fixedheight;
        }
        
        /// <summary>
        /// Summary: Public method to UpdateLabelWidth.
        /// </summary>
        public override void UpdateLabelWidth()
        {
            using (System.Drawing.Graphics g = this.CreateGraphics())
            {
                // labelSize is measured but the width below is the full control width minus the
                // icon, so the caption fills the row regardless of its text.
                System.Drawing.SizeF labelSize = g.MeasureString(label.Text, label.Font);

                if (KnobIcon)
                {
                    label.Width = this.Width - labelKnobIcon.Width;
                }
                else
                {
                    label.Width = this.Width;
                }
            }
        }

        /// <summary>
        /// Summary: Public method to PositionTextBox.
        /// </summary>
        public override void PositionTextBox()
        {
            if (KnobIcon)
            {
                nec.Location = new System.Drawing.Point(labelKnobIcon.Width, this.ControlHeight);
                nec.Width = this.Width - labelKnobIcon.Width;
                // OriginalLocation is recorded after every layout so AdjustTextBoxLocation(false)
                // returns to the current row position rather than a stale one.
                OriginalLocation = nec.Location;
            }
            else
            {
                nec.Location = new System.Drawing.Point(0, this.ControlHeight);
                nec.Width = this.Width;
                OriginalLocation = nec.Location;
            }

            label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            nec.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // Anchoring left and right keeps the right-aligned caption spanning the width when the
            // control is resized.
            label.Anchor = System.Windows.Forms.AnchorStyles.Top |
                              System.Windows.Forms.AnchorStyles.Left |
                              System.Windows.Forms.AnchorStyles.Right;
        }

        /// <summary>
        /// Public method to AdjustTextBoxLocation
        /// </summary>
        /// <param name="visible">Whether the text box is shifted up.</param>
        public override void AdjustTextBoxLocation(bool visible)
        {
            if (visible)
            {
                Point newLocation = nec.Location;
                // Each call with true moves up another 4 pixels from the current spot, so repeated
                // calls accumulate; only a call with false restores OriginalLocation.
                newLocation.Y = newLocation.Y - 4;
                nec.Location = newLocation;
            }
            else
            {
                nec.Location = OriginalLocation;
            }
        }

        #endregion
    }
}
