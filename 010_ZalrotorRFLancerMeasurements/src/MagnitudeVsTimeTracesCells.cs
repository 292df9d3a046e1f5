/*
 * Builds the trace parameter tree of amplitude versus time as child cells of a composite cell in
 * the instrument state database. The constructor stores the measurement information before calling
 * CreateChildren, which reads trace names and save-file extensions from it to make three processed
 * traces and one math trace. Traces returns them in fixed order, and the explicit interface
 * properties expose the same objects through narrower interface types.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
	/// <summary>
	/// The traces of amplitude versus time: three processed traces and the math trace (Trace4)
	/// made from two of them.
	/// </summary>
	public class MagnitudeVsTimeTracesCells : CompositeCell, IMagnitudeVsTimeTraces
	{
		/// <summary>
		/// Source of the trace names and file extensions; it must be set before CreateChildren
		/// runs.
		/// </summary>
		private ISignalVsTimeMeasurementInformation m_measurement;
		private MagnitudeVsTimeTraceParametersCells m_trace1;
		private MagnitudeVsTimeTraceParametersCells m_trace2;
		private MagnitudeVsTimeTraceParametersCells m_trace3;
		private MathTraceCells m_trace4;

		public MagnitudeVsTimeTracesCells(InstrumentStateDatabase db, string name, ISignalVsTimeMeasurementInformation measurement)
			: base(db, name)
		{
			// Assigned before CreateChildren, because CreateChildren reads m_measurement and would
			// hit a null reference otherwise.
			m_measurement = measurement;
			CreateChildren();
		}

		public override void CreateChildren()
		{
			base.CreateChildren();

			// Only Trace1 is shown at first.
			m_trace1 = new MagnitudeVsTimeTraceParametersCells(ISDB, "trace1", m_measurement.Trace1Name, TraceSelection.Trace1,
				m_measurement.SaveTraceFileExtension, m_measurement.SaveTraceFileExtension, true, true);
			AddChild(m_trace1);
			// Trace2 and Trace3 start inactive and disabled, and like Trace1 they pass the same
			// extension for both extension arguments.
			m_trace2 = new MagnitudeVsTimeTraceParametersCells(ISDB, "trace2", m_measurement.Trace2Name, TraceSelection.Trace2,
				m_measurement.SaveTraceFileExtension, m_measurement.SaveTraceFileExtension, false, false);
			AddChild(m_trace2);
			m_trace3 = new MagnitudeVsTimeTraceParametersCells(ISDB, "trace3", m_measurement.Trace3Name, TraceSelection.Trace3,
				m_measurement.SaveTraceFileExtension, m_measurement.SaveTraceFileExtension, false, false);
			AddChild(m_trace3);
			// The array offers Trace1 to Trace3 as the traces the math trace may draw on, and the
			// two final arguments select Trace2 and Trace1 from them as its starting choices.
			m_trace4 = new MathTraceCells(ISDB, "trace4", m_measurement.Trace4Name, TraceSelection.Trace4,
				m_measurement.MathSaveTraceFileExtension, false, false,
				new TraceSelection[] { TraceSelection.Trace1, TraceSelection.Trace2, TraceSelection.Trace3 },
				TraceSelection.Trace2, TraceSelection.Trace1);
			AddChild(m_trace4);
		}

		/// <summary>
		/// All four traces, in order.
		/// </summary>
		public TraceCells[] Traces
		{
			// A new array is built on each call, so changing it leaves the stored traces alone;
			// index 0 is Trace1 and index 3 the math trace.
			get { return new TraceCells[] { m_trace1, m_trace2, m_trace3, m_trace4 }; }
		}

		public MagnitudeVsTimeTraceParametersCells Trace1 { get { return m_trace1; } }
		public MagnitudeVsTimeTraceParametersCells Trace2 { get { return m_trace2; } }
		public MagnitudeVsTimeTraceParametersCells Trace3 { get { return m_trace3; } }
		public MathTraceCells Trace4 { get { return m_trace4; } }

		/// <summary>
		/// These explicit implementations return the same cells as the typed properties, so code
		/// holding only IMagnitudeVsTimeTraces reaches the same objects.
		/// </summary>
		ISignalVsTimeTraceParameters IMagnitudeVsTimeTraces.Trace1 { get { return m_trace1; } }
		ISignalVsTimeTraceParameters IMagnitudeVsTimeTraces.Trace2 { get { return m_trace2; } }
		ISignalVsTimeTraceParameters IMagnitudeVsTimeTraces.Trace3 { get { return m_trace3; } }
		IMathTraceParameters IMagnitudeVsTimeTraces.Trace4 { get { return m_trace4; } }
	}
}
