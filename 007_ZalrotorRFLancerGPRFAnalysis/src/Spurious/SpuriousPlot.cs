using System;
using System.ComponentModel;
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

        private IsdbNotifyHelper helper = new IsdbNotifyHelper();
        private ISpuriousParameters parameters;

        public SpuriousPlot()
        {
            InitializeComponent();

            TraceRenderers.Add(rendererTrace);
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
            set { rendererTrace.TraceResult = value.Waveform; }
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
