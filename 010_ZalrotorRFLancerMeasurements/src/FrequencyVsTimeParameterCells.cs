using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// Frequency versus time settings: one trace, and a vertical scale whose upper limit follows
	/// the measurement information (see FrequencyVsTimeMeasurement.OnSpanRangeChanged).
	/// </summary>
	public class FrequencyVsTimeParameterCells : SignalVsTimeParameterCells
	{
		private TraceParametersCollection m_traceParameters;
		private SignalVsTimeTraceParameterCells m_trace;

		public FrequencyVsTimeParameterCells(InstrumentStateDatabase db, string name,
			IAnalysis analysis, ISignalVsTimeMeasurementInformation measurement)
			: base(db, name, analysis, measurement)
		{
		}

		public override void CreateChildren()
		{
			base.CreateChildren();

			m_trace = new SignalVsTimeTraceParameterCells(ISDB, "trace", MeasurementInfo.Trace1Name, TraceSelection.Trace1, MeasurementInfo.SaveTraceFileExtension, MeasurementInfo.SaveTraceFileExtension, true, true);
			AddChild(m_trace);

			m_traceParameters = new TraceParametersCollection(ISDB, new TraceCells[]{m_trace});
			AddChild(m_traceParameters);
		}

		public override void CreateDependencies()
		{
			base.CreateDependencies();

			AddParameterForSettingsChange(m_trace.MultiTraceProcessing);
			AddParameterForSettingsChange(m_trace.NumberOfProcessedTraces);
			AddParameterForSettingsChange(m_trace.Detection);
		}

		public override ITraceParametersCollection GenericTraces
		{
			get { return this.m_traceParameters; }
		}

		public override ISignalVsTimeTraceParameters TraceParams
		{
			get { return this.m_trace; }
		}

		/// <summary>
		/// Sets the vertical scale range again from the measurement information, after its
		/// maximum has changed.
		/// </summary>
		public void ResetVerticalRanges()
		{
			NumericCell scale = VerticalScale as NumericCell;
			if (scale != null)
			{
				scale.SetRangeDecimal(MeasurementInfo.MinVerticalScale, MeasurementInfo.MaxVerticalScale);
			}
		}
	}
}
