/*
 * Builds and exposes the parameter cells for a magnitude-versus-time measurement: vertical scale
 * cells, four traces (the fourth is a math trace built from left and right operands), a bandwidth
 * method, requested and actual time-domain bandwidth, and a trigger-level-line toggle.
 * CreateChildren must run before CreateDependencies, because the latter registers the cells the
 * former created for settings-change tracking. On each Update, a change in analysis power units
 * recomputes whether the math trace is valid. Results arrive through ResultCells and are handed to
 * the vertical cells. Assigning SourceSettings links the requested time-domain bandwidth to the
 * source's trigger setting.
 */
using System;

using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.Measurements
{
	public class MagnitudeVsTimeParameterCells : SignalVsTimeParameterCells, IMagnitudeVsTimeParameters
	{
		private PowerVerticalCells m_magnitudeVerticalCells;
		private MagnitudeVsTimeTracesCells m_magnitudeTraceCells;
		private TraceParametersCollection m_magnitudeTraceParameters;
		private EnumCell<BandwidthMethodType> m_bandwidthMethod;
		private NumericCell m_timeDomainBW;
		/// <summary>
		/// Read-only display of the bandwidth actually in use. It is neither touchable nor
		/// defaultable, so user edits and resets leave it alone.
		/// </summary>
		private NumericCell m_actualTimeDomainBW;
		/// <summary>
		/// Not created here. It refers to the analysis-wide measurement bandwidth cell, and the
		/// as-cast leaves it null if that cell is not a NumericCell.
		/// </summary>
		private NumericCell m_measurementBandwidth;
        private BooleanCell m_showTriggerLevel;
		/// <summary>
		/// Stays null until SourceSettings is assigned.
		/// </summary>
		private IRFInputSourceSettings m_irfss;


		/// <summary>
		/// Public constructor.
		/// </summary>

		public MagnitudeVsTimeParameterCells(InstrumentStateDatabase db, string name,
			IAnalysis analysis, ISignalVsTimeMeasurementInformation measurement)
			: base(db, name, analysis, measurement)
		{
		}

		/// <summary>
		/// Implemented to provide traces for the "generic" version of MagnitudeVsTimeParameterCells.
		/// </summary>
		public override ITraceParametersCollection GenericTraces
		{
			get { return this.m_magnitudeTraceParameters; }
		}

		/// <summary>
		/// Create all the children.  
		/// </summary>

		public override void CreateChildren()
		{
			//Create children of base class
			base.CreateChildren();

			m_magnitudeVerticalCells = new PowerVerticalCells(ISDB, "magnitudeVertParams", Analysis.ID);
			AddChild(m_magnitudeVerticalCells);
			
			// Span is both the default and the initial value. The Measurement flag is OR'd in, so
			// the setting is saved with the measurement without dropping any subset it already
			// belongs to.
			m_bandwidthMethod = new EnumCell<BandwidthMethodType>(ISDB, "bandwidthMethod", BandwidthMethodType.Span, BandwidthMethodType.Span);
			m_bandwidthMethod.SetDisplayAttributes("Bandwidth Method");
			m_bandwidthMethod.SaveSubsetMembership |= SaveSubset.Measurement;
			AddChild(m_bandwidthMethod);

            m_showTriggerLevel = new BooleanCell(ISDB, "showTriggerLevel", true, true);
            m_showTriggerLevel.SetDisplayAttributes("Show Trigger Level Line");
			AddChild(m_showTriggerLevel);
			
            m_measurementBandwidth = AnalysisParameters.MeasurementBandwidth as NumericCell;

            // Both the default and the initial value are 20 MHz, displayed in Hz to three
            // significant digits.
            m_timeDomainBW = new NumericCell(ISDB, "timeDomainBW", 20000000m, 20000000m);
			m_timeDomainBW.InitIncrementPolicy(IncrementPolicySet.SetType_Absolute, IncrPolicy.PolicyType_ChangeUnitsUpFromBaseUnits);
			m_timeDomainBW.InitIncrementPolicy(IncrementPolicySet.SetType_Relative, IncrPolicy.PolicyType_RangeRelative);
			m_timeDomainBW.InitIncrementSize(IncrementPolicySet.SetType_Relative, 1m);
			m_timeDomainBW.SetDisplayAttributes(new DisplayAttributes("Time Domain Bandwidth", UnitsType.Hz,
				MetricPrefix.None, RoundMode.Significant, 3));
			m_timeDomainBW.SaveSubsetMembership |= SaveSubset.Measurement;
			AddChild(m_timeDomainBW);

			m_actualTimeDomainBW = new NumericCell(ISDB, "tdwActual", 0, 0, UnitsType.Hz);
			m_actualTimeDomainBW.SetDisplayAttributes(new DisplayAttributes("Actual TDBW", UnitsType.Hz,
				MetricPrefix.None, RoundMode.Significant, 4));
			m_timeDomainBW.SaveSubsetMembership = SaveSubset.Measurement;
			m_actualTimeDomainBW.Touchable = false;
			m_actualTimeDomainBW.Defaultable = false;
			AddChild(m_actualTimeDomainBW);

			
			// The trace cells must exist before SetMathTraceValidity runs, because that method
			// reaches Trace4 through the Traces property, which returns this field.
			m_magnitudeTraceCells = new MagnitudeVsTimeTracesCells(ISDB, "magnitudeVsTimeTraceParams", this.MeasurementInfo);
			m_magnitudeTraceCells.SaveSubsetMembership |= SaveSubset.Measurement;
			AddChild(m_magnitudeTraceCells);

			//Do this only once, in CreateChildren, not CreateDependencies.
			SetMathTraceValidity();
			m_magnitudeTraceParameters = new TraceParametersCollection(ISDB, m_magnitudeTraceCells.Traces);
			AddChild(m_magnitudeTraceParameters);
		}


		/// <summary>
		/// Create any dependencies needed for the contained cells.  
		/// </summary>

		public override void CreateDependencies()
		{
			base.CreateDependencies();

            // GenericTraces returns the collection built in CreateChildren, so this line requires
            // CreateChildren to have run first.
            m_magnitudeVerticalCells.ResultParameters = GenericTraces.Traces;

			//Settings that need a screen reset.

			AddParameterForSettingsChange(m_magnitudeTraceCells.Trace1.MultiTraceProcessing);
			// Changing processing, trace count or detection on any of the first three traces
			// forces a screen reset.
			AddParameterForSettingsChange(m_magnitudeTraceCells.Trace1.NumberOfProcessedTraces);
			AddParameterForSettingsChange(m_magnitudeTraceCells.Trace1.Detection);

			AddParameterForSettingsChange(m_magnitudeTraceCells.Trace2.MultiTraceProcessing);
			AddParameterForSettingsChange(m_magnitudeTraceCells.Trace2.NumberOfProcessedTraces);
			AddParameterForSettingsChange(m_magnitudeTraceCells.Trace2.Detection);

			AddParameterForSettingsChange(m_magnitudeTraceCells.Trace3.MultiTraceProcessing);
			AddParameterForSettingsChange(m_magnitudeTraceCells.Trace3.NumberOfProcessedTraces);
			AddParameterForSettingsChange(m_magnitudeTraceCells.Trace3.Detection);

			// The math trace is tracked through its operands instead of processing settings.
			AddParameterForSettingsChange(m_magnitudeTraceCells.Trace4.LeftOperand);
			AddParameterForSettingsChange(m_magnitudeTraceCells.Trace4.RightOperand);
			
			AddParameterForSettingsChange(m_timeDomainBW);
			AddParameterForSettingsChange(m_bandwidthMethod);

			AddParameterForSettingsChange(AnalysisParameters.PowerUnits);
			// Makes this cell's Update run when power units change, which is where math-trace
			// validity is recomputed.
			MakeDependentOn(AnalysisParameters.PowerUnits);//to handle invalidation & validation of math traces
		}

		/// <summary>
		/// Implementation of IDefaultable interface.
		/// </summary>

		public override void MakeDefaultCurrent()
		{
			// Only when defaultable, the requested bandwidth is put back to its 20 MHz default
			// through InternalSetValue before the base class defaults everything else.
			if (Defaultable)
			{
				m_timeDomainBW.InternalSetValue(m_timeDomainBW.DefaultValueDecimal);
			}
			base.MakeDefaultCurrent();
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
				// Result traces one to four are passed in that order.
				SetResults(new IWaveformResult[] {value.ResultTrace, value.ResultTrace2, value.ResultTrace3, value.ResultTrace4});
			}
		}

		protected override void SetResults(IWaveformResult[] results)
		{
			// Results are routed to the vertical cells, which already hold the same traces as
			// ResultParameters from CreateDependencies.
			m_magnitudeVerticalCells.Results = results;
		}

		public override string SaveTraceFileExtension
		{
			get
			{
				// While the math trace is active, saves use the math extension instead of the base
				// one.
				if(m_magnitudeTraceCells.Trace4.Active.Value)
				{
					return MeasurementInfo.MathSaveTraceFileExtension;
				}	
				return base.SaveTraceFileExtension;
			}
		}

		public override string RecallTraceFileExtension
		{
			get
			{
				// Same rule as for saving: an active Trace4 means recall also uses the math
				// extension.
				if(m_magnitudeTraceCells.Trace4.Active.Value)
				{
					return MeasurementInfo.MathSaveTraceFileExtension;
				}
				return base.RecallTraceFileExtension;
			}
		}

        public override void Update()
        {
            // Validity is recomputed only when the power units' value itself changed, not on other
            // update reasons.
            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.PowerUnits, ChangeReason.Value))
            {
                SetMathTraceValidity();
            }

            base.Update();
        }

		/// <summary>
		/// Math traces are valid only when power units are displayed in log scale
		/// </summary>
		private void SetMathTraceValidity()
		{
			// Log power units make the math trace valid and linear ones make it invalid, as
			// decided by PowerUnitsFormatHelper.LogScale.
			AnalysisPowerUnits powerUnits = this.AnalysisParameters.PowerUnits.Value;
			bool powerUnitsAreLog = PowerUnitsFormatHelper.LogScale(powerUnits);
			
			Traces.Trace4.Valid.Value = powerUnitsAreLog;
		}

		public override INumericParameter BottomOfGraph
		{
			get {return m_magnitudeVerticalCells.BottomOfGraphCell;}
		}
		
		public override INumericParameter TopOfGraph
		{
			get {return m_magnitudeVerticalCells.TopOfGraphCell;} 
		}

		public override INumericParameter VerticalScale
		{
			get {return m_magnitudeVerticalCells.ScaleCell;}
		}

		public override INumericParameter VerticalOffset
		{
			// There is no vertical offset cell in this measurement, so callers get null.
			get{return null;}
		}

		public override IBooleanParameter VerticalAutoScale
		{
			get {return m_magnitudeVerticalCells.AutoScaleCell;}
		}

		public override IAxisWindow VerticalAxisWindow
		{
			get {return m_magnitudeVerticalCells.VerticalAxisWindow;}
		}

		public INumericParameter ReferenceLevel
		{
			get {return m_magnitudeVerticalCells.ReferenceLevelCell;}
		}

		public IEnumParameter<AnalysisPowerUnits> PowerUnits
		{
			get {return m_magnitudeVerticalCells.AnalysisPowerUnitsCell;}
		}

		public IBooleanParameter VerticalResetScale
		{
			get {return m_magnitudeVerticalCells.ResetScaleCell;}
		}

		public INumericParameter dBPerDiv
		{
			get	{return m_magnitudeVerticalCells.dBperDivCell;}
		}


		///////////  IMagnitudeVsTimeParameters, ISignalVsTimeparameters properties  //////////////

		public override ISignalVsTimeTraceParameters TraceParams
		{
			// Magnitude traces are exposed through Traces, so the single-trace accessor returns
			// null.
			get{return null;}
		}

		public IMagnitudeVsTimeTraces Traces
		{
			get{return this.m_magnitudeTraceCells;}
		}

		public IEnumParameter<BandwidthMethodType> BandwidthMethod
		{
			get{return this.m_bandwidthMethod;}
		}

		public INumericParameter TimeDomainBW
		{
			get{ return this.m_timeDomainBW;}
		}

		public INumericParameter ActualTimeDomainBW
		{
			get{ return this.m_actualTimeDomainBW;}
		}

		public INumericParameterEx MeasurementBandwidth
		{
			get { return this.m_measurementBandwidth;}
		}

        public IBooleanParameter ShowTriggerLevel
        {
            get { return this.m_showTriggerLevel; }
        }

		public IRFInputSourceSettings SourceSettings
		{
			get{ return this.m_irfss; }
			set
			{ 
				this.m_irfss = value; 
				// The link is built from the trigger settings of the assigned source. The source's
				// requested-TDBW setting is the other side of the link.
				SetSourcesTimeDomainBW(m_irfss.TriggerSettings.PowerRequestedTDBWSetting);
			}
			
		}

		private void SetSourcesTimeDomainBW(INumericSetting tdbw)
		{
			// When the source has no requested-TDBW setting, no link is made and the local
			// bandwidth cell stands alone.
			if(null != tdbw)
			{
				// two way link with source
				LinkCell linkCellIn = new LinkCell(ISDB, "tdbwLinkIn", m_timeDomainBW, tdbw, LinkCell.TrackWhat.ValueAndIsLocked);
				// Two link cells with the two bandwidth cells swapped between them: one tracks
				// value and lock state, the other only the value, so a change on either side
				// reaches the other.
				LinkCell linkCellOut = new LinkCell(ISDB, "tdbwLinkOut", tdbw as INumericParameter, m_timeDomainBW, LinkCell.TrackWhat.Value);					
				AddChild(linkCellIn);
				AddChild(linkCellOut);
			}
		}

	}

}
