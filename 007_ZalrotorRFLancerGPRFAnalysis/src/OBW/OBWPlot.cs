using System;
using System.ComponentModel;
using System.Windows.Forms;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
    /// <summary>
    /// Plot of the OBW spectrum trace with the reference level line.
    /// </summary>
    public class OBWPlot : PowerPlot
    {
        private System.ComponentModel.IContainer components;

        private TraceRenderer rendererTrace = new TraceRenderer();
        private GraticuleRenderer rendererGraticule = new GraticuleRenderer();
        private StatusRenderer rendererStatus = new StatusRenderer();

        public OBWPlot()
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

        public IOBWParameters Parameters
        {
            set
            {
                rendererGraticule.GraphParameters = value.Graph;
                GraphParameters = value.Graph;

                // OBW has one trace.
                rendererTrace.TraceParameters = value.Traces.Traces[0];
                TraceRenderers.Subscribe();

                VerticalWindow = value.Scale.VerticalAxisWindow;
                HorizontalWindow = value.Scale.HorizontalAxisWindow;
            }
        }

        public IOBWResults Results
        {
            set { rendererTrace.TraceResult = value.Trace; }
        }

        public IFilteredStatusConditions StatusConditions
        {
            set { rendererStatus.StatusConditions = value; }
        }

        public override string MeasurementId
        {
            get { return OBWMeasurement.Info.MeasurementIdentifier; }
        }

        public override IXDomainDescription XDomain
        {
            get { return MarkerX.Frequency; }
        }
    }
}
