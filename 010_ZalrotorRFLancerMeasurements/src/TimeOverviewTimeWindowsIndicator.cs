using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Renders the time regions where Analysis and Spectrum are computed based on the 
    /// analysis offset and stop and the spectrum offset and stop.
    /// </summary>
    ///  
    /// <see cref="Subplot"/>
    /// 
    public class TimeOverviewTimeWindowsIndicator : Subplot
    {
        /// <summary>
        /// Draws the spectrum and analysis windows behind the plot's traces.
        /// </summary>
        private TimeWindowsRenderer timesRenderer = new TimeWindowsRenderer();

        /// <summary>
        /// Constructs the TimeOverviewTimeWindowsIndicator object and
        /// adds the TimeWindowsRenderer object.
        /// </summary>
        public TimeOverviewTimeWindowsIndicator()
        {
            AddRenderer(timesRenderer);
        }

        /// <summary>
        /// Sets the analysis timing setup parameters.
        /// </summary>
        public IAnalysisTimingParameters AnalysisTimingParameters
        {
            set
            {
                timesRenderer.AnalysisTimingParameters = value;
            }
        }

        public ITimeOverviewResults Results
        {
            set
            {
                timesRenderer.Results = value;
            }
        }

        /// <summary>
        /// Renders the times where the analysis and spectrum are computed on the TimeOverviewPlot.
        /// </summary>
        /// <see cref="Renderer"/>
        /// 
        internal class TimeWindowsRenderer : Renderer
        {
            private IAnalysisTimingParameters parameters;
            private SpectrumAnalysisTimeMode spectrumMode;

            /// <summary>
            /// Draws the spectrum time region in the top half and the
            /// analysis time region in the bottom half of the subplot.
            /// </summary>
            /// <param name="g">The graphics object to draw into.</param>
            /// <param name="ct">The coordinate transformation for mapping
            /// coordinates between the subplot and client coordinate systems.</param>
            /// <param name="r">The client rectangle of the subplot.</param>
            public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
            {
                // Nothing is drawn until both timing parameters and results have been set.
                if ((null == this.parameters) || (this.results == null))
                {
                    return;
                }

                // Half the height of the view in pixels; each window gets one half.
                int height = r.Height / 2;

                // The spectrum window is only shown in the top half when its mode is Auto.
                if (spectrumMode == SpectrumAnalysisTimeMode.Independent)
                {
                    // Each band is one pixel shorter than its half, which leaves a gap between the
                    // two bands. With r.Height 8, height is 4, each band is 3 pixels tall, and the
                    // bands start at r.Top and r.Top + 4.
                    DrawWindow(g, ct, brushSpectrum, parameters.SpectrumOffset.Value, parameters.SpectrumStop.Value, r.Top, height - 1);
                }

                // The analysis window is drawn in every spectrum mode.
                DrawWindow(g, ct, brushAnalysis, parameters.Offset.Value, parameters.Stop.Value, r.Top + height, height - 1);
            }

            private void DrawWindow(Graphics g, CoordinateTransform ct, Brush brush, double start, double stop, int top, int height)
            {
                int x1 = ct.MapWorldXToClientX(start);
                int x2 = ct.MapWorldXToClientX(stop);

                // Start and stop may map in either order, so the smaller x is used as the left
                // edge.
                int clientStart = Math.Min(x1, x2);
                // At least one pixel wide, so a zero-length window still shows. For example, x1 =
                // 50 and x2 = 50 give a width of 1.
                int clientLength = Math.Max(Math.Abs(x2 - x1), 1);

                g.FillRectangle(brush, clientStart, top, clientLength, height);
            }

            public override RenderingPlaneType RenderingPlane
            {
                get
                {
                    return RenderingPlaneType.PlotBackground;
                }
            }

            private ITimeOverviewResults results;

            /// <summary>
            /// Sets the analysis timing setup parameters.
            /// </summary>
            public IAnalysisTimingParameters AnalysisTimingParameters
            {
                set
                {
                    parameters = value;
                    // Offset and stop changes only request a redraw; these handlers are registered
                    // with false.
                    NotifyHelper.Add(parameters.Offset, new EventHandler(Parameter_ValueChanged),false);
                    NotifyHelper.Add(parameters.Stop, new EventHandler(Parameter_ValueChanged),false);

                    NotifyHelper.Add(parameters.SpectrumOffset, new EventHandler(Parameter_ValueChanged), false);
                    NotifyHelper.Add(parameters.SpectrumStop, new EventHandler(Parameter_ValueChanged), false);

                    // Registered with true, unlike the handlers above; SpectrumModeChanged is the
                    // only place spectrumMode is updated. Without a call to it, spectrumMode keeps
                    // its default and the spectrum window is drawn only if that default is Auto.
                    NotifyHelper.Add(parameters.SpectrumMode, new EventHandler(SpectrumModeChanged), true);

                    // Starts the notification helper after all handlers are added.
                    NotifyHelper.Initialize();
                }
            }

            private void Parameter_ValueChanged(object sender, EventArgs e)
            {
                RequestRedraw();
            }

            private void SpectrumModeChanged(object sender, EventArgs e)
            {
                spectrumMode = parameters.SpectrumMode.Value;
                RequestRedraw();
            }

            public ITimeOverviewResults Results
            {
                set
                {
                    this.results = value;
                }
            }

            /// <summary>
            /// Blue marks the analysis window and red marks the spectrum window.
            /// </summary>
            private Brush brushAnalysis = Brushes.Blue;
            private Brush brushSpectrum = Brushes.Red;
        }
    }
}
