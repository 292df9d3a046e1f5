/*
 * Builds and maintains the result cells of a pulse analysis in the instrument state database:
 * train results, a per-pulse results array, pulse counts, trigger position, a time window, a
 * selected-pulse gap flag and an analysis-complete flag. The constructor stores the pulse
 * parameter cells before calling Initialize, and CreateChildren and CreateDependencies both read
 * those parameters. Update functions on the array, train and gap cells copy parameter changes into
 * those cells. Power-unit changes are pushed into both result cells, and Clear resets the pulse
 * count and both result collections together.
 */
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
	/// <summary>
	/// PulseResultsCell class.  Creates a PulseResults type cell.
	/// </summary>
    public class PulseResultCells : ResultCellsBase
	{
		#region Fields

		private PulseTrainResultsCell m_trainResultsCell = null;
		private SinglePulseResultsArrayCell m_singlePulseResultsArrayCell = null;

		private NumericCell m_totalNumOfPulses = null;
		private NumericCell m_numNewPulses = null;
        private ScalarResultCell m_triggerPosition = null;
        private ScalarResultCell m_allPulsesTimeWindow = null;
        private BooleanCell m_selectedPulseGap = null;

		private PulseParameterCells m_parameters = null;
        private BooleanCell m_analysisComplete = null;
		
		#endregion
		
		#region Construction

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="db"></param>
		/// <param name="name"></param>
		/// <param name="analysis"></param>
		/// <param name="parameters"></param>
		public PulseResultCells(InstrumentStateDatabase db, string name,
            IAnalysis analysis, PulseParameterCells parameters) : base(db, name, analysis)
		{
			// Must be assigned before Initialize, which skips base initialization when this is
			// null, and because the child and dependency setup read these parameters.
			m_parameters = parameters;

			Initialize();
		}

		#endregion
		
		#region Public Results Accessors

		/// <summary>
		/// Public IPulseTrainResults accessor.
		/// </summary>
		public IPulseTrainResultsInternal TrainResults
		{
			get
			{
				return m_trainResultsCell;
			}
		}

		/// <summary>
		/// Public IPulseResultArray accessor.
		/// </summary>
		public ISinglePulseResultCollectionInternal SinglePulseResultsArray
		{
			get
			{
				return m_singlePulseResultsArrayCell;
			}
		}

		/// <summary>
		/// Public INumericCell accessor
		/// </summary>
		public INumericParameter TotalNumOfPulses
		{
			get
			{
				return m_totalNumOfPulses;
			}
		}

        /// <summary>
        /// Public INumericCell accessor
        /// </summary>
        public INumericParameter NumberNewPulses
		{
			get
			{
				return m_numNewPulses;
			}
		}

        /// <summary>
        /// Public IScalarResultCell accessor
        /// </summary>
        public IScalarResult TriggerPosition
        {
            get
            {
                return m_triggerPosition;
            }
        }

        /// <summary>
        /// Public IScalarResultCell accessor
        /// </summary>
        public IScalarResult AllPulsesTimeWindow
        {
            get
            {
                return m_allPulsesTimeWindow;
            }
        }

        /// <summary>
        /// Public IBooleanCell accessor
        /// </summary>
        public IBooleanParameter SelectedPulseGap
        {
            get
            {
                return m_selectedPulseGap;
            }
        }

        /// <summary>
        /// Public IBooleanCell accessor
        /// </summary>
        public IBooleanParameter AnalysisComplete
        {
            get
            {
                return m_analysisComplete;
            }
        }

		#endregion

        #region Public Methods

        /// <summary>
        /// Only the total pulse count and the two result collections are reset; the new-pulse
        /// count, trigger position, time window and flags keep their values.
        /// </summary>
        public void Clear()
        {
            // The three resets are grouped inside one implicit database transaction.
            using (ISDB.BeginImplicitTransaction())
            {
                m_totalNumOfPulses.Value = 0;
                m_trainResultsCell.Clear();
                m_singlePulseResultsArrayCell.Clear();
            }
        }

        #endregion

        #region Private Initialization Methods

        /// <summary>
        /// With no parameters the base initialization is skipped entirely; CreateChildren
        /// dereferences m_parameters, so it needs a non-null parameter set.
        /// </summary>
        protected override void Initialize()
		{
			if (m_parameters != null)
			{
				base.Initialize();
			}
		}

		public override void CreateChildren()
		{
			base.CreateChildren();

			// The total pulse count is kept as an integer and is excluded from saving.
			m_totalNumOfPulses = new NumericCell(ISDB, "totalNumOfPulses", 0, 0);
			m_totalNumOfPulses.IntegerMode = true;
			m_totalNumOfPulses.Savable = false;
			AddChild(m_totalNumOfPulses);

			m_numNewPulses = new NumericCell(ISDB, "numNewPls", 0, 0);
			m_numNewPulses.Savable = false;
			m_numNewPulses.Defaultable = false;
			m_numNewPulses.Touchable = false;
			AddChild(m_numNewPulses);

			// The array cell belongs to the XML results save subset, and its first pulse number
			// starts at the minimum of the pulse number parameter (a minimum of 1 gives 1);
			// UpdateSinglePulseArrayCell refreshes it when that minimum changes.
			m_singlePulseResultsArrayCell = new SinglePulseResultsArrayCell(ISDB, "singlePulseResultsArray");
			m_singlePulseResultsArrayCell.SaveSubsetMembership = SaveSubset.XmlResults;
			m_singlePulseResultsArrayCell.UpdateFunction = UpdateSinglePulseArrayCell;
			m_singlePulseResultsArrayCell.FirstPulseNumber = (int)m_parameters.PulseNumber.MinimumDecimal;
			AddChild(m_singlePulseResultsArrayCell);

            m_trainResultsCell = new PulseTrainResultsCell(ISDB, "trainResults");
            // Clearing the XmlResults bit and marking it as not inherited leaves train results out
            // of XML results until UpdateTrainResultCell sets the bit when the TrainResults
            // parameter is set true.
            m_trainResultsCell.SaveSubsetMembership = m_trainResultsCell.SaveSubsetMembership & ~(SaveSubset.XmlResults);
            m_trainResultsCell.SaveSubsetMembershipDontInherit = SaveSubset.XmlResults;
            m_trainResultsCell.UpdateFunction = UpdateTrainResultCell;
            AddChild(m_trainResultsCell);

			m_triggerPosition = new ScalarResultCell(ISDB, "triggerPos", UnitsType.None);
			m_triggerPosition.Savable = false;
			AddChild(m_triggerPosition);

            m_allPulsesTimeWindow = new ScalarResultCell(ISDB, "allPulsesTimeWindow", UnitsType.None);
            m_allPulsesTimeWindow.Savable = false;
            AddChild(m_allPulsesTimeWindow);

            m_selectedPulseGap = new BooleanCell(ISDB, "gap", false, false);
			m_selectedPulseGap.Savable = false;
			m_selectedPulseGap.Defaultable = false;
			m_selectedPulseGap.Touchable = false;
            m_selectedPulseGap.UpdateFunction = UpdateSelectedPulseGap;
			AddChild(m_selectedPulseGap);

			// The selected-pulse gap cell depends on this flag, so changes to it trigger a gap
			// recompute.
			m_analysisComplete = new BooleanCell(ISDB, "ac", false, false);
			m_analysisComplete.AlwaysChanged = true;
			m_analysisComplete.Savable = false;
			m_analysisComplete.Defaultable = false;
			m_analysisComplete.Touchable = false;
			AddChild(m_analysisComplete);
		}

        public override void CreateDependencies()
        {
            base.CreateDependencies();

            // Units are applied once here and again in Update whenever PowerUnits is Set.
            MakeDependentOn(AnalysisParameters.PowerUnits);
            SetGlobalPowerUnits();

            // These three dependencies match the three change-reason checks in
            // UpdateSinglePulseArrayCell.
            m_singlePulseResultsArrayCell.MakeDependentOn(m_parameters.AllPulses);
            m_singlePulseResultsArrayCell.MakeDependentOn(m_parameters.ZeroBasedPulseNumber);
            m_singlePulseResultsArrayCell.MakeDependentOn(m_parameters.PulseNumber);

            m_trainResultsCell.MakeDependentOn(m_parameters.TrainResults);
            
            // The gap flag is recomputed when the selected pulse changes or when analysis
            // completion is signalled.
            m_selectedPulseGap.MakeDependentOn(m_parameters.ZeroBasedPulseNumber);
            m_selectedPulseGap.MakeDependentOn(m_analysisComplete);
        }

        /// <summary>
        /// Each branch copies a value only when its parameter changed for the matching reason (Set
        /// for AllPulses and ZeroBasedPulseNumber, Minimum for PulseNumber); other changes leave
        /// the array settings alone. The decimal-to-int casts truncate, so 3.0 becomes 3.
        /// </summary>
        private void UpdateSinglePulseArrayCell(Cell _cell)
        {
            if (ISDB.ParameterChangeReasonIncludes(m_parameters.AllPulses, ChangeReason.Set))
            {
                m_singlePulseResultsArrayCell.SaveAllPulses = m_parameters.AllPulses.Value;
            }

            if (ISDB.ParameterChangeReasonIncludes(m_parameters.ZeroBasedPulseNumber, ChangeReason.Set))
            {
                m_singlePulseResultsArrayCell.ZeroBasedSaveIndex = (int)m_parameters.ZeroBasedPulseNumber.ValueDecimal;
            }

            if (ISDB.ParameterChangeReasonIncludes(m_parameters.PulseNumber, ChangeReason.Minimum))
            {
                m_singlePulseResultsArrayCell.FirstPulseNumber = (int)m_parameters.PulseNumber.MinimumDecimal;
            }
        }

        /// <summary>
        /// Only the XmlResults bit is toggled: true ORs it in, false masks it out, and every other
        /// subset bit is left unchanged.
        /// </summary>
        private void UpdateTrainResultCell(Cell _cell)
        {
            if (ISDB.ParameterChangeReasonIncludes(m_parameters.TrainResults, ChangeReason.Set))
            {
                if (m_parameters.TrainResults.Value)
                {
                    m_trainResultsCell.SaveSubsetMembership |= SaveSubset.XmlResults;
                }
                else
                {
                    m_trainResultsCell.SaveSubsetMembership &= ~(SaveSubset.XmlResults);
                }
            }
        }

        /// <summary>
        /// Update the acquisition gap flag of the selected pulse
        /// </summary>
        /// <param name="_cell"></param>
        private void UpdateSelectedPulseGap(Cell _cell)
        {
            // The lookup uses the zero-based selected pulse index and returns no details when that
            // pulse is absent.
            PulseDetails? details = m_singlePulseResultsArrayCell.GetDetails((int)m_parameters.ZeroBasedPulseNumber.ValueDecimal);

            // A missing pulse reads as no gap; otherwise the pulse's stored acquisition-gap flag
            // is used.
            m_selectedPulseGap.Value = details != null && details.Value.AcquisitionGap;
        }

        public override void Update()
        {
            // Base update runs first, then units are refreshed only when PowerUnits was explicitly
            // Set.
            base.Update();

            if (ISDB.ParameterChangeReasonIncludes(AnalysisParameters.PowerUnits, ChangeReason.Set))
            {
                SetGlobalPowerUnits();
            }
        }

        /// <summary>
        /// Update the power units in the underlying results
        /// </summary>
        private void SetGlobalPowerUnits()
        {
            // Both result cells receive the same units so train and per-pulse values stay
            // consistent.
            AnalysisPowerUnits units = AnalysisParameters.PowerUnits.Value;

            m_trainResultsCell.BaseUnits = units;
            m_singlePulseResultsArrayCell.BaseUnits = units;
        }

        #endregion
    }
}
