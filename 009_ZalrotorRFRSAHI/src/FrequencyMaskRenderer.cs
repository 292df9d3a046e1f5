using System;
using System.Drawing;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.RSA.HI
{
    /// <summary>
    /// Renders the frequency mask used by the frequency mask trigger.
    /// </summary>
    public class FrequencyMaskRenderer : Renderer
    {
        private ITriggerSettings ts;
        private IMask mask;
        private bool editor;
        private IBooleanSetting multiAcq;
        private bool fmtActive;
        private double[] maskx;
        private double[] masky;
        private Point[] points;
        private Pen penMask = new Pen(System.Drawing.Color.Teal);
        private Brush brushMask;
        private INumericParameter centerFrequency;
        private double yDetectable = -100.0;
        private Brush brushSelectedPoint = Brushes.Red;

        /// <summary>
        /// Constructs a FrequencyMaskRenderer.
        /// </summary>
        /// <param name="editor">True if the mask is drawn for editing.</param>
        public FrequencyMaskRenderer(bool editor)
        {
            this.editor = editor;
        }

        /// <summary>
        /// Draw the mask in the rectangle r using the object g.
        /// </summary>
        /// <param name="g">A Graphics object for drawing.</param>
        /// <param name="ct">A coordinate transformation object.</param>
        /// <param name="r">The rectangle to be rendered into.</param>
        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // In a view that is not an editor, the mask is shown only while the frequency mask
            // trigger is armed; multiple acquisitions suppress it in both cases.
            if (!editor && !fmtActive) return;
            if (multiAcq != null && multiAcq.Value) return;
            // A polygon needs at least two mask points.
            if (mask == null || mask.Count < 2) return;
            mask.GetPoints(ref maskx, ref masky);
            // The array holds the mask points plus three extra points that close the outline along
            // the top edge: two before the mask and one after it. The array is reused across
            // frames while the count stays the same.
            if (points == null || points.Length != maskx.Length + 3)
                points = new Point[maskx.Length + 3];
            // Mask x values are offsets from the center frequency; without a center frequency they
            // are used as absolute values.
            double cf = (centerFrequency == null) ? 0.0 : centerFrequency.Value;
            int lx = ct.MapWorldXToClientX(maskx[0] + cf);
            int rx = ct.MapWorldXToClientX(maskx[maskx.Length - 1] + cf);
            points[0] = new Point(rx, r.Top);
            points[1] = new Point(lx, r.Top);
            for (int i = 0; i < maskx.Length; i++)
            {
                points[i + 2] = ct.MapWorldToClientCoordinates(maskx[i] + cf, masky[i]);
            }
            points[maskx.Length + 2] = new Point(rx, r.Top);

            g.DrawPolygon(penMask, points);

            // Fill under the mask line
            int bottomLine;
            // The fill is clipped at the minimum detectable level, so the shaded area ends at that
            // level and not at the plot bottom. The height is measured from r.Top.
            bottomLine = ct.MapWorldYToClientY(yDetectable) - r.Top;
            Rectangle bounds = new Rectangle(r.X, r.Y, r.Width, bottomLine);
            Region clip = g.Clip;
            g.SetClip(bounds);
            g.FillPolygon(brushMask, points);
            g.Clip = clip;

            // if the mask is editable, draw the active handles.
            if (editor)
            {
                // Handles are drawn on top of the fill so they stay visible while the points are
                // edited.
                for (int i = 0; i < maskx.Length; i++)
                {
                    Point pt = ct.MapWorldToClientCoordinates(maskx[i] + cf, masky[i]);
                    g.DrawEllipse(System.Drawing.Pens.Gray,
                        pt.X - 4, pt.Y - 4, 7, 7);
                    if (i == mask.SelectedIndex)
                    {
                        g.DrawEllipse(System.Drawing.Pens.Red,
                            pt.X - 6, pt.Y - 6, 11, 11);
                        g.FillEllipse(brushSelectedPoint,
                            pt.X - 3, pt.Y - 3, 5, 5);
                    }
                }
            }
        }

        /// <summary>
        /// The rendering plane on which this renderer should be drawn.
        /// </summary>
        public override RenderingPlaneType RenderingPlane
        {
            get
            {
                return RenderingPlaneType.Background;
            }
        }

        /// <summary>
        /// Method to create gdi+ resources when color palette changes
        /// </summary>
        protected override void UpdateColors()
        {
            base.UpdateColors();
            brushMask = new SolidBrush(CurrentPalette.TriggerBrush);
            penMask = new Pen(CurrentPalette.TriggerPen);
        }

        /// <summary>
        /// Method to release the gdi+ resources
        /// </summary>
        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();

            DisposeObject(ref this.brushMask);
            DisposeObject(ref this.penMask);
        }

        /// <summary>
        /// The trigger settings that provide the mask and determine whether it is drawn.
        /// </summary>
        public ITriggerSettings TriggerSettings
        {
            get
            {
                return ts;
            }
            set
            {
                ts = value;
                if (ts != null && ts.FrequencyViolationMaskInput != null)
                {
                    Mask = ts.FrequencyViolationMaskInput;
                    NotifyHelper.Add(ts.SelectionSetting, "ValueChanged",
                        new EventHandler(Selection_ValueChanged), true);
                    NotifyHelper.Add(ts.FreeRunModeSetting, "ValueChanged",
                        new EventHandler(FreeRunMode_ValueChanged), true);
                    NotifyHelper.Add(ts.FrequencyMaskMinLevelSetting, "ValueChanged",
                        new EventHandler(FrequencyMaskMinLevelSetting_ValueChanged), true);
                    NotifyHelper.Add(ts.Source, "ValueChanged",
                        new EventHandler(Source_ValueChanged), true);
                    NotifyHelper.Initialize();
                }
            }
        }

        /// <summary>
        /// The center frequency to which the mask points are relative.
        /// </summary>
        public INumericParameter CenterFrequency { set { centerFrequency = value; } }

        /// <summary>
        /// A setting that determines whether multiple acquisitions are used. If this is true,
        /// rendering should be disabled as measurements do not necessarily indicate trigger
        /// conditions.
        /// </summary>
        public IBooleanSetting MultiAcquisition { set { multiAcq = value; } }

        private void mask_ValueChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        private void mask_SelectedIndexChanged(object sender, EventArgs e)
        {
            RequestRedraw();
        }

        private void Selection_ValueChanged(object sender, EventArgs e)
        {
            DetermineFMTState();
            RequestRedraw();
        }

        private void FreeRunMode_ValueChanged(object sender, EventArgs e)
        {
            DetermineFMTState();
            RequestRedraw();
        }

        private void Source_ValueChanged(object sender, EventArgs e)
        {
            DetermineFMTState();
            RequestRedraw();
        }

        private void DetermineFMTState()
        {
            // The trigger counts as active only when it is not free running, frequency mask is the
            // selected trigger type, and the source is the trigger port.
            fmtActive = (ts != null) && (!ts.FreeRunModeSetting.Value) && 
                (ts.SelectionSetting.Value == TriggerType.FrequencyMask) && 
                (ts.Source.Value == TriggerSource.ExternalIn1);
        }

        private void FrequencyMaskMinLevelSetting_ValueChanged(object sender, EventArgs e)
        {
            // The change is ignored when the settings have no mask input.
            if (ts.FrequencyViolationMaskInput != null)
            {
                yDetectable = ts.FrequencyMaskMinLevelSetting.Value;
                RequestRedraw();
            }
        }

        private IMask Mask
        {
            set
            {
                mask = value;
                if (mask != null)
                {
                    NotifyHelper.Add(mask, "ValueChanged",
                        new EventHandler(mask_ValueChanged), true);
                    NotifyHelper.Add(mask, "SelectedIndexChanged",
                        new EventHandler(mask_SelectedIndexChanged));
                    NotifyHelper.Initialize();
                }
            }
        }
    }
}
