using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    /// <summary>
    /// Shades the OBW graph outside the selected bandwidth result (the OBW or the x dB bandwidth),
    /// so the band between its left and right frequencies stands out.
    /// </summary>
    public class OBWBandRenderer : Renderer
    {
        private IOBWParameters parameters;
        private IOBWResults results;
        private Brush brush;

        public OBWBandRenderer() : base()
        {
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Nothing is drawn until both are set, nor while the band has no result.
            if (this.parameters == null || this.results == null) return;
            IBWResult band = this.parameters.SelectedBWResult.Value == WhichBandwidthResult.xdBBW ? this.results.xDBBW : this.results.OBW;
            if (band.LeftFrequency.Status == ResultStatus.Invalid || band.RightFrequency.Status == ResultStatus.Invalid) return;

            int left = ct.MapWorldXToClientX(band.LeftFrequency.Value);
            int right = ct.MapWorldXToClientX(band.RightFrequency.Value);
            if (left > r.Left)
                g.FillRectangle(this.brush, r.Left, r.Top, Math.Min(left, r.Right) - r.Left, r.Height);
            if (right < r.Right)
                g.FillRectangle(this.brush, Math.Max(right, r.Left), r.Top, r.Right - Math.Max(right, r.Left), r.Height);
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Graticule; }
        }

        protected override void UpdateColors()
        {
            base.UpdateColors();
            this.brush = (Brush)new SolidBrush(base.CurrentPalette.ShadedBackground);
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();
            base.DisposeObject<Brush>(ref this.brush);
        }

        public IOBWParameters Parameters
        {
            set { this.parameters = value; }
        }

        public IOBWResults Results
        {
            set { this.results = value; }
        }
    }
}
