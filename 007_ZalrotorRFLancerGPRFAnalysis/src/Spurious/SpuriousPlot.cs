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
            private Pen penAbs;
            private Pen penRel;
            private Brush brushAbs;
            private Brush brushRel;

            public ISpuriousParameters Parameters
            {
                set
                {
                    parameters = value;
                    NotifyHelper.Add(parameters.ShowLimits, "ValueChanged", OnChanged, false);
                    NotifyHelper.Add(parameters.Ranges, "LimitsChanged", OnChanged, false);
                    NotifyHelper.Add(parameters.Ranges, "FrequencyRangeChanged", OnChanged, false);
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
                if (parameters == null || parameters.ShowLimits.Value == LimitsAppearance.Off)
                    return;
                for (int i = 0; i < parameters.Ranges.Count; i++)
                {
                    ISpuriousMeasurementRange range = parameters.Ranges[i];
                    if (!range.Enabled.Value)
                        continue;
                    LimitType type = range.LimitTypeSelection.Value;
                    if (LimitTypeHelper.IncludesAbsolute(type))
                        DrawLimit(g, ct, r, range, range.AbsoluteLimitStart.Value, range.AbsoluteLimitStop.Value, penAbs, brushAbs);
                    // Relative limits are drawn only while there is a reference power to add them to.
                    if (LimitTypeHelper.IncludesRelative(type) && referencePower != null && referencePower.Status != ResultStatus.Invalid)
                    {
                        double reference = referencePower.GetValue(UnitsType.dBm);
                        DrawLimit(g, ct, r, range, reference + range.RelativeLimitStart.Value, reference + range.RelativeLimitStop.Value, penRel, brushRel);
                    }
                }
            }

            /// <summary>
            /// One point a pixel column of the range, at the limit the spur table interpolates for
            /// that column's frequency, so the line is right on a log frequency axis too.
            /// </summary>
            private void DrawLimit(Graphics g, CoordinateTransform ct, Rectangle r, ISpuriousMeasurementRange range, double l0, double l1, Pen pen, Brush brush)
            {
                double f0 = range.StartFrequency.Value;
                double f1 = range.StopFrequency.Value;
                int left = Math.Max(ct.MapWorldXToClientX(f0), r.Left);
                int right = Math.Min(ct.MapWorldXToClientX(f1), r.Right);
                if (right <= left)
                    return;
                Point[] line = new Point[right - left + 1];
                for (int x = left; x <= right; x++)
                    line[x - left] = new Point(x, ct.MapWorldYToClientY(l0 + (l1 - l0) * (ct.MapClientXToWorldX(x) - f0) / (f1 - f0)));
                if (parameters.ShowLimits.Value == LimitsAppearance.Shaded)
                {
                    Point[] area = new Point[line.Length + 2];
                    line.CopyTo(area, 0);
                    area[line.Length] = new Point(right, r.Top);
                    area[line.Length + 1] = new Point(left, r.Top);
                    g.FillPolygon(brush, area);
                }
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
            YMax = parameters.Scale.TopOfGraph.Value;
            YMin = parameters.Scale.BottomOfGraph.Value;
            UpdateTransform();
            Invalidate();
        }
        #endregion
    }
}
