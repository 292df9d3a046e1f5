using System;
using Zalrotor.RF.RSA.Shared;

namespace Zalrotor.RF.RSA.Server
{
    /// <summary>
    /// A CompositeCell that implements IParameterCollection.
    /// </summary>
    public class IndexedCompositeCell : CompositeCell, IParameterCollection
    {
        public IndexedCompositeCell(InstrumentStateDatabase db, string name) : base(db, name) { } 

        public IndexedCompositeCell(InstrumentStateDatabase db, string name, bool notifyParent, NotifyPriority priority, 
            CollectionNotifyPolicy policy, bool makeParent) 
            : base(db, name, notifyParent, priority, policy, makeParent) { }

        /// <summary>
        /// IParameterCollection interface. Takes the lock in case the Id is being removed while the children are being enumerated.
        /// </summary>
        public IParameter GetItem(Identifier id) // Get by ID
        {
            Cell cell;
            // The transaction is disposed before returning, so the lock is held only for the
            // lookup; the returned cell can still be removed afterwards.
            using (ISDB.BeginImplicitTransaction()) // Save in case children are being enumerated
                cell = FindChild(id.ToString());
            return cell;
        }

        /// <summary>
        /// IParameterCollection interface. Not recommended, as there is no guarantee of this Identifier being unique throughout the tree. Takes the lock in case the Id is being removed while the children are being enumerated.
        /// </summary>
        public IParameter GetItem(string id) // Get by string
        {
            Cell cell;
            // The string is passed to FindChild unchanged, whereas the Identifier overload
            // converts with ToString first.
            using (ISDB.BeginImplicitTransaction()) // Save in case children are being enumerated
                cell = FindChild(id);
            return cell;
        }

        /// <summary>
        /// IParameterCollection interface.
        /// Count is a convenience method that returns a count of the children of this Cell.
        /// </summary>
        public int Count
        {
            get 
            { 
                int count;
                // The count is read under the transaction and may already differ once the getter
                // returns.
                using (ISDB.BeginImplicitTransaction()) // Save in case children are being enumerated
                    count = Children.Count;
                return count;
            }
        }

        public event EventHandler CountChanged
        {
            add
            {
                // Subscribes the same handler under both change reasons, so it may be invoked for
                // either kind of change; Change1 and Change2 are used as they stand.
                addEvent(value, ChangeReason.Change1);
                addEvent(value, ChangeReason.Change2);
            }
            remove
            {
                removeEvent(value, ChangeReason.Change1);
                removeEvent(value, ChangeReason.Change2);
            }
        }
    }
}
