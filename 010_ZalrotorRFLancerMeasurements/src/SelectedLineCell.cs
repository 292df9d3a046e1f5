/*
 * Numeric state cell adding no behavior, passing its database, name, initial and default values
 * straight to NumericCell.
 */
using Zalrotor.RF.RSA.Server;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.Lancer.Measurements
{
    public class SelectedLineCell : NumericCell
    {
        public SelectedLineCell(InstrumentStateDatabase db, string name, decimal initialValue, decimal defaultValue)
            : base(db, name, initialValue, defaultValue)            
        {
        }
    }
}
