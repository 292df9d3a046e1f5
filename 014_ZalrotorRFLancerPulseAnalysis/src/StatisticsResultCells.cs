/*
 * Holds the result cells of the statistics measurement and implements IStatisticsResults.
 * CreateChildren builds the cells this class owns: the readout pulse numbers, the trend strings,
 * the reprocessed flag, a trend waveform over time, an FFT waveform over frequency, the trace
 * result type, an update counter and the trigger position. Train results, the per-pulse
 * collection, pulse count, time window and gap flag are forwarded from the measurement's own
 * results. A static constructor builds the display and limit information for the two waveforms.
 * The parameter cells passed in supply each waveform's trace parameters, so CreateChildren depends
 * on them.
 */
using System;
using System.Diagnostics;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PulseAnalysis{
    ///<summary>Results for Statistics pulse analysis.</summary>
    public class StatisticsResultCells :  PulseResultCellsBase,
                                          IStatisticsResults {
        /// <summary>
        /// Each index serves both as the slot in s_resultInfos and as the index given to that
        /// slot's ResultLimitInformation.
        /// </summary>
        private static readonly int Trace1Index = 0;
        private static readonly int Trace2Index = 1;
        /// <summary>
        /// Trend has no units and FFT is in watts; both are shown to 3 significant digits.
        /// </summary>
        private static readonly ResultLimitInformation[] s_resultInfos;

        private StringCell            m_resultvalue;
        private NumericCell           m_readoutPulseNumber;
        private NumericCell           m_zeroBasedReadoutPulseNumber;
        private StringCell            m_maxTrend;
        private StringCell            m_minTrend;
        private StringCell            m_avgTrend;
        private BooleanCell           m_resultsReprocessed;
        private WaveformCell          m_trace;
        private WaveformCell          m_traceFft;
        private EnumCell<PulseResultType> m_traceResultType;
        private StatisticsParameterCells      m_paramCells;
        /// <summary>
        /// Not part of IStatisticsResults; it is reachable only through the TraceUpdateCount
        /// property.
        /// </summary>
        private NumericCell           m_traceUpdateCount;
        private ScalarResultCell      m_triggerPulseNumber;

        internal StatisticsResultCells(
            InstrumentStateDatabase   db,
            string                    name,
            IAnalysis analysis,
            PulseMeasurement measurement,
            StatisticsParameterCells  paramCells)
            : base(db, name, analysis, measurement) 
        {
            // The parameter cells are stored before Initialize is called because the base
            // constructor has already run, and any earlier call would see m_paramCells as null.
            m_paramCells = paramCells;
            Initialize(); 
        }

        static StatisticsResultCells()
        {
            String id = PulseMeasurement.MeasId;
            s_resultInfos = new ResultLimitInformation[2];
            s_resultInfos[Trace1Index] = new ResultLimitInformation(id,
                string.Empty, Trace1Index, new DisplayAttributes("Trend", UnitsType.None, MetricPrefix.None, RoundMode.Significant, 3));
            s_resultInfos[Trace2Index] = new ResultLimitInformation(id,
                string.Empty, Trace2Index, new DisplayAttributes("FFT", UnitsType.W, MetricPrefix.None, RoundMode.Significant, 3));
        }

        internal static ResultLimitInformation[] ResultsInfo { 
            get { return null; }
        }

        /// <summary>
        /// This member and the others that read Measurement.Results return the measurement's shared
        /// cells, not cells owned here.
        /// </summary>
        public IPulseTrainResults TrainResults 
        {
            get { return Measurement.Results.TrainResults; }
        }

        //ISinglePulseResultCollection
        public ISinglePulseResultCollection SinglePulseResultsArray
        {
            get { return Measurement.Results.SinglePulseResultsArray; }
        }

        public INumericParameter TotalNumOfPulses
        {
            get { return Measurement.Results.TotalNumOfPulses; }
        }

        public INumericParameter ReadoutPulseNumber
        {
            get { return m_readoutPulseNumber; }
        }

        public INumericParameter ZeroBasedReadoutPulseNumber
        {
            get { return m_zeroBasedReadoutPulseNumber; }
        }

        /// <summary>
        /// MaxTrend, MinTrend and AvgTrend are not on IStatisticsResults, so callers need the
        /// concrete type.
        /// </summary>
        public IStringParameter MaxTrend
        {
            get { return m_maxTrend; }
        }

        public IStringParameter MinTrend
        {
            get { return m_minTrend; }
        }

        public IStringParameter AvgTrend
        {
            get { return m_avgTrend; }
        }
        
        public IBooleanParameter ResultsReprocessed
        {
            get { return m_resultsReprocessed; }
        }

        public IWaveformResult Trace
        {
            get { return m_trace; }
        }
        public IWaveformResult TraceFft
        {
            get { return m_traceFft; }
        }

        public IEnumParameter<PulseResultType> TraceResultType
        {
            get { return m_traceResultType; }
        }

        public INumericParameter TraceUpdateCount
        {
            get { return m_traceUpdateCount; }
        }

        public IScalarResult TriggerPosition 
        {
            // Backed by the cell named "trigPulseNum".
            get { return m_triggerPulseNumber; }
        }

        public IScalarResult AllPulsesTimeWindow
        {
            get { return Measurement.Results.AllPulsesTimeWindow; }
        }

        public IBooleanParameter SelectedPulseGap
        {
            get { return Measurement.Results.SelectedPulseGap; }
        }

        protected override void Initialize()
        {
            //The base also requests the pulse train result limits. Don't want that.
            if (m_paramCells != null) //So don't call the base for the class instance that actually gets Saved to file.
                base.Initialize();
        }

        public override void CreateChildren() 
        {
            // The base children are created first, then the statistics cells are added after them.
            base.CreateChildren();
            
            // The result type starts at PpFreq and is not saved, so each session starts at PpFreq.
            m_traceResultType     = new EnumCell<PulseResultType>(ISDB,
                "traceResultType",    PulseResultType.PpFreq, PulseResultType.PpFreq);

            m_traceResultType     .SetDisplayAttributes("Result");
            m_traceResultType     .Savable = false;
            AddChild(m_traceResultType);

            m_resultvalue               = new StringCell(ISDB, "resultValue", "---", "---");
            m_resultvalue              .Savable = false;
            m_resultvalue              .SetDisplayAttributes("Result Value");
            AddChild(m_resultvalue);

            m_readoutPulseNumber        = new NumericCell(ISDB, "readoutPulseNumber", 0, 0);
            m_readoutPulseNumber        .IntegerMode = true;
            m_readoutPulseNumber        .Savable = false;
            m_readoutPulseNumber        .SetDisplayAttributes("Readout Pulse Number");
            AddChild(m_readoutPulseNumber);

            m_zeroBasedReadoutPulseNumber               = new NumericCell(ISDB, "zeroBasedReadoutPulseNumber", 0, 0);
            m_zeroBasedReadoutPulseNumber               .IntegerMode = true;
            m_zeroBasedReadoutPulseNumber               .Savable = false;
            m_zeroBasedReadoutPulseNumber               .SetDisplayAttributes("Zero Based Readout Pulse Number");
            AddChild(m_zeroBasedReadoutPulseNumber);

            m_maxTrend            = new StringCell(ISDB, "maxTrend", "---", "---");
            m_maxTrend            .SetDisplayAttributes("Max");
            m_maxTrend            .Savable = false;
            AddChild(m_maxTrend);

            m_minTrend            = new StringCell(ISDB, "minTrend", "---", "---");
            m_minTrend            .SetDisplayAttributes("Min");
            m_minTrend            .Savable = false;
            AddChild(m_minTrend);

            m_avgTrend            = new StringCell(ISDB, "avgTrend", "---", "---");
            m_avgTrend            .SetDisplayAttributes("Avg");
            m_avgTrend            .Savable = false;
            AddChild(m_avgTrend);

            // StatisticsFftPlot subscribes to this cell through ResultsReprocessed and repaints
            // when it notifies; the cell is neither saved nor touchable and is marked
            // AlwaysChanged.
            m_resultsReprocessed  = new BooleanCell(ISDB, "resultsReprocessed", false, false);
            m_resultsReprocessed.Savable = false;
            m_resultsReprocessed.Touchable = false;
            m_resultsReprocessed.AlwaysChanged = true;
            AddChild(m_resultsReprocessed);

            ImplicitXWaveform waveform = new ImplicitXWaveform(0, false);
            waveform.YUnitsInternal = UnitsType.None;
            // m_paramCells.Traces is dereferenced here, so this step needs non-null parameter
            // cells.
            m_trace = new WaveformCell(ISDB,
                "trace", waveform, MarkerX.Time, m_paramCells.Traces.Trace,
                s_resultInfos[Trace1Index]);
            m_trace.SetXDisplayAttributes(new DisplayAttributes(string.Empty));
            m_trace.SetYDisplayAttributes(s_resultInfos[Trace1Index].ResultAttributes);
            // Each waveform gets its own feature search over the analysis markers.
            m_trace.SearchHelper         = new BasicFeatureSearch(AnalysisParameters.Markers);
            AddChild(m_trace);

            ImplicitXWaveform waveformFft = new ImplicitXWaveform(0, false);
            waveformFft.YUnitsInternal = UnitsType.None;
            // The FFT waveform uses the frequency marker domain, while the trend waveform above
            // uses time.
            m_traceFft = new WaveformCell(ISDB,
                "traceFft", waveformFft, MarkerX.Frequency,
                m_paramCells.Traces.TraceFft, s_resultInfos[Trace2Index]);
            // The x axis is given 3 significant digits and default units; the trend trace's x
            // attributes set only an empty label.
            m_traceFft.SetXDisplayAttributes(new DisplayAttributes(string.Empty, default(UnitsType), MetricPrefix.None, RoundMode.Significant, 3));
            m_traceFft.SetYDisplayAttributes(s_resultInfos[Trace2Index].ResultAttributes);
            m_traceFft.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            AddChild(m_traceFft);

            m_traceUpdateCount              = new NumericCell(ISDB, "traceUpdateCount", 0, 0);
            m_traceUpdateCount              .IntegerMode = true;
            m_traceUpdateCount              .Savable = false;
            AddChild(m_traceUpdateCount);

            // The cast picks the constructor overload that takes ResultLimitInformation, since a
            // bare null would not identify one.
            m_triggerPulseNumber     = new ScalarResultCell(ISDB,
                "trigPulseNum", (ResultLimitInformation)null);

            m_triggerPulseNumber     .Savable = false;
            AddChild(m_triggerPulseNumber);
        }

    }

}
