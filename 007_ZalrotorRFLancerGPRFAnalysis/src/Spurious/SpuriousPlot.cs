/*
 * Power plot of the spurious measurement. A trace renderer draws the sweep, and limits, graticule
 * and status renderers are added around it. The Parameters setter wires up the graph, trace and
 * limit settings and subscribes to the scale parameters, so any axis change rebuilds the transform
 * and repaints. Results then gives the trace its waveform and the limits renderer its reference
 * power. The nested LimitsRenderer draws the limit lines of every enabled range, and optionally
 * shaded fail areas, from the range parameters each time it draws.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.Spurious
{
    /// <summary>
    /// Plot of the spurious sweep over the enabled ranges, on a linear or log frequency axis.
    /// </summary>
    public class SpuriousPlot : PowerPlot
    {
        private System.ComponentModel.IContainer components;

        private TraceRenderer rendererTrace = new TraceRenderer();
        private GraticuleRenderer rendererGraticule = new GraticuleRenderer();
        private StatusRenderer rendererStatus = new StatusRenderer();
        private LimitsRenderer rendererLimits = new LimitsRenderer();

        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private ISpuriousParameters parameters;

        public SpuriousPlot()
        {
            InitializeComponent();

            TraceRenderers.Add(rendererTrace);
            AddRenderer(rendererLimits);
            AddRenderer(rendererGraticule);
            AddRenderer(rendererStatus);
        }

        #region Disposal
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
        #endregion

        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        public ILancerAnalysisParameters AnalysisParameters
        {
            // Only the RF reference level is taken from the analysis parameters.
            set { ReferenceLevel = value.RFReferenceLevel; }
        }

        public ISpuriousParameters Parameters
        {
            set
            {
                parameters = value;

                rendererGraticule.GraphParameters = parameters.Graph;
                GraphParameters = parameters.Graph;

                rendererTrace.TraceParameters = parameters.TraceParameters;
                TraceRenderers.Subscribe();
                rendererLimits.Parameters = parameters;

                VerticalWindow = parameters.Scale.VerticalAxisWindow;

                // The three frequency parameters share one handler and the two level parameters
                // share another, so any single change recomputes its whole axis from all of its
                // parameters.
                helper.Add(parameters.Scale.LogFrequencyDisplay, "ValueChanged", FrequencyAxis_ValueChanged, true);
                helper.Add(parameters.Scale.FrequencyStart, "ValueChanged", FrequencyAxis_ValueChanged, true);
                helper.Add(parameters.Scale.FrequencyStop, "ValueChanged", FrequencyAxis_ValueChanged, true);
                helper.Add(parameters.Scale.TopOfGraph, "ValueChanged", VerticalAxis_ValueChanged, true);
                helper.Add(parameters.Scale.BottomOfGraph, "ValueChanged", VerticalAxis_ValueChanged, true);
                helper.Initialize();
            }
        }

        public ISpuriousResults Results
        {
            set
            {
                // Either order with Parameters works for the limits. Draw returns while its
                // parameters are unset, and it skips relative limits while the reference power is
                // unset or invalid.
                rendererTrace.TraceResult = value.Waveform;
                rendererLimits.ReferencePower = value.ReferencePower;
            }
        }

        public IFilteredStatusConditions StatusConditions
        {
            set { rendererStatus.StatusConditions = value; }
        }

        public override string MeasurementId
        {
            get { return SpuriousMeasurement.Info.MeasurementIdentifier; }
        }

        public override IXDomainDescription XDomain
        {
            get { return MarkerX.Frequency; }
        }

        /// <summary>
        /// Draws each enabled range's limits over the range as the spur table judges them: the
        /// limit type picks the absolute limit, the relative one (above the reference power) or
        /// both, each going from its start limit at the range's start frequency to its stop limit
        /// at its stop frequency. Shaded also fills the failing side above the line.
        /// </summary>
        private class LimitsRenderer : Renderer
        {
            private ISpuriousParameters parameters;
            private IScalarResult referencePower;
            /// <summary>
            /// Created from the palette in UpdateColors and disposed in CleanupGraphicsResources.
            /// </summary>
            private Pen penAbs;
            private Pen penRel;
            private Brush brushAbs;
            private Brush brushRel;

            public ISpuriousParameters Parameters
            {
                set
                {
                    parameters = value;
                    // Every subscribed change only requests a redraw. Draw rereads all values each
                    // time, so no limit geometry is cached.
                    NotifyHelper.Add(parameters.ShowLimits, "ValueChanged", OnChanged, false);
                    NotifyHelper.Add(parameters.Ranges, "LimitsChanged", OnChanged, false);
                    for (int i = 0; i < parameters.Ranges.Count; i++)
                    {
                        NotifyHelper.Add(parameters.Ranges[i].StartFrequency, "ValueChanged", OnChanged, false);
                        NotifyHelper.Add(parameters.Ranges[i].StopFrequency, "ValueChanged", OnChanged, false);
                    }
                }
            }

            public IScalarResult ReferencePower
            {
                set
                {
                    referencePower = value;
                    NotifyHelper.Add(referencePower, "ValueChanged", OnChanged, false);
                }
            }

            public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
            {
                // Off hides every limit. Line and Shaded both draw the lines, but only Shaded
                // fills.
                if (parameters == null || parameters.ShowLimits.Value == LimitsAppearance.Off)
                    return;
                for (int i = 0; i < parameters.Ranges.Count; i++)
                {
                    ISpuriousMeasurementRange range = parameters.Ranges[i];
                    if (!range.Enabled.Value)
                        continue;
                    LimitType type = range.LimitTypeSelection.Value;
                    double a0 = range.AbsoluteLimitStart.Value, a1 = range.AbsoluteLimitStop.Value;
                    // Relative limits are drawn only while there is a reference power to add them to.
                    bool relative = LimitTypeHelper.IncludesRelative(type) && referencePower != null && referencePower.Status != ResultStatus.Invalid;
                    // Relative limits are offsets added to the reference power in dBm. For
                    // example, a reference of -10 dBm and a relative start of -30 give a line
                    // starting at -40 dBm.
                    double reference = relative ? referencePower.GetValue(UnitsType.dBm) : 0;
                    double r0 = reference + range.RelativeLimitStart.Value, r1 = reference + range.RelativeLimitStop.Value;
                    // Abs & Rel fails a spur only above both limits, so each shades only above the other too,
                    // and without a reference, where no spur fails, nothing shades.
                    bool both = type == LimitType.AbsAndRel && relative;
                    bool shade = type != LimitType.AbsAndRel || relative;
                    // Example of Abs & Rel with an absolute limit of -50..-50 and a relative line
                    // of -40..-60: both calls fill above max(abs, rel), which is above -40 at the
                    // start and above -50 at the stop. Without "both", m equals l, so the fill
                    // edge follows the line itself.
                    if (LimitTypeHelper.IncludesAbsolute(type))
                        DrawLimit(g, ct, r, range, a0, a1, both ? r0 : a0, both ? r1 : a1, shade, penAbs, brushAbs);
                    if (relative)
                        DrawLimit(g, ct, r, range, r0, r1, both ? a0 : r0, both ? a1 : r1, shade, penRel, brushRel);
                }
            }

            /// <summary>
            /// One point a pixel column of the range, at the limit the spur table interpolates for
            /// that column's frequency, so the line is right on a log frequency axis too. Shaded fills,
            /// where shade says a spur can fail, above the line and above the limit m0..m1 the spur must
            /// also exceed.
            /// </summary>
            private void DrawLimit(Graphics g, CoordinateTransform ct, Rectangle r, ISpuriousMeasurementRange range, double l0, double l1, double m0, double m1, bool shade, Pen pen, Brush brush)
            {
                double f0 = range.StartFrequency.Value;
                double f1 = range.StopFrequency.Value;
                // The range is clipped to the plot rectangle. A range that lies off screen, or is
                // narrower than a column, gives right <= left and draws nothing.
                int left = Math.Max(ct.MapWorldXToClientX(f0), r.Left);
                int right = Math.Min(ct.MapWorldXToClientX(f1), r.Right);
                if (right <= left)
                    return;
                // One point for each pixel column. The fill polygon has two extra slots for the
                // top corners that close it.
                Point[] line = new Point[right - left + 1];
                Point[] area = new Point[line.Length + 2];
                for (int x = left; x <= right; x++)
                {
                    // t is found by mapping the pixel back to a frequency, so on a log axis the
                    // line bends the way a limit that is linear in frequency does. For a 1 MHz to
                    // 100 MHz range on a log axis, the middle column is about 10 MHz and t is
                    // about 0.09. When f1 equals f0, both ends map to one column, so the earlier
                    // return keeps this from dividing by zero.
                    double t = (ct.MapClientXToWorldX(x) - f0) / (f1 - f0);
                    line[x - left] = new Point(x, ct.MapWorldYToClientY(l0 + (l1 - l0) * t));
                    // The fill edge is the higher of this limit and the other limit at the same t,
                    // compared in world units before mapping to pixels.
                    area[x - left] = new Point(x, ct.MapWorldYToClientY(Math.Max(l0 + (l1 - l0) * t, m0 + (m1 - m0) * t)));
                }
                if (shade && parameters.ShowLimits.Value == LimitsAppearance.Shaded)
                {
                    // Closing the polygon along the plot's top edge makes the fill cover
                    // everything above the edge within the range's columns.
                    area[line.Length] = new Point(right, r.Top);
                    area[line.Length + 1] = new Point(left, r.Top);
                    g.FillPolygon(brush, area);
                }
                // Drawn after the fill, so the line stays visible on top of it.
                g.DrawLines(pen, line);
            }

            public override RenderingPlaneType RenderingPlane
            {
                get { return RenderingPlaneType.Background; }
            }

            protected override void UpdateColors()
            {
                base.UpdateColors();
                penAbs = new Pen(CurrentPalette.SpuriousRangeAbs);
                penRel = new Pen(CurrentPalette.SpuriousRangeRel);
                // An alpha of 79 out of 255, about 31% opacity, keeps whatever lies under the fill
                // visible.
                brushAbs = new SolidBrush(Color.FromArgb(79, CurrentPalette.SpuriousRangeAbs));
                brushRel = new SolidBrush(Color.FromArgb(79, CurrentPalette.SpuriousRangeRel));
            }

            protected override void CleanupGraphicsResources()
            {
                base.CleanupGraphicsResources();
                DisposeObject(ref penAbs);
                DisposeObject(ref penRel);
                DisposeObject(ref brushAbs);
                DisposeObject(ref brushRel);
            }

            private void OnChanged(object sender, EventArgs e)
            {
                RequestRedraw();
            }
        }

        #region Notification Handlers
        private void FrequencyAxis_ValueChanged(object sender, EventArgs e)
        {
            // The axis window and LogX are switched before the new limits are set, and
            // UpdateTransform then rebuilds the mapping from all of them before the repaint.
            bool log = parameters.Scale.LogFrequencyDisplay.Value;
            HorizontalWindow = log ? parameters.Scale.LogFrequencyDisplayAxisWindow : parameters.Scale.LinFrequencyDisplayAxisWindow;
            transform.LogX = log;
            XMin = parameters.Scale.FrequencyStart.Value;
            XMax = parameters.Scale.FrequencyStop.Value;
            UpdateTransform();
            Invalidate();
        }

        private void VerticalAxis_ValueChanged(object sender, EventArgs e)
        {
            // The top of the graph becomes the highest level and the bottom the lowest. Both are
            // applied in a single UpdateTransform.
            YMax = parameters.Scale.TopOfGraph.Value;
            YMin = parameters.Scale.BottomOfGraph.Value;
            UpdateTransform();
            Invalidate();
        }
        #endregion
    }
}
