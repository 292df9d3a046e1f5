using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    /// <summary>
    /// Result cells for the pulse results table. The table's rows and train values are those of
    /// the shared pulse measurement; this group adds the table's own flags.
    /// </summary>
    public class ResultsTableResultCells : PulseResultCellsBase, IResultsTableResults
    {
        #region Members

        private BooleanCell m_resultsAreValid;
        private BooleanCell m_resultsReprocessed;

        #endregion

        #region Construction

        /// <summary>
        /// Constructs a new object
        /// </summary>
        /// <param name="db"> A reference to the instrument state database.</param>
        /// <param name="name">The name of this class.</param>
        /// <param name="analysis">The analysis interface.</param>
        /// <param name="measurement">pulse measurement class</param>
        public ResultsTableResultCells(InstrumentStateDatabase db, String name,
            IAnalysis analysis, PulseMeasurement measurement)
            : base(db, name, analysis, measurement)
        {
        }

        #endregion

        #region IResultsTableResults Members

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

        public IScalarResult FrequencyError
        {
            get { return this.Measurement.Results.TrainResults.FrequencyError; }
        }

        public IEnumParameter<PulseFrequencyOffsetType> FrequencyErrorType
        {
            get { return this.Measurement.Parameters.FrequencyOffsetType; }
        }

        public IBooleanParameter ResultsAreValid
        {
            get { return m_resultsAreValid; }
        }

        public IBooleanParameter ResultsReprocessed
        {
            get { return m_resultsReprocessed; }
        }

        public IScalarResult TriggerPosition
        {
            get { return this.Measurement.Results.TriggerPosition; }
        }

        public IScalarResult AllPulsesTimeWindow
        {
            get { return this.Measurement.Results.AllPulsesTimeWindow; }
        }

        public INumericParameter NumberNewPulses
        {
            get { return this.Measurement.Results.NumberNewPulses; }
        }

        #endregion

        #region ICreateDependencies Members

        public override void CreateChildren()
        {
            base.CreateChildren();

            m_resultsAreValid = new BooleanCell(this.ISDB, "resultsAreValid", false, false);
            m_resultsAreValid.Savable = false;
            AddChild(m_resultsAreValid);

            // A notification flag, not a setting: never saved, and every write counts as a change.
            m_resultsReprocessed = new BooleanCell(this.ISDB, "resultsReprocessed", false, false);
            m_resultsReprocessed.Savable = false;
            m_resultsReprocessed.Touchable = false;
            m_resultsReprocessed.AlwaysChanged = true;
            AddChild(m_resultsReprocessed);
        }

        #endregion
    }
}
