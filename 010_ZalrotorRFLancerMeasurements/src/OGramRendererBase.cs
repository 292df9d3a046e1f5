/*
 * Renders a scrolling raster built from a stack of one-pixel-high bitmap strips, one per display
 * row, inside a fixed border. ResizeBitmap must run first to allocate the strips from the drawing
 * size. Subclasses then fill rows with SetColors, shift rows with Scroll or clear them with Erase,
 * and Draw paints only rows whose Valid flag is set. Strip 0 is drawn on the bottom row and the
 * highest index on the top row, so Scroll with a positive count moves content upward.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Zalrotor.RF.RSA.HI;


namespace Zalrotor.RF.Lancer.Measurements
{
    public abstract class OGramRendererBase : TraceRenderer
    {
        /// <summary>
        /// One display row: a size-by-1 bitmap plus a Valid flag telling Draw whether to paint it;
        /// invalid strips keep their old pixels until rewritten.
        /// </summary>
        protected class OGramStrip
        {
            #region PixelData
            /// <summary>
            /// Field order matches the in-memory byte order of a Format32bppArgb pixel (blue,
            /// green, red, alpha), so a pointer to it steps one pixel at a time.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            private struct PixelData
            {
                public byte blue;
                public byte green;
                public byte red;
                public byte alpha;
            }
            #endregion

            #region Constructors
            
            public OGramStrip(int size)
            {
                bitmap = new Bitmap(size, 1);
            }
            #endregion

            #region Public methods / properties
            //Length should be the same size as bitmap, and each color should be RGBA
            public void CopyFrom(OGramStrip source)
            {
                this.valid = source.Valid;
                // Cloning gives the strip its own bitmap, so a later SetColors on either strip
                // leaves the other unchanged.
                this.bitmap = source.Bitmap.Clone() as Bitmap;
            }

            public void SetColors(Color[] data)
            {
                Rectangle lockArea = new Rectangle(new Point(0, 0), bitmap.Size);
                BitmapData bmpBuffer = bitmap.LockBits(lockArea, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                unsafe
                {
                    PixelData* p = (PixelData*)bmpBuffer.Scan0.ToPointer();
                    // Writes one pixel per color from the left edge; alpha is forced opaque, and
                    // pixels past data.Length keep their previous values.
                    for (int i = 0; i < data.Length; i++)
                    {
                        p->red = data[i].R;
                        p->green = data[i].G;
                        p->blue = data[i].B;
                        p->alpha = 0xFF;
                        p++;
                    }
                }
                bitmap.UnlockBits(bmpBuffer);

                this.Valid = true;
            }

            public Bitmap Bitmap
            {
                get { return bitmap; }
            }

            public bool Valid
            {
                get { return valid; }
                set { valid = value; }
            }
            #endregion

            #region Private state

            Bitmap bitmap;
            bool valid;

            #endregion
        }

        #region Constructor

        protected OGramRendererBase()
            : base()
        {       
        }

        #endregion

        #region Other properties
        protected int StripCount
        {
            get { return stripCount; }
        }

        protected int StripWidth
        {
            get { return stripWidth; }
        }

        [Conditional("TEST")]
        void DumpStrips()
        {
            for (int j = StripCount - 1; j >= 0; j--)
            {
                Color c = strips[j].Bitmap.GetPixel(1, 0);
                Debug.WriteLine(String.Format("Strip[{0}] = {1} {2} {3}", j, c.R, c.G, c.B));
            }
        }

        #endregion

        #region TraceRenderer Members

        /// <summary>
        /// Ignores the transform and rectangle: strip j goes to x = border, y = border + StripCount
        /// - j - 1, so with 100 strips strip 0 lands at y = 101 and strip 99 at y = 2.
        /// </summary>
        public override void Draw(Graphics g, CoordinateTransform t, Rectangle r)
        {
            if (strips == null)
            {
                return;
            }

            for (int j = 0; j < strips.Length; j++)
            {
                OGramStrip s = strips[j];
                if (s.Valid)
                {
                    g.DrawImage(strips[j].Bitmap, border, border + StripCount - j - 1);
                }
            }
        }

        public virtual void ResizeBitmap(int width, int height)
        {
            // A zero dimension leaves the current strips and counts untouched.
            if (width == 0 || height == 0)
            {
                return;
            }

            // One border is removed from each side, e.g. a 200 by 104 area gives 100 strips of 196
            // pixels.
            stripCount = height - border - border;
            stripWidth = width - border - border;

            if (stripCount >= 0 && stripWidth >= 0)
            {
                // Reallocation discards all previous rows, and every new strip starts invalid.
                strips = new OGramStrip[StripCount];

                for (int j = 0; j < StripCount; j++)
                {
                    strips[j] = new OGramStrip(StripWidth);
                }
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Moves row contents by n indices, positive toward higher indices and negative toward
        /// lower ones, and invalidates the rows left without a source.
        /// </summary>
        protected void Scroll(int n)
        {
            if (n == 0)
            {
                return;
            }
            int nScroll = (n >= 0) ? n : -n;
            int nCopyable = strips.Length - nScroll;
            int newIndex, oldIndex;
            for (int j = 0; j < strips.Length; j++)
            {
                // For n > 0 destinations run from the top index down, for n < 0 from index 0 up,
                // so each source is read before it is overwritten.
                newIndex = (n > 0) ? strips.Length - 1 - j : j;
                // The j < nCopyable test runs first and keeps newIndex - n in range; e.g. with 5
                // strips and n = 2, strips 4, 3, 2 take 2, 1, 0 and strips 1, 0 are invalidated;
                // if |n| is at least the strip count, every row is invalidated.
                if (j < nCopyable && strips[newIndex - n].Valid)
                {
                    oldIndex = newIndex - n;
                    strips[newIndex].CopyFrom(strips[oldIndex]);
                    strips[oldIndex].Valid = false;
                }
                else
                {
                    strips[newIndex].Valid = false;
                }
            }
        }

        /// <summary>
        /// Bitmaps are kept; Draw skips every strip until SetColors marks it valid again.
        /// </summary>
        protected void Erase()
        {

            for (int j = 0; j < strips.Length; j++)
            {
                strips[j].Valid = false;
            }
        }

        #endregion

        #region Private state
        protected const int border = 2;
        protected OGramStrip[] strips;
        int stripCount;
        int stripWidth;
        #endregion
    }
}
