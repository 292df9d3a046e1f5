namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// Changed list used for constraint resolution.
    /// </summary>
    public class ConstraintChangedList : ChangedList
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="db">ISDB object</param>
        public ConstraintChangedList(InstrumentStateDatabase db) : base(db)
        {
        }
    }
}
