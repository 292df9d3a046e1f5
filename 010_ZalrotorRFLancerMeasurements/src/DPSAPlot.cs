/*
 * DPX spectrum plot. Its renderers are a hit-count bitmap, a status overlay and trace renderers
 * that are rebuilt whenever Results is set. Parameters must be assigned before Results, because
 * Results reads the trace settings from the stored parameters. Changes to top and bottom of graph
 * and to power units reach VerticalChanged through one shared notify helper, and changes to start
 * and stop frequency reach HorizontalChanged. Those handlers copy the current limits into the axes
 * and repaint. The bitmap renderer scales each count by the largest count in the matrix and looks
 * up its color on a 0 to 1 scale.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// DPX spectrum plot: the hit-count bitmap drawn in the intensity colors, the +peak, -peak,
    /// average and math traces over it, the reference level line and the status conditions.
    /// </summary>
    public class DPSAPlot : PowerPlot
    {
        /// <summary>
        /// Draws the bitmap: each non-zero cell as a rectangle colored by its count relative to
        /// the largest count. Rows run from the top of graph down, columns from start to stop
        /// frequency.
        /// </summary>
        private class BitmapRenderer : Renderer
        {
            /// <summary>
            /// Stays null until Matrix is set, and Draw returns at once while it is null.
            /// </summary>
            private TwoDMatrixResultCell m_matrix;
            private ValueToColorConverter m_converter = new ValueToColorConverter();

            public BitmapRenderer()
            {
                // The range is 0 to 1 because Draw passes each count divided by the largest count,
                // never the raw count.
                m_converter.ValueMin = 0;
                m_converter.ValueMax = 1;
            }

            public TwoDMatrixResultCell Matrix
            {
                set
                {
                    m_matrix = value;
                    NotifyHelper.Add(m_matrix, "ValueChanged", new EventHandler(OnChanged), false);
                    NotifyHelper.Initialize();
                }
            }

            public IEnumParameter<IntensityColor> IntensityColor
            {
                set
                {
                    // The handler captures value, so it reads the parameter passed to this setter,
                    // copies its scheme into the converter and asks for a redraw.
                    NotifyHelper.Add(value, "ValueChanged", delegate(object sender, EventArgs e)
                    {
                        m_converter.ColorScheme = value.Value;
                        RequestRedraw();
                    }, true);
                    NotifyHelper.Initialize();
                }
            }

            public override void Draw(Graphics g, CoordinateTransform ct, Rectangle r)
            {
                if (m_matrix == null)
                    return;
                int rows, columns;
                m_matrix.GetDimensions(out rows, out columns);
                ushort[] counts = m_matrix.GetValue();
                // The length check protects the row-major indexing below. For example, 3 rows by 4
                // columns need at least 12 counts, or nothing is drawn.
                if (rows == 0 || columns == 0 || counts == null || counts.Length < rows * columns)
                    return;

                // An all-zero matrix has no scale, so it draws nothing instead of dividing by
                // zero.
                int max = 0;
                foreach (ushort count in counts)
                    max = Math.Max(max, count);
                if (max == 0)
                    return;

                // Cells split the plot rectangle evenly, so a 500-pixel width with 1000 columns
                // gives 0.5-pixel cells.
                float cellWidth = (float)r.Width / columns;
                float cellHeight = (float)r.Height / rows;
                // One brush is recolored for every cell rather than created per cell, and it is
                // disposed when drawing ends.
                using (SolidBrush brush = new SolidBrush(Color.Black))
                {
                    for (int row = 0; row < rows; row++)
                    {
                        for (int column = 0; column < columns; column++)
                        {
                            // Counts are stored row by row, so with 4 columns, row 2 and column 1
                            // sit at index 2*4+1 = 9.
                            ushort count = counts[row * columns + column];
                            if (count == 0)
                                continue;
                            // A count of 50 with a largest count of 200 looks up 0.25.
                            brush.Color = m_converter.LookupColor((float)count / max);
                            // Each rectangle is at least one pixel wide and high, so dense
                            // matrices still show every hit. With 0.5-pixel cells, neighboring
                            // rectangles overlap.
                            g.FillRectangle(brush, r.Left + column * cellWidth, r.Top + row * cellHeight,
                                Math.Max(1f, cellWidth), Math.Max(1f, cellHeight));
                        }
                    }
                }
            }

            public override RenderingPlaneType RenderingPlane
            {
                get { return RenderingPlaneType.Data; }
            }

            private void OnChanged(object sender, EventArgs e)
            {
                RequestRedraw();
            }
        }

        private Container components = null;
        private StatusRenderer m_statusRenderer = new StatusRenderer();
        private BitmapRenderer m_bitmapRenderer = new BitmapRenderer();
        private IsdbNotifyHelper m_scaleNotifyHelper = new IsdbNotifyHelper();
        private IDPSAParameters m_parameters;

        public DPSAPlot()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.AddRenderer(m_bitmapRenderer);
            this.AddRenderer(m_statusRenderer);
        }

        public override IXDomainDescription XDomain
        {
            get { return MarkerX.Frequency; }
        }

        public IFilteredStatusConditions StatusConditions
        {
            set { m_statusRenderer.StatusConditions = value; }
        }

        public IEnumParameter<IntensityColor> IntensityColor
        {
            set { m_bitmapRenderer.IntensityColor = value; }
        }

        /// <summary>
        /// The vertical axis is labelled in these units; the plot redraws when they change.
        /// </summary>
        public IEnumParameter<AnalysisPowerUnits> PowerUnits
        {
            set
            {
                m_scaleNotifyHelper.Add(value, "ValueChanged", new EventHandler(VerticalChanged), false);
                m_scaleNotifyHelper.Initialize();
            }
        }

        public IDPSAParameters Parameters
        {
            set
            {
                m_parameters = value;
                // The reference level is assigned directly. The axis limits instead follow the
                // cells through notifications, so they track later changes.
                ReferenceLevel = value.ReferenceLevel;

                m_scaleNotifyHelper.Add(value.TopOfGraph, VerticalChanged, false);
                m_scaleNotifyHelper.Add(value.BottomOfGraph, VerticalChanged, true);
                m_scaleNotifyHelper.Add(value.StartFrequency, HorizontalChanged, false);
                m_scaleNotifyHelper.Add(value.StopFrequency, HorizontalChanged, true);
                m_scaleNotifyHelper.Initialize();

                VerticalWindow = value.VerticalAxisWindow;
                FrequencyWindow = value.FrequencyAxisWindow;
            }
        }

        /// <summary>
        /// The bitmap and one renderer per trace; the parameters must be set first.
        /// </summary>
        public IDPSAResults Results
        {
            set
            {
                // If DPSAMatrix is not a TwoDMatrixResultCell, the cast gives null and the bitmap
                // renderer draws nothing.
                m_bitmapRenderer.Matrix = value.DPSAMatrix as TwoDMatrixResultCell;

                // This line throws if Parameters has not been set yet.
                IDPSATraces traces = m_parameters.Traces;
                // Old trace renderers are removed first, so repeated assignments do not stack.
                // Each of the four traces pairs its settings with its result, and Subscribe runs
                // once after all of them are added.
                TraceRenderers.RemoveAll();
                AddTrace(traces.MaxTrace, value.MaxTrace);
                AddTrace(traces.MinTrace, value.MinTrace);
                AddTrace(traces.AvgTrace, value.AvgTrace);
                AddTrace(traces.MathTrace, value.MathTrace);
                TraceRenderers.Subscribe();
                Invalidate();
            }
        }

        private void AddTrace(ITraceParameters parameters, IWaveformResult result)
        {
            TraceRenderer renderer = new TraceRenderer();
            renderer.TraceParameters = parameters;
            renderer.TraceResult = result;
            TraceRenderers.Add(renderer);
        }

        private void VerticalChanged(object sender, EventArgs e)
        {
            // Notifications that arrive before Parameters is set are ignored. Both limits are read
            // fresh, so a change in either cell yields the full current range.
            if (m_parameters == null)
                return;
            YMax = m_parameters.TopOfGraph.Value;
            YMin = m_parameters.BottomOfGraph.Value;

            // The transform is updated before Invalidate, so the repaint uses the new limits;
            // HorizontalChanged follows the same order for the frequency axis.
            UpdateTransform();
            Invalidate();
        }

        private void HorizontalChanged(object sender, EventArgs e)
        {
            if (m_parameters == null)
                return;
            XMin = m_parameters.StartFrequency.Value;
            XMax = m_parameters.StopFrequency.Value;

            UpdateTransform();
            Invalidate();
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The scale notify helper belongs to the plot and is disposed with it.
                m_scaleNotifyHelper.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
        }
        #endregion
    }
}
