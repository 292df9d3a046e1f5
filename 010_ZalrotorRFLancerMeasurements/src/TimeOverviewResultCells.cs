/*
 * Holds the time overview's results: a power waveform cell that the measurement fills with a dBm
 * trace, and a trigger position scalar. The static constructor registers one result-limit entry
 * using the measurement's id and display name, and the power cell receives that entry.
 * CreateChildren builds both cells using the parameter cells' power trace settings, and
 * CreateDependencies makes the results depend on the analysis power units.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.Sources;
using PluginsShared=Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class TimeOverviewResultCells : ResultCellsBase, ITimeOverviewResults
    {
        /// <summary>
        /// Both indices are 0, so they name the same single entry of s_resultInfos.
        /// </summary>
        static int Trace1Index = 0;
        static int PowerTraceIndex = 0;

        private TimeOverviewParameterCells m_paramCells = null;
        private Zalrotor.RF.Lancer.PluginsShared.PowerWaveformCell m_powerTrace = null;
        private ScalarResultCell m_triggerPosition = null;
               
        static ResultLimitInformation[] s_resultInfos;

        static TimeOverviewResultCells()
        {
            string id = TimeOverviewMeasurement.MeasId;
            s_resultInfos = new ResultLimitInformation[1];
            Zalrotor.RF.RSA.Shared.DisplayAttributes attributes = new DisplayAttributes("Overview", UnitsType.dBm, MetricPrefix.None, RoundMode.None, 0);
            s_resultInfos[PowerTraceIndex] = new ResultLimitInformation(id, TimeOverviewMeasurement.Information.DisplayName, PowerTraceIndex, attributes);
        }

        #region Construction

        internal TimeOverviewResultCells(InstrumentStateDatabase db, string name, IAnalysis analysis, TimeOverviewParameterCells paramCells)
            : base(db, name, analysis)
        {
            // m_paramCells must be assigned before Initialize, because Initialize skips base
            // initialization while it is null and CreateChildren reads its Traces.
            m_paramCells = paramCells;
            Initialize();
        }

        #endregion

        #region Initialization

        protected override void Initialize()
        {
            if (m_paramCells != null)
            {
                base.Initialize();
            }
        }
        #endregion

        static internal ResultLimitInformation[] ResultsInfo
        {
            get { return s_resultInfos; }
        }

        public IWaveformResult PowerTrace
        {
            get { return m_powerTrace; }
        }

        public IScalarResult TriggerPosition
        {
            get { return m_triggerPosition; }
        }

        #region Initialize child cells
        
        public override void CreateChildren()
        {
            base.CreateChildren();

            BasicFeatureSearch notUsed = new BasicFeatureSearch(AnalysisParameters.Markers);
            
            // The waveform starts empty, with X in seconds and Y in dBm converted dynamically
            // through AmplitudeConverter.
            ImplicitXWaveform wfm = new ImplicitXWaveform(0, false);
            wfm.InitializeDynamicYUnits(new AmplitudeConverter(), UnitsType.dBm);
            wfm.XUnitsInternal = UnitsType.s;
            
            m_powerTrace = new Zalrotor.RF.Lancer.PluginsShared.PowerWaveformCell(AnalysisParameters.PowerUnits, 
                                                                      ISDB, 
                                                                      "timeOverview",
                                                                      wfm, MarkerX.Time, m_paramCells.Traces.PowerTrace, s_resultInfos[Trace1Index]);

            // X values are shown in seconds with an automatic metric prefix and three decimals.
            m_powerTrace.SetXDisplayAttributes(new DisplayAttributes(string.Empty, UnitsType.s, MetricPrefix.Auto, RoundMode.Decimal, 3));
            m_powerTrace.SearchHelper = new BasicFeatureSearch(AnalysisParameters.Markers);
            AddChild(m_powerTrace);

            m_triggerPosition = new ScalarResultCell(ISDB, "triggerPos", UnitsType.s);
            // The trigger position is excluded from saving.
            m_triggerPosition.Savable = false;
            AddChild(m_triggerPosition);
        }

        #endregion

        #region Cell Dependency

        /// <summary>
        /// Adds a dependency on the analysis power units, which the power trace cell also receives
        /// as its units source.
        /// </summary>
        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Results that depend on top level parameters.
            MakeDependentOn(AnalysisParameters.PowerUnits);
        }

        #endregion
    }
}
