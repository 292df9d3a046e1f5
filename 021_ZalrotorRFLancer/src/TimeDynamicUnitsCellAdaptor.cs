using System;
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;
using RSAMath = Zalrotor.RF.RSA.Shared.RSAMath;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// Converts cells to be displayed in the correct base units and sets up update-triggers.
    /// </summary>
    public class TimeDynamicUnitsCellAdaptor : Cell, IUnitsConverter
    {
        #region private fields
        /// <summary>0. The cell which holds the units.</summary>
        private EnumCell<AnalysisTimeUnits> m_unitsCell;

        /// <summary>
        /// 1. The cell associated with the symbol rate. When the symbolRateCell gets updated, this
        /// class, which handles conversions, also updates.
        /// </summary>
        private NumericCell m_symbolRateCell;

        /// <summary>
        /// 2. When the timeOffsetCell gets updated, the conversiond done by this class also
        /// updates. Time offset is a result cells that can change at any point.
        /// </summary>
        private ScalarResultCell m_timeOffsetCell;

        /// <summary>3. Should unit conversions be rounded to an even number of symbols.</summary>
        private bool m_roundSymbols;

        /// <summary>
        /// Offset in seconds, subtracted before converting to symbols and added back after
        /// converting to seconds; ignored unless m_timeOffsetValid.
        /// </summary>
        private double m_timeOffset;
        private bool m_timeOffsetValid;

        private NumericCell[] m_cells;

        private WaveformCell[] m_wfmCells;

        /// <summary>7. cells representing scalar results</summary>
        private ScalarResultCell[] m_resultCells;

        /// <summary>
        /// 8. Creates time values so that there will be no more than this many points on an X value axis between 
        /// two symbols.
        /// In other words: X values will be symbol index + N/1024, where N is an integer and 0 &lt;= N &lt; 1024
        /// </summary>
        private int m_maxPointsPerSymbol = 1024;
        /// <summary>
        /// Cached copy of the symbol rate cell; -1 until read, and any value of zero or less turns
        /// Convert into a pass-through.
        /// </summary>
        private double symbolRate = -1;

        #endregion

        #region ctor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="db">The database</param>
        /// <param name="unitsCell">The cell holding the units</param>
        /// <param name="symbolRateCell">The symbolRateCell</param>
        /// <param name="timeOffsetCell">Time offset is a results cell that can change at any point.  When it does, the conversiond done by this class also updates..</param>
        /// <param name="roundSymbols">Should unit conversions be rounded to an even number of symbols.</param>
        public TimeDynamicUnitsCellAdaptor(
            InstrumentStateDatabase db, 
            EnumCell<AnalysisTimeUnits> unitsCell,
            NumericCell symbolRateCell, 
            ScalarResultCell timeOffsetCell,
            bool roundSymbols) : base(db, "TimeDynamicUnitsCellAdaptor-" + Guid.NewGuid().ToString())
        {
            // Both constructors share Initialize; this one makes conversions follow a time offset
            // result.
            Initialize(unitsCell, symbolRateCell, timeOffsetCell, roundSymbols);
        }

        /// <summary>
        /// Overloaded Constructor.
        /// Time offset not specified, implies Time offset = 0
        /// </summary>
        /// <param name="db">The database</param>
        /// <param name="unitsCell">The cell holding the units</param>
        /// <param name="symbolRateCell">The symbolRateCell</param>
		/// <param name="roundSymbols">Should unit conversions be rounded to an even number of symbols.</param>
        public TimeDynamicUnitsCellAdaptor(
            InstrumentStateDatabase db,
            EnumCell<AnalysisTimeUnits> unitsCell,
            NumericCell symbolRateCell, 
            bool roundSymbols) : base(db, "TimeDynamicUnitsCellAdaptor-" + Guid.NewGuid().ToString())
        {
            // Without an offset cell m_timeOffsetValid stays false, so conversions act as if the
            // offset were zero.
            Initialize(unitsCell, symbolRateCell, null, roundSymbols);
        }
        #endregion


        #region IUnitsConverter functions
        /// <summary>
        /// Converts the x to targetUnits from original units. 
        /// Typically original units indicates that a conversion should take place, targetunits is what 
        /// the cell will dynamically switch to.
        /// </summary>
        /// <param name="x">decimal time value to be scaled</param>
        /// <param name="originalUnits">UnitsType to convert from</param>
        /// <param name="targetUnits">UnitsType to convert to</param>        
        /// <returns>the value of x in the origal unit type</returns>
        public decimal Convert(decimal x, UnitsType originalUnits, UnitsType targetUnits)
        {
            double returnVal = (double)x;
            double tx = returnVal;
            if (targetUnits == originalUnits)
            {
                return x;
            }

            // With no valid positive symbol rate the value goes through unconverted, so the units
            // label can change while the number stays in seconds.
            if (originalUnits == UnitsType.s
               && targetUnits == UnitsType.Sym)
            {
                if (symbolRate > 0)
                {
                    if (m_timeOffsetValid)
                    {
                        tx -= m_timeOffset;
                    }
                    if (m_roundSymbols)
                    {
                        // Whole symbols, e.g. 10 us at 1 Msym/s with a 2 us offset gives
                        // (10-2)e-6*1e6 = 8 symbols.
                        returnVal = RSAMath.Round(tx * symbolRate);
                    }
                    else
                    {
						// Snaps to 1/1024 of a symbol, e.g. 2.0004 symbols becomes
						// round(2048.41)/1024 = 2.0 symbols.
						returnVal = RSAMath.Round(tx * symbolRate * m_maxPointsPerSymbol) / (double)m_maxPointsPerSymbol;

                    }
                }
            }
            else if (originalUnits == UnitsType.Sym
                     && targetUnits == UnitsType.s
                     && symbolRate > 0)
            {
                if (m_roundSymbols)
                {
                    // The symbol count is rounded before scaling, so 2.6 symbols at 1 Msym/s gives
                    // 3 us plus any offset.
                    returnVal = RSAMath.Round(tx) / symbolRate;
                }
                else
                {
                    returnVal = tx / symbolRate;
                }
                // The offset is added after scaling, the exact inverse of the seconds to symbols
                // branch.
                if (m_timeOffsetValid)
                {
                    returnVal += m_timeOffset;
                }
            }
            // The double result goes back to decimal through SafeConvert, so very large or
            // non-finite values never reach a plain decimal cast.
            return RSAMath.SafeConvert(returnVal);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Adds numeric cells, setting their time units as a function of the unit cell.
        /// </summary>
        /// <param name="cells"></param>
        public void Add(params NumericCell[] cells)
        {
            // Each Add replaces the earlier array of the same kind rather than appending to it.
            m_cells = cells;
            foreach (NumericCell cell in cells)
            {
                SetupCell(cell);
            }
            SetAllCellUnitsFromUnitsCell();
        }
        /// <summary>
        /// Adds waveform cells, setting their time units as a function of the unit cell.
        /// </summary>
        /// <param name="cells"></param>
        public void Add(params WaveformCell[] cells)
        {
            m_wfmCells = cells;
            foreach (WaveformCell cell in cells)
            {
                SetupCell(cell);
            }
            SetAllCellUnitsFromUnitsCell();
        }
        /// <summary>
        /// Adds result cells, setting their time units as a function of the unit cell.
        /// </summary>
        /// <param name="cells"></param>
        public void Add(params ScalarResultCell[] cells)
        {
            m_resultCells = cells;
            foreach (ScalarResultCell cell in cells)
            {
                SetupCell(cell);
            }
            SetAllCellUnitsFromUnitsCell();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        public override void Dispose()
        {
            m_cells = null;
            m_wfmCells = null;
            m_resultCells = null;
            m_unitsCell = null;
            m_symbolRateCell = null;
            m_timeOffsetCell = null;
            base.Dispose();
        }
        /// <summary>
        /// Update the cell if the reasons of change match certain reasons.
        /// If the time Offset has changed, update the cells and cause a change. 
        /// If the Units has changed, update the cells and cause a change.
        /// If the Symbol Rate has been changed, update the cells and cause a change.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // Offset changes are handled first so the cells change against the new offset before
            // units or rate are reapplied.
            if ((m_timeOffsetCell != null)
				&& ISDB.CellChangeReasonIncludes(m_timeOffsetCell, ChangeReason.Update))
            {
                SetTimeOffsetFromTimeOffsetCell();   // Causes a cell change if different
            }
			if (ISDB.CellChangeReasonIncludes(m_unitsCell, ChangeReason.Update))
            {
                SetAllCellUnitsFromUnitsCell();
            }
			if (ISDB.CellChangeReasonIncludes(m_symbolRateCell, ChangeReason.Update))
            {
                SetSymbolRateFromSymbolRateCell();  // conditionally causes cell Changes
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Initialize the adaptor data.
        /// </summary>
        /// <param name="unitsCell">A cell to determine the type of units being used.</param>
        /// <param name="symbolRateCell">The current symbol rate.</param>
        /// <param name="timeOffsetCell">Time offset is a results cell that can change at any point.  When it does, the conversiond done by this class also updates..</param>
		/// <param name="roundSymbols">Should unit conversions be rounded to an even number of symbols.</param>
        private void Initialize(EnumCell<AnalysisTimeUnits> unitsCell, NumericCell symbolRateCell, ScalarResultCell timeOffsetCell, bool roundSymbols)
        {
            // The cells this depends on store their own values; this adaptor has nothing of its
            // own to save.
            Savable = false;                // any savable cells that this is dependent on should already have their values stored
            m_unitsCell = unitsCell;
            m_symbolRateCell = symbolRateCell;
            m_timeOffsetCell = timeOffsetCell;
            m_roundSymbols = roundSymbols;
            symbolRate = symbolRateCell.Value;

            // Dependencies make Update run when units, rate or offset change.
            MakeDependentOn(m_unitsCell);
            MakeDependentOn(m_symbolRateCell);

            if (m_timeOffsetCell != null)
            {
                m_timeOffset = m_timeOffsetCell.Value;
                // Offsets from BadData results still count as valid; any other status makes
                // conversions ignore the offset.
                m_timeOffsetValid = (m_timeOffsetCell.Status == ResultStatus.Calculated)
										|| (m_timeOffsetCell.Status == ResultStatus.BadData);
                MakeDependentOn(m_timeOffsetCell);
            }
        }
        /// <summary>
        /// Sets attributes for presenting cell values based on what the units cell says.
        /// </summary>
		private void SetAllCellUnitsFromUnitsCell()
        {
            // Unit values other than Seconds and Symbols leave the cells unchanged.
            switch (m_unitsCell.Value)
            {
                case AnalysisTimeUnits.Seconds:
                    if (m_cells != null)
                        foreach (NumericCell cell in m_cells)
                        {
                            SetUnitsSeconds(cell);
                        }
                    if (m_wfmCells != null)
                        foreach (WaveformCell cell in m_wfmCells)
                        {
                            SetUnitsSeconds(cell);
                        }
                    if (m_resultCells != null)
                        foreach (ScalarResultCell cell in m_resultCells)
                        {
                            SetUnitsSeconds(cell);
                        }
                    break;
                case AnalysisTimeUnits.Symbols:
                    if (m_cells != null)
                        foreach (NumericCell cell in m_cells)
                        {
                            SetUnitsSymbols(cell);
                        }
                    if (m_wfmCells != null)
                        foreach (WaveformCell cell in m_wfmCells)
                        {
                            SetUnitsSymbols(cell);
                        }
                    if (m_resultCells != null)
                        foreach (ScalarResultCell cell in m_resultCells)
                        {
                            SetUnitsSymbols(cell);
                        }
                    break;
            }
        }
        /// <summary>
        /// Updates the dependencies on the symbolRateCell and sets the symbolRate.
        /// used when the symbol rate associated with the adaptor is updated.
        /// </summary>
		private void SetSymbolRateFromSymbolRateCell()
        {
            double val = m_symbolRateCell.Value;
            if (val != symbolRate)
            {
                if (m_cells != null)
                {
                    // Symbol values are read while the old rate is still in use, then written back
                    // after the rate changes, so a cell shown in symbols keeps its symbol count
                    // and its seconds value shifts.
                    decimal[] cellVals = new decimal[m_cells.Length];
                    int i = 0;
                    foreach (NumericCell cell in m_cells)
                    {
                        if (cell.BaseUnits != UnitsType.Sym)
                        {
                            // Stops at the first cell not in symbols, so cells after it are not
                            // carried over either.
                            break;
                        }
                        cellVals[i++] = cell.ValueDecimal;
                    }
                    // The rate is set here, or in the later branches when there are no numeric
                    // cells, so the following Changed calls see the new rate.
                    symbolRate = val;
                    i = 0;
                    foreach (NumericCell cell in m_cells)
                    {
                        if (cell.BaseUnits != UnitsType.Sym)
                        {
                            break;
                        }
                        cell.InternalSetValueDecimal((decimal)cellVals[i++], cell.BaseUnits, false);
                    }
                }
                if (m_wfmCells != null)
                {
                    symbolRate = val;
					foreach (WaveformCell cell in m_wfmCells)
                    {
                        cell.Changed();
                    }
                }
                if (m_resultCells != null)
                {
                    symbolRate = val;
                    foreach (ScalarResultCell cell in m_resultCells)
                    {
                        cell.Changed();
                    }
                }
            }
        }
        /// <summary>
        /// if the time offset has changed, it causes a conditional change to modify listeners.
        /// </summary>
		private void SetTimeOffsetFromTimeOffsetCell()
        {
            // If values are cached, no change actually happens.
            double val = m_timeOffsetCell.Value;
            // Only a changed offset value triggers a refresh; a status change alone with the same
            // value leaves m_timeOffsetValid stale.
            if (val != m_timeOffset)
            {
                m_timeOffset = val;
                m_timeOffsetValid = (m_timeOffsetCell.Status == ResultStatus.Calculated)
										|| (m_timeOffsetCell.Status == ResultStatus.BadData);
                if (m_cells != null)
                    foreach (Cell cell in m_cells)
                    {
                        cell.Changed();
                    }
                if (m_wfmCells != null)
                    foreach (Cell cell in m_wfmCells)
                    {
                        cell.Changed();
                    }
                if (m_resultCells != null)
                    foreach (Cell cell in m_resultCells)
                    {
                        cell.Changed();
                    }
            }
        }
        /// <summary>
        /// Sets up initial units for a numeric cell based on the units provided from the time dynamic units cell.
        /// </summary>
        /// <param name="cell">The numeric cell being acted on.</param>
        private void SetupCell(NumericCell cell)
        {
            // Seconds is the stored unit; symbols come only through Convert on this adaptor.
            cell.InitializeDynamicUnits(this, UnitsType.s);
        }

        /// <summary>
        /// Sets up initial units for a waveform cell based on the units provided from the time dynamic units cell.
        /// </summary>
        /// <param name="cell">The waveform cell being acted on.</param>
        private void SetupCell(WaveformCell cell)
        {
            cell.InitializeDynamicXUnits(this, UnitsType.s);
        }

        /// <summary>
        /// Sets up initial units for a result cell based on the units provided from the time dynamic units cell.
        /// </summary>
        /// <param name="cell">The result cell being acted on.</param>
        private void SetupCell(ScalarResultCell cell)
        {
            cell.InitializeDynamicUnits(this);
        }

        /// <summary>
        /// Sets cell units to time based on the provided cell.
        /// </summary>
        /// <param name="cell">The numeric cell being acted on.</param>
        private void SetUnitsSeconds(NumericCell cell)
        {
            cell.SetUnits(UnitsType.s);
            cell.SetNumericDisplayAttributes(UnitsType.s, MetricPrefix.Auto, RoundMode.Significant, 3);
        }

        /// <summary>
        /// Sets cell units to time based on the provided cell.
        /// The result status does not change.
        /// </summary>
        /// <param name="cell">The result cell being acted on.</param>
        private void SetUnitsSeconds(ScalarResultCell cell)
        {
            cell.SetUnits(UnitsType.s);
            cell.SetDisplayAttributes(new DisplayAttributes(cell.LongName, UnitsType.s, MetricPrefix.Auto, RoundMode.Significant, 3));
        }

        /// <summary>
        /// Sets cell units to time based on the provided cell.
        /// The x axis of the waveform defines the time.
        /// </summary>
        /// <param name="cell">The waveform cell being acted on.</param>
        private void SetUnitsSeconds(WaveformCell cell)
        {
            cell.SetXUnits(UnitsType.s);  //WaveformCell attribute methods are unlike NumericCell, 
            cell.SetXDisplayAttributes(new DisplayAttributes(cell.LongName, UnitsType.s, MetricPrefix.Auto, RoundMode.Significant, 3));
        }
        /// <summary>
        /// Sets the cell units to symbols based on the provided cell.
        /// </summary>
        /// <param name="cell">The numeric cell being acted on.</param>
        private void SetUnitsSymbols(NumericCell cell)
        {
            cell.SetUnits(UnitsType.Sym);
            // Writes the current value back in symbols so the cell's stored value goes through
            // Convert with the new units.
            cell.InternalSetValueDecimal(cell.ValueDecimal, UnitsType.Sym, false);
            // Two significant digits in symbols against three in seconds.
            cell.SetNumericDisplayAttributes(UnitsType.Sym, MetricPrefix.Auto, RoundMode.Significant, 2);
        }

        /// <summary>
        /// Sets the cell units to symbols based on the provided cell.
        /// The result status does not change.
        /// </summary>
        /// <param name="cell">The result cell being acted on.</param>
        private void SetUnitsSymbols(ScalarResultCell cell)
        {
            cell.SetUnits(UnitsType.Sym);
            cell.SetDisplayAttributes(new DisplayAttributes(cell.LongName, UnitsType.Sym, MetricPrefix.Auto, RoundMode.Significant, 2));
        }

        /// <summary>
        /// Sets cell units to symbols based on the provided cell.
        /// The x axis of the waveform defines the time.
        /// </summary>
        /// <param name="cell"></param>
        private void SetUnitsSymbols(WaveformCell cell)
        {
            cell.SetXUnits(UnitsType.Sym);  //WaveformCell attribute methods are unlike NumericCell, 
            cell.SetXDisplayAttributes(new DisplayAttributes(cell.LongName, UnitsType.Sym, MetricPrefix.Auto, RoundMode.Significant, 2));
        }

        #endregion
    }
}
