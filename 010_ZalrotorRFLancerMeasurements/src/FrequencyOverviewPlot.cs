using System.ComponentModel;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    /// <summary>
    /// Frequency overview plot: the analysis, spectrum and results time ranges of the
    /// spectrogram lines (FrequencyOverviewTimeWindowRenderer) and the status conditions.
    /// </summary>
    public class FrequencyOverviewPlot : Plot
    {
        private Container components = null;
        private StatusRenderer m_statusRenderer = new StatusRenderer();
        private FrequencyOverviewTimeWindowRenderer m_timeWindowRenderer = new FrequencyOverviewTimeWindowRenderer();
        private GraticuleRenderer m_graticuleRenderer = new GraticuleRenderer();

        public FrequencyOverviewPlot()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.AddRenderer(m_timeWindowRenderer);
            this.AddRenderer(m_graticuleRenderer);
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

        /// <summary>
        /// Null unbinds the plot.
        /// </summary>
        public IFrequencyOverviewParameters Parameters
        {
            set
            {
                if (value != null)
                {
                    m_timeWindowRenderer.Parameters = value;
                    m_graticuleRenderer.GraphParameters = value.Graph;
                    GraphParameters = value.Graph;
                }
                Invalidate();
            }
        }

        public IFrequencyOverviewResults Results
        {
            set
            {
                if (value != null)
                {
                    m_timeWindowRenderer.Results = value;
                }
                Invalidate();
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
