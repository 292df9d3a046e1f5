/*
 * Creates and holds the result cells of the spectrum analyzer measurement: three power traces, a
 * unitless math trace, a shared fifth trace and two scalar results, exposed through
 * ISpectrumAnalyzerResults. CreateChildren builds the cells from the trace parameters,
 * CreateDependencies ties traces 1, 2, 3 and 5 to the span parameter, and Dispose removes the
 * links placed on the shared fifth trace. Base initialization runs only when parameter cells were
 * supplied. Segment bounds are read and written with interlocked operations so each 64-bit access
 * is atomic.
 */
using System;
using System.Xml.Serialization;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{    
    /// <summary>
    /// Contains the results cells for Spectrum Analyzer measurement.
    /// </summary>
    public class SpectrumAnalyzerResultCells : ResultCellsBase, ISpectrumAnalyzerResults
    {
        #region Constructors

        /// <summary>
        /// Initialize an instance of SpectrumAnalyzerResults
        /// </summary>
        internal SpectrumAnalyzerResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis,
            SpectrumAnalyzerParameterCells paramCells, MeasurementsSharedCells sharedCells)
            : base(db, name, analysis)
        {
            // Both fields are set before Initialize, whose guard reads m_parameters.
            m_parameters = paramCells;
            m_sharedCells = sharedCells;
            Initialize();
        }

        #endregion

        #region ISpectrumAnalyzerResults Members

        public IWaveformResult Trace1
        {
            get { return m_trace1; }
        }

        public IWaveformResult Trace2
        {
            get { return m_trace2; }
        }

        public IWaveformResult Trace3
        {
            get { return m_trace3; }
        }

        public IWaveformResult Trace4
        {
            get { return m_trace4; }
        }

        public IWaveformResult Trace5
        {
            get { return m_trace5; }
        }

        public IScalarResult NoiseMarkerCorrection
        {
            get { return m_noiseMarkerOffset; }
        }

        public IScalarResult ActualResolutionBandwidth
        {
            get { return m_actualRbw; }
        }
       
        public long SegmentStart
        {
            // Interlocked keeps the 64-bit read and write atomic even in a 32-bit process, where a
            // plain long access can be split in two.
            get { return System.Threading.Interlocked.Read(ref this.segmentStart); }
            set { System.Threading.Interlocked.Exchange(ref this.segmentStart, value); }
        }
        
        public long SegmentStop 
        {
            get { return System.Threading.Interlocked.Read(ref this.segmentStop); }
            set { System.Threading.Interlocked.Exchange(ref this.segmentStop, value); }
        }

        #endregion

        protected override void Initialize()
        {
            // Without parameter cells the base initialization is skipped entirely.
            if (m_parameters != null)
            {
                base.Initialize();
            }
        }

       

        public override void CreateChildren()
        {
            base.CreateChildren();
            // Each limit-bearing trace takes the next result index: trace1 gets 0, trace2 1,
            // trace3 2 and the math trace 3; trace5 gets none here.
            int currentResultIndex = 0;

            m_trace1 = CreateTraceCell("trace1", m_parameters.Traces.Trace1, currentResultIndex++);
            AddChild(m_trace1);

            m_trace2 = CreateTraceCell("trace2", m_parameters.Traces.Trace2, currentResultIndex++);
            AddChild(m_trace2);

            m_trace3 = CreateTraceCell("trace3", m_parameters.Traces.Trace3, currentResultIndex++);
            AddChild(m_trace3);

            // The math trace is unitless, so it gets a -100 to 100 Y range with a 0 reference
            // instead of the dBm setup from CreateTraceCell, and a plain WaveformCell with fixed Y
            // units.
            DisplayAttributes mathDa = new DisplayAttributes(m_parameters.Traces.Trace4.ShortDescription, UnitsType.None, MetricPrefix.None, RoundMode.Fixed, -2);
            ArrayResultDomain mathXAxis = new ArrayResultDomain(DomainAxis.X, "Frequency", UnitsType.Hz, 0, 100e9, MetricPrefix.Auto, RoundMode.None, 0, ReferencePosition.Left);
            ArrayResultDomain mathYAxis = new ArrayResultDomain(DomainAxis.Y, "Power", UnitsType.None, -100, 100, MetricPrefix.None, RoundMode.Significant, 2, ReferencePosition.Right);
            DisplayAttributes mathLimitDa = new DisplayAttributes("Math Trace", UnitsType.None, MetricPrefix.None, RoundMode.Decimal, 0);

            ResultLimitInformation mathLimits = new ResultLimitInformation(SpectrumAnalyzerMeasurement.MeasId, SpectrumAnalyzerMeasurement.DisplayName, currentResultIndex++, mathLimitDa, ArrayLimitType.TraceSpecific, mathYAxis.MinimumValue, mathYAxis.MaximumValue, 0, new ArrayResultDomain[] { mathXAxis, mathYAxis });
            ImplicitXSpectrumWaveform traceMath = new ImplicitXSpectrumWaveform(0, false);
            traceMath.YUnitsInternal = UnitsType.None;
            traceMath.XUnitsInternal = UnitsType.Hz;

            m_trace4 = new WaveformCell(ISDB, "trace4", traceMath, MarkerX.Frequency, m_parameters.Traces.Trace4, mathLimits);            
            m_trace4.SetXDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.Hz, MetricPrefix.Auto, RoundMode.None, 0));
            m_trace4.SetYNumericDisplayAttributes(mathDa.BaseUnits, mathDa.UnitsPrefix, mathDa.RoundingMode, mathDa.NumberRoundingDigits);
            m_trace4.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            AddChild(m_trace4);

            // Trace5 is not created here but taken from the shared cells; it receives this
            // measurement's trace-5 parameters and is attached through AddChildNotParent rather
            // than AddChild.
            m_trace5 = m_sharedCells.SpecanResultCells.SelectedSpectrogramTrace;
            m_trace5.TraceParameters = m_parameters.Traces.Trace5;
            AddChildNotParent(m_trace5);

            m_noiseMarkerOffset = new ScalarResultCell(ISDB, "noiseOffset", UnitsType.None);
            m_noiseMarkerOffset.SetDisplayAttributes("Noise Marker Offset");
            AddChild(m_noiseMarkerOffset);

            m_actualRbw = new ScalarResultCell(ISDB, "actualRBW");
            m_actualRbw.SetDisplayAttributes("Actual RBW");
            AddChild(m_actualRbw);
        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();                     

            // Traces 1, 2, 3 and 5 depend on the span parameter; the math trace has no span
            // dependency.
            m_trace1.MakeDependentOn(m_parameters.Span);
            m_trace2.MakeDependentOn(m_parameters.Span);
            m_trace3.MakeDependentOn(m_parameters.Span);
            m_trace5.MakeDependentOn(m_parameters.Span);
        }

        public override void Dispose()
        {
            // Changes to the shared trace5 are grouped in one implicit transaction before base
            // disposal: its span dependency is removed and its trace parameters and update
            // function are cleared.
            using (ISDB.BeginImplicitTransaction())
            {
                // m_trace5 is null if CreateChildren has not run.
                if (m_trace5 != null)
                {
                    m_trace5.RemoveDependencyOn(m_parameters.Span);
                    m_trace5.TraceParameters = null;
                    m_trace5.UpdateFunction = null;
                }
            }

            base.Dispose();
        }

        #region Private Methods

        #region Trace Utilities

        /// <summary>
        /// Builds one power trace: limits span 0 to 100e9 Hz on X and -170 to 100 dBm on Y, the
        /// waveform starts in dBm with an AmplitudeConverter for dynamic Y units, and the cell is
        /// given AnalysisParameters.PowerUnits.
        /// </summary>
        private PowerWaveformCell CreateTraceCell(string name, ITraceParameters trace, int resultIndex)
        {
            DisplayAttributes traceDa = new DisplayAttributes(trace.ShortDescription, UnitsType.dBm, MetricPrefix.None,
                                                       RoundMode.Decimal, 0);
            ArrayResultDomain traceXAxis = new ArrayResultDomain(DomainAxis.X, "Frequency", UnitsType.Hz, 0, 100e9,
                                            MetricPrefix.Auto, RoundMode.None, 0, ReferencePosition.Left);
            ArrayResultDomain traceYAxis = new ArrayResultDomain(DomainAxis.Y, "Power", UnitsType.dBm, -170.0, 100.0, MetricPrefix.None,
                                            RoundMode.Significant, 2, ReferencePosition.Right);

            ResultLimitInformation traceLimitInformation = new ResultLimitInformation(
                SpectrumAnalyzerMeasurement.MeasId, //measurementId
                SpectrumAnalyzerMeasurement.DisplayName, //measurementName
                resultIndex, // resultIndex
                traceDa, // Display attributes 
                ArrayLimitType.TraceSpecific, // limitType
                traceYAxis.MinimumValue, // arrayMin
                traceYAxis.MaximumValue, // arrayMax
                -20, // reference
                new ArrayResultDomain[] { traceXAxis, traceYAxis });

            ImplicitXSpectrumWaveform traceWaveform = new ImplicitXSpectrumWaveform(0, false);
            traceWaveform.InitializeDynamicYUnits(new AmplitudeConverter(), UnitsType.dBm);
            traceWaveform.XUnitsInternal = UnitsType.Hz;

            PowerWaveformCell returnVal = new PowerWaveformCell(AnalysisParameters.PowerUnits,
                ISDB, name, traceWaveform, MarkerX.Frequency, trace, traceLimitInformation);
            returnVal.SetXDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.Hz, MetricPrefix.Auto, RoundMode.None, 0));
            
            returnVal.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);

            return returnVal;
        }
                
        #endregion
        #endregion

        #region Private State

        ISpectrumAnalyzerParameters m_parameters;
        MeasurementsSharedCells m_sharedCells;
        PowerWaveformCell m_trace1;
        PowerWaveformCell m_trace2;
        PowerWaveformCell m_trace3;
        WaveformCell m_trace4;
        PowerWaveformCell m_trace5;
        ScalarResultCell m_noiseMarkerOffset;
        ScalarResultCell m_actualRbw;
        private long segmentStart;
        private long segmentStop;
        #endregion
    }
}
