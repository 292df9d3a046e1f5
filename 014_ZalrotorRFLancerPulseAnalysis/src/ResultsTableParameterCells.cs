/*
 * Holds the results-table settings for the pulse measurement. Reference level and power units are
 * the analysis parameters' own cells, not new ones. One boolean enable cell is created per pulse
 * result type, with AvgON, Width and Ripple on by default. Frequency-offset parameters are
 * registered as settings changes, and resetting to defaults also resets the measurement's
 * parameters inside a transaction.
 */
using System;
using System.Collections.Generic;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

using Zalrotor.RF.Lancer.PluginsShared;

namespace Zalrotor.RF.Lancer.PulseAnalysis
{
    public class ResultsTableParameterCells : ParameterCellsBase, IResultsTableParameters, IDefaultable
    {
        #region members

        private NumericCell m_referenceLevel;
        private EnumCell<AnalysisPowerUnits> m_powerUnits;
        private Dictionary<PulseResultType, BooleanCell> m_enableCollection;
        private PulseMeasurement m_measurement;
        #endregion

        #region Construction

        internal ResultsTableParameterCells(InstrumentStateDatabase db, String name,
            IAnalysis analysis, PulseMeasurement measurement)
            : base(db, name, analysis)
        {
            this.m_measurement = measurement;
            // As in the other cell holders, the base constructor's earlier call to Initialize ran
            // while m_measurement was still null and did nothing. This call runs the real
            // initialization.
            Initialize();
        }
        #endregion

        #region IResultsTableParameters Members

        public INumericParameter ReferenceLevel
        {
            get { return m_referenceLevel; }
        }

        public IEnumParameter<AnalysisPowerUnits> PowerUnits
        {
            get { return m_powerUnits; }
        }

        /// <summary>
        /// Returns null for any result type that has no enable cell.
        /// </summary>
        public IBooleanParameter GetEnableParameter(PulseResultType result)
        {
            if (m_enableCollection.ContainsKey(result))
            {
                return m_enableCollection[result];
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Methods

        protected override void Initialize()
        {
            if (m_measurement != null)
            {
                base.Initialize();
            }
        }

        #region ICreateDependency
        public override void CreateChildren()
        {
            base.CreateChildren();
            // These are shared analysis cells cast with 'as'. Either field is null if the
            // parameter is not of that cell type.
            m_referenceLevel = this.AnalysisParameters.RFReferenceLevel as NumericCell;
            m_powerUnits = this.AnalysisParameters.PowerUnits as EnumCell<AnalysisPowerUnits>;

            PulseResultType[] allTypes = PulseResults.GetResultTypes();


            m_enableCollection = new Dictionary<PulseResultType, BooleanCell>();

            for (int i = 0; i < allTypes.Length; i++)
            {
                PulseResultType type = allTypes[i];
                string name = "Use " + AttributedEnum.ToString(type);
                bool val = false;
                switch (type)
                {
                    case PulseResultType.AvgON:
                    case PulseResultType.Width:
                    case PulseResultType.Ripple:
                        val = true;
                        break;

                    default:
                        break;
                }

                // The cell name comes from the type's position in GetResultTypes, so the third
                // type gets "enable2". Reordering the types renames the cells. A duplicate type
                // would make Dictionary.Add throw.
                BooleanCell cell = new BooleanCell(this.ISDB, "enable" + i, val, val);
                cell.SetDisplayAttributes(name);
                AddChild(cell);
                m_enableCollection.Add(type, cell);
            }

        }

        public override void CreateDependencies()
        {
            base.CreateDependencies();
            // Changes to the frequency-offset type or the manual offset are registered as settings
            // changes of this holder.
            AddParameterForSettingsChange(m_measurement.Parameters.FrequencyOffsetType);
            AddParameterForSettingsChange(m_measurement.Parameters.ManualFrequencyOffset);
        }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();

            // The measurement parameters are reset inside an implicit transaction, with constraint
            // resolution suspended on the database.
            using (ISDB.BeginImplicitTransaction())
            {
                ISDB.SuspendConstraintResolution = true;
                m_measurement.Parameters.MakeDefaultCurrent();
            }
        }
        #endregion
        #endregion



    }
}
