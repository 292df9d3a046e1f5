using System;
using System.ComponentModel;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Spectrogram plot: the spectrogram lines drawn by a SpectrogramRenderer, against frequency
    /// across and line number down, with the status conditions. The trigger indicator and record
    /// separators map their lines through the plot.
    /// </summary>
    public class SpectrogramPlot : Plot, IMapSpectrogramLine
    {
        private Container components = null;
        private SpectrogramRenderer m_spectrogramRenderer = new SpectrogramRenderer();
        private StatusRenderer m_statusRenderer = new StatusRenderer();
        private OverlayGraticuleRenderer m_graticuleRenderer = new OverlayGraticuleRenderer();
        private IsdbNotifyHelper m_scaleNotifyHelper = new IsdbNotifyHelper();
        private ISpectrogramParameters m_parameters;

        public SpectrogramPlot()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.AddRenderer(m_spectrogramRenderer);
            this.AddRenderer(m_graticuleRenderer);
            this.AddRenderer(m_statusRenderer);
        }

        public override string MeasurementId
        {
            get { return SpectrogramMeasurement.MeasId; }
        }

        public override IXDomainDescription XDomain
        {
            get { return MarkerX.Frequency; }
        }

        public IFilteredStatusConditions StatusConditions
        {
            set { m_statusRenderer.StatusConditions = value; }
        }

        public IGlobalHIParameters GlobalHIParameters
        {
            set { m_spectrogramRenderer.GlobalHIParameters = value; }
        }

        /// <summary>
        /// The horizontal axis runs from the frequency offset over the frequency scale.
        /// </summary>
        public ISpectrogramParameters Parameters
        {
            set
            {
                m_parameters = value;
                m_scaleNotifyHelper.RemoveAll();
                if (value == null)
                    return;
                m_spectrogramRenderer.Parameters = value;
                m_graticuleRenderer.GraphParameters = value.Graph;
                GraphParameters = value.Graph;
                m_scaleNotifyHelper.Add(value.FrequencyOffset, HorizontalChanged, false);
                m_scaleNotifyHelper.Add(value.FrequencyScale, HorizontalChanged, true);
                m_scaleNotifyHelper.Initialize();
            }
        }

        public ISpectrogramResults Results
        {
            set
            {
                if (value != null)
                {
                    m_spectrogramRenderer.Result = value.Trace;
                }
            }
        }

        public int MapSpectrogramLineToDisplayLine(long line)
        {
            return m_spectrogramRenderer.MapSpectrogramLineToDisplayLine(line);
        }

        public long MapDisplayLineToSpectrogramLine(int line)
        {
            return m_spectrogramRenderer.MapDisplayLineToSpectrogramLine(line);
        }

        /// <summary>
        /// The renderer keeps one strip of pixels per line that fits the plot's height, inside a
        /// border of 2 pixels; a plot with no room inside that border keeps the strips it has.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (ClientSize.Width > 4 && ClientSize.Height > 4)
                m_spectrogramRenderer.ResizeBitmap(ClientSize.Width, ClientSize.Height);
            base.OnResize(e);
        }

        private void HorizontalChanged(object sender, EventArgs e)
        {
            if (m_parameters == null)
                return;
            XMin = m_parameters.FrequencyOffset.Value;
            XMax = XMin + m_parameters.FrequencyScale.Value;

            UpdateTransform();
            Invalidate();
        }

        /// <summary>
        /// The graticule drawn over the spectrogram's lines, which cover the plot.
        /// </summary>
        private class OverlayGraticuleRenderer : GraticuleRenderer
        {
            public override RenderingPlaneType RenderingPlane
            {
                get { return RenderingPlaneType.Overlay; }
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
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
