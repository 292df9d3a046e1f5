using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer
{
    /// <summary>
    /// NumericCell for a Timing value.
    /// Has extra functionality to maintain consistant timings between states.
    /// </summary>
    public class AnalysisTimingCell : NumericCell
    {
        // The contained adaptor will maintain a dependancy on the unitCell and the symbolRate.
        private TimeDynamicUnitsCellAdaptor m_adaptor;

        /// <summary>
        /// Constructor for an AnalysisTimingCell.
        /// If a symbol rate cell is provided, the adaptor is setup with the supplied cells.
        /// symbolRateCell being null causes no special unit conversions to be done.
        /// </summary>
        /// <remarks>New-LEA-AnaCtr-TimingCell21</remarks>
        public AnalysisTimingCell(InstrumentStateDatabase db,
                                  string name,
                                  decimal initialValue,
                                  decimal defaultValue,
                                  EnumCell<AnalysisTimeUnits> unitsCell,
                                  NumericCell symbolRateCell)
            : base(db, name, initialValue, defaultValue, UnitsType.s)
        {
            // Timing cells are always shown in whole symbols, never fractions of a symbol.
            const bool roundSymbols = true;
            // setup the adaptor.  Cells will converted to symbols and back if the units cell demands it.
            if (symbolRateCell != null)
            {
                m_adaptor = new TimeDynamicUnitsCellAdaptor(db, unitsCell, symbolRateCell, roundSymbols);
                // Adding itself makes this cell follow unit and rate changes; adding the same cell
                // again replaces the adaptor's list.
                m_adaptor.Add(this);    //The adaptor will be automatically updated based on the symbolRateCell
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        public override void Dispose()
        {
            // Clean up the adaptor used with the AnalysisTimingCell.
            if (m_adaptor != null)
            {
                // The adaptor is created inside this cell, so this cell disposes it before its own
                // base disposal.
                m_adaptor.Dispose();
            }
            base.Dispose();
        }
    }
}
