/*
 * Builds the shared result cells of a signal-vs-time measurement: up to four waveform cells, one
 * per entry in the parameters' trace array, plus max and min values with their time locations and
 * a trigger position. Derived classes change how trace and scalar cells are made by overriding
 * CreateTraceCell and CreateScalarResultCell, and they add further cells in their own
 * CreateChildren overrides. Initialization is guarded by a null check, so it only takes effect
 * once the measurement information has been stored.
 */
using Zalrotor.RF.RSA;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.Lancer.PluginsShared;


namespace Zalrotor.RF.Lancer.Measurements
{
    public class SignalVsTimeResultCells : ResultCellsBase, ISignalVsTimeResults
    {
        protected AcquisitionTimeSpan m_timeSpan = AcquisitionTimeSpan.InvalidTimeSpan;
        //defaults to Trace1
        protected TraceSelection m_activeTrace = TraceSelection.Trace1;
        
        /// <summary>
        /// Trace cells two to four stay null when the parameters hold fewer traces, and the
        /// matching properties then return null.
        /// </summary>
        protected WaveformCell m_trace;
        protected WaveformCell m_trace2;
        protected WaveformCell m_trace3;
        protected WaveformCell m_trace4;

        protected ScalarResultCell m_max;
        protected ScalarResultCell m_min;

        protected ISignalVsTimeMeasurementInformation m_measInfo;

        private ScalarResultCell m_triggerPosition;
        private ScalarResultCell m_maxLocation;
        private ScalarResultCell m_minLocation;

        private ITraceParameters[] m_traceParameters;

        internal SignalVsTimeResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, ISignalVsTimeParameters parameters,
            ISignalVsTimeMeasurementInformation measInfo)
            : base(db, name, analysis)
        {
            m_measInfo = measInfo;
            // Only the array reference is kept, and its length decides how many trace cells
            // CreateChildren builds.
            m_traceParameters = parameters.GenericTraces.Traces;
            Initialize();
        }

        public IWaveformResult ResultTrace
        {
            get
            {
                return m_trace;
            }
        }

        public IScalarResult Max
        {
            get
            {
                return m_max;
            }
        }

        public IScalarResult MaxLocation
        {
            get
            {
                return m_maxLocation;
            }
        }

        public IScalarResult Min
        {
            get
            {
                return m_min;
            }
        }

        public IScalarResult MinLocation
        {
            get
            {
                return m_minLocation;
            }
        }
        
        public IScalarResult TriggerPosition
        {
            get
            {
                return m_triggerPosition;
            }
        }

        public IWaveformResult ResultTrace2
        {
            get
            {
                return m_trace2;
            }
        }

        public IWaveformResult ResultTrace3
        {
            get
            {
                return m_trace3;
            }
        }

        public IWaveformResult ResultTrace4
        {
            get
            {
                return m_trace4;
            }
        }

        /// <summary>
        /// The null check turns any Initialize call made before the constructor stores m_measInfo
        /// into a no-op, and the call at the end of the constructor then does the work.
        /// MagnitudeVsTimeResultCells adds a second guard of the same kind on its own field.
        /// </summary>
        protected override void Initialize()
        {
            if (null != m_measInfo)
            {
                base.Initialize();
            }
        }

        public override void CreateChildren()
        {
            base.CreateChildren();
            // Index 0 is read unconditionally, so the trace array must hold at least one entry.
            // For example, a three-entry array yields trace, trace2 and trace3 and leaves m_trace4
            // null.
            m_trace = CreateTraceCell("trace", m_traceParameters[0], m_measInfo.TraceInfo);
            AddChild(m_trace);
            if (m_traceParameters.Length >= 2)
            {
                m_trace2 = CreateTraceCell("trace2", m_traceParameters[1], m_measInfo.Trace2Info);
                AddChild(m_trace2);
            }
            if (m_traceParameters.Length >= 3)
            {
                m_trace3 = CreateTraceCell("trace3", m_traceParameters[2], m_measInfo.Trace3Info);
                AddChild(m_trace3);
            }
            if (m_traceParameters.Length >= 4)
            {
                m_trace4 = CreateTraceCell("trace4", m_traceParameters[3], m_measInfo.Trace4Info);
                AddChild(m_trace4);
            }

            m_max = CreateScalarResultCell("max", m_measInfo.MaxInfo);
            m_max.SetDisplayAttributes("Max Value");
            AddChild(m_max);

            // Locations are time values in seconds, displayed in microseconds with four decimals.
            m_maxLocation = new ScalarResultCell(ISDB, "maxLoc", UnitsType.s);
            m_maxLocation.SetDisplayAttributes(new DisplayAttributes(
                "Max Location", UnitsType.s, MetricPrefix.u, RoundMode.Decimal, 4));
            AddChild(m_maxLocation);

            m_min = CreateScalarResultCell("min", m_measInfo.MinInfo);
            m_min.SetDisplayAttributes("Min Value");
            AddChild(m_min);

            m_minLocation = new ScalarResultCell(ISDB, "minLoc", UnitsType.s);
            m_minLocation.SetDisplayAttributes(new DisplayAttributes(
                "Min Location", UnitsType.s, MetricPrefix.u, RoundMode.Decimal, 4));
            AddChild(m_minLocation);

            m_triggerPosition = new ScalarResultCell(ISDB, "triggerPos", UnitsType.s);
            // Don't Save TriggerPosition so that we don't look for it on recall.
            m_triggerPosition.Savable = false;
            AddChild(m_triggerPosition);
        }

        /// <summary>
        /// Y units are fixed to the result's base units, X values are displayed in microseconds
        /// with three decimals, and marker searches use the analysis markers.
        /// </summary>
        protected virtual WaveformCell CreateTraceCell(string name, ITraceParameters trace, ResultLimitInformation info)
        {
            ImplicitXWaveform waveform = new ImplicitXWaveform(0, false);            
            waveform.YUnitsInternal = info.ResultAttributes.BaseUnits;

            WaveformCell cell = new WaveformCell(ISDB, name, waveform, MarkerX.Time, 
                trace, info);
            cell.SetXDisplayAttributes(new DisplayAttributes(
                string.Empty, UnitsType.s, MetricPrefix.u, RoundMode.Decimal, 3));
            cell.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            return cell;
        }

        /// <summary>
        /// MagnitudeVsTimeResultCells overrides this to return power-unit cells. It is called for
        /// max, min and the derived classes' own scalars such as the average.
        /// </summary>
        protected virtual ScalarResultCell CreateScalarResultCell(string name, ResultLimitInformation info)
        {
            return new ScalarResultCell(ISDB, name, info);
        }
    }
}
