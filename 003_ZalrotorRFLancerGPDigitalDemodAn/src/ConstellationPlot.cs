/*
 * Sets up the constellation plot with three renderers: one that draws the result points, a
 * graticule renderer driven by the modulation type and graph parameters, and a status renderer.
 * The axes are fixed to a square range of -1.5 to 1.5 in both directions. The settings arrive
 * afterward through write-only properties, and each property forwards its value to the renderer
 * that needs it.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.HI;
using Zalrotor.RF.Lancer.DSPLWrapper;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
    /// <summary>
    /// The constellation plot: the demodulated points over the graticule of the modulation's ideal
    /// positions, I across and Q up, both from -1.5 to 1.5 of the symbol amplitude.
    /// </summary>
    public class ConstellationPlot : Plot
    {
        private ConstellationRenderer m_renderer = new ConstellationRenderer();
        private ConstellationGraticuleRenderer m_graticuleRenderer = new ConstellationGraticuleRenderer();
        private StatusRenderer m_statusRenderer = new StatusRenderer();

        public ConstellationPlot()
            : base()
        {
            // Only the point renderer joins TraceRenderers, the group that Subscribe acts on when
            // the trace parameters change; the graticule and status renderers are added as plain
            // renderers.
            base.TraceRenderers.Add(m_renderer);
            base.AddRenderer(m_graticuleRenderer);
            base.AddRenderer(m_statusRenderer);

            base.XMin = -1.5;
            base.XMax = 1.5;
            base.YMin = -1.5;
            base.YMax = 1.5;
            // Runs after all four limits are set, so the transform uses the final range.
            base.UpdateTransform();
        }

        public override string MeasurementId
        {
            get { return ConstellationMeasurement.MeasId; }
        }

        public override IXDomainDescription XDomain
        {
            get { return MarkerX.Time; }
        }

        public IEnumParameter<GPModulationType> ModulationType
        {
            set { m_graticuleRenderer.ModulationTypeParameter = value; }
        }

        public IConstellationTraces TraceParameters
        {
            set
            {
                m_renderer.TraceParameters = value.ConstellationTrace;
                base.TraceRenderers.Subscribe();
            }
        }

        /// <summary>
        /// Null leaves the renderer with the results it has.
        /// </summary>
        public IConstellationResults Results
        {
            set
            {
                if (value != null)
                {
                    m_renderer.Results = value;
                }
            }
        }

        public IFilteredStatusConditions StatusConditions
        {
            set { m_statusRenderer.StatusConditions = value; }
        }

        public override IGraphParameters GraphParameters
        {
            set
            {
                m_graticuleRenderer.GraphParameters = value;
                // The graticule and the base plot receive the same graph parameters.
                base.GraphParameters = value;
            }
        }
    }
}
