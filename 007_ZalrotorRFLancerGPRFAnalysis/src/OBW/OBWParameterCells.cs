/*
 * Builds the cells that hold the occupied-bandwidth analysis settings in the instrument state
 * database and exposes them through parameter interfaces. CreateChildren creates each cell with
 * its default, range, step policies and display attributes. CreateDependencies then links span,
 * RBW and VBW so their update functions react when those source cells change, and it registers
 * which cells count as settings changes. Span is read-only and is derived from measurement
 * bandwidth and RBW, auto RBW follows measurement bandwidth, and the VBW range follows RBW.
 * UpdateSpan depends on the rounder that Initialize creates.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer;

namespace Zalrotor.RF.Lancer.GPRFAnalysis.OBW
{
	public class OBWParameterCells : ParameterCellsBase, IOBWParameters, IDefaultable, IOBWScaleParameters
	{
		private NumericCell m_percentPower;
		private NumericCell m_xDBLevel;
		private EnumCell<WhichBandwidthResult> m_selectedResult;
		private NumericCell m_measBW;
		/// <summary>
		/// Span is an output-only value, written solely by UpdateSpan from measurement bandwidth
		/// and RBW.
		/// </summary>
		private NumericCell m_span;
		private NumericCell m_rbw;
		private BooleanCell m_vbwEnable;
		private NumericCell m_vbw;
		private BooleanCell m_maxHold;
		private BooleanCell m_avg;
		private NumericCell m_avgCount;
		private FrequencyScaleCells m_freqScale;
		private PowerVerticalCells m_vertScale;
		private GraphCells m_graph;
		private TraceCells m_traceParams;
		private TraceParametersCollection m_traceParamCollection;
		private TriggerCell m_reset;
		private StringCell m_avgText;
		/// <summary>
		/// Rounds the computed span to two significant digits. It is created in Initialize rather
		/// than in CreateChildren.
		/// </summary>
		private FormattedDecimalNumber m_traceSpanRounder;

		public OBWParameterCells(InstrumentStateDatabase db, string name, IAnalysis analysis) : base(db, name, analysis) {	}

		public INumericParameter PercentPower
		{
			get { return m_percentPower; }
		}

		public INumericParameter xDBLevel
		{
			get { return m_xDBLevel; }
		}

        public IEnumParameter<WhichBandwidthResult> SelectedBWResult
		{
			get { return m_selectedResult; }
		}

		public INumericParameter MeasurementBandwidth
		{
			get { return m_measBW; }
		}

		public INumericParameter Span
		{
			get { return m_span; }
		}

		public INumericParameter RBW
		{
			get { return m_rbw; }
		}

		public IBooleanParameter VideoBandwidthEnable
		{
			get { return m_vbwEnable; }
		}

		public INumericParameter VideoBandwidth
		{
			get { return m_vbw; }
		}

		public IBooleanParameter MaxHoldSpectralData
		{
			get { return m_maxHold; }
		}

		public IBooleanParameter AverageResults
		{
			get { return m_avg; }
		}

		public INumericParameter AverageCount
		{
			get { return m_avgCount; }
		}

		/// <summary>
		/// The class implements IOBWScaleParameters itself by forwarding to the frequency and
		/// vertical scale cell groups, so Scale returns this.
		/// </summary>
		public IOBWScaleParameters Scale
		{
			get { return this; }
		}

		public IGraphParameters Graph
		{
			get { return m_graph; }
		}

		public ITraceParametersCollection Traces
		{
			get { return m_traceParamCollection; }
		}

		/// <summary>
		/// Power units and measurement frequency come from the shared analysis parameters rather
		/// than from cells owned here.
		/// </summary>
		public IEnumParameter<AnalysisPowerUnits> PowerUnits
		{
			get { return AnalysisParameters.PowerUnits; }
		}

		public INumericParameter MeasurementFrequency
		{
			get { return AnalysisParameters.MeasurementFrequency; }
		}

		public INumericParameter MeasurementFrequencyStepsize
		{
			get { return AnalysisParameters.MeasurementFrequencyStepSize; }
		}

		public IBooleanParameter Reset
		{
			get { return m_reset; }
		}

        public IStringParameter AverageText
        {
            get { return m_avgText; }
        }

		public INumericParameter FrequencyOffset
		{
			get { return m_freqScale.OffsetCell; }
		}

		public INumericParameterEx FrequencyScale
		{
			get { return m_freqScale.ScaleCell; }
		}

		public IBooleanParameter FrequencyAutoScale
		{
			get { return m_freqScale.AutoScaleCell; }
		}

		public IBooleanParameter FrequencyResetScale
		{
			get { return m_freqScale.ResetScaleCell; }
		}

		public IBooleanParameter FrequencyZoomed
		{
			get { return m_freqScale.Zoomed; }
		}

		public IAxisWindow HorizontalAxisWindow
		{
			get { return m_freqScale.HorizontalAxisWindow; }
		}

		public IBooleanParameter VerticalAutoScale
		{
			get { return m_vertScale.AutoScaleCell; }
		}

		public IBooleanParameter VerticalResetScale
		{
			get { return m_vertScale.ResetScaleCell; }
		}

		public INumericParameter TopOfGraph
		{
			get { return m_vertScale.TopOfGraphCell; }
		}

		public INumericParameter BottomOfGraph
		{
			get { return m_vertScale.BottomOfGraphCell; }
		}

		public INumericParameter dBPerDiv
		{
			get { return m_vertScale.dBperDivCell; }
		}

		public INumericParameter VerticalScale
		{
			get { return m_vertScale.ScaleCell; }
		}

		public IAxisWindow VerticalAxisWindow
		{
			get { return m_vertScale.VerticalAxisWindow; }
		}

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Percent power defaults to 99 and is limited to 50–99.9. Shift1 steps by 0.1 and all
            // other steps are 1.
            m_percentPower = new NumericCell(ISDB, "percentPwr", 99.0m, 99.0m);
            m_percentPower.InitRange(50.0m, 99.9m);
            m_percentPower.InitIncrementPolicy(IncrementPolicySet.Shift1, IncrPolicy.add);
            m_percentPower.InitIncrementSize(IncrementPolicySet.Shift1, 0.1m);
            m_percentPower.InitIncrementPolicy(IncrementPolicySet.AllOther, IncrPolicy.add);
            m_percentPower.InitIncrementSize(IncrementPolicySet.AllOther, 1.0m);
            m_percentPower.SetDisplayAttributes(new DisplayAttributes("OBW Percent Power", UnitsType.Percent, MetricPrefix.None, RoundMode.Decimal, 1));
            m_percentPower.SaveSubsetMembership |= SaveSubset.Analysis;
            AddChild(m_percentPower);

            // The x dB level defaults to -26 dB and is limited to -80 to -1 dB.
            m_xDBLevel = new NumericCell(ISDB, "xDBLvl", -26.0m, -26.0m);
            m_xDBLevel.InitRange(-80.0m, -1.0m);
            m_xDBLevel.InitIncrementPolicy(IncrementPolicySet.Shift1, IncrPolicy.add);
            m_xDBLevel.InitIncrementSize(IncrementPolicySet.Shift1, 0.1m);
            m_xDBLevel.InitIncrementPolicy(IncrementPolicySet.AllOther, IncrPolicy.add);
            m_xDBLevel.InitIncrementSize(IncrementPolicySet.AllOther, 1.0m);
            m_xDBLevel.SetDisplayAttributes(new DisplayAttributes("x dB Level", UnitsType.dB, MetricPrefix.None, RoundMode.Decimal, 1));
            m_xDBLevel.SaveSubsetMembership |= SaveSubset.Analysis;
            AddChild(m_xDBLevel);

            m_selectedResult = new EnumCell<WhichBandwidthResult>(ISDB, "selResult", WhichBandwidthResult.OBW, WhichBandwidthResult.OBW);
            AddChild(m_selectedResult);

            // Measurement bandwidth defaults to 10 MHz with no range set here, because
            // MaxRealtimeSpan sets its limits. Shift1 steps proportionally by 1 percent and other
            // steps go by octave.
            m_measBW = new NumericCell(ISDB, "measBW", 10000000, 10000000);
            m_measBW.InitIncrementPolicy(IncrementPolicySet.Shift1, IncrPolicy.proportional);
            m_measBW.InitIncrementProportion(IncrementPolicySet.Shift1, .01m);
            m_measBW.InitIncrementPolicy(IncrementPolicySet.AllOther, IncrPolicy.octave);
            m_measBW.SetDisplayAttributes(new DisplayAttributes("Measurement Bandwidth", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Significant, 4));
            m_measBW.SaveSubsetMembership |= SaveSubset.Analysis;
            AddChild(m_measBW);

			// Span cannot be set, saved, defaulted or touched by the user. Its value comes only
			// from UpdateSpan.
			m_span = new NumericCell(ISDB, "span", 0, 0);
			m_span.ReadOnly = true;
			m_span.Savable = false;
			m_span.Defaultable = false;
			m_span.Touchable = false;
			m_span.UpdateFunction = new CellUpdateFunction(UpdateSpan);
			AddChild(m_span);

			// RBW is limited to 1 Hz–5 MHz at first. UpdateResolutionBandwidth later moves its
			// minimum with span and can raise its maximum.
			m_rbw = new NumericCell(ISDB, "rbw", 0, 0);
            m_rbw.InitializeAuto(true, true);
            m_rbw.InitRange(1m, 5.0E6m);
			m_rbw.InitIncrementPolicy(IncrementPolicySet.AllOther, IncrPolicy.decade1_2_5);
			m_rbw.InitIncrementPolicy(IncrementPolicySet.Shift1, IncrPolicy.proportional);
            m_rbw.InitIncrementSize(IncrementPolicySet.Shift1, 0.01m);
			m_rbw.SetDisplayAttributes(new DisplayAttributes("Resolution Bandwidth", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Decimal, 0));
            m_rbw.SaveSubsetMembership |= SaveSubset.Analysis;
            m_rbw.UpdateFunction = new CellUpdateFunction(UpdateResolutionBandwidth);
			AddChild(m_rbw);

            m_vbwEnable = new BooleanCell(ISDB, "vbwEnable", false, false);
            m_vbwEnable.SetDisplayAttributes("Video Bandwidth Enable");
            m_vbwEnable.SaveSubsetMembership |= SaveSubset.Analysis;
            AddChild(m_vbwEnable);

            // VBW gets no range here, because UpdateVideoBandwidth sets its range from RBW.
            m_vbw = new NumericCell(ISDB, "vidBW", 0, 0);
            m_vbw.SetDisplayAttributes(new DisplayAttributes("Video Bandwidth", UnitsType.Hz, MetricPrefix.Auto, RoundMode.Decimal, 0));
            m_vbw.InitIncrementPolicy(IncrementPolicySet.AllOther, IncrPolicy.decade1_2_5);
            m_vbw.InitProportionalIncrementPolicy(IncrementPolicySet.Shift1, 0.01m);
            m_vbw.UpdateFunction = new CellUpdateFunction(UpdateVideoBandwidth);
            AddChild(m_vbw);

			m_maxHold = new BooleanCell(ISDB, "maxHold", false, false);
			m_maxHold.SetDisplayAttributes("Max Hold");
			m_maxHold.SaveSubsetMembership |= SaveSubset.Analysis;
			AddChild(m_maxHold);

			m_avg = new BooleanCell(ISDB, "average", false, false);
			m_avg.SetDisplayAttributes("Average Results");
			m_avg.SaveSubsetMembership |= SaveSubset.Analysis;
			AddChild(m_avg);

			// Average count holds whole numbers from 2 to 10000.
			m_avgCount = new NumericCell(ISDB, "avgCount", 10, 10);
			m_avgCount.IntegerMode = true;
			m_avgCount.InitRange(2.0m,10000.0m);
			m_avgCount.InitIncrementPolicy(IncrementPolicySet.Shift1, IncrPolicy.add);
			m_avgCount.InitIncrementSize(IncrementPolicySet.Shift1, 1.0m);
			m_avgCount.InitIncrementPolicy(IncrementPolicySet.AllOther, IncrPolicy.add);
			m_avgCount.InitIncrementSize(IncrementPolicySet.AllOther, 10.0m);
			m_avgCount.SetDisplayAttributes("Average Count");
			m_avgCount.SaveSubsetMembership |= SaveSubset.Analysis;
			AddChild(m_avgCount);

            // The frequency scale group takes m_span, so span must already exist at this point.
            m_freqScale = new FrequencyScaleCells(ISDB, "obw", AnalysisParameters.MeasurementFrequency as NumericCell, m_span);
			AddChild(m_freqScale);

            m_vertScale = new PowerVerticalCells(ISDB, Analysis.ID);
			AddChild(m_vertScale);

			m_graph = new GraphCells(ISDB);
			AddChild(m_graph);

			// A single unsaved trace is created, and the collection below wraps it.
			m_traceParams = new TraceCells(ISDB, "traceP", "Trace", TraceSelection.Trace1, true, true);
			m_traceParams.Savable = false;
			AddChild(m_traceParams);

			m_traceParamCollection = new TraceParametersCollection(ISDB, new TraceCells[] { m_traceParams });
			AddChild(m_traceParamCollection);

			m_reset = new TriggerCell(ISDB, "reset");
			AddChild(m_reset);

			m_avgText = new StringCell( ISDB, "avgText", String.Empty, String.Empty );
			m_avgText.Savable = false;
			AddChild( m_avgText );
		}

		public override void CreateDependencies()
		{
			base.CreateDependencies();

			// Span and RBW depend on each other, so each update function checks which kind of
			// change happened on its source and acts only on specific change reasons.
			m_span.MakeDependentOn(m_measBW);
			m_span.MakeDependentOn(m_rbw);
			m_rbw.MakeDependentOn(m_measBW);
			// RBW depends on itself so that UpdateResolutionBandwidth runs when auto RBW is
			// switched off.
			m_rbw.MakeDependentOn(m_rbw);
			m_rbw.MakeDependentOn(m_span);
			m_vbw.MakeDependentOn(m_rbw);

            // A change to any of these cells, including the read-only span and the reset trigger,
            // counts as a settings change.
            AddParameterForSettingsChange(m_selectedResult);
            AddParameterForSettingsChange(m_measBW);
            AddParameterForSettingsChange(m_rbw);
            AddParameterForSettingsChange(m_percentPower);
            AddParameterForSettingsChange(m_xDBLevel);
            AddParameterForSettingsChange(m_maxHold);
            AddParameterForSettingsChange(m_avg);
            AddParameterForSettingsChange(m_avgCount);
            AddParameterForSettingsChange(m_span);
            AddParameterForSettingsChange(m_reset);
            AddParameterForSettingsChange(m_vbwEnable);
            AddParameterForSettingsChange(m_vbw);
        }

		protected override void Initialize()
		{
			base.Initialize();
			m_traceSpanRounder = new FormattedDecimalNumber();
			m_traceSpanRounder.RoundingMode = RoundMode.Significant;
			m_traceSpanRounder.NumberDigits = 2;
		}

		public double MaxRealtimeSpan
		{
			set
			{
				// Both minimums come from the analysis measurement bandwidth. The measurement
				// bandwidth maximum is the span maximum divided by about 1.1, so a value of 40e6
				// gives roughly 36.36e6 Hz.
				m_span.SetRange(this.AnalysisParameters.MeasurementBandwidth.Minimum, value);
				m_measBW.SetRange(this.AnalysisParameters.MeasurementBandwidth.Minimum, value / 1.1001100000000001d);
			}
		}

		public double MaxRBWToSpanRatio
		{
			get { return 0.25d; }
		}

		/// <summary>
		/// Multiplier applied to the GetSpan result before rounding.
		/// </summary>
		private const decimal s_spanBwRatio = 1.1M;

		void UpdateSpan(Cell _cell)
		{
			// if meas BW or RBW change then update the span
			if(ISDB.CellChangeReasonIncludes(m_measBW, ChangeReason.ValueChanged)
				|| ISDB.CellChangeReasonIncludes(m_rbw, ChangeReason.ValueChanged | ChangeReason.Autoset))
			{
				// For example, measurement bandwidth 10e6 with auto RBW 33333.33 gives GetSpan
				// 10166666.67, which times 1.1 is 11183333.33 and rounds to 11e6 at two
				// significant digits.
				decimal newSpan = m_traceSpanRounder.RoundNumber(GetSpan() * s_spanBwRatio);

				m_span.InternalSetValue(newSpan);
			}
		}

		void UpdateResolutionBandwidth(Cell _cell)
		{
			// When span is autoset, the RBW minimum follows span: spans up to 1 MHz allow 1 Hz,
			// spans up to 10 MHz allow 10 Hz, and larger spans allow 100 Hz. A span of 11e6, for
			// example, sets a 100 Hz minimum.
			if(ISDB.CellChangeReasonIncludes(m_span, ChangeReason.Autoset))
			{
				double tracepoint = m_span.Value;
				if (tracepoint <= 1e6)
				{
					m_rbw.SetMinimum(1);
				}
				else if (tracepoint <= 1e7)
				{
					m_rbw.SetMinimum(10);
				}
				else
				{
					m_rbw.SetMinimum(100);
				}
			}

			// Both a new measurement bandwidth and switching auto RBW off lead to SetAutoRBW,
			// which writes a value only while auto is on.
			if(ISDB.CellChangeReasonIncludes(m_measBW, ChangeReason.ValueChanged))
				SetAutoRBW();

			if(ISDB.CellChangeReasonIncludes(m_rbw, ChangeReason.AutosetDisable))
				SetAutoRBW();

			// A scale-manager change with a span maximum of at least 500 MHz lifts the RBW maximum
			// from 5 MHz to 1 GHz.
			if (ISDB.CellChangeReasonIncludes(m_span, ChangeReason.ScaleManager) && m_span.Maximum >= 500e6)
			{
				m_rbw.SetMaximum(1e9);
			}
		}

		void UpdateVideoBandwidth(Cell _cell)
		{
			if(ISDB.CellChangeReasonIncludes(m_rbw, ChangeReason.ValueChanged | ChangeReason.Autoset))
			{
				decimal rbw = m_rbw.ValueDecimal;
				// VBW ranges from RBW/10000 up to RBW, with a floor of 1 Hz. RBW 33333.33 gives
				// 3.33–33333.33 Hz, while RBW 1000 gives 1–1000 Hz.
				m_vbw.SetRangeDecimal(Math.Max(1.0m, rbw / 10000m), rbw);
                // VBW is set equal to RBW only while the database is defaulting. Otherwise its
                // current value is kept within the new range.
                if (ISDB.Defaulting)
                    m_vbw.ValueDecimal = rbw;
			}
		}

		/// <summary>
		/// This function controls the internal operation of the RBW parameter.
		/// </summary>
		private void SetAutoRBW()
		{
			if(m_rbw.Auto)
			{
				// Auto RBW is measurement bandwidth divided by 300, so 10 MHz gives 33333.33 Hz.
				// It is passed with the AllOther policy set, which for RBW is decade 1-2-5.
				decimal newrbw = m_measBW.ValueDecimal / 300m;
				m_rbw.InternalSetValue(newrbw, true, IncrementPolicySet.AllOther);
			}
		}

		private decimal GetSpan()
		{
			decimal rbw = m_rbw.ValueDecimal;
			// The base span is the larger of measurement bandwidth plus 5 RBW and 10 RBW. The
			// second term wins only when RBW exceeds measurement bandwidth/5: measurement
			// bandwidth 1e6 with RBW 500e3 gives max(3.5e6, 5e6) = 5e6.
			return Math.Max(m_measBW.ValueDecimal + (5.0m * rbw), 10.0m * rbw);
		}
    }
}
