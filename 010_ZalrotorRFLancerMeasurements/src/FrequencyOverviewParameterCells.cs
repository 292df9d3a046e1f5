/*
 * Holds the parameter cells behind the frequency overview measurement and exposes them through
 * IFrequencyOverviewParameters. The constructor only passes its arguments to the base; the child
 * cells exist once CreateChildren has run, and until then each property getter returns null.
 * CreateChildren builds the overview control selector, the trace cells, the graph cells, a generic
 * trace collection and the vertical scale cells, and registers each with AddChild.
 */
namespace Zalrotor.RF.Lancer.Measurements
{
	using System.Diagnostics;
	using Zalrotor.RF.Lancer.PluginsShared;
	using RSA = Zalrotor.RF.RSA.Server;
	using RSAS = Zalrotor.RF.RSA.Shared;

    public class FrequencyOverviewParameterCells :
		ParameterCellsBase,
		IFrequencyOverviewParameters
	{
		FrequencyOverviewTracesCells m_traceCells;
        GraphCells m_graphCells;
		TraceParametersCollection m_traceParameters;
		FrequencyOverviewVerticalScaleControlCells m_vertCells;
        RSA.EnumCell<OverviewControl> m_overviewControl;

		internal FrequencyOverviewParameterCells(RSA.InstrumentStateDatabase db, string name, RSAS.IAnalysis analysis) :
			base(db, name, analysis)
		{
		}

		public IFrequencyOverviewTraces Traces
		{
			[DebuggerHidden]
			get { return m_traceCells; }
		}

		public RSAS.IGraphParameters Graph
		{
			[DebuggerHidden]
			get { return m_graphCells; }
		}

		public RSAS.ITraceParametersCollection GenericTraces
		{
			[DebuggerHidden]
			get { return m_traceParameters; }
		}

        /// <summary>
        /// The control selector chooses which time range the overview acts on.
        /// FrequencyOverviewTimeWindowRenderer reads its value to decide which band to shade.
        /// </summary>
        public RSAS.IEnumParameter<OverviewControl> ControlParameter
        {
            [DebuggerHidden]
            get { return m_overviewControl; }
        }
        
        public override void CreateChildren()
		{
			base.CreateChildren();

            // Both enum values passed here are AnalysisLength, so a new measurement starts in
            // analysis-length mode.
            m_overviewControl = new RSA.EnumCell<OverviewControl>(ISDB, "timeOverviewControlParam", OverviewControl.AnalysisLength, OverviewControl.AnalysisLength);
			AddChild(m_overviewControl);

			m_traceCells = new FrequencyOverviewTracesCells(ISDB, "foTraceParams");
			AddChild(m_traceCells);

			m_graphCells = new GraphCells(this.ISDB);
			AddChild(m_graphCells);

			// This must come after the trace cells are created, because the collection is built
			// from m_traceCells.Traces.
			m_traceParameters = new TraceParametersCollection(ISDB, m_traceCells.Traces);
			AddChild(m_traceParameters);

			m_vertCells = new FrequencyOverviewVerticalScaleControlCells(ISDB, 2, "sigqual");
			AddChild(m_vertCells);
		}

        public override void SetPrimaryMeasurement(bool primary)
        {
        }

	}
}
