/*
 * Groups the parameter and result cells of a pulse measurement's results table, and builds the
 * cells behind the pulse trace result. ResultsTableCells creates both holders from the same name,
 * analysis and measurement, using the database from the system interface, and disposes both
 * together. PulseTraceResultCells creates its child cells in CreateChildren, then makes the trace
 * depend on the trace parameters' result type in CreateDependencies. Its trace Y units follow that
 * result type: degrees for phase results, Hz for frequency results, dynamic amplitude units
 * otherwise. Several of its result properties simply forward to the measurement's own results.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class ResultsTableCells : IDisposable
    {

        #region Members

        private ResultsTableParameterCells m_paramCells;
        private ResultsTableResultCells m_resultCells;

        #endregion

        #region Construction

        /// <summary>
        /// Constructs a new object
        /// </summary>
        /// <param name="sys">The system interface.</param>
        /// <param name="db"> A reference to the instrument state database.</param>
        /// <param name="analysis">The analysis interface.</param>
        /// <param name="name">The name of this class.</param>
        /// <param name="measurement">pulse measurement class</param>
        public ResultsTableCells(IRSASystem sys, InstrumentStateDatabase db, IAnalysis analysis, String name, PulseMeasurement measurement)
        {
            // Both holders take the database from sys.ISDB through an 'as' cast, so they get null
            // if that object is not an InstrumentStateDatabase.
            m_paramCells = new ResultsTableParameterCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement);
            m_resultCells = new ResultsTableResultCells(sys.ISDB as InstrumentStateDatabase, name, analysis, measurement);
        }

        #endregion

        #region Properties

        public ResultsTableParameterCells ParameterCells
        {
            get { return m_paramCells; }
        }

        public ResultsTableResultCells ResultCells
        {
            get { return m_resultCells; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each holder is null-checked separately, so a missing one does not stop the other from
        /// being disposed.
        /// </summary>
        public void Dispose()
        {
            if (m_paramCells != null)
            {
                m_paramCells.Dispose();
            }

            if (m_resultCells != null)
            {
                m_resultCells.Dispose();
            }
        }

        #endregion

    }

    /// <summary>
    /// Trace results for the pulse measurement. The constructor requires the trace parameter cells,
    /// because the trace cell and its dependency are built from them.
    /// </summary>
    public class PulseTraceResultCells : PulseResultCellsBase, IPulseTraceResults
    {

        #region Members

        /// <summary>
        /// Slot of the single entry in s_resultInfos. The same value is also passed to
        /// ResultLimitInformation as its trace index.
        /// </summary>
        private static int Trace1Index = 0;

        /// <summary>
        /// Shared by every instance and filled once by the static constructor.
        /// </summary>
        private static ResultLimitInformation[] s_resultInfos;

        private BooleanCell m_resultsReprocessed;
        private PulseTraceWaveformCell m_trace;
        private EnumCell<PulseResultType>  m_traceResultType;
        private NumericCell m_zeroBasedTracePulseNumber;
        private PulseTraceParameterCells m_paramCells;
        private NumericCell m_traceUpdateCount;

        #endregion

        #region Construction

        /// <summary>
        /// Constructs a new object
        /// </summary>
        /// <param name="db"> A reference to the instrument state database.</param>
        /// <param name="name">The name of this class.</param>
        /// <param name="analysis">The analysis interface.</param>
        /// <param name="measurement">pulse measurement class</param>
        /// <param name="paramCells">pulse trace param cell holder</param>
        internal PulseTraceResultCells(InstrumentStateDatabase db, String name,
            IAnalysis analysis, PulseMeasurement measurement, PulseTraceParameterCells paramCells)
            : base(db, name, analysis, measurement)
        {
            m_paramCells = paramCells;
            // The base constructor has already called this virtual Initialize before m_paramCells
            // was assigned. That first call skipped base.Initialize because the field was still
            // null. This second call is the one that actually runs it.
            Initialize();
        }

        /// <summary>
        /// Builds the single result description: labelled with the measurement id, shown as
        /// amplitude in dBm with 3 significant digits.
        /// </summary>
        static PulseTraceResultCells()
        {
            string resultLabel = PulseMeasurement.MeasId;

            s_resultInfos = new ResultLimitInformation[1];

            // Trace1
            DisplayAttributes d = new DisplayAttributes("Amplitude", UnitsType.dBm, MetricPrefix.None, (RoundMode.Significant), 3);
            s_resultInfos[Trace1Index] = new ResultLimitInformation(resultLabel, String.Empty, Trace1Index, d);
        }

        #endregion

        #region Properties

        internal static ResultLimitInformation[] ResultsInfo
        {
            get
            {
                return s_resultInfos;
            }
        }
        #region IPulseTraceResults Members

        public IPulseTrainResults TrainResults
        {
            get { return this.Measurement.Results.TrainResults; }
        }

        public ISinglePulseResultCollection SinglePulseResultsArray
        {
            get { return this.Measurement.Results.SinglePulseResultsArray; }
        }

        public INumericParameter TotalNumOfPulses
        {
            get { return this.Measurement.Results.TotalNumOfPulses; }
        }

        public IBooleanParameter ResultsReprocessed
        {
            get { return m_resultsReprocessed; }
        }

        public IWaveformResult Trace
        {
            get { return m_trace; }
        }

        /// <summary>
        /// Pulse Trace Result Type: PulseResultType
        /// </summary>
        public IEnumParameter<PulseResultType> TraceResultType
        {
            get { return m_traceResultType; }
        }

        public INumericParameter ZeroBasedTracePulseNumber
        {
            get { return m_zeroBasedTracePulseNumber; }
        }

        public INumericParameter TraceUpdateCount
        {
            get { return m_traceUpdateCount; }
        }

        public IScalarResult TriggerPosition
        {
            get { return this.Measurement.Results.TriggerPosition; }
        }

        public IBooleanParameter SelectedPulseGap
        {
            get { return this.Measurement.Results.SelectedPulseGap; }
        }

        #endregion
        #endregion

        #region Methods

        protected override void Initialize()
        {
            // This guard lets the early call from the base constructor do nothing, so no children
            // are created before the parameter cells are known.
            if (m_paramCells != null)
            {
                base.Initialize();
            }
        }

        #region ICreateDependencies Members
        public override void CreateChildren()
        {
            base.CreateChildren();
            // Created with false as both its value and its default. It is not saved and not
            // touchable.
            m_resultsReprocessed = new BooleanCell(this.ISDB, "resultsReprocessed", false, 
                false);
            m_resultsReprocessed.Savable = false;
            m_resultsReprocessed.Touchable = false;
            m_resultsReprocessed.AlwaysChanged = true;
            AddChild(m_resultsReprocessed);

            // The Y axis starts as dynamic amplitude units based on dBm. UpdateMyTrace later
            // either keeps these dynamic units or pins them to degrees or Hz.
            ExplicitXWaveform xWave = new ExplicitXWaveform(0, false);
            xWave.InitializeDynamicYUnits(new AmplitudeConverter(), UnitsType.dBm);
            m_trace = new PulseTraceWaveformCell(AnalysisParameters.PowerUnits,
                this.ISDB, "trace", xWave, MarkerX.Time, m_paramCells.Traces.Trace, s_resultInfos[Trace1Index]);
            m_trace.SetXDisplayAttributes(new DisplayAttributes(String.Empty, UnitsType.s, MetricPrefix.None, RoundMode.Significant, 3));
            m_trace.SearchHelper = new BasicFeatureSearch(this.AnalysisParameters.Markers);
            // UpdateTrace runs as the cell's update function. Through the dependency added in
            // CreateDependencies, it is tied to the trace result type.
            m_trace.UpdateFunction = UpdateTrace;
            AddChild(m_trace);

            // Value and default are both Width.
            m_traceResultType = new EnumCell<PulseResultType>(ISDB,
                "traceResultType", PulseResultType.Width, PulseResultType.Width);
            m_traceResultType.SetDisplayAttributes("Result Name");
            AddChild(m_traceResultType);

            // An integer, not saved, starting at 0.
            m_zeroBasedTracePulseNumber = new NumericCell(this.ISDB,
                "zeroBasedTracePulseNumber", 0, 0);
            m_zeroBasedTracePulseNumber.IntegerMode = true;
            m_zeroBasedTracePulseNumber.Savable = false;
            m_zeroBasedTracePulseNumber.SetDisplayAttributes("Zero Based Trace Pulse Number");
            AddChild(m_zeroBasedTracePulseNumber);

            m_traceUpdateCount = new NumericCell(ISDB, "traceUpdateCount", 0, 0);
            m_traceUpdateCount.IntegerMode = true;
            m_traceUpdateCount.Savable = false;
            AddChild(m_traceUpdateCount);
        }
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Needs CreateChildren to have run first, so that m_trace exists, and needs
            // m_paramCells to be non-null.
            m_trace.MakeDependentOn(m_paramCells.ResultType);

            // Initial setting of the traceX value for this new measurement
            UpdateMyTrace();
        }
        #endregion
        #endregion

        #region Private Methods

        private void UpdateTrace(Cell _cell)
        {
            // Units are recomputed only when the result type's change reason includes
            // ParameterSetLocally. Changes for other reasons leave the current units in place.
            if (ISDB.ParameterChangeReasonIncludes(m_paramCells.ResultType, ChangeReason.ParameterSetLocally))
            {
                UpdateMyTrace();
            }
        }

        private void UpdateMyTrace()
        {
            PulseResultType type = m_paramCells.ResultType.Value;

            // For example, PkFreqErr pins the trace to Hz and copies the display attributes of the
            // train's average PkFreqErr result. Width falls to the default case and returns the
            // trace to dynamic units.
            switch (type)
            {
                case PulseResultType.PpPhase:
                case PulseResultType.RMSPhaseErr:
                case PulseResultType.PkPhaseErr:
                case PulseResultType.PhaseDev:
                    SetPhaseFreqUnits(UnitsType.deg, type);
                    break;

                case PulseResultType.PpFreq:
                case PulseResultType.RMSFreqErr:
                case PulseResultType.PkFreqErr:
                case PulseResultType.FreqDev:
                    SetPhaseFreqUnits(UnitsType.Hz, type);
                    break;

                default:
                    m_trace.SetDynamicUnits();
                    break;
            }
        }

        private void SetPhaseFreqUnits(UnitsType yUnits, PulseResultType resultType)
        {
            this.m_trace.SetNonDynamicUnits(yUnits);
            // The 'as' cast gives null when the average result is not a ScalarResultCell. In that
            // case only the units change and the earlier Y display attributes stay.
            ScalarResultCell sampleRes =
                Measurement.Results.TrainResults.GetResult(resultType, StatisticsType.Avg) as ScalarResultCell;

            if (sampleRes != null)
            {
                m_trace.SetYDisplayAttributes(sampleRes.GetDisplayAttributes());
            }
        }

        /// <summary>
        /// Lets callers override the trace's Y numeric formatting directly.
        /// </summary>
        public void SetTraceYNumericDisplayAttributes(UnitsType units, MetricPrefix prefix,
            RoundMode roundingMode, int numDigits)
        {
            this.m_trace.SetYNumericDisplayAttributes(units, prefix, roundingMode, numDigits);
        }
        #endregion
    }
}
