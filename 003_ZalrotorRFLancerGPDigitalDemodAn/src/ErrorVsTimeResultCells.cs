/*
 * Builds the error-versus-time results of a demodulation analysis: a waveform trace, scalar cells
 * for peak, peak location, RMS, frequency error and trigger position, and non-saved cells for
 * frequency error type and analysis start. The constructor stores the measurement information and
 * the trace parameter cells before it calls Initialize, and CreateChildren reads both. Every
 * time-valued cell is added to one time-units adaptor, so its display follows the measurement's
 * time-unit and symbol-rate parameters.
 */
using Zalrotor.RF.Lancer.DSPLWrapper;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Server = Zalrotor.RF.RSA.Server;
using Shared = Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.GPDigitalDemodAnalysis
{
	public class ErrorVsTimeResultCells : GPDemodResultCellsBase, IErrorVsTimeResults
	{
		WaveformCell m_trace;
		ScalarResultCell m_peak;
		ScalarResultCell m_peakLocation;
		ScalarResultCell m_rms;
		ScalarResultCell m_freqErr;
		EnumCell<GPFrequencyErrorType> m_freqErrType;
		NumericCell m_analysisStart;
		ScalarResultCell m_triggerPos;

		IErrorVsTimeMeasurementInformation m_measInfo;
		ErrorVsTimeParameterCells m_paramCells;

		internal ErrorVsTimeResultCells(Server.InstrumentStateDatabase db, string name, Shared.IAnalysis analysis, IErrorVsTimeMeasurementInformation measInfo,
				GPDigitalDemodMeasurement measurement, ErrorVsTimeParameterCells paramCells)
				: base(db, name, analysis, measurement)
		{
			// Assigned before Initialize runs, because the override below checks this field and
			// CreateChildren reads it without a null check.
			m_measInfo = measInfo;
			m_paramCells = paramCells;
			Initialize();
		}


		#region IErrorVsTimeResults
		public IWaveformResult Trace { get { return m_trace; } }
		public IScalarResult Peak { get { return m_peak; } }
		public IScalarResult PeakLocation { get { return m_peakLocation; } }
		public IScalarResult RMS { get { return m_rms; } }
		public IScalarResult FrequencyError { get { return m_freqErr; } }
		public IEnumParameter<GPFrequencyErrorType> FrequencyErrorType { get { return m_freqErrType; } }
		public INumericParameter AnalysisStart { get { return m_analysisStart; } }
		public IScalarResult TriggerPosition { get { return m_triggerPos; } }
		#endregion

		protected override void Initialize()
		{
			// A null m_measInfo skips base initialization entirely, on top of the null-measurement
			// check in the base class.
			if (m_measInfo != null)
				base.Initialize();
		}

		public override void CreateChildren()
		{
			base.CreateChildren();
			// The search works over the analysis markers and is given to the trace below as its
			// SearchHelper.
			Server.IFeatureSearch search = new BasicFeatureSearch(((Shared.IAnalysisParameters)this.AnalysisParameters).Markers);
			Server.EnumCell<AnalysisTimeUnits> timeUnits = this.Measurement.Parameters.TimeUnits as Server.EnumCell<AnalysisTimeUnits>;
			// Both parameters are read with "as", so a cell of another type reaches the adaptor as
			// null.
			Server.NumericCell symbolRate = this.Measurement.Parameters.SymbolRate as Server.NumericCell;
			TimeDynamicUnitsCellAdaptor adaptor = new TimeDynamicUnitsCellAdaptor(ISDB, timeUnits, symbolRate,
					this.Measurement.ResultCells.SymbolOffset, false);
			AddChild(adaptor);

			// Create results
			Shared.ImplicitXWaveform xWaveform = new Shared.ImplicitXWaveform(0, false);
			// The X axis is implicit and starts at zero, while the Y units come from the
			// measurement information.
			xWaveform.YUnitsInternal = m_measInfo.VerticalUnits;
			m_trace = new WaveformCell(ISDB, "trace", xWaveform, MarkerX.Time, m_paramCells.Traces.Trace, m_measInfo.TraceInfo);
			adaptor.Add(m_trace);
			// The trace X axis is shown in seconds with a milli prefix, rounded to three decimals.
			m_trace.SetXDisplayAttributes(new Shared.DisplayAttributes(string.Empty, Shared.UnitsType.s, Shared.MetricPrefix.m,
					Shared.RoundMode.Decimal, 3));
			m_trace.SetYDisplayAttributes(m_measInfo.TraceInfo.ResultAttributes);
			m_trace.SearchHelper = search;
			AddChild(m_trace);

			// Create measurement results
			m_peak = new ScalarResultCell(ISDB, "peak", m_measInfo.PeakInfo);
			AddChild(m_peak);

			m_peakLocation = new ScalarResultCell(ISDB, "peakLoc", Shared.UnitsType.s);
			m_peakLocation.SetDisplayAttributes("Peak Location");
			// The peak location is a time, so the adaptor handles its units like the trace X axis.
			adaptor.Add(m_peakLocation);
			AddChild(m_peakLocation);

			m_rms = new ScalarResultCell(ISDB, "rms", m_measInfo.RMSInfo);
			AddChild(m_rms);

			m_freqErr = new ScalarResultCell(ISDB, "freqErr");
			m_freqErr.SetDisplayAttributes(new Shared.DisplayAttributes("Frequency Error", Shared.UnitsType.Hz,
					Shared.MetricPrefix.m, Shared.RoundMode.Significant, 4));
			// Frequency error and trigger position belong to the Cal save subset, set directly
			// rather than inherited.
			m_freqErr.SaveSubsetMembershipDontInherit = Shared.SaveSubset.Cal;
			AddChild(m_freqErr);

			m_freqErrType = new EnumCell<GPFrequencyErrorType>(ISDB, "freqErrType", GPFrequencyErrorType.Auto, GPFrequencyErrorType.Auto);
			m_freqErrType.Savable = false;
			AddChild(m_freqErrType);

			// Starts at zero and is not saved; as a time value, its units are handled by the
			// adaptor.
			m_analysisStart = new NumericCell(ISDB, "EVMAnalysisStart", 0, 0);
			m_analysisStart.Savable = false;
			adaptor.Add(m_analysisStart);
			AddChild(m_analysisStart);

			m_triggerPos = new ScalarResultCell(ISDB, "triggerPos", Shared.UnitsType.s);
			m_triggerPos.SaveSubsetMembershipDontInherit = Shared.SaveSubset.Cal;
			adaptor.Add(m_triggerPos);
			AddChild(m_triggerPos);
		}
	}
}
