/*
 * Shades the background of the overview plot outside a selected window, leaving the band between a
 * start value and a stop value unshaded. Draw takes the analysis offset and stop when the control
 * is RBW or AnalysisOffset or the spectrum mode is Common; otherwise it takes the spectrum offset
 * and stop. DrawBand maps those values to client X positions, fills the two side rectangles and
 * records the positions for OffsetLocation and LengthLocation. The Parameters and
 * AnalysisTimingParameters setters hook value-change notifications that request a redraw, and Draw
 * does nothing until both have been set. The brush is created in UpdateColors and disposed in
 * CleanupGraphicsResources.
 */
#region + Using Directives
using System;
using System.Drawing;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
#endregion


// needs to be in the same namespace as the Base Measurement
namespace Zalrotor.RF.Lancer.Measurements
{
    public class TimeOverviewTimeWindowRenderer : Renderer
    {
        private ITimeOverviewParameters parameters;
        private IAnalysisTimingParameters timing;
        private ITimeOverviewResults results;

        public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
        {
            // Nothing is drawn, and the stored locations keep their previous values, until both
            // setters have run.
            if (this.parameters == null || this.timing == null)
                return;


            OverviewControl overviewControl = this.parameters.ControlParameter.Value;
            double startFreq = 0, endFreq = 0;
            // The parameter values are read inside an ISDB transaction, which is disposed at the
            // end of the using block.
            using (ITransaction trans = RSASystem.System.ISDB.BeginTransaction())
            {
                if (
                    (overviewControl == OverviewControl.RBW) ||
                    (overviewControl == OverviewControl.AnalysisOffset) ||
                    (timing.SpectrumMode.Value == SpectrumAnalysisTimeMode.Common))
                {
                    // Get new offset and set times to marker render points
                    startFreq = this.timing.Offset.Value;
                    endFreq = this.timing.Stop.Value;
                }
                else
                {
                    // Get new spectrum start and stop times if spectrum mode is on
                    startFreq = this.timing.SpectrumOffset.Value;
                    endFreq = this.timing.SpectrumStop.Value;
                }
            }

            DrawBand(g, ct, r, brush, startFreq, endFreq);


        }

        public override RenderingPlaneType RenderingPlane
        {
            get { return RenderingPlaneType.Background; }
        }

        Brush brush;

        protected override void UpdateColors()
        {
            base.UpdateColors();
            this.brush = new SolidBrush(this.CurrentPalette.ShadedBackground);
        }

        protected override void CleanupGraphicsResources()
        {
            base.CleanupGraphicsResources();
            this.DisposeObject(ref brush);
        }

        public ITimeOverviewParameters Parameters
        {
            set
            {
                parameters = value;
                // Only the control parameter is watched here. NotifyHelper.Initialize is called
                // only in the AnalysisTimingParameters setter.
                this.NotifyHelper.Add(parameters.ControlParameter, "ValueChanged", TimingParameter_ValueChanged, true);
            }
        }

        public IAnalysisTimingParameters AnalysisTimingParameters
        {
            set
            {
                timing = value;
                this.NotifyHelper.Add(timing.Offset, "ValueChanged", TimingParameter_ValueChanged, true);
                this.NotifyHelper.Add(timing.Stop, "ValueChanged", TimingParameter_ValueChanged, true);
                this.NotifyHelper.Add(timing.SpectrumOffset, "ValueChanged", TimingParameter_ValueChanged, true);
                this.NotifyHelper.Add(timing.SpectrumStop, "ValueChanged", TimingParameter_ValueChanged, true);
                this.NotifyHelper.Add(timing.SpectrumMode, "ValueChanged", TimingParameter_ValueChanged, true);
                this.NotifyHelper.Initialize();
            }
        }

        public ITimeOverviewResults Results
        {
            set { results = value; }
        }

        /// <summary>
        /// A value of -100 marks that DrawBand has not run yet. Both getters return it until the
        /// first draw.
        /// </summary>
        private int offsetLocation = -100;
        private int lengthLocation = -100;

        // Return Analysis Offset and Analysis Length Render Points
        public int OffsetLocation
        {
            get { return offsetLocation; }
        }
        public int LengthLocation
        {
            get { return lengthLocation; }
        }

        private void DrawBand(Graphics g, CoordinateTransform ct, Rectangle r, Brush brush, double start, double stop)
        {
            int left = ct.MapWorldXToClientX(start);
            int right = ct.MapWorldXToClientX(stop);

            // Example: with r spanning x 0 to 400, left = 100 and right = 300, this fills 0 to 100
            // and 300 to 400, and the window between stays unshaded.
            g.FillRectangle(brush, r.Left, r.Top, left - r.Left, r.Height);
            g.FillRectangle(brush, right, r.Top, r.Right - right, r.Height);

            // Store the Render Point calculation results for Offset and Length
            offsetLocation = left;
            // LengthLocation holds the client X of the stop edge, not a length.
            lengthLocation = right;
        }

        private void TimingParameter_ValueChanged(Object sender, EventArgs e)
        {
            // Any watched timing or control change simply triggers a full redraw; Draw rereads all
            // the values.
            this.RequestRedraw();
        }
    }
}
