using System;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.PhaseNoise
{
    /// <summary>
    /// Shades the parts of the phase noise graph outside the integration bandwidth, so the band
    /// over which jitter and residual FM are integrated stands out.
    /// </summary>
    public class IntegrationBandwidthRenderer : Renderer
    {
        private IPhaseNoiseParameters parameters;
        private Brush brush;

        public IntegrationBandwidthRenderer() : base()
        {
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Nothing is drawn until Parameters has been set.
            if (this.parameters == null) return;

            int left = ct.MapWorldXToClientX(this.parameters.IntegrationFrequencyStart.Value);
            int right = ct.MapWorldXToClientX(this.parameters.IntegrationFrequencyStop.Value);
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

        /// <summary>
        /// Redraws when either edge of the integration band moves.
        /// </summary>
        public IPhaseNoiseParameters Parameters
        {
            set
            {
                this.parameters = value;
                base.NotifyHelper.Add((IDisposed2)this.parameters.IntegrationFrequencyStart, "ValueChanged", new EventHandler(IntegrationBand_ValueChanged), true);
                base.NotifyHelper.Add((IDisposed2)this.parameters.IntegrationFrequencyStop, "ValueChanged", new EventHandler(IntegrationBand_ValueChanged), true);
                base.NotifyHelper.Initialize();
            }
        }

        private void IntegrationBand_ValueChanged(object sender, EventArgs e)
        {
            base.RequestRedraw();
        }
    }
}
