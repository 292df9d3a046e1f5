/*
 * Draws the ACPR channel layout on the graticule plane. It shades the frequency gaps between
 * consecutive channels and writes each channel's name near its lower edge, optionally followed by
 * its measured power. The Parameters setter subscribes to channel-collection, show-power and
 * security-level events, which trigger redraws, while Results only stores where powers are read
 * from. Brushes are rebuilt from the palette in UpdateColors and released in
 * CleanupGraphicsResources.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.ACPR
{
    public class ChannelDefinitionRenderer : Renderer
    {
        private IACPRParameters parameters;
        private IACPRResults results;
        private Brush brush;
        private Brush brushForeground;
        private bool showPower = true;

        private Font font = new Font("Arial", 8f);
        private Redactor redactor = new Redactor();

        public ChannelDefinitionRenderer() : base()
        {
            // The font and redactor are handed to the base for disposal, so they live as long as
            // the renderer.
            base.AddDisposable((IDisposable)this.font);
            base.AddDisposable((IDisposable)this.redactor);
        }

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Until Parameters is assigned nothing is drawn, not even the background shading.
            if (this.parameters == null) return;

            IACPRChannelParameters[] channelParameters = this.parameters.ChannelParametersCollection.ChannelParameters;
            double centerFrequency = this.parameters.CenterFrequency.Value;
            // Holds the client x of the previous channel's upper edge; starting at 0 makes the
            // first rectangle run from the plot's left side to the first channel.
            int left = 0;

            // Shade the areas between the channels and label each channel
            foreach (IACPRChannelParameters parameter in channelParameters)
            {
                double frequency = parameter.FrequencyOffset.Value + centerFrequency;
                double bw = parameter.Bandwidth.Value;
                // Channel edges are center plus offset, minus or plus half the bandwidth: center 1
                // GHz, offset 5 MHz and bandwidth 2 MHz give 1.004 to 1.006 GHz. The shaded
                // rectangle spans from the previous upper edge to this lower edge, including both
                // pixels.
                int right = ct.MapWorldXToClientX(frequency - (bw / 2.0));
                g.FillRectangle(this.brush, left, r.Top, right - left + 1, r.Height);
                // From here on right holds this channel's lower edge and left its upper edge,
                // which both the label position and the next loop pass use.
                left = ct.MapWorldXToClientX(frequency + (bw / 2.0));

                string name = parameter.Name;
                string label = name;
                if (this.showPower)
                {
                    label += "\r\n";
                    // A missing results object and a channel without a power result both show
                    // "N/A".
                    IScalarResult power = (this.results != null) ? this.results.GetChannelPower(name) : null;
                    if (power == null)
                        label += "N/A";
                    else
                        label += this.redactor.RedactString(power.ToString());
                }
                g.SmoothingMode = SmoothingMode.AntiAlias;
                SizeF size = g.MeasureString(label, this.font);
                // The label starts a tenth of the channel's pixel width in from its lower edge,
                // using integer division: edges at 100 and 200 give x = 110.
                float x = right + (left - right) / 10;
                // Subtracting the text height puts the label's bottom on the plot's vertical
                // middle.
                float y = r.Top + r.Height / 2 - size.Height;
                g.DrawString(label, this.font, this.brushForeground, new RectangleF(x, y, size.Width, size.Height));
            }
            // Shades from the last channel's upper edge to the plot's right side; with no channels
            // this fills the whole rectangle.
            g.FillRectangle(this.brush, left, r.Top, r.Right - left + 1, r.Height);
        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Graticule; }
        }

        protected override void UpdateColors()
        {
            base.UpdateColors();
            // New brushes are built on each palette update, and CleanupGraphicsResources disposes
            // them.
            this.brush = (Brush)new SolidBrush(base.CurrentPalette.ShadedBackground);
            this.brushForeground = (Brush)new SolidBrush(base.CurrentPalette.Foreground);
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();
            base.DisposeObject<Brush>(ref this.brush);
            base.DisposeObject<Brush>(ref this.brushForeground);
        }

        public IACPRParameters Parameters
        {
            set
            {
                this.parameters = value;
                // All three collection events share one handler that only requests a redraw, since
                // Draw re-reads the channel array every time.
                base.NotifyHelper.Add((IDisposed2)this.parameters.ChannelParametersCollection, "ChildAdded", new EventHandler(ChannelParametersCollection_ContentsChanged), true);
                base.NotifyHelper.Add((IDisposed2)this.parameters.ChannelParametersCollection, "ChildRemoved", new EventHandler(ChannelParametersCollection_ContentsChanged), true);
                base.NotifyHelper.Add((IDisposed2)this.parameters.ChannelParametersCollection, "ChildChanged", new EventHandler(ChannelParametersCollection_ContentsChanged), true);
                base.NotifyHelper.Add((IDisposed2)this.parameters.Graph.ShowPowerLevelsInGraph, "ValueChanged", new EventHandler(ShowPowerLevelsInGraph_ValueChanged), true);

                base.NotifyHelper.Add(this.redactor, "SecurityLevelChanged", new EventHandler(redactor_SecurityLevelChanged), true);
                base.NotifyHelper.Initialize();
            }
        }

        private void ChannelParametersCollection_ContentsChanged(object sender, EventArgs e)
        {
            base.RequestRedraw();
        }

        private void ShowPowerLevelsInGraph_ValueChanged(object sender, EventArgs e)
        {
            // showPower starts true and changes only here.
            this.showPower = this.parameters.Graph.ShowPowerLevelsInGraph.Value;
            base.RequestRedraw();
        }

        private void redactor_SecurityLevelChanged(object sender, EventArgs e)
        {
            base.RequestRedraw();
        }

        public IACPRResults Results
        {
            // Setting results does not request a redraw; new powers appear on the next draw.
            set { this.results = value; }
        }
    }
}
