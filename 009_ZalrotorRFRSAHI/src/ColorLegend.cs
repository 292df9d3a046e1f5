using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// class ColorLegend for Spectrogram intensity legend
    /// </summary>
    public class ColorLegend : System.Windows.Forms.Control
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private Bitmap bitmap;
        private Color[] colors;
        IEnumParameter<IntensityColor> intensityColor;
        private IsdbNotifyHelper helper = new IsdbNotifyHelper();

        /// <summary>
        /// Constructor initializes the component and sets a black background
        /// </summary>
        public ColorLegend()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            BackColor = Color.Black;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                helper.Dispose();          
            }
            base.Dispose(disposing);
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
        /// Overrides Control.OnPaint, draws the legend bitmap into the client area
        /// </summary>
        /// <param name="pe">Provides data for the Paint event</param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            Render(pe.Graphics, ClientRectangle);
            base.OnPaint(pe);
        }

        /// <summary>
        /// Render the legend into the given Graphics object within
        /// the given rectangle.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="r"></param>
        public void Render(Graphics g, Rectangle r)
        {
            // An empty rectangle is skipped; bitmap can still be null if the control never got a
            // nonzero size.
            if (r.Width == 0 || r.Height == 0) return;
            g.DrawImage(bitmap, r);
        }

        /// <summary>
        /// When resized, re-render the legend bitmap to the new size
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (bitmap != null)
            {
                // The bitmap is rebuilt only when the size actually changes, because filling it
                // pixel by pixel is slow.
                if (ClientRectangle.Width == bitmap.Width &&
                    ClientRectangle.Height == bitmap.Height)
                    return; // do nothing if there was no change
            }
            RenderBitmap();
            Invalidate();
            base.OnResize(e);
        }

        private void RenderBitmap()
        {
            // Bitmap cannot be created with a zero dimension, so the old bitmap is kept.
            if (ClientRectangle.Width == 0) return;
            if (ClientRectangle.Height == 0) return;
            if (bitmap != null)
                bitmap.Dispose();
            bitmap = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
            // A one-pixel-high bitmap is left unfilled because the index formula below divides by
            // Height - 1.
            if (bitmap.Height <= 1) return;

            if (colors != null)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    // The color index runs from the last color at the top row to the first color
                    // at the bottom. With 256 colors and a height of 101, row 50 uses index 255 -
                    // 50 * 255 / 100 = 128 in integer math.
                    int iColor = colors.Length - 1
                        - y * (colors.Length - 1) / (bitmap.Height - 1);
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        bitmap.SetPixel(x, y, colors[iColor]);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the colors shown by the legend, the last one at the top
        /// </summary>
        public Color[] Colors
        {
            set
            {
                colors = value;
                RenderBitmap();
                Invalidate();
            }
        }

        /// <summary>
        /// Sets the parameter that establishes the colormap of the spectrogram intensity legend
        /// </summary>
        public IEnumParameter<IntensityColor> IntensityColorParameter
        {
            set
            {
                intensityColor = value;
                // Each assignment adds another subscription, so the setter is meant to be called
                // once.
                helper.Add(intensityColor, IntensityColorGradientChanged);
                helper.Initialize();
            }
        }

        /// <summary>
        /// Regenerates the legend colors when the intensity color setting changes
        /// </summary>
        public void IntensityColorGradientChanged(object sender, EventArgs e)
        {
            Colors = ColorGradientGenerator.GenerateColors(intensityColor.Value);
        }
    }
}
