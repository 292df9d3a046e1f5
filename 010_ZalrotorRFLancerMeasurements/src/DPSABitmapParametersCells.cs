/*
 * Holds the settings for a bitmap trace as child cells in the instrument state database. These
 * cover a color scale window, dot persistence on/off, its type and duration, and intensity. The
 * constructor only passes identity and the bitmap file extension to the base class; the cells
 * themselves are built in CreateChildren, so every property returns null until that has run. The
 * two color limits are coupled through UpdateColorRange, which narrows one limit's range whenever
 * the other is set, so the minimum cannot rise past the maximum or the maximum drop under the
 * minimum.
 */
using System;
using Zalrotor.RF.Lancer.PluginsShared;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class DPSABitmapParametersCells : ProcessedTraceCells, IDPSABitmapParameters
    {
        private NumericCell m_colorMin;
        private NumericCell m_colorMax;
        private BooleanCell m_dotPersistenceEnable;
        private EnumCell<DotPersistenceType> m_dotPersistence;
        private NumericCell m_variableDotPersistence;
        private NumericCell m_intensity;

        /// <summary>
        /// The bitmap file extension is given as both the save and the recall extension, so bitmaps
        /// are written and read back with the same suffix, and the cell name is fixed as
        /// bitmapParams whatever trace is passed.
        /// </summary>
        public DPSABitmapParametersCells(Zalrotor.RF.RSA.Server.InstrumentStateDatabase db,
                    string description,
            Zalrotor.RF.RSA.Shared.TraceSelection trace,
            bool defaultActive,
            bool defaultEnabled)
            : base(db, "bitmapParams", description, trace, DPSAResultCells.BitmapFileExtension, DPSAResultCells.BitmapFileExtension, defaultActive, defaultEnabled)
        {
        }

        public override void CreateChildren()
        {
            base.CreateChildren();

            // Color limits are percentages of the scale: colorMin starts at 0 and colorMax at 100,
            // both on a 0 to 100 range with large steps of 10 and small steps of 1.
            m_colorMin = new NumericCell(ISDB, "colorMin", 0, 0, 2);
            m_colorMin.SetDisplayAttributes(new DisplayAttributes("ColorMin", UnitsType.Percent));
            m_colorMin.SaveSubsetMembershipDontInherit = SaveSubset.Measurement;
            m_colorMin.InitRangeAndSize(0, 100, IncrementPolicySet.Large, 10);
            m_colorMin.InitIncrementSize(IncrementPolicySet.Small, 1);
            m_colorMin.MakeDependentOn(m_colorMin);
            // Both limits share UpdateColorRange, which works out which of the two was just set
            // and adjusts the other's range.
            m_colorMin.UpdateFunction = UpdateColorRange;
            AddChild(m_colorMin);

            m_colorMax = new NumericCell(ISDB, "colorMax", 100, 100, 2);
            m_colorMax.SetDisplayAttributes(new DisplayAttributes("ColorMax", UnitsType.Percent));
            m_colorMax.SaveSubsetMembershipDontInherit = SaveSubset.Measurement;
            m_colorMax.InitRangeAndSize(0, 100, IncrementPolicySet.Large, 10);
            m_colorMax.InitIncrementSize(IncrementPolicySet.Small, 1);
            m_colorMax.MakeDependentOn(m_colorMax);
            m_colorMax.UpdateFunction = UpdateColorRange;
            AddChild(m_colorMax);

            m_dotPersistenceEnable = new BooleanCell(ISDB, "dotEnable", true, true);
            m_dotPersistenceEnable.SetDisplayAttributes("Dot Persistence");
            AddChild(m_dotPersistenceEnable);

            m_dotPersistence = new EnumCell<DotPersistenceType>(ISDB, "dotType", DotPersistenceType.Variable, DotPersistenceType.Variable);
            m_dotPersistence.SetDisplayAttributes("Dot Persistence Type");
            AddChild(m_dotPersistence);

            // Persistence time is a whole number of seconds from 1 to 1000, default 10, with
            // proportional steps of 1.0 (large) and 0.1 (small) of the value and 10 as the minimum
            // value for proportional stepping.
            m_variableDotPersistence = new NumericCell(ISDB, "dotVar", 10, 10);
            m_variableDotPersistence.IntegerMode = true;
            m_variableDotPersistence.InitRange(1, 1000);
            m_variableDotPersistence.SetDisplayAttributes(new DisplayAttributes("DotPersistVar", "Variable Dot Persistence", UnitsType.s, MetricPrefix.None));
            m_variableDotPersistence.SetIncrementPolicy(IncrementPolicySet.Large, IncrPolicy.Proportional);
            m_variableDotPersistence.SetIncrementProportion(IncrementPolicySet.Large, 1.0);
            m_variableDotPersistence.SetIncrementPolicy(IncrementPolicySet.Small, IncrPolicy.Proportional);
            m_variableDotPersistence.SetIncrementProportion(IncrementPolicySet.Small, 0.1);
            m_variableDotPersistence.MinimumValueForProportionalIncrement = 10;
            AddChild(m_variableDotPersistence);

            // Intensity is a percentage from 1 to 100, default 25, moving linearly by 1 for a
            // small step and 10 for a large one.
            m_intensity = new NumericCell(ISDB, "intensity", 25, 25);
            m_intensity.InitRange(1, 100);
            m_intensity.SetIncrementPolicy(IncrementPolicySet.Large, IncrPolicy.Linear);
            m_intensity.SetIncrementPolicy(IncrementPolicySet.Small, IncrPolicy.Linear);
            m_intensity.SetIncrementSize(IncrementPolicySet.Small, 1);
            m_intensity.SetIncrementSize(IncrementPolicySet.Large, 10);
            m_intensity.SetDisplayAttributes(new DisplayAttributes("Intensity", Zalrotor.RF.RSA.Shared.UnitsType.Percent,
                    Zalrotor.RF.RSA.Shared.MetricPrefix.None, Zalrotor.RF.RSA.Shared.RoundMode.Fixed, -1));
            AddChild(m_intensity);
        }

        protected override string GetDerivedSettingsDescription()
        {
            string ret = base.GetDerivedSettingsDescription();

            // Any bitmap not recalled from a file is described simply as "On".
            if (TraceContent.Value != TraceDataSource.File)
            {
                ret = "On";
            }

            return ret;
        }

        private void UpdateColorRange(Cell _cell)
        {
            // NOTE: because both control settings are dependent on the other, only one of the cells
            // will be marked as changed for a particular update evaluation.  So, we can only have
            // one of the cells marked as changed to do the range-changing.

            // check for color min update
            if (ISDB.CellChangeReasonIncludes(m_colorMin, ChangeReason.SetToNewValue))
            {
                // Only the upper bound of colorMax is read back, so colorMax keeps its maximum and
                // only its minimum follows the new colorMin; setting colorMin to 30 gives colorMax
                // a range of 30 to 100.
                double dummy, rangeMax;
                m_colorMax.GetRange(out dummy, out rangeMax);

                m_colorMax.SetRange(m_colorMin.Value, rangeMax);
            }
            // check for color max update
            else if (ISDB.CellChangeReasonIncludes(m_colorMax, ChangeReason.SetToNewValue))
            {
                // Mirror case: colorMin keeps its lower bound and its upper bound becomes the new
                // colorMax, so setting colorMax to 70 leaves colorMin a range of 0 to 70.
                double rangeMin, dummy;
                m_colorMin.GetRange(out rangeMin, out dummy);

                m_colorMin.SetRange(rangeMin, m_colorMax.Value);
            }
        }

        /// <summary>
        /// Each property returns the cell object itself, typed as a parameter interface, rather
        /// than a copy of its value.
        /// </summary>
        public INumericParameter ColorMin
        {
            get
            {
                return m_colorMin;
            }
        }

        public INumericParameter ColorMax
        {
            get
            {
                return m_colorMax;
            }
        }

        public IBooleanParameter DotPersistenceEnable
        {
            get
            {
                return m_dotPersistenceEnable;
            }
        }

        public IEnumParameter<DotPersistenceType> DotPersistence
        {
            get
            {
                return m_dotPersistence;
            }
        }

        public INumericParameter VariableDotPersistence
        {
            get
            {
                return m_variableDotPersistence;
            }
        }

        public INumericParameter Intensity
        {
            get
            {
                return m_intensity;
            }
        }
    }
}
