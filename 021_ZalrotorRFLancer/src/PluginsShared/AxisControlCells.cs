using System;

using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// The AxisControlCells is a general class for setup and controling two o
    /// rthogonal quantities, such as a frequency and power.
    /// It keeps cells in specified range and synchronizes the Stop, Start,
    /// Center, and Range cells.
    /// </summary>
    public class AxisControlCells : CompositeCell
    {
        #region nested types

        public class AxisControlCellsParameters
        {
            /// <summary>
            /// Sets how many digits are shown in the gui
            /// For frequency set to int.MaxValue, for power to 2
            /// </summary>
            public int decimalDigits;
            public AxisControlCellParameters Start;
            public AxisControlCellParameters Stop;
            public AxisControlCellParameters Center;
            public AxisControlCellParameters Range;
            public AxisControlCellParameters StepSize;
            public UnitsType BaseUnits;
            public MetricPrefix Prefix;
            public string BaseUnitsName;
            public bool RangeMaxTrackCenterRange;
            public bool CenterSavable;
            public string CellNamePrefix;

            /// <summary>
            /// Digits go in the constructor; the other fields are filled in by the caller before
            /// Initialize.
            /// </summary>
            public AxisControlCellsParameters(int decimalDigits)
            {
                this.decimalDigits = decimalDigits;
            }
        }
        public class AxisControlCellParameters
        {
            public double Default;
            public string Name = string.Empty;

            public AxisControlCellParameters(double Default, string name)
            {
                this.Default = Default;
                Name = name;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the AxisControlCells class.
        /// </summary>
        public AxisControlCells(InstrumentStateDatabase db, string name)
            : base(db, name)
        {
            ChildrenInheritSaveSubsetMembership = true;
        }
        /// <summary>
        /// calls the method to do the initialization and creates child cells.
        /// </summary>
        /// <param name="parameters">an object that carries the parameters 
        /// that will have potentially different default values in a derived
        /// class. In a constructor body, instantiate this object and fill on its fields and pass it to this method.
        /// </param>
        public void Initialize(AxisControlCellsParameters parameters)
        {
            m_parameters = parameters;

            CreateChildren();
        }
        #endregion // Constructors

        #region Public properties

        /// <summary>
        /// Gets the StartFrequencyCell var.
        /// </summary>
        public NumericCell StartCell
        {
            get { return m_start; }
        }

        /// <summary>
        /// Gets the StopCell var.
        /// </summary>
        public NumericCell StopCell
        {
            get { return m_stop; }
        }

        /// <summary>
        /// Gets the CenterFrequencyCell var.
        /// </summary>
        public NumericCell CenterCell
        {
            get { return m_center; }
        }

        /// <summary>
        /// Gets the SpanCell var.
        /// </summary>
        public NumericCell RangeCell
        {
            get { return m_range; }
        }

        /// <summary>
        /// Gets the stepsize cell var.
        /// </summary>
        public NumericCell StepSize
        {
            get
            {
                return m_stepSize;
            }
        }

        /// <summary>
        /// Gets or sets whether tracking is enabled on the center cell.
        /// </summary>
        public bool AutoStepsize
        {
            // Maps to tracking on the center cell, not on the step size cell.
            get { return m_center.EnableTracking; }
            set { m_center.EnableTracking = value; }
        }
        #endregion // Public properties

        #region Abstract Implementation of CompositeCell

        /// <summary>
        /// Creates start, stop, center, range and stepsize cells.
        /// </summary>
        public override void CreateChildren()
        {
            // Start and stop use the same value as initial and default; they are not saved,
            // defaulted or touched, because the center/range pair holds the state.
            m_start = new StartStopCell(base.ISDB, true, m_parameters.CellNamePrefix + "start", (decimal)m_parameters.Start.Default, (decimal)m_parameters.Start.Default,
                m_parameters.decimalDigits);
            m_start.SetDisplayAttributes(new DisplayAttributes(string.Empty, m_parameters.Start.Name,
                m_parameters.BaseUnits, m_parameters.Prefix, RoundMode.None, 0));
            m_start.Defaultable = false;
            m_start.Touchable = false;
            m_start.Savable = false; //saved as part of center
            AddChild(m_start);

            m_stop = new StartStopCell(base.ISDB, false, m_parameters.CellNamePrefix + "stop", (decimal)m_parameters.Stop.Default, (decimal)m_parameters.Stop.Default,
                m_parameters.decimalDigits);
            m_stop.SetDisplayAttributes(new DisplayAttributes(string.Empty, m_parameters.Stop.Name,
                m_parameters.BaseUnits, m_parameters.Prefix, RoundMode.None, 0));
            m_stop.Defaultable = false;
            m_stop.Touchable = false;
            m_stop.Savable = false; //saved as part of center
            AddChild(m_stop);

            // center frequency section
            m_center = new CenterRangeCell(base.ISDB, true, m_parameters.CellNamePrefix + "center", (decimal)m_parameters.Center.Default, (decimal)m_parameters.Center.Default,
                m_parameters.decimalDigits);
            m_center.SetDisplayAttributes(new DisplayAttributes(string.Empty, m_parameters.Center.Name,
                    m_parameters.BaseUnits, m_parameters.Prefix, RoundMode.None, 0));
            // The single CenterSavable flag sets whether center is saved, defaulted and touched.
            m_center.Defaultable = m_parameters.CenterSavable;
            m_center.Savable = m_parameters.CenterSavable;
            m_center.Touchable = m_parameters.CenterSavable;
            AddChild(m_center);

            // span section
            m_range = new CenterRangeCell(base.ISDB, false, m_parameters.CellNamePrefix + "range", (decimal)m_parameters.Range.Default, (decimal)m_parameters.Range.Default,
                m_parameters.RangeMaxTrackCenterRange, m_parameters.decimalDigits);
            // Span steps up by one unit and down by 10 percent.
            m_range.InitIncrementPolicy(IncrementPolicySet.Up, IncrPolicy.One);
            m_range.InitIncrementPolicy(IncrementPolicySet.Down, IncrPolicy.TenPercent);            
            m_range.SetDisplayAttributes(new DisplayAttributes(string.Empty, m_parameters.Range.Name,
                 m_parameters.BaseUnits, m_parameters.Prefix, RoundMode.None, 0));
            AddChild(m_range);

            // two cells necessary as the range cell is controlled by the gui toolbox
            m_quantizedRange = new NumericCell(base.ISDB, m_parameters.CellNamePrefix + "quantRange", 0, 0);
            m_quantizedRange.UpdateFunction = UpdateRangeForStepSize;
            m_quantizedRange.InitIncrementPolicy(IncrementPolicySet.Up, IncrPolicy.One);
            // Values are rounded down to the increment step, never up.
            m_quantizedRange.QuantizeValueToIncrementStep = NumericCell.QuantizeIncrementType.NextLowerIncrement;
            m_quantizedRange.Savable = false;
            m_quantizedRange.Defaultable = false;
            AddChild(m_quantizedRange);

            // optional step size cell. This cell is derived from the range cell but is limited by the center frequency
            // cell range.
            if (m_parameters.StepSize != null)
            {
                m_stepSize = new NumericCell(base.ISDB, m_parameters.CellNamePrefix + "stepSize", (decimal)m_parameters.StepSize.Default, (decimal)m_parameters.StepSize.Default, 
                    m_parameters.decimalDigits);
                m_stepSize.InitializeAuto(false, true);
                // Step size is at least 1 base unit, 1 Hz for frequency.
                m_stepSize.SetMinimum(1.0);
                m_stepSize.InitIncrementPolicy(IncrementPolicySet.Up, IncrPolicy.One);
                m_stepSize.InitIncrementPolicy(IncrementPolicySet.Down, IncrPolicy.Proportional);
                m_stepSize.SetIncrementProportion(IncrementPolicySet.Down, 0.01);
                // Step down is 1% of the range value; with a 20 MHz span, one step down is 200
                // kHz.
                m_stepSize.ProportionIncrementCell = m_range; // sets a 1% proportion down.               
                m_stepSize.SetDisplayAttributes(new DisplayAttributes(string.Empty, m_parameters.StepSize.Name,
                    m_parameters.BaseUnits, m_parameters.Prefix, RoundMode.Decimal, 4));
                m_stepSize.UpdateFunction = UpdateStepSize;
                AddChild(m_stepSize);
            }
        }

        /// <summary>
        /// Creates the dependency.
        /// </summary>
        public override void CreateDependencies()
        {
            // start/stop and start/stop/cf and cf/range
            m_start.SetDependees(m_center,
                                 m_range,
                                 m_stop,
                                 null, null);

            m_stop.SetDependees(m_center,
                                 m_range,
                                 m_start,
                                 null, null);


            // Center lists itself and the step size cell, which may be null.
            m_center.SetDependees(m_center,
                                 m_start,
                                 m_stop,
                                 m_range,
                                 m_quantizedRange, m_stepSize);

            m_range.SetDependees(m_center,
                                 m_start,
                                 m_stop,
                                 m_range,
                                 m_quantizedRange,
                                 null);

            // Base dependencies are created after the dependee lists are set and before the links
            // are added.
            base.CreateDependencies();

            // this link ensures that start and stop are kept centered around center cell.
            LinkCell.TrackWhat what =
                LinkCell.TrackWhat.LinkedCell | LinkCell.TrackWhat.LinkedParameter;
            // A GUID gives each link a unique cell name, so several instances can share one
            // database.
            LinkCell startLink = new LinkCell(base.ISDB, "Link-" + Guid.NewGuid().ToString(),
                m_start, m_center, what);
            AddChild(startLink);

            LinkCell stopLink = new LinkCell(base.ISDB, "Link-" + Guid.NewGuid().ToString(),
                m_stop, m_center, what);
            AddChild(stopLink);

            // Any range change triggers UpdateRangeForStepSize on the quantized copy.
            m_quantizedRange.MakeDependentOn(m_range);

            if (m_stepSize != null)
            {
                // if center gets clamped then stepsize is recalculated
                m_stepSize.MakeDependentOn(m_center);
            }
        }
        #endregion

        #region Private methods

        private void UpdateRangeForStepSize(Cell thisCell)
        {
            // Copies the range only on internal changes to the range cell, so other triggers leave
            // the copy alone.
            if (ISDB.CellChangeReasonIncludes(m_range, ChangeReason.Internal))
            {
                // keep in sync with range cell
                NumericCell num = thisCell as NumericCell;

                if (num != null)
                {
                    num.ValueDecimal = m_range.ValueDecimal;
                }
            }
        }
        private void UpdateStepSize(Cell thisCell)
        {
            // stepsize maximum is always centerfrequency maximum.
            if (ISDB.CellChangeReasonIncludes(m_center, ChangeReason.MaximumChanged))
            {
                m_stepSize.MaximumDecimal = m_center.MaximumDecimal;
            }
        }
        #endregion // private methods

        #region private fields

        private StartStopCell m_start;
        private StartStopCell m_stop;
        private CenterRangeCell m_center;
        private CenterRangeCell m_range;
        private NumericCell m_quantizedRange;
        private NumericCell m_stepSize;
        private AxisControlCellsParameters m_parameters;

        #endregion // private fields
    }
}
