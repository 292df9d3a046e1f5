using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.Lancer.Sources;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// The pulse results table: one row per pulse with every result type, and the train results,
    /// all taken from the shared pulse measurement.
    /// </summary>
    public class ResultsTableMeasurement : PulseMeasurementBase, IResultsTableMeasurement
    {
        private static string s_measurementId = "pulseresultstable";
        private static MeasurementViewInformation s_info;

        IRSASystem m_system;

        private ResultsTableCells m_cells;
        private PulseMeasurement m_pulseMeasurement;

        public ResultsTableMeasurement(IRSASystem system)
            : base(system)
        {
            m_system = system;
        }

        static ResultsTableMeasurement()
        {
            s_info = new MeasurementViewInformation(s_measurementId, 0, "Pulse Table", null, false);
        }

        /// <summary>
        /// Readonly property for this analysis plugin's unique ID
        /// </summary>
        internal static String MeasId
        {
            get { return s_measurementId; }
        }

        /// <summary>
        /// Readonly property for information about this analysis in measurements
        /// </summary>
        internal static MeasurementViewInformation Information
        {
            get { return s_info; }
        }

        public IResultsTableParameters Parameters
        {
            get { return m_cells.ParameterCells; }
        }

        public IResultsTableResults Results
        {
            get { return m_cells.ResultCells; }
        }

        public override IMeasurementViewInformation Type
        {
            get { return ResultsTableMeasurement.Information; }
        }

        /// <summary>
        /// A primary results table asks the shared pulse measurement for every pulse and for the
        /// train results.
        /// </summary>
        public override bool Primary
        {
            get
            {
                return base.Primary;
            }
            set
            {
                base.Primary = value;
                if (value)
                {
                    m_pulseMeasurement.Parameters.AllPulses.Value = true;
                    m_pulseMeasurement.Parameters.TrainResults.Value = true;
                }
            }
        }

        public override void Initialize(IAnalysis analysis)
        {
            m_pulseMeasurement = this.Implementation as PulseMeasurement;
            base.Initialize(analysis);
        }

        protected override void CreateCells(InstrumentStateDatabase db, CompositeCell collection)
        {
            m_cells = new ResultsTableCells(m_system, db, Analysis, Type.MeasurementIdentifier, m_pulseMeasurement);
            collection.AddChild(m_cells.ParameterCells);
            collection.AddChild(m_cells.ResultCells);
        }

        public override void ClearResults()
        {
            base.ClearResults();
            ProcessResults(ProcessDataResult.Invalid);
        }

        /// <summary>
        /// The table reads its rows from the shared results; here only their validity is marked.
        /// </summary>
        protected override ProcessDataResult ProcessResults(ProcessDataResult result)
        {
            using (Sys.ISDB.BeginTransaction())
            {
                bool valid = (result == ProcessDataResult.AnalysisComplete || result == ProcessDataResult.AnalysisNotComplete);
                m_cells.ResultCells.ResultsAreValid.Value = valid;
            }
            return result;
        }
    }
}
