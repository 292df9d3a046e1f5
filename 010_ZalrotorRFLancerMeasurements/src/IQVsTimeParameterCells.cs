using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class IQVsTimeParameterCells : SignalVsTimeParameterCells, IIQVsTimeParameters
	{
		private SignalVsTimeTraceParameterCells m_iTrace;
		private SignalVsTimeTraceParameterCells m_qTrace;
		private TraceParametersCollection m_iqTraceParameters;
		/// <summary>
		/// Counts ResetProcessing changes so that a reset is copied once and not echoed back and
		/// forth between the traces.
		/// </summary>
		private int m_count = 0;

		/// <summary>
		/// Public constructor.
		/// </summary>

		public IQVsTimeParameterCells(InstrumentStateDatabase db, string name,
			IAnalysis analysis, ISignalVsTimeMeasurementInformation measurement)
			: base(db, name, analysis, measurement)
		{
		}

		/// <summary>
		/// Implemented to provide traces for IQVsTimeMeasurementCells.
		/// </summary>
		public override ITraceParametersCollection GenericTraces
		{
			get { return this.m_iqTraceParameters; }
		}


		/// <summary>
		/// Create all the children.  
		/// </summary>

		public override void CreateChildren()
		{			
			//Create children of base class
			base.CreateChildren();

			TraceCells[] traceCells = new TraceCells[2];

			m_iTrace = new SignalVsTimeTraceParameterCells(ISDB, "itrace", MeasurementInfo.Trace1Name,TraceSelection.Trace1, MeasurementInfo.SaveTraceFileExtension, MeasurementInfo.SaveTraceFileExtension,  true, true);
			m_iTrace.UpdateFunction = UpdateITrace;
			AddChild(m_iTrace);
			
			m_qTrace = new SignalVsTimeTraceParameterCells(ISDB, "qtrace", MeasurementInfo.Trace2Name,TraceSelection.Trace2, MeasurementInfo.SaveTraceFileExtension, MeasurementInfo.SaveTraceFileExtension, false, true);
			m_qTrace.UpdateFunction = UpdateQTrace;
			AddChild(m_qTrace);
			
			traceCells[0] = m_iTrace;
			traceCells[1] = m_qTrace;
					
			m_iqTraceParameters = new TraceParametersCollection(ISDB, traceCells);
			AddChild(m_iqTraceParameters);

		}

		/// <summary>
		/// Create any dependencies needed for the contained cells.  
		/// </summary>

		public override void CreateDependencies()
		{
			base.CreateDependencies();

			//Settings that need a screen reset.

			AddParameterForSettingsChange(m_iTrace.MultiTraceProcessing);
			AddParameterForSettingsChange(m_iTrace.NumberOfProcessedTraces);
			AddParameterForSettingsChange(m_iTrace.Detection);

			// These dependencies make changes on either trace fire the other trace's update
			// function, so each mirrors the other.
			m_qTrace.MakeDependentOn(m_iTrace.NumberOfProcessedTraces);
			m_qTrace.MakeDependentOn(m_iTrace.MultiTraceProcessing);
			m_qTrace.MakeDependentOn(m_iTrace.FreezeInView);
			m_qTrace.MakeDependentOn(m_iTrace.ResetProcessing);
			m_qTrace.MakeDependentOn(m_iTrace.Detection);
			m_qTrace.MakeDependentOn(m_iTrace.EnableCountedTraceProcessing);
			// no need to separately make Q trace dependent on active setting,
			// because it can be active only when I trace is active

			// update function in I trace updates Q trace stats in reset processing case,
			// otherwise reset processing would be late by a sweep for Q trace
			m_iTrace.UpdateFunction = UpdateITrace;
			m_iTrace.MakeDependentOn(m_qTrace.NumberOfProcessedTraces);
			m_iTrace.MakeDependentOn(m_qTrace.MultiTraceProcessing);
			m_iTrace.MakeDependentOn(m_qTrace.FreezeInView);
			m_iTrace.MakeDependentOn(m_qTrace.ResetProcessing);
			m_iTrace.MakeDependentOn(m_qTrace.Detection);
			m_iTrace.MakeDependentOn(m_qTrace.EnableCountedTraceProcessing);
		}

		/// <summary>
		/// The ResultCells property is used by a measurement that uses the smart Update function()
		/// (i.e. the one that doesn't take a parameter).   When the measurement is run, it uses ResultParameters
		/// to identify the cells that the results should be assigned to.
		/// </summary>

		public override SignalVsTimeResultCells ResultCells
		{
			set
			{
				SetResults(new IWaveformResult[] {value.ResultTrace, value.ResultTrace2});
			}
		}

		#region "Tweaks" to trace stats in reset processing case

		// two functions below update trace stats across two IQ traces in the
		// reset processing case -- I update comes before Q, so Q trace has to wait
		// until the next sweep to get updates, I gets them this sweep;
		// depends on reporting a change in the freeze flag in the I trace so it will
		// be signaled
		private void UpdateITrace(Cell _cell)
		{
			UpdateTrace(m_qTrace, m_iTrace);
		}

		private void UpdateQTrace(Cell _cell)
		{
			UpdateTrace(m_iTrace, m_qTrace);
		}

		private void UpdateTrace(SignalVsTimeTraceParameterCells dependee, SignalVsTimeTraceParameterCells dependent)
		{
			// Each setting is copied only when the source trace's value actually changed, so the
			// copy and the echo it causes settle after one round.
			if (ISDB.ParameterChangeReasonIncludes(dependee.NumberOfProcessedTraces, ChangeReason.Value))
			{
				dependent.NumberOfProcessedTraces.ValueDecimal = dependee.NumberOfProcessedTraces.ValueDecimal;
			}
			if (ISDB.ParameterChangeReasonIncludes(dependee.MultiTraceProcessing, ChangeReason.Value))
			{
				dependent.MultiTraceProcessing.Value = dependee.MultiTraceProcessing.Value;
			}
			if (ISDB.ParameterChangeReasonIncludes(dependee.Detection, ChangeReason.Value))
			{
				dependent.Detection.Value = dependee.Detection.Value;
			}
			if (ISDB.ParameterChangeReasonIncludes(dependee.FreezeInView, ChangeReason.Value))
			{
				dependent.FreezeInView.Value = dependee.FreezeInView.Value;
			}
			if (ISDB.ParameterChangeReasonIncludes(dependee.ResetProcessing, ChangeReason.Value))
			{
				// The first reset copies true to the other trace. The echo from that copy lands
				// here with m_count at 1, which clears the count instead of resetting again.
				if (m_count++ == 0)
				{
					dependent.ResetProcessing.Value = true;
				}
				else
					m_count = 0;
			}
			if (ISDB.ParameterChangeReasonIncludes(dependee.EnableCountedTraceProcessing, ChangeReason.Value))
			{
				dependent.EnableCountedTraceProcessing.Value = dependee.EnableCountedTraceProcessing.Value;
			}
		}

		#endregion "Tweaks" to trace stats in reset processing case

		/******  IIqVsTime properties *******/

		public override ISignalVsTimeTraceParameters TraceParams
		{
			// There are two traces, so this returns null, and callers use ITrace, QTrace or
			// GenericTraces.
			get{return null;}
		}

		public ISignalVsTimeTraceParameters ITrace
		{
			get{return this.m_iTrace;}
		}

		public ISignalVsTimeTraceParameters QTrace
		{
			get{return this.m_qTrace;}
		}
	}

}
