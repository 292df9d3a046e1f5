using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.GPRFAnalysis;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.CCDF
{
    /// <summary>
    /// This class represents the CCDF plot. The CCDF measures the percentage of time
    /// the measured signal amplitude was above a given power level.
    /// </summary>
    public class CCDFPlot : Plot
    {
        #region Member Variables   
        private ICCDFParameters m_parameters = null;
        /// <summary>
        /// Stays null until MeasID is assigned.
        /// </summary>
        private string m_measID = null;
        //
        private TraceRenderer m_rendererTrace1 = new TraceRenderer();
        private TraceRenderer m_rendererTrace2 = new TraceRenderer();
        private TraceRenderer m_rendererTrace3 = new TraceRenderer();
        private CCDFPositionRenderer m_positionRenderer = new CCDFPositionRenderer();
        private StatusRenderer m_statusRenderer = new StatusRenderer();
        private CCDFGraticuleRenderer m_graticuleRenderer = new CCDFGraticuleRenderer();
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public CCDFPlot()
            : base()
        {
            // Add the Trace Renderers
            base.TraceRenderers.Add(m_rendererTrace3);
            // The renderers are added in the order 3, 2, 1. This appears to put trace 1 last, so
            // it is drawn on top.
            base.TraceRenderers.Add(m_rendererTrace2);
            base.TraceRenderers.Add(m_rendererTrace1);

            // Add the Other Renderers
            base.AddRenderer(m_positionRenderer);
            base.AddRenderer(m_graticuleRenderer);
            base.AddRenderer(m_statusRenderer);
        }

        #region Properties
        /// <summary>
        /// MeasurementId
        /// </summary>
        public override string MeasurementId
        {
            get
            {
                return m_measID;
            }
        }

        /// <summary>
        /// XDomain
        /// </summary>
        public override IXDomainDescription XDomain
        {
            get
            {
                // The CCDF plot uses a time X domain rather than a frequency one.
                return MarkerX.Time;
            }
        }

        /// <summary>
        /// Parameters defines how the plot will "look"
        /// </summary>
        public ICCDFParameters Parameters
        {
            // Parameters must not be null, because its Traces and Graph members are read here.
            // Assigning it resets the axes to the fixed defaults below.
            set
            {
                // Save the Parameters
                this.m_parameters = value;

                // Initialize the renderers to these parameters
                this.m_positionRenderer.Parameters = value;

                // Initialize the trace rederers to these parameters
                this.TraceParameters = m_parameters.Traces;

                //Set the Graph Parameters
                this.GraphParameters = this.m_parameters.Graph;

                // Set up graph to look normal
                base.XMin = 0.0;
                // The X axis covers 0 to 20, with the position renderer tied to the same
                // parameters.
                base.XMax = 20.0;
                // The Y axis covers -60 to 0 by default.
                base.YMax = 0.0; // Add some headroom
                base.YMin = -60.0; // Add some footroom

                // Make it happen
                base.UpdateTransform();
                base.Invalidate();
            }
        }

        /// <summary>
        /// Results determines what the plot is showing
        /// </summary>
        public ICCDFResults Results
        {
            // Only the position renderer uses these results. Trace data comes in separately
            // through TraceWaveforms.
            set
            {
                // Initialize the renderers to these results
                this.m_positionRenderer.Results = value;
            }
        }

        /// <summary>
        /// TraceParameters
        /// </summary>
        private ICCDFTraces TraceParameters
        {
            set
            {
                this.m_rendererTrace1.TraceParameters = value.Trace1;
                this.m_rendererTrace2.TraceParameters = value.Trace2;
                this.m_rendererTrace3.TraceParameters = value.Trace3;
                //
                base.TraceRenderers.Subscribe();
            }
        }

        /// <summary>
        /// Plot (DRAW) the actual Trace Waveforms
        /// </summary>
        public ICCDFResults TraceWaveforms
        {
            set
            {
                // The value must not be null. Each trace result goes to the renderer with the
                // matching number.
                this.m_rendererTrace1.TraceResult = value.Trace1;
                this.m_rendererTrace2.TraceResult = value.Trace2;
                this.m_rendererTrace3.TraceResult = value.Trace3;
            }
        }

        /// <summary>
        /// StatusConditions
        /// </summary>
        public IFilteredStatusConditions StatusConditions
        {
            set
            {
                this.m_statusRenderer.StatusConditions = value;
            }
        }

        /// <summary>
        /// The IGraphParameters
        /// </summary>
        public override IGraphParameters GraphParameters
        {
            set
            {
                // Watch for changes to GraphParameters by passing the GraphParameters
                // to the graticules.
                this.m_graticuleRenderer.GraphParameters = value;
                // The graticule renderer gets the same parameters as the base class, so it can
                // follow their changes.
                base.GraphParameters = value;
            }
        }

        /// <summary>
        /// Gets or Sets the measurement id.
        /// </summary>
        /// <value>The measurement id.</value>
        public string MeasID
        {
            get
            {
                return m_measID;
            }
            set
            {
                m_measID = value;
            }
        }
        #endregion  	
    }

}
