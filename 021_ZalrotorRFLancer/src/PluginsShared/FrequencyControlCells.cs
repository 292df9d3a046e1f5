/*
 * Specializes the axis cell group for frequency. Both constructors store the default span, then
 * build an AxisControlCellsParameters set in hertz with an automatic metric prefix, start, stop
 * and center sharing one default center frequency, and a 1e6 step size. That set is passed to the
 * base Initialize, which creates the child cells. Defaults from the global system's sources
 * override the built-in ones when present. After that, the span cell is switched to integer mode.
 */
using System;
using Zalrotor.RF.RSA.Shared;
using Zalrotor.RF.RSA.Server;

namespace Zalrotor.RF.Lancer.PluginsShared
{
    /// <summary>
    /// The FrequencyControlCells is for setup and controling span and CFs.
    /// It keeps cells in specified range and synchronizes the Stop, Start,
    /// Center, and Span cells.
    /// </summary>
    public class FrequencyControlCells : AxisControlCells
    {
        /// <summary>
        /// Fallback span default that the private Initialize reads, so each constructor must assign
        /// it before calling Initialize.
        /// </summary>
        private decimal m_defaultSpan;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the FrequencyControlCells class.
        /// </summary>
        public FrequencyControlCells(InstrumentStateDatabase db, decimal defaultSpan,
            bool spanMaxTrackCFRange, string cellPrefix)
            : base(db, "freqParams")
        {
            m_defaultSpan = defaultSpan;
            Initialize(spanMaxTrackCFRange, cellPrefix, false);
        }

        /// <summary>
        /// Initializes a new instance of the FrequencyControlCells class.
        /// </summary>
        public FrequencyControlCells(InstrumentStateDatabase db, decimal defaultSpan,
            bool spanMaxTrackCFRange, string cellPrefix, bool centerSavable)
            : base(db, "freqParams")
        {
            m_defaultSpan = defaultSpan;
            Initialize(spanMaxTrackCFRange, cellPrefix, centerSavable);
        }

        #endregion // Constructors

        #region Private methods

        private void Initialize(bool spanMaxTrackCFRange, string cellPrefix, bool centerSavable)
        {
            ChildrenInheritSaveSubsetMembership = true;

            double defaultCF = 1.5e9;
            // Despite the name, this value becomes the default of the span (Range) cell, not a
            // center frequency limit. A non-null system DefaultSpan replaces the constructor's
            // span.
            double minCF = (double)m_defaultSpan;

            if (RSASystem.System != null)
            {
                // take default values from the system object.
                if (RSASystem.System.Sources.DefaultCF != null)
                {
                    defaultCF = (double)RSASystem.System.Sources.DefaultCF;
                }
                if (RSASystem.System.Sources.DefaultSpan != null)
                {
                    minCF = (double)RSASystem.System.Sources.DefaultSpan;
                }
            }

            // int.MaxValue digits, as the base parameter class recommends for frequency values.
            AxisControlCellsParameters parameters = new AxisControlCellsParameters(int.MaxValue);

            parameters.BaseUnits = UnitsType.Hz;
            parameters.Prefix = MetricPrefix.Auto;
            parameters.Start = new AxisControlCellParameters(defaultCF, "Start Frequency");
            parameters.Stop = new AxisControlCellParameters(defaultCF, "Stop Frequency");
            parameters.Center = new AxisControlCellParameters(defaultCF, "Center Frequency");
            parameters.Range = new AxisControlCellParameters(minCF, "Span");
            parameters.StepSize = new AxisControlCellParameters(1e6, "Step Size");
            parameters.RangeMaxTrackCenterRange = spanMaxTrackCFRange;
            parameters.CenterSavable = centerSavable;
            parameters.CellNamePrefix = cellPrefix;

            Initialize(parameters);
            // This must come after Initialize(parameters), because RangeCell stays null until the
            // base CreateChildren call creates it.
            RangeCell.IntegerMode = true;
        }

        #endregion // private methods
    }
}
