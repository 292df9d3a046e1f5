/*
 * Builds the parameter cells for a phase-versus-time measurement: one trace, a Y-axis wrap mode,
 * and a phase reference time. The phase reference is limited to the current analysis window, from
 * the analysis offset to offset plus actual length. That range is set when the cell is created and
 * reset whenever either timing value changes. CreateDependencies registers the trace's processing
 * settings and the wrap mode as changes that need a screen reset.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class PhaseVsTimeParameterCells : SignalVsTimeParameterCells, IPhaseVsTimeParameters
	{
		private TraceParametersCollection m_traceParameters;
		private SignalVsTimeTraceParameterCells m_trace;
		private EnumCell<PhaseWrap> m_phaseWrap;
		private NumericCell m_phaseReference;

		/// <summary>
		/// Public constructor.
		/// </summary>

		public PhaseVsTimeParameterCells(InstrumentStateDatabase db, string name,
			IAnalysis analysis, ISignalVsTimeMeasurementInformation measurement)
			: base(db, name, analysis, measurement)
		{
		}

		/// <summary>
		/// Create all the children.  
		/// </summary>

		public override void CreateChildren()
		{
			//Create children of base class
			base.CreateChildren();

			// Single trace with both final flags set to true, the same flags IQ uses for its first
			// trace.
			m_trace = new SignalVsTimeTraceParameterCells(ISDB, "trace", MeasurementInfo.Trace1Name, TraceSelection.Trace1, MeasurementInfo.SaveTraceFileExtension, MeasurementInfo.SaveTraceFileExtension, true, true);
			AddChild(m_trace);
			
			m_traceParameters = new TraceParametersCollection(ISDB, new TraceCells[]{m_trace});
			AddChild(m_traceParameters);

			// ModuloPi is both the default and the initial wrap mode.
			m_phaseWrap = new EnumCell<PhaseWrap>(ISDB, "wrap", PhaseWrap.ModuloPi, PhaseWrap.ModuloPi);
			m_phaseWrap.SetDisplayAttributes("YAxis Wrap");
			AddChild(m_phaseWrap);

			// A time in seconds that starts at zero. It is clamped later to the analysis window by
			// SetPhaseReferenceRange.
			m_phaseReference = new NumericCell(ISDB, "phaseRef", 0m, 0m);
			m_phaseReference.InitIncrementPolicy(IncrementPolicySet.SetType_Absolute, 
				IncrPolicy.PolicyType_RangeRelative);
			// Increments are given as proportions, 0.01 for absolute steps and 0.001 for relative
			// ones. The proportion cell set below makes the actual analysis length their base.
			m_phaseReference.InitIncrementProportion(IncrementPolicySet.SetType_Absolute, .01m);
			m_phaseReference.InitIncrementPolicy(IncrementPolicySet.SetType_Relative,
				IncrPolicy.PolicyType_RangeRelative);
			m_phaseReference.InitIncrementProportion(IncrementPolicySet.SetType_Relative,.001m);
			m_phaseReference.ProportionIncrementCell = AnalysisParameters.AnalysisTiming.LengthActual as NumericCell;
			m_phaseReference.SetDisplayAttributes(new DisplayAttributes("PhaseRef", "Phase Reference", 
				UnitsType.s, MetricPrefix.Auto,RoundMode.Significant, 3));
			// These dependencies make UpdatePhaseReference run when the analysis length or offset
			// changes.
			m_phaseReference.MakeDependentOn(AnalysisParameters.AnalysisTiming.LengthActual);
			m_phaseReference.MakeDependentOn(AnalysisParameters.AnalysisTiming.Offset);
			m_phaseReference.UpdateFunction = UpdatePhaseReference;
			// The range is set right away, so it is valid before any timing change triggers an
			// update.
			SetPhaseReferenceRange();
			AddChild(m_phaseReference);
		}

		/// <summary>
		/// Create any dependencies needed for the contained cells.  
		/// </summary>

		public override void CreateDependencies()
		{
			base.CreateDependencies();

			//Settings that need a screen reset.

			AddParameterForSettingsChange(m_trace.MultiTraceProcessing);
			AddParameterForSettingsChange(m_trace.NumberOfProcessedTraces);
			AddParameterForSettingsChange(m_trace.Detection);

			AddParameterForSettingsChange(m_phaseWrap);
		}

		/// <summary>
		/// Updates the Phase Reference range based on acquisiton length and offset.
		/// </summary>
		/// <param name="_cell"></param>
		private void UpdatePhaseReference(Cell _cell)
		{
			// Only a value change of length or offset reshapes the range. For example, moving the
			// offset from 0 to 2 ms with a 10 ms length shifts the range from 0–10 ms to 2–12 ms.
			if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.AnalysisTiming.LengthActual, ChangeReason.Value) ||
				ISDB.ParameterChangeReasonIncludes(AnalysisParameters.AnalysisTiming.Offset, ChangeReason.Value))
			{
				SetPhaseReferenceRange();
			}
		}

		/// <summary>
		/// Implemented to provide traces for the "generic" version of PhaseVsTimeParameterCells.
		/// </summary>
		public override ITraceParametersCollection GenericTraces
		{
			get { return this.m_traceParameters; }
		}

		/// <summary>
		/// Implemented to provide traces for PhaseVsTimeParameterCells.
		/// </summary>
		public override ISignalVsTimeTraceParameters TraceParams
		{
			get{return this.m_trace;}
		}

		/// <summary>
		/// Public properties
		/// </summary>
		public IEnumParameter<PhaseWrap> YAxisBehaviour
		{
			get{return this.m_phaseWrap;}
		}

		public INumericParameter PhaseReference
		{
			get { return this.m_phaseReference; }
			
		}

		/// <summary>
		/// Sets the Phase Reference range.
		/// </summary>
		private void SetPhaseReferenceRange()
		{
			// Both bounds are read in seconds so they match the cell's units. For an offset of 1
			// ms and an actual length of 5 ms, the range is 0.001 s to 0.006 s.
			decimal rangeMin = AnalysisParameters.AnalysisTiming.Offset.GetValueDecimal(UnitsType.s);
			decimal rangeMax = AnalysisParameters.AnalysisTiming.LengthActual.GetValueDecimal(UnitsType.s) + rangeMin;

			m_phaseReference.SetRangeDecimal(rangeMin, rangeMax);
		}

	}

}
